/*
 * Creates analysis cases inside a structural analysis model received as input. A case is either
 * added to the model's exportables list or built as a ModelAnalysisCase from the model and name. A
 * model whose ModelNotesProxy is already set is refused any new linked case. Each component
 * records the models and cases it touched, so that ClearData can reset ModelNotesProxy to null or
 * remove the case from exportables on the shared model objects. The hidden _OBSOLETE variant has
 * no Link input and always builds a linked case.
 */
using System;
using System.Collections.Generic;

namespace ZenviNia.GH.Structure
{
    public class ggCreateStructuralAnalysis : ggGHComp
    {
        public override System.Guid ComponentGuid => new System.Guid("{2d26fb37-7059-47f7-b84e-9e03b30dd918}");

        protected override System.Drawing.Bitmap Icon => ComponentInfo.ComponentIcon;

        /// <summary>
        /// tuples holds unlinked cases added to a model's exportables. mAnalysisCaseReferences
        /// holds models that were given a linked case.
        /// </summary>
        System.Collections.Generic.List<Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>> tuples = new List<Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>>();
        List<ZenviNia.Structure.StructureAnalysisModel> mAnalysisCaseReferences = new List<ZenviNia.Structure.StructureAnalysisModel>();
        public ggCreateStructuralAnalysis() : base(ComponentInfo.NamePrefix + "Create Structural Analysis", "StructAnalysis", "Instance of Structural Analysis in Analysis Model", ComponentInfo.Category, ComponentInfo.SubCategory) { }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("Analysis Case", "aCase", "Structural analysis case", Grasshopper.Kernel.GH_ParamAccess.item);
        }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.primary;
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            int k = pManager.AddGenericParameter("Structure", "S", "Structural Analysis Model", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "Name", "Name of the Structural Analysis Case", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddBooleanParameter("Link To Model", "Link", "Should this be linked to the load case in the Structural Model", Grasshopper.Kernel.GH_ParamAccess.item, false);
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            GH_StructureAnalysisModel x = null;
            if (DA.GetData(0, ref x))
            {
                ZenviNia.Structure.StructureAnalysisModel sam = x.Value;
                bool b = false;
                // Link defaults to false. It is read before Name, so the linked-model check below
                // runs even when no Name is supplied.
                DA.GetData(2, ref b);
                // Only a linking request is blocked by an existing proxy; an unlinked case can
                // still be added to a linked model. The early return sets no output.
                if (b && sam.ModelNotesProxy != null)
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Warning: A new structural analysis case cannot be created after the structural analysis model is linked – this setting is ignored.");
                    return;
                }

                string name = "";
                // Without a Name, no case is created and nothing is recorded.
                if (DA.GetData(1, ref name))
                {
                    ExportableAnalysisCase aCase = null;
                    if (b)
                    {
                        aCase = new ModelAnalysisCase(sam, name);
                        // The linked case constructor is given the model, and only the model is
                        // recorded here. On clear, its mLORVILORModel is reset to null to release the
                        // link.
                        mAnalysisCaseReferences.Add(sam);
                    }
                    else
                    {
                        aCase = new ExportableAnalysisCase(name);
                        // The unlinked case becomes part of the shared model here, and is recorded
                        // so ClearData can remove it again.
                        sam.exportables.Add(aCase);
                        tuples.Add(new Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>(sam, aCase));
                    }
                    DA.SetData(0, new GH_StructureAnalysisCase(aCase));
                }
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }

        public override void ClearData()
        {
            // Here base.ClearData runs before the undo steps, whereas the load-case components
            // undo first.
            base.ClearData();
            // Resets ModelNotesProxy on every model that was given a linked case, which lets a
            // later solve link it again.
            foreach (ZenviNia.Structure.StructureAnalysisModel sam in mAnalysisCaseReferences)
                sam.ModelNotesProxy = null;
            mAnalysisCaseReferences.Clear();
            foreach (Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase> t in tuples)
            {
                // Each recorded pair either has its model's proxy reset, when the case is a
                // ModelAnalysisCase, or has the case removed from exportables.
                if (t.Item2 is ModelAnalysisCase)
                    t.Item1.ModelNotesProxy = null;
                else t.Item1.exportables.Remove(t.Item2);
            }
            tuples.Clear();
        }
    }
    /// <summary>
    /// Hidden from the toolbar. It has no Link input and builds a linked ModelAnalysisCase on every
    /// solve that has a model and a name.
    /// </summary>
    public class ggCreateStructuralAnalysis_OBSOLETE : ggGHComp
    {
        public override System.Guid ComponentGuid => new System.Guid("{78A2D31C-9E6C-4081-B75C-51440740A73F}");

        protected override System.Drawing.Bitmap Icon => ComponentInfo.ComponentIcon;

        List<ZenviNia.Structure.StructureAnalysisModel> mAnalysisModelReferences = new List<ZenviNia.Structure.StructureAnalysisModel>();
        public ggCreateStructuralAnalysis_OBSOLETE() : base(ComponentInfo.NamePrefix + "Create Structural Analysis", "StructAnalysis", "Instance of Structural Analysis in Analysis Model", ComponentInfo.Category, ComponentInfo.SubCategory) { }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager) { pManager.AddGenericParameter("Analysis Case", "aCase", "Structural analysis case", Grasshopper.Kernel.GH_ParamAccess.item); }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure", "S", "Structural Analysis Model", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "Name", "Name of the Structural Analysis Case", Grasshopper.Kernel.GH_ParamAccess.item);
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            base.SolveInstance(DA);
            GH_StructureAnalysisModel x = null;
            if (DA.GetData(0, ref x))
            {
                ZenviNia.Structure.StructureAnalysisModel sam = x.Value;
                // Refuses whenever the model's proxy is already set, since this variant only
                // creates linked cases.
                if (sam.ModelNotesProxy != null)
                {
                    AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Warning: A new structural analysis case cannot be created after the structural analysis model is linked – this setting is ignored.");
                    return;
                }

                string name = "";
                if (DA.GetData(1, ref name))
                {
                    ModelAnalysisCase aCase = new ModelAnalysisCase(sam, name);
                    DA.SetData(0, new GH_StructureAnalysisCase(aCase));
                    // The model is recorded only after the case has been output, so a solve that
                    // returns early leaves nothing to reset.
                    mAnalysisModelReferences.Add(sam);
                }
            }
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }

        /// <summary>
        /// Releases every link this component made, by clearing mLORVILORModel on each model it
        /// touched.
        /// </summary>
        public override void ClearData()
        {

            base.ClearData();
            foreach (ZenviNia.Structure.StructureAnalysisModel sam in mAnalysisModelReferences)
                sam.ModelNotesProxy = null;
            mAnalysisModelReferences.Clear();
        }
    }
}
