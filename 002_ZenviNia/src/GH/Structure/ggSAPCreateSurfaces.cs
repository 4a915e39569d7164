/*
 * Grasshopper component that turns a Brep into analysis surfaces of a structure model.
 * SolveInstance moves a copy of the Brep out of CAD space with SolviFen.mXformFromCAD and builds
 * faces with AnalysisFace.CreateFaces against the model. It optionally attaches a surface mesh to
 * each face, outputs the faces and stores their indices in mExistData. ClearData later empties the
 * model's Areas slots at those indices.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using ZenviNia.Structure;

using System.Windows.Forms;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.SolviFen;

namespace ZenviNia.GH.Structure
{
    public class ggSAPCreateSurfaces : ggGHComponentLorvilorElement
    {
        public ggSAPCreateSurfaces() : base($"{GHResources.Prefix}{StringsGM.SurfacesTitlePrefix}{StringsGM.SurfacesTitle}", StringsGM.SurfacesTitle, "Define a plane surface given flat surface and surface properties"){ }
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGM.SurfacesModelName, StringsGM.SurfacesModelNick, StringsGM.SurfacesModelDescription, GH_ParamAccess.item);
            pManager.AddBrepParameter(StringsGM.SurfacesBrepName, StringsGM.SurfacesBrepNick, StringsGM.SurfacesBrepName, GH_ParamAccess.item);
            pManager.AddGenericParameter(StringsGM.SurfacesBrepNick, StringsGM.SurfacesMeshNick, StringsGM.SurfacesMeshDescription, GH_ParamAccess.item);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGM.SurfacesOutputName, StringsGM.SurfacesOutputNick, StringsGM.SurfacesOutputName, GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            // Without a model the method returns after the base solve and produces no output.
            if (!DA.GetData(0, ref mModel))
                return;
            Brep b = null;
            if (DA.GetData(1, ref b) && b != null)
            {
                // Transforming a duplicate leaves the input Brep unchanged in CAD space.
                Brep  myB = b.DuplicateBrep();
                myB.Transform(SolviFen.SolviFen.mXformFromCAD);
                System.Collections.Generic.List<AnalysisFace> surfaces = AnalysisFace.CreateFaces(myB, mModel);
                GH_SurfaceMesh gm = null;
                if (DA.GetData(2, ref gm))
                    surfaces.ForEach(x => x.mesh = gm.Value as LorvilorMeshSurface);

                DA.SetDataList(0, from x in surfaces select (new GH_StructSurface(x)));
                // The face indices are recorded after output so that ClearData can find the same
                // slots in Areas.
                mExistData.AddRange(from x in surfaces select x.Index);
            }
        }
        public override void ClearData()
        {
            // The slot at each recorded index in Areas is set to null, and no entries are removed.
            foreach (int id in mExistData)
                mModel.AnalysisModel.Areas[id] = null;
            mExistData.Clear();
            base.ClearData();
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) => base.Write(writer);
        public override Guid ComponentGuid => new Guid("1cf821e5-ec0d-4b16-8b20-84f4f7f589e4");
        protected override Bitmap Icon => Properties.Resources.CreateSurfaces;
    }
}
