/*
 * Command registered as the prefix plus ExportPoints; it runs BranoRia's node extraction and casts
 * the returned value straight to a command Result.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class  exportCoords : Command
    {
        public override Guid Id { get { return new Guid("{1F34CF86-A083-4556-B698-6E9093111778}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ExportPoints"; } } 
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            return (Result)BranoRia.Instance.extractNodes();
        }
    }
}
