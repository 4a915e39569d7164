/*
 * Represents a flat profile bounded by one outer curve and moves that curve through STEP text,
 * JSON and XML. Each read/write pair runs the base class first and then handles OuterCurve, so the
 * curve always follows the base attributes. CreateFromBrep and CreateFromBrepEdges turn a single
 * planar Rhino Brep face into a profile. They lay the face on world XY, join its edges into loops,
 * keep the loop with the largest box as the outer curve and make the rest voids. The shared maps
 * list collects the STEP ids of every entity they create. The remaining methods derive Rhino
 * geometry from the outer curve or simplify it in place.
 */
using System;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Rhino;
using Rhino.Geometry;
using Rhino.Collections;
using Newtonsoft.Json.Linq;
using ZenviNia.STEP;
using ZenviNia.Geometry;

namespace ZenviNia.Ifc
{
   [Serializable]
   public class IfcArbitraryClosedProfileDef : IfcProfileDef
   {
      /// <summary>
      /// The outer boundary; every member except DisposeWorker dereferences it without a null
      /// check, so it must be set before writing, comparing or measuring.
      /// </summary>
      private IfcCurve mOuterCurve;
      public IfcCurve OuterCurve { get { return mOuterCurve; } set { mOuterCurve = value; } }
      
      internal IfcArbitraryClosedProfileDef() : base() { }

      internal IfcArbitraryClosedProfileDef(DatabaseIfc db, IfcArbitraryClosedProfileDef p, DuplicateOptions doptions) : base(db, p, doptions)
      {
         // The curve is duplicated into the target database; if the duplicate is not an IfcCurve
         // the cast leaves the field null.
         OuterCurve = p.OuterCurve.Duplicate(db, doptions) as IfcCurve;
      }

      /// <summary>
      /// The database comes from the curve, so the profile always joins the same database as its
      /// boundary.
      /// </summary>
      public IfcArbitraryClosedProfileDef(string name, IfcCurve boundedCurve) : base(boundedCurve.Database, name) { mOuterCurve = boundedCurve; }

      /// <summary>
      /// A void profile with no inner curves is written under the plain closed-profile name, since
      /// without voids it carries only this class's attributes.
      /// </summary>
      public override string StepClassName { get { return (this is IfcArbitraryProfileDefWithVoids && (this as IfcArbitraryProfileDefWithVoids).InnerCurves.Count == 0 ? "IFCARBITRARYCLOSEDPROFILEDEF" : base.StepClassName); } }

      /// <summary>
      /// The JSON value is parsed as an IfcBoundedCurve, which is narrower than the IfcCurve the
      /// property accepts.
      /// </summary>
      internal override void ReadJson(JObject jObj) { base.ReadJson(jObj); OuterCurve = Database.ParseJsonObject<IfcBoundedCurve>(jObj["OuterCurve"] as JObject); }

      protected override void setJSON(JObject obj, BaseClassIfc host, BaseClassIfc.SetJsonOptions options)
      {
         base.setJSON(obj, host, options);
         obj["OuterCurve"] = OuterCurve.getJson(this, options);
      }

      protected override string BuildStringSTEP(ReleaseVersion release)
      {
         // The curve is written as a reference after the base attributes; for a curve with StepId
         // 42 this appends ",#42".
         return base.BuildStringSTEP(release) + ",#" + mOuterCurve.StepId.ToString();
      }

      internal override void Parse(string str, ref int pos, ReleaseVersion schema, int nPar, ConcurrentDictionary<int, BaseClassIfc> parsedEntities)
      {
         base.Parse(str, ref pos, schema, nPar, parsedEntities);
         // Reads the next attribute as an entity link, in the same position BuildStringSTEP writes
         // it; the dictionary indexer throws if that id has not been parsed yet.
         mOuterCurve = parsedEntities[ParserSTEP.StripLink(str, ref pos, nPar)] as IfcCurve;
      }
      internal override void ParseXml(XmlElement element)
      {
         base.ParseXml(element);
         // Only children named exactly OuterCurve are read; if several are present the last one
         // wins.
         foreach (XmlNode x in element.ChildNodes)
         {
            if (string.Compare(x.Name, "OuterCurve") == 0)
               OuterCurve = Database.ParseXml<IfcBoundedCurve>(x as XmlElement);
         }
      }
      internal override void WriteXml(XmlElement root, BaseClassIfc host, Dictionary<string, XmlElement> mapMats)
      {
         base.WriteXml(root, host, mapMats);
         root.AppendChild(OuterCurve.GetXml(root.OwnerDocument, "OuterCurve", this, mapMats));
      }

