/*
 * Holds the geometric and topological items of an IFC model (points, directions, placements,
 * curves, loops, faces, face sets, solids) and the representations and contexts that group them.
 * Each class lists its STEP attributes through Attributes and converts between Rhino geometry and
 * IFC entities. To build from Rhino, IfcCurve.Construct hands off to IfcBoundedCurve.Construct,
 * which picks the IFC curve kind. Constructors that take a `used` or `entities` list add the
 * StepIds of what they create. To read a model, placements give Planes, curves and loops give
 * Rhino curves, faces give breps and triangulated sets give meshes. Relate methods keep the back
 * links between items, representations and product shapes current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	// Representation items: points, directions, placements, curves, topology and solids.
	[Serializable]
	public abstract partial class IfcRepresentationItem : BaseClassIfc
	{
		/// <summary>
		/// Back links to the shape models whose Items hold this item. IfcRepresentation.Relate
		/// fills it and skips models already listed.
		/// </summary>
		internal List<IfcShapeModel> mRepresents = new List<IfcShapeModel>();
		protected IfcRepresentationItem() { }
		protected IfcRepresentationItem(DatabaseIfc db) : base(db) { }
		protected IfcRepresentationItem(DatabaseIfc db, IfcRepresentationItem e, DuplicateOptions options) : base(db, e, options) { }
		/// <summary>
		/// The default gives back the item itself. Only subclasses that override it give back a
		/// different item.
		/// </summary>
		internal virtual IfcRepresentationItem ApplyConversion(IfcRoot.ConversionRule rule) { return this; }
		/// <summary>
		/// The default is an empty box. Curves, segments, face bounds and faces override it to
		/// measure their Rhino geometry.
		/// </summary>
		public virtual BoundingBox GetBoundingBox(bool accurate, double tol) { return BoundingBox.Empty; }

		/// <summary>
		/// Settings for turning Rhino curves into IFC curves. Tolerance is the arc-detection
		/// tolerance in IfcBoundedCurve.Construct and in the composite segment constructor.
		/// </summary>
		public class ConvertCurveOptions
		{
			/// <summary>
			/// MaxArcRadius starts at double.MaxValue. The other doubles stay 0 until a constructor
			/// sets them.
			/// </summary>
			public double Tolerance, DeviationTolerance, AngleTolerance, MaxArcRadius = double.MaxValue, ShortLineLength;
			public bool ConvertPolyline, ConvertCompositeCurves, Flagged, GenerateAdvancedBreps;
			/// <summary>
			/// Both tolerances come from the database, and the angle tolerance is one degree in
			/// radians (π/180 ≈ 0.01745).
			/// </summary>
			public ConvertCurveOptions(DatabaseIfc db) : this(db.Tolerance, db.Tolerance, Math.PI / 180) { }
			public ConvertCurveOptions(double tolerance, double deviationTolerance, double angleTolerance)
			{
				// ShortLineLength starts out equal to the tolerance.
				Tolerance = tolerance; DeviationTolerance = deviationTolerance; AngleTolerance = angleTolerance; ShortLineLength = tolerance;
			}
			/// <summary>
			/// The chained constructor sets the three tolerances and gives ShortLineLength the
			/// tolerance. The body then copies ShortLineLength and the remaining fields, so the
			/// copy ends up matching the source in every field.
			/// </summary>
			public ConvertCurveOptions(ConvertCurveOptions o) : this(o.Tolerance, o.DeviationTolerance, o.AngleTolerance)
			{
				MaxArcRadius = o.MaxArcRadius; ShortLineLength = o.ShortLineLength; ConvertPolyline = o.ConvertPolyline; ConvertCompositeCurves = o.ConvertCompositeCurves; Flagged = o.Flagged; GenerateAdvancedBreps = o.GenerateAdvancedBreps;
			}
		}
		public class GeometryGenerateOptions
		{
			public double Tolerance;
			/// <summary>
			/// With no database the tolerance falls back to 0.00001.
			/// </summary>
			public GeometryGenerateOptions(DatabaseIfc db) { Tolerance = db == null ? 0.00001 : db.Tolerance; }
		}
	}
	[Serializable]
	public abstract class IfcGeometricRepresentationItem : IfcRepresentationItem
	{
		protected IfcGeometricRepresentationItem() { }
		protected IfcGeometricRepresentationItem(DatabaseIfc db) : base(db) { }
		protected IfcGeometricRepresentationItem(DatabaseIfc db, IfcGeometricRepresentationItem e, DuplicateOptions options) : base(db, e, options) { }
	}

	[Serializable]
	public class IfcCartesianPoint : IfcGeometricRepresentationItem
	{
		internal LIST<double> mCoordinates = new LIST<double>();
		internal IfcVertexPoint mOfVertex;
		public LIST<double> Coordinates { get { return mCoordinates; } }
		/// <summary>
		/// Missing coordinates read as 0. A 2D point (3,4) gives (3,4,0), and an empty list gives
		/// the origin.
		/// </summary>
		public Point3d Location { get { return new Point3d(mCoordinates.Count > 0 ? mCoordinates[0] : 0, mCoordinates.Count > 1 ? mCoordinates[1] : 0, mCoordinates.Count > 2 ? mCoordinates[2] : 0); } }
		internal IfcCartesianPoint() { }
		public IfcCartesianPoint(DatabaseIfc db, double x, double y) : base(db) { mCoordinates.AddRange(new[] { x, y }); }
		public IfcCartesianPoint(DatabaseIfc db, double x, double y, double z) : base(db) { mCoordinates.AddRange(new[] { x, y, z }); }
		public IfcCartesianPoint(DatabaseIfc db, Point3d p) : this(db, p.X, p.Y, p.Z) { }
		public IfcCartesianPoint(DatabaseIfc db, Point2d p) : this(db, p.X, p.Y) { }
		/// <summary>
		/// When a used list is given, the new point's StepId is added to it, so the caller can
		/// collect the entities made during a conversion.
		/// </summary>
		internal IfcCartesianPoint(DatabaseIfc db, Point3d p, List<int> used) : this(db, p) { used?.Add(StepId); }
		internal IfcCartesianPoint(DatabaseIfc db, Point2d p, List<int> used) : this(db, p) { used?.Add(StepId); }
		/// <summary>
		/// Each field goes by ref, so the visitor can assign it as well as read it.
		/// </summary>
		protected override void Attributes(AttributeVisitor f) { f.F("Coordinates", ref mCoordinates); }
		/// <summary>
		/// Equivalence is by distance alone. Because Location pads with zeros, a 2D point (1,2) and
		/// a 3D point (1,2,0) count as equal.
		/// </summary>
		internal override bool IsEquivalent(BaseClassIfc e, double tol) { return e is IfcCartesianPoint p && p.Location.DistanceTo(Location) < tol; }
	}
	[Serializable]
	public class IfcDirection : IfcGeometricRepresentationItem
	{
		internal LIST<double> mDirectionRatios = new LIST<double>();
		/// <summary>
		/// Needs at least two ratios, and a missing third reads as 0. The ratios are not normalised
		/// here, so Vector has whatever length they give.
		/// </summary>
		public Vector3d Vector { get { return new Vector3d(mDirectionRatios[0], mDirectionRatios[1], mDirectionRatios.Count > 2 ? mDirectionRatios[2] : 0); } }
		internal IfcDirection() { }
		public IfcDirection(DatabaseIfc db, double x, double y) : base(db) { mDirectionRatios.AddRange(new[] { x, y }); }
		/// <summary>
		/// Stores the vector as given. IfcVector unitizes it before calling.
		/// </summary>
		public IfcDirection(DatabaseIfc db, Vector3d v) : base(db) { mDirectionRatios.AddRange(new[] { v.X, v.Y, v.Z }); }
		protected override void Attributes(AttributeVisitor f) { f.F("DirectionRatios", ref mDirectionRatios); }
	}
	[Serializable]
	public class IfcVector : IfcGeometricRepresentationItem
	{
		internal IfcDirection mOrientation;
		internal double mMagnitude;
		internal IfcVector() { }
		/// <summary>
		/// Splits the vector into a length and a unit direction: (3,4,0) gives magnitude 5 and
		/// direction (0.6,0.8,0). Unitize acts on the local copy of the struct parameter.
		/// </summary>
		public IfcVector(DatabaseIfc db, Vector3d v) : base(db) { mMagnitude = v.Length; v.Unitize(); mOrientation = new IfcDirection(db, v); }
		/// <summary>
		/// Reassembles the two parts: direction (0.6,0.8,0) times magnitude 5 gives back (3,4,0).
		/// </summary>
		internal Vector3d Vector { get { return mOrientation.Vector * mMagnitude; } }
		protected override void Attributes(AttributeVisitor f) { f.F("Orientation", ref mOrientation); f.F("Magnitude", ref mMagnitude); }
	}

	// Placements
	[Serializable]
	public abstract class IfcPlacement : IfcGeometricRepresentationItem
	{
		internal IfcCartesianPoint mLocation;
		protected IfcPlacement() { }
		/// <summary>
		/// The placement takes its database from its location point, so the location must not be
		/// null.
		/// </summary>
		protected IfcPlacement(IfcCartesianPoint location) : base(location.Database) { mLocation = location; }
		/// <summary>
		/// Each concrete placement builds a Rhino plane from its location and its directions, and
		/// uses world axes where a direction is absent.
		/// </summary>
		internal abstract Plane Plane();
		protected override void Attributes(AttributeVisitor f) { f.F("Location", ref mLocation); }
	}
	[Serializable]
	public class IfcAxis2Placement2D : IfcPlacement
	{
		/// <summary>
		/// A null direction is read as world X by Plane().
		/// </summary>
		internal IfcDirection mRefDirection;
		public IfcDirection RefDirection { get { return mRefDirection; } set { mRefDirection = value; } }
		internal IfcAxis2Placement2D() { }
		public IfcAxis2Placement2D(IfcCartesianPoint location) : base(location) { }
		public IfcAxis2Placement2D(DatabaseIfc db, Point2d location, Vector2d refDirection) : this(db, location, refDirection, null) { }
		/// <summary>
		/// Adds the StepIds of the location, the direction and the placement, in that order.
		/// </summary>
		internal IfcAxis2Placement2D(DatabaseIfc db, Point2d location, Vector2d refDirection, List<int> used) : base(new IfcCartesianPoint(db, location))
		{
			mRefDirection = new IfcDirection(db, refDirection.X, refDirection.Y);
			used?.AddRange(new[] { mLocation.StepId, mRefDirection.StepId, StepId });
		}
		internal override Plane Plane()
		{
			// The second axis is Z × x, which is x turned a quarter turn counter-clockwise in XY.
			// A ref direction (0,1) gives a Y axis of (-1,0,0).
			Vector3d x = mRefDirection == null ? Vector3d.XAxis : mRefDirection.Vector;
			return new Plane(mLocation.Location, x, Vector3d.CrossProduct(Vector3d.ZAxis, x));
		}
		/// <summary>
		/// Base first, so Location comes before RefDirection.
		/// </summary>
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RefDirection", ref mRefDirection); }
	}
	[Serializable]
	public class IfcAxis2Placement3D : IfcPlacement
	{
		internal IfcDirection mAxis, mRefDirection;
		internal IfcAxis2Placement3D() { }
		public IfcAxis2Placement3D(DatabaseIfc db, Plane plane) : this(db, plane, null) { }
		internal IfcAxis2Placement3D(DatabaseIfc db, Plane plane, List<int> used) : base(new IfcCartesianPoint(db, plane.Origin))
		{
			// Directions are written only when the plane's axes differ from world Z and X by more
			// than 1e-9. A WorldXY-aligned plane gets just a location, and Plane() reads the null
			// directions back as world axes.
			if ((plane.ZAxis - Vector3d.ZAxis).Length > 1e-9 || (plane.XAxis - Vector3d.XAxis).Length > 1e-9)
			{
				mAxis = new IfcDirection(db, plane.ZAxis);
				mRefDirection = new IfcDirection(db, plane.XAxis);
			}
			// Only the placement's own StepId goes into the list here.
			used?.Add(StepId);
		}
		internal override Plane Plane()
		{
			// Missing Axis means world Z and missing RefDirection means world X. The Y axis is z ×
			// x: axis (0,0,1) with ref (1,0,0) gives (0,1,0).
			Vector3d z = mAxis == null ? Vector3d.ZAxis : mAxis.Vector, x = mRefDirection == null ? Vector3d.XAxis : mRefDirection.Vector;
			return new Plane(mLocation.Location, x, Vector3d.CrossProduct(z, x));
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Axis", ref mAxis); f.F("RefDirection", ref mRefDirection); }
	}
	[Serializable]
	public abstract class IfcObjectPlacement : BaseClassIfc
	{
		protected IfcObjectPlacement() { }
		protected IfcObjectPlacement(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public class IfcLocalPlacement : IfcObjectPlacement
	{
		internal IfcObjectPlacement mPlacementRelTo;
		internal IfcPlacement mRelativePlacement;
		internal IfcLocalPlacement() { }
		public IfcLocalPlacement(DatabaseIfc db, IfcObjectPlacement relativeTo, IfcPlacement placement) : base(db) { mPlacementRelTo = relativeTo; mRelativePlacement = placement; }
		protected override void Attributes(AttributeVisitor f) { f.F("PlacementRelTo", ref mPlacementRelTo); f.F("RelativePlacement", ref mRelativePlacement); }
	}
	[Serializable]
	public class IfcCartesianTransformationOperator2D : IfcGeometricRepresentationItem
	{
		internal IfcDirection mAxis1, mAxis2;
		internal IfcCartesianPoint mLocalOrigin;
		/// <summary>
		/// NaN means no scale was given, and Transform() then leaves out the scaling.
		/// </summary>
		internal double mScale = double.NaN;
		internal IfcCartesianTransformationOperator2D() { }
		protected override void Attributes(AttributeVisitor f) { f.F("Axis1", ref mAxis1); f.F("Axis2", ref mAxis2); f.F("LocalOrigin", ref mLocalOrigin); f.F("Scale", ref mScale); }
		// The mapping from the operator's axes and origin to world XY, scaled about the origin.
		public Transform Transform()
		{
			// A missing Axis1 is world X. A missing Axis2 is Z × x, perpendicular to it in XY.
			Vector3d x = mAxis1 == null ? Vector3d.XAxis : mAxis1.Vector, y = mAxis2 == null ? Vector3d.CrossProduct(Vector3d.ZAxis, x) : mAxis2.Vector;
			Plane plane = new Plane(mLocalOrigin == null ? Point3d.Origin : mLocalOrigin.Location, x, y);
			// Builds the change of basis between the operator's frame, at LocalOrigin or the world
			// origin, and world XY.
			Transform t = Rhino.Geometry.Transform.ChangeBasis(plane, Rhino.Geometry.Plane.WorldXY);
			// In the product the right-hand factor acts first, so points are scaled about the
			// origin and then moved through the change of basis.
			return double.IsNaN(mScale) ? t : t * Rhino.Geometry.Transform.Scale(Point3d.Origin, mScale);
		}
	}

	// Curves
	[Serializable]
	public abstract partial class IfcCurve : IfcGeometricRepresentationItem
	{
		protected IfcCurve() { }
		protected IfcCurve(DatabaseIfc db) : base(db) { }
		protected IfcCurve(DatabaseIfc db, IfcCurve e, DuplicateOptions options) : base(db, e, options) { }
		/// <summary>
		/// The base gives null. Every helper below then returns Unset, Empty or false instead of
		/// throwing.
		/// </summary>
		internal virtual Curve ToCurve(double tol) { return null; }
		/// <summary>
		/// The default trim uses parameters in the Rhino curve's own domain and passes null
		/// through.
		/// </summary>
		internal virtual Curve ToCurve(double start, double end, double tol)
		{
			Curve c = ToCurve(tol);
			return c == null ? null : c.Trim(start, end);
		}
		/// <summary>
		/// Without a database the tolerance is 1e-5. Interval.Unset means the curve has no Rhino
		/// geometry.
		/// </summary>
		internal virtual Interval GetDomain() { Curve c = ToCurve(mDatabase == null ? 1e-5 : mDatabase.Tolerance); return c == null ? Interval.Unset : c.Domain; }
		internal virtual Point3d PointAtParameter(double t) { Curve c = ToCurve(mDatabase == null ? 1e-5 : mDatabase.Tolerance); return c == null ? Point3d.Unset : c.PointAt(t); }
		public override BoundingBox GetBoundingBox(bool accurate, double tol) { Curve c = ToCurve(tol); return c == null ? BoundingBox.Empty : c.GetBoundingBox(accurate); }
		internal virtual void ScaleSegments(double offset) { }
		internal virtual int CountPrimitives() { return 1; }
		internal virtual bool IsFirstSegmentFlagged() { return false; }
		internal virtual bool Contains(double tol) { return false; }
		internal virtual void ApplyTransform(double tol) { }
		internal virtual bool IsClosed() { Curve c = ToCurve(mDatabase == null ? 1e-5 : mDatabase.Tolerance); return c != null && c.IsClosed; }
		/// <summary>
		/// The copy is made through the target database's factory, so it belongs to db.
		/// </summary>
		internal IfcCurve Duplicate(DatabaseIfc db, DuplicateOptions options) { return db.Factory.Duplicate(this, options); }
		// A curve of the matching IFC kind for a Rhino curve: polylines and lines become polylines,
		// arcs trimmed circles, other curves composite curves of those segments.
		internal static IfcCurve Construct(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> entities)
		{
			// Every result is a bounded curve, or null when the curve is null.
			return IfcBoundedCurve.Construct(db, curve, options, entities);
		}
		/// <summary>
		/// Null both for a null curve and for a curve that is not polyline-shaped.
		/// </summary>
		internal static Polyline Polyline(Curve c) { return c != null && c.TryGetPolyline(out Polyline p) ? p : null; }
	}
	[Serializable]
	public abstract partial class IfcBoundedCurve : IfcCurve
	{
		protected IfcBoundedCurve() { }
		protected IfcBoundedCurve(DatabaseIfc db) : base(db) { }
		protected IfcBoundedCurve(DatabaseIfc db, IfcBoundedCurve e, DuplicateOptions options) : base(db, e, options) { }
		/// <summary>
		/// The `new` modifier hides IfcCurve.Construct, which has the same signature and calls this
		/// one.
		/// </summary>
		internal static new IfcBoundedCurve Construct(DatabaseIfc db, Curve curve, IfcRepresentationItem.ConvertCurveOptions options, List<int> entities)
		{
			if (curve == null) return null;
			// The polyline test comes first. A line, a polyline, or a PolyCurve made only of
			// straight pieces becomes an IfcPolyline.
			if (curve.TryGetPolyline(out Polyline pl))
				return new IfcPolyline(db, pl, entities);
			// Any other PolyCurve keeps its segments as a composite curve. A PolyCurve holding a
			// single arc lands here, ahead of the arc test.
			if (curve is PolyCurve pc)
				return new IfcCompositeCurve(db, pc, options, entities);
			// Only a non-composite curve that matches an arc within options.Tolerance becomes a
			// trimmed circle.
			if (curve.TryGetArc(out Arc arc, options.Tolerance))
				return new IfcTrimmedCurve(db, arc, false);
			// Any other curve, such as a NURBS curve, is wrapped in a one-segment PolyCurve so the
			// composite constructor can take it.
			PolyCurve wrap = new PolyCurve();
			wrap.Append(curve);
			return new IfcCompositeCurve(db, wrap, options, entities);
		}
	}
	[Serializable]
	public class IfcPolyline : IfcBoundedCurve
	{
		internal LIST<IfcCartesianPoint> mPoints = new LIST<IfcCartesianPoint>();
		public LIST<IfcCartesianPoint> Points { get { return mPoints; } set { mPoints = value; } }
		internal IfcPolyline() { }
		/// <summary>
		/// A two-point polyline on existing points, in the start point's database.
		/// </summary>
		public IfcPolyline(IfcCartesianPoint start, IfcCartesianPoint end) : base(start.Database) { mPoints.Add(start); mPoints.Add(end); }
		public IfcPolyline(DatabaseIfc db, Polyline polyline, List<int> entities) : base(db)
		{
			// Each vertex gets its own point entity. Its id goes into entities before the
			// polyline's own id, so children come before their parent.
			foreach (Point3d p in polyline)
			{
				IfcCartesianPoint cp = new IfcCartesianPoint(db, p);
				entities?.Add(cp.StepId);
				mPoints.Add(cp);
			}
			// For a closed polyline the last slot is set to the first point entity, so the loop
			// ends on the same instance. For a square of 5 points, index 4 becomes the object at
			// index 0.
			if (polyline.IsClosed && mPoints.Count > 1) mPoints[mPoints.Count - 1] = mPoints[0];
			entities?.Add(StepId);
		}
		protected override void Attributes(AttributeVisitor f) { f.F("Points", ref mPoints); }
		/// <summary>
		/// 2D points come out with z = 0.
		/// </summary>
		internal Polyline ToPolyline() { return new Polyline(mPoints.Select(x => x.Location)); }
		internal override Curve ToCurve(double tol) { return new PolylineCurve(ToPolyline()); }
		internal void Simplify() { Simplify(mDatabase == null ? 1e-5 : mDatabase.Tolerance); }
		// Drops repeated points and points in line with their neighbours.
		internal void Simplify(double tol)
		{
			// Runs backward from the second-to-last point to the second, so RemoveAt never shifts
			// an index still to be visited. The two end points are kept. Example:
			// (0,0),(1,0),(2,0),(2,1). At i=2, (2,0) is about 0.707 from segment (1,0)-(2,1), so
			// it stays. At i=1, (1,0) lies on (0,0)-(2,0) and is removed.
			for (int i = mPoints.Count - 2; i >= 1; i--)
			{
				Point3d a = mPoints[i - 1].Location, b = mPoints[i].Location, c = mPoints[i + 1].Location;
				Line l = new Line(a, c);
				// Removes a point that is within tol of the point before it or of the segment
				// joining its neighbours. The closest point is limited to the finite segment, so a
				// collinear spike that runs past c is kept.
				if (a.DistanceTo(b) < tol || l.ClosestPoint(b, true).DistanceTo(b) < tol) mPoints.RemoveAt(i);
			}
		}
		/// <summary>
		/// Counts segments as points minus one, with at least 1: 4 points give 3, and 0 or 1 point
		/// gives 1.
		/// </summary>
		internal override int CountPrimitives() { return Math.Max(1, mPoints.Count - 1); }
	}
	[Serializable]
	public class IfcLine : IfcCurve
	{
		internal IfcCartesianPoint mPnt;
		internal IfcVector mDir;
		internal IfcLine() { }
		public IfcLine(IfcCartesianPoint point, IfcVector direction) : base(point.Database) { mPnt = point; mDir = direction; }
		/// <summary>
		/// The direction is end − start at full length, so Line() rebuilds the segment from start
		/// to end, with parameter 1 at the end.
		/// </summary>
		internal IfcLine(IfcCartesianPoint start, IfcCartesianPoint end, List<int> used) : this(start, new IfcVector(start.Database, end.Location - start.Location)) { used?.Add(StepId); }
		protected override void Attributes(AttributeVisitor f) { f.F("Pnt", ref mPnt); f.F("Dir", ref mDir); }
		/// <summary>
		/// Parameters are measured along the stored vector. For (0,0,0)→(5,0,0), ToCurve(0.2, 1,
		/// tol) gives the line from (1,0,0) to (5,0,0).
		/// </summary>
		internal Line Line() { return new Line(mPnt.Location, mPnt.Location + mDir.Vector); }
		internal override Curve ToCurve(double tol) { return new LineCurve(Line()); }
		internal override Curve ToCurve(double start, double end, double tol) { Line l = Line(); return new LineCurve(l.PointAt(start), l.PointAt(end)); }
	}
	[Serializable]
	public abstract class IfcConic : IfcCurve
	{
		internal IfcPlacement mPosition;
		protected IfcConic() { }
		protected IfcConic(IfcPlacement position) : base(position.Database) { mPosition = position; }
		internal Plane Plane() { return mPosition.Plane(); }
		protected override void Attributes(AttributeVisitor f) { f.F("Position", ref mPosition); }
		/// <summary>
		/// IFC trim parameters are angles. They are multiplied by the database's ScaleAngle (1
		/// without a database) and turned into points. Those points are then projected onto the
		/// Rhino curve, and the curve is trimmed between the projected parameters. Example: a
		/// radius-2 circle at scale 1 with angles 0 and π/2 gives the points at +2 on the plane's X
		/// axis and +2 on its Y axis, so the quarter arc between them.
		/// </summary>
		internal override Curve ToCurve(double start, double end, double tol)
		{
			double scale = mDatabase == null ? 1 : mDatabase.ScaleAngle();
			Curve c = ToCurve(tol);
			Point3d a = PointAtParameter(start * scale), b = PointAtParameter(end * scale);
			// Null when the curve is null or either projection fails.
			if (c == null || !c.ClosestPoint(a, out double ta) || !c.ClosestPoint(b, out double tb)) return null;
			return c.Trim(ta, tb);
		}
	}
	[Serializable]
	public class IfcCircle : IfcConic
	{
		internal double mRadius;
		public double Radius { get { return mRadius; } }
		internal IfcCircle() { }
		public IfcCircle(IfcPlacement position, double radius) : base(position) { mRadius = radius; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Radius", ref mRadius); }
		public Circle Circle { get { return new Circle(Plane(), mRadius); } }
		/// <summary>
		/// At t = π/2 the point is origin + r·YAxis.
		/// </summary>
		internal override Point3d PointAtParameter(double t) { Plane p = Plane(); return p.Origin + mRadius * Math.Cos(t) * p.XAxis + mRadius * Math.Sin(t) * p.YAxis; }
		/// <summary>
		/// The whole circle. Only the overload with start and end trims it.
		/// </summary>
		internal override Curve ToCurve(double tol) { return new ArcCurve(Circle); }
	}
	[Serializable]
	public class IfcEllipse : IfcConic
	{
		internal double mSemiAxis1, mSemiAxis2;
		internal IfcEllipse() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("SemiAxis1", ref mSemiAxis1); f.F("SemiAxis2", ref mSemiAxis2); }
		/// <summary>
		/// The same form as the circle, with separate semi-axes along the plane's X and Y axes.
		/// </summary>
		internal override Point3d PointAtParameter(double t) { Plane p = Plane(); return p.Origin + mSemiAxis1 * Math.Cos(t) * p.XAxis + mSemiAxis2 * Math.Sin(t) * p.YAxis; }
		/// <summary>
		/// Takes 65 samples at steps of π/32 from 0 to 2π, whatever tol is. Sample 64 lands back on
		/// sample 0, so the 64-chord polyline is closed.
		/// </summary>
		internal override Curve ToCurve(double tol) { return new PolylineCurve(Enumerable.Range(0, 65).Select(i => PointAtParameter(i * Math.PI / 32))); }
		// The ellipse as a curve (the polyline of ToCurve).
		internal Curve Ellipse(bool accurate) { return ToCurve(0); }
	}
	[Serializable]
	public class IfcPolynomialCurve : IfcCurve
	{
		internal IfcPlacement mPosition;
		internal LIST<double> mCoefficientsX, mCoefficientsY, mCoefficientsZ;
		internal IfcPolynomialCurve() { }
		protected override void Attributes(AttributeVisitor f) { f.F("Position", ref mPosition); f.F("CoefficientsX", ref mCoefficientsX); f.F("CoefficientsY", ref mCoefficientsY); f.F("CoefficientsZ", ref mCoefficientsZ); }
		/// <summary>
		/// Sums k0 + k1·t + k2·t² …, with p holding t raised to each power in turn. Coefficients
		/// [1,2,3] at t=2 give 1 + 4 + 12 = 17. A null list contributes 0 on that axis.
		/// </summary>
		static double Eval(LIST<double> c, double t) { double v = 0, p = 1; if (c != null) foreach (double k in c) { v += k * p; p *= t; } return v; }
		// Sampled as a polyline between the parameters, placed by the position.
		internal override Curve ToCurve(double start, double end, double tol)
		{
			// Uses 32 equal steps in parameter, so 33 points including both ends. For start 0 and
			// end 1, t runs 0, 1/32, … 1.
			int n = 32;
			Polyline pl = new Polyline(n + 1);
			for (int i = 0; i <= n; i++) { double t = start + (end - start) * i / n; pl.Add(new Point3d(Eval(mCoefficientsX, t), Eval(mCoefficientsY, t), Eval(mCoefficientsZ, t))); }
			// Points are evaluated in the position's local frame and then mapped through the
			// change of basis between its plane and world XY.
			if (mPosition != null) pl.Transform(Rhino.Geometry.Transform.ChangeBasis(mPosition.Plane(), Plane.WorldXY));
			return new PolylineCurve(pl);
		}
	}
	/// <summary>
	/// Holds a clothoid's position and constant as STEP attributes only. With no ToCurve override,
	/// the base members give null or unset geometry.
	/// </summary>
	[Serializable]
	public class IfcClothoid : IfcCurve
	{
		internal IfcPlacement mPosition;
		internal double mClothoidConstant;
		internal IfcClothoid() { }
		protected override void Attributes(AttributeVisitor f) { f.F("Position", ref mPosition); f.F("ClothoidConstant", ref mClothoidConstant); }
	}
	[Serializable]
	public abstract class IfcCartesianPointList : IfcGeometricRepresentationItem
	{
		/// <summary>
		/// Each inner list holds two or three coordinates.
		/// </summary>
		internal LIST<LIST<double>> mCoordList = new LIST<LIST<double>>();
		protected IfcCartesianPointList() { }
		protected IfcCartesianPointList(DatabaseIfc db) : base(db) { }
		/// <summary>
		/// Builds a new list on each read. An inner list needs at least two values, and a missing z
		/// reads as 0.
		/// </summary>
		internal List<Point3d> Points { get { return mCoordList.Select(c => new Point3d(c[0], c[1], c.Count > 2 ? c[2] : 0)).ToList(); } }
		protected override void Attributes(AttributeVisitor f) { f.F("CoordList", ref mCoordList); }
	}
	[Serializable]
	public class IfcCartesianPointList2D : IfcCartesianPointList
	{
		internal IfcCartesianPointList2D() { }
		public IfcCartesianPointList2D(DatabaseIfc db, IEnumerable<Point2d> points) : base(db) { mCoordList.AddRange(points.Select(p => new LIST<double>() { p.X, p.Y })); }
	}
	[Serializable]
	public class IfcCartesianPointList3D : IfcCartesianPointList
	{
		internal IfcCartesianPointList3D() { }
		public IfcCartesianPointList3D(DatabaseIfc db, IEnumerable<Point3d> points) : base(db) { mCoordList.AddRange(points.Select(p => new LIST<double>() { p.X, p.Y, p.Z })); }
	}
	// A polyline through an indexed list of points.
	[Serializable]
	public class IfcIndexedPolyCurve : IfcBoundedCurve
	{
		internal IfcCartesianPointList mPoints;
		/// <summary>
		/// ToCurve does not use the segments. It joins the points in list order.
		/// </summary>
		internal BaseClassIfc mSegments;
		internal bool mSelfIntersect;
		internal IfcIndexedPolyCurve() { }
		public IfcIndexedPolyCurve(IfcCartesianPointList points) : base(points.Database) { mPoints = points; }
		protected override void Attributes(AttributeVisitor f) { f.F("Points", ref mPoints); f.F("Segments", ref mSegments); f.F("SelfIntersect", ref mSelfIntersect); }
		internal override Curve ToCurve(double tol) { return new PolylineCurve(mPoints.Points); }
		/// <summary>
		/// Converts only polycurves that are polylines and gives null for the rest. entities must
		/// not be null, and it receives the curve's StepId.
		/// </summary>
		internal static IfcIndexedPolyCurve Convert(DatabaseIfc db, PolyCurve pc, IfcRepresentationItem.ConvertCurveOptions options, List<int> entities)
		{
			if (!pc.TryGetPolyline(out Polyline pl)) return null;
			IfcIndexedPolyCurve result = new IfcIndexedPolyCurve(new IfcCartesianPointList3D(db, pl));
			entities.Add(result.StepId);
			return result;
		}
	}

	// Segments of composite curves
	[Serializable]
	public abstract class IfcSegment : IfcGeometricRepresentationItem
	{
		/// <summary>
		/// Defaults to CONTINUOUS.
		/// </summary>
		internal IfcTransitionCode mTransition = IfcTransitionCode.CONTINUOUS;
		public IfcTransitionCode Transition { get { return mTransition; } set { mTransition = value; } }
		protected IfcSegment() { }
		protected IfcSegment(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { f.F("Transition", ref mTransition); }
		internal abstract Curve ToCurve(double tol);
		/// <summary>
		/// Unset when the segment has no Rhino curve.
		/// </summary>
		internal Point3d GetEndPoint(double tol) { Curve c = ToCurve(tol); return c == null ? Point3d.Unset : c.PointAtEnd; }
		/// <summary>
		/// With no curve this gives the empty interval (0,0), where IfcCurve gives Interval.Unset.
		/// </summary>
		internal virtual Interval GetDomain() { Curve c = ToCurve(mDatabase == null ? 1e-5 : mDatabase.Tolerance); return c == null ? new Interval(0, 0) : c.Domain; }
		/// <summary>
		/// Sets domain before measuring. The length is 0 when there is no curve.
		/// </summary>
		internal double GetLength(out Interval domain) { domain = GetDomain(); Curve c = ToCurve(mDatabase == null ? 1e-5 : mDatabase.Tolerance); return c == null ? 0 : c.GetLength(); }
		public override BoundingBox GetBoundingBox(bool accurate, double tol) { Curve c = ToCurve(tol); return c == null ? BoundingBox.Empty : c.GetBoundingBox(accurate); }
		internal virtual void ScaleSegments(double offset) { }
		internal virtual int CountPrimitives() { return 1; }
		internal virtual bool IsFirstSegmentFlagged() { return false; }
		internal bool IsGeometricallyEqual(BaseClassIfc e, double tol) { return IsEquivalent(e, tol); }
	}
	[Serializable]
	public class IfcCompositeCurveSegment : IfcSegment
	{
		/// <summary>
		/// False means the parent curve runs in reverse within the composite.
		/// </summary>
		internal bool mSameSense = true;
		internal IfcBoundedCurve mParentCurve;
		/// <summary>
		/// A cached Rhino curve that is not serialised. ToCurve builds it on first use.
		/// </summary>
		[NonSerialized] Curve mCurve;
		public bool SameSense { get { return mSameSense; } set { mSameSense = value; } }
		/// <summary>
		/// Setting the parent clears the cache, so the next ToCurve builds from the new curve.
		/// </summary>
		public IfcBoundedCurve ParentCurve { get { return mParentCurve; } set { mParentCurve = value; mCurve = null; } }
		internal IfcCompositeCurveSegment() { }
		internal IfcCompositeCurveSegment(DatabaseIfc db, Curve curve, bool sameSense, IfcTransitionCode transition, IfcRepresentationItem.ConvertCurveOptions options, ZenviNia.Geometry.NodeOctree octree, List<int> entities) : base(db)
		{
			mSameSense = sameSense;
			mTransition = transition;
			entities?.Add(StepId);
			// A curve that is an arc but not a polyline becomes a trimmed circle. Otherwise it
			// becomes an IfcPolyline of its vertices. A curve that is neither is reduced to the
			// straight line from its start to its end. The segment's id is recorded before the
			// polyline's points and the polyline itself.
			mParentCurve = curve.TryGetArc(out Arc arc, options.Tolerance) && !(curve.TryGetPolyline(out Polyline p)) ? new IfcTrimmedCurve(db, arc, false) : new IfcPolyline(db, IfcCurve.Polyline(curve) ?? new Polyline(new[] { curve.PointAtStart, curve.PointAtEnd }), entities);
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("SameSense", ref mSameSense); f.F("ParentCurve", ref mParentCurve); }
		internal override Curve ToCurve(double tol)
		{
			// The cache is built once, with the tolerance of the first call. Later calls give that
			// same curve back whatever their tol.
			if (mCurve == null && mParentCurve != null)
			{
				mCurve = mParentCurve.ToCurve(tol);
				// Duplicates before reversing, so the curve the parent returned is not reversed in
				// place.
				if (mCurve != null && !mSameSense) { mCurve = mCurve.DuplicateCurve(); mCurve.Reverse(); }
			}
			return mCurve;
		}
		/// <summary>
		/// Clears the cache so the next ToCurve rebuilds from the parent.
		/// </summary>
		internal void ResetGeometry() { mCurve = null; }
		/// <summary>
		/// 0 with no parent. Otherwise the parent's count: a 4-point polyline gives 3.
		/// </summary>
		internal override int CountPrimitives() { return mParentCurve == null ? 0 : mParentCurve.CountPrimitives(); }
		internal override bool IsFirstSegmentFlagged() { return !mSameSense; }
	}
	[Serializable]
	public class IfcTrimmingSelect
	{
		/// <summary>
		/// NaN means no parameter is present.
		/// </summary>
		internal double mParameterValue = double.NaN;
		internal IfcCartesianPoint mCartesianPoint;
		public double ParameterValue { get { return mParameterValue; } set { mParameterValue = value; } }
		public IfcCartesianPoint CartesianPoint { get { return mCartesianPoint; } set { mCartesianPoint = value; } }
		public IfcTrimmingSelect(double parameter) { mParameterValue = parameter; }
		public IfcTrimmingSelect(double parameter, IfcCartesianPoint point) { mParameterValue = parameter; mCartesianPoint = point; }
		public IfcTrimmingSelect(IfcCartesianPoint point) { mCartesianPoint = point; }
		/// <summary>
		/// Writes a STEP select list with the point link first and then the parameter, e.g.
		/// (#12,IFCPARAMETERVALUE(0.5)). With neither present it writes "()".
		/// </summary>
		public override string ToString()
		{
			List<string> items = new List<string>();
			if (mCartesianPoint != null) items.Add("#" + mCartesianPoint.StepId);
			if (!double.IsNaN(mParameterValue)) items.Add("IFCPARAMETERVALUE(" + ParserSTEP.DoubleToString(mParameterValue) + ")");
			return "(" + string.Join(",", items) + ")";
		}
		internal static IfcTrimmingSelect Parse(IDictionary<int, BaseClassIfc> dictionary, string field)
		{
			IfcTrimmingSelect result = new IfcTrimmingSelect(double.NaN);
			foreach (string f in ParserSTEP.SplitList(field))
			{
				// A link that is missing from the dictionary, or that points to something other
				// than a point, leaves the point null. Any item that is not a link is parsed as
				// the parameter, and a later item of either kind overwrites an earlier one.
				if (f.StartsWith("#")) result.mCartesianPoint = dictionary.TryGetValue(ParserSTEP.ParseLink(f), out BaseClassIfc e) ? e as IfcCartesianPoint : null;
				else result.mParameterValue = ParserSTEP.ParseDouble(f);
			}
			return result;
		}
		internal static IfcTrimmingSelect Parse(System.Xml.XmlElement xml, DatabaseIfc db)
		{
			IfcTrimmingSelect result = new IfcTrimmingSelect(double.NaN);
			foreach (System.Xml.XmlElement x in xml.ChildNodes.OfType<System.Xml.XmlElement>())
			{
				// Child elements whose name contains ParameterValue give the number. Any other
				// child is parsed as the point.
				if (x.LocalName.Contains("ParameterValue")) result.mParameterValue = ParserSTEP.ParseDouble(x.InnerText);
				else result.mCartesianPoint = db.ParseXml<IfcCartesianPoint>(x);
			}
			return result;
		}
		internal Newtonsoft.Json.Linq.JObject GetJson(DatabaseIfc db)
		{
			Newtonsoft.Json.Linq.JObject obj = new Newtonsoft.Json.Linq.JObject();
			// Keys are written only for values that are present, so an empty select gives an empty
			// object.
			if (!double.IsNaN(mParameterValue)) obj["ParameterValue"] = mParameterValue;
			if (mCartesianPoint != null) obj["CartesianPoint"] = mCartesianPoint.getJson(null, new BaseClassIfc.SetJsonOptions());
			return obj;
		}
		internal System.Xml.XmlElement GetXml(System.Xml.XmlDocument doc, string name, Dictionary<string, System.Xml.XmlElement> processed, DatabaseIfc db)
		{
			System.Xml.XmlElement element = doc.CreateElement(name, db.mXmlNamespace);
			// The parameter is written before the point, which is the reverse of the STEP order in
			// ToString.
			if (!double.IsNaN(mParameterValue))
			{
				System.Xml.XmlElement p = doc.CreateElement("IfcParameterValue-wrapper", db.mXmlNamespace);
				p.InnerText = ParserSTEP.DoubleToString(mParameterValue);
				element.AppendChild(p);
			}
			if (mCartesianPoint != null) element.AppendChild(mCartesianPoint.GetXml(doc, "", null, processed));
			return element;
		}
	}

	// Surfaces and positioning elements referred to by curves
	public interface IfcCurveOnSurface { }
	[Serializable]
	public abstract class IfcSurface : IfcGeometricRepresentationItem
	{
		protected IfcSurface() { }
	}
	[Serializable]
	public class IfcPlane : IfcSurface
	{
		internal IfcAxis2Placement3D mPosition;
		internal IfcPlane() { }
		protected override void Attributes(AttributeVisitor f) { f.F("Position", ref mPosition); }
	}
	[Serializable]
	public abstract class IfcPositioningElement : IfcProduct { protected IfcPositioningElement() { } }
	[Serializable]
	public abstract class IfcLinearElement : IfcProduct { protected IfcLinearElement() { } }
	[Serializable]
	public class IfcGradientCurve : IfcCompositeCurve { internal IfcGradientCurve() { } }
	[Serializable]
	public class IfcSegmentedReferenceCurve : IfcCompositeCurve { internal IfcSegmentedReferenceCurve() { } }

	// Topology
	[Serializable]
	public abstract class IfcTopologicalRepresentationItem : IfcRepresentationItem
	{
		protected IfcTopologicalRepresentationItem() { }
		protected IfcTopologicalRepresentationItem(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public abstract class IfcVertex : IfcTopologicalRepresentationItem
	{
		protected IfcVertex() { }
		protected IfcVertex(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public class IfcVertexPoint : IfcVertex
	{
		internal IfcCartesianPoint mVertexGeometry;
		public IfcCartesianPoint VertexGeometry { get { return mVertexGeometry; } }
		internal IfcVertexPoint() { }
		/// <summary>
		/// Adds the point's StepId and then the vertex's. Relate links the point back to this
		/// vertex.
		/// </summary>
		public IfcVertexPoint(DatabaseIfc db, Point3d point, List<int> entities) : base(db)
		{
			mVertexGeometry = new IfcCartesianPoint(db, point);
			entities?.Add(mVertexGeometry.StepId);
			entities?.Add(StepId);
			Relate();
		}
		protected override void Attributes(AttributeVisitor f) { f.F("VertexGeometry", ref mVertexGeometry); }
		/// <summary>
		/// Sets the point's mOfVertex back link and skips a null geometry.
		/// </summary>
		internal override void Relate() { if (mVertexGeometry != null) mVertexGeometry.mOfVertex = this; }
	}
	[Serializable]
	public class IfcEdge : IfcTopologicalRepresentationItem
	{
		/// <summary>
		/// Typed as IfcVertex so read files can hold any vertex kind, while the public constructor
		/// takes vertex points.
		/// </summary>
		internal IfcVertex mEdgeStart, mEdgeEnd;
		internal IfcEdge() { }
		public IfcEdge(IfcVertexPoint start, IfcVertexPoint end) : base(start.Database) { mEdgeStart = start; mEdgeEnd = end; }
		protected override void Attributes(AttributeVisitor f) { f.F("EdgeStart", ref mEdgeStart); f.F("EdgeEnd", ref mEdgeEnd); }
	}
	[Serializable]
	public abstract class IfcLoop : IfcTopologicalRepresentationItem
	{
		protected IfcLoop() { }
		protected IfcLoop(DatabaseIfc db) : base(db) { }
		/// <summary>
		/// Each loop kind supplies its polyline. On null, ToCurve also gives null.
		/// </summary>
		internal abstract Polyline Polyline(double tol);
		internal Curve ToCurve(double tol) { Polyline p = Polyline(tol); return p == null ? null : new PolylineCurve(p); }
		// Merges the loop's points with the points already in the octree.
		internal virtual void MergePoints(ZenviNia.Geometry.NodeOctree ns) { }
	}
	[Serializable]
	public class IfcPolyLoop : IfcLoop
	{
		internal LIST<IfcCartesianPoint> mPolygon = new LIST<IfcCartesianPoint>();
		public LIST<IfcCartesianPoint> Polygon { get { return mPolygon; } }
		internal IfcPolyLoop() { }
		/// <summary>
		/// Takes its database from the first point, so the sequence must not be empty.
		/// </summary>
		public IfcPolyLoop(IEnumerable<IfcCartesianPoint> points) : base(points.First().Database) { mPolygon.AddRange(points); }
		protected override void Attributes(AttributeVisitor f) { f.F("Polygon", ref mPolygon); }
		// The closed polyline through the loop's points.
		internal override Polyline Polyline(double tol)
		{
			Polyline p = new Polyline(mPolygon.Select(x => x.Location));
			// Closes the loop by repeating the first point when the last is farther than tol from
			// it. Four square corners give 5 points, and a list that already ends at its start is
			// left as it is. An empty polygon gives an empty polyline.
			if (p.Count > 0 && p[0].DistanceTo(p[p.Count - 1]) > tol) p.Add(p[0]);
			return p;
		}
	}
	[Serializable]
	public class IfcFaceBound : IfcTopologicalRepresentationItem
	{
		internal IfcLoop mBound;
		/// <summary>
		/// Defaults to true. The geometry methods here do not read it.
		/// </summary>
		internal bool mOrientation = true;
		public IfcLoop Bound { get { return mBound; } }
		internal IfcFaceBound() { }
		public IfcFaceBound(IfcLoop bound, bool orientation) : base(bound.Database) { mBound = bound; mOrientation = orientation; }
		protected override void Attributes(AttributeVisitor f) { f.F("Bound", ref mBound); f.F("Orientation", ref mOrientation); }
		/// <summary>
		/// The box of the bound's polyline. mBound must not be null.
		/// </summary>
		public override BoundingBox GetBoundingBox(bool accurate, double tol) { Polyline p = mBound.Polyline(tol); return p == null ? BoundingBox.Empty : p.BoundingBox; }
	}
	[Serializable]
	public class IfcFaceOuterBound : IfcFaceBound
	{
		internal IfcFaceOuterBound() { }
		public IfcFaceOuterBound(IfcLoop bound, bool orientation) : base(bound, orientation) { }
	}
	[Serializable]
	public class IfcFace : IfcTopologicalRepresentationItem
	{
		internal SET<IfcFaceBound> mBounds = new SET<IfcFaceBound>();
		public SET<IfcFaceBound> Bounds { get { return mBounds; } }
		internal IfcFace() { }
		// A face bounded by a loop through the vertices' points; entities receives the new ids.
		public IfcFace(List<IfcVertexPoint> vertices, List<int> entities) : base(vertices.First().Database)
		{
			IfcPolyLoop loop = new IfcPolyLoop(vertices.Select(x => x.VertexGeometry));
			mBounds.Add(new IfcFaceOuterBound(loop, true));
			entities.AddRange(new[] { loop.StepId, mBounds[0].StepId, StepId });
		}
		protected override void Attributes(AttributeVisitor f) { f.F("Bounds", ref mBounds); }
		// The outer bound first, then the others.
		internal List<IfcFaceBound> BoundsOuterFirst() { return mBounds.OfType<IfcFaceOuterBound>().Concat(mBounds.Where(x => !(x is IfcFaceOuterBound))).ToList(); }
		/// <summary>
		/// Null with no bounds, and the first inner bound when there is no IfcFaceOuterBound.
		/// </summary>
		internal IfcFaceBound OuterBound { get { return BoundsOuterFirst().FirstOrDefault(); } }
		public override BoundingBox GetBoundingBox(bool accurate, double tol)
		{
			BoundingBox bb = BoundingBox.Empty;
			// Starting from Empty, each union takes in one bound's box.
			foreach (IfcFaceBound b in mBounds) bb.Union(b.GetBoundingBox(accurate, tol));
			return bb;
		}
		// A planar brep from the outer bound with the others as holes.
		internal Brep ToBrep(IfcRepresentationItem.GeometryGenerateOptions options)
		{
			// Bounds with no curve are dropped. The remaining curves go to Rhino to build planar
			// breps.
			List<Curve> curves = BoundsOuterFirst().Select(x => x.Bound.ToCurve(options.Tolerance)).Where(x => x != null).ToList();
			Brep[] breps = Brep.CreatePlanarBreps(curves, options.Tolerance);
			// Only the first brep is kept, and the result is null when none can be built.
			return breps == null || breps.Length == 0 ? null : breps[0];
		}
		// Replaces the bounds' points by those already in the octree at the same place.
		internal void MergeBoundPoints(ZenviNia.Geometry.NodeOctree ns) { foreach (IfcFaceBound b in mBounds) b.Bound.MergePoints(ns); }
	}
	[Serializable]
	public class IfcFaceSurface : IfcFace
	{
		internal IfcSurface mFaceSurface;
		internal bool mSameSense = true;
		public IfcSurface FaceSurface { get { return mFaceSurface; } }
		internal IfcFaceSurface() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("FaceSurface", ref mFaceSurface); f.F("SameSense", ref mSameSense); }
	}
	[Serializable]
	public class IfcConnectedFaceSet : IfcTopologicalRepresentationItem
	{
		internal SET<IfcFace> mCfsFaces = new SET<IfcFace>();
		public SET<IfcFace> CfsFaces { get { return mCfsFaces; } }
		internal IfcConnectedFaceSet() { }
		/// <summary>
		/// Takes its database from the first face, so the list must not be empty.
		/// </summary>
		public IfcConnectedFaceSet(List<IfcFace> faces) : base(faces.First().Database) { mCfsFaces.AddRange(faces); }
		protected override void Attributes(AttributeVisitor f) { f.F("CfsFaces", ref mCfsFaces); }
		// One face for each planar face of the brep, bounded by its joined edges.
		internal static List<IfcFace> FacesFromBrep(DatabaseIfc db, Brep brep, List<int> entities)
		{
			List<IfcFace> faces = new List<IfcFace>();
			for (int i = 0; i < brep.Faces.Count; i++)
			{
				// Each brep face's adjacent edges are duplicated and joined within the database
				// tolerance.
				List<Curve> edges = brep.Faces[i].AdjacentEdges().Select(x => brep.Edges[x].DuplicateCurve()).ToList();
				Curve[] loops = Curve.JoinCurves(edges, db.Tolerance);
				// Only the first joined loop is used, so a face's other loops are left out. A face
				// whose loop is not polyline-shaped is skipped.
				if (loops == null || loops.Length == 0 || !loops[0].TryGetPolyline(out Polyline pl)) continue;
				// Leaves off the repeated closing point, since IfcPolyLoop.Polyline closes the
				// loop again. A box face gives 4 corner points.
				List<IfcCartesianPoint> points = pl.Take(pl.Count - (pl.IsClosed ? 1 : 0)).Select(p => new IfcCartesianPoint(db, p)).ToList();
				IfcFace face = new IfcFace();
				// The face is made with the parameterless constructor, so db.Add registers it
				// before its StepId is read.
				db.Add(face);
				face.mBounds.Add(new IfcFaceOuterBound(new IfcPolyLoop(points), true));
				// Only each face's StepId goes into entities.
				entities.Add(face.StepId);
				faces.Add(face);
			}
			return faces;
		}
	}
	[Serializable]
	public class IfcTriangulatedFaceSet : IfcGeometricRepresentationItem
	{
		internal IfcCartesianPointList3D mCoordinates;
		internal LIST<LIST<double>> mNormals;
		internal bool mClosed;
		internal LIST<LIST<int>> mCoordIndex = new LIST<LIST<int>>();
		internal LIST<int> mPnIndex;
		internal IfcTriangulatedFaceSet() { }
		protected override void Attributes(AttributeVisitor f) { f.F("Coordinates", ref mCoordinates); f.F("Normals", ref mNormals); f.F("Closed", ref mClosed); f.F("CoordIndex", ref mCoordIndex); f.F("PnIndex", ref mPnIndex); }
		// The mesh of the triangles (indices count from 1).
		internal Mesh ToMesh()
		{
			// Null without a coordinate list. Normals, PnIndex and Closed are not read.
			if (mCoordinates == null) return null;
			Mesh m = new Mesh();
			foreach (Point3d p in mCoordinates.Points) m.Vertices.Add(p);
			// Indices count from 1: triangle (1,2,3) uses mesh vertices 0, 1 and 2. Each index
			// list needs three entries.
			foreach (LIST<int> t in mCoordIndex) m.Faces.AddFace(t[0] - 1, t[1] - 1, t[2] - 1);
			return m;
		}
	}
	[Serializable]
	public class IfcExtrudedAreaSolid : IfcGeometricRepresentationItem
	{
		internal IfcProfileDef mSweptArea;
		internal IfcAxis2Placement3D mPosition;
		internal IfcDirection mExtrudedDirection;
		internal double mDepth;
		public IfcAxis2Placement3D Position { get { return mPosition; } set { mPosition = value; } }
		internal IfcExtrudedAreaSolid() { }
		/// <summary>
		/// The profile's database is used. The extrusion runs along world Z, and Position stays
		/// null until it is set.
		/// </summary>
		public IfcExtrudedAreaSolid(IfcProfileDef profile, double depth) : base(profile.Database)
		{
			mSweptArea = profile;
			mDepth = depth;
			mExtrudedDirection = new IfcDirection(profile.Database, Vector3d.ZAxis);
		}
		protected override void Attributes(AttributeVisitor f) { f.F("SweptArea", ref mSweptArea); f.F("Position", ref mPosition); f.F("ExtrudedDirection", ref mExtrudedDirection); f.F("Depth", ref mDepth); }
	}

	// Representations
	[Serializable]
	public abstract class IfcRepresentationContext : BaseClassIfc
	{
		internal string mContextIdentifier, mContextType;
		public string ContextIdentifier { get { return mContextIdentifier; } }
		protected IfcRepresentationContext() { }
		protected IfcRepresentationContext(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { f.F("ContextIdentifier", ref mContextIdentifier); f.F("ContextType", ref mContextType); }
	}
	[Serializable]
	public class IfcGeometricRepresentationContext : IfcRepresentationContext
	{
		/// <summary>
		/// Defaults to 3 dimensions. A NaN precision means none was given.
		/// </summary>
		internal int mCoordinateSpaceDimension = 3;
		internal double mPrecision = double.NaN;
		internal IfcAxis2Placement3D mWorldCoordinateSystem;
		internal IfcDirection mTrueNorth;
		internal IfcGeometricRepresentationContext() { }
		internal IfcGeometricRepresentationContext(DatabaseIfc db, int dimension, double precision) : base(db)
		{
			// The world coordinate system comes from WorldXY, so the IfcAxis2Placement3D
			// constructor gives it a location and no directions.
			mContextType = "Model";
			mCoordinateSpaceDimension = dimension;
			mPrecision = precision;
			mWorldCoordinateSystem = new IfcAxis2Placement3D(db, Plane.WorldXY);
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("CoordinateSpaceDimension", ref mCoordinateSpaceDimension); f.F("Precision", ref mPrecision); f.F("WorldCoordinateSystem", ref mWorldCoordinateSystem); f.F("TrueNorth", ref mTrueNorth);
		}
	}
	public enum IfcGeometricProjectionEnum { GRAPH_VIEW, SKETCH_VIEW, MODEL_VIEW, PLAN_VIEW, REFLECTED_PLAN_VIEW, SECTION_VIEW, ELEVATION_VIEW, USERDEFINED, NOTDEFINED }
	[Serializable]
	public class IfcGeometricRepresentationSubContext : IfcGeometricRepresentationContext
	{
		/// <summary>
		/// ToString of a value gives the context identifier, e.g. Body gives "Body".
		/// </summary>
		public enum SubContextIdentifier { Axis, Body, Box, FootPrint, Reference, Annotation }
		internal IfcGeometricRepresentationContext mParentContext;
		/// <summary>
		/// A NaN target scale means none was given. The view defaults to MODEL_VIEW.
		/// </summary>
		internal double mTargetScale = double.NaN;
		internal IfcGeometricProjectionEnum mTargetView = IfcGeometricProjectionEnum.MODEL_VIEW;
		internal string mUserDefinedTargetView;
		internal IfcGeometricRepresentationSubContext() { }
		internal IfcGeometricRepresentationSubContext(IfcGeometricRepresentationContext parent, SubContextIdentifier id) : base()
		{
			// base() takes no database, so the sub-context is added to the parent's database here.
			parent.Database.Add(this);
			mParentContext = parent;
			mContextIdentifier = id.ToString();
			mContextType = "Model";
			// Copies the parent's dimension and precision, and uses the same world coordinate
			// system object rather than a copy.
			mCoordinateSpaceDimension = parent.mCoordinateSpaceDimension;
			mPrecision = parent.mPrecision;
			mWorldCoordinateSystem = parent.mWorldCoordinateSystem;
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("ParentContext", ref mParentContext); f.F("TargetScale", ref mTargetScale); f.F("TargetView", ref mTargetView); f.F("UserDefinedTargetView", ref mUserDefinedTargetView);
		}
	}
	[Serializable]
	public abstract class IfcRepresentation : BaseClassIfc
	{
		internal IfcRepresentationContext mContextOfItems;
		internal string mRepresentationIdentifier, mRepresentationType;
		internal SET<IfcRepresentationItem> mItems = new SET<IfcRepresentationItem>();
		internal SET<IfcProductDefinitionShape> mOfProductRepresentation = new SET<IfcProductDefinitionShape>();
		public SET<IfcRepresentationItem> Items { get { return mItems; } }
		protected IfcRepresentation() { }
		/// <summary>
		/// Takes its database from the item, so the item must not be null. Relate then links the
		/// item back to this representation.
		/// </summary>
		protected IfcRepresentation(IfcRepresentationContext context, IfcRepresentationItem item, string identifier, string type) : base(item.Database)
		{
			mContextOfItems = context;
			mItems.Add(item);
			mRepresentationIdentifier = identifier;
			mRepresentationType = type;
			Relate();
		}
		protected override void Attributes(AttributeVisitor f)
		{
			f.F("ContextOfItems", ref mContextOfItems); f.F("RepresentationIdentifier", ref mRepresentationIdentifier); f.F("RepresentationType", ref mRepresentationType); f.F("Items", ref mItems);
		}
		/// <summary>
		/// Only shape models register in their items' mRepresents. Null items are skipped and no
		/// model is added twice.
		/// </summary>
		internal override void Relate() { if (this is IfcShapeModel s) foreach (IfcRepresentationItem i in mItems) if (i != null && !i.mRepresents.Contains(s)) i.mRepresents.Add(s); }
	}
	[Serializable]
	public abstract class IfcShapeModel : IfcRepresentation
	{
		protected IfcShapeModel() { }
		protected IfcShapeModel(IfcRepresentationContext context, IfcRepresentationItem item, string identifier, string type) : base(context, item, identifier, type) { }
	}
	[Serializable]
	public class IfcShapeRepresentation : IfcShapeModel
	{
		internal IfcShapeRepresentation() { }
		/// <summary>
		/// Uses the factory's Body sub-context, with identifier "Body" and type "Tessellation".
		/// </summary>
		public IfcShapeRepresentation(IfcTriangulatedFaceSet faceSet) : base(faceSet.Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), faceSet, "Body", "Tessellation") { }
		internal IfcShapeRepresentation(IfcRepresentationContext context, IfcRepresentationItem item, string identifier, string type) : base(context, item, identifier, type) { }
	}
	[Serializable]
	public class IfcTopologyRepresentation : IfcShapeModel
	{
		internal IfcTopologyRepresentation() { }
		public IfcTopologyRepresentation(IfcGeometricRepresentationSubContext context, IfcTopologicalRepresentationItem item)
			: base(context, item, context.ContextIdentifier, item is IfcVertex ? "Vertex" : (item is IfcEdge ? "Edge" : "Face")) { }
	}
	[Serializable]
	public class IfcProductDefinitionShape : BaseClassIfc
	{
		internal string mName, mDescription;
		internal LIST<IfcShapeModel> mRepresentations = new LIST<IfcShapeModel>();
		/// <summary>
		/// No code shown here fills this set.
		/// </summary>
		internal SET<IfcProduct> mShapeOfProduct = new SET<IfcProduct>();
		public LIST<IfcShapeModel> Representations { get { return mRepresentations; } }
		public SET<IfcProduct> ShapeOfProduct { get { return mShapeOfProduct; } }
		internal IfcProductDefinitionShape() { }
		public IfcProductDefinitionShape(IfcShapeModel representation) : this(new List<IfcShapeModel>() { representation }) { }
		/// <summary>
		/// Needs at least one representation. Relate adds this shape to each representation's
		/// mOfProductRepresentation, skipping ones already linked.
		/// </summary>
		public IfcProductDefinitionShape(List<IfcShapeModel> representations) : base(representations.First().Database) { mRepresentations.AddRange(representations); Relate(); }
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("Representations", ref mRepresentations); }
		internal override void Relate() { foreach (IfcShapeModel r in mRepresentations) if (r != null && !r.mOfProductRepresentation.Contains(this)) r.mOfProductRepresentation.Add(this); }
		// The items of type T in every representation.
		public List<T> Extract<T>() where T : IfcRepresentationItem { return mRepresentations.SelectMany(x => x.Items).OfType<T>().ToList(); }
	}
	[Serializable]
	public class IfcShapeAspect : BaseClassIfc
	{
		internal LIST<IfcShapeModel> mShapeRepresentations = new LIST<IfcShapeModel>();
		internal string mName, mDescription;
		/// <summary>
		/// Defaults to UNKNOWN.
		/// </summary>
		internal IfcLogicalEnum mProductDefinitional = IfcLogicalEnum.UNKNOWN;
		internal BaseClassIfc mPartOfProductDefinitionShape;
		internal IfcShapeAspect() { }
		protected override void Attributes(AttributeVisitor f)
		{
			f.F("ShapeRepresentations", ref mShapeRepresentations); f.F("Name", ref mName); f.F("Description", ref mDescription);
			f.F("ProductDefinitional", ref mProductDefinitional); f.F("PartOfProductDefinitionShape", ref mPartOfProductDefinitionShape);
		}
	}
}
