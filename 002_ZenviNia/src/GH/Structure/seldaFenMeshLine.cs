/*
 * Two components produce line mesh definitions wrapped in GH_LineMesh. One builds a
 * LorvilorMeshLine from a name, element type, number of divisions and a linear DOF flag. The other
 * passes only a name, to refer to a mesh already defined in Lorvilor. Each needs its name input to
 * produce anything, and the first also needs a division count.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure.Lorvilor;
using Grasshopper.Kernel.Parameters;

namespace ZenviNia.GH.Structure
{

    public class seldaFenCreateLineMeshDivisions : ggGHCompStructureAttributes
    {
        public seldaFenCreateLineMeshDivisions() : base("seldaFenCreateLineMeshDivisions", "Line Mesh By", "Create mesh for a beam or slab line with uniform divisions") { }
        public override GH_Exposure Exposure
        {
            // tertiary groups both line mesh components in the third toolbar section.
            get { return GH_Exposure.tertiary; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Na", "Name", GH_ParamAccess.item);
            string[] names = Enum.GetNames(typeof(LineElementType));
            // Element type defaults to 0 and divisions to 3. pManager[1] must remain the element
            // type input, because the enum names are attached by that index.
            pManager.AddIntegerParameter("Element Type", "ET", "Element Type" + ggGHBasic.enumDescription(names), GH_ParamAccess.item, 0);
            ggGHBasic.AddNamedValues(pManager[1] as Param_Integer, names);

            pManager.AddIntegerParameter("Number Divisions", "D", "number of divisions", GH_ParamAccess.item, 3);
            pManager.AddBooleanParameter("Linear DOF", "LDOF", "Linear displacement DOFs", GH_ParamAccess.item, true);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Line Mesh", "Line Mesh", "Line Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string NA = "";
                if (DA.GetData<string>(0, ref NA))
                {
                    int iET = 0;
                    // None is kept only if the element type input yields no value.
                    LineElementType et = LineElementType.None;
                    if (DA.GetData<int>(1, ref iET))
                    {
                        // An int-to-enum cast does not check range and does not throw, so any
                        // integer is kept, even one with no named LineElementType member.
                        try { et = (LineElementType)iET; } catch { }
                    }
                    int nD = 0;
                    // The division count is passed to the mesh without a range check, so zero or a
                    // negative value reaches LorvilorMeshLine unchanged.
                    if (DA.GetData<int>(2, ref nD))
                    {
                        bool bLinDOF = true;
                        // The result is ignored; without a value the flag stays true, matching the
                        // input default.
                        DA.GetData<bool>(3, ref bLinDOF);
                        // With all defaults this builds a mesh with element type
                        // (LineElementType)0, 3 divisions and linear DOF true.
                        LorvilorMeshLine mesh = new LorvilorMeshLine(NA, bLinDOF, et, nD);
                        DA.SetData(0, new GH_LineMesh(mesh));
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
                return new Guid("670BC93A-68D9-4F53-B8F3-BDFCC8500180");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenLineMdesh; }
        }
    }
    /// <summary>
    /// Component that builds a line mesh from a name alone, to refer to a mesh that already exists
    /// in Lorvilor. No element type or divisions are set.
    /// </summary>
    public class seldaFenReferLineMesh : ggGHCompStructureAttributes
    {
        public seldaFenReferLineMesh() : base("seldaFenReferLineMesh", "Reference LM", "Refence a line mesh that exists in Lorvilor") { }
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.tertiary; }
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Na", "Name", GH_ParamAccess.item);
        }
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Line Mesh", "Line Mesh", "Line Mesh", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            try
            {
                string NA = "";
                if (DA.GetData<string>(0, ref NA))
                {
                    // Only the name is given here; this constructor call passes no element type,
                    // divisions or DOF flag.
                    LorvilorMeshLine mesh = new LorvilorMeshLine(NA);
                    DA.SetData(0, new GH_LineMesh(mesh));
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
                return new Guid("5C1274F2-0496-11EB-ADC1-0242AC120002");
            }
        }
        protected override System.Drawing.Bitmap Icon
        {
            get { return ggResource.seldaFenLineMdesh; }
        }
    }
}
