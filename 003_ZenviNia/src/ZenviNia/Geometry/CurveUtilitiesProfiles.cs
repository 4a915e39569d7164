using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using AXIS = ZenviNia.Structure.Elements.StructElem.OrientationAxis.AXIS;

namespace ZenviNia.Geometry
{
    // Profile and outline curves (sections, IFC profiles and composite curves) made into lines, arcs and polylines.
    internal static partial class CurveUtilities
    {
        // Frame of a section at parameter t of the centre line: x along the tangent, z toward the reference
        // point, then rotated about x by rotation degrees.
        internal static Plane SectionPlaneAt(double t, Point3d referencePoint, double rotation, Curve centerLine)
        {
            Point3d pt = centerLine.PointAt(t);
            return ElementLocalPlane(pt, pt + centerLine.TangentAt(t), referencePoint, Vector3d.Unset, rotation, Vector3d.ZAxis, Vector3d.YAxis, AXIS.Z, Vector3d.ZAxis, AXIS.Z, Math.Cos(Math.PI / 180));
        }
        // The curve as a polyline: its own points when it is one, else points along it until each chord lies
        // within tol of the curve; collinear points (within angleTol) are then dropped.
        internal static Polyline CurveToPolyline(Curve c, double tol, double minLength, double angleTol)
        {
            if (c == null)
                return null;
            Polyline pl;
            if (!c.TryGetPolyline(out pl))
                pl = sample(c, tol);
            return Simplify(pl, minLength, angleTol) ?? pl;
        }
        private static double at(Interval dom, double f) { return dom.Min + f * (dom.Max - dom.Min); }
        private static Polyline sample(Curve c, double tol)
        {
            Interval dom = c.Domain;
            for (int n = 8; ; n *= 2)
            {
                Polyline pl = new Polyline(Enumerable.Range(0, n + 1).Select(i => c.PointAt(at(dom, (double)i / n))));
                bool fits = true;
                for (int i = 0; i < n && fits; i++)
                    fits = c.PointAt(at(dom, (i + 0.5) / n)).DistanceTo(new Line(pl[i], pl[i + 1]).ClosestPoint(c.PointAt(at(dom, (i + 0.5) / n)), true)) <= tol;
                if (fits || n >= 1024)
                    return pl;
            }
        }
        // Points closer than tol to the previous one are dropped, and a point where the polyline turns by less
        // than angleTol is dropped; null when fewer than two points remain.
        internal static Polyline Simplify(Polyline pline, double tol, double angleTol)
        {
            if (pline == null)
                return null;
            List<Point3d> pts = new List<Point3d>();
            foreach (Point3d p in pline)
                if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(p) > tol)
                    pts.Add(p);
            bool closed = pline.Count > 2 && pline[0].DistanceTo(pline[pline.Count - 1]) <= tol;
            if (closed && pts.Count > 1 && pts[pts.Count - 1].DistanceTo(pts[0]) <= tol)
                pts[pts.Count - 1] = pts[0];
            else if (closed)
                pts.Add(pts[0]);
            for (int i = 1; i < pts.Count - 1;)
            {
                if (BasicOpenNurbs.calcAngleBetweenVectors(pts[i] - pts[i - 1], pts[i + 1] - pts[i]) < angleTol)
                    pts.RemoveAt(i);
                else
                    i++;
            }
            // On a closed polyline the start point itself may lie on a straight run.
            if (closed && pts.Count > 4 && BasicOpenNurbs.calcAngleBetweenVectors(pts[0] - pts[pts.Count - 2], pts[1] - pts[0]) < angleTol)
            {
                pts.RemoveAt(pts.Count - 1);
                pts.RemoveAt(0);
                pts.Add(pts[0]);
            }
            return pts.Count < 2 ? null : new Polyline(pts);
        }
        // The plane through the points, its normal following their winding (Newell's method), its x axis along
        // the first edge.
        internal static Plane PlaneFromPoints(Polyline pts, double tol)
        {
            if (pts == null || pts.Count < 3)
                return Plane.Unset;
            Vector3d n = Vector3d.Zero;
            for (int i = 0; i < pts.Count; i++)
            {
                Point3d a = pts[i], b = pts[(i + 1) % pts.Count];
                n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (!n.Unitize())
                return Plane.Unset;
            Vector3d x = pts[1] - pts[0];
            x -= (x * n) * n;
            if (!x.Unitize())
                return new Plane(pts[0], n);
            return new Plane(pts[0], x, Vector3d.CrossProduct(n, x));
        }
        // A closed polyline of four corners at right angles (within tol) as a rectangle, else Unset.
        internal static Rectangle3d FitRectangle(Polyline pline, double tol)
        {
            if (pline == null || pline.Count != 5 || pline[0].DistanceTo(pline[4]) > tol)
                return Rectangle3d.Unset;
            Vector3d x = pline[1] - pline[0], y = pline[3] - pline[0];
            if (x.Length <= tol || y.Length <= tol || Math.Abs(x * y) / x.Length > tol || (pline[0] + x + y).DistanceTo(pline[2]) > tol)
                return Rectangle3d.Unset;
            return new Rectangle3d(new Plane(pline[0], x, y), pline[0], pline[2]);
        }
        // The segment as a line, an arc or a polyline when it is one within tol, else unchanged.
        private static Curve simpleSegment(Curve c, double tol)
        {
            Polyline pl;
            if (IsLinear(c, tol))
                return new LineCurve(c.PointAtStart, c.PointAtEnd);
            if (c is ArcCurve || c is LineCurve || c is PolylineCurve)
                return c;
            if (c.TryGetArc(out Arc arc, tol))
                return new ArcCurve(arc);
            if (c.TryGetPolyline(out pl))
                return new PolylineCurve(pl);
            return null;
        }
        private static IEnumerable<Curve> segments(PolyCurve pc)
        {
            for (int i = 0; i < pc.SegmentCount; i++)
            {
                Curve s = pc.SegmentCurve(i);
                if (s is PolyCurve inner)
                    foreach (Curve c in segments(inner))
                        yield return c;
                else
                    yield return s;
            }
        }
        // The polycurve with nested polycurves flattened; with convertNurbs each free-form segment becomes a
        // line, an arc or a polyline within the deviation tolerance.
        internal static PolyCurve CleanNurbs(PolyCurve pc, bool convertNurbs, double tol, double angleTol, double maxArcRadius, bool keepKinks)
        {
            PolyCurve result = new PolyCurve();
            foreach (Curve s in segments(pc))
            {
                Curve c = s;
                if (convertNurbs)
                {
                    c = simpleSegment(s, tol) ?? new PolylineCurve(sample(s, tol));
                    if (c is ArcCurve a && maxArcRadius > 0 && a.Arc.Radius > maxArcRadius)
                        c = new LineCurve(c.PointAtStart, c.PointAtEnd);
                }
                result.Append(c.DuplicateCurve());
            }
            return result;
        }
        // A polycurve as one curve: its only segment, a polyline when all its segments are straight, else the
        // cleaned polycurve.
        internal static Curve ConvertToCurve(PolyCurve pc, bool convertNurbs, double tol, double angleTol, double maxArcRadius, bool simplify)
        {
            PolyCurve clean = CleanNurbs(pc, convertNurbs, tol, angleTol, maxArcRadius, false);
            if (clean.SegmentCount == 1)
                return clean.SegmentCurve(0).DuplicateCurve();
            Polyline pl;
            if (clean.TryGetPolyline(out pl))
                return new PolylineCurve(simplify ? Simplify(pl, tol, angleTol) ?? pl : pl);
            return clean;
        }
        // A planar curve as lines and arcs: an arc alone as an arc curve, anything else as a polycurve.
        internal static Curve combinePlanarCurves(Curve c, double tol, double minLength, double angleTol, bool convertNurbs, double maxArcRadius)
        {
            if (c is PolyCurve pc)
                return SimplifySegments(CleanNurbs(pc, true, tol, angleTol, maxArcRadius, false), minLength, tol);
            Polyline pl;
            if (!c.TryGetPolyline(out pl) && c.TryGetArc(out Arc arc, tol))
                return new ArcCurve(arc);
            pl = CurveToPolyline(c, tol, minLength, angleTol);
            PolyCurve result = new PolyCurve();
            for (int i = 1; i < pl.Count; i++)
                result.Append(new LineCurve(pl[i - 1], pl[i]));
            return result;
        }
        // Polylines split into lines, and straight segments that continue in line (within tol) merged, so each
        // straight run is one line; a line shorter than minLength between two others is merged into the
        // following one.
        internal static PolyCurve SimplifySegments(PolyCurve pc, double minLength, double tol)
        {
            List<Curve> list = new List<Curve>();
            foreach (Curve s in segments(pc))
            {
                Polyline pl;
                if (s is PolylineCurve && s.TryGetPolyline(out pl))
                    for (int i = 1; i < pl.Count; i++)
                        list.Add(new LineCurve(pl[i - 1], pl[i]));
                else
                    list.Add(s.DuplicateCurve());
            }
            for (int i = 1; i < list.Count; i++)
            {
                Curve a = list[i - 1], b = list[i];
                if (a is LineCurve && b is LineCurve && (IsLinear(new PolylineCurve(new[] { a.PointAtStart, a.PointAtEnd, b.PointAtEnd }), tol)
                    || minLength > 0 && a.GetLength() < minLength && i > 1 && list[i - 2] is LineCurve))
                {
                    list[i - 1] = new LineCurve(a.PointAtStart, b.PointAtEnd);
                    list.RemoveAt(i--);
                }
            }
            PolyCurve result = new PolyCurve();
            foreach (Curve c in list)
                result.Append(c);
            return result;
        }
        // Segments no longer than tol removed (the next one starts where the previous ended), and straight
        // segments turning by less than angle merged; null when nothing remains.
        internal static PolyCurve RemoveShortSegments(PolyCurve pc, double tol, double angle)
        {
            List<Curve> list = segments(pc).Where(s => s.GetLength() > tol).Select(s => s.DuplicateCurve()).ToList();
            if (list.Count == 0)
                return null;
            for (int i = 1; i < list.Count; i++)
            {
                Curve a = list[i - 1], b = list[i];
                if (IsLinear(a, tol) && IsLinear(b, tol) && BasicOpenNurbs.calcAngleBetweenVectors(a.PointAtEnd - a.PointAtStart, b.PointAtEnd - b.PointAtStart) < angle)
                {
                    list[i - 1] = new LineCurve(a.PointAtStart, b.PointAtEnd);
                    list.RemoveAt(i--);
                }
                else if (b.PointAtStart.DistanceTo(a.PointAtEnd) > 0)
                {
                    if (IsLinear(b, tol))
                        list[i] = new LineCurve(a.PointAtEnd, b.PointAtEnd);
                    else
                    {
                        b.MakeDeformable();
                        b.SetStartPoint(a.PointAtEnd);
                    }
                }
            }
            PolyCurve result = new PolyCurve();
            foreach (Curve c in list)
                result.Append(c);
            return result;
        }
        internal static bool TryGetArc(Curve c, double tol, out Arc arc) { return c.TryGetArc(out arc, tol); }
    }

