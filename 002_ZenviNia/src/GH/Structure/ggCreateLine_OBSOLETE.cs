/*
 * Hidden Grasshopper component that adds one line element to a structure analysis model.
 * SolveInstance turns the curve's end points into nodes through ggGHUtil.allocateNode and scales a
 * copy of the curve into model units. It straightens the copy when it is linear within tolerance
 * and adds an EdgeLine with the next free id to the model's Lines. Ids of added lines are kept in
 * mExistData so that ClearData can remove them from the model again.
 */
using System;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;

namespace ZenviNia.GH.Structure
{
    public class ggCreateLine_OBSOLETE : ggGHComponentLorvilorElement
    {
        public ggCreateLine_OBSOLETE() : base($"{GHResources.Prefix}{StringsGM.LineTitlePrefix}{StringsGM.LineTitle}", StringsGM.LineTitle, @"Define a line element given node at start and end") { }
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override void ClearData()
        {
            // Each line this component added is removed from the model by id before the id list is
            // emptied and the base data is cleared; mModel is the model from the last solution.
            foreach (int id in mExistData)
                mModel.AnalysisModel.RemoveLine(id);
            mExistData.Clear();
            base.ClearData();
        }
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGM.LineModelName, StringsGM.LineModelNick, StringsGM.LineTitle, GH_ParamAccess.item);
            pManager.AddCurveParameter(StringsGM.LineCurveName, StringsGM.LineCurveNick, StringsGM.LineCurveName, GH_ParamAccess.item);
            pManager.AddGenericParameter(StringsGM.LineMeshName, StringsGM.LineMeshNick, StringsGM.LineMeshDescription, GH_ParamAccess.item);
            pManager.AddBooleanParameter(StringsGM.LineMergeName, StringsGM.LineModelNick, StringsGM.LineMergeName, GH_ParamAccess.item, true);
            pManager.AddBooleanParameter(StringsGM.LineMergeStartName, StringsGM.LineMergeStartNick, StringsGM.LineMergeStartDescription, GH_ParamAccess.item, true);
            pManager.AddBooleanParameter(StringsGM.LineMergeEndName, StringsGM.LineMergeEndNick, StringsGM.LineMergeEndDescription, GH_ParamAccess.item, true);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGeometryParameter(StringsGM.LineOutputName, StringsGM.LineOutputNick, StringsGM.LineOutputDescription, GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_StructureAnalysisModel model = null;
            if (!DA.GetData(0, ref model))
                return;
            mModel = model.Value;
            bool eT = true, eU = true, eV = true;
            Curve c = null;
            // Node positions come from the curve in CAD units, so the model tolerance is scaled
            // into CAD units; for example, a tolerance of 0.01 with a scale factor of 1000 gives
            // 10.
            double tolerance = mModel.AnalysisModel.ModelTolerance * SolviFen.SolviFen.mScaleToCAD;
            // Inputs 3, 4 and 5 and the curve must all deliver values, or no line is made and the
            // output stays empty.
            if (DA.GetData(3, ref eV) && DA.GetData(4, ref eT) && DA.GetData(5, ref eU) && DA.GetData(1, ref c))
            {
                // When the start flag from input 4 is false, -1 is passed in place of the
                // tolerance; the end node uses the flag from input 5 the same way.
                StructNode startNode = ggGHUtil.allocateNode(c.PointAtStart, null, 1, (eT ? tolerance : -1), true, mModel);
                StructNode endNode = ggGHUtil.allocateNode(c.PointAtEnd, null, 1, (eU ? tolerance : -1), true, mModel);
                int n = mModel.AnalysisModel.Lines.NextFreeId(1);
                // The input curve is duplicated so that scaling into model units does not change
                // the geometry that was passed in.
                Curve myC = c.DuplicateCurve();
                myC.Scale(SolviFen.SolviFen.mScaleFromCAD);
                // After scaling, a curve that is straight within the model tolerance is replaced by
                // a straight line between the same end points.
                if (ZenviNia.Geometry.CurveUtilities.IsLinear(myC, mModel.AnalysisModel.ModelTolerance))
                    myC = new LineCurve(myC.PointAtStart, myC.PointAtEnd);
                EdgeLine l = new EdgeLine(n, myC, startNode, endNode);
                GH_LineMesh mesh = null;
                // The mesh is optional; a value that is not a LorvilorMeshLine leaves mMesh null
                // through the as cast.
                if (DA.GetData(2, ref mesh))
                    l.LorvilorLine = mesh.Value as LorvilorMeshLine;
                mModel.AnalysisModel.Lines.Add(l);
                // Recording the index lets ClearData remove this line from the model later.
                mExistData.Add(l.Index);
                DA.SetData(0, new GH_StructLine(l));
            }
        }

        public override Guid ComponentGuid => new Guid("8f5d2fd7-f591-4bee-8cee-7e0d42f0cc48");
        protected override Bitmap Icon => GHResources.LineIcon;
    }
}
