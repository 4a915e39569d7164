using System.Collections.Generic;
using System.IO;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using ZenviNia.GH.Structure;
using ZenviNia.Structure;

namespace ZenviNia.Tests
{
    // A Grasshopper document the component tests add components to, over a new Rhino document.
    public abstract class GhDocumentTest
    {
        protected readonly GH_Document doc = new GH_Document();

        protected GhDocumentTest() { RhinoDoc.ActiveDoc = RhinoDoc.Create(null); }

        // Adds the component; each input is wired to a component's first output or set as persistent data (an array gives its items).
        protected T Add<T>(T component, params object[] inputs) where T : GH_Component
        {
            doc.AddObject(component, false, doc.Objects.Count);
            for (int i = 0; i < inputs.Length; i++)
                if (inputs[i] is GH_Component source)
                    component.Params.Input[i].AddSource(source.Params.Output[0]);
                else if (inputs[i] != null && component.Params.Input[i] is Grasshopper.Kernel.Parameters.Param_Integer integer)
                    integer.SetPersistentData(inputs[i]);
                else if (inputs[i] != null)
                    ((GH_PersistentParam<IGH_Goo>)component.Params.Input[i]).SetPersistentData(inputs[i] as object[] ?? new[] { inputs[i] });
            return component;
        }

        protected static List<IGH_Goo> Out(GH_Component component, int index = 0) => component.Params.Output[index].VolatileData.AllData(true).ToList();

        protected static StructureAnalysisModel ModelOf(GH_Component model) => ((GH_StructureAnalysisModel)Out(model).Single()).Value;

        // The analysis-program file that the bake writes behind its licence check, as text.
        internal static string Report(StructureAnalysisModel model)
        {
            string path = Path.GetTempFileName();
            model.WriteReportFile(path, null, null);
            string text = File.ReadAllText(path);
            File.Delete(path);
            return text;
        }

        // What read gives while the thread runs under the named culture (e.g. "de-DE", whose decimal separator is the comma).
        internal static T UnderCulture<T>(string cultureName, System.Func<T> read)
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(cultureName);
            try { return read(); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}
