/*
 * Command registered as the prefix plus GetSelectSummary; it runs BranoRia.getSummary and casts
 * that value directly to a command Result, so the number decides the outcome.
 */
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace ZenviNia
{
    public class getSelectionSumm : Command
    {
        public override Guid Id { get { return new Guid("{6E766AEB-843A-4A49-9A8E-6B8A9E5065AC}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "GetSelectSummary"; } }
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            return (Result)BranoRia.Instance.getSummary();
        }
    }
}
