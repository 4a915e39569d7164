/*
 * Two commands convert to and from IFC by calling BranoRia, mapping a true return to Success and
 * anything else to Failure.
 */
using System;
using Rhino.Commands;

namespace ZenviNia
{
  public class ggConvertToIFC : Command
  {
    public override Guid Id { get { return new Guid("{AE9528BD-01F8-4C03-B7F0-F5F77E5D9D7C}"); } }
    public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ConvertToIFC"; } }
    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      // Failure is the default, so only a true result from the converter changes it.
      Result res = Result.Failure;
      if (BranoRia.Instance.ConvertToIFC())
        res = Result.Success;
      return res;
    }
  }
  public class ggConvertFromIFC : Command
  {
    public override Guid Id { get { return new Guid("{AB13E6FA-6806-45E0-B79A-D938EC6FFF6E}"); } }
    public override string EnglishName { get { return ggPluginAssembly.strCmdPref + "ConvertFromIFC"; } }
    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      Result res = Result.Failure;
      if (BranoRia.Instance.convertFromIFC())
        res = Result.Success;
      return res;
    }
  }
}
