/*
 * Represents a segment of a basis curve cut by two trims, each holding a parameter, a cartesian
 * point or both, and converts it between model data and Rhino geometry. Constructors build it from
 * an explicit basis, from two points as a line, from three 2D points as a circle or a collinear
 * polyline, and from Rhino arcs as circles whose trims are radian angles divided by the model's
 * plane-angle unit scale. The STEP, XML and JSON writers emit the basis, both trims,
 * SenseAgreement and MasterRepresentation, and the STEP and XML parsers read them back. ToCurve
 * tries a polynomial basis, then TryGetArc, then TryGetEllipseCurve, then general trimming; the
 * arc and ellipse readers multiply angle trims by the same unit scale.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using ZenviNia.STEP;
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace ZenviNia.Ifc
{
	/// <summary>
	/// A bounded curve that keeps the part of BasisCurve between Trim1 and Trim2.
	/// MasterRepresentation picks whether a trim's parameter or its point is used when both could
	/// apply. When SenseAgreement is false, the result runs against the basis direction.
	/// </summary>
	[Serializable()]
	public class IfcTrimmedCurve : IfcBoundedCurve
	{
		private IfcCurve mBasisCurve;
		/// <summary>
		/// A trim with no parameter reports ParameterValue as NaN, which is how IsEquivalent,
		/// ToCurve and GetDomain detect that only a point is present.
		/// </summary>
		internal IfcTrimmingSelect mTrim1, mTrim2;
		private bool mSenseAgreement;
		internal IfcTrimmingPreference mMasterRepresentation;

		public IfcCurve BasisCurve { get { return mBasisCurve; } set { mBasisCurve = value; } }
		public IfcTrimmingSelect Trim1 { get { return mTrim1; } set { mTrim1 = value; } }
		public IfcTrimmingSelect Trim2 { get { return mTrim2; } set { mTrim2 = value; } }
		public bool SenseAgreement { get { return mSenseAgreement; } set { mSenseAgreement = value; } }
		public IfcTrimmingPreference MasterRepresentation { get { return mMasterRepresentation; } set { mMasterRepresentation = value; } }
		internal IfcTrimmedCurve() : base()
		{
		}
		internal IfcTrimmedCurve(DatabaseIfc m) : base(m)
		{
		}
		/// <summary>
		/// Copy constructor into database m. The basis and any trim points go through the factory,
		/// so the copy refers to entities in m rather than in p's database. Only the trim
		/// parameters are copied by value.
		/// </summary>
		internal IfcTrimmedCurve(DatabaseIfc m, IfcTrimmedCurve p, DuplicateOptions options) : base(m, p, options)
		{
			BasisCurve = m.Factory.Duplicate(p.BasisCurve, options) as IfcCurve;
			// The new select starts with just the parameter; the points are attached below only
			// when the source has them, so a missing point stays null.
			mTrim1 = new IfcTrimmingSelect(p.mTrim1.ParameterValue);
			mTrim2 = new IfcTrimmingSelect(p.mTrim2.ParameterValue);
			if (p.mTrim1.CartesianPoint != null)
				mTrim1.CartesianPoint = m.Factory.Duplicate(p.mTrim1.CartesianPoint, options) as IfcCartesianPoint;
			if (p.mTrim2.CartesianPoint != null)
				mTrim2.CartesianPoint = m.Factory.Duplicate(p.mTrim2.CartesianPoint, options) as IfcCartesianPoint;
			mSenseAgreement = p.mSenseAgreement;
			mMasterRepresentation = p.mMasterRepresentation;
		}
		/// <summary>
		/// Each public constructor accepts one basis type, runs the private constructor for the
		/// trims and flags, and only then assigns the basis.
		/// </summary>
		public IfcTrimmedCurve(IfcConic basis, IfcTrimmingSelect start, IfcTrimmingSelect end, bool senseAgreement, IfcTrimmingPreference tp) : this(basis.Database, start, end, senseAgreement, tp)
		{
			BasisCurve = basis;
		}
		public IfcTrimmedCurve(IfcLine basis, IfcTrimmingSelect start, IfcTrimmingSelect end, bool senseAgreement, IfcTrimmingPreference tp) : this(basis.Database, start, end, senseAgreement, tp)
		{
			BasisCurve = basis;
		}
		public IfcTrimmedCurve(IfcPolynomialCurve basis, IfcTrimmingSelect start, IfcTrimmingSelect end, bool senseAgreement, IfcTrimmingPreference tp) : this(basis.Database, start, end, senseAgreement, tp)
		{
			BasisCurve = basis;
		}
		public IfcTrimmedCurve(IfcClothoid basis, IfcTrimmingSelect start, IfcTrimmingSelect end, bool senseAgreement, IfcTrimmingPreference tp) : this(basis.Database, start, end, senseAgreement, tp)
		{
			BasisCurve = basis;
		}
		/// <summary>
		/// Sets trims, sense and preference but leaves BasisCurve unset; every caller assigns it
		/// right after.
		/// </summary>
		private IfcTrimmedCurve(DatabaseIfc m, IfcTrimmingSelect s, IfcTrimmingSelect e, bool senseAgreement, IfcTrimmingPreference tp): base(m)
		{
			mTrim1 = s;
			mTrim2 = e;
			mSenseAgreement = senseAgreement;
			mMasterRepresentation = tp;
		}
		/// <summary>
		/// Builds the arc through three points using only the X and Y of each coordinate. When the
		/// first chord is vertical and the second horizontal, the angle at mid is a right angle.
		/// The center is then the midpoint of start and end: start (0,0), mid (0,1), end (1,1)
		/// gives (0.5,0.5). This branch also avoids the infinite slope m1.
		/// </summary>
		internal IfcTrimmedCurve(IfcCartesianPoint start, Tuple<double, double> mid, IfcCartesianPoint end) : base(start.Database)
		{
			LIST<double> uv1 = start.Coordinates, uv2 = end.Coordinates;
			DatabaseIfc m = start.Database;
			double delX1 = mid.Item1 - uv1[0], delY1 = mid.Item2 - uv1[1], delX2 = uv2[0] - mid.Item1, delY2 = uv2[1] - mid.Item2;
			double x = 0, y = 0, tol = 1e-9;
			if(Math.Abs(delX1) < tol && Math.Abs(delY2) < tol)
			{
				x = (mid.Item1 + uv2[0]) / 2;
				y = (uv1[1] + mid.Item2) / 2;
			}
			else
			{
				// Equal slopes, or two vertical chords, mean the three points are collinear. The
				// result is then a polyline from start to end, trimmed by parameters 0 and 1, with
				// no circle built.
				double m1 = delY1 / delX1;
				double m2 = delY2 / delX2;
				if(Math.Abs(m1 - m2) < tol || (double.IsInfinity(m1) && double.IsInfinity(m2)))
				{
					BasisCurve = new IfcPolyline(start, end);
					mTrim1 = new IfcTrimmingSelect(0); mTrim2 = new IfcTrimmingSelect(1);
					MasterRepresentation = IfcTrimmingPreference.PARAMETER;
					return;
				}

				// The center is where the perpendicular bisectors of the two chords meet, written
				// in terms of the chord components. For start (0,0), mid (1,1) and end (2,0): d = -4,
				// s1 = 2 and s2 = 2. Then x = (-2 - 2) / -4 = 1 and y = (2 - 2) / -4 = 0,
				// which gives center (1,0) and radius 1.
				double d = 2 * (delX1 * delY2 - delY1 * delX2);
				double s1 = mid.Item1 * mid.Item1 + mid.Item2 * mid.Item2 - uv1[0] * uv1[0] - uv1[1] * uv1[1];
				double s2 = uv2[0] * uv2[0] + uv2[1] * uv2[1] - mid.Item1 * mid.Item1 - mid.Item2 * mid.Item2;
				x = (s1 * delY2 - s2 * delY1) / d;
				y = (delX1 * s2 - delX2 * s1) / d;
			}
			// The radius is measured from the computed center to start. All three points lie at
			// this distance when the center is correct.
			double radius = Math.Sqrt(Math.Pow(uv1[0] - x, 2) + Math.Pow(uv1[1] - y, 2));
			
			// RefDirection points from the center toward start, so start sits at circle parameter
			// 0, which is why Trim1 is 0.
			BasisCurve = new IfcCircle(new IfcAxis2Placement2D(new IfcCartesianPoint(m, x, y)) { RefDirection = new IfcDirection(m, uv1[0] - x, uv1[1] - y) }, radius);
			mTrim1 = new IfcTrimmingSelect(0, start);
			// The sign of the cross product of the two chords gives the turn at mid; positive
			// means counterclockwise. For start (0,0), mid (1,1) and end (2,0) it is 1*(-1) - 1*1
			// = -2, so the sense is false (clockwise).
			mSenseAgreement = (mid.Item1 - uv1[0]) * (uv2[1] - mid.Item2) - (mid.Item2 - uv1[1]) * (uv2[0] - mid.Item1) > 0;
			// Gives the counterclockwise sweep from start to end, wrapped into [0, 2π). With
			// center (1,0), start (0,0) gives a1 = π and end (2,0) gives a2 = 0. The difference of
			// -π becomes π.
			double a2 = Math.Atan2(uv2[1] - y, uv2[0] - x);
			double a1 = Math.Atan2(uv1[1] - y, uv1[0] - x);
			a2 -= a1;
			if (a2 < 0) a2 += (2 * Math.PI);
			// Dividing by the plane-angle unit's SI scale turns radians into model units;
			// TryGetArc multiplies by the same factor to get radians back.
			mTrim2 = new IfcTrimmingSelect(a2 / m.Context.UnitsInContext.ScaleSI(IfcUnitEnum.PLANEANGLEUNIT), end);
			mMasterRepresentation = IfcTrimmingPreference.PARAMETER;
		}

		internal override void ReadJson(JObject obj)
		{
			base.ReadJson(obj);
		}
		/// <summary>
		/// The basis is written as a nested object hosted by this curve, the trims are serialised
		/// against this curve's database, and the preference is written by its enum name.
		/// </summary>
		protected override void setJSON(JObject obj, BaseClassIfc host, SetJsonOptions options)
		{
			base.setJSON(obj, host, options);
			obj["BasisCurve"] = BasisCurve.getJson(this, options);
			obj["Trim1"] = Trim1.GetJson(Database);
			obj["Trim2"] = Trim2.GetJson(Database);
			obj["SenseAgreement"] = mSenseAgreement;
			obj["MasterRepresentation"] = mMasterRepresentation.ToString();
		}
		/// <summary>
		/// STEP argument order is basis reference, Trim1, Trim2, sense, preference. The preference
		/// is wrapped in dots as a STEP enumeration. Parse reads the fields in this same order.
		/// </summary>
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			return "#" + mBasisCurve.StepId.ToString() + "," + mTrim1.ToString() + "," + mTrim2.ToString() + "," + ParserSTEP.BoolToString(mSenseAgreement) + ",." + mMasterRepresentation.ToString() + ".";
		}
		/// <summary>
		/// The basis link is looked up by id, so the referenced curve must already be in dictionary
		/// or the indexer throws. The dots are stripped before the case-insensitive enum parse. On
		/// failure TryParse leaves the enum's default value.
		/// </summary>
		internal override void Parse(string str, ref int pos, ReleaseVersion schema, int len, ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			mBasisCurve = dictionary[ParserSTEP.StripLink(str, ref pos, len)] as IfcCurve;
			mTrim1 = IfcTrimmingSelect.Parse(dictionary, ParserSTEP.StripField(str, ref pos, len));
			mTrim2 = IfcTrimmingSelect.Parse(dictionary, ParserSTEP.StripField(str, ref pos, len));
			mSenseAgreement = ParserSTEP.StripBool(str, ref pos, len);
			Enum.TryParse<IfcTrimmingPreference>(ParserSTEP.StripField(str, ref pos, len).Replace(".", ""), true, out mMasterRepresentation);
		}
		/// <summary>
		/// Child elements are matched by exact name and resolved through the database. An absent
		/// sense or preference attribute leaves the field's current value. An unparsable one resets
		/// it to false or the enum default.
		/// </summary>
		internal override void ParseXml(XmlElement node)
		{
			base.ParseXml(node);
			foreach(XmlNode xn in node.ChildNodes)
			{
				string name = xn.Name;
				if(string.Compare(name, "BasisCurve") == 0)
					BasisCurve = Database.FindFromXmlId<IfcCurve>(xn as XmlElement);
				else if(string.Compare(name, "Trim1") == 0)
					mTrim1 = IfcTrimmingSelect.Parse(xn as XmlElement, Database);
				else if(string.Compare(name, "Trim2") == 0)
					mTrim2 = IfcTrimmingSelect.Parse(xn as XmlElement, Database);
			}
			if (node.HasAttribute("senseAgreement"))
				bool.TryParse(node.Attributes["senseAgreement"].Value, out mSenseAgreement);
			if (node.HasAttribute("masterRepresentation"))
				Enum.TryParse(node.Attributes["masterRepresentation"].Value, true, out mMasterRepresentation);
		}
		/// <summary>
		/// Both attributes are written in lower case, which ParseXml reads back because
		/// bool.TryParse and the case-insensitive enum parse both accept it.
		/// </summary>
		internal override void WriteXml(XmlElement node, BaseClassIfc host, Dictionary<string, XmlElement> dictionary)
		{
			base.WriteXml(node, host, dictionary);
			node.AppendChild(BasisCurve.GetXml(node.OwnerDocument, "BasisCurve", this, dictionary));
			node.AppendChild(mTrim1.GetXml(node.OwnerDocument, "Trim1", dictionary, Database));
			node.AppendChild(mTrim2.GetXml(node.OwnerDocument, "Trim2", dictionary, Database));
			node.SetAttribute("senseAgreement", mSenseAgreement.ToString().ToLower());
			node.SetAttribute("masterRepresentation", mMasterRepresentation.ToString().ToLower());
		}
		/// <summary>
		/// A straight segment from s to e: the line's direction vector is e minus s, and both trims
		/// are cartesian points, with CARTESIAN set as the master representation.
		/// </summary>
		public IfcTrimmedCurve(IfcCartesianPoint s, IfcCartesianPoint e) : base(s.Database)
		{
			BasisCurve = new IfcLine(s, new IfcVector(s.Database, e.Location - s.Location));
			mTrim1 = new IfcTrimmingSelect(s); mTrim2 = new IfcTrimmingSelect(e);
			mMasterRepresentation = IfcTrimmingPreference.CARTESIAN;
			mSenseAgreement = true;
		}
		/// <summary>
		/// Runs the arc constructor for the circle and parameter trims, then attaches points. The
		/// start reuses id when given, otherwise it is a new point. The end is always new and is
		/// returned through used, which lets the next arc in a chain share it as its id.
		/// </summary>
		internal IfcTrimmedCurve(DatabaseIfc m, Rhino.Geometry.Arc a, bool dimension2d, IfcCartesianPoint id, out IfcCartesianPoint used): this(m, a, dimension2d)
		{
			Point3d c = a.Plane.Origin, start = a.StartPoint, end = a.EndPoint;
			if(id == null)
			{
				mTrim1.CartesianPoint = dimension2d ? new IfcCartesianPoint(m, new Point2d(start.X, start.Y)) : new IfcCartesianPoint(m, start);
			}
			else
				mTrim1.CartesianPoint = id;
			used = dimension2d ?  new IfcCartesianPoint(m, new Point2d(end.X, end.Y)) : new IfcCartesianPoint(m, end);
			mTrim2.CartesianPoint = used;
		}
		/// <summary>
		/// Turns a Rhino arc into a circle whose placement direction points from the center to the
		/// arc start. The trims are then 0 and the arc angle. Rhino reports Arc.Angle in radians;
		/// it is divided by the model's plane-angle scale.
		/// </summary>
		internal IfcTrimmedCurve(DatabaseIfc m, Rhino.Geometry.Arc a, bool d2): base(m)
		{
			Point3d c = a.Plane.Origin;
			Point3d pstart = a.StartPoint, pend = a.EndPoint;
			Vector3d v = pstart - c;
			double anglefactor = Database.Context.UnitsInContext.ScaleSI(IfcUnitEnum.PLANEANGLEUNIT);
			mSenseAgreement = true;
			if (d2)
			{
				// A downward plane normal means the arc runs clockwise in XY. The placement is
				// then taken toward the end point and the trims are swapped to (angle, 0). With
				// the sense false, the counterclockwise span from end to start covers the same
				// points in reverse.
				if (a.Plane.ZAxis.Z < 0)
				{
					mSenseAgreement = false;
					v = pend - c;
					IfcAxis2Placement2D p = new IfcAxis2Placement2D(m, new Point2d(c.X, c.Y), new Vector2d(v.X, v.Y));
					BasisCurve = new IfcCircle(p, a.Radius);
					mTrim1 = new IfcTrimmingSelect(a.Angle / anglefactor);
					mTrim2 = new IfcTrimmingSelect(0);
				}
				else
				{
					IfcAxis2Placement2D p = new IfcAxis2Placement2D(m, new Point2d(c.X, c.Y), new Vector2d(v.X, v.Y));
					BasisCurve = new IfcCircle(p, a.Radius);
					mTrim1 = new IfcTrimmingSelect(0);
					mTrim2 = new IfcTrimmingSelect(a.Angle / anglefactor);
				}
			}
			else
			{
				// In 3D, the placement plane's X axis is the start direction and its Y axis is
				// normal × X. The circle parameter then starts at the arc start and grows along
				// the arc, so no sense flip is needed.
				Vector3d vTrim2 = Vector3d.CrossProduct(a.Plane.ZAxis, v);
				Rhino.Geometry.Plane vTrim1 = new Rhino.Geometry.Plane(c, v, vTrim2);
				IfcAxis2Placement3D p = new IfcAxis2Placement3D(m, vTrim1);
				BasisCurve = new IfcCircle(p, a.Radius);
				mTrim1 = new IfcTrimmingSelect(0);
				mTrim2 = new IfcTrimmingSelect(a.Angle / anglefactor);
			}
			mMasterRepresentation = IfcTrimmingPreference.PARAMETER;
		}
		/// <summary>
		/// Compares sense, then each trim parameter to 1e-6 absolute, with NaN equal only to NaN.
		/// Trim points are compared with distanceTol, where null matches only null. The basis and
		/// base state come last. MasterRepresentation is not compared.
		/// </summary>
		internal override bool IsEquivalent(BaseClassIfc o, double distanceTol)
		{
			if (!(o is IfcTrimmedCurve p)) return false;
			if (SenseAgreement != p.SenseAgreement) return false;
			if (double.IsNaN(mTrim1.ParameterValue))
			{
				if (!double.IsNaN(p.mTrim1.ParameterValue)) return false;
			}
			else
			{
				if (double.IsNaN(p.mTrim1.ParameterValue)) return false;
				if (Math.Abs(mTrim1.ParameterValue - p.mTrim1.ParameterValue) > 1e-6) return false;
			}
			if (double.IsNaN(mTrim2.ParameterValue))
			{
				if (!double.IsNaN(p.mTrim2.ParameterValue)) return false;
			}
			else
			{
				if (double.IsNaN(p.mTrim2.ParameterValue)) return false;
				if (Math.Abs(mTrim2.ParameterValue - p.mTrim2.ParameterValue) > 1e-6)
					return false;
			}
			IfcCartesianPoint a = mTrim1.CartesianPoint, b = p.mTrim1.CartesianPoint;
			if (a != null)
			{
				if (b == null) return false;
				if (!a.IsEquivalent(b, distanceTol)) return false;
			}
			else if (b != null) return false;
			a = mTrim2.CartesianPoint;
			b = p.mTrim2.CartesianPoint;
			if (a != null)
			{
				if (b == null) return false;
				if (!a.IsEquivalent(b, distanceTol)) return false;
			}
			else if (b != null) return false;
			if (!BasisCurve.IsEquivalent(p.BasisCurve, distanceTol)) return false;
			return base.IsEquivalent(o, distanceTol);
		}
		/// <summary>
		/// Each id created here is added to used: this curve's id first, then whatever the line
		/// constructor records.
		/// </summary>
		internal IfcTrimmedCurve(IfcCartesianPoint basisStart, IfcCartesianPoint basisEnd, List<int> used) : base(basisStart.Database)
		{
			used.Add(StepId);
			BasisCurve = new IfcLine(basisStart, basisEnd, used);
			mTrim1 = new IfcTrimmingSelect(basisStart);
			mTrim2 = new IfcTrimmingSelect(basisEnd);
			mMasterRepresentation = IfcTrimmingPreference.CARTESIAN;
			mSenseAgreement = true;
		}
		/// <summary>
		/// With CommonGeometry, the duplicate is keyed by its STEP string. Because the basis has
		/// already been copied into db, two curves only match when they share the same copied basis
		/// id. On a match the fresh entity's slot is cleared and the earlier one returned. Without
		/// CommonGeometry it returns null.
		/// </summary>
		internal override BaseClassIfc DuplicateInto(DatabaseIfc db, DuplicateOptions options)
		{
			if (options.CommonGeometry)
			{
				IfcTrimmedCurve tmp = db.Factory.DuplicateEntity(this, options) as IfcTrimmedCurve;
				string key = tmp.BuildStringSTEP(db.Release);
				if(options.hmGd.TryGetValue(key, out IfcTrimmedCurve tmp2))
				{
					db[tmp.StepId] = null;
					return tmp2;
				}
				options.hmGd[key] = tmp;
				return tmp;
			}
			return null;
		}
		/// <summary>
		/// Reports the basis curve's resolved id when there is a basis, otherwise its own.
		/// </summary>
		internal override int ResolveStepId()
		{
			if (BasisCurve != null)
				return BasisCurve.ResolveStepId();
			return StepId;
		}
		/// <summary>
		/// With children true the basis is disposed before the base cleanup; the trim points are
		/// not touched here.
		/// </summary>
		protected override bool DisposeWorker(bool children)
		{
			if (children)
				mBasisCurve.Dispose(children);
			return base.DisposeWorker(children);
		}
		/// <summary>
		/// Like the plain arc constructor, but the end points are shared through an octree. A point
		/// already in the tree is reused from the database by its stored index. Otherwise a new
		/// point is created and added to the tree under its StepId, so later arcs meeting there get
		/// the same entity.
		/// </summary>
		internal IfcTrimmedCurve(DatabaseIfc m, Rhino.Geometry.Arc a, bool dimension2d, ZenviNia.Geometry.NodeOctree tree, List<int> used) : base(m)
		{
			double anglefactor = m.ScaleAngle();
			if (used != null)
				used.Add(StepId);
			Point3d c = a.Plane.Origin;
			Point3d pstart = a.StartPoint, pend = a.EndPoint;
			Vector3d v = pstart - c;
			mSenseAgreement = true;
			ZenviNia.Geometry.TreeNode<int, ZenviNia.Geometry.PointLocation> item1node = null, item2node = null;
			item1node = tree.FindTreeNode(pstart);
			IfcCartesianPoint cp1 = null, cp2 = null;
			if (item1node == null)
			{
				if (dimension2d)
					cp1 = new IfcCartesianPoint(m, new Point2d(pstart.X, pstart.Y), used);
				else
					cp1 = new IfcCartesianPoint(m, pstart, used);
				tree.Add(cp1.StepId, pstart);
			}
			else
				cp1 = Database[item1node.Index] as IfcCartesianPoint;

			item2node = tree.FindTreeNode(pend);
			if (item2node == null)
			{
				if (dimension2d)
					cp2 = new IfcCartesianPoint(m, new Point2d(pend.X, pend.Y), used);
				else
					cp2 = new IfcCartesianPoint(m, pend, used);
				tree.Add(cp2.StepId, pend);
			}
			else
				cp2 = Database[item2node.Index] as IfcCartesianPoint;

			if (dimension2d)
			{
				// A 2D arc whose plane is off Z = 0 is rebuilt from its start, mid and end
				// projected onto Z = 0. Center, radius and angle then come from the flat arc; v
				// stays as computed before, unless the clockwise branch recomputes it.
				if (Math.Abs(a.Plane.OriginZ) > m.Tolerance)
				{
					Point3d m2 = a.MidPoint;
					a = new Arc(new Point3d(pstart.X, pstart.Y, 0), new Point3d(m2.X, m2.Y, 0), new Point3d(pend.X, pend.Y, 0));
					c = a.Plane.Origin;
				}
				if (a.Plane.ZAxis.Z < 0)
				{
					mSenseAgreement = false;
					v = pend - c;
					IfcAxis2Placement2D p = new IfcAxis2Placement2D(m, new Point2d(c.X, c.Y), new Vector2d(v.X, v.Y), used);
					BasisCurve = new IfcCircle(p, a.Radius);
					// The circle constructor does not take used, so its id is recorded here by
					// hand.
					if (used != null)
						used.Add(BasisCurve.StepId);
					mTrim1 = new IfcTrimmingSelect(a.Angle / anglefactor, cp1); mTrim2 = new IfcTrimmingSelect(0, cp2);
				}
				else
				{
					IfcAxis2Placement2D p = new IfcAxis2Placement2D(m, new Point2d(c.X, c.Y), new Vector2d(v.X, v.Y), used);
					BasisCurve = new IfcCircle(p, a.Radius);
					if (used != null)
						used.Add(BasisCurve.StepId);
					mTrim1 = new IfcTrimmingSelect(0, cp1); mTrim2 = new IfcTrimmingSelect(a.Angle / anglefactor, cp2);
				}
			}
			else
			{
				Vector3d vTrim2 = Vector3d.CrossProduct(a.Plane.ZAxis, v);
				Rhino.Geometry.Plane vTrim1 = new Rhino.Geometry.Plane(c, v, vTrim2);
				IfcAxis2Placement3D p = new IfcAxis2Placement3D(m, vTrim1, used);
				BasisCurve = new IfcCircle(p, a.Radius);
				if (used != null)
					used.Add(BasisCurve.StepId);
				mTrim1 = new IfcTrimmingSelect(0, cp1); mTrim2 = new IfcTrimmingSelect(a.Angle / anglefactor, cp2);
			}
			mMasterRepresentation = IfcTrimmingPreference.PARAMETER;
		}
		/// <summary>
		/// True when either the basis or the base part satisfies the check.
		/// </summary>
		internal override bool Contains(double tol)
		{
			return BasisCurve.Contains(tol) || base.Contains(tol);
		}
		/// <summary>
		/// Succeeds only for an ellipse basis. It starts from the full ellipse curve, finds the
		/// trim points on it with ClosestPoint and trims between their curve parameters. Parameter
		/// trims are converted to radians and reduced below 2π, so 7 becomes about 0.717. Two trims
		/// at zero return the whole ellipse.
		/// </summary>
		internal bool TryGetEllipseCurve(out Curve curve, double tol)
		{
			curve = null;
			double anglefactor = Database.ScaleAngle();
			if(BasisCurve is IfcEllipse ie && ie != null)
			{
				curve = ie.ToCurve(tol);
				Plane plane = ie.Plane();
				ie.Ellipse(true);
				if (mMasterRepresentation == IfcTrimmingPreference.PARAMETER)
				{
					double parstart = mTrim1.ParameterValue * anglefactor, parend = mTrim2.ParameterValue * anglefactor;
					if (parstart > ggBasic.TWOPI)
					{
						int cnt = (int)Math.Floor(parstart / ggBasic.TWOPI);
						parstart -= cnt * ggBasic.TWOPI;
					}
					if (parend > ggBasic.TWOPI)
					{
						int cnt = (int)Math.Floor(parend / ggBasic.TWOPI);
						parend -= cnt * ggBasic.TWOPI;
					}
					if (parstart < tol && parend < tol)
						return true;
					else if (parstart < tol && parend > tol)
					{
						Point3d p = ie.PointAtParameter(parend);
						curve.ClosestPoint(p, out parend);
						if(mSenseAgreement)
							curve = curve.Trim(curve.Domain.Min, parend);
						else
						{
							curve = curve.Trim(parend, curve.Domain.Max);
							curve.Reverse();
						}
					}
					else if (parend < tol && parstart > tol)
					{
						Point3d p = ie.PointAtParameter(parstart);
						curve.ClosestPoint(p, out parstart);
						if (mSenseAgreement)
							curve = curve.Trim(parstart, curve.Domain.Max);
						else
						{
							curve = curve.Trim(curve.Domain.Min, parstart);
							curve.Reverse();
						}
					}
					else
					{
						if (parend > parstart)
						{
							if(mSenseAgreement)
							{
								Point3d p = ie.PointAtParameter(parstart);
								curve.ClosestPoint(p, out parstart);
								p = ie.PointAtParameter(parend);
								curve.ClosestPoint(p, out parend);
								curve = curve.Trim(parstart, parend);
							}
							else
							{
								// For clockwise travel the points are mirrored through the plane
								// normal to the ellipse's X axis. The span is trimmed in the
								// curve's own direction and then mirrored back, which yields the
								// path going the other way round between the original points.
								Transform tm = Transform.Mirror(plane.Origin, plane.XAxis);
								Point3d p = ie.PointAtParameter(parstart);
								p.Transform(tm);
								curve.ClosestPoint(p, out parstart);
								p = ie.PointAtParameter(parend);
								p.Transform(tm);
								curve.ClosestPoint(p, out parend);
								curve = curve.Trim(parstart, parend);
								curve.Transform(tm);
							}
						}
						else
						{
							if(mSenseAgreement)
							{
								Point3d p = ie.PointAtParameter(parstart);
								Transform tm = Transform.Mirror(plane.Origin, plane.XAxis);
								p.Transform(tm);
								curve.ClosestPoint(p, out parstart);
								p = ie.PointAtParameter(parend);
								p.Transform(tm);
								curve.ClosestPoint(p, out parend);
								curve = curve.Trim(parend, parstart);
								curve.Transform(tm);
								curve.Reverse();
							}
							else
							{
								Point3d p = ie.PointAtParameter(parend);
								curve.ClosestPoint(p, out parend);
								p = ie.PointAtParameter(parstart);
								curve.ClosestPoint(p, out parstart);
								curve = curve.Trim(parend, parstart);
								curve.Reverse();
							}
						}
					}
				}
				else
				{
					// Cartesian trims: both points must be present, as their locations are read
					// without a null check. If both lie on the curve's start within tol, the full
					// ellipse is returned.
					IfcCartesianPoint cpStart = mTrim1.CartesianPoint, cpEnd = mTrim2.CartesianPoint;
					Point3d pStart = cpStart.Location, pEnd = cpEnd.Location;
					double parstart, parend;
					curve.ClosestPoint(pStart, out parstart);
					curve.ClosestPoint(pEnd, out parend);
					if (pStart.DistanceTo(curve.PointAtStart) < tol && pEnd.DistanceTo(curve.PointAtStart) < tol)
						return true;
					if(parstart < parend)
					{
						if (mSenseAgreement)
							curve = curve.Trim(parstart, parend);
						else
						{
							Transform tm = Transform.Mirror(plane.Origin, plane.XAxis);
							pStart.Transform(tm);
							pEnd.Transform(tm);
							curve.ClosestPoint(pStart, out parstart);
							curve.ClosestPoint(pEnd, out parend);
							curve = curve.Trim(parstart, parend);
							curve.Transform(tm);
						}
					}
					else
					{
						if (mSenseAgreement)
						{
							Transform tm = Transform.Mirror(plane.Origin, plane.XAxis);
							pStart.Transform(tm);
							pEnd.Transform(tm);
							curve.ClosestPoint(pStart, out parstart);
							curve.ClosestPoint(pEnd, out parend);
							curve = curve.Trim(parend, parstart);
							curve.Transform(tm);
							curve.Reverse();
						}
						else
						{
							curve = curve.Trim(parend, parstart);
							curve.Reverse();
						}
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Leaves any value with magnitude below 2π unchanged; others are shifted into [0, 2π). For
		/// example 7 becomes 0.717 and -7 becomes 5.566, while -3 stays -3.
		/// </summary>
		double ShiftRadians(double parameter)
		{
			if (Math.Abs(parameter) < ggBasic.TWOPI) return parameter;
			int cnt = (int)Math.Floor(parameter / ggBasic.TWOPI);
			return parameter - cnt * ggBasic.TWOPI;
		}
		/// <summary>
		/// Succeeds only for a circle basis. tol2 turns the distance tolerance into an angle, since
		/// arc length is r·θ: tol 0.001 on radius 2 gives 0.0005 rad. c is the circle's point at
		/// parameter 0. Parameter trims are used when either point is missing or PARAMETER is
		/// preferred.
		/// </summary>
		internal bool TryGetArc(out Arc arc, double tol)
		{
			double anglefactor = Database.ScaleAngle();
			if (BasisCurve is IfcCircle ic && ic != null)
			{
				double tol2 = tol / ic.Radius;
				double parstart = mTrim1.ParameterValue, parend = mTrim2.ParameterValue;
				IfcCartesianPoint cpStart = mTrim1.CartesianPoint, cpEnd = mTrim2.CartesianPoint;
				Point3d pStart = cpStart == null ? Point3d.Unset : cpStart.Location, pEnd = cpEnd == null ? Point3d.Unset : cpEnd.Location;
				Point3d c = ic.PointAtParameter(0);
				if(!(pStart.IsValid && pEnd.IsValid) || mMasterRepresentation == IfcTrimmingPreference.PARAMETER)
				{
					parstart = ShiftRadians(parstart * anglefactor);
					parend = ShiftRadians(parend * anglefactor);
					// Trims (2π, 0), (0, 2π) or (0, 0) all mean the whole circle.
					if (Math.Abs(parstart - ggBasic.TWOPI) < tol2 && Math.Abs(parend) < tol2)
					{
						arc = new Arc(ic.Circle, ggBasic.TWOPI);
						return true;
					}
					if (Math.Abs(parend - ggBasic.TWOPI) < tol2 && Math.Abs(parstart) < tol2)
					{
						arc = new Arc(ic.Circle, ggBasic.TWOPI);
						return true;
					}
					if (Math.Abs(parstart) < tol2 && Math.Abs(parend) < tol2)
					{ 
						arc = new Arc(ic.Circle, ggBasic.TWOPI);
						return true;
					}
					if (Math.Abs(parstart) < tol2 && parend > tol2)
					{
						if(mSenseAgreement)
							arc = new Arc(ic.Circle, new Interval(0, parend));
						else
						{
							Circle circle = ic.Circle;
							circle.Reverse();
							arc = new Arc(circle, new Interval(0, ggBasic.TWOPI - parend));
						}
					}
					else
					{
						// The midpoint picks which side of the circle the arc takes. When the arc
						// must pass parameter 0, c is used. For start π/2, end π and a false
						// sense, the clockwise path passes 0, so the midpoint is c.
						Point3d midpoint = Point3d.Unset;
						if (Math.Abs(parend) < tol2 && parstart > tol2)
							midpoint = ic.PointAtParameter(mSenseAgreement ? (ggBasic.TWOPI + parstart) / 2 : parstart / 2);
						else if(parstart < parend)
							midpoint = mSenseAgreement ? ic.PointAtParameter((parstart + parend) / 2) : c;
						else
							midpoint = mSenseAgreement ? c : ic.PointAtParameter((parstart + parend) / 2);
						arc = new Arc(ic.PointAtParameter(parstart), midpoint, ic.PointAtParameter(parend));
					}

					return true;
				}
				// Point trims: if both points sit at parameter 0 the result is the full circle,
				// with its radius taken from the distance of the start point to the plane origin.
				if (pStart.DistanceTo(c) < tol && pEnd.DistanceTo(c) < tol)
				{
					Plane plane = ic.Plane();
					arc = new Arc(plane, plane.Origin.DistanceTo(pStart), ggBasic.TWOPI);
					return true;
				}
				Circle circStart = ic.Circle;
				// When one parameter is zero, the other is found from its point on the circle. The
				// midpoint is taken halfway along the span the sense selects: end at π/2 with a
				// true sense gives π/4.
				if(!double.IsNaN(parstart) && !double.IsNaN(parend) )
				{
					if (Math.Abs(parstart) < tol2 && parend > tol2)
					{
						circStart.ClosestParameter(pEnd, out parend);
						arc = new Arc(pStart, ic.PointAtParameter(mSenseAgreement ? parend / 2 : (parend + ggBasic.TWOPI) / 2), pEnd);
						return true;
					}
					if (Math.Abs(parend) < tol2 && parstart > tol2)
					{
						circStart.ClosestParameter(pStart, out parstart);
						arc = new Arc(pStart, ic.PointAtParameter(mSenseAgreement ? (parstart + ggBasic.TWOPI) / 2 : parstart / 2), pEnd);
						return true;
					}
				}
				// General case: both parameters come from the points. The midpoint is chosen the
				// same way as on the parameter path, with spans that pass parameter 0 wrapped
				// through 2π.
				circStart.ClosestParameter(pStart, out parstart);
				circStart.ClosestParameter(pEnd, out parend);
				Point3d midPoint = Point3d.Unset;
				if (pStart.DistanceTo(c) < tol)
					midPoint = ic.PointAtParameter(mSenseAgreement ? parend / 2 : (ggBasic.TWOPI + parend) / 2);
				else if (pEnd.DistanceTo(c) < tol)
					midPoint = ic.PointAtParameter(mSenseAgreement ? (ggBasic.TWOPI + parstart) / 2 : parstart / 2);
				else if (parstart < parend)
					midPoint = ic.PointAtParameter(mSenseAgreement ? (parstart + parend) / 2 : (parend + ggBasic.TWOPI) / 2);
				else
					midPoint = ic.PointAtParameter(mSenseAgreement ? (parstart + ggBasic.TWOPI) / 2 : (parstart + parend) / 2);

				arc = new Arc(pStart, midPoint, pEnd);
				return true;
			}
			arc = default(Arc);
			return false;
		}
		/// <summary>
		/// Tries specialised builders first: a polynomial basis with the raw trims, then a circle
		/// arc, then an ellipse. Those results already follow the sense and are returned directly.
		/// Only the general path below ends with the reversal for a false sense.
		/// </summary>
		internal override Curve ToCurve(double tol)
		{
			if(BasisCurve is IfcPolynomialCurve ipc && ipc != null)
				return ipc.ToCurve(mTrim1.ParameterValue, mTrim2.ParameterValue, tol);
			
			if (TryGetArc(out Arc arc, tol))
				return new ArcCurve(arc);

			Curve curve = null;
			if (TryGetEllipseCurve(out curve, Database.Tolerance))
				return curve;

			IfcCurve bcrv = BasisCurve;
			if(mMasterRepresentation == IfcTrimmingPreference.CARTESIAN)
			{
				IfcCartesianPoint ic1 = mTrim1.CartesianPoint, ic2 = mTrim2.CartesianPoint;
				if (ic1 != null && ic2 != null)
				{
					Point3d c1 = ic1.Location, c2 = ic2.Location;
					// Without parameters, a line basis is cut between the projections of the trim
					// points onto the unbounded line. Other bases are trimmed at the points'
					// closest parameters, when both are found.
					if (double.IsNaN(mTrim1.ParameterValue) || double.IsNaN(mTrim2.ParameterValue))
					{
						if(bcrv is IfcLine line)
						{
							Line l = line.Line();
							curve = new LineCurve(l.ClosestPoint(c1, false), l.ClosestPoint(c2, false)); 
						}
						if(curve == null)
						{
							curve = bcrv.ToCurve(tol);
							if (curve.ClosestPoint(c1, out double par1) && curve.ClosestPoint(c2, out double par2))
								curve = curve.Trim(par1, par2);
						}
					}
					else
					{
						// With both parameters present, the basis is cut by parameter and its ends
						// are moved onto the trim points, so the ends match the stored points
						// exactly.
						curve = bcrv.ToCurve(mTrim1.ParameterValue, mTrim2.ParameterValue, tol);
						curve.SetStartPoint(c1);
						curve.SetEndPoint(c2);
					}
				}
			}
			// Fallback when no point trim applied: the whole basis when a parameter is missing,
			// otherwise the basis cut by the two parameters.
			if (curve == null)
			{ 
				if (double.IsNaN(mTrim1.ParameterValue) || double.IsNaN(mTrim2.ParameterValue))
					curve = bcrv.ToCurve(tol);
				else
					curve = bcrv.ToCurve(mTrim1.ParameterValue, mTrim2.ParameterValue, tol);
			}
			if(!mSenseAgreement)
				curve.Reverse();
			return curve;
		}
		/// <summary>
		/// If the requested range matches this curve's own trims within tol, the full trimmed
		/// result is returned, sense included. Any other range is cut straight from the basis,
		/// ignoring trims and sense.
		/// </summary>
		internal override Curve ToCurve(double start, double end, double tol)
		{
			double deltastart = Math.Abs(start - mTrim1.ParameterValue), deltaend = Math.Abs(end - mTrim2.ParameterValue);
			if(deltastart < tol && deltaend < tol)
				return ToCurve(tol);
			IfcCurve crv = BasisCurve;
			if (crv == null) return null;
			return crv.ToCurve(start, end, tol);
		}
		/// <summary>
		/// The trim parameters form the domain when PARAMETER is preferred, or when both exist and
		/// differ. Otherwise the base domain is used.
		/// </summary>
		internal override Interval GetDomain()
		{
			if (mMasterRepresentation == IfcTrimmingPreference.PARAMETER || (!double.IsNaN(mTrim1.ParameterValue) && !double.IsNaN(mTrim2.ParameterValue) && mTrim1.ParameterValue != mTrim2.ParameterValue))
				return new Interval(mTrim1.ParameterValue, mTrim2.ParameterValue);
			return base.GetDomain();
		}
		/// <summary>
		/// A parameter within the database tolerance of a trim returns that trim's stored point,
		/// when present, rather than an evaluated one; Trim1 is checked first.
		/// </summary>
		internal override Point3d PointAtParameter(double t)
		{
			double tol = Database.Tolerance;
			if(System.Math.Abs( t - mTrim1.ParameterValue) < tol)
			{
				if (mTrim1.CartesianPoint != null)
					return mTrim1.CartesianPoint.Location;
			}
			if (System.Math.Abs( t - mTrim2.ParameterValue) < tol)
			{
				if (mTrim2.CartesianPoint != null)
					return mTrim2.CartesianPoint.Location;
			}
			return base.PointAtParameter(t);
		}
		/// <summary>
		/// The box is taken from the curve ToCurve builds; an empty box is returned when none can
		/// be built.
		/// </summary>
		public override BoundingBox GetBoundingBox(bool accurate, double tol)
		{
			Curve curve = ToCurve(tol);
			if (curve == null) return BoundingBox.Empty;
			return curve.GetBoundingBox(accurate);
		}
		/// <summary>
		/// Only the basis curve receives the transform.
		/// </summary>
		internal override void ApplyTransform(double tol)
		{
			BasisCurve.ApplyTransform(tol);
		}
		/// <summary>
		/// Uses the built curve when one exists, otherwise asks the basis.
		/// </summary>
		internal override bool IsClosed()
		{
			Curve curve = ToCurve(Database.Tolerance);
			if (curve != null)
				return curve.IsClosed;
			return BasisCurve.IsClosed();
		}
	}
}
