/*
 * Command that asks whether the model should come from the clipboard or a file, then passes that
 * choice to BranoRia.openModel with an empty file name.
 */
using System;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace ZenviNia
{
  [CommandStyle(Style.ScriptRunner)]
  public class GGInterpret : Command
  {
    public override string EnglishName { get { return "ggImportLorvilor"; } }
    public override Guid Id { get { return new Guid("{57BC573B-5B8F-40F2-9B56-6BF96014D357}"); } }
    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      GetOption go = new GetOption();
      OptionToggle source = new OptionToggle(true, "Clipboard", "File");
      int index = go.AddOptionToggle("Input", ref source);
      go.AcceptNothing(true);
      GetResult result = go.Get();
      // Toggling the option returns GetResult.Option, so the prompt repeats until Enter or cancel.
      while (result == GetResult.Option)
        result = go.Get();
      if (result == GetResult.Cancel)
        return Result.Cancel;
      // The toggle's value is true for File, its starting value, and false for Clipboard.
      return (BranoRia.Instance.openModel(doc, "", source.CurrentValue, mode == RunMode.Interactive) ? Result.Success : Result.Failure);
    }
  }
}
