using System;
using System.Collections.Generic;
using System.Globalization;
using Rhino.Geometry;
using ZenviNia.Structure.Props;
using AXIS = ZenviNia.Structure.Elements.StructElem.OrientationAxis.AXIS;

namespace ZenviNia.Geometry
{
    // Vector and text helpers.
    internal static partial class BasicOpenNurbs
    {
        // Angle between two vectors in radians, 0 to pi.
        internal static double calcAngleBetweenVectors(Vector3d a, Vector3d b)
        {
            double la = a.Length, lb = b.Length;
            if (la == 0 || lb == 0)
                return 0;
            double c = (a * b) / (la * lb);
            return Math.Acos(Math.Max(-1, Math.Min(1, c)));
        }
        // Signed angle in radians (-pi to pi) from 'from' to 'to', both projected on the plane normal to axis,
        // positive counterclockwise about axis.
        internal static double calcAngleBetweenVectors(Vector3d axis, Vector3d from, Vector3d to)
        {
            Vector3d n = axis;
            if (!n.Unitize())
                return calcAngleBetweenVectors(from, to);
            Vector3d f = from - (from * n) * n, t = to - (to * n) * n;
            if (f.Length == 0 || t.Length == 0)
                return 0;
            return Math.Atan2(Vector3d.CrossProduct(f, t) * n, f * t);
        }
        internal static Point3d calcMidPoint(Point3d a, Point3d b) { return new Point3d((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2); }
        private static List<double> numbers(string str)
        {
            List<double> values = new List<double>();
            if (string.IsNullOrEmpty(str))
                return values;
            foreach (string s in str.Split(new char[] { ',', ';', ' ', '(', ')', '[', ']', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string v = s.Contains("=") ? s.Substring(s.IndexOf('=') + 1) : s;
                double d;
                if (double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    values.Add(d);
            }
            return values;
        }
        // "x,y,z"; anything else gives Vector3d.Unset.
        internal static Vector3d VecFromString(string str)
        {
            List<double> v = numbers(str);
            return v.Count == 3 ? new Vector3d(v[0], v[1], v[2]) : Vector3d.Unset;
        }
        // Sixteen numbers row by row (row labels such as "R0=" are skipped); anything else gives the identity.
        internal static Transform XFormFromString(string str)
        {
            List<double> v = numbers(str);
            Transform xf = Transform.Identity;
            if (v.Count != 16)
                return xf;
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    xf[i, j] = v[i * 4 + j];
            return xf;
        }
    }

    internal static partial class CurveUtilities
    {
        // Local frame of a line element at pt with x toward v. The local axis named by the orientation axis
        // (y or z, negative names reverse it) is turned toward the reference: the point offset from pt when valid,
        // else the reference point vref when valid, else the default direction for vertical or non-vertical
        // elements (vertical when |cos| of the angle between x and verticalDir exceeds verticalTol). The frame is
        // then rotated about x by rotation degrees, counterclockwise positive.
        internal static Plane ElementLocalPlane(Point3d pt, Point3d v, Point3d vref, Vector3d pointOffset, double rotation, Vector3d verticalDir, Vector3d defaultVertical, AXIS axisVertical, Vector3d defaultNonVertical, AXIS axisNonVertical, double verticalTol)
        {
            Vector3d x = v - pt;
            if (!x.Unitize())
                return Plane.Unset;
            Vector3d up = verticalDir;
            up.Unitize();
            bool vertical = Math.Abs(x * up) > verticalTol;
            AXIS axis = vertical ? axisVertical : axisNonVertical;
            Vector3d dir = vertical ? defaultVertical : defaultNonVertical;
            if (pointOffset.IsValid)
                dir = pointOffset;
            else if (vref.IsValid)
                dir = vref - pt;
            Vector3d d = dir - (dir * x) * x;
            if (!d.Unitize())
            {
                dir = vertical ? defaultNonVertical : defaultVertical;
                d = dir - (dir * x) * x;
                if (!d.Unitize())
                    return Plane.Unset;
            }
            if (axis == AXIS.NEGY || axis == AXIS.NEGZ)
                d = -d;
            Vector3d y = (axis == AXIS.Y || axis == AXIS.NEGY) ? d : Vector3d.CrossProduct(d, x);
            if (!double.IsNaN(rotation) && Math.Abs(rotation) > 0)
                y.Transform(Transform.Rotation(rotation * Math.PI / 180, x, Point3d.Origin));
            return new Plane(pt, x, y);
        }
        // True when every point of a lies within tol of b, checked at the ends and along a; when both is set the
        // ends of b must also lie on a.
        internal static bool Overlaps(Curve a, Curve b, double tol, bool both)
        {
            if (a == null || b == null)
                return false;
            if (!onCurve(a, b, tol))
                return false;
            return !both || onCurve(b, a, tol);
        }
        private static bool onCurve(Curve a, Curve b, double tol)
        {
            Interval dom = a.Domain;
            for (int i = 0; i <= 8; i++)
            {
                Point3d p = a.PointAt(dom.Min + (dom.Max - dom.Min) * i / 8);
                double t;
                if (!b.ClosestPoint(p, out t) || b.PointAt(t).DistanceTo(p) > tol)
                    return false;
            }
            return true;
        }
        // True when the curve lies within tol of the chord between its ends.
        internal static bool IsLinear(Curve c, double tol)
        {
            return c != null && c.IsLinear(tol);
        }
    }

    internal static partial class BrepThickener
    {
        // Solid of the given thickness from a planar face, half on each side of its plane; straight sides between
        // the ends of each edge. The face is returned unchanged when it is not planar or the pieces do not join.
        internal static Brep Thicken(Brep face, double thickness, double tol)
        {
            if (face == null || face.Faces.Count == 0 || thickness <= 0)
                return face;
            Curve outer = face.Faces[0].OuterLoop.To3dCurve();
            Plane pl;
            if (outer == null || !outer.TryGetPlane(out pl, tol))
                return face;
            Vector3d half = pl.ZAxis * (thickness / 2);
            List<Brep> parts = new List<Brep>();
            foreach (Vector3d shift in new Vector3d[] { -half, half })
            {
                List<Curve> loops = new List<Curve>();
                foreach (BrepLoop loop in face.Faces[0].Loops)
                {
                    Curve c = loop.To3dCurve();
                    c.Transform(Transform.Translation(shift));
                    loops.Add(c);
                }
                Brep[] caps = Brep.CreatePlanarBreps(loops, tol);
                if (caps != null)
                    parts.AddRange(caps);
            }
            foreach (BrepEdge e in face.Edges)
            {
                Point3d a = e.PointAtStart, b = e.PointAtEnd;
                if (a.DistanceTo(b) > tol)
                    parts.Add(Brep.CreateFromCornerPoints(a - half, b - half, b + half, a + half, tol));
            }
            Brep[] joined = Brep.JoinBreps(parts, tol);
            return joined != null && joined.Length > 0 ? joined[0] : face;
        }
    }

    internal static partial class SectionFactory
    {
        // Section between a (ratio 0) and b (ratio 1), with its cross-section geometry generated.
        internal static StructBaseProperties InterpolateSection(StructBaseProperties a, StructBaseProperties b, double ratio, bool forceSecCentroid, double tol)
        {
            StructBaseProperties s = a.extrapSect2d(b, ratio);
            if (s != null)
                s.genGeomXSect(forceSecCentroid, tol);
            return s;
        }
    }

    internal class PointLocation
    {
        internal Point3d Point;
        internal PointLocation(Point3d p) { Point = p; }
    }
    internal class TreeNode<TIndex, TLocation>
    {
        internal TIndex Index;
        internal TLocation Location;
        internal TreeNode(TIndex index, TLocation location) { Index = index; Location = location; }
    }

    // Points with an index, found again within the tolerance; cells of the tolerance's size hold the points.
    internal class NodeOctree
    {
        private readonly double tolerance;
        private readonly Dictionary<Tuple<long, long, long>, List<TreeNode<int, PointLocation>>> cells = new Dictionary<Tuple<long, long, long>, List<TreeNode<int, PointLocation>>>();
        internal NodeOctree(double tol) { tolerance = tol > 0 ? tol : 1e-6; }
        private Tuple<long, long, long> key(Point3d p, int dx, int dy, int dz) { return Tuple.Create((long)Math.Floor(p.X / tolerance) + dx, (long)Math.Floor(p.Y / tolerance) + dy, (long)Math.Floor(p.Z / tolerance) + dz); }
        internal void Add(int index, Point3d p)
        {
            Tuple<long, long, long> k = key(p, 0, 0, 0);
            List<TreeNode<int, PointLocation>> list;
            if (!cells.TryGetValue(k, out list))
                cells[k] = list = new List<TreeNode<int, PointLocation>>();
            list.Add(new TreeNode<int, PointLocation>(index, new PointLocation(p)));
        }
        // The nearest point within the tolerance, or null.
        internal TreeNode<int, PointLocation> FindTreeNode(Point3d p)
        {
            TreeNode<int, PointLocation> best = null;
            double dist = tolerance;
            for (int i = -1; i <= 1; i++)
                for (int j = -1; j <= 1; j++)
                    for (int k = -1; k <= 1; k++)
                    {
                        List<TreeNode<int, PointLocation>> list;
                        if (cells.TryGetValue(key(p, i, j, k), out list))
                            foreach (TreeNode<int, PointLocation> n in list)
                            {
                                double d = n.Location.Point.DistanceTo(p);
                                if (d <= dist) { dist = d; best = n; }
                            }
                    }
            return best;
        }
    }
}
