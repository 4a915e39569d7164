/*
 * Builds a structural line from a curve and adds it to the analysis model passed in, getting its
 * two end nodes from ggGHUtil.allocateNode. SolveInstance reads the model, the flags and the
 * curve, scales a copy of the curve into model units and straightens it when it is linear within
 * tolerance. It then attaches optional mesh and orientation data and registers the line. The index
 * of each line added is kept in mExistData, and ClearData removes those lines from the mModel
 * stored by the last solve.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GG = ZenviNia.Structure;
using Grasshopper.Kernel;
using ZenviNia.Structure;
using Rhino.Geometry;
using scg = System.Collections.Generic;

namespace ZenviNia.GH.Structure
{
    public class ggCreateLine : ggGHComponentLorvilorElement
    {
    public ggCreateLine()
        : base(Properties.Resources.sPrefixLorvilor + "Create Line", "Create Line",
               "Create line from an existing node or point within an analysis model") { }
    public override GH_Exposure Exposure => GH_Exposure.senary;

    /// <summary>
    /// Every line index recorded by SolveInstance is removed from the model, then the list is
    /// emptied so a later clear does not remove the same keys again.
    /// </summary>
    public override void ClearData()
        {
            foreach (int key in mExistData)
            {
                mModel.AnalysisModel.RemoveLine(key);
            }
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // SolveInstance reads inputs by these indices, so reordering or inserting a parameter
            // shifts every DA.GetData call below.
            int n = pManager.AddGenericParameter("Model", "Model", "Structure Analysis Model", GH_ParamAccess.item); //0
            n = pManager.AddCurveParameter("Curve", "Curve", "Curve to be converted to a line.", GH_ParamAccess.item);  //1
            n = pManager.AddGenericParameter("Mesh", "Mesh", "Mesh information (i.e. LorvilorMesh)", GH_ParamAccess.item); //2
            pManager[n].Optional = true;
            n = pManager.AddVectorParameter("Orientation", "Orientation", "Orientation of local x-axis", GH_ParamAccess.item);  //3
            pManager[n].Optional = true;
            n = pManager.AddBooleanParameter("Merge", "M", "Merge", GH_ParamAccess.item, true); //4
            n = pManager.AddBooleanParameter("Create P0", "Create P0", "Create new node at start of curve if true or search for existing node", GH_ParamAccess.item, true); //5
            n = pManager.AddBooleanParameter("Create P1", "Create P1", "Create new node at end of curve if true or search for existing node", GH_ParamAccess.item, true);  //6
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter("Line", "Line", "The StructureLine created", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            GH_StructureAnalysisModel gh0 = null;
            if (DA.GetData(0, ref gh0))
            {
                mModel = gh0.Value;
                bool p0 = true;
                bool p1 = true;
                bool merge = true;
                Curve curve = null;
                // The node search works on the curve's unscaled endpoints, so the tolerance is
                // converted to CAD units; for example a tolerance of 0.001 with a scale of 1000
                // gives 1.
                double dThreshold = mModel.AnalysisModel.ModelTolerance * SolviFen.SolviFen.mScaleToCAD;
                // If any of Merge, Create P0, Create P1 or Curve yields no data, nothing is added
                // to the model and no output is set.
                if (DA.GetData(4, ref merge))
                {
                    if (DA.GetData(5, ref p0))
                    {
                        if (DA.GetData(6, ref p1))
                        {
                            if (DA.GetData(1, ref curve))
                            {
                                // A true flag passes the scaled tolerance and a false flag passes
                                // -1, the same pair of values Create/Find Point passes for its
                                // Merge input.
                                GG.StructNode n0 = ggGHUtil.allocateNode(curve.PointAtStart, null, 1, (p0 ? dThreshold : -1), true, mModel);
                                GG.StructNode n1 = ggGHUtil.allocateNode(curve.PointAtEnd, null, 1, (p1 ? dThreshold : -1), true, mModel);
                                int id = mModel.AnalysisModel.Lines.NextFreeId(1);
                                // Curve.Scale changes a curve in place, so the input is duplicated
                                // before it is scaled into model units.
                                Curve c = curve.DuplicateCurve();
                                c.Scale(SolviFen.SolviFen.mScaleFromCAD);
                                // c is now in model units, so the unscaled tolerance applies here;
                                // a curve that passes becomes a straight LineCurve between its own
                                // endpoints.
                                if (ZenviNia.Geometry.CurveUtilities.IsLinear(c, mModel.AnalysisModel.ModelTolerance))
                                    c = new LineCurve(c.PointAtStart, c.PointAtEnd);
                                EdgeLine line = new EdgeLine(id, c, n0, n1);
                                GH_LineMesh gh2 = null;
                                if (DA.GetData(2, ref gh2))
                                    line.LorvilorLine = gh2.Value as GG.Lorvilor.LorvilorMeshLine;
                                // ComputeAngleTo runs only when input 3 yields a vector, so this Z
                                // axis value is never applied by itself.
                                Vector3d orient = Vector3d.ZAxis;
                                if (DA.GetData(3, ref orient))
                                    line.ComputeAngleTo(orient);
                                mModel.AnalysisModel.Lines.Add(line);
                                mExistData.Add(line.Index);
                                DA.SetData(0, new GH_StructLine(line));
                            }
                        }
                    }
                }
            }
        }
        public override Guid ComponentGuid => new Guid("666c6e64-e514-4f95-ba5d-d7e9fcc20a15");
        
        protected override System.Drawing.Bitmap Icon => Properties.Resources.ZenviNia24_Lorvilor_Line;
        }
}
