/*
 * Builds a new structural analysis model from a name, an optional title, a unit-set choice and a
 * node-merge distance, and outputs it wrapped in GH_StructureAnalysisModel. Input registration
 * chooses the default unit set from the active Rhino document's unit system, so the default
 * reflects whichever document is open when the inputs are registered. SolveInstance reads inputs
 * by index 0 to 3 in registration order, so reordering or inserting an input means changing both
 * methods together.
 */
using System;

namespace ZenviNia.GH.Structure
{
    public class ggCreateLorvilorModel : ggGHComp
    {
        public override System.Guid ComponentGuid => new System.Guid("{3262cc06-a33f-44e6-929d-6a96dfb32e57}");

        protected override System.Drawing.Bitmap Icon => ComponentInfo.ComponentIcon;

        public ggCreateLorvilorModel() : base(ComponentInfo.NamePrefix + "Create LORVILOR Model", "LORVILORModel", "Instantiation of LORVILOR analysis model", ComponentInfo.Category, ComponentInfo.SubCategory)
        {
        }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("LORVILOR Model", "LORVILORModel", "LORVILOR structural analysis model", Grasshopper.Kernel.GH_ParamAccess.item);
        }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.primary;
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "Name", "Name of Analysis Model.", Grasshopper.Kernel.GH_ParamAccess.item, "Structural Analysis");
            pManager.AddTextParameter("Title", "Title", "Title of Analysis Model.", Grasshopper.Kernel.GH_ParamAccess.item);
            // The enum names are used twice: in the input's description text and as named values
            // on the integer parameter.
            string[] names = Enum.GetNames(typeof(ZenviNia.Structure.StructureAnalysisModel.ModelUnits));
            // This is the fallback whenever no document is active or its unit system is not one of
            // the four mapped below. For example, a document in meters, or in any other unit,
            // keeps kN_m_t_s_C.
            ZenviNia.Structure.StructureAnalysisModel.ModelUnits units = ZenviNia.Structure.StructureAnalysisModel.ModelUnits.kN_m_t_s_C;
            Rhino.RhinoDoc r = Rhino.RhinoDoc.ActiveDoc;
            if (r != null)
            {
                if (r.ModelUnitSystem == Rhino.UnitSystem.Millimeters)
                    units = ZenviNia.Structure.StructureAnalysisModel.ModelUnits.kN_mm_kt_s_C;
                else if (r.ModelUnitSystem == Rhino.UnitSystem.Centimeters)
                    units = ZenviNia.Structure.StructureAnalysisModel.ModelUnits.Dyne_cm_g_s_C;
                else if (r.ModelUnitSystem == Rhino.UnitSystem.Feet)
                    units = ZenviNia.Structure.StructureAnalysisModel.ModelUnits.kip_ft_kslug_s_F;
                else if (r.ModelUnitSystem == Rhino.UnitSystem.Inches)
                    units = ZenviNia.Structure.StructureAnalysisModel.ModelUnits.kip_in_kslinch_s_F;
            }
            // The default is the enum member cast to int, so the input carries an integer that
            // SolveInstance casts back to ModelUnits.
            int k = pManager.AddIntegerParameter("Model Units", "Units", "Strong name of Model Units\n" + ggGHBasic.enumDescription(names), Grasshopper.Kernel.GH_ParamAccess.item, (int)units);
            ggGHBasic.AddNamedValues(pManager.Param(k) as Grasshopper.Kernel.Parameters.Param_Integer, names);

            // The default distance is expressed in CAD units: 0.0001 multiplied by mScaleToCAD.
            // SolveInstance multiplies the entered value by mScaleFromCAD before storing it as the
            // model tolerance.
            double m = 0.0001 * ZenviNia.SolviFen.SolviFen.mScaleToCAD;
            int ni = pManager.AddNumberParameter("Min Distance", "mD", "Minimum distance between nodes before connectivity check (Used for Node Equivalence)", Grasshopper.Kernel.GH_ParamAccess.item, m);

            // Only Title is optional. Name, Units and Min Distance all have defaults.
            pManager.Param(1).Optional = true;
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            string name = "";
            // Without a Name, no model is built and the output stays empty.
            if (DA.GetData(0, ref name))
            {
                ZenviNia.Structure.StructureAnalysisModel sam = new ZenviNia.Structure.StructureAnalysisModel();
                sam.AnalysisModel.Label = name;
                string title = "";
                if (DA.GetData(1, ref title))
                    sam.Information.Title = title;
                double m = 0;
                int u = 0;
                // The integer is cast to ModelUnits without a range check here, so rejecting an
                // out-of-range value rests on ApplyModelUnits returning false.
                if (DA.GetData(2, ref u))
                {
                    ZenviNia.Structure.StructureAnalysisModel.ModelUnits units = (ZenviNia.Structure.StructureAnalysisModel.ModelUnits)u;
                    if (!sam.ApplyModelUnits(units))
                    {
                        // On rejection the method returns before SetData, so no model is output
                        // for this solve.
                        AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Warning: supplied value for 'Model Units' is invalid and will be ignored");
                        return;
                    }
                }
                if (DA.GetData(3, ref m))
                    sam.AnalysisModel.ModelTolerance = m * ZenviNia.SolviFen.SolviFen.mScaleFromCAD;
                DA.SetData(0, new GH_StructureAnalysisModel(sam));
            }
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            return base.Write(writer);
        }

    }
}
