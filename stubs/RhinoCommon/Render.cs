// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): the Rhino.Render namespace, which the code imports
// without using any of its types; this internal marker is all it holds.
namespace Rhino.Render
{
  internal static class RenderNamespace { }
}
