/*
 * Command that prints the executing assembly's name and version to the command line and always
 * succeeds.
 */
using System.Reflection;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace ZenviNia
{
  public class ssiVerCommand : Command
  {
    public override Guid Id { get { return new Guid("{F7D6C0A8-7283-41F4-BFAE-07615CCD4338}"); } }
    public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "Version"; } }
    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      Assembly win = Assembly.GetExecutingAssembly();
      // GetName() is concatenated as its full display name, which includes name, version, culture
      // and key token, followed by the bare version string.
      Rhino.RhinoApp.Write(win.GetName() + " Version " + win.GetName().Version.ToString() + "\n");
      return Result.Success ;
    }
  }
}
