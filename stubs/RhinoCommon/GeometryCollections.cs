// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): the lists of Rhino.Geometry.Collections, views
// onto the parts that a brep, mesh or NURBS object holds.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Geometry.Collections
{
  public class BrepEdgeList : IEnumerable<BrepEdge>
  {
    List<BrepEdge> items;
    internal BrepEdgeList(List<BrepEdge> items) { this.items = items; }
    public int Count => items.Count;
    public BrepEdge this[int index] => items[index];
    public IEnumerator<BrepEdge> GetEnumerator() => items.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepFaceList : IEnumerable<BrepFace>
  {
    List<BrepFace> items;
    internal BrepFaceList(List<BrepFace> items) { this.items = items; }
    public int Count => items.Count;
    public BrepFace this[int index] => items[index];
    // Faces here are planar and their plane surfaces already fit their loops, so there is nothing to shrink or split.
    public bool ShrinkFaces() => true;
    public bool SplitKinkyFaces() => true;
    public IEnumerator<BrepFace> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepLoopList : IEnumerable<BrepLoop>
  {
    List<BrepLoop> items;
    internal BrepLoopList(List<BrepLoop> items) { this.items = items; }
    public int Count => items.Count;
    public IEnumerator<BrepLoop> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepSurfaceList
  {
    List<Surface> items;
    internal BrepSurfaceList(List<Surface> items) { this.items = items; }
    public Surface this[int index] => items[index];
  }

  public class BrepTrimList : IEnumerable<BrepTrim>
  {
    List<BrepTrim> items;
    internal BrepTrimList(List<BrepTrim> items) { this.items = items; }
    public IEnumerator<BrepTrim> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class BrepVertexList : IEnumerable<BrepVertex>
  {
    List<BrepVertex> items;
    internal BrepVertexList(List<BrepVertex> items) { this.items = items; }
    public IEnumerator<BrepVertex> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshVertexList
  {
    List<Point3f> items;
    internal MeshVertexList(List<Point3f> items) { this.items = items; }
    public int Count => items.Count;
    public Point3f this[int index] => items[index];
    public int Add(Point3d vertex) { items.Add(new Point3f((float)vertex.X, (float)vertex.Y, (float)vertex.Z)); return items.Count - 1; }
  }

  public class MeshFaceList : IEnumerable<MeshFace>
  {
    List<MeshFace> items;
    internal MeshFaceList(List<MeshFace> items) { this.items = items; }
    public int Count => items.Count;
    public int AddFace(int vertex1, int vertex2, int vertex3) => AddFace(vertex1, vertex2, vertex3, vertex3);
    public int AddFace(int vertex1, int vertex2, int vertex3, int vertex4) { items.Add(new MeshFace(vertex1, vertex2, vertex3, vertex4)); return items.Count - 1; }
    public MeshFace GetFace(int index) => items[index];
    public IEnumerator<MeshFace> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class MeshVertexColorList
  {
    List<Color> items;
    internal MeshVertexColorList(List<Color> items) { this.items = items; }
    public int Add(Color color) { items.Add(color); return items.Count - 1; }
  }

  public class NurbsCurveKnotList
  {
    List<double> knots;
    internal NurbsCurveKnotList(List<double> knots) { this.knots = knots; }
    public int Count => knots.Count;
    public double this[int index] => knots[index];
    public int KnotMultiplicity(int index) => knots.Count(k => k == knots[index]);
  }

  public class NurbsCurvePointList : IEnumerable<ControlPoint>
  {
    List<ControlPoint> points;
    internal NurbsCurvePointList(List<ControlPoint> points) { this.points = points; }
    public IEnumerator<ControlPoint> GetEnumerator() => points.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public class NurbsSurfaceKnotList
  {
    List<double> knots;
    internal NurbsSurfaceKnotList(List<double> knots) { this.knots = knots; }
    public int Count => knots.Count;
    public double this[int index] => knots[index];
    public int KnotMultiplicity(int index) => knots.Count(k => k == knots[index]);
  }

  public class NurbsSurfacePointList
  {
    Point3d[,] points;
    internal NurbsSurfacePointList(Point3d[,] points) { this.points = points; }
    public int CountU => points.GetLength(0);
    public int CountV => points.GetLength(1);
    /// <summary>
    /// Every control point comes back with weight 1, because this stub stores plain points;
    /// RhinoCommon returns each control point with the surface's own weight, so rational surfaces
    /// differ here.
    /// </summary>
    public ControlPoint GetControlPoint(int u, int v) => new ControlPoint(points[u, v], 1);
  }
}
