/*
 * Builds a volume mesh definition from a name, element type, element size, element shape and a
 * linear DOF flag, and wraps it in a GH_VolumeMesh for the single output. Only the name is
 * required. The element size is multiplied by SolviFen.SolviFen.mScaleFromCAD before the mesh
 * stores it.
 */
using System; 
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure.Lorvilor;
using Grasshopper.Kernel.Parameters;
using ZenviNia.SolviFen;

namespace ZenviNia.GH.Structure
{
    public class seldaFenCreateIrregularVolumeMesh : ggGHCompStructureAttributes
    {
        public seldaFenCreateIrregularVolumeMesh() : base("seldaFenCreateIrregularVolumeMesh", "Volume Mesh MD", "Create volume mesh with given element size or number of divisions.") { }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary; }
        }

        /// <summary>
        /// pManager[1] and pManager[3] refer to the element type and element shape inputs by
        /// position, so inserting an input before them would attach the enum names to the wrong
        /// parameter. The defaults 1 and 2 are integer values of VolumeElementType and
        /// VolumeShapeType.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Na", "Name", GH_ParamAccess.item);
            string[] names = Enum.GetNames(typeof(VolumeElementType));
            pManager.AddIntegerParameter("Element Type", "ET", "Create mesh for a Slab with given element size" + ggGHBasic.enumDescription(names), GH_ParamAccess.item, 1);
            ggGHBasic.AddNamedValues(pManager[1] as Param_Integer, names);

            pManager.AddNumberParameter("Element Size", "LT", "Length of mesh dimension", GH_ParamAccess.item);

            names = Enum.GetNames(typeof(VolumeShapeType));
            pManager.AddIntegerParameter("Element Shape", "ES", "Create mesh for a Slab with given element size" + ggGHBasic.enumDescription(names), GH_ParamAccess.item, 2);
            ggGHBasic.AddNamedValues(pManager[3] as Param_Integer, names);

            pManager.AddBooleanParameter("Linear DOF", "LDOF", "Linear displacement DOFs", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("PS Mesh", "PSM", "Is Parametric surface meshed", GH_ParamAccess.item, false);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Volume Mesh", "Volume Mesh", "Volume Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string NA = "";
                if (DA.GetData<string>(0, ref NA))
                {
                    int iET = 0;
                    // Stress is kept only if input 1 yields nothing. That input has a default of
                    // 1, so the cast usually runs, and an int-to-enum cast accepts any integer,
                    // including one with no named member.
                    VolumeElementType et = VolumeElementType.Stress;
                    if (DA.GetData<int>(1, ref iET))
                    {
                        et = (VolumeElementType)iET;
                    }
                    double len = 0;
                    // The result is not checked, so a missing size leaves len at 0 and a mesh with
                    // size 0 is still built.
                    DA.GetData<double>(2, ref len);
                    VolumeShapeType est = VolumeShapeType.Tetrahedral;
                    // iET is reused to read the shape index; with the default 2 the shape becomes
                    // (VolumeShapeType)2.
                    if (DA.GetData<int>(3, ref iET))
                    {
                        est = (VolumeShapeType)iET;
                    }
                    bool numberDivisions = false, bLinDOF = true;
                    DA.GetData<bool>(4, ref bLinDOF);
                    // The PS Mesh flag is read into numberDivisions and is not passed to
                    // LorvilorMeshVolume.
                    DA.GetData<bool>(5, ref numberDivisions);
                    
                    // The stored size is len times the CAD scale factor; for example, a size of
                    // 0.5 and a factor of 2 give 1.
                    LorvilorMeshVolume mesh = new LorvilorMeshVolume(NA, len * SolviFen.SolviFen.mScaleFromCAD, bLinDOF, et, est);
                    DA.SetData(0, new GH_VolumeMesh(mesh));
                }
            }
            catch (Exception ex)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message + NewLine + ex.StackTrace);
            }
        }
        public override Guid ComponentGuid
        {
            get
            {
                return new Guid("5718D859-386F-4F5E-A746-7C7A5E15D4A5");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenSurfaceMeshd; }
        }
    }
}
