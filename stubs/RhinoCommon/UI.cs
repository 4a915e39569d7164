// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): the host's main window for Eto dialogs. The
// stand-in host is a console program with no main window, so dialogs open without an owner.
namespace Rhino.UI
{
  public static class RhinoEtoApp
  {
    public static Eto.Forms.Window MainWindow => null;
  }
}
