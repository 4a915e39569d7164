// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): display. The stand-in host has no viewports, so the
// pipeline has nowhere to draw and its draw calls do nothing.
using System.Drawing;
using Rhino.Geometry;

namespace Rhino.Display
{
  public class DisplayMaterial { }

  public class DisplayPipeline
  {
    public void DrawBrepShaded(Brep brep, DisplayMaterial material) { }
    public void DrawBrepWires(Brep brep, Color color, int wireDensity) { }
    public void DrawMeshFalseColors(Mesh mesh) { }
    public void DrawMeshWires(Mesh mesh, Color color, int thickness) { }
  }
}
