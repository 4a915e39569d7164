/*
 * Collects nodes, structural lines and structural areas that all belong to one analysis model into
 * a named list, registers that list with the model and outputs it. SolveInstance sorts each input
 * into the list's Nodes, Members or Loads and compares the InstanceId of each item's Host model.
 * It then assigns an index, sets the host and adds the list to the model's lists. Each registered
 * list is also kept in mExistGroups, so that ClearData can later remove it from its model through
 * its index.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using System;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System.Collections.Generic;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.GH.Structure
{
    public class ggCreateGroup : ggGHCompStructureElement
    {
        /// <summary>
        /// Lists this component has registered with their models. ClearData walks them and then
        /// empties this field.
        /// </summary>
        List<StructList> mExistGroups = new List<StructList>();
        public ggCreateGroup()
            : base(ComponentResources.prefix + "Create Group", "ggClosedPath", "Generate a path as ")
        { }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Path", "Path", "Path", GH_ParamAccess.item);
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.septenary;
            }
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "Name", GH_ParamAccess.item);
            pManager.AddGenericParameter("Contents", "Contents", "ggNode,IStructLine or StructArea Objects", GH_ParamAccess.list);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string sName = "";
            List<IGH_Goo> contents = new List<IGH_Goo>();
            // The name is read only when the contents list was retrieved. Otherwise the name stays
            // "" and contents stays empty, which ends in the "No Model data found" error.
            if (DA.GetDataList(1, contents))
                DA.GetData(0, ref sName);
            StructList sl = new StructList { Name = sName };
            StructureAnalysisModel m = null;
            foreach (IGH_Goo goo in contents)
            {
                // Null items are skipped without an error.
                if (goo == null)
                    continue;
                StructureAnalysisModel m1 = null;
                if (goo is ggNode)
                {
                    sl.Nodes.Add((goo as ggNode).Value);
                    m1 = (goo as ggNode).Value.Host;
                }
                else if (goo is ggStructLine)
                {
                    EdgeLine ggfe = (goo as ggStructLine).Value as EdgeLine;
                    sl.Members.Add(ggfe);
                    m1 = ggfe.Host;
                }
                else if (goo is ggStructArea)
                {
                    AnalysisFace ggsa = (goo as ggStructArea).Value as AnalysisFace;
                    sl.Loads.Add(ggsa);
                    m1 = ggsa.Host;
                }
                else
                {
                    // An unrecognised item raises an error, but the loop continues, so valid items
                    // after it are still added.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid StructuralGoo input");
                    continue;
                }
                // The first item's model becomes the reference. For example, a node from model A
                // followed by a line from model B aborts the whole solve, with nothing registered
                // and no output.
                if (m == null)
                    m = m1;
                else if (m.InstanceId != m1.InstanceId)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Different IStructureAnalysisModels");
                    return;
                }
            }
            // Reached when the contents are empty, all null or all invalid.
            if (m == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "No Model data found");
                return;
            }
            // Index and Host are set before the list is registered and tracked, because ClearData
            // uses both to find the list's model and its entry.
            sl.Index = m.AnalysisModel.Lists.NextFreeId(1);
            sl.Host = m;

            m.AnalysisModel.Lists.Add(sl);
            mExistGroups.Add(sl);

            DA.SetData(0, new GH_List(sl));
        }
        public override void ClearData()
        {
            foreach (StructList sl in mExistGroups)
                sl.Host.AnalysisModel.Lists.removeNullIndex(sl.Index, true);
            mExistGroups.Clear();
            base.ClearData();
        }
        /// <summary>
        /// Only the base data is written, so mExistGroups is not stored with the document.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("4f39b596-f204-44b7-8b53-fe559e98bbeb"); }
        }
        protected override System.Drawing.Bitmap Icon { get { return ComponentResources.closedpath; } }
    }
}
