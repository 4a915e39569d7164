/*
 * Command that tells the BranoRia singleton to disable its event watcher and always reports
 * success, since no return value is checked.
 */
using System;
using Rhino.Commands;

namespace ZenviNia
{
  public class disableEventWatcher : Command
  {
    public override Guid Id { get { return new Guid("{93D86258-1880-499C-8390-FA6C57BE99EA}"); } }
    public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "DisableEventWatcher"; } }
    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      BranoRia.Instance.disableEventWatcher();
      return Result.Success ;
    }
  }
}