      internal override bool IsEquivalent(BaseClassIfc e, double factor)
      {
         if (e is IfcArbitraryClosedProfileDef x)
         {
            // When both profiles share the same curve instance, the curve comparison is skipped
            // and only the base attributes decide.
            if (ReferenceEquals(x.mOuterCurve, mOuterCurve)) return base.IsEquivalent(e, factor);
            if (!OuterCurve.IsEquivalent(x.OuterCurve, factor)) return false;
            return base.IsEquivalent(e, factor);
         }
         return false;
      }

      /// <summary>
      /// Same as the name-and-curve constructor, but the base receives genData instead of the name,
      /// so Name is assigned here.
      /// </summary>
      public IfcArbitraryClosedProfileDef(string name, IfcCurve boundedCurve, List<int> genData) : base(boundedCurve.Database, genData)
      {
         Name = name; mOuterCurve = boundedCurve;
      }
      internal override void roundDimensions(int dp)
      {
         base.roundDimensions(dp);
         OuterCurve.roundDimensions(dp);
      }

      protected override bool DisposeWorker(bool children)
      {
         // The curve is disposed only when children are requested; otherwise it stays alive for
         // other users.
         if (children) OuterCurve?.Dispose(children);
         return base.DisposeWorker(children);
      }
      internal IfcArbitraryClosedProfileDef(DatabaseIfc db, String name, Polyline pLine, List<int> maps) : base(db, maps)
      {
         Name = name;
         // Releases before IFC4 store the loop as an IfcPolyline, whose constructor records its
         // own ids in maps.
         if (db.Release < ReleaseVersion.IFC4)
         {
            mOuterCurve = new IfcPolyline(db, pLine, maps);
            return;
         }
         // IFC4 and later use a point list plus an indexed poly curve; both ids are added to maps
         // so the caller can track them.
         IfcCartesianPointList pw = new IfcCartesianPointList3D(db, pLine);
         maps.Add(pw.StepId);
         mOuterCurve = new IfcIndexedPolyCurve(pw);
         maps.Add(mOuterCurve.StepId);
      }
      /// <summary>
      /// 2D vertices are lifted to z = 0 and converted with the database tolerance and a one-degree
      /// angle tolerance; the fresh id list is not returned to the caller.
      /// </summary>
      public IfcArbitraryClosedProfileDef(DatabaseIfc m, string name, List<Point2d> vertex)
         : this(name, IfcBoundedCurve.Construct(m, new PolylineCurve(vertex.ConvertAll((x) => new Point3d(x.X, x.Y, 0))), new IfcRepresentationItem.ConvertCurveOptions(m.Tolerance, m.Tolerance, Math.PI / 180) { ConvertPolyline = true }, new List<int>()))
      {   
      }
      /// <summary>
      /// The box is computed in the curve's own coordinates and only then moved by xForm.
      /// </summary>
      internal override BoundingBox GetBoundingBox(bool accurate, Transform xForm, double tol) { BoundingBox bb = OuterCurve.GetBoundingBox(accurate, tol); bb.Transform(xForm); return bb; }