    internal static partial class BasicOpenNurbs
    {
        // Sizes (width along world Y, depth along world Z) of a curve that is a rectangle with edges along Y and
        // Z, else Unset.
        internal static Point2d GetRectangleSizeYZ(Curve c, double tol)
        {
            Polyline pl;
            if (c == null || !c.TryGetPolyline(out pl) || (pl = CurveUtilities.Simplify(pl, tol, Math.PI / 180)) == null)
                return Point2d.Unset;
            Rectangle3d rect = CurveUtilities.FitRectangle(pl, tol);
            if (!rect.IsValid)
                return Point2d.Unset;
            for (int i = 1; i < pl.Count; i++)
            {
                Vector3d v = pl[i] - pl[i - 1];
                if (v.IsParallelTo(Vector3d.YAxis, Math.PI / 180) == 0 && v.IsParallelTo(Vector3d.ZAxis, Math.PI / 180) == 0)
                    return Point2d.Unset;
            }
            BoundingBox bb = c.GetBoundingBox(true);
            return new Point2d(bb.Max.Y - bb.Min.Y, bb.Max.Z - bb.Min.Z);
        }
        internal static List<Curve> GetNakedEdgeCurves(Brep b) { return b?.DuplicateNakedEdgeCurves(true, true).ToList(); }
    }
}
