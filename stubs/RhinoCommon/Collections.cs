// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): Rhino.Collections lists and the Polyline built on them.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
  public class RhinoList<T> : IEnumerable<T>
  {
    internal List<T> items;
    public RhinoList() { items = new List<T>(); }
    public RhinoList(int initialCapacity) { items = new List<T>(initialCapacity); }
    public RhinoList(IEnumerable<T> collection) { items = new List<T>(collection); }
    public int Count => items.Count;
    public T this[int index] { get => items[index]; set => items[index] = value; }
    public void Add(T item) => items.Add(item);
    public void RemoveAt(int index) => items.RemoveAt(index);
    public void Reverse() => items.Reverse();
    public RhinoList<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> converter) => new RhinoList<TOutput>(items.ConvertAll(converter));
    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
  }

  public class Point3dList : RhinoList<Point3d>
  {
    public Point3dList() { }
    public Point3dList(int initialCapacity) : base(initialCapacity) { }
    public Point3dList(IEnumerable<Point3d> collection) : base(collection) { }
    public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));
    public void Transform(Transform xform) { for (int i = 0; i < items.Count; i++) items[i] = xform.Apply(items[i]); }
    public BoundingBox BoundingBox => BoundingBox.FromPoints(items);
  }

  public class CurveList : RhinoList<Curve>
  {
    public CurveList(IEnumerable<Curve> collection) : base(collection) { }
  }
}

namespace Rhino.Geometry
{
  public class Polyline : Rhino.Collections.Point3dList
  {
    public Polyline() { }
    public Polyline(int initialCapacity) : base(initialCapacity) { }
    public Polyline(IEnumerable<Point3d> collection) : base(collection) { }
    public bool IsClosed => Count > 2 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
  }
}
