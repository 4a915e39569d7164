// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): geometry base classes and curves (lines,
// polylines, arcs, poly-curves, NURBS evaluated simply). Lengths, closest points and planes are exact for lines, polylines and
// arcs; other curves are measured over a fine polyline through them.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Collections;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public abstract class GeometryBase : Rhino.Runtime.CommonObject
  {
    public abstract GeometryBase Duplicate();
    public abstract bool Transform(Transform xform);
    public abstract BoundingBox GetBoundingBox(bool accurate);
    public BoundingBox GetBoundingBox(Plane plane)
    {
      var g = Duplicate();
      if (g == null || !g.Transform(Geometry.Transform.ChangeBasis(Plane.WorldXY, plane))) return BoundingBox.Empty;
      return g.GetBoundingBox(true);
    }
    public bool Scale(double scaleFactor) => Transform(Geometry.Transform.Scale(Point3d.Origin, scaleFactor));
    public virtual bool MakeDeformable() => true;
  }

  public class Point : GeometryBase
  {
    Point3d location;
    internal Point(Point3d location) { this.location = location; }
    public Point3d Location { get => location; internal set => location = value; }
    public override GeometryBase Duplicate() => new Point(location);
    public override bool Transform(Transform xform) { location = xform.Apply(location); return true; }
    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(location, location);
    public override bool IsValid => location.IsValid;
  }

  public abstract class Curve : GeometryBase
  {
    internal const double Tiny = 1e-10;
    public abstract Interval Domain { get; }
    public abstract Point3d PointAt(double t);
    public abstract bool Reverse();
    public virtual int Degree => 1;
    public virtual Vector3d TangentAt(double t)
    {
      Interval d = Domain;
      double h = Math.Max(Math.Abs(d.Length) * 1e-6, 1e-12);
      double a = Math.Max(d.Min, t - h), b = Math.Min(d.Max, t + h);
      return (PointAt(b) - PointAt(a)).Unit;
    }
    public Point3d PointAtStart => PointAt(Domain.T0);
    public Point3d PointAtEnd => PointAt(Domain.T1);
    public Vector3d TangentAtStart => TangentAt(Domain.T0);
    public Vector3d TangentAtEnd => TangentAt(Domain.T1);
    public virtual bool IsClosed => PointAtStart.DistanceTo(PointAtEnd) <= Tiny;
    public override bool IsValid => Domain.Length != 0 && PointAtStart.IsValid;
    public Curve DuplicateCurve() => (Curve)Duplicate();

    // A polyline through the curve, with the curve parameter at each point: exact for linear curves.
    internal virtual List<KeyValuePair<double, Point3d>> Sample()
    {
      var r = new List<KeyValuePair<double, Point3d>>();
      Interval d = Domain;
      int n = 256;
      for (int i = 0; i <= n; i++) { double t = d.ParameterAt((double)i / n); r.Add(new KeyValuePair<double, Point3d>(t, PointAt(t))); }
      return r;
    }
    internal List<Point3d> SamplePoints() => Sample().Select(s => s.Value).ToList();

    public virtual double GetLength()
    {
      var s = Sample();
      double l = 0;
      for (int i = 1; i < s.Count; i++) l += s[i].Value.DistanceTo(s[i - 1].Value);
      return l;
    }
    public override BoundingBox GetBoundingBox(bool accurate) => BoundingBox.FromPoints(SamplePoints());

    public bool ClosestPoint(Point3d testPoint, out double t) => ClosestPoint(testPoint, out t, 0);
    public virtual bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
    {
      var s = Sample();
      t = Domain.T0;
      double best = double.MaxValue;
      for (int i = 1; i < s.Count; i++)
      {
        var seg = new Line(s[i - 1].Value, s[i].Value);
        double f = seg.ClosestParameter(testPoint, true);
        double dist = seg.PointAt(f).DistanceTo(testPoint);
        if (dist < best) { best = dist; t = s[i - 1].Key + f * (s[i].Key - s[i - 1].Key); }
      }
      if (!IsPolylineExact) t = Refine(testPoint, t);
      return maximumDistance <= 0 || PointAt(t).DistanceTo(testPoint) <= maximumDistance;
    }
    internal virtual bool IsPolylineExact => false;
    double Refine(Point3d p, double t)
    {
      // Golden-section search for the nearest parameter around the polyline estimate.
      Interval d = Domain;
      double h = Math.Abs(d.Length) / 64, a = Math.Max(d.Min, t - h), b = Math.Min(d.Max, t + h), g = (Math.Sqrt(5) - 1) / 2;
      for (int i = 0; i < 60; i++)
      {
        double c = b - g * (b - a), e = a + g * (b - a);
        if (PointAt(c).DistanceTo(p) < PointAt(e).DistanceTo(p)) b = e; else a = c;
      }
      return (a + b) / 2;
    }

    public bool IsLinear() => IsLinear(RhinoMath.ZeroTolerance);
    public virtual bool IsLinear(double tolerance)
    {
      var pts = SamplePoints();
      var line = new Line(pts[0], pts[pts.Count - 1]);
      if (line.Length <= tolerance) return false;
      foreach (var p in pts) if (line.ClosestPoint(p, true).DistanceTo(p) > tolerance) return false;
      return true;
    }
    public bool IsPlanar() => IsPlanar(RhinoMath.ZeroTolerance);
    internal bool IsPlanar(double tolerance) => TryGetPlane(out Plane _, tolerance);
    public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);
    public bool TryGetPlane(out Plane plane, double tolerance)
    {
      var pts = SamplePoints();
      if (Plane.FitPlaneToPoints(pts, out plane) == PlaneFitResult.Failure) return false;
      if (IsLinear(tolerance))
      {
        // A straight curve lies in many planes; the one through its direction and the world axis least along it is given.
        Vector3d dir = (PointAtEnd - PointAtStart).Unit;
        plane = new Plane(PointAtStart, dir, dir.Perpendicular);
        return true;
      }
      foreach (var p in pts) if (Math.Abs(plane.DistanceTo(p)) > Math.Max(tolerance, 1e-9)) { plane = Plane.Unset; return false; }
      return true;
    }
    public bool IsCircle(double tolerance) => TryGetCircle(out Circle _, tolerance);
    public bool TryGetCircle(out Circle circle) => TryGetCircle(out circle, RhinoMath.ZeroTolerance);
    internal virtual bool TryGetCircle(out Circle circle, double tolerance)
    {
      // Any closed planar curve whose points all lie at one distance from the centre of three of them is a circle.
      circle = new Circle(Plane.Unset, 0);
      if (!IsClosed) return false;
      Interval d = Domain;
      var arc = new Arc(PointAt(d.ParameterAt(0)), PointAt(d.ParameterAt(1.0 / 3)), PointAt(d.ParameterAt(2.0 / 3)));
      if (!arc.IsValid) return false;
      foreach (var p in SamplePoints())
        if (Math.Abs(p.DistanceTo(arc.Plane.Origin) - arc.Radius) > Math.Max(tolerance, 1e-9) || Math.Abs(arc.Plane.DistanceTo(p)) > Math.Max(tolerance, 1e-9)) return false;
      circle = new Circle(arc.Plane, arc.Radius);
      return true;
    }
    public bool TryGetArc(out Arc arc, double tolerance)
    {
      // A curve whose points all lie at one distance from the centre of the arc through its start, middle and end.
      Interval d = Domain;
      arc = this is ArcCurve ac ? ac.Arc : new Arc(PointAtStart, PointAt(d.Mid), PointAtEnd);
      if (!arc.IsValid) return false;
      foreach (var p in SamplePoints())
        if (Math.Abs(p.DistanceTo(arc.Plane.Origin) - arc.Radius) > Math.Max(tolerance, 1e-9) || Math.Abs(arc.Plane.DistanceTo(p)) > Math.Max(tolerance, 1e-9)) return false;
      return true;
    }
    public virtual bool TryGetPolyline(out Polyline polyline) { polyline = null; return false; }
    public virtual NurbsCurve ToNurbsCurve() => null;
    public virtual Curve Trim(double t0, double t1) => null;
    public virtual bool SetStartPoint(Point3d point) => false;
    public virtual bool SetEndPoint(Point3d point) => false;

    /// <summary>
    /// The style argument is ignored, and the chosen ends are always pushed straight out along
    /// their end segments, whereas RhinoCommon shapes the extension as the style asks (line, arc or
    /// smooth).
    /// </summary>
    public virtual Curve Extend(CurveEnd side, double length, CurveExtensionStyle style)
    {
      // Extension along the end tangents, for curves that end in straight pieces; others return null.
      if (!TryGetPolyline(out Polyline pl) || pl.Count < 2) return null;
      var pts = pl.ToList();
      if (side == CurveEnd.Start || side == CurveEnd.Both) pts[0] = pts[0] + (pts[0] - pts[1]).Unit * length;
      int n = pts.Count - 1;
      if (side == CurveEnd.End || side == CurveEnd.Both) pts[n] = pts[n] + (pts[n] - pts[n - 1]).Unit * length;
      return pts.Count == 2 ? (Curve)new LineCurve(pts[0], pts[1]) : new PolylineCurve(pts);
    }
    public Curve ExtendByLine(CurveEnd side, IEnumerable<GeometryBase> geometry)
    {
      // A straight extension from the chosen end along its tangent to the nearest thing it meets; null when it meets nothing.
      bool start = side == CurveEnd.Start;
      Point3d p = start ? PointAtStart : PointAtEnd;
      Vector3d dir = start ? -TangentAtStart : TangentAtEnd;
      double best = double.MaxValue;
      foreach (var g in geometry)
      {
        double hit = Intersect.Intersection.RayHit(p, dir, g);
        if (hit > Tiny && hit < best) best = hit;
      }
      if (best == double.MaxValue) return null;
      Point3d q = p + dir * best;
      if (this is LineCurve) return start ? new LineCurve(q, PointAtEnd) : new LineCurve(PointAtStart, q);
      var pc = new PolyCurve();
      if (start) { pc.Append(new LineCurve(q, p)); pc.Append(DuplicateCurve()); }
      else { pc.Append(DuplicateCurve()); pc.Append(new LineCurve(p, q)); }
      return pc;
    }

    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, RhinoMath.ZeroTolerance * 2);
    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
    {
      // Chains curves end to end (reversing pieces where needed); chains of straight pieces become polylines.
      var left = inputCurves.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
      var result = new List<Curve>();
      double tol = Math.Max(joinTolerance, Tiny);
      while (left.Count > 0)
      {
        var chain = new List<Curve> { left[0] };
        left.RemoveAt(0);
        bool grew = true;
        while (grew && !(chain.Count > 1 && chain[0].PointAtStart.DistanceTo(chain[chain.Count - 1].PointAtEnd) <= tol))
        {
          grew = false;
          for (int i = 0; i < left.Count; i++)
          {
            Curve c = left[i];
            Point3d s = chain[0].PointAtStart, e = chain[chain.Count - 1].PointAtEnd;
            if (c.PointAtStart.DistanceTo(e) <= tol) chain.Add(c);
            else if (c.PointAtEnd.DistanceTo(e) <= tol) { c.Reverse(); chain.Add(c); }
            else if (c.PointAtEnd.DistanceTo(s) <= tol) chain.Insert(0, c);
            else if (c.PointAtStart.DistanceTo(s) <= tol) { c.Reverse(); chain.Insert(0, c); }
            else continue;
            left.RemoveAt(i); grew = true; break;
          }
        }
        if (chain.Count == 1) { result.Add(chain[0]); continue; }
        var pts = new List<Point3d>();
        bool straight = true;
        foreach (var c in chain)
        {
          if (!c.TryGetPolyline(out Polyline pl)) { straight = false; break; }
          pts.AddRange(pts.Count == 0 ? pl : pl.Skip(1));
        }
        if (straight) { result.Add(new PolylineCurve(pts)); continue; }
        var pc = new PolyCurve();
        foreach (var c in chain) pc.Append(c);
        result.Add(pc);
      }
      return result.ToArray();
    }
  }

  public class LineCurve : Curve
  {
    Line line;
    Interval domain;
    public LineCurve(Line line) : this(line.From, line.To) { }
    public LineCurve(Point3d from, Point3d to) : this(from, to, new Interval(0, from.DistanceTo(to))) { }
    internal LineCurve(Point3d from, Point3d to, Interval domain) { line = new Line(from, to); this.domain = domain; }
    public override Interval Domain => domain;
    public override Point3d PointAt(double t) => line.PointAt(domain.NormalizedParameterAt(t));
    public override Vector3d TangentAt(double t) => (line.To - line.From).Unit;
    public override double GetLength() => line.Length;
    internal override List<KeyValuePair<double, Point3d>> Sample()
      => new List<KeyValuePair<double, Point3d>> { new KeyValuePair<double, Point3d>(domain.T0, line.From), new KeyValuePair<double, Point3d>(domain.T1, line.To) };
    internal override bool IsPolylineExact => true;
    public override bool IsLinear(double tolerance) => line.Length > tolerance;
    public override bool IsClosed => false;
    public override bool Reverse() { line = new Line(line.To, line.From); domain = new Interval(-domain.T1, -domain.T0); return true; }
    public override GeometryBase Duplicate() => new LineCurve(line.From, line.To, domain);
    public override bool Transform(Transform xform) { line = new Line(xform.Apply(line.From), xform.Apply(line.To)); return true; }
    public override bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(new[] { line.From, line.To }); return true; }
    public override NurbsCurve ToNurbsCurve() => new NurbsCurve(1, new[] { line.From, line.To }, null, new[] { domain.T0, domain.T1 });
    public override Curve Trim(double t0, double t1)
      => t1 > t0 && t0 >= domain.Min - Tiny && t1 <= domain.Max + Tiny ? new LineCurve(PointAt(t0), PointAt(t1), new Interval(t0, t1)) : null;
    public override bool SetStartPoint(Point3d point) { line.From = point; return true; }
    public override bool SetEndPoint(Point3d point) { line.To = point; return true; }
  }

  public class PolylineCurve : Curve
  {
    List<Point3d> pts;
    List<double> ts;
    public PolylineCurve(IEnumerable<Point3d> points) : this(points, null) { }
    internal PolylineCurve(IEnumerable<Point3d> points, IEnumerable<double> parameters)
    {
      pts = points.ToList();
      ts = parameters != null ? parameters.ToList() : Enumerable.Range(0, pts.Count).Select(i => (double)i).ToList();
    }
    public override Interval Domain => pts.Count < 2 ? new Interval(0, 0) : new Interval(ts[0], ts[ts.Count - 1]);
    int Span(double t)
    {
      int i = 0;
      while (i < ts.Count - 2 && t > ts[i + 1]) i++;
      return i;
    }
    public override Point3d PointAt(double t)
    {
      if (pts.Count < 2) return pts.Count == 1 ? pts[0] : Point3d.Unset;
      int i = Span(t);
      double f = (t - ts[i]) / (ts[i + 1] - ts[i]);
      return pts[i] + (pts[i + 1] - pts[i]) * f;
    }
    public override Vector3d TangentAt(double t) { int i = Span(t); return (pts[i + 1] - pts[i]).Unit; }
    internal override List<KeyValuePair<double, Point3d>> Sample() => pts.Select((p, i) => new KeyValuePair<double, Point3d>(ts[i], p)).ToList();
    internal override bool IsPolylineExact => true;
    public override int Degree => 1;
    public override bool Reverse()
    {
      pts.Reverse();
      ts = ts.Select(t => -t).Reverse().ToList();
      return true;
    }
    public override GeometryBase Duplicate() => new PolylineCurve(pts, ts);
    public override bool Transform(Transform xform) { pts = pts.Select(xform.Apply).ToList(); return true; }
    public override bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(pts); return true; }
    public override NurbsCurve ToNurbsCurve() => new NurbsCurve(1, pts, null, ts);
    public override Curve Trim(double t0, double t1)
    {
      if (!(t1 > t0) || pts.Count < 2) return null;
      var np = new List<Point3d> { PointAt(t0) };
      var nt = new List<double> { t0 };
      for (int i = 0; i < ts.Count; i++) if (ts[i] > t0 + Tiny && ts[i] < t1 - Tiny) { np.Add(pts[i]); nt.Add(ts[i]); }
      np.Add(PointAt(t1)); nt.Add(t1);
      return new PolylineCurve(np, nt);
    }
    public override bool SetStartPoint(Point3d point) { pts[0] = point; return true; }
    public override bool SetEndPoint(Point3d point) { pts[pts.Count - 1] = point; return true; }
  }

  public class ArcCurve : Curve
  {
    Arc arc;
    NurbsCurve deformed;
    public ArcCurve(Arc arc) { this.arc = arc; }
    public ArcCurve(Circle circle) : this(new Arc(circle, 2 * Math.PI)) { }
    public Arc Arc => arc;
    public override Interval Domain => deformed?.Domain ?? arc.AngleDomain;
    public override Point3d PointAt(double t) => deformed != null ? deformed.PointAt(t) : arc.PointAt(t);
    public override Vector3d TangentAt(double t) => deformed != null ? deformed.TangentAt(t) : arc.TangentAt(t);
    public override int Degree => 2;
    public override double GetLength() => deformed?.GetLength() ?? arc.Radius * arc.Angle;
    public override bool IsClosed => Math.Abs(arc.Angle - 2 * Math.PI) < 1e-12 && deformed == null || deformed != null && deformed.IsClosed;
    public override bool IsLinear(double tolerance) => false;
    public override bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
    {
      if (deformed != null) return deformed.ClosestPoint(testPoint, out t, maximumDistance);
      // Nearest point on the circle, clamped to the nearer end of the arc when it falls outside.
      new Circle(arc.Plane, arc.Radius).ClosestParameter(testPoint, out double a);
      Interval d = arc.AngleDomain;
      while (a < d.T0) a += 2 * Math.PI;
      while (a > d.T0 + 2 * Math.PI) a -= 2 * Math.PI;
      if (a > d.T1) a = testPoint.DistanceTo(arc.PointAt(d.T0)) < testPoint.DistanceTo(arc.PointAt(d.T1)) ? d.T0 : d.T1;
      t = a;
      return maximumDistance <= 0 || PointAt(t).DistanceTo(testPoint) <= maximumDistance;
    }
    internal override bool TryGetCircle(out Circle circle, double tolerance)
    {
      circle = new Circle(arc.Plane, arc.Radius);
      return deformed == null ? IsClosed : base.TryGetCircle(out circle, tolerance);
    }
    public override bool Reverse()
    {
      if (deformed != null) return deformed.Reverse();
      Interval d = arc.AngleDomain;
      var c = new Circle(arc.Plane, arc.Radius);
      c.Reverse();
      arc = new Arc(c, new Interval(-d.T1, -d.T0));
      return true;
    }
    public override GeometryBase Duplicate() => new ArcCurve(arc) { deformed = (NurbsCurve)deformed?.Duplicate() };
    public override bool MakeDeformable()
    {
      if (deformed == null) deformed = ToNurbsCurve();
      return true;
    }
    public override bool Transform(Transform xform)
    {
      if (deformed != null) return deformed.Transform(xform);
      if (!xform.IsSimilarity) return false;
      Plane p = arc.Plane;
      var rad = arc.Radius * xform.ScaleFactor;
      var dom = arc.AngleDomain;
      Point3d o = xform.Apply(p.Origin);
      Vector3d x = xform.Apply(p.XAxis), y = xform.Apply(p.YAxis);
      arc = new Arc(new Circle(new Plane(o, x, y), rad), dom);
      return true;
    }
    public override NurbsCurve ToNurbsCurve() => deformed != null ? (NurbsCurve)deformed.Duplicate() : NurbsCurve.FromArc(arc);
    public override Curve Trim(double t0, double t1)
    {
      if (deformed != null) return deformed.Trim(t0, t1);
      return t1 > t0 ? new ArcCurve(new Arc(new Circle(arc.Plane, arc.Radius), new Interval(t0, t1))) : null;
    }
    public override bool SetStartPoint(Point3d point) => deformed != null && deformed.SetStartPoint(point);
    public override bool SetEndPoint(Point3d point) => deformed != null && deformed.SetEndPoint(point);
    /// <summary>
    /// The style argument is ignored here too: the arc is always lengthened along its own circle,
    /// by length divided by radius radians at each chosen end, whereas RhinoCommon extends with a
    /// line, an arc or a smooth piece as the style asks.
    /// </summary>
    public override Curve Extend(CurveEnd side, double length, CurveExtensionStyle style)
    {
      if (deformed != null) return null;
      double da = length / arc.Radius;
      Interval d = arc.AngleDomain;
      double a0 = side == CurveEnd.Start || side == CurveEnd.Both ? d.T0 - da : d.T0, a1 = side == CurveEnd.End || side == CurveEnd.Both ? d.T1 + da : d.T1;
      return new ArcCurve(new Arc(new Circle(arc.Plane, arc.Radius), new Interval(a0, a1)));
    }
  }

  public class PolyCurve : Curve
  {
    List<Curve> segments = new List<Curve>();
    List<double> ts = new List<double>();
    public PolyCurve() { }
    public int SegmentCount => segments.Count;
    public Curve SegmentCurve(int index) => index >= 0 && index < segments.Count ? segments[index] : null;
    public bool Append(Curve curve)
    {
      if (curve == null) return false;
      if (ts.Count == 0) ts.Add(curve.Domain.T0);
      segments.Add(curve.DuplicateCurve());
      ts.Add(ts[ts.Count - 1] + curve.Domain.Length);
      return true;
    }
    public PolyCurve DuplicatePolyCurve() => (PolyCurve)Duplicate();
    public override GeometryBase Duplicate()
    {
      var p = new PolyCurve();
      p.segments = segments.Select(s => s.DuplicateCurve()).ToList();
      p.ts = ts.ToList();
      return p;
    }
    public override Interval Domain => segments.Count == 0 ? new Interval(0, 0) : new Interval(ts[0], ts[ts.Count - 1]);
    int Segment(double t, out double local)
    {
      int i = 0;
      while (i < segments.Count - 1 && t > ts[i + 1]) i++;
      local = segments[i].Domain.ParameterAt((t - ts[i]) / (ts[i + 1] - ts[i]));
      return i;
    }
    public override Point3d PointAt(double t) { int i = Segment(t, out double l); return segments[i].PointAt(l); }
    public override Vector3d TangentAt(double t) { int i = Segment(t, out double l); return segments[i].TangentAt(l); }
    public override int Degree => segments.Count == 0 ? 1 : segments.Max(s => s.Degree);
    internal override List<KeyValuePair<double, Point3d>> Sample()
    {
      var r = new List<KeyValuePair<double, Point3d>>();
      for (int i = 0; i < segments.Count; i++)
      {
        Interval d = segments[i].Domain;
        foreach (var s in segments[i].Sample())
          if (r.Count == 0 || i == 0 || s.Key != d.T0) r.Add(new KeyValuePair<double, Point3d>(ts[i] + d.NormalizedParameterAt(s.Key) * (ts[i + 1] - ts[i]), s.Value));
      }
      return r;
    }
    internal override bool IsPolylineExact => segments.All(s => s.IsPolylineExact);
    public override double GetLength() => segments.Sum(s => s.GetLength());
    public override bool Reverse()
    {
      segments.Reverse();
      foreach (var s in segments) s.Reverse();
      double t0 = -ts[ts.Count - 1];
      var lengths = segments.Select(s => s.Domain.Length).ToList();
      ts = new List<double> { t0 };
      foreach (var l in lengths) ts.Add(ts[ts.Count - 1] + l);
      return true;
    }
    public override bool Transform(Transform xform) => segments.All(s => s.Transform(xform));
    public override bool MakeDeformable() => segments.All(s => s.MakeDeformable());
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = new Polyline();
      foreach (var s in segments)
      {
        if (!s.TryGetPolyline(out Polyline p)) { polyline = null; return false; }
        for (int i = polyline.Count == 0 ? 0 : 1; i < p.Count; i++) polyline.Add(p[i]);
      }
      return segments.Count > 0;
    }
    /// <summary>
    /// Only poly-curves made wholly of straight pieces convert; one with an arc or a curved NURBS
    /// segment gives null in this stub, whereas RhinoCommon converts any poly-curve to NURBS.
    /// </summary>
    public override NurbsCurve ToNurbsCurve() => TryGetPolyline(out Polyline p) ? new PolylineCurve(p).ToNurbsCurve() : null;
    public override Curve Trim(double t0, double t1)
    {
      if (!(t1 > t0)) return null;
      var r = new PolyCurve();
      for (int i = 0; i < segments.Count; i++)
      {
        double a = Math.Max(t0, ts[i]), b = Math.Min(t1, ts[i + 1]);
        if (b - a <= Tiny) continue;
        Interval d = segments[i].Domain;
        Curve piece = a <= ts[i] && b >= ts[i + 1] ? segments[i] : segments[i].Trim(d.ParameterAt((a - ts[i]) / (ts[i + 1] - ts[i])), d.ParameterAt((b - ts[i]) / (ts[i + 1] - ts[i])));
        if (piece == null) return null;
        r.Append(piece);
      }
      return r.SegmentCount > 0 ? r : null;
    }
    public override bool SetStartPoint(Point3d point) => segments.Count > 0 && segments[0].SetStartPoint(point);
    public override bool SetEndPoint(Point3d point) => segments.Count > 0 && segments[segments.Count - 1].SetEndPoint(point);
  }

  public class NurbsCurve : Curve
  {
    int degree;
    List<Point3d> cvs;
    List<double> weights;
    List<double> knots;
    // Knots as Rhino counts them: control points + degree - 1 (no end knots beyond the clamped ones).
    internal NurbsCurve(int degree, IEnumerable<Point3d> points, IEnumerable<double> weights, IEnumerable<double> knots)
    {
      this.degree = degree;
      cvs = points.ToList();
      this.weights = weights?.ToList() ?? cvs.Select(_ => 1.0).ToList();
      this.knots = knots?.ToList();
      if (this.knots == null || this.knots.Count != cvs.Count + degree - 1)
      {
        // Clamped, uniform knots.
        this.knots = new List<double>();
        int spans = cvs.Count - degree;
        for (int i = 0; i < cvs.Count + degree - 1; i++) this.knots.Add(Math.Max(0, Math.Min(spans, i - degree + 1)));
      }
    }
    public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
    {
      var pts = points.ToList();
      // Asking for a periodic curve gives null in this stub, whereas RhinoCommon builds a periodic
      // curve from the points.
      if (periodic || degree < 1 || pts.Count <= degree) return null;
      return new NurbsCurve(degree, pts, null, null);
    }
    internal static NurbsCurve FromArc(Arc arc)
    {
      // Exact rational quadratic arc, one span per quarter turn or less.
      int n = Math.Max(1, (int)Math.Ceiling(arc.Angle / (Math.PI / 2) - 1e-9));
      Interval d = arc.AngleDomain;
      double step = arc.Angle / n, w = Math.Cos(step / 2);
      var pts = new List<Point3d>(); var ws = new List<double>(); var ks = new List<double>();
      for (int i = 0; i < n; i++)
      {
        double a0 = d.T0 + i * step;
        Point3d p0 = arc.PointAt(a0), p2 = arc.PointAt(a0 + step);
        Point3d mid = arc.PointAt(a0 + step / 2);
        Point3d c = arc.Plane.Origin;
        Point3d p1 = c + (mid - c) * (1 / w);
        if (i == 0) { pts.Add(p0); ws.Add(1); ks.Add(a0); ks.Add(a0); }
        pts.Add(p1); ws.Add(w); pts.Add(p2); ws.Add(1);
        ks.Add(a0 + step); ks.Add(a0 + step);
      }
      return new NurbsCurve(2, pts, ws, ks);
    }
    public override int Degree => degree;
    public bool IsRational => weights.Any(w => w != 1.0);
    public NurbsCurveKnotList Knots => new NurbsCurveKnotList(knots);
    public NurbsCurvePointList Points => new NurbsCurvePointList(cvs.Select((p, i) => new ControlPoint(p, weights[i])).ToList());
    public override Interval Domain => new Interval(knots[degree - 1], knots[cvs.Count - 1]);
    internal static Point3d DeBoor(int degree, IList<double> knots, IList<Point3d> cvs, IList<double> weights, double t)
    {
      // Rational de Boor over the full (clamped) knot vector.
      var k = new List<double> { knots[0] };
      k.AddRange(knots); k.Add(knots[knots.Count - 1]);
      int n = cvs.Count;
      int s = degree;
      while (s < n - 1 && t >= k[s + 1]) s++;
      var dx = new double[degree + 1]; var dy = new double[degree + 1]; var dz = new double[degree + 1]; var dw = new double[degree + 1];
      for (int j = 0; j <= degree; j++)
      {
        var p = cvs[j + s - degree]; double w = weights[j + s - degree];
        dx[j] = p.X * w; dy[j] = p.Y * w; dz[j] = p.Z * w; dw[j] = w;
      }
      for (int r = 1; r <= degree; r++)
        for (int j = degree; j >= r; j--)
        {
          double den = k[j + 1 + s - r] - k[j + s - degree];
          double a = den == 0 ? 0 : (t - k[j + s - degree]) / den;
          dx[j] = (1 - a) * dx[j - 1] + a * dx[j]; dy[j] = (1 - a) * dy[j - 1] + a * dy[j];
          dz[j] = (1 - a) * dz[j - 1] + a * dz[j]; dw[j] = (1 - a) * dw[j - 1] + a * dw[j];
        }
      return new Point3d(dx[degree] / dw[degree], dy[degree] / dw[degree], dz[degree] / dw[degree]);
    }
    public override Point3d PointAt(double t) => DeBoor(degree, knots, cvs, weights, t);
    internal override List<KeyValuePair<double, Point3d>> Sample()
    {
      if (degree == 1) return cvs.Select((p, i) => new KeyValuePair<double, Point3d>(knots[i], p)).ToList();
      var r = new List<KeyValuePair<double, Point3d>>();
      var spans = knots.Distinct().ToList();
      for (int i = 0; i < spans.Count - 1; i++)
        for (int j = i == 0 ? 0 : 1; j <= 64; j++)
        {
          double t = spans[i] + (spans[i + 1] - spans[i]) * j / 64;
          r.Add(new KeyValuePair<double, Point3d>(t, PointAt(t)));
        }
      return r;
    }
    internal override bool IsPolylineExact => degree == 1;
    public override bool Reverse()
    {
      cvs.Reverse(); weights.Reverse();
      knots = knots.Select(k => -k).Reverse().ToList();
      return true;
    }
    public override GeometryBase Duplicate() => new NurbsCurve(degree, cvs, weights, knots);
    public override bool Transform(Transform xform) { cvs = cvs.Select(xform.Apply).ToList(); return true; }
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = degree == 1 ? new Polyline(cvs) : null;
      return degree == 1;
    }
    public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Duplicate();
    public override bool SetStartPoint(Point3d point) { cvs[0] = point; return true; }
    public override bool SetEndPoint(Point3d point) { cvs[cvs.Count - 1] = point; return true; }
    public override Curve Trim(double t0, double t1)
    {
      // Knot insertion (Boehm) until both ends have full multiplicity, then the piece between them is kept.
      Interval d = Domain;
      if (!(t1 > t0) || t0 < d.Min - Tiny || t1 > d.Max + Tiny) return null;
      var c = (NurbsCurve)Duplicate();
      foreach (double t in new[] { t0, t1 })
        while (c.knots.Count(k => Math.Abs(k - t) < Tiny) < degree) c.InsertKnot(t);
      int first = c.knots.FindIndex(k => Math.Abs(k - t0) < Tiny), last = c.knots.FindLastIndex(k => Math.Abs(k - t1) < Tiny);
      var ks = c.knots.GetRange(first, last - first + 1);
      int p0 = first, count = ks.Count - degree + 1;
      return new NurbsCurve(degree, c.cvs.GetRange(p0, count), c.weights.GetRange(p0, count), ks);
    }
    void InsertKnot(double t)
    {
      var k = new List<double> { knots[0] };
      k.AddRange(knots); k.Add(knots[knots.Count - 1]);
      int s = degree;
      while (s < cvs.Count - 1 && t >= k[s + 1]) s++;
      var np = new List<Point3d>(); var nw = new List<double>();
      for (int i = 0; i <= cvs.Count; i++)
      {
        if (i <= s - degree) { np.Add(cvs[i]); nw.Add(weights[i]); continue; }
        if (i > s) { np.Add(cvs[i - 1]); nw.Add(weights[i - 1]); continue; }
        double a = (t - k[i]) / (k[i + degree] - k[i]);
        double w = (1 - a) * weights[i - 1] + a * weights[i];
        Point3d p = ((1 - a) * weights[i - 1] * cvs[i - 1] + a * weights[i] * cvs[i]) * (1 / w);
        np.Add(p); nw.Add(w);
      }
      cvs = np; weights = nw;
      int at = knots.FindLastIndex(x => x <= t) + 1;
      knots.Insert(at, t);
    }
  }
}
