/*
 * Two components build surface mesh definitions from a name, an element type, an element size and
 * the linear DOF and reduced integration flags, and output them wrapped in GH_SurfaceMesh. The
 * regular version adds a flag asking for matched edge lengths and angles and builds a
 * LorvilorMeshSurfaceRegular. The other builds a LorvilorMeshSurfaceIrregular. In both, the name
 * and element size must be read for any output, and the size is multiplied by
 * SolviFen.SolviFen.mScaleFromCAD before the mesh gets it.
 */
using System; 
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure.Lorvilor;
using Grasshopper.Kernel.Parameters;
using ZenviNia.SolviFen;

namespace ZenviNia.GH.Structure
{
    public class seldaFenCreateRegularSurfaceMesh : ggGHCompStructureAttributes
    {
        public seldaFenCreateRegularSurfaceMesh() : base("seldaFenCreateRegularSurfaceMesh", "Surface Mesh RD", "Create mesh for a slab surface with regular divisions") { }
        public override GH_Exposure Exposure
        {
            // quarternary places both surface mesh components in the fourth toolbar group.
            get { return GH_Exposure.quarternary; }
        }

        /// <summary>
        /// Indices 0 to 5 are name, element type, size, linear DOF, reduced integration and
        /// regular, and SolveInstance reads them by these numbers. pManager[1] must stay the
        /// element type so the enum names land on it.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Na", "Name", GH_ParamAccess.item);
            string[] names = Enum.GetNames(typeof(SurfaceElementType));
            pManager.AddIntegerParameter("Element Type", "ET", "Element Type" + ggGHBasic.enumDescription(names), GH_ParamAccess.item, 1);
            ggGHBasic.AddNamedValues(pManager[1] as Param_Integer, names);

            pManager.AddNumberParameter("Element Size", "LT", "Length of mesh dimension", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Linear DOF", "LDOF", "Linear displacement DOFs", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Reduced Integration", "Ri", "Reduced integration", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Regular", "R", "Script will try to match lengths and angles of edges for even spacing", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Surface Mesh", "Surface Mesh", "Surface Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string NA = "";
                if (DA.GetData<string>(0, ref NA))
                {
                    int iET = 0;
                    // ThickShell is the fallback only when input 1 gives no value; its default of
                    // 1 normally applies instead.
                    SurfaceElementType et = SurfaceElementType.ThickShell;
                    if (DA.GetData<int>(1, ref iET))
                    {
                        // The enum cast accepts any integer without throwing, so an out-of-range
                        // number is passed on as it is.
                        try { et = (SurfaceElementType)iET; } catch { }
                    }
                    double len = 0;
                    // A missing element size ends the solve with no output, because the mesh is
                    // built only inside this branch.
                    if (DA.GetData<double>(2, ref len))
                    {
                        // The local initial values match the input defaults, so the three flags
                        // are true when their inputs are empty.
                        bool bLinDOF = true, bReducedIntegration = true, regular = true;
                        DA.GetData<bool>(3, ref bLinDOF);
                        DA.GetData<bool>(4, ref bReducedIntegration);
                        DA.GetData<bool>(5, ref regular);
                        // The arguments do not follow input order: scaled size, reduced
                        // integration, element type, linear DOF, then regular. For a size of 0.25
                        // and a scale factor of 4, the mesh receives 1.
                        LorvilorMeshSurface mesh = new LorvilorMeshSurfaceRegular(NA, len * SolviFen.SolviFen.mScaleFromCAD, bReducedIntegration, et, bLinDOF, regular);
                        DA.SetData(0, new GH_SurfaceMesh(mesh));
                    }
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
                return new Guid("0913F3A7-073E-4754-A223-515A8A62AD7A"); 
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenSurfaceMeshd; }
        }
    }
    /// <summary>
    /// Same as the regular surface mesh but without the Regular flag. It builds a
    /// LorvilorMeshSurfaceIrregular from an element size.
    /// </summary>
    public class seldaFenCreateIrregularSurfaceMesh : ggGHCompStructureAttributes
    {
        public seldaFenCreateIrregularSurfaceMesh() : base("seldaFenCreateIrregularSurfaceMesh", "Surface Mesh MD", "Create mesh for a slab surface with element size") { }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Na", "Name", GH_ParamAccess.item);
            string[] names = Enum.GetNames(typeof(SurfaceElementType));
            // Element type defaults to 1 and is read as a SurfaceElementType by the cast in
            // SolveInstance; ThickShell applies only if no value arrives.
            pManager.AddIntegerParameter("Element Type", "ET", "Element Type" + ggGHBasic.enumDescription(names), GH_ParamAccess.item, 1);
            ggGHBasic.AddNamedValues(pManager[1] as Param_Integer, names);
            pManager.AddNumberParameter("Element Size", "LT", "Length of mesh triangle dimension", GH_ParamAccess.item);
            pManager.AddBooleanParameter("Linear DOF", "LDOF", "Linear displacement DOFs", GH_ParamAccess.item, true);
            pManager.AddBooleanParameter("Reduced Integration", "Ri", "Reduced integration", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Surface Mesh", "Surface Mesh", "Surface Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string NA = "";
                if (DA.GetData<string>(0, ref NA))
                {
                    int iET = 0;
                    SurfaceElementType et = SurfaceElementType.ThickShell;
                    if (DA.GetData<int>(1, ref iET))
                    {
                        try { et = (SurfaceElementType)iET; } catch { }
                    }
                    double len = 0;
                    // As in the regular component, no output is produced without an element size.
                    if (DA.GetData<double>(2, ref len))
                    {
                        bool bLinDOF = true, bReducedIntegration = true;
                        DA.GetData<bool>(3, ref bLinDOF);
                        DA.GetData<bool>(4, ref bReducedIntegration);
                        // Same argument order as the regular mesh, without the final regular flag.
                        // Both subclasses are held as LorvilorMeshSurface and wrapped the same
                        // way.
                        LorvilorMeshSurface mesh = new LorvilorMeshSurfaceIrregular(NA, len * SolviFen.SolviFen.mScaleFromCAD, bReducedIntegration, et, bLinDOF);
                        DA.SetData(0, new GH_SurfaceMesh(mesh));
                    }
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
                return new Guid("1ECD54B4-3AE2-4D17-90BB-05A08C78A59F");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenSurfaceMeshd; }
        }
    }
}