      /// <summary>
      /// Returns null for a null Brep, a Brep with more than one face, or a face that is not planar
      /// within tolerance. The out plane tells the caller where the profile, now lying on world XY,
      /// belongs in space.
      /// </summary>
      internal static IfcProfileDef CreateFromBrep(DatabaseIfc m, string name, Brep b, IfcRepresentationItem.ConvertCurveOptions settings, Vector3d dirn,List<int> maps, out Plane plane)
      {
         double tol = settings.Tolerance;
         plane = Plane.Unset;
         if (b == null)
            return null;
         // Works on a copy because the face is transformed further down.
         Brep bb = b.DuplicateBrep();
         if (bb.Faces.Count > 1)
            return null;
         if (!bb.Faces[0].TryGetPlane(out plane, tol))
            return null;
         // If the face normal points more than 90 degrees away from dirn, negating the Y axis
         // flips the plane's normal to face along dirn.
         if (dirn.IsValid && BasicOpenNurbs.calcAngleBetweenVectors(dirn, plane.ZAxis) > (0.5 * Math.PI))
            plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis);
         // Box measured in the face plane's own coordinates, used below to centre the profile.
         BoundingBox bbox = bb.Faces[0].GetBoundingBox(plane);
         Plane xy2 = Plane.WorldXY;
         Point3d t = xy2.ClosestPoint(plane.Origin);
         bool aligned = false;
         // A plane already lying on world XY with its normal parallel to +Z within 0.1 degree
         // needs no transform; IsParallelTo returns 1 only for same-direction vectors, so a
         // downward normal falls through.
         if (t.DistanceTo(plane.Origin) < tol)
         {
            Vector3d normal = plane.ZAxis;
            if (normal.IsParallelTo(Vector3d.ZAxis, Math.PI / 1800) == 1)
            {
               plane = Plane.WorldXY;
               aligned = true;
            }
         }
         if (!aligned)
         {
            // Otherwise the box centre, given in plane coordinates, becomes the new origin, so the
            // profile is centred on that origin; the Brep is then re-expressed relative to this
            // plane, which lays it on world XY.
            t = bbox.Center;
            t.Transform(Transform.ChangeBasis(plane, Plane.WorldXY));
            plane = new Plane(t, plane.XAxis, plane.YAxis);
            bb.Transform(Transform.ChangeBasis(Plane.WorldXY, plane));
         }
         return CreateFromBrepEdges(m, name, bb, settings, maps);
      }
      internal static IfcProfileDef CreateFromBrepEdges(DatabaseIfc m, string name, Brep b, IfcRepresentationItem.ConvertCurveOptions settings, List<int> maps)
      {
         double tol = settings.Tolerance;
         // Every edge touching the face is joined within tolerance, giving one curve per boundary
         // loop.
         int[] edges = b.Faces[0].AdjacentEdges();
         List<Curve> cs = new List<Curve>(edges.Length);
         foreach(int x in edges)
            cs.Add(b.Edges[x].DuplicateCurve());
         Curve[] segments = Curve.JoinCurves(cs, tol);
         if (segments == null || segments.Length == 0)
            return null;
         // Loops that are exact polylines drop near-collinear vertices (within tol and 2.5
         // degrees); a null result from Simplify keeps the original loop.
         for (int i = 0; i < segments.Length; i++)
         {
            Curve c = segments[i];
            Polyline pline = new Polyline();
            if (c.TryGetPolyline(out pline))
            {
               pline = CurveUtilities.Simplify(pline, tol, Math.PI / 72);
               if (pline != null)
                  segments[i] = new PolylineCurve(pline);
            }
         }
         // The copy forces polylines and composite curves to be converted, without changing the
         // caller's settings.
         IfcRepresentationItem.ConvertCurveOptions settings2 = new IfcRepresentationItem.ConvertCurveOptions(settings) { ConvertPolyline = true, ConvertCompositeCurves = true };
         if (segments.Length == 1)
         {
            Curve c = segments[0];
            // A single loop that is a PolyCurve is first merged into one curve before it becomes
            // the outer curve.
            if (c is PolyCurve pc)
               c = CurveUtilities.ConvertToCurve(pc, false, tol, settings.AngleTolerance, settings.MaxArcRadius, true);
            IfcArbitraryClosedProfileDef temp = new IfcArbitraryClosedProfileDef(name, IfcBoundedCurve.Construct(m, c, settings2, maps));
            maps.Add(temp.StepId);
            return temp;
         }
         // The outer loop is the one with the longest bounding-box diagonal; ties keep the earlier
         // index. With diagonals 5, 12 and 3, iOuter ends as 1.
         int iOuter = 0;
         Curve test = segments[0];
         BoundingBox bbox = test.GetBoundingBox(true);
         Vector3d v = bbox.Diagonal;
         double len1 = v.Length, len2;
         for (int i = 1; i < segments.Length; i++)
         {
            test = segments[i];
            bbox = test.GetBoundingBox(true);
            v = bbox.Diagonal;
            len2 = v.Length;
            if(len2 > len1)
            {
               len1 = len2;
               iOuter = i;
            }
         }
         test = segments[iOuter];
         IfcBoundedCurve outer = IfcBoundedCurve.Construct(m, test, settings2, maps);
         List<IfcCurve> inner = new List<IfcCurve>(segments.Length-1);
         for(int i = 0; i < segments.Length; i++)
         {
            if (i == iOuter)
               continue;
            test = segments[i];
            Polyline pl = null;
            // A closed polyline of three points has only two distinct vertices and encloses no
            // area, so it is not kept as a void.
            if (test.TryGetPolyline(out pl))
               if (pl.Count == 3)
                  continue;
            inner.Add(IfcCurve.Construct(m, test, settings2, maps));
         }
         // If every inner loop was dropped, a plain closed profile is returned and its id is
         // recorded here.
         if (inner.Count == 0)
         {
            IfcArbitraryClosedProfileDef temp = new IfcArbitraryClosedProfileDef(name, outer);
            maps.Add(temp.StepId);
            return temp;
         }
         // The void-profile constructor receives maps itself, so no id is added here.
         return new IfcArbitraryProfileDefWithVoids(name, outer, inner, maps);
      }
      public bool Improve(double tol, double angTol) { return SimplifyComposite(tol, angTol); }

