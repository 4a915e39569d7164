/*
 * Holds the IFC resource entities for profiles, profile property sets, materials and external
 * references. Most of them describe their STEP attributes by passing fields, in attribute order,
 * to an AttributeVisitor, and subclasses call the base first so that inherited attributes come
 * first. Measure values are written inline as their own type name wrapping a number. Property sets
 * and reference relationships link themselves back to the objects they describe through Relate,
 * which fills HasProperties and HasExternalReference. A profile's bounding box comes from an
 * outline polyline that a subclass may supply. The material helpers build property sets and report
 * each new entity's StepId into a caller's list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;
using ZenviNia.Structure;
using ZenviNia.Structure.Props;

namespace ZenviNia.Ifc
{
	// Values written inline, "IFCAREAMEASURE(0.01)".
	public interface IfcValue : IStepValue
	{
		/// <summary>
		/// The number as text, without the type wrapper that ToSTEP adds.
		/// </summary>
		string ValueString { get; }
	}
	[Serializable]
	public abstract class IfcMeasureValue : IfcValue
	{
		/// <summary>
		/// Set by the value constructor or by ParseSTEP. The parameterless constructors leave it at
		/// 0.
		/// </summary>
		internal double mMeasure;
		public double Measure { get { return mMeasure; } }
		/// <summary>
		/// Uses the invariant culture, so a machine whose locale uses a decimal comma still gives
		/// "0.01" for 0.01 rather than "0,01".
		/// </summary>
		public string ValueString { get { return mMeasure.ToString(CultureInfo.InvariantCulture); } }
		protected IfcMeasureValue() { }
		protected IfcMeasureValue(double value) { mMeasure = value; }
		/// <summary>
		/// The keyword comes from the runtime type name, upper-cased. An IfcAreaMeasure holding
		/// 0.01 writes "IFCAREAMEASURE(" plus the ParserSTEP form of 0.01 plus ")". Renaming a
		/// subclass therefore changes the STEP text it writes.
		/// </summary>
		public string ToSTEP() { return GetType().Name.ToUpperInvariant() + "(" + ParserSTEP.DoubleToString(mMeasure) + ")"; }
		public void ParseSTEP(string field, IDictionary<int, BaseClassIfc> entities) { mMeasure = ParserSTEP.ParseDouble(field); }
	}
	/// <summary>
	/// Every measure type below has the same two constructors and differs only by its class name,
	/// which ToSTEP turns into the STEP keyword. A new measure kind needs only a subclass named
	/// after its IFC type.
	/// </summary>
	[Serializable] public class IfcLengthMeasure : IfcMeasureValue { internal IfcLengthMeasure() { } public IfcLengthMeasure(double v) : base(v) { } }
	[Serializable] public class IfcAreaMeasure : IfcMeasureValue { internal IfcAreaMeasure() { } public IfcAreaMeasure(double v) : base(v) { } }
	[Serializable] public class IfcMomentOfInertiaMeasure : IfcMeasureValue { internal IfcMomentOfInertiaMeasure() { } public IfcMomentOfInertiaMeasure(double v) : base(v) { } }
	[Serializable] public class IfcMassPerLengthMeasure : IfcMeasureValue { internal IfcMassPerLengthMeasure() { } public IfcMassPerLengthMeasure(double v) : base(v) { } }
	[Serializable] public class IfcLinearStiffnessMeasure : IfcMeasureValue { internal IfcLinearStiffnessMeasure() { } public IfcLinearStiffnessMeasure(double v) : base(v) { } }
	[Serializable] public class IfcRotationalStiffnessMeasure : IfcMeasureValue { internal IfcRotationalStiffnessMeasure() { } public IfcRotationalStiffnessMeasure(double v) : base(v) { } }
	[Serializable] public class IfcModulusOfElasticityMeasure : IfcMeasureValue { internal IfcModulusOfElasticityMeasure() { } public IfcModulusOfElasticityMeasure(double v) : base(v) { } }
	[Serializable] public class IfcPositiveRatioMeasure : IfcMeasureValue { internal IfcPositiveRatioMeasure() { } public IfcPositiveRatioMeasure(double v) : base(v) { } }
	[Serializable] public class IfcThermalExpansionCoefficientMeasure : IfcMeasureValue { internal IfcThermalExpansionCoefficientMeasure() { } public IfcThermalExpansionCoefficientMeasure(double v) : base(v) { } }
	[Serializable] public class IfcMassDensityMeasure : IfcMeasureValue { internal IfcMassDensityMeasure() { } public IfcMassDensityMeasure(double v) : base(v) { } }
	[Serializable] public class IfcReal : IfcMeasureValue { internal IfcReal() { } public IfcReal(double v) : base(v) { } }

	// Properties
	[Serializable]
	public abstract class IfcProperty : BaseClassIfc
	{
		internal string mName, mDescription;
		public string Name { get { return mName; } set { mName = value; } }
		protected IfcProperty() { }
		protected IfcProperty(DatabaseIfc db, string name) : base(db) { mName = name; }
		/// <summary>
		/// Name is visited before Description, and subclasses append their own attributes after
		/// these two.
		/// </summary>
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); f.F("Description", ref mDescription); }
	}
	[Serializable]
	public class IfcPropertySingleValue : IfcProperty
	{
		/// <summary>
		/// May hold any IfcValue. IfcProfileProperties.GetValue reads a number only when this is an
		/// IfcMeasureValue.
		/// </summary>
		internal IfcValue mNominalValue;
		/// <summary>
		/// The public constructor leaves the unit null.
		/// </summary>
		internal BaseClassIfc mUnit;
		public IfcValue NominalValue { get { return mNominalValue; } set { mNominalValue = value; } }
		internal IfcPropertySingleValue() { }
		public IfcPropertySingleValue(DatabaseIfc db, string name, IfcValue value) : base(db, name) { mNominalValue = value; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("NominalValue", ref mNominalValue); f.F("Unit", ref mUnit); }
	}
	// Properties of a profile: a named set of single values.
	[Serializable]
	public class IfcProfileProperties : BaseClassIfc
	{
		internal string mName, mDescription;
		/// <summary>
		/// Starts empty rather than null, so Add and the lookups below can run straight after
		/// construction.
		/// </summary>
		internal SET<IfcProperty> mProperties = new SET<IfcProperty>();
		internal IfcProfileDef mProfileDefinition;
		public string Name { get { return mName; } set { mName = value; } }
		/// <summary>
		/// Builds a new dictionary on each call and skips null entries and entries without a name.
		/// Names are grouped case-sensitively and the first entry of each group wins. With entries
		/// "Area", "Area" and "area" the result has two keys, and "Area" maps to the earlier entry.
		/// </summary>
		public Dictionary<string, IfcProperty> Properties { get { return mProperties.Where(x => x?.Name != null).GroupBy(x => x.Name).ToDictionary(x => x.Key, x => x.First()); } }
		/// <summary>
		/// Matches names case-insensitively and returns the first match in set order, or null.
		/// ["AREA"] finds a property named "area". Unlike Properties, it can therefore merge names
		/// that differ only by case.
		/// </summary>
		public IfcProperty this[string name] { get { return mProperties.FirstOrDefault(x => x != null && string.Compare(x.Name, name, true) == 0); } }
		internal IfcProfileProperties() { }
		/// <summary>
		/// The profile must not be null, because its Database is read before the body runs. Relate
		/// then registers this set on the profile.
		/// </summary>
		public IfcProfileProperties(string name, IfcProfileDef profile) : base(profile.Database)
		{
			mName = name;
			mProfileDefinition = profile;
			Relate();
		}
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("Properties", ref mProperties); f.F("ProfileDefinition", ref mProfileDefinition); }
		/// <summary>
		/// The Contains check keeps the profile's HasProperties free of duplicates if Relate runs
		/// again for the same object.
		/// </summary>
		internal override void Relate() { if (mProfileDefinition != null && !mProfileDefinition.mHasProperties.Contains(this)) mProfileDefinition.mHasProperties.Add(this); }
		protected void SetValue(string name, IfcValue value)
		{
			// If the name matches a property that is not a single value, the cast gives null and a
			// second property with the same name is added instead of replacing the first.
			IfcPropertySingleValue p = this[name] as IfcPropertySingleValue;
			// The first call for a name creates the property. Later calls only swap its nominal
			// value, so the count of properties stays the same.
			if (p == null) mProperties.Add(new IfcPropertySingleValue(mDatabase, name, value));
			else p.NominalValue = value;
		}
		/// <summary>
		/// Returns NaN when the name is missing, when the property is not a single value, or when
		/// its value is not a measure, so callers must test with double.IsNaN rather than compare
		/// to 0.
		/// </summary>
		protected double GetValue(string name) { return (this[name] as IfcPropertySingleValue)?.NominalValue is IfcMeasureValue m ? m.Measure : double.NaN; }
	}
	// The mechanical properties of a profile as the Pset_ProfileMechanical property set (IFC4).
	[Serializable]
	public class Pset_ProfileMechanical : IfcProfileProperties
	{
		internal Pset_ProfileMechanical() { }
		public Pset_ProfileMechanical(IfcProfileDef profile) : base("Pset_ProfileMechanical", profile) { }
		/// <summary>
		/// Written under the generic profile-properties keyword. The set is told apart only by its
		/// Name.
		/// </summary>
		public override string StepClassName { get { return "IFCPROFILEPROPERTIES"; } }
		/// <summary>
		/// Each property reads and writes one named single value. A new set returns NaN here.
		/// Setting 12.5 adds a "MassPerLength" entry, and setting it again replaces that entry's
		/// value.
		/// </summary>
		public double MassPerLength { get { return GetValue("MassPerLength"); } set { SetValue("MassPerLength", new IfcMassPerLengthMeasure(value)); } }
		public double CrossSectionArea { get { return GetValue("CrossSectionArea"); } set { SetValue("CrossSectionArea", new IfcAreaMeasure(value)); } }
		public double MomentOfInertiaY { get { return GetValue("MomentOfInertiaY"); } set { SetValue("MomentOfInertiaY", new IfcMomentOfInertiaMeasure(value)); } }
		public double MomentOfInertiaZ { get { return GetValue("MomentOfInertiaZ"); } set { SetValue("MomentOfInertiaZ", new IfcMomentOfInertiaMeasure(value)); } }
		/// <summary>
		/// Stored as a moment-of-inertia measure, the same value type as the two moments above.
		/// </summary>
		public double TorsionalConstantX { get { return GetValue("TorsionalConstantX"); } set { SetValue("TorsionalConstantX", new IfcMomentOfInertiaMeasure(value)); } }
		public double ShearAreaY { get { return GetValue("ShearAreaY"); } set { SetValue("ShearAreaY", new IfcAreaMeasure(value)); } }
		public double ShearAreaZ { get { return GetValue("ShearAreaZ"); } set { SetValue("ShearAreaZ", new IfcAreaMeasure(value)); } }
	}
	// The IFC2x3 entity holding the structural properties of a profile as attributes.
	[Serializable]
	public class IfcStructuralProfileProperties : IfcProfileProperties
	{
		/// <summary>
		/// These are plain fields, not entries in the inherited mProperties set. Each starts as NaN
		/// until it is assigned or read in.
		/// </summary>
		internal double mMassPerLength = double.NaN, mThickness = double.NaN, mPerimeter = double.NaN, mMinimumPlateThickness = double.NaN, mMaximumPlateThickness = double.NaN, mCrossSectionArea = double.NaN;
		internal double mTorsionalConstantX = double.NaN, mMomentOfInertiaYZ = double.NaN, mMomentOfInertiaY = double.NaN, mMomentOfInertiaZ = double.NaN, mWarpingConstant = double.NaN;
		internal double mShearCentreZ = double.NaN, mShearCentreY = double.NaN, mShearDeformationAreaZ = double.NaN, mShearDeformationAreaY = double.NaN;
		internal double mMaximumSectionModulusY = double.NaN, mMinimumSectionModulusY = double.NaN, mMaximumSectionModulusZ = double.NaN, mMinimumSectionModulusZ = double.NaN;
		internal double mTorsionalSectionModulus = double.NaN, mCentreOfGravityInX = double.NaN, mCentreOfGravityInY = double.NaN;
		public double CrossSectionArea { get { return mCrossSectionArea; } set { mCrossSectionArea = value; } }
		public double MomentOfInertiaY { get { return mMomentOfInertiaY; } set { mMomentOfInertiaY = value; } }
		public double MomentOfInertiaZ { get { return mMomentOfInertiaZ; } set { mMomentOfInertiaZ = value; } }
		public double TorsionalConstantX { get { return mTorsionalConstantX; } set { mTorsionalConstantX = value; } }
		public double ShearDeformationAreaY { get { return mShearDeformationAreaY; } set { mShearDeformationAreaY = value; } }
		public double ShearDeformationAreaZ { get { return mShearDeformationAreaZ; } set { mShearDeformationAreaZ = value; } }
		internal IfcStructuralProfileProperties() { }
		/// <summary>
		/// Passes a null name, so ProfileName stays null unless Name is set later.
		/// </summary>
		public IfcStructuralProfileProperties(IfcProfileDef profile) : base(null, profile) { }
		protected override void Attributes(AttributeVisitor f)
		{
			// Does not call the base visitor, so the base Name, Description, Properties,
			// ProfileDefinition order is replaced by this entity's own sequence. The inherited
			// name goes out as ProfileName, and mMassPerLength is visited under the name
			// PhysicalWeight.
			f.F("ProfileName", ref mName); f.F("ProfileDefinition", ref mProfileDefinition);
			f.F("PhysicalWeight", ref mMassPerLength); f.F("Perimeter", ref mPerimeter); f.F("MinimumPlateThickness", ref mMinimumPlateThickness); f.F("MaximumPlateThickness", ref mMaximumPlateThickness);
			f.F("CrossSectionArea", ref mCrossSectionArea); f.F("TorsionalConstantX", ref mTorsionalConstantX); f.F("MomentOfInertiaYZ", ref mMomentOfInertiaYZ);
			f.F("MomentOfInertiaY", ref mMomentOfInertiaY); f.F("MomentOfInertiaZ", ref mMomentOfInertiaZ); f.F("WarpingConstant", ref mWarpingConstant);
			f.F("ShearCentreZ", ref mShearCentreZ); f.F("ShearCentreY", ref mShearCentreY); f.F("ShearDeformationAreaZ", ref mShearDeformationAreaZ); f.F("ShearDeformationAreaY", ref mShearDeformationAreaY);
			f.F("MaximumSectionModulusY", ref mMaximumSectionModulusY); f.F("MinimumSectionModulusY", ref mMinimumSectionModulusY); f.F("MaximumSectionModulusZ", ref mMaximumSectionModulusZ);
			f.F("MinimumSectionModulusZ", ref mMinimumSectionModulusZ); f.F("TorsionalSectionModulus", ref mTorsionalSectionModulus); f.F("CentreOfGravityInX", ref mCentreOfGravityInX); f.F("CentreOfGravityInY", ref mCentreOfGravityInY);
		}
	}

	// Profiles
	[Serializable]
	public partial class IfcProfileDef : BaseClassIfc, IfcResourceObjectSelect
	{
		/// <summary>
		/// New profiles default to AREA. The value is overwritten when the attribute is read in.
		/// </summary>
		internal IfcProfileTypeEnum mProfileType = IfcProfileTypeEnum.AREA;
		internal string mProfileName;
		/// <summary>
		/// The back-link lists are filled by IfcProfileProperties.Relate and
		/// IfcExternalReferenceRelationship.Relate. Attributes does not visit them.
		/// </summary>
		internal List<IfcProfileProperties> mHasProperties = new List<IfcProfileProperties>();
		internal List<IfcExternalReferenceRelationship> mHasExternalReference = new List<IfcExternalReferenceRelationship>();
		public string Name { get { return mProfileName; } set { mProfileName = value; } }
		public List<IfcProfileProperties> HasProperties { get { return mHasProperties; } }
		public List<IfcExternalReferenceRelationship> HasExternalReference { get { return mHasExternalReference; } }
		internal IfcProfileDef() { }
		public IfcProfileDef(DatabaseIfc db, string name) : base(db) { mProfileName = name; }
		/// <summary>
		/// When a list is given, the new StepId is appended so that the caller can collect the
		/// entities it created. A null list is allowed.
		/// </summary>
		protected IfcProfileDef(DatabaseIfc db, List<int> entities) : base(db) { entities?.Add(StepId); }
		protected IfcProfileDef(DatabaseIfc db, IfcProfileDef p, DuplicateOptions options) : base(db, p, options) { }
		protected override void Attributes(AttributeVisitor f) { f.F("ProfileType", ref mProfileType); f.F("ProfileName", ref mProfileName); }
		/// <summary>
		/// The outline comes from calcPerimeter. When there is none, the result is
		/// BoundingBox.Empty, and the transform is never applied.
		/// </summary>
		internal virtual BoundingBox GetBoundingBox(bool accurate, Transform xForm, double tol)
		{
			Curve c = calcPerimeter(accurate, tol);
			if (c == null) return BoundingBox.Empty;
			// The box is taken from the outline in its own coordinates. Only after that is xForm
			// applied.
			BoundingBox bb = c.GetBoundingBox(true);
			// Transforming an axis-aligned box gives an axis-aligned box around its moved corners.
			// Under a rotation this can be larger than the box of the rotated outline.
			bb.Transform(xForm);
			return bb;
		}
		internal virtual void ImproveDefault() { }
		/// <summary>
		/// Wraps the polyline from Polyline in a curve. It gives null when Polyline does, which
		/// GetBoundingBox turns into an empty box.
		/// </summary>
		protected virtual Curve calcPerimeter(bool precise, double tol) { Polyline p = Polyline(precise, tol); return p == null ? null : new PolylineCurve(p); }
		/// <summary>
		/// The default has no outline. A profile kind that does not override this therefore reports
		/// an empty bounding box.
		/// </summary>
		protected virtual Polyline Polyline(bool accurate, double tol) { return null; }
	}
	public interface IfcResourceObjectSelect { }
	[Serializable]
	public abstract class IfcParameterizedProfileDef : IfcProfileDef
	{
		/// <summary>
		/// The 2D placement of the parameterized shape. Polyline below builds the outline about the
		/// origin without reading it.
		/// </summary>
		internal IfcAxis2Placement2D mPosition;
		public IfcAxis2Placement2D Position { get { return mPosition; } set { mPosition = value; } }
		protected IfcParameterizedProfileDef() { }
		protected IfcParameterizedProfileDef(DatabaseIfc db, string name) : base(db, name) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Position", ref mPosition); }
	}
	[Serializable]
	public class IfcRectangleProfileDef : IfcParameterizedProfileDef
	{
		internal double mXDim, mYDim;
		internal IfcRectangleProfileDef() { }
		public IfcRectangleProfileDef(DatabaseIfc db, string name, double xDim, double yDim) : base(db, name) { mXDim = xDim; mYDim = yDim; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("XDim", ref mXDim); f.F("YDim", ref mYDim); }
		/// <summary>
		/// A closed five-point loop centred on the origin. The accuracy flag and the tolerance are
		/// not read. XDim 0.3 and YDim 0.5 give corners at (±0.15, ±0.25), with the first point
		/// repeated to close the loop. Rounded and hollow rectangles inherit this outline, which
		/// also bounds them.
		/// </summary>
		protected override Polyline Polyline(bool accurate, double tol)
		{
			double x = mXDim / 2, y = mYDim / 2;
			return new Polyline(new List<Point3d>() { new Point3d(-x, -y, 0), new Point3d(x, -y, 0), new Point3d(x, y, 0), new Point3d(-x, y, 0), new Point3d(-x, -y, 0) });
		}
	}
	[Serializable]
	public class IfcRoundedRectangleProfileDef : IfcRectangleProfileDef
	{
		internal double mRoundingRadius;
		internal IfcRoundedRectangleProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RoundingRadius", ref mRoundingRadius); }
	}
	[Serializable]
	public class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
	{
		/// <summary>
		/// The fillet radii start as NaN, while the wall thickness starts at 0.
		/// </summary>
		internal double mWallThickness, mInnerFilletRadius = double.NaN, mOuterFilletRadius = double.NaN;
		internal IfcRectangleHollowProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("WallThickness", ref mWallThickness); f.F("InnerFilletRadius", ref mInnerFilletRadius); f.F("OuterFilletRadius", ref mOuterFilletRadius); }
	}
	[Serializable]
	public class IfcTrapeziumProfileDef : IfcParameterizedProfileDef
	{
		internal double mBottomXDim, mTopXDim, mYDim, mTopXOffset;
		internal IfcTrapeziumProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("BottomXDim", ref mBottomXDim); f.F("TopXDim", ref mTopXDim); f.F("YDim", ref mYDim); f.F("TopXOffset", ref mTopXOffset); }
	}
	[Serializable]
	public class IfcCircleProfileDef : IfcParameterizedProfileDef
	{
		internal double mRadius;
		internal IfcCircleProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Radius", ref mRadius); }
	}
	[Serializable]
	public class IfcCircleHollowProfileDef : IfcCircleProfileDef
	{
		internal double mWallThickness;
		internal IfcCircleHollowProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("WallThickness", ref mWallThickness); }
	}
	[Serializable]
	public class IfcEllipseProfileDef : IfcParameterizedProfileDef
	{
		internal double mSemiAxis1, mSemiAxis2;
		internal IfcEllipseProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("SemiAxis1", ref mSemiAxis1); f.F("SemiAxis2", ref mSemiAxis2); }
	}
	[Serializable]
	public class IfcIShapeProfileDef : IfcParameterizedProfileDef
	{
		/// <summary>
		/// The three radius and slope fields start as NaN. Of these, the public constructor sets
		/// only the fillet radius.
		/// </summary>
		internal double mOverallWidth, mOverallDepth, mWebThickness, mFlangeThickness, mFilletRadius = double.NaN, mFlangeEdgeRadius = double.NaN, mFlangeSlope = double.NaN;
		internal IfcIShapeProfileDef() { }
		/// <summary>
		/// The arguments take depth before width, while Attributes visits OverallWidth before
		/// OverallDepth. Check the order when calling this constructor.
		/// </summary>
		public IfcIShapeProfileDef(DatabaseIfc db, string name, double depth, double width, double webThickness, double flangeThickness, double filletRadius) : base(db, name)
		{
			mOverallDepth = depth; mOverallWidth = width; mWebThickness = webThickness; mFlangeThickness = flangeThickness; mFilletRadius = filletRadius;
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("OverallWidth", ref mOverallWidth); f.F("OverallDepth", ref mOverallDepth); f.F("WebThickness", ref mWebThickness); f.F("FlangeThickness", ref mFlangeThickness);
			f.F("FilletRadius", ref mFilletRadius); f.F("FlangeEdgeRadius", ref mFlangeEdgeRadius); f.F("FlangeSlope", ref mFlangeSlope);
		}
	}
	[Serializable]
	public class IfcAsymmetricIShapeProfileDef : IfcParameterizedProfileDef
	{
		/// <summary>
		/// The bottom flange sizes start at 0, while the top flange width and the optional radii
		/// and slopes start as NaN.
		/// </summary>
		internal double mBottomFlangeWidth, mOverallDepth, mWebThickness, mBottomFlangeThickness, mBottomFlangeFilletRadius = double.NaN, mTopFlangeWidth = double.NaN;
		internal double mTopFlangeThickness = double.NaN, mTopFlangeFilletRadius = double.NaN, mBottomFlangeEdgeRadius = double.NaN, mBottomFlangeSlope = double.NaN, mTopFlangeEdgeRadius = double.NaN, mTopFlangeSlope = double.NaN;
		public double BottomFlangeEdgeRadius { get { return mBottomFlangeEdgeRadius; } set { mBottomFlangeEdgeRadius = value; } }
		internal IfcAsymmetricIShapeProfileDef() { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("BottomFlangeWidth", ref mBottomFlangeWidth); f.F("OverallDepth", ref mOverallDepth); f.F("WebThickness", ref mWebThickness); f.F("BottomFlangeThickness", ref mBottomFlangeThickness);
			f.F("BottomFlangeFilletRadius", ref mBottomFlangeFilletRadius); f.F("TopFlangeWidth", ref mTopFlangeWidth); f.F("TopFlangeThickness", ref mTopFlangeThickness);
			f.F("TopFlangeFilletRadius", ref mTopFlangeFilletRadius); f.F("BottomFlangeEdgeRadius", ref mBottomFlangeEdgeRadius); f.F("BottomFlangeSlope", ref mBottomFlangeSlope);
			f.F("TopFlangeEdgeRadius", ref mTopFlangeEdgeRadius); f.F("TopFlangeSlope", ref mTopFlangeSlope);
		}
	}
	[Serializable]
	public class IfcLShapeProfileDef : IfcParameterizedProfileDef
	{
		internal double mDepth, mWidth = double.NaN, mThickness, mFilletRadius = double.NaN, mEdgeRadius = double.NaN, mLegSlope = double.NaN;
		internal IfcLShapeProfileDef() { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("Depth", ref mDepth); f.F("Width", ref mWidth); f.F("Thickness", ref mThickness); f.F("FilletRadius", ref mFilletRadius); f.F("EdgeRadius", ref mEdgeRadius); f.F("LegSlope", ref mLegSlope);
		}
	}
	[Serializable]
	public class IfcTShapeProfileDef : IfcParameterizedProfileDef
	{
		internal double mDepth, mFlangeWidth, mWebThickness, mFlangeThickness, mFilletRadius = double.NaN, mFlangeEdgeRadius = double.NaN, mWebEdgeRadius = double.NaN, mWebSlope = double.NaN, mFlangeSlope = double.NaN;
		internal IfcTShapeProfileDef() { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("Depth", ref mDepth); f.F("FlangeWidth", ref mFlangeWidth); f.F("WebThickness", ref mWebThickness); f.F("FlangeThickness", ref mFlangeThickness); f.F("FilletRadius", ref mFilletRadius);
			f.F("FlangeEdgeRadius", ref mFlangeEdgeRadius); f.F("WebEdgeRadius", ref mWebEdgeRadius); f.F("WebSlope", ref mWebSlope); f.F("FlangeSlope", ref mFlangeSlope);
		}
	}
	[Serializable]
	public class IfcUShapeProfileDef : IfcParameterizedProfileDef
	{
		internal double mDepth, mFlangeWidth, mWebThickness, mFlangeThickness, mFilletRadius = double.NaN, mEdgeRadius = double.NaN, mFlangeSlope = double.NaN;
		internal IfcUShapeProfileDef() { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("Depth", ref mDepth); f.F("FlangeWidth", ref mFlangeWidth); f.F("WebThickness", ref mWebThickness); f.F("FlangeThickness", ref mFlangeThickness);
			f.F("FilletRadius", ref mFilletRadius); f.F("EdgeRadius", ref mEdgeRadius); f.F("FlangeSlope", ref mFlangeSlope);
		}
	}
	[Serializable]
	public class IfcZShapeProfileDef : IfcParameterizedProfileDef
	{
		internal double mDepth, mFlangeWidth, mWebThickness, mFlangeThickness, mFilletRadius = double.NaN, mEdgeRadius = double.NaN;
		internal IfcZShapeProfileDef() { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("Depth", ref mDepth); f.F("FlangeWidth", ref mFlangeWidth); f.F("WebThickness", ref mWebThickness); f.F("FlangeThickness", ref mFlangeThickness); f.F("FilletRadius", ref mFilletRadius); f.F("EdgeRadius", ref mEdgeRadius);
		}
	}
	[Serializable]
	public class IfcCShapeProfileDef : IfcParameterizedProfileDef
	{
		/// <summary>
		/// Exposed read-only, so the values come only from the attribute visitor or from internal
		/// code.
		/// </summary>
		internal double mDepth, mWidth, mWallThickness, mGirth, mInternalFilletRadius = double.NaN;
		public double Depth { get { return mDepth; } }
		public double Width { get { return mWidth; } }
		public double WallThickness { get { return mWallThickness; } }
		public double Girth { get { return mGirth; } }
		public double InternalFilletRadius { get { return mInternalFilletRadius; } }
		internal IfcCShapeProfileDef() { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("Depth", ref mDepth); f.F("Width", ref mWidth); f.F("WallThickness", ref mWallThickness); f.F("Girth", ref mGirth); f.F("InternalFilletRadius", ref mInternalFilletRadius);
		}
	}
	[Serializable]
	public class IfcArbitraryOpenProfileDef : IfcProfileDef
	{
		/// <summary>
		/// The open outline of the profile, readable through Curve.
		/// </summary>
		internal IfcBoundedCurve mCurve;
		public IfcBoundedCurve Curve { get { return mCurve; } }
		internal IfcArbitraryOpenProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Curve", ref mCurve); }
	}
	[Serializable]
	public class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef
	{
		internal SET<IfcCurve> mInnerCurves = new SET<IfcCurve>();
		public SET<IfcCurve> InnerCurves { get { return mInnerCurves; } }
		internal IfcArbitraryProfileDefWithVoids() { }
		/// <summary>
		/// The entities list must not be null here, unlike the base profile constructor that
		/// accepts null. Inner curves are copied into the set in the order given.
		/// </summary>
		public IfcArbitraryProfileDefWithVoids(string name, IfcCurve outer, IEnumerable<IfcCurve> inner, List<int> entities) : base(name, outer) { mInnerCurves.AddRange(inner); entities.Add(StepId); }
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// Extends the base STEP string rather than using Attributes.
			string s = base.BuildStringSTEP(release);
			// With no inner curves, the base string is returned unchanged. Otherwise a comma and
			// the STEP form of the curve set are appended as the next field.
			return mInnerCurves.Count == 0 ? s : s + "," + BaseClassIfc.ToStep(mInnerCurves);
		}
		internal override void Parse(string str, ref int pos, ReleaseVersion release, int len, System.Collections.Concurrent.ConcurrentDictionary<int, BaseClassIfc> dictionary)
		{
			// The base parse must run first so that pos points past the outer-curve fields when
			// the link list is read.
			base.Parse(str, ref pos, release, len, dictionary);
			// Each id is looked up in the dictionary of parsed entities. An id that is absent, or
			// an entity that is not an IfcCurve, maps to null instead of throwing.
			mInnerCurves.AddRange(ParserSTEP.StripListLink(str, ref pos, len).Select(x => dictionary.TryGetValue(x, out BaseClassIfc c) ? c as IfcCurve : null));
		}
	}
	[Serializable]
	public class IfcDerivedProfileDef : IfcProfileDef
	{
		/// <summary>
		/// The parent profile is referenced, and the operator describes how this profile is placed
		/// relative to it.
		/// </summary>
		internal IfcProfileDef mParentProfile;
		internal IfcCartesianTransformationOperator2D mOperator;
		internal string mLabel;
		public IfcProfileDef ParentProfile { get { return mParentProfile; } }
		public IfcCartesianTransformationOperator2D Operator { get { return mOperator; } }
		internal IfcDerivedProfileDef() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ParentProfile", ref mParentProfile); f.F("Operator", ref mOperator); f.F("Label", ref mLabel); }
	}

	// Materials
	public interface IfcMaterialSelect { }
	public interface IfcStyleAssignmentSelect { }
	[Serializable]
	public abstract class IfcMaterialDefinition : BaseClassIfc, IfcMaterialSelect
	{
		protected IfcMaterialDefinition() { }
		protected IfcMaterialDefinition(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public class IfcMaterial : IfcMaterialDefinition
	{
		internal string mName, mDescription, mCategory;
		/// <summary>
		/// Left out of .NET serialization and not visited in Attributes, so it is never written
		/// out.
		/// </summary>
		[NonSerialized] internal StructMaterial mStructMaterial;
		public string Name { get { return mName; } set { mName = value; } }
		public string Description { get { return mDescription; } set { mDescription = value; } }
		public string Category { get { return mCategory; } set { mCategory = value; } }
		internal IfcMaterial() { }
		public IfcMaterial(DatabaseIfc db, string name) : base(db) { mName = name; }
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("Category", ref mCategory); }
		// The mechanical properties as the Pset_MaterialMechanical and Pset_MaterialCommon sets.
		public void SetMechanical(double yieldStress, double youngModulus, double shearModulus, double poissonRatio, double thermalExpansion, double density, List<int> entities)
		{
			// Both property sets point back to this material through their constructor. The
			// material keeps no list of them, so the StepIds added to entities at the end are how
			// the caller learns of them.
			IfcMaterialProperties mech = new IfcMaterialProperties("Pset_MaterialMechanical", this);
			// Young's modulus, shear modulus, Poisson's ratio and thermal expansion are always
			// added, even when they are 0.
			mech.Add("YoungModulus", new IfcModulusOfElasticityMeasure(youngModulus));
			mech.Add("ShearModulus", new IfcModulusOfElasticityMeasure(shearModulus));
			mech.Add("PoissonRatio", new IfcPositiveRatioMeasure(poissonRatio));
			mech.Add("ThermalExpansionCoefficient", new IfcThermalExpansionCoefficientMeasure(thermalExpansion));
			// The yield stress is added only when it is positive, so a yieldStress of 0 leaves the
			// mechanical set with four properties instead of five. It uses the
			// modulus-of-elasticity value type.
			if (yieldStress > 0) mech.Add("YieldStress", new IfcModulusOfElasticityMeasure(yieldStress));
			IfcMaterialProperties common = new IfcMaterialProperties("Pset_MaterialCommon", this);
			common.Add("MassDensity", new IfcMassDensityMeasure(density));
			// The mechanical set's id is added first and the common set's id second. The list must
			// not be null.
			entities.Add(mech.StepId);
			entities.Add(common.StepId);
		}
	}
	[Serializable]
	public class IfcMaterialProperties : BaseClassIfc
	{
		internal string mName, mDescription;
		internal SET<IfcProperty> mProperties = new SET<IfcProperty>();
		internal IfcMaterialDefinition mMaterial;
		internal IfcMaterialProperties() { }
		/// <summary>
		/// The material must not be null, because its Database is read. The properties record their
		/// material, but nothing is added to the material itself.
		/// </summary>
		internal IfcMaterialProperties(string name, IfcMaterialDefinition material) : base(material.Database) { mName = name; mMaterial = material; }
		/// <summary>
		/// Always appends. Calling it twice with one name leaves two properties of that name in the
		/// set.
		/// </summary>
		internal void Add(string name, IfcValue value) { mProperties.Add(new IfcPropertySingleValue(mDatabase, name, value)); }
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("Properties", ref mProperties); f.F("Material", ref mMaterial); }
	}
	[Serializable]
	public class IfcMaterialLayer : IfcMaterialDefinition
	{
		internal IfcMaterial mMaterial;
		internal double mLayerThickness;
		internal bool mIsVentilated;
		internal string mName, mDescription, mCategory;
		/// <summary>
		/// Attributes does not visit this field.
		/// </summary>
		internal int mPriority;
		public IfcMaterial Material { get { return mMaterial; } }
		public double LayerThickness { get { return mLayerThickness; } }
		public string Name { get { return mName; } }
		internal IfcMaterialLayer() { }
		public IfcMaterialLayer(DatabaseIfc db, double thickness, string name) : base(db) { mLayerThickness = thickness; mName = name; }
		public IfcMaterialLayer(IfcMaterial material, double thickness, string name) : this(material.Database, thickness, name) { mMaterial = material; }
		// IsVentilated is a LOGICAL; the priority is left unset.
		protected override void Attributes(AttributeVisitor f)
		{
			f.F("Material", ref mMaterial); f.F("LayerThickness", ref mLayerThickness); f.F("IsVentilated", ref mIsVentilated);
			f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("Category", ref mCategory);
		}
	}
	[Serializable]
	public class IfcMaterialLayerSet : IfcMaterialDefinition
	{
		internal LIST<IfcMaterialLayer> mMaterialLayers = new LIST<IfcMaterialLayer>();
		internal string mLayerSetName, mDescription;
		/// <summary>
		/// Held only in memory. It is skipped by .NET serialization and is not a STEP attribute.
		/// </summary>
		[NonSerialized] internal Struct2DProp mProp;
		public LIST<IfcMaterialLayer> MaterialLayers { get { return mMaterialLayers; } }
		public string Name { get { return mLayerSetName; } }
		internal IfcMaterialLayerSet() { }
		/// <summary>
		/// Takes its database from the first layer, which must not be null.
		/// </summary>
		public IfcMaterialLayerSet(IfcMaterialLayer layer, string name) : base(layer.Database) { mMaterialLayers.Add(layer); mLayerSetName = name; }
		protected override void Attributes(AttributeVisitor f) { f.F("MaterialLayers", ref mMaterialLayers); f.F("LayerSetName", ref mLayerSetName); f.F("Description", ref mDescription); }
		// The total thickness and the material of the first layer that has one.
		internal void GetThicknessAndMaterial(out double thickness, out IfcMaterial material)
		{
			// Layers 0.1 thick without a material and 0.2 thick with one give a thickness of 0.3
			// and the second layer's material. An empty set gives 0 and null.
			thickness = mMaterialLayers.Sum(x => x.LayerThickness);
			material = mMaterialLayers.Select(x => x.Material).FirstOrDefault(x => x != null);
		}
	}
	[Serializable]
	public class IfcMaterialLayerSetUsage : IfcMaterialDefinition
	{
		internal IfcMaterialLayerSet mForLayerSet;
		internal IfcLayerSetDirectionEnum mLayerSetDirection;
		internal IfcDirectionSenseEnum mDirectionSense;
		/// <summary>
		/// The reference extent starts as NaN, while the offset from the reference line defaults to
		/// 0.
		/// </summary>
		internal double mOffsetFromReferenceLine, mReferenceExtent = double.NaN;
		internal IfcMaterialLayerSetUsage() { }
		public IfcMaterialLayerSetUsage(IfcMaterialLayerSet set, IfcLayerSetDirectionEnum direction, IfcDirectionSenseEnum sense, double offset) : base(set.Database)
		{
			mForLayerSet = set; mLayerSetDirection = direction; mDirectionSense = sense; mOffsetFromReferenceLine = offset;
		}
		protected override void Attributes(AttributeVisitor f)
		{
			f.F("ForLayerSet", ref mForLayerSet); f.F("LayerSetDirection", ref mLayerSetDirection); f.F("DirectionSense", ref mDirectionSense);
			f.F("OffsetFromReferenceLine", ref mOffsetFromReferenceLine); f.F("ReferenceExtent", ref mReferenceExtent);
		}
		// The total thickness of the layers.
		internal double TotalThickness() { return mForLayerSet == null ? double.NaN : mForLayerSet.MaterialLayers.Sum(x => x.LayerThickness); }
	}
	[Serializable]
	public class IfcMaterialProfile : IfcMaterialDefinition
	{
		internal string mName, mDescription, mCategory;
		internal IfcMaterial mMaterial;
		internal IfcProfileDef mProfile;
		internal int mPriority;
		public string Name { get { return mName; } set { mName = value; } }
		public string Description { get { return mDescription; } set { mDescription = value; } }
		public IfcMaterial Material { get { return mMaterial; } set { mMaterial = value; } }
		public IfcProfileDef Profile { get { return mProfile; } set { mProfile = value; } }
		internal IfcMaterialProfile() { }
		public IfcMaterialProfile(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f)
		{
			// Priority is visited between Profile and Category, so the visit order differs from
			// the field order above.
			f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("Material", ref mMaterial); f.F("Profile", ref mProfile); f.F("Priority", ref mPriority); f.F("Category", ref mCategory);
		}
	}
	[Serializable]
	public class IfcMaterialProfileSet : IfcMaterialDefinition
	{
		internal string mName, mDescription;
		internal LIST<IfcMaterialProfile> mMaterialProfiles = new LIST<IfcMaterialProfile>();
		/// <summary>
		/// Typed as BaseClassIfc, so any entity kind can be assigned to it.
		/// </summary>
		internal BaseClassIfc mCompositeProfile;
		/// <summary>
		/// Attributes does not visit this field.
		/// </summary>
		internal IfcMaterialProfileSet mTaperEnd;
		public LIST<IfcMaterialProfile> MaterialProfiles { get { return mMaterialProfiles; } }
		internal IfcMaterialProfileSet() { }
		public IfcMaterialProfileSet(string name, IfcMaterialProfile profile) : base(profile.Database) { mName = name; mMaterialProfiles.Add(profile); }
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("MaterialProfiles", ref mMaterialProfiles); f.F("CompositeProfile", ref mCompositeProfile); }
		// The first material profile.
		internal IfcMaterialProfile FirstMaterialProfile() { return mMaterialProfiles.FirstOrDefault(); }
	}
	[Serializable]
	public class IfcMaterialProfileSetUsage : IfcMaterialDefinition
	{
		internal IfcMaterialProfileSet mForProfileSet;
		internal int mCardinalPoint;
		internal double mReferenceExtent = double.NaN;
		internal IfcMaterialProfileSetUsage() { }
		/// <summary>
		/// The enum is stored as its integer value, which is what the CardinalPoint attribute then
		/// holds.
		/// </summary>
		public IfcMaterialProfileSetUsage(IfcMaterialProfileSet set, IfcCardinalPointReference point) : base(set.Database) { mForProfileSet = set; mCardinalPoint = (int)point; }
		protected override void Attributes(AttributeVisitor f) { f.F("ForProfileSet", ref mForProfileSet); f.F("CardinalPoint", ref mCardinalPoint); f.F("ReferenceExtent", ref mReferenceExtent); }
	}

	// External references of profiles in a library
	[Serializable]
	public class IfcExternalReference : BaseClassIfc, IfcResourceObjectSelect
	{
		internal string mLocation, mIdentification, mName;
		/// <summary>
		/// Filled by IfcExternalReferenceRelationship.Relate when a relationship lists this
		/// reference among its related objects.
		/// </summary>
		internal List<IfcExternalReferenceRelationship> mHasExternalReference = new List<IfcExternalReferenceRelationship>();
		public string Name { get { return mName; } set { mName = value; } }
		public List<IfcExternalReferenceRelationship> HasExternalReference { get { return mHasExternalReference; } }
		internal IfcExternalReference() { }
		protected override void Attributes(AttributeVisitor f) { f.F("Location", ref mLocation); f.F("Identification", ref mIdentification); f.F("Name", ref mName); }
	}
	[Serializable]
	public class IfcClassificationReference : IfcExternalReference
	{
		/// <summary>
		/// Typed as BaseClassIfc, so the source may be any entity kind.
		/// </summary>
		internal BaseClassIfc mReferencedSource;
		internal string mDescription, mSort;
		public string Sort { get { return mSort; } set { mSort = value; } }
		internal IfcClassificationReference() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ReferencedSource", ref mReferencedSource); f.F("Description", ref mDescription); f.F("Sort", ref mSort); }
	}
	[Serializable]
	public class IfcExternalReferenceRelationship : BaseClassIfc
	{
		internal string mName, mDescription;
		internal IfcExternalReference mRelatingReference;
		internal SET<IfcResourceObjectSelect> mRelatedResourceObjects = new SET<IfcResourceObjectSelect>();
		public IfcExternalReference RelatingReference { get { return mRelatingReference; } }
		internal IfcExternalReferenceRelationship() { }
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); f.F("Description", ref mDescription); f.F("RelatingReference", ref mRelatingReference); f.F("RelatedResourceObjects", ref mRelatedResourceObjects); }
		/// <summary>
		/// Adds this relationship to the back-link list of each related profile or external
		/// reference. Other kinds of related object, and null entries, fall through both checks and
		/// get no link.
		/// </summary>
		internal override void Relate()
		{
			foreach (IfcResourceObjectSelect o in mRelatedResourceObjects)
			{
				// The Contains checks stop a repeated Relate from adding the same relationship
				// twice.
				if (o is IfcProfileDef p && !p.mHasExternalReference.Contains(this)) p.mHasExternalReference.Add(this);
				if (o is IfcExternalReference r && !r.mHasExternalReference.Contains(this)) r.mHasExternalReference.Add(this);
			}
		}
	}
}
