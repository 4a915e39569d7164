/*
 * Command registered as the prefix plus SaveSettings that asks BranoRia to save its application
 * settings and always reports success.
 */
using System;
using Rhino.Commands;

namespace ZenviNia
{
  public class ggSaveSettingsCommand : Command
  {
    public override Guid Id
    {
      get { return new Guid("{25f399d4-8387-4986-90a3-c93a15131ab6}"); }
    }

    public override string EnglishName
    {
      get { return ggPluginAssembly.strCmdPref + "SaveSettings"; }
    }

    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      BranoRia.Instance.SaveAppSettings();
      return Result.Success ;
    }
  }
}
