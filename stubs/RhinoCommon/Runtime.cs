// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): the common base of geometry.
namespace Rhino.Runtime
{
  public abstract class CommonObject
  {
    public virtual bool IsValid => true;
  }
}
