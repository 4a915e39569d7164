/*
 * Command named by ggPluginAssembly.mLicRequest that returns BranoRia's license-request Result
 * unchanged as its own result.
 */
using System;
using Rhino.Commands;

namespace ZenviNia
{
  public class SSIRequestLicense : Command
  {
    public override Guid Id { get { return new Guid("{8F8A55E8-01DA-47F1-81F9-7D8A7922A483}"); } }
    public override string EnglishName { get { return ggPluginAssembly.mLicRequest; } } 
    protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
    {
      return BranoRia.Instance.requestLicense() ;
    }
  }
}
