/*
 * Holds a curve made of an ordered list of segments plus a self-intersection flag, and moves it
 * between STEP text, XML, JSON and Rhino geometry. Constructors can take existing segments, copy
 * another curve into a database, or convert a Rhino PolyCurve piece by piece into
 * IfcCompositeCurveSegment items that share one NodeOctree. ToCurve returns a single polyline when
 * every segment curve is linear; otherwise ToPolyCurve joins the segment curves, snapping each
 * start onto the previous end. ApplyConversion and TryRebuildPolyCurve go through that Rhino form
 * to replace or rebuild the segments.
 */
using Rhino.Geometry;
using System.Text;
using System.Xml;
using Rhino.Geometry.Intersect;
using System;
using Rhino.Runtime;
using System.Collections.Generic;
using System.Collections.Concurrent;
using ZenviNia.Geometry;
using System.Linq;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    public class IfcCompositeCurve : IfcBoundedCurve
    {
        #region Attributes
        /// <summary>
        /// Order is the curve order: ToPolyCurve, GetTerminalId and IsFirstSegmentFlagged depend on
        /// which segments come first and last.
        /// </summary>
        private STEP.LIST<IfcSegment> mSegments = new STEP.LIST<IfcSegment>();
        public STEP.LIST<IfcSegment> Segments { get { return mSegments; } set { mSegments = value; } }

        /// <summary>
        /// Starts as UNKNOWN; the PolyCurve conversion constructor sets TRUE when Rhino finds a
        /// self intersection and otherwise leaves it unchanged.
        /// </summary>
        private IfcLogicalEnum mSelfIntersect = IfcLogicalEnum.UNKNOWN;
        public IfcLogicalEnum SelfIntersect { get { return mSelfIntersect; } set { mSelfIntersect = value; } }
        #endregion
        #region Constructor
        internal IfcCompositeCurve()
            : base()
        {
        }
        /// <summary>
        /// Each segment is copied through the factory. If the source curve belongs to a linear
        /// element, or failing that a positioning element, that owner is copied as well with
        /// DuplicateHost set, so the copy arrives together with its host.
        /// </summary>
        internal IfcCompositeCurve(DatabaseIfc m, IfcCompositeCurve cc, DuplicateOptions options)
            : base(m, cc, options)
        {
            Segments.AddRange(cc.Segments.Select(x => m.Factory.Duplicate<IfcSegment>(x, options)));
            SelfIntersect = cc.SelfIntersect;
            IfcLinearElement linear = cc.Parent<IfcLinearElement>(); if (linear != null)
                m.Factory.Duplicate(linear, new DuplicateOptions(options) { DuplicateHost = true });
            else {
                IfcPositioningElement position = cc.Parent<IfcPositioningElement>(); if (position != null)
                    m.Factory.Duplicate(position, new DuplicateOptions(options) { DuplicateHost = true });
            }
        }
        /// <summary>
        /// The database comes from the first segment, so an empty sequence makes First throw.
        /// </summary>
        public IfcCompositeCurve(IEnumerable<IfcSegment> segments)
            : base(segments.First().Database)
        {
            Segments.AddRange(segments);
        }
        /// <summary>
        /// segments[0] throws on an empty array.
        /// </summary>
        public IfcCompositeCurve(params IfcSegment[] segments)
            : base(segments[0].Database)
        {
            Segments.AddRange(segments);
        }
        #endregion
        #region Methods
        protected override void setJSON(Newtonsoft.Json.Linq.JObject obj, BaseClassIfc host, SetJsonOptions options)
        {
            base.setJSON(obj, host, options);
            createArray(obj, "segments", Segments, this, options);
            obj["self_intersect"] = mSelfIntersect.ToString();
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Writes the segment references as a parenthesised, comma-separated list of #ids,
            // followed by the logical value.
            return "(" + string.Join(",", Segments.ConvertAll(x => "#" + x.StepId.ToString())) + ")," + ParserIfc.LogicalToString(mSelfIntersect); 
        }

        internal override void Parse(string strDef, ref int nIndex, ReleaseVersion release, int nCurrent , ConcurrentDictionary<int, BaseClassIfc> dictionary )
        {
            // For IFC5 gradient and segmented reference curves no segment list is read here, and
            // the index moves straight on to the self-intersect logical. Otherwise an id missing
            // from the dictionary throws, and an entity that is not a segment is added as null.
            if (release == ReleaseVersion.IFC5 && (this is IfcGradientCurve || this is IfcSegmentedReferenceCurve))
            { }
            else
                Segments.AddRange(ParserSTEP.StripListLink( strDef, ref nIndex,nCurrent ).ConvertAll(x => dictionary[x] as IfcSegment));
            mSelfIntersect = ParserIfc.StripLogical(strDef, ref nIndex ,nCurrent );
        }
        internal override void ParseXml(XmlElement inxml)
        {
            base.ParseXml(inxml);
            foreach (XmlNode node in inxml.ChildNodes)
            {
                // Only child elements named exactly "Segments" are read; the comparison is
                // case-sensitive.
                if (string.Compare(node.Name, "Segments") != 0)
                    continue;
                foreach (XmlNode member in node.ChildNodes)
                {
                    IfcSegment member2 = Database.ParseXml<IfcSegment>(member as XmlElement);
                    // Members that do not parse as segments are skipped and do not stop the rest.
                    if (member2 == null)
                        continue;
                    Segments.Add(member2);
                }
            }
            // Case is ignored so the lower-case value that WriteXml writes reads back. If parsing
            // fails, TryParse still overwrites the field with the enum default.
            if (inxml.HasAttribute("self_intersect"))
                Enum.TryParse(inxml.Attributes["self_intersect"].Value, ignoreCase: true, out mSelfIntersect);
        }
        internal override void WriteXml(XmlElement parent, BaseClassIfc host, Dictionary<string, XmlElement> dictionary)
        {
            base.WriteXml(parent, host, dictionary);
            XmlElement element = parent.OwnerDocument.CreateElement("Segments", Database.mXmlNamespace);
            parent.AppendChild(element);
            foreach (IfcSegment member2 in Segments)
                element.AppendChild(member2.GetXml(parent.OwnerDocument, "", this, dictionary));
            setAttribute(parent, "self_intersect", mSelfIntersect.ToString().ToLower());
        }
        /// <summary>
        /// Segments are compared pairwise in order, so the same segments in another order are not
        /// equivalent. The base check runs only after every pair matches.
        /// </summary>
        internal override bool IsEquivalent(BaseClassIfc obj, double tol )
        {
            IfcCompositeCurve cc = obj as IfcCompositeCurve;
            if (cc == null)
                return false;
            List<IfcSegment> mms = Segments.ToList();
            List<IfcSegment> ccs = cc.Segments.ToList();
            if (mms.Count != ccs.Count)
                return false;
            for (int m = 0; m < mms.Count; m++)
            {
                if (!mms[m].IsGeometricallyEqual(ccs[m], tol))
                    return false;
            }
            return base.IsEquivalent(obj, tol);
        }
        /// <summary>
        /// Below IFC4 the rule is only passed on to each segment and this curve is kept. From IFC4
        /// up, the curve is rebuilt as Rhino geometry and swapped for an IfcIndexedPolyCurve when
        /// that geometry is a PolyCurve or a polyline. In every other case, including a null curve,
        /// this object is returned.
        /// </summary>
        internal override IfcRepresentationItem ApplyConversion(IfcRoot.ConversionRule rule)
        {
            if (rule.Release < ReleaseVersion.IFC4)
            {
                Segments.ToList().ForEach(s => s.ApplyConversion(rule));
                return this;
            }
            double tol = Database.Tolerance;
            Rhino.Geometry.Curve crv = ToCurve(tol); if (crv == null)
                return this;
            IfcIndexedPolyCurve indexed = null;
            if (crv is Rhino.Geometry.PolyCurve plineFrom2D)
            {
                // The angle tolerance is one degree in radians, and the flag of the first segment
                // is carried over.
                indexed = IfcIndexedPolyCurve.Convert(Database, plineFrom2D, new ConvertCurveOptions(tol, tol, 1 * Math.PI / 180) { Flagged = IsFirstSegmentFlagged() }, new List<int>() );
            }
            else if (crv.TryGetPolyline(out Polyline pline))
            {
                // The point list is 2D only if every vertex has |Z| within tol; a single vertex
                // off the plane switches the whole list to 3D.
                bool only2D = true;
                for (int p = 0; p < pline.Count; p++)
                    if (Math.Abs(pline[p].Z) > tol)
                    { 
                        only2D = false; 
                        break;
                    }
                IfcCartesianPointList pointlist = only2D ? new IfcCartesianPointList2D(Database, pline.ConvertAll(x => new Point2d(x.X, x.Y))) as IfcCartesianPointList : new IfcCartesianPointList3D(Database, pline);
                indexed = new IfcIndexedPolyCurve(pointlist);
            }
            if (indexed != null)
            {
                ReplaceDatabase(indexed);
                return indexed;
            }
            return this;
        }
        /// <summary>
        /// Returns null unless the options ask for common geometry. The duplicate's STEP string
        /// serves as a cache key. If an identical composite curve was already copied, the new
        /// entity's database slot is cleared and the cached curve is returned, so equal curves
        /// share one entity.
        /// </summary>
        internal override BaseClassIfc DuplicateInto(DatabaseIfc db, DuplicateOptions options)
        {
            bool duplicateGeometry = options.CommonGeometry;
            if (!duplicateGeometry)
                return null;
            IfcCompositeCurve dup = db.Factory.DuplicateEntity(this, options) as IfcCompositeCurve;
            string check = dup.BuildStringSTEP(db.Release);
            if (options.DuplicateCache.CompositeCurves.TryGetValue(check, out var lm2))
            {
                db[dup.StepId] = null;
                return lm2;
            }
            options.DuplicateCache.CompositeCurves[check] = dup;
            return dup;
        }
        /// <summary>
        /// Uses the terminal id of the last segment, or this curve's own StepId when there are no
        /// segments.
        /// </summary>
        internal override int GetTerminalId()
        {
            IfcSegment seg = Segments.LastOrDefault(); if (seg != null)
                 return seg.GetTerminalId();
            return StepId;
        }
        #endregion

        #region CurveConversion
        public IfcCompositeCurve(DatabaseIfc db, Rhino.Geometry.PolyCurve pc )
            : this(db, pc, new ConvertCurveOptions(db.Tolerance, db.Tolerance, 1 * Math.PI / 180) )
        {
        }
        /// <summary>
        /// Converts each Rhino segment directly, with no NURBS cleaning, short-segment
        /// simplification or self-intersection test. Every segment is marked true and CONTINUOUS,
        /// and the entity-number list passed in is discarded.
        /// </summary>
        internal IfcCompositeCurve(DatabaseIfc m, Rhino.Geometry.PolyCurve pc, ConvertCurveOptions options)
            : base(m)
        { 
            List<Rhino.Geometry.Curve> curves = Enumerable.Range(0, pc.SegmentCount).Select(x => pc.SegmentCurve(x)).ToList();
            NodeOctree nodes = new NodeOctree(m.Tolerance);
            for (int c = 0; c < curves.Count; c++)
                mSegments.Add(new IfcCompositeCurveSegment(m, curves[c], true, IfcTransitionCode.CONTINUOUS, options, nodes, new List<int>()));
        }
        internal IfcCompositeCurve(DatabaseIfc m, Rhino.Geometry.PolyCurve pc, ConvertCurveOptions options, List<int> entitynumbers)
            : this(m, pc, options, new NodeOctree(m.Tolerance), entitynumbers)
        {
        }
        /// <summary>
        /// The curve's StepId is recorded before any segment that convert creates.
        /// </summary>
        internal IfcCompositeCurve(DatabaseIfc m, Rhino.Geometry.PolyCurve pc, ConvertCurveOptions options, NodeOctree octree, List<int> entitynumbers)
            : base(m)
        { 
            if (entitynumbers != null)
                entitynumbers.Add(StepId);
            var interp = Rhino.Geometry.Intersect.Intersection.CurveSelf(pc, m.Tolerance);
            if (interp != null && interp.Count > 0)
                mSelfIntersect = IfcLogicalEnum.TRUE;
            // Sent to CleanNurbs as its flag: true below IFC4, or when advanced breps are not
            // wanted.
            bool convertNurbs = m.Release < ReleaseVersion.IFC4 || !options.GenerateAdvancedBreps;
            convert(CurveUtilities.CleanNurbs(pc, convertNurbs, options.DeviationTolerance, options.AngleTolerance, options.MaxArcRadius, false), options, octree, entitynumbers);
        }
        /// <summary>
        /// Merges short segments using ShortLineLength, then makes one segment per remaining piece,
        /// all sharing the octree. It appends to mSegments, so a caller replacing the segments must
        /// clear them first, as TryRebuildPolyCurve does.
        /// </summary>
        private void convert(Rhino.Geometry.PolyCurve pc, ConvertCurveOptions options, NodeOctree octree, List<int> entitynumbers )
        {
            PolyCurve pc2 = CurveUtilities.SimplifySegments(pc, options.ShortLineLength, options.Tolerance);
            List<Rhino.Geometry.Curve> curves = Enumerable.Range(0, pc2.SegmentCount).Select(x => pc2.SegmentCurve(x)).ToList();
            for (int c = 0; c < curves.Count; c++)
            {
                IfcCompositeCurveSegment ccs = new IfcCompositeCurveSegment(Database, curves[c], true, IfcTransitionCode.CONTINUOUS, options, octree, entitynumbers);
                mSegments.Add(ccs);
            }
        }
        /// <summary>
        /// Skips leading segments that give no curve and returns null if none do; if the first
        /// usable one is the last segment it is returned alone. If it and every later non-null
        /// curve are linear, a PolylineCurve is built from the first start point plus each end
        /// point, with no check for gaps. For example, lines A-B, B-C and C-D give vertices A, B,
        /// C, D. Any non-linear curve falls back to ToPolyCurve.
        /// </summary>
        internal override Rhino.Geometry.Curve ToCurve(double tol)
        {
            var segments = Segments;
            List<Point3d> vertices = new List<Point3d>(mSegments.Count); { 
                int start = 0;
                Rhino.Geometry.Curve crv = null;
                while (start < mSegments.Count)
                {
                    crv = segments[start].ToCurve(tol);
                    if (crv != null)
                        break;
                    start++;
                }
                if (crv == null)
                    return null;
                if (start + 1 == mSegments.Count)
                    return crv;
                bool vert = true;
                if (crv.IsLinear(tol))
                {
                    vertices.Add(crv.PointAtStart);
                    vertices.Add(crv.PointAtEnd);
                    for (int j = start + 1; j < segments.Count; j++)
                    {
                        crv = segments[j].ToCurve(tol);
                        if (crv != null)
                            if (crv.IsLinear(tol))
                                vertices.Add(crv.PointAtEnd);
                            else
                            {
                                vert = false;
                                break;
                            }
                    }
                }
                else
                    vert = false;
                if (vert)
                    return new PolylineCurve(vertices);
            }
            return ToPolyCurve(tol);
        }
        /// <summary>
        /// Throws on an empty segment list. If the last segment is not DISCONTINUOUS and the first
        /// curve starts within 10×tol of the last end point, the first segment is snapped onto that
        /// end to close the loop. A segment whose start is more than tol/2 from the previous end is
        /// adjusted: a line is rebuilt from that point, an arc is rebuilt through it and its own
        /// midpoint and end, and any other curve has its start moved. With tol 0.01 and a gap of
        /// 0.008, 0.008 &gt; 0.005, so the segment is adjusted.
        /// </summary>
        internal Rhino.Geometry.PolyCurve ToPolyCurve(double tol)
        {
            List<IfcSegment> cis = Segments;
            IfcSegment last = cis[cis.Count - 1];
            Rhino.Geometry.Curve curve0 = cis[0].ToCurve(tol);
            Point3d ptLast = last.GetEndPoint(tol);
            PolyCurve rc = new PolyCurve();
            double tol2 = tol / 2;
            Point3d prevEnd = Point3d.Unset;
            if (curve0 != null && last.Transition != IfcTransitionCode.DISCONTINUOUS && ptLast.IsValid)
                prevEnd = (curve0.PointAtStart.DistanceTo(ptLast) < tol*10 ? ptLast : Point3d.Unset);
            foreach (IfcSegment seg in cis)
            {
                Rhino.Geometry.Curve cLast = seg.ToCurve(tol);
                Rhino.Geometry.Curve crvThis = cLast;
                if (crvThis != null)
                {
                    if (prevEnd.IsValid)
                    {
                        if (crvThis.PointAtStart.DistanceTo(prevEnd) > tol2)
                        {
                            if (crvThis.IsLinear(tol))
                                crvThis = new LineCurve(prevEnd, crvThis.PointAtEnd);
                            else if (CurveUtilities.TryGetArc(crvThis, tol, out Arc arc))
                                crvThis = new ArcCurve(new Arc(prevEnd, crvThis.PointAt(crvThis.Domain.Mid), crvThis.PointAtEnd));
                            else
                            {
                                crvThis.MakeDeformable();
                                crvThis.SetStartPoint(prevEnd);
                            }
                        }
                        rc.Append(crvThis);
                    }
                    else
                        rc.Append(crvThis);
                }
                // A DISCONTINUOUS transition or a null curve clears the previous end, so the next
                // segment is appended unchanged. The unmodified curve's end point is used.
                prevEnd = (seg.Transition == IfcTransitionCode.DISCONTINUOUS || cLast == null ? Point3d.Unset : cLast.PointAtEnd);
            }
            return rc;
        }
        /// <summary>
        /// Casts every segment to IfcCompositeCurveSegment and resets its geometry, then removes
        /// short segments from the rebuilt polycurve. Only when that leaves fewer segments than
        /// CountPrimitives are the segments cleared and regenerated, returning true. Otherwise the
        /// segments stay as they were, with their geometry already reset, and it returns false.
        /// </summary>
        internal bool TryRebuildPolyCurve(double tol, double splittestangle )
        {
            foreach( IfcCompositeCurveSegment ccs in Segments)
                ccs.ResetGeometry();
            var crv = ToPolyCurve(tol); 
            if (crv != null)
            {
                PolyCurve fwded = CurveUtilities.RemoveShortSegments(crv, tol, splittestangle);
                if (fwded != null && fwded.SegmentCount < CountPrimitives())
                {
                    NodeOctree octree = new NodeOctree(tol);
                    ConvertCurveOptions convertOptions = new ConvertCurveOptions(tol, tol, splittestangle) { Flagged = IsFirstSegmentFlagged() };
                    mSegments.Clear();
                    convert(fwded, convertOptions, octree, new List<int>());
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// The domain runs from 0 to the sum of the segment domain lengths, skipping null segments.
        /// For example, [0,5] and [2,3] give [0,6].
        /// </summary>
        internal override Rhino.Geometry.Interval GetDomain()
        {
            double t = 0;
            for (int si = 0; si < mSegments.Count; si++)
            {
                IfcSegment s = mSegments[si];
                if (s != null)
                {
                    Interval dom = s.GetDomain();
                    t += dom.Max - dom.Min;
                }
            }
            return new Rhino.Geometry.Interval(0, t);
        }
        /// <summary>
        /// Adds up both the lengths returned by GetLength and the domain spans. It returns the span
        /// total when param + tol is below the summed length, otherwise NaN. With lengths 4 and 6,
        /// and tol 0.01, param 9 gives 9.01 &lt; 10 and returns the total, while param 10 gives
        /// NaN.
        /// </summary>
        internal double GetLengthIfWithin(double tol, double param)
        {
            double sum = 0;
            double total = 0;
            foreach( IfcSegment seg in Segments)
            {
                Interval dom = Interval.Unset;
                double t = seg.GetLength(out dom);
                total += (dom.Max - dom.Min);
                sum += t; 
            }
            if (tol + param < sum)
                return total;
            return double.NaN;
        }

        public override BoundingBox GetBoundingBox(bool accurate, double tol)
        {
            bool acc = accurate;
            BoundingBox bb = BoundingBox.Empty;
            // Starts from an empty box, so a curve with no segments returns BoundingBox.Empty.
            Segments.ToList().ForEach(s => { bb.Union(s.GetBoundingBox(acc, tol)); });
            return bb;
        }
        internal override void ScaleSegments (double offset)
        {
            Segments.ToList().ForEach(s => s.ScaleSegments( offset));
        }
        internal override int CountPrimitives()
        {
            // TryRebuildPolyCurve compares its simplified segment count against this total.
            return Segments.Select(x => x.CountPrimitives()).Sum();
        }

        internal override bool IsFirstSegmentFlagged()
        {
            // Throws when there are no segments.
            return Segments[0].IsFirstSegmentFlagged();   
        }
    }
}