      internal override void ImproveDefault() { SimplifyComposite(Database.Tolerance, Math.PI / 180); }

      internal bool SimplifyComposite(double tol, double angTol)
      {
         double t = tol;
         bool changed = false;
         // A polyline outer curve is simplified in place, but this path still reports no change.
         if (OuterCurve is IfcPolyline p)
         {
            p.Simplify();
            return changed;
         }
         if (OuterCurve is IfcCompositeCurve cc)
         {
            List<IfcCompositeCurveSegment> segments = cc.Segments.OfType<IfcCompositeCurveSegment>().ToList();
            // If any segment is not an IfcCompositeCurveSegment, the curve is left untouched.
            if (segments.Count != cc.Segments.Count)
               return changed;
            List<Curve> cs = segments.ToList().ConvertAll(x => x.ToCurve(t));
            PolyCurve pCrv = new PolyCurve();
            // Starting from the end of the last segment lets the first segment's start be checked
            // against the point that closes the loop.
            Point3d test = cs[cs.Count - 1].PointAtEnd;
            IfcCompositeCurveSegment last = segments[segments.Count - 1];
            List<int> remove = new List<int>();
            bool sense = cc.IsFirstSegmentFlagged();
            for (int i = 0; i < cs.Count; i++)
            {
               Curve curve = cs[i];
               IfcCompositeCurveSegment cSeg = segments[i];
               if (cSeg == null)
                  continue;
               if (cSeg.ParentCurve is IfcPolyline pc)
               {
                  pc.Simplify(t);
                  curve = cs[i] = pc.ToCurve(t);
                  if (i > 0)
                  {
                     List<IfcCartesianPoint> pts = pc.Points.ToList();
                     // For every segment after the first, interior polyline points lying within t
                     // of the curve built so far are removed. Walking backwards keeps unvisited
                     // indices valid. Index 0 is always kept, and on the last segment the final
                     // point is kept too. With 5 points, j runs 4..1 on a middle segment and 3..1
                     // on the last.
                     for (int j = pts.Count - (i + 1 == cs.Count ? 2 : 1); j >= 1; j--)
                     {
                        Point3d p2 = pts[j].Location;
                        if (pCrv.ClosestPoint(p2, out double par))
                        {
                           if (pCrv.PointAt(par).DistanceTo(p2) < t)
                              pts.RemoveAt(j);
                        }
                     }
                     // A segment reduced below two points is marked for removal and skipped; test
                     // and last are not advanced past it.
                     if (pts.Count < 2)
                     {
                        remove.Add(i);
                        continue;
                     }
                     else
                     {
                        pc.Points.Clear();
                        pc.Points.AddRange(pts);
                        curve = pc.ToCurve(t);
                     }
                  }
               }

               pCrv.Append(curve);
               Point3d start = curve.PointAtStart;
               // Unless the previous transition is DISCONTINUOUS, a start further than t from the
               // previous end is moved onto that end. The previous polyline's own end point object
               // is reused when available; otherwise a new point is created.
               if (last.Transition != IfcTransitionCode.DISCONTINUOUS)
               {
                  if (test.DistanceTo(start) > t)
                  {
                     changed = true;
                     IfcCartesianPoint nue = null;
                     if (last.ParentCurve is IfcPolyline lpl)
                     {
                        List<IfcCartesianPoint> pts = lpl.Points;
                        nue = pts[last.SameSense ? pts.Count - 1 : 0];
                     }
                     else
                        nue = new IfcCartesianPoint(Database, test.X, test.Y, test.Z);
                     IfcBoundedCurve blpl = cSeg.ParentCurve;
                     if (blpl is IfcPolyline bpl)
                     {
                        List<IfcCartesianPoint> pts = bpl.Points.ToList();
                        // SameSense decides which end of the polyline is its start: index 0 when
                        // true, the last index otherwise.
                        pts[cSeg.SameSense ? 0 : pts.Count - 1] = nue;
                        bpl.Points = new LIST<IfcCartesianPoint>(pts);
                     }
                     else if(blpl is IfcTrimmedCurve tcu)
                     {
                        // A trimmed circle is rebuilt as an arc through the gap point, its old
                        // midpoint and its old end, so the segment now runs forward. Other trimmed
                        // curves are left as they are, although changed is already true.
                        if(tcu.BasisCurve is IfcCircle)
                        {
                           Curve c = tcu.ToCurve(t);
                           cSeg.ParentCurve = new IfcTrimmedCurve(Database, new Arc(test, c.PointAt(c.Domain.Mid), c.PointAtEnd), sense, nue, out _);
                           cSeg.SameSense = true;
                        }
                     }
                  }
               }
               test = curve.PointAtEnd;
               last = cSeg;
            }
            if (remove.Count > 0)
            {
               // Indices in remove are ascending, so deleting from the back keeps the earlier
               // indices valid.
               for (int k = remove.Count - 1; k >= 0; k--)
                  segments.RemoveAt(remove[k]);
               cc.Segments.Clear();
               cc.Segments.AddRange(segments);
            }
            cc.TryRebuildPolyCurve(t, angTol);
         }
         return changed;
      }
      internal IfcParameterizedProfileDef ToParameterizedProfile()
      {
         if (this is IfcArbitraryProfileDefWithVoids p)
            return null;
         double tol = Database.Tolerance;
         BoundingBox bb = GetBoundingBox(true, Transform.Identity, tol);
         Point3d t = -1 * bb.Min;
         if (t.DistanceTo(bb.Max) > tol)
            return null;
         Polyline polyline = Polyline(true, tol);
         if(polyline != null && polyline.Count == 17)
         {
            Plane test = CurveUtilities.PlaneFromPoints(polyline, tol);
            if (test.Normal.Z < 0)
               polyline.Reverse();
            t = polyline[0];
            if (t.DistanceTo(bb.Min) < tol)
               polyline.RemoveAt(polyline.Count - 1);
            else
            {
               int idx = 1;
               for (; idx < polyline.Count; idx++)
               {
                  t = polyline[idx];
                  if (t.DistanceTo(bb.Min) < tol)
                     break;
               }
               if (idx > -polyline.Count)
                  return null;
               Polyline temp = new Polyline();
               for(int i = idx; i < polyline.Count; i++)
                  temp.Add(polyline[i]);
               for (int i = 1; i < idx; i++)
                  temp.Add(polyline[i]);
               polyline = temp;
            }
         }

         return null;
      }

