/*
 * Attaches a support to a node. SolveInstance reads a model wrapped as GH_StructureAnalysisCase, a
 * GH_Support and a GH_LorvilorNode, and checks that they hold an ExportableAnalysisCase, a
 * StructNode and a LorvilorNodeSupport. It then builds a NodeGroupRelation and outputs it in place
 * of the model. Each relation is kept in maGGsToClear, and ClearData removes its node from the set
 * the aggregate keeps under that support in NodesByLoadGroup before emptying the list.
 */
using System;
using System.Collections.Generic;

using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace ZenviNia.GH.Structure
{
    /// <summary>
    /// Grasshopper component that records a support against a node in a LORVILOR analysis model and
    /// outputs the resulting assignment in place of the model.
    /// </summary>
    public class seldaFenAssignPointSupport : ggGHCompStructureAttributes
    {
        /// <summary>
        /// Holds exactly the relations output since the last ClearData; each entry is undone once
        /// and then dropped.
        /// </summary>
        private List<NodeGroupRelation> maGGsToClear = new List<NodeGroupRelation>();
        public seldaFenAssignPointSupport()
            : base(Properties.Resources.sPrefixLorvilor + "Assign Point Support", "Assign Point Support", "Create/Find StructureGroup")
        {
        }
    public override GH_Exposure Exposure => GH_Exposure.senary;

    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            int n = pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item); //0
            n = pManager.AddGenericParameter("Support", "Support", "Structure Support (e.g. seldaFenPointSupportLockAll)", GH_ParamAccess.item);
            n = pManager.AddGenericParameter("Node", "Node", "StructureNode, seldaFenNode or Point3d", GH_ParamAccess.item);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("model", "model", "Structure Analysis Model", GH_ParamAccess.item);
         }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                GH_StructureAnalysisCase im = null;
                // All three inputs must yield data before any check runs, so a missing input gives
                // no output and no message from this method, while a wrong model type raises an
                // error.
                if (DA.GetData(0, ref im))
                {
                    ExportableAnalysisCase model = im.Value as ExportableAnalysisCase;
                    GH_Support gh0 = null;
                    if (DA.GetData(1, ref gh0))
                    {
                        GH_LorvilorNode gh1 = null;
                        if (DA.GetData(2, ref gh1))
                        {
                            if (model == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Model input currently not of type LorvilorAnalysisModel");
                                return;
                            }
                            StructNode node = gh1.Value as StructNode;
                            if (node == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Could not interpret Node input");
                                return;
                            }
                            // The support is checked last: a wrapper holding any support type
                            // other than LorvilorNodeSupport is rejected with an error.
                            LorvilorNodeSupport support = gh0.Value as LorvilorNodeSupport;
                            if (support == null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "unable to interpret input Support");
                                return;
                            }
                            else
                            {
                                // The relation is recorded before it is output, so that ClearData
                                // can reverse it.
                                NodeGroupRelation gg = new(model, support, node);
                                maGGsToClear.Add(gg);
                                DA.SetData(0, gg);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including any raised while building the relation, become an error
                // message with the stack trace appended.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + "\n\n" + ex.StackTrace);
            }
        }
        /// <summary>
        /// base.ClearData runs before the relations are undone; a support with no set in
        /// NodesByLoadGroup is skipped, and removing a node that is no longer in the set has no
        /// effect.
        /// </summary>
        public override void ClearData()
        {
           base.ClearData();
            foreach (NodeGroupRelation gg in maGGsToClear)
            {
                if (gg.Aggregate.NodesByLoadGroup.TryGetValue(gg.Target, out HashSet<StructNode> nodes))
                    nodes.Remove(gg.Member);
            }
            maGGsToClear.Clear();
        }
        /// <summary>
        /// Saved definitions refer to the component by this id, so it must stay the same.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{985a0fc3-aa68-4e97-bb92-79848e1924c6}");
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor;
    }
}
