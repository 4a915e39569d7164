/*
 * Creates analysis cases flagged IsAllCase for a structural analysis model received as input. The
 * current component either links, by building a ModelAnalysisCase when the model's ModelNotesProxy
 * is unset, or adds a plain ExportableAnalysisCase to the model's exportables. Every case created
 * is recorded with its model in a tuples list. ClearData walks that list, resetting the proxy for
 * linked cases and removing the others from exportables, before calling the base clear. The hidden
 * _OBSOLETE variant has no Link input and always takes the unlinked path.
 */
using System;
using System.Collections.Generic;

namespace ZenviNia.GH.Structure
{
    public class ggReferenceStructuralAnalysis : ggGHComp
    {
        public override System.Guid ComponentGuid => new System.Guid("{0FC9DC73-8CE4-45F8-94F4-522073573FF0}");

        protected override System.Drawing.Bitmap Icon => ComponentInfo.ComponentIcon;

        public ggReferenceStructuralAnalysis() : base(ComponentInfo.NamePrefix + "Reference Structural Analysis", "StructAnalysis", "Reference to a structural analysis and loadcase in the structural analysis software",ComponentInfo.Category,ComponentInfo.SubCategory) { }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager) { pManager.AddGenericParameter("Analysis Case", "aCase", "Structural Analysis case",Grasshopper.Kernel.GH_ParamAccess.item); }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.primary;
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure", "S", "Structural Analysis Model", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "Name", "Name of the Structural Analysis Case", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddBooleanParameter("Link To LORVILOR Model", "Link to Model", "Should this be linked to the load case in the analysis software (LORVILOR)", Grasshopper.Kernel.GH_ParamAccess.item, false);
        }
        /// <summary>
        /// Each (model, case) pair created since the last clear, whether linked or not. ClearData
        /// tells the two apart by the runtime type of the case.
        /// </summary>
        System.Collections.Generic.List<Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>> tuples = new List<Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>>();
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            GH_StructureAnalysisModel x = null;
            if (DA.GetData(0, ref x))
            {
                ZenviNia.Structure.StructureAnalysisModel sam = x.Value;
                string name = "";
                if (DA.GetData(1, ref name))
                {
                    bool b = false;
                    // Link defaults to false, so the GetData result is not checked.
                    DA.GetData(2, ref b);
                    // The case is built before the Link decision. On the linked path it is
                    // replaced, so only an unlinked case ever enters exportables.
                    ExportableAnalysisCase aCase = new ExportableAnalysisCase(name) { IsAllCase = true };
                    if (b)
                    {
                        // A model that is already linked gets an error. The method then returns
                        // with nothing recorded and no output.
                        if (sam.ModelNotesProxy != null)
                        {
                            AddRuntimeMessage(Grasshopper.Kernel.GH_RuntimeMessageLevel.Error, "Warning: Cannot link model to LORVILOR Model as it is already linked to a model in LORVILOR – this setting is ignored");
                            return;
                        }
                        // The linked case gets IsAllCase too, so both paths output a case with the
                        // same flag.
                        aCase = new ModelAnalysisCase(sam, name) { IsAllCase = true };
                    }
                    else sam.exportables.Add(aCase);
                    // Both paths are recorded here, after the already-linked check has passed.
                    tuples.Add(new Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>(sam, aCase));
                    DA.SetData(0, new GH_StructureAnalysisCase(aCase));
                }
            }
        }
        public override void ClearData()
        {
            // Undoes every recorded change before base.ClearData, and empties the list so the undo
            // is not repeated.
            foreach (Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase> t in tuples)
            {
                if (t.Item2 is ModelAnalysisCase)
                    t.Item1.ModelNotesProxy = null;
                else t.Item1.exportables.Remove(t.Item2);
            }
            tuples.Clear();
            base.ClearData();
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
    }
    /// <summary>
    /// Hidden from the toolbar. It behaves like the unlinked path of ggReferenceStructuralAnalysis:
    /// an IsAllCase case is added to exportables and recorded.
    /// </summary>
    public class ggReferenceStructuralAnalysis_OBSOLETE : ggGHComp
    {
        public override System.Guid ComponentGuid => new System.Guid("{C89C40C4-324C-4de5-B02F-1B76F304709B}");

        protected override System.Drawing.Bitmap Icon => ComponentInfo.ComponentIcon;

        public ggReferenceStructuralAnalysis_OBSOLETE() : base(ComponentInfo.NamePrefix + "Reference Structural Analysis OBSOLETE", "StructAnalysis", "Reference to a structural analysis and loadcase in the structural analysis software", ComponentInfo.Category, ComponentInfo.SubCategory) { }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager) { pManager.AddGenericParameter("Analysis Case", "aCase", "Structural Analysis case", Grasshopper.Kernel.GH_ParamAccess.item); }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.hidden;
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Structure", "S", "Structural Analysis Model", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "Name", "Name of the Structural Analysis Case", Grasshopper.Kernel.GH_ParamAccess.item);
        }
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            GH_StructureAnalysisModel x = null;
            if (DA.GetData(0, ref x))
            {
                ZenviNia.Structure.StructureAnalysisModel sam = x.Value;
                string name = "";
                if (DA.GetData(1, ref name))
                {
                    ExportableAnalysisCase aCase = new ExportableAnalysisCase(name) { IsAllCase = true };
                    // The case is added to the shared model, and the pair is recorded on the next
                    // line so ClearData can remove it.
                    sam.exportables.Add(aCase);
                    tuples.Add(new Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>(sam, aCase));
                    DA.SetData(0, new GH_StructureAnalysisCase(aCase));
                }
            }
        }
        /// <summary>
        /// The field is declared after SolveInstance, but it is initialized when the component is
        /// constructed, so it is ready before any solve.
        /// </summary>
        System.Collections.Generic.List<Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>> tuples = new List<Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase>>();
        public override void ClearData()
        {
            // Every recorded case is unlinked, so each one is only removed from its model's
            // exportables.
            foreach (Tuple<ZenviNia.Structure.StructureAnalysisModel, ExportableAnalysisCase> t in tuples)
                t.Item1.exportables.Remove(t.Item2);
            tuples.Clear();
            base.ClearData();
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
    }
}
