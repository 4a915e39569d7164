/*
 * Grasshopper component that turns a closed Brep into a volume object of a structure model.
 * SolveInstance rejects non-solid input, moves a copy of the Brep out of CAD space and builds its
 * boundary faces with AnalysisFace.CreateFaces. It wraps the faces in a StructVolume with the next
 * free id in the model's Misc collection and outputs that volume, with an optional volume mesh
 * attached. The created faces and volumes are kept in two lists so that ClearData can null their
 * slots in Areas and Misc.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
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
    public class seldaFenCreateVolume : ggGHComponentLorvilorElement
    {
        /// <summary>
        /// Faces and volumes made by this component are held as objects so that ClearData can read
        /// their Index values.
        /// </summary>
        private List<AnalysisFace> mExistAreas = new List<AnalysisFace>(); 
        private List<StructVolume> mExistVolumes = new List<StructVolume>();
        public seldaFenCreateVolume() : base($"{GHResources.Prefix}{StringsGM.VolumeTitlePrefix}{StringsGM.VolumeTitle}", StringsGM.VolumeTitle, "Define a 3D mass/soil volume given its boundary surfaces"){ }
        public override GH_Exposure Exposure => GH_Exposure.quinary;
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGM.VolumeModelName, StringsGM.VolumeModelNick, StringsGM.VolumeModelDescription, GH_ParamAccess.item);
            pManager.AddBrepParameter(StringsGM.VolumeBrepName, StringsGM.VolumeBrepNick, StringsGM.VolumeBrepName, GH_ParamAccess.item);
            pManager.AddGenericParameter(StringsGM.VolumeBrepNick, StringsGM.VolumeMeshNick, StringsGM.VolumeMeshDescription, GH_ParamAccess.item);
            pManager[2].Optional = true;
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter(StringsGM.VolumeOutputName, StringsGM.VolumeOutputNick, StringsGM.VolumeOutputName, GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            if (!DA.GetData(0, ref mModel))
                return;
            Brep b = null;
            if (DA.GetData(1, ref b) && b != null)
            {
                // A Brep that is not a closed solid produces an error message and no output, and
                // nothing is added to the model.
                if (!b.IsSolid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, StringsGM.VolumeNotSolidError);
                    return;
                }
                // The duplicate is transformed, so the input Brep keeps its CAD-space position.
                Brep myB = b.DuplicateBrep();
                myB.Transform(SolviFen.SolviFen.mXformFromCAD);
                System.Collections.Generic.List<AnalysisFace> areas = AnalysisFace.CreateFaces(myB, mModel);
                // NextFreeId(1) supplies the volume id, and the volume is added to Misc before the
                // output is set.
                StructVolume sv = new StructVolume(mModel.AnalysisModel.Misc.NextFreeId(1), areas);
                mModel.AnalysisModel.Misc.Add(sv);
                DA.SetData(0, new GH_StructObj(sv));
                GH_VolumeMesh gm = null;
                // A mesh value that is not a LorvilorMeshVolume leaves MeshVolume null through the
                // as cast.
                if (DA.GetData(2, ref gm))
                    sv.MeshVolume = gm.Value as LorvilorMeshVolume;

                mExistAreas.AddRange(areas);
                mExistVolumes.Add(sv);
            }
        }
        public override void ClearData()
        {
            // Faces are cleared in Areas and volumes in Misc, each slot set to null at the
            // object's Index, before both lists are emptied.
            foreach (AnalysisFace sa in mExistAreas)
                mModel.AnalysisModel.Areas[sa.Index] = null;
            foreach (StructVolume sv in mExistVolumes)
                mModel.AnalysisModel.Misc[sv.Index] = null;
            mExistAreas.Clear();
            mExistVolumes.Clear();
            base.ClearData();
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) => base.Write(writer);
        public override Guid ComponentGuid => new Guid("e347d9b5-d03d-4bb8-9c17-00964af585f6");
        protected override Bitmap Icon => Properties.Resources.CreateSurfaces;
    }
}