      internal Rectangle3d GetRectangle(double tol)
      {
         // A null polyline (a curve that is not exactly a polyline) gives Rectangle3d.Unset.
         Polyline pLine = Polyline(true, tol);
         if (pLine == null)
            return Rectangle3d.Unset;
         Rectangle3d rect = CurveUtilities.FitRectangle(pLine, tol);
         if (rect.IsValid)
            return rect;
         if (pLine.Count < 5)
            return rect;
         // Fallback for almost-rectangles: edges are tested against the X and Y axes with a
         // one-degree tolerance, and a nonzero IsParallelTo accepts either direction.
         double ang = Math.PI / 180;
         Vector3d v1 = pLine[1] - pLine[0];
         Vector3d v2 = pLine[2] - pLine[1];
         Vector3d v3 = pLine[3] - pLine[2];
         Vector3d v4 = pLine[4] - pLine[3];
         // For four edges, the far corner is shifted by half the mismatch between opposite edges,
         // which averages them. For (0,0), (10,0), (10,4), (0,4.1), back to (0,0): the corner is
         // (10,0) plus half of (0,4) minus (0,-4.1), giving (10,4.05).
         if (pLine.Count == 5)
         {
            if (v1.IsParallelTo(Vector3d.XAxis, ang) != 0)
            {
               if (v2.IsParallelTo(Vector3d.YAxis, ang) != 0)
               {
                  if (v4.IsParallelTo(Vector3d.YAxis, ang) != 0)
                     return new Rectangle3d(Plane.WorldXY, pLine[0], pLine[1] + (v2 - v4) / 2.0);
                  if (v3.IsParallelTo(Vector3d.XAxis, ang) != 0)
                     return new Rectangle3d(Plane.WorldXY, pLine[1], pLine[2] + (v3 - v1) / 2.0);
               }
               else if (v4.IsParallelTo(Vector3d.YAxis, ang) != 0 && v3.IsParallelTo(Vector3d.XAxis, ang) != 0)
                  return new Rectangle3d(Plane.WorldXY, pLine[0], pLine[3] + (v1 - v3) / 2.0);
            }
            else if (v1.IsParallelTo(Vector3d.YAxis, ang) != 0)
            {
               if (v2.IsParallelTo(Vector3d.XAxis, ang) != 0)
               {
                  if (v4.IsParallelTo(Vector3d.XAxis, ang) != 0)
                     return new Rectangle3d(Plane.WorldXY, pLine[0], pLine[1] + (v2 - v4) / 2.0);
                  if (v3.IsParallelTo(Vector3d.YAxis, ang) != 0)
                     return new Rectangle3d(Plane.WorldXY, pLine[1], pLine[2] + (v3 - v1) / 2.0);
               }
               else if (v4.IsParallelTo(Vector3d.XAxis, ang) != 0 && v3.IsParallelTo(Vector3d.YAxis, ang) != 0)
                  return new Rectangle3d(Plane.WorldXY, pLine[0], pLine[3] + (v1 - v3) / 2.0);
            }
            else if (v2.IsParallelTo(Vector3d.XAxis, ang) != 0 && v4.IsParallelTo(Vector3d.XAxis, ang) != 0 && v3.IsParallelTo(Vector3d.YAxis, ang)!=0)
               return new Rectangle3d(Plane.WorldXY, pLine[2], pLine[3] + (v4 - v2) / 2.0);
            else if ( v2.IsParallelTo(Vector3d.YAxis, ang) != 0 && v4.IsParallelTo(Vector3d.YAxis, ang) != 0 && v3.IsParallelTo(Vector3d.XAxis, ang) != 0)
               return new Rectangle3d(Plane.WorldXY, pLine[2], pLine[3] + (v4 - v2) / 2.0);
         }
         else if(pLine.Count == 6)
         {
            // Collects the edges that run along neither axis.
            List<int> iAng = new List<int>();
            for(int i = 1; i < pLine.Count; i++)
            {
               Vector3d v = pLine[i] - pLine[i - 1];
               if(v.IsParallelTo(Vector3d.XAxis, ang) == 0 && v.IsParallelTo(Vector3d.YAxis, ang) == 0)
                  iAng.Add(i - 1);
            }
            // With exactly one such edge (for example a single cut-off corner), this builds a
            // rectangle of equal area with the bounding box's aspect ratio, centred on the
            // centroid. Area 36 and a 10 by 4 box give ratio 0.4, x ≈ 9.487 and y ≈ 3.795.
            if(iAng.Count == 1)
            {
               AreaMassProperties amp = AreaMassProperties.Compute(new PolylineCurve(pLine));
               BoundingBox bb = pLine.BoundingBox;
               double ratio = bb.Diagonal.Y / bb.Diagonal.X;
               double x = Math.Sqrt(amp.Area / ratio);
               double y = amp.Area / x;
               Vector3d mid = new Vector3d(x / 2, y / 2, 0);
               return new Rectangle3d(Plane.WorldXY, amp.Centroid - mid, amp.Centroid + mid);
            }
         }
         return rect;
      }
      protected override Curve calcPerimeter(bool precise, double tol)
      {
         // An open polyline is closed by repeating its first point; other open curves are returned
         // as they are.
         Curve c = OuterCurve.ToCurve(tol);
         if (!c.IsClosed)
         {
            Polyline pLine = null;
            if (c.TryGetPolyline(out pLine))
            {
               pLine.Add(pLine[0]);
               return new PolylineCurve(pLine);
            }
         }
         return c;
      }

      protected override Polyline Polyline(bool accurate, double tol)
      {
         IfcCurve curve = OuterCurve;
         // An IfcPolyline is returned directly, whatever accurate says.
         if (curve is IfcPolyline pl)
            return pl.ToPolyline();
         Polyline polyline = new Polyline();
         if (!accurate)
         {
            // In fast mode a composite curve becomes the chain of its segment end points, so arcs
            // are replaced by chords.
            if (curve is IfcCompositeCurve cc)
            {
               PolyCurve pc = cc.ToPolyCurve(tol);
               polyline.Add(pc.PointAtStart);
               for (int i = 0; i < pc.SegmentCount; i++)
                  polyline.Add(pc.SegmentCurve(i).PointAtEnd);
               return polyline;
            }
         }
         Curve c = curve.ToCurve(tol);
         if (c == null)
            return null;
         // Otherwise a result exists only if the converted curve is exactly a polyline; any other
         // curve gives null.
         return c.TryGetPolyline(out polyline) ? polyline : null;
      }
   }
}
