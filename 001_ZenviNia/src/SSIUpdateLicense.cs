/*
 * Command named with the plug-in's command prefix that runs BranoRia's license update and casts
 * its return value straight to a command Result.
 */
using Rhino.Commands;
using System;

namespace ZenviNia
{
    public class SSIUpdateLicense : Command
    {
        public override Guid Id { get { return new Guid("{6876FE2F-5E66-48D3-AC51-9A6464026396}"); } }
        public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ZZLicenseUpdate"; } }
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            return (Result)BranoRia.Instance.updateLicense();
        }
    }
}
