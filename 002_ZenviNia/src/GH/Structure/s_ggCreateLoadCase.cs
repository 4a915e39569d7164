/*
 * Attaches load cases to an analysis case that another component created and passes in. One
 * component builds a numbered load case with an analysis flag; the other builds one from a name
 * alone. Both append the new LoadCaseExport to the shared case's Loads list and record the pair in
 * their own tuples list. ClearData uses that list to take back each added load before calling the
 * base clear, so repeated solves do not pile copies onto the same case. The output is the load
 * wrapped in GH_LoadCase.
 */
using System;
using System.Collections.Generic;

namespace ZenviNia.GH.Structure
{
    public class ggCreateLoadCase : ggGHComp
    {
        public override System.Guid ComponentGuid => new System.Guid("{CCE6F88A-1D03-4F68-9FF6-E625AC812BEF}");

        protected override System.Drawing.Bitmap Icon => ComponentInfo.ComponentIcon;

        public ggCreateLoadCase() : base(ComponentInfo.NamePrefix + "Create Load Case", "LoadCase", "Instantiation of load case along with analysis type in the structural analysis software",ComponentInfo.Category,ComponentInfo.SubCategory) { }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager) { pManager.AddGenericParameter("Load Case", "LC", "Load case from LORVILOR software",Grasshopper.Kernel.GH_ParamAccess.item); }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.primary;
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            int k = pManager.AddGenericParameter("Analysis Case", "aCase", "Structural analysis case",Grasshopper.Kernel.GH_ParamAccess.item); 
            pManager.AddTextParameter("Name", "Name", "Name of the load case", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddIntegerParameter("Number", "Num", "Unique number for the load case matching the number in LORVILOR",Grasshopper.Kernel.GH_ParamAccess.item,1);
            pManager.AddBooleanParameter("Analysis", "Analysis", "Should the load case be analysed",Grasshopper.Kernel.GH_ParamAccess.item,false);
        }
        /// <summary>
        /// Each (analysis case, load) pair this component has added since its last clear. The case
        /// object belongs upstream and is shared, so this list is the only record of what to
        /// remove.
        /// </summary>
        System.Collections.Generic.List<Tuple<ExportableAnalysisCase, LoadCaseExport>> tuples = new List<Tuple<ExportableAnalysisCase, LoadCaseExport>>();
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            GH_StructureAnalysisCase x = null;
            if (DA.GetData(0, ref x))
            {
                // The cast with "as" gives null if the wrapped value is not a LorvilorAnalysisCase,
                // and the Add below would then throw.
                ExportableAnalysisCase analysisCase = x.Value as ExportableAnalysisCase;
                string name = "";
                // A missing Name leaves the analysis case unchanged and outputs nothing.
                if (DA.GetData(1, ref name))
                {
                    int num = 0;
                    bool a = false;
                    // Number and Analysis have registered defaults of 1 and false, so their
                    // GetData results are not checked; the initial 0 and false are only
                    // placeholders.
                    DA.GetData(2, ref num);
                    DA.GetData(3, ref a);
                    // isFlagged carries the Analysis input.
                    LoadCaseExport lLC = new LoadCaseExport(num, name) { isFlagged = a };
                    analysisCase.Loads.Add(lLC);
                    // The exact instance added to Loads is recorded, and ClearData removes that
                    // same instance.
                    tuples.Add(new Tuple<ExportableAnalysisCase, LoadCaseExport>(analysisCase, lLC));
                    DA.SetData(0, new GH_LoadCase(lLC));
                }
            }
        }
        public override void ClearData()
        {
            // Runs before base.ClearData, undoing every load added since the last clear. The list
            // is then emptied so a later clear does not remove again.
            foreach (Tuple<ExportableAnalysisCase, LoadCaseExport> t in tuples)
                t.Item1.Loads.Remove(t.Item2);
            tuples.Clear();
            base.ClearData();
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
    }
    /// <summary>
    /// Follows the same add-and-record flow as ggCreateLoadCase, but builds the load from its name
    /// only, with no number or analysis flag. Its output also carries a GH_LoadCase.
    /// </summary>
    public class ggReferenceLoadCase : ggGHComp
    {
        public override System.Guid ComponentGuid => new System.Guid("{c33b005e-24f2-41e4-829a-a18661a75917}");

        protected override System.Drawing.Bitmap Icon => ComponentInfo.ComponentIcon;

        public ggReferenceLoadCase() : base(ComponentInfo.NamePrefix + "Reference Load Case", "LoadCase", "Reference to load case from LORVILOR", ComponentInfo.Category, ComponentInfo.SubCategory) { }
        protected override void RegisterOutputParams(Grasshopper.Kernel.GH_Component.GH_OutputParamManager pManager) { pManager.AddGenericParameter("Structural Analysis Case", "aCase", "Structural Analysis case", Grasshopper.Kernel.GH_ParamAccess.item); }
        public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.primary;
        protected override void RegisterInputParams(Grasshopper.Kernel.GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Analysis Case", "aCase", "Structural analysis case", Grasshopper.Kernel.GH_ParamAccess.item);
            pManager.AddTextParameter("Name", "Name", "Name of the load case", Grasshopper.Kernel.GH_ParamAccess.item);
        }
        System.Collections.Generic.List<Tuple<ExportableAnalysisCase, LoadCaseExport>> tuples = new List<Tuple<ExportableAnalysisCase, LoadCaseExport>>();
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            GH_StructureAnalysisCase x = null;
            if (DA.GetData(0, ref x))
            {
                // This uses the same "as" cast as ggCreateLoadCase, with the same null outcome
                // when the wrapped value is of another type.
                ExportableAnalysisCase analysisCase = x.Value as ExportableAnalysisCase;
                string name = "";
                if (DA.GetData(1, ref name))
                {
                    LoadCaseExport lLC = new LoadCaseExport(name);
                    analysisCase.Loads.Add(lLC);
                    tuples.Add(new Tuple<ExportableAnalysisCase, LoadCaseExport>(analysisCase, lLC));
                    DA.SetData(0, new GH_LoadCase(lLC));
                }
            }
        }
        public override void ClearData()
        {
            // Takes back every load this component added, in the same way as
            // ggCreateLoadCase.ClearData.
            foreach (Tuple<ExportableAnalysisCase, LoadCaseExport> t in tuples)
                t.Item1.Loads.Remove(t.Item2);
            tuples.Clear();
            base.ClearData();
        }
        public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return base.Write(writer); }
    }
}
