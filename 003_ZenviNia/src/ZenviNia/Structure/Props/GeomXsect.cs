/*
 * Holds a profile as open point loops in the y–z plane (x = 0), the first the outline and any
 * others holes, and derives from them section curves, planar faces, unit-length extrusions as
 * Breps or meshes, bounding sizes, and area, centroid and second moments. SetFromCurves samples
 * curves into two loop sets, one with fillets and one without, and records the centroid. The
 * fillet-free set gives the bounds that InsertOffset uses to bring a cardinal point to the origin,
 * and every curve, Brep and mesh builder adds that offset. The static Loop, Ellipse and Centred
 * build loops for parametric shapes, and Integrate supplies the area and moments written by
 * SetProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.Ifc;

namespace ZenviNia.Structure.Props
{
    // Cross-section geometry in the section plane: x = 0, y across the width, z up the depth, in SI units.
    // The first loop is the outer boundary, the others are holes.
    public class GeomXsect
    {
        internal string mName = "";
        /// <summary>
        /// Loops with fillets, outline first; each is open (the first point is not repeated at the
        /// end), and Closed adds the closing point only when curves are built.
        /// </summary>
        internal List<List<Point3d>> mLoops = new List<List<Point3d>>();
        /// <summary>
        /// Sharp-cornered loops; Bounds reads only this set, so width, depth and the insertion
        /// points of InsertOffset follow the sharp outline even when the drawn one is rounded.
        /// </summary>
        internal List<List<Point3d>> mLoopsNoFillets = new List<List<Point3d>>();
        /// <summary>
        /// Set by SetFromCurves and moved with the points by TransformBy; InsertOffset reads it for
        /// CENTROID.
        /// </summary>
        internal Point3d mCentroid = Point3d.Origin;
        /// <summary>
        /// Stored and passed on without being used here; the copy constructor shares these meshes
        /// by reference.
        /// </summary>
        internal Mesh mOuterSectMesh, mInnerSectMesh, mOuterSideMesh, mInnerSideMesh;

        internal GeomXsect(GeomXsect g)
        {
            mName = g.mName; mCentroid = g.mCentroid;
            // Each loop gets a new list, so TransformBy on the copy leaves the source's points
            // where they were, since Point3d is a value type.
            mLoops = g.mLoops.ConvertAll(x => new List<Point3d>(x));
            mLoopsNoFillets = g.mLoopsNoFillets.ConvertAll(x => new List<Point3d>(x));
            mOuterSectMesh = g.mOuterSectMesh; mInnerSectMesh = g.mInnerSectMesh; mOuterSideMesh = g.mOuterSideMesh; mInnerSideMesh = g.mInnerSideMesh;
        }
        internal GeomXsect(string name, Mesh outerSectMesh, Mesh innerSectMesh, Mesh outerSideMesh, Mesh innerSideMesh)
        {
            mName = name; mOuterSectMesh = outerSectMesh; mInnerSectMesh = innerSectMesh; mOuterSideMesh = outerSideMesh; mInnerSideMesh = innerSideMesh;
        }
        // Sets the section from its profile curves; with forceSecCentroid the centroid is moved to the origin.
        internal void SetFromCurves(List<Curve> curves, List<Curve> noFillets, bool forceSecCentroid, double tol)
        {
            // Null curves are skipped, so a null in the list shifts which loop counts as the
            // outline.
            mLoops = curves.Where(c => c != null).Select(c => ToPoints(c, tol)).ToList();
            // With no fillet-free curves given, the same curves are sampled again, so both sets
            // hold equal but separate lists.
            mLoopsNoFillets = (noFillets == null || noFillets.Count == 0 ? curves : noFillets).Where(c => c != null).Select(c => ToPoints(c, tol)).ToList();
            // Only the centroid is kept; the area and second moments are discarded here.
            Integrate(mLoops, out double a, out Point3d c0, out double iy, out double iz);
            mCentroid = c0;
            // The translation includes the centroid's X, so points and the centroid itself end at
            // the origin through TransformBy.
            if (forceSecCentroid)
                TransformBy(Transform.Translation(-c0.X, -c0.Y, -c0.Z));
        }
        // Rotates the section about the member axis (x) through the origin.
        internal void Rotate(double radAng, bool setVectors, bool forceSecCentroid, double tol)
        {
            // The turn is about the x axis through the origin, so a section already centred there
            // keeps its centroid there.
            TransformBy(Transform.Rotation(radAng, Vector3d.XAxis, Point3d.Origin));
        }
        internal void TransformBy(Transform xform)
        {
            // Both loop sets are moved so that bounds and outlines stay in step with each other
            // and with the centroid.
            foreach (List<Point3d> loop in mLoops.Concat(mLoopsNoFillets))
                for (int i = 0; i < loop.Count; i++)
                {
                    Point3d p = loop[i];
                    // Point3d is a struct, so the copy is transformed and must be written back by
                    // the next line or the list would not change.
                    p.Transform(xform);
                    loop[i] = p;
                }
            mCentroid.Transform(xform);
        }
        /// <summary>
        /// Width and depth come from the fillet-free bounds, and empty loops give 0 because Bounds
        /// then returns all zeros.
        /// </summary>
        internal double GetWidth() { Bounds(mLoopsNoFillets, out double y0, out double z0, out double y1, out double z1); return y1 - y0; }
        internal double GetDepth() { Bounds(mLoopsNoFillets, out double y0, out double z0, out double y1, out double z1); return z1 - z0; }

        // Offset that puts the insertion point at the origin: LEFT/RIGHT are the least/greatest y,
        // BOT/TOP the least/greatest z, MID the middle of the bounds, CENTROID the centroid and DEFAULT the section as defined.
        internal Vector3d InsertOffset(IfcCardinalPointReference ip)
        {
            // The enum is matched by the text of its name: a suffix picks y and a prefix picks z,
            // and any name matching neither takes the middle.
            string s = ip.ToString();
            if (s == "DEFAULT")
                return Vector3d.Zero;
            // Only y and z are offset, so the section stays in the x = 0 plane.
            if (s == "CENTROID")
                return new Vector3d(0, -mCentroid.Y, -mCentroid.Z);
            Bounds(mLoopsNoFillets, out double y0, out double z0, out double y1, out double z1);
            // Example: y from -0.1 to 0.1 and z from -0.2 to 0.2; a name starting TOP and ending
            // LEFT gives y = -0.1 and z = 0.2, so the offset is (0, 0.1, -0.2).
            double y = s.EndsWith("LEFT") ? y0 : s.EndsWith("RIGHT") ? y1 : (y0 + y1) / 2;
            double z = s.StartsWith("BOT") ? z0 : s.StartsWith("TOP") ? z1 : (z0 + z1) / 2;
            // Negated, so adding it to every point moves the chosen point to the origin.
            return new Vector3d(0, -y, -z);
        }
        internal List<Curve> getProfileCurves(IfcCardinalPointReference ip, bool fillets)
        {
            Vector3d v = InsertOffset(ip);
            // One closed polyline per loop, outline first, each point moved by the insertion
            // offset.
            return (fillets ? mLoops : mLoopsNoFillets).Select(l => (Curve)new PolylineCurve(Closed(l.Select(p => p + v)))).ToList();
        }
        internal List<Curve> GetSectCurves(IfcCardinalPointReference ip, bool fillets) { return getProfileCurves(ip, fillets); }
        internal Curve GetOuterProfileCurve(IfcCardinalPointReference ip, bool fillets)
        {
            // The outline is the first loop; with no loops this is null.
            return getProfileCurves(ip, fillets).FirstOrDefault();
        }
        internal Brep GetBrepSect(IfcCardinalPointReference ip, bool fillets)
        {
            List<Curve> curves = getProfileCurves(ip, fillets);
            if (curves.Count == 0)
                return null;
            // The outline and holes go to one call so the holes are cut out; only the first
            // resulting Brep is kept, or null when none forms.
            Brep[] breps = Brep.CreatePlanarBreps(curves, 1e-6);
            return breps == null || breps.Length == 0 ? null : breps[0];
        }
        // Solid of unit length along x, the section at x = 0 and x = 1.
        internal Brep GetBrep(IfcCardinalPointReference ip, bool cap, bool fillets)
        {
            Vector3d v = InsertOffset(ip), x = Vector3d.XAxis;
            // New moved lists are made so the stored loops are not changed.
            List<List<Point3d>> loops = (fillets ? mLoops : mLoopsNoFillets).Select(l => l.Select(p => p + v).ToList()).ToList();
            if (loops.Count == 0)
                return null;
            // One planar quad per edge from x = 0 to x = 1, for the outline and each hole.
            List<Brep> faces = new List<Brep>();
            foreach (List<Point3d> l in loops)
                for (int i = 0; i < l.Count; i++)
                {
                    // The modulo wraps the last edge back to the first point, which closes the
                    // open loop.
                    Point3d a = l[i], b = l[(i + 1) % l.Count];
                    faces.Add(Brep.CreateFromCornerPoints(a, b, b + x, a + x, 1e-6));
                }
            if (cap)
            {
                // End caps at x = 0 and x = 1, built from all loops so holes stay open through the
                // ends.
                Brep[] end0 = Brep.CreatePlanarBreps(loops.Select(l => (Curve)new PolylineCurve(Closed(l))).ToList(), 1e-6);
                Brep[] end1 = Brep.CreatePlanarBreps(loops.Select(l => (Curve)new PolylineCurve(Closed(l.Select(p => p + x)))).ToList(), 1e-6);
                if (end0 != null) faces.AddRange(end0);
                if (end1 != null) faces.AddRange(end1);
            }
            // Nulls from degenerate edges are dropped before joining; if the faces join into
            // several pieces only the first is returned.
            Brep[] joined = Brep.JoinBreps(faces.Where(f => f != null), 1e-6);
            return joined == null || joined.Length == 0 ? null : joined[0];
        }
        // Mesh of unit length along x; the ends are closed only for a section without holes.
        internal Mesh GetMesh(IfcCardinalPointReference ip, bool cap, bool fillets)
        {
            Vector3d v = InsertOffset(ip);
            List<List<Point3d>> loops = fillets ? mLoops : mLoopsNoFillets;
            if (loops.Count == 0)
                return null;
            Mesh m = new Mesh();
            foreach (List<Point3d> l in loops)
            {
                // s is this loop's first vertex index; its ring at x = 0 takes s to s+n-1 and its
                // ring at x = 1 takes s+n to s+2n-1.
                int n = l.Count, s = m.Vertices.Count;
                foreach (Point3d p in l) m.Vertices.Add(p + v);
                foreach (Point3d p in l) m.Vertices.Add(p + v + Vector3d.XAxis);
                for (int i = 0; i < n; i++)
                    m.Faces.AddFace(s + i, s + (i + 1) % n, s + n + (i + 1) % n, s + n + i);
            }
            // Triangulate handles one simple polygon, so ends are capped only without holes; with
            // holes the ends stay open.
            if (cap && loops.Count == 1)
            {
                // With a single loop s was 0, so triangle indices address the x = 0 ring directly
                // and n plus them the x = 1 ring.
                List<int[]> tris = Triangulate(loops[0]);
                int n = loops[0].Count;
                foreach (int[] t in tris)
                {
                    // The x = 0 triangle is reversed so the two end faces point opposite ways.
                    m.Faces.AddFace(t[2], t[1], t[0]);
                    m.Faces.AddFace(n + t[0], n + t[1], n + t[2]);
                }
            }
            return m;
        }

        internal static List<Curve> ToCurves(List<List<Point3d>> loops)
        {
            return loops.Select(l => (Curve)new PolylineCurve(Closed(l))).ToList();
        }
        static List<Point3d> Closed(IEnumerable<Point3d> pts)
        {
            // Copying first lets the closing point be appended without touching the source loop.
            List<Point3d> l = pts.ToList();
            if (l.Count > 0) l.Add(l[0]);
            return l;
        }
        static List<Point3d> ToPoints(Curve c, double tol)
        {
            List<Point3d> pts = new List<Point3d>();
            // Polylines keep their vertices; other curves get 65 points evenly spaced in
            // parameter, not in length.
            if (c.TryGetPolyline(out Polyline pl))
                for (int i = 0; i < pl.Count; i++) pts.Add(pl[i]);
            else
            {
                Interval d = c.Domain;
                for (int i = 0; i <= 64; i++) pts.Add(c.PointAt(d.Min + (d.Max - d.Min) * i / 64));
            }
            // A closed curve repeats its start at the end; that point is dropped when within tol
            // (at least 1e-12), so a sampled circle keeps 64 points.
            if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) <= Math.Max(tol, 1e-12))
                pts.RemoveAt(pts.Count - 1);
            return pts;
        }
        static void Bounds(List<List<Point3d>> loops, out double y0, out double z0, out double y1, out double z1)
        {
            // Starting from the extreme values means any point replaces them.
            y0 = z0 = double.MaxValue; y1 = z1 = double.MinValue;
            foreach (Point3d p in loops.SelectMany(l => l))
            {
                y0 = Math.Min(y0, p.Y); y1 = Math.Max(y1, p.Y); z0 = Math.Min(z0, p.Z); z1 = Math.Max(z1, p.Z);
            }
            // y0 > y1 only when there were no points, and the bounds then collapse to zero.
            if (y0 > y1) y0 = y1 = z0 = z1 = 0;
        }

        // Area, centroid and second moments about the centroid of the region bounded by the loops, from the
        // boundary integrals of a polygon: A = 1/2 sum(c), c = y_i z_j - y_j z_i, Sy = 1/6 sum((z_i + z_j) c),
        // Iyy = 1/12 sum((z_i^2 + z_i z_j + z_j^2) c) and the same in y. Holes count negative whatever their direction.
        internal static void Integrate(List<List<Point3d>> loops, out double area, out Point3d centroid, out double iyy, out double izz)
        {
            double a = 0, sy = 0, sz = 0, jyy = 0, jzz = 0;
            for (int k = 0; k < loops.Count; k++)
            {
                List<Point3d> l = loops[k];
                double la = 0, lsy = 0, lsz = 0, lyy = 0, lzz = 0;
                for (int i = 0; i < l.Count; i++)
                {
                    Point3d p = l[i], q = l[(i + 1) % l.Count];
                    // c is twice the signed area of the triangle from the origin to edge p–q.
                    double c = p.Y * q.Z - q.Y * p.Z;
                    la += c / 2; lsy += (p.Y + q.Y) * c / 6; lsz += (p.Z + q.Z) * c / 6;
                    lyy += (p.Z * p.Z + p.Z * q.Z + q.Z * q.Z) * c / 12;
                    lzz += (p.Y * p.Y + p.Y * q.Y + q.Y * q.Y) * c / 12;
                }
                // The outline adds its absolute area and each hole subtracts its own, whatever the
                // winding; a loop of zero area has f = 0 and adds nothing. Example: a clockwise
                // unit square as the outline gives la = -1, f = -1 and a = +1.
                double f = Math.Sign(la) * (k == 0 ? 1 : -1);
                a += f * la; sy += f * lsy; sz += f * lsz; jyy += f * lyy; jzz += f * lzz;
            }
            area = a;
            // Zero area gives the origin instead of a division by zero.
            centroid = a == 0 ? Point3d.Origin : new Point3d(0, sy / a, sz / a);
            // Parallel-axis shift from the origin to the centroid. Example: a 0.2 by 0.4 rectangle
            // centred on the origin gives Iyy = 0.2 · 0.4³/12 ≈ 0.001067.
            iyy = jyy - a * centroid.Z * centroid.Z;
            izz = jzz - a * centroid.Y * centroid.Y;
        }
        internal static void SetProperties(StructBaseProperties bp, List<List<Point3d>> loops)
        {
            Integrate(loops, out double a, out Point3d c, out double iy, out double iz);
            // Only A, Iyy and Izz are set; It and the shear areas are left for the caller.
            bp.A = a; bp.Iyy = iy; bp.Izz = iz;
        }
        // Closed loop through the corners (y0, z0, y1, z1, ...) moved by (dy, dz); corner i is rounded with
        // radius r[i] when r is given.
        internal static List<Point3d> Loop(double[] yz, double[] r, double dy = 0, double dz = 0)
        {
            // Values come in (y, z) pairs; an odd trailing value is ignored.
            int n = yz.Length / 2;
            List<Point3d> pts = new List<Point3d>();
            for (int i = 0; i < n; i++)
            {
                Point3d p = new Point3d(0, yz[2 * i] + dy, yz[2 * i + 1] + dz);
                double rad = r == null ? 0 : r[i];
                if (rad > 0)
                {
                    // j and k are the corners before and after, wrapping at the ends; u and w are
                    // unit vectors along the two edges leaving this corner.
                    int j = (i + n - 1) % n, k = (i + 1) % n;
                    Vector3d u = new Vector3d(0, yz[2 * j] - yz[2 * i], yz[2 * j + 1] - yz[2 * i + 1]);
                    Vector3d w = new Vector3d(0, yz[2 * k] - yz[2 * i], yz[2 * k + 1] - yz[2 * i + 1]);
                    double lu = u.Length, lw = w.Length;
                    u = u / lu; w = w / lw;
                    // Half the corner angle; the clamp keeps rounding from pushing the dot product
                    // outside the range of Acos.
                    double half = Math.Acos(Math.Max(-1, Math.Min(1, u * w))) / 2;
                    // The tangent length is capped at half the shorter edge so fillets at both
                    // ends of an edge cannot overlap, and the radius is reduced to match. Example:
                    // at a right angle, r = 0.01 gives t = 0.01, but an edge of 0.01 gives t =
                    // 0.005 and a radius of 0.005.
                    double t = Math.Min(rad / Math.Tan(half), Math.Min(lu, lw) / 2);
                    rad = t * Math.Tan(half);
                    Vector3d bis = u + w; bis.Unitize();
                    // The centre lies on the bisector at rad / sin(half), which is rad·√2 for a
                    // right angle.
                    Point3d centre = p + bis * (rad / Math.Sin(half));
                    Point3d t1 = p + u * t, t2 = p + w * t;
                    double a1 = Math.Atan2(t1.Z - centre.Z, t1.Y - centre.Y), a2 = Math.Atan2(t2.Z - centre.Z, t2.Y - centre.Y);
                    // The sweep is brought into the range −π to π so the arc takes the short way
                    // round the corner.
                    double sweep = a2 - a1;
                    while (sweep > Math.PI) sweep -= 2 * Math.PI;
                    while (sweep < -Math.PI) sweep += 2 * Math.PI;
                    // Seven points per arc, from one tangent point to the other.
                    for (int s = 0; s <= 6; s++)
                    {
                        double a = a1 + sweep * s / 6;
                        Add(pts, new Point3d(0, centre.Y + rad * Math.Cos(a), centre.Z + rad * Math.Sin(a)));
                    }
                }
                else
                    Add(pts, p);
            }
            // Drops a last point that lands on the first, as when the last corner's arc ends at
            // the start.
            if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-9)
                pts.RemoveAt(pts.Count - 1);
            return pts;
        }
        static void Add(List<Point3d> pts, Point3d p)
        {
            // Skips a point within 1e-9 of the previous one, such as an arc end meeting an
            // unrounded corner.
            if (pts.Count == 0 || pts[pts.Count - 1].DistanceTo(p) > 1e-9)
                pts.Add(p);
        }
        internal static List<Point3d> Ellipse(double ry, double rz, int n = 64)
        {
            List<Point3d> pts = new List<Point3d>(n);
            // n points counter-clockwise from (ry, 0), the first not repeated.
            for (int i = 0; i < n; i++)
                pts.Add(new Point3d(0, ry * Math.Cos(2 * Math.PI * i / n), rz * Math.Sin(2 * Math.PI * i / n)));
            return pts;
        }
        // Loops moved so that their centroid lies at the origin.
        internal static List<List<Point3d>> Centred(params List<Point3d>[] loops)
        {
            List<List<Point3d>> l = loops.ToList();
            // One Integrate over all loops, the first as outline, then every point is shifted by
            // the centroid and X is set to 0.
            Integrate(l, out double a, out Point3d c, out double iy, out double iz);
            return l.Select(x => x.Select(p => new Point3d(0, p.Y - c.Y, p.Z - c.Z)).ToList()).ToList();
        }
        // Ear clipping of a simple polygon; returns vertex index triples.
        static List<int[]> Triangulate(List<Point3d> loop)
        {
            List<int> idx = Enumerable.Range(0, loop.Count).ToList();
            List<int[]> tris = new List<int[]>();
            // Twice the signed area; its sign gives the winding.
            double orient = 0;
            for (int i = 0; i < loop.Count; i++)
                orient += loop[i].Y * loop[(i + 1) % loop.Count].Z - loop[(i + 1) % loop.Count].Y * loop[i].Z;
            // Multiplying by the sign makes convex corners positive for either winding.
            Func<Point3d, Point3d, Point3d, double> cross = (a, b, c) => ((b.Y - a.Y) * (c.Z - a.Z) - (b.Z - a.Z) * (c.Y - a.Y)) * Math.Sign(orient);
            int guard = 0;
            // The guard stops the loop after 10000 passes.
            while (idx.Count > 3 && guard++ < 10000)
            {
                bool clipped = false;
                for (int i = 0; i < idx.Count && !clipped; i++)
                {
                    int ia = idx[(i + idx.Count - 1) % idx.Count], ib = idx[i], ic = idx[(i + 1) % idx.Count];
                    Point3d a = loop[ia], b = loop[ib], c = loop[ic];
                    // Reflex or collinear corners cannot be ears.
                    if (cross(a, b, c) <= 0)
                        continue;
                    // A corner is rejected while any other remaining vertex lies inside or on the
                    // candidate triangle.
                    bool inside = idx.Any(j => j != ia && j != ib && j != ic && cross(a, b, loop[j]) >= 0 && cross(b, c, loop[j]) >= 0 && cross(c, a, loop[j]) >= 0);
                    if (inside)
                        continue;
                    // Triangles are written counter-clockwise in y–z for either input winding.
                    tris.Add(orient >= 0 ? new[] { ia, ib, ic } : new[] { ic, ib, ia });
                    idx.RemoveAt(i);
                    clipped = true;
                }
                // If no ear is found in a pass, the remaining vertices are left without triangles.
                if (!clipped)
                    break;
            }
            // The last three vertices form the final triangle.
            if (idx.Count == 3)
                tris.Add(orient >= 0 ? new[] { idx[0], idx[1], idx[2] } : new[] { idx[2], idx[1], idx[0] });
            return tris;
        }
    }
}
