// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): intersections of lines, curves and planar breps.
// Curves are intersected along their polylines (exact for straight pieces) and the hits are then refined on the curves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry.Intersect
{
  public class IntersectionEvent
  {
    /// <summary>
    /// Only the curve A side is kept; RhinoCommon's event also gives the parameter, point and
    /// overlap on curve B.
    /// </summary>
    internal IntersectionEvent(bool isPoint, double a0, double a1, Point3d pointA) { IsPoint = isPoint; OverlapA = new Interval(a0, a1); ParameterA = a0; PointA = pointA; }
    public bool IsPoint { get; }
    public double ParameterA { get; }
    public Interval OverlapA { get; }
    internal Point3d PointA { get; }
  }

  public class CurveIntersections
  {
    List<IntersectionEvent> events;
    internal CurveIntersections(List<IntersectionEvent> events) { this.events = events; }
    public int Count => events.Count;
    public IntersectionEvent this[int index] => events[index];
  }

  public class Intersection
  {
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b)
    {
      // Parameters of the closest points of the two unbounded lines; false when they are parallel.
      Vector3d u = lineA.To - lineA.From, v = lineB.To - lineB.From, w = lineA.From - lineB.From;
      double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w, den = uu * vv - uv * uv;
      a = b = 0;
      if (!(Math.Abs(den) > 1e-20 * uu * vv)) return false;
      a = (uv * vw - vv * uw) / den;
      b = (uu * vw - uv * uw) / den;
      return true;
    }

    static void SegmentClosest(Point3d p0, Point3d p1, Point3d q0, Point3d q1, out double s, out double t)
    {
      Vector3d d1 = p1 - p0, d2 = q1 - q0, r = p0 - q0;
      double a = d1 * d1, e = d2 * d2, f = d2 * r;
      if (a <= 1e-24 && e <= 1e-24) { s = t = 0; return; }
      if (a <= 1e-24) { s = 0; t = Clamp(f / e); return; }
      double c = d1 * r;
      if (e <= 1e-24) { t = 0; s = Clamp(-c / a); return; }
      double b = d1 * d2, den = a * e - b * b;
      s = den > 1e-24 * a * e ? Clamp((b * f - c * e) / den) : 0;
      t = (b * s + f) / e;
      if (t < 0) { t = 0; s = Clamp(-c / a); }
      else if (t > 1) { t = 1; s = Clamp((b - c) / a); }
    }
    static double Clamp(double x) => Math.Max(0, Math.Min(1, x));

    static void Refine(Curve a, Curve b, ref double ta, ref double tb)
    {
      if (a.IsPolylineExact && b.IsPolylineExact) return;
      for (int i = 0; i < 20; i++)
      {
        a.ClosestPoint(b.PointAt(tb), out ta);
        b.ClosestPoint(a.PointAt(ta), out tb);
      }
    }

    /// <summary>
    /// Crossings are found between the segments of each curve's sampled polyline and then moved
    /// onto the curves by Refine. RhinoCommon intersects the exact curves, so a touch or crossing
    /// that falls between samples may be missed here where RhinoCommon finds it.
    /// </summary>
    static List<IntersectionEvent> Events(Curve curveA, Curve curveB, double tolerance, double overlapTolerance, bool self)
    {
      var sa = curveA.Sample();
      var sb = self ? sa : curveB.Sample();
      var r = new List<IntersectionEvent>();
      double tol = Math.Max(tolerance, 1e-12);
      for (int i = 1; i < sa.Count; i++)
        for (int j = 1; j < sb.Count; j++)
        {
          // For a self intersection, segment pairs less than two apart, and the first and last
          // segments of a closed curve, are never tested. A loop that closes within that span goes
          // unreported, whereas RhinoCommon looks for self intersections on the exact curve.
          if (self && (Math.Abs(i - j) < 2 || curveA.IsClosed && (i == 1 && j == sa.Count - 1 || j == 1 && i == sa.Count - 1))) continue;
          Point3d a0 = sa[i - 1].Value, a1 = sa[i].Value, b0 = sb[j - 1].Value, b1 = sb[j].Value;
          var la = new Line(a0, a1);
          double len = la.Length;
          bool collinear = len > 0 && la.ClosestPoint(b0, false).DistanceTo(b0) <= tol && la.ClosestPoint(b1, false).DistanceTo(b1) <= tol;
          if (collinear)
          {
            double u0 = la.ClosestParameter(b0, false), u1 = la.ClosestParameter(b1, false);
            double lo = Math.Max(0, Math.Min(u0, u1)), hi = Math.Min(1, Math.Max(u0, u1));
            if ((hi - lo) * len > Math.Max(overlapTolerance, tol))
            {
              double ka = sa[i - 1].Key, kb = sa[i].Key;
              r.Add(new IntersectionEvent(false, ka + lo * (kb - ka), ka + hi * (kb - ka), la.PointAt(lo)));
              continue;
            }
          }
          SegmentClosest(a0, a1, b0, b1, out double s, out double t);
          Point3d pa = la.PointAt(s), pb = new Line(b0, b1).PointAt(t);
          if (pa.DistanceTo(pb) > tol * (curveA.IsPolylineExact && (self || curveB.IsPolylineExact) ? 1 : 100)) continue;
          double ta = sa[i - 1].Key + s * (sa[i].Key - sa[i - 1].Key), tb = sb[j - 1].Key + t * (sb[j].Key - sb[j - 1].Key);
          Refine(curveA, self ? curveA : curveB, ref ta, ref tb);
          Point3d p = curveA.PointAt(ta);
          if (p.DistanceTo((self ? curveA : curveB).PointAt(tb)) <= tol) r.Add(new IntersectionEvent(true, ta, ta, p));
        }
      // Overlaps that touch are merged; points repeated at shared vertices or lying in an overlap are dropped.
      r.Sort((x, y) => x.OverlapA.Min.CompareTo(y.OverlapA.Min));
      var merged = new List<IntersectionEvent>();
      foreach (var e in r)
      {
        var last = merged.LastOrDefault();
        if (last != null && !last.IsPoint && !e.IsPoint && e.OverlapA.Min <= last.OverlapA.Max + 1e-12)
          merged[merged.Count - 1] = new IntersectionEvent(false, last.OverlapA.Min, Math.Max(last.OverlapA.Max, e.OverlapA.Max), last.PointA);
        else if (e.IsPoint && merged.Any(m => m.IsPoint ? m.PointA.DistanceTo(e.PointA) <= tol : e.ParameterA >= m.OverlapA.Min - 1e-12 && e.ParameterA <= m.OverlapA.Max + 1e-12)) continue;
        else if (!e.IsPoint && last != null && last.IsPoint && last.ParameterA >= e.OverlapA.Min - 1e-12) merged[merged.Count - 1] = e;
        else merged.Add(e);
      }
      return merged;
    }

    public static CurveIntersections CurveCurve(Curve curveA, Curve curveB, double tolerance, double overlapTolerance)
      => curveA == null || curveB == null ? null : new CurveIntersections(Events(curveA, curveB, tolerance, overlapTolerance, false));

    public static CurveIntersections CurveSelf(Curve curve, double tolerance)
      => curve == null ? null : new CurveIntersections(Events(curve, curve, tolerance, tolerance, true));

    /// <summary>
    /// RhinoCommon intersects the curve with faces of any surface type. This stub treats each face
    /// as its plane (f.def.Plane), so a face that is not planar is not followed. Crossings are also
    /// looked for only on the curve's sampled polyline.
    /// </summary>
    public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints)
    {
      // Hits of the curve's polyline on each planar face; pieces lying in a face come back as overlap curves.
      var overlaps = new List<Curve>(); var points = new List<Point3d>();
      overlapCurves = null; intersectionPoints = null;
      if (curve == null || brep == null) return false;
      double tol = Math.Max(tolerance, 1e-12);
      var s = curve.SamplePoints();
      foreach (var f in brep.faces)
      {
        Plane pl = f.def.Plane;
        for (int i = 1; i < s.Count; i++)
        {
          Point3d a = s[i - 1], b = s[i];
          double da = pl.DistanceTo(a), db = pl.DistanceTo(b);
          if (Math.Abs(da) <= tol && Math.Abs(db) <= tol)
          {
            var cuts = new List<double> { 0, 1 };
            foreach (var loop in new[] { f.def.Outer }.Concat(f.def.Inner))
            {
              var poly = Planar.Polygon(loop, pl).Select(q => new Point3d(q.X, q.Y, 0)).ToList();
              Point3d la = pl.ToLocal(a), lb = pl.ToLocal(b);
              var seg2 = new Line(new Point3d(la.X, la.Y, 0), new Point3d(lb.X, lb.Y, 0));
              for (int k = 0; k < poly.Count; k++)
              {
                var edge = new Line(poly[k], poly[(k + 1) % poly.Count]);
                SegmentClosest(seg2.From, seg2.To, edge.From, edge.To, out double u, out double v);
                if (seg2.PointAt(u).DistanceTo(edge.PointAt(v)) <= tol) cuts.Add(u);
              }
            }
            cuts.Sort();
            for (int k = 1; k < cuts.Count; k++)
            {
              var seg = new Line(a, b);
              if ((cuts[k] - cuts[k - 1]) * seg.Length <= tol) continue;
              if (Planar.InsideFace(f.def, seg.PointAt((cuts[k] + cuts[k - 1]) / 2), tol)) overlaps.Add(new LineCurve(seg.PointAt(cuts[k - 1]), seg.PointAt(cuts[k])));
            }
            continue;
          }
          if (da > tol && db > tol || da < -tol && db < -tol) continue;
          Point3d x = Math.Abs(da) <= tol ? a : Math.Abs(db) <= tol ? b : a + (b - a) * (da / (da - db));
          if (!curve.IsPolylineExact && brep.faces.Count > 0)
          {
            curve.ClosestPoint(x, out double t);
            for (int k = 0; k < 20; k++) { curve.ClosestPoint(pl.ClosestPoint(curve.PointAt(t)), out t); }
            x = curve.PointAt(t);
          }
          if (Planar.InsideFace(f.def, x, tol) && !points.Any(p => p.DistanceTo(x) <= tol)) points.Add(x);
        }
      }
      var joined = overlaps.Count > 0 ? Curve.JoinCurves(overlaps, tol) : new Curve[0];
      points.RemoveAll(p => joined.Any(c => { c.ClosestPoint(p, out double t); return c.PointAt(t).DistanceTo(p) <= tol; }));
      overlapCurves = joined; intersectionPoints = points.ToArray();
      return true;
    }

    // Distance along a unit direction from a point to the nearest hit on a curve or planar brep; MaxValue when there is none.
    internal static double RayHit(Point3d from, Vector3d direction, GeometryBase g)
    {
      Vector3d dir = direction.Unit;
      double best = double.MaxValue;
      if (g is Surface srf && !(g is BrepFace)) g = srf.ToBrep();
      if (g is Brep brep)
        foreach (var f in brep.faces)
        {
          Plane pl = f.def.Plane;
          double dn = dir * pl.ZAxis;
          if (Math.Abs(dn) < 1e-12) continue;
          double t = -pl.DistanceTo(from) / dn;
          if (t > 0 && t < best && Planar.InsideFace(f.def, from + dir * t, 1e-6 * Math.Max(1, t))) best = t;
        }
      else if (g is Curve c)
      {
        var s = c.SamplePoints();
        for (int i = 1; i < s.Count; i++)
        {
          if (!LineLine(new Line(from, from + dir), new Line(s[i - 1], s[i]), out double a, out double b)) continue;
          if (a <= 0 || b < -1e-9 || b > 1 + 1e-9) continue;
          if ((from + dir * a).DistanceTo(new Line(s[i - 1], s[i]).PointAt(b)) <= 1e-6 * Math.Max(1, a) && a < best) best = a;
        }
      }
      return best;
    }
  }
}
