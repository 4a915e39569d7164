/*
 * Models IFC entities as C# classes: rooted objects with a global id, units, project and library
 * contexts, relationships, groups, storeys, built elements and their types. Each class reports its
 * attributes in order through Attributes(AttributeVisitor), and overrides call base first, so
 * inherited attributes always come before the subclass's own. Most relationships are objects that
 * store both ends and call Relate(), which adds the relationship to an inverse list on the object
 * at the other end, checking Contains first so that repeated calls add nothing twice. A built
 * element is created on a host product, which supplies its database and parent placement. The
 * element then gets containment or aggregation, a type relationship, a material usage and shape
 * representations derived from its type's profile or layer set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	// Objects with a GlobalId, and the relationships between them.
	[Serializable]
	public abstract class IfcRoot : BaseClassIfc
	{
		/// <summary>
		/// Each new instance gets a fresh id at construction; the Guid setter can replace it, for
		/// example with an id that was read in.
		/// </summary>
		internal Guid mGlobalId = Guid.NewGuid();
		internal BaseClassIfc mOwnerHistory;
		internal string mName, mDescription;
		public Guid Guid { get { return mGlobalId; } set { mGlobalId = value; } }
		public string Name { get { return mName; } set { mName = value; } }
		public string Description { get { return mDescription; } set { mDescription = value; } }
		protected IfcRoot() { }
		protected IfcRoot(DatabaseIfc db) : base(db) { }
		/// <summary>
		/// The order of the F calls is the order in which the visitor sees the attributes, and
		/// subclasses append after these four.
		/// </summary>
		protected override void Attributes(AttributeVisitor f)
		{
			f.F("GlobalId", ref mGlobalId); f.F("OwnerHistory", ref mOwnerHistory); f.F("Name", ref mName); f.F("Description", ref mDescription);
		}
		public class ConversionRule { public ReleaseVersion Release = ReleaseVersion.IFC4; }
	}
	[Serializable]
	public abstract class IfcObjectDefinition : IfcRoot
	{
		/// <summary>
		/// These four inverse lists are filled only by the relationships' Relate methods and by
		/// IfcGroup. This class adds nothing to Attributes, so none of them is visited.
		/// </summary>
		internal List<IfcRelNests> mIsNestedBy = new List<IfcRelNests>();
		internal List<IfcRelAssociatesMaterial> mHasAssociations = new List<IfcRelAssociatesMaterial>();
		internal List<IfcRelAssignsToGroup> mHasAssignments = new List<IfcRelAssignsToGroup>();
		internal List<IfcRelAggregates> mIsDecomposedBy = new List<IfcRelAggregates>();
		public IEnumerable<IfcRelNests> IsNestedBy { get { return mIsNestedBy; } }
		protected IfcObjectDefinition() { }
		protected IfcObjectDefinition(DatabaseIfc db) : base(db) { }
		// The material associated with this object, if any.
		internal IfcMaterialSelect GetMaterialSelect() { return mHasAssociations.Select(x => x.RelatingMaterial).LastOrDefault(); }
		/// <summary>
		/// A null material is ignored. Each other call creates a new association whose constructor
		/// appends it to mHasAssociations, so GetMaterialSelect's LastOrDefault returns the most
		/// recent material. Earlier associations stay in the list.
		/// </summary>
		internal void SetMaterialSelect(IfcMaterialSelect m)
		{
			if (m != null) new IfcRelAssociatesMaterial(m, this);
		}
		/// <summary>
		/// Each call creates a separate IfcRelAggregates with a single related object. Aggregating
		/// two parts therefore gives two entries in mIsDecomposedBy, not one relationship holding
		/// both parts.
		/// </summary>
		internal void AddAggregated(IfcObjectDefinition o) { new IfcRelAggregates(this, o); }
	}
	[Serializable]
	public abstract class IfcObject : IfcObjectDefinition
	{
		internal string mObjectType;
		public string ObjectType { get { return mObjectType; } set { mObjectType = value; } }
		protected IfcObject() { }
		protected IfcObject(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ObjectType", ref mObjectType); }
	}
	[Serializable]
	public abstract class IfcProduct : IfcObject
	{
		internal IfcObjectPlacement mObjectPlacement;
		internal IfcProductDefinitionShape mRepresentation;
		public IfcObjectPlacement ObjectPlacement { get { return mObjectPlacement; } set { mObjectPlacement = value; } }
		/// <summary>
		/// Setting a shape registers this product in the shape's ShapeOfProduct through Relate. The
		/// ObjectPlacement setter has no such step.
		/// </summary>
		public IfcProductDefinitionShape Representation { get { return mRepresentation; } set { mRepresentation = value; Relate(); } }
		protected IfcProduct() { }
		protected IfcProduct(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ObjectPlacement", ref mObjectPlacement); f.F("Representation", ref mRepresentation); }
		internal override void Relate()
		{
			// The Contains check keeps the product from being listed twice when the same shape is
			// set again or Relate is rerun.
			if (mRepresentation != null && !mRepresentation.ShapeOfProduct.Contains(this))
				mRepresentation.ShapeOfProduct.Add(this);
		}
	}

	// Units
	[Serializable]
	public class IfcUnitAssignment : BaseClassIfc
	{
		public enum Length { Metre, Millimetre, Inch, Foot }
		internal SET<IfcNamedUnit> mUnits = new SET<IfcNamedUnit>();
		internal IfcUnitAssignment() { }
		/// <summary>
		/// Only the length unit depends on the argument. Area, volume and plane angle are always
		/// square metre, cubic metre and radian with no prefix.
		/// </summary>
		internal IfcUnitAssignment(DatabaseIfc db, Length length) : base(db)
		{
			// Metre and millimetre become SI units. Inch and foot become conversion-based units
			// defined as 0.0254 or 0.3048 of an unprefixed metre.
			if (length == Length.Metre || length == Length.Millimetre)
				mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.LENGTHUNIT, length == Length.Millimetre ? IfcSIPrefix.MILLI : IfcSIPrefix.NONE, IfcSIUnitName.METRE));
			else
				mUnits.Add(new IfcConversionBasedUnit(db, IfcUnitEnum.LENGTHUNIT, length == Length.Inch ? "inch" : "foot", length == Length.Inch ? 0.0254 : 0.3048, new IfcSIUnit(db, IfcUnitEnum.LENGTHUNIT, IfcSIPrefix.NONE, IfcSIUnitName.METRE)));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.AREAUNIT, IfcSIPrefix.NONE, IfcSIUnitName.SQUARE_METRE));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.VOLUMEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.CUBIC_METRE));
			mUnits.Add(new IfcSIUnit(db, IfcUnitEnum.PLANEANGLEUNIT, IfcSIPrefix.NONE, IfcSIUnitName.RADIAN));
		}
		protected override void Attributes(AttributeVisitor f) { f.F("Units", ref mUnits); }
		/// <summary>
		/// Returns the first unit of the requested type and skips null entries. It returns null if
		/// no unit of that type was assigned.
		/// </summary>
		public IfcNamedUnit this[IfcUnitEnum type] { get { return mUnits.FirstOrDefault(x => x != null && x.mUnitType == type); } }
		/// <summary>
		/// An absent unit counts as 1, so callers can always multiply. A millimetre assignment
		/// gives 0.001 for LENGTHUNIT, while AREAUNIT always gives 1 here.
		/// </summary>
		public double ScaleSI(IfcUnitEnum type) { IfcNamedUnit u = this[type]; return u == null ? 1 : u.SIFactor; }
	}
	[Serializable]
	public abstract class IfcNamedUnit : BaseClassIfc
	{
		internal BaseClassIfc mDimensions;
		internal IfcUnitEnum mUnitType;
		protected IfcNamedUnit() { }
		protected IfcNamedUnit(DatabaseIfc db, IfcUnitEnum type) : base(db) { mUnitType = type; }
		/// <summary>
		/// The multiplier that converts a value in this unit into the SI base unit.
		/// </summary>
		internal abstract double SIFactor { get; }
		protected override void Attributes(AttributeVisitor f) { f.F("Dimensions", ref mDimensions); f.F("UnitType", ref mUnitType); }
	}
	[Serializable]
	public class IfcSIUnit : IfcNamedUnit
	{
		internal IfcSIPrefix mPrefix;
		internal IfcSIUnitName mName;
		internal IfcSIUnit() { }
		internal IfcSIUnit(DatabaseIfc db, IfcUnitEnum type, IfcSIPrefix prefix, IfcSIUnitName name) : base(db, type) { mPrefix = prefix; mName = name; }
		/// <summary>
		/// Only MILLI and KILO are recognised. Any other prefix, NONE included, yields 1; for
		/// example, a MILLI metre gives 0.001.
		/// </summary>
		internal override double SIFactor { get { return mPrefix == IfcSIPrefix.MILLI ? 0.001 : (mPrefix == IfcSIPrefix.KILO ? 1000 : 1); } }
		// The dimensions of an SI unit are derived, written "*"; the prefix is optional.
		protected override string BuildStringSTEP(ReleaseVersion release)
		{
			// A millimetre length unit is written as *,.LENGTHUNIT.,.MILLI.,.METRE. and an
			// unprefixed metre as *,.LENGTHUNIT.,$,.METRE.
			return "*,." + mUnitType + ".," + (mPrefix == IfcSIPrefix.NONE ? "$" : "." + mPrefix + ".") + ",." + mName + ".";
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Prefix", ref mPrefix); f.F("Name", ref mName); }
	}
	[Serializable]
	public class IfcConversionBasedUnit : IfcNamedUnit
	{
		internal string mName;
		internal IfcMeasureWithUnit mConversionFactor;
		public string Name { get { return mName; } }
		internal IfcConversionBasedUnit() { }
		internal IfcConversionBasedUnit(DatabaseIfc db, IfcUnitEnum type, string name, double factor, IfcNamedUnit unit) : base(db, type)
		{
			mName = name;
			// The factor is wrapped as a length measure in the given base unit, so SIFactor
			// multiplies it by that unit's own factor.
			mConversionFactor = new IfcMeasureWithUnit(db, new IfcLengthMeasure(factor), unit);
			// Dimensions are set to length exponent 1, with every other exponent left at 0, which
			// matches the inch and foot units built by IfcUnitAssignment.
			mDimensions = new IfcDimensionalExponents(db, 1);
		}
		/// <summary>
		/// A missing conversion factor is treated as 1.
		/// </summary>
		internal override double SIFactor { get { return mConversionFactor == null ? 1 : mConversionFactor.Factor; } }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Name", ref mName); f.F("ConversionFactor", ref mConversionFactor); }
	}
	[Serializable]
	public class IfcDimensionalExponents : BaseClassIfc
	{
		/// <summary>
		/// All seven exponents default to 0. Only the length exponent can be set through the
		/// constructor.
		/// </summary>
		internal int mLength, mMass, mTime, mCurrent, mTemperature, mSubstance, mLuminous;
		internal IfcDimensionalExponents() { }
		internal IfcDimensionalExponents(DatabaseIfc db, int length) : base(db) { mLength = length; }
		protected override void Attributes(AttributeVisitor f)
		{
			f.F("LengthExponent", ref mLength); f.F("MassExponent", ref mMass); f.F("TimeExponent", ref mTime); f.F("ElectricCurrentExponent", ref mCurrent);
			f.F("ThermodynamicTemperatureExponent", ref mTemperature); f.F("AmountOfSubstanceExponent", ref mSubstance); f.F("LuminousIntensityExponent", ref mLuminous);
		}
	}
	[Serializable]
	public class IfcMeasureWithUnit : BaseClassIfc
	{
		internal IfcValue mValueComponent;
		internal IfcNamedUnit mUnitComponent;
		internal IfcMeasureWithUnit() { }
		internal IfcMeasureWithUnit(DatabaseIfc db, IfcValue value, IfcNamedUnit unit) : base(db) { mValueComponent = value; mUnitComponent = unit; }
		/// <summary>
		/// Either part may be absent and then counts as 1. For a foot unit whose measure is an
		/// IfcMeasureValue of 0.3048 and whose unit is an unprefixed metre, the result is 0.3048 ×
		/// 1 = 0.3048.
		/// </summary>
		internal double Factor { get { return (mValueComponent is IfcMeasureValue m ? m.Measure : 1) * (mUnitComponent == null ? 1 : mUnitComponent.SIFactor); } }
		protected override void Attributes(AttributeVisitor f) { f.F("ValueComponent", ref mValueComponent); f.F("UnitComponent", ref mUnitComponent); }
	}

	// Contexts: the project, or a library of types and profiles.
	[Serializable]
	public abstract class IfcContext : IfcObjectDefinition
	{
		internal string mObjectType, mLongName, mPhase;
		internal SET<IfcRepresentationContext> mRepresentationContexts = new SET<IfcRepresentationContext>();
		internal IfcUnitAssignment mUnitsInContext;
		internal List<IfcRelDeclares> mDeclares = new List<IfcRelDeclares>();
		public string LongName { get { return mLongName; } set { mLongName = value; } }
		public IfcUnitAssignment UnitsInContext { get { return mUnitsInContext; } }
		public List<IfcRelDeclares> Declares { get { return mDeclares; } }
		protected IfcContext() { }
		/// <summary>
		/// The constructor sets the name and creates units from the length choice and one
		/// three-dimensional representation context with the database tolerance. It then makes this
		/// context the database's Context, replacing any context set before.
		/// </summary>
		protected IfcContext(DatabaseIfc db, string name, IfcUnitAssignment.Length length) : base(db)
		{
			Name = name;
			mUnitsInContext = new IfcUnitAssignment(db, length);
			mRepresentationContexts.Add(new IfcGeometricRepresentationContext(db, 3, db.Tolerance));
			db.Context = this;
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("ObjectType", ref mObjectType); f.F("LongName", ref mLongName); f.F("Phase", ref mPhase);
			f.F("RepresentationContexts", ref mRepresentationContexts); f.F("UnitsInContext", ref mUnitsInContext);
		}
		/// <summary>
		/// All declarations share the first IfcRelDeclares in mDeclares. The first call creates it,
		/// and the relationship's own Relate adds it to mDeclares. Later calls append the
		/// definition only if it is not yet present, so duplicates are ignored.
		/// </summary>
		public void AddDeclared(IfcDefinitionSelect definition)
		{
			IfcRelDeclares rel = mDeclares.FirstOrDefault();
			if (rel == null) new IfcRelDeclares(this, definition);
			else if (!rel.RelatedDefinitions.Contains(definition)) rel.RelatedDefinitions.Add(definition);
		}
		/// <summary>
		/// Unlike the constructor, this sets the database context only when none is set, so the
		/// first context related wins.
		/// </summary>
		internal override void Relate() { if (mDatabase != null && mDatabase.Context == null) mDatabase.Context = this; }
	}
	/// <summary>
	/// Marker for things a context can declare. In this code, project libraries and type objects
	/// implement it.
	/// </summary>
	public interface IfcDefinitionSelect { }
	[Serializable]
	public partial class IfcProject : IfcContext
	{
		internal IfcProject() { }
		public IfcProject(DatabaseIfc db, string name, IfcUnitAssignment.Length length) : base(db, name, length) { }
	}
	[Serializable]
	public class IfcProjectLibrary : IfcContext, IfcDefinitionSelect
	{
		internal IfcProjectLibrary() { }
		public IfcProjectLibrary(DatabaseIfc db, string name, IfcUnitAssignment.Length length) : base(db, name, length) { }
	}

	// Relationships
	[Serializable]
	public class IfcRelDeclares : IfcRoot
	{
		internal IfcContext mRelatingContext;
		internal SET<IfcDefinitionSelect> mRelatedDefinitions = new SET<IfcDefinitionSelect>();
		public SET<IfcDefinitionSelect> RelatedDefinitions { get { return mRelatedDefinitions; } }
		internal IfcRelDeclares() { }
		/// <summary>
		/// The relationship is created in the context's database, so the context must not be null.
		/// </summary>
		internal IfcRelDeclares(IfcContext context, IfcDefinitionSelect definition) : base(context.Database)
		{
			mRelatingContext = context;
			mRelatedDefinitions.Add(definition);
			Relate();
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RelatingContext", ref mRelatingContext); f.F("RelatedDefinitions", ref mRelatedDefinitions); }
		/// <summary>
		/// Registers this relationship in the context's mDeclares, which AddDeclared relies on to
		/// find it again.
		/// </summary>
		internal override void Relate() { if (mRelatingContext != null && !mRelatingContext.mDeclares.Contains(this)) mRelatingContext.mDeclares.Add(this); }
	}
	[Serializable]
	public class IfcRelNests : IfcRoot
	{
		internal IfcObjectDefinition mRelatingObject;
		/// <summary>
		/// Related objects are held in a LIST here, whereas the other relationships in this code
		/// use SET.
		/// </summary>
		internal LIST<IfcObjectDefinition> mRelatedObjects = new LIST<IfcObjectDefinition>();
		public LIST<IfcObjectDefinition> RelatedObjects { get { return mRelatedObjects; } }
		internal IfcRelNests() { }
		public IfcRelNests(IfcObjectDefinition relating, IEnumerable<IfcObjectDefinition> related) : base(relating.Database)
		{
			mRelatingObject = relating;
			mRelatedObjects.AddRange(related);
			Relate();
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RelatingObject", ref mRelatingObject); f.F("RelatedObjects", ref mRelatedObjects); }
		/// <summary>
		/// Registers the relationship under IsNestedBy of the relating object. The nested objects
		/// get no back reference.
		/// </summary>
		internal override void Relate() { if (mRelatingObject != null && !mRelatingObject.mIsNestedBy.Contains(this)) mRelatingObject.mIsNestedBy.Add(this); }
	}
	[Serializable]
	public class IfcRelAggregates : IfcRoot
	{
		internal IfcObjectDefinition mRelatingObject;
		internal SET<IfcObjectDefinition> mRelatedObjects = new SET<IfcObjectDefinition>();
		internal IfcRelAggregates() { }
		internal IfcRelAggregates(IfcObjectDefinition relating, IfcObjectDefinition related) : base(relating.Database)
		{
			mRelatingObject = relating;
			mRelatedObjects.Add(related);
			Relate();
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RelatingObject", ref mRelatingObject); f.F("RelatedObjects", ref mRelatedObjects); }
		/// <summary>
		/// Adds the relationship to mIsDecomposedBy of the whole. The parts get no back reference.
		/// </summary>
		internal override void Relate() { if (mRelatingObject != null && !mRelatingObject.mIsDecomposedBy.Contains(this)) mRelatingObject.mIsDecomposedBy.Add(this); }
	}
	[Serializable]
	public class IfcRelAssociatesMaterial : IfcRoot
	{
		internal SET<IfcObjectDefinition> mRelatedObjects = new SET<IfcObjectDefinition>();
		internal IfcMaterialSelect mRelatingMaterial;
		public IfcMaterialSelect RelatingMaterial { get { return mRelatingMaterial; } }
		internal IfcRelAssociatesMaterial() { }
		/// <summary>
		/// The association lives in the related object's database, and Relate immediately adds it
		/// to that object's mHasAssociations.
		/// </summary>
		internal IfcRelAssociatesMaterial(IfcMaterialSelect material, IfcObjectDefinition related) : base(related.Database)
		{
			mRelatingMaterial = material;
			mRelatedObjects.Add(related);
			Relate();
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RelatedObjects", ref mRelatedObjects); f.F("RelatingMaterial", ref mRelatingMaterial); }
		/// <summary>
		/// Relate walks every related object, so objects added to mRelatedObjects later are
		/// registered by calling Relate again.
		/// </summary>
		internal override void Relate()
		{
			foreach (IfcObjectDefinition o in mRelatedObjects)
				if (o != null && !o.mHasAssociations.Contains(this)) o.mHasAssociations.Add(this);
		}
	}
	[Serializable]
	public class IfcRelAssignsToGroup : IfcRoot
	{
		internal SET<IfcObjectDefinition> mRelatedObjects = new SET<IfcObjectDefinition>();
		internal string mRelatedObjectsType;
		internal IfcGroup mRelatingGroup;
		public SET<IfcObjectDefinition> RelatedObjects { get { return mRelatedObjects; } }
		internal IfcRelAssignsToGroup() { }
		/// <summary>
		/// The constructor only links the group to this relationship; it relates no objects.
		/// IfcGroup.AddRelated fills mRelatedObjects and then calls Relate.
		/// </summary>
		internal IfcRelAssignsToGroup(IfcGroup group) : base(group.Database) { mRelatingGroup = group; group.mIsGroupedBy = this; }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f); f.F("RelatedObjects", ref mRelatedObjects); f.F("RelatedObjectsType", ref mRelatedObjectsType); f.F("RelatingGroup", ref mRelatingGroup);
		}
		internal override void Relate()
		{
			// The group is re-linked on each call, and each member gets this relationship in its
			// mHasAssignments once.
			if (mRelatingGroup != null) mRelatingGroup.mIsGroupedBy = this;
			foreach (IfcObjectDefinition o in mRelatedObjects)
				if (o != null && !o.mHasAssignments.Contains(this)) o.mHasAssignments.Add(this);
		}
	}
	[Serializable]
	public class IfcRelAssignsToProduct : IfcRoot
	{
		internal SET<IfcObjectDefinition> mRelatedObjects = new SET<IfcObjectDefinition>();
		internal string mRelatedObjectsType;
		internal IfcProduct mRelatingProduct;
		internal IfcRelAssignsToProduct() { }
		internal IfcRelAssignsToProduct(IfcProduct product, IfcObjectDefinition related) : base(product.Database)
		{
			mRelatingProduct = product;
			mRelatedObjects.Add(related);
			Relate();
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f); f.F("RelatedObjects", ref mRelatedObjects); f.F("RelatedObjectsType", ref mRelatedObjectsType); f.F("RelatingProduct", ref mRelatingProduct);
		}
		internal override void Relate()
		{
			// Only structural members are affected. Each gets the relating product as its
			// mAssignedTo, or null when that product is not an IfcElement.
			foreach (IfcStructuralMember m in mRelatedObjects.OfType<IfcStructuralMember>())
				m.mAssignedTo = mRelatingProduct as IfcElement;
		}
	}
	[Serializable]
	public class IfcRelDefinesByType : IfcRoot
	{
		internal SET<IfcObject> mRelatedObjects = new SET<IfcObject>();
		internal IfcTypeObject mRelatingType;
		internal IfcRelDefinesByType() { }
		/// <summary>
		/// The constructor only stores both ends and calls no Relate, so neither the object nor the
		/// type records this relationship.
		/// </summary>
		internal IfcRelDefinesByType(IfcObject o, IfcTypeObject type) : base(o.Database) { mRelatedObjects.Add(o); mRelatingType = type; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RelatedObjects", ref mRelatedObjects); f.F("RelatingType", ref mRelatingType); }
	}
	[Serializable]
	public class IfcRelContainedInSpatialStructure : IfcRoot
	{
		internal SET<IfcProduct> mRelatedElements = new SET<IfcProduct>();
		internal IfcProduct mRelatingStructure;
		internal IfcRelContainedInSpatialStructure() { }
		/// <summary>
		/// Like IfcRelDefinesByType, this stores both ends without adding anything to them.
		/// </summary>
		internal IfcRelContainedInSpatialStructure(IfcProduct structure, IfcProduct element) : base(structure.Database) { mRelatingStructure = structure; mRelatedElements.Add(element); }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RelatedElements", ref mRelatedElements); f.F("RelatingStructure", ref mRelatingStructure); }
	}

	[Serializable]
	public class IfcGroup : IfcObject
	{
		/// <summary>
		/// A group has at most one assignment relationship, which holds all of its members.
		/// </summary>
		internal IfcRelAssignsToGroup mIsGroupedBy;
		internal IfcGroup() { }
		protected IfcGroup(DatabaseIfc db) : base(db) { }
		/// <summary>
		/// The group takes the first member's database. An empty list makes First throw
		/// InvalidOperationException.
		/// </summary>
		public IfcGroup(List<IfcObjectDefinition> members) : base(members.First().Database)
		{
			foreach (IfcObjectDefinition o in members) AddRelated(o);
		}
		// Assigns an object to this group, through the group's one assignment relationship.
		public void AddRelated(IfcObjectDefinition o)
		{
			// Creating the relationship sets mIsGroupedBy through its constructor; that is why the
			// next line can dereference it.
			if (mIsGroupedBy == null) new IfcRelAssignsToGroup(this);
			if (!mIsGroupedBy.mRelatedObjects.Contains(o)) mIsGroupedBy.mRelatedObjects.Add(o);
			// Relate is rerun after each addition. Its Contains checks make the repetition
			// harmless for members that are already registered.
			mIsGroupedBy.Relate();
		}
		/// <summary>
		/// A group with no relationship yet reports no members rather than null.
		/// </summary>
		internal IEnumerable<IfcObjectDefinition> Members { get { return mIsGroupedBy == null ? Enumerable.Empty<IfcObjectDefinition>() : mIsGroupedBy.mRelatedObjects; } }
	}

	// Spatial structure and built elements
	[Serializable]
	public class IfcBuildingStorey : IfcProduct
	{
		internal string mLongName;
		internal IfcElementCompositionEnum mCompositionType = IfcElementCompositionEnum.ELEMENT;
		internal double mElevation;
		public double Elevation { get { return mElevation; } set { mElevation = value; } }
		/// <summary>
		/// The world XY plane raised to the storey elevation. The Elevation setter changes only the
		/// stored value; the placement made in the constructor keeps the original height.
		/// </summary>
		internal Plane ElevationPlane { get { return new Plane(new Point3d(0, 0, mElevation), Vector3d.ZAxis); } }
		internal IfcBuildingStorey() { }
		/// <summary>
		/// The placement has no parent, so it is absolute. An elevation of 3.0 puts its origin at
		/// (0, 0, 3) with Z up.
		/// </summary>
		public IfcBuildingStorey(DatabaseIfc db, string name, double elevation) : base(db) { Name = name; mElevation = elevation; ObjectPlacement = new IfcLocalPlacement(db, null, new IfcAxis2Placement3D(db, new Plane(new Point3d(0, 0, elevation), Vector3d.ZAxis))); }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("LongName", ref mLongName); f.F("CompositionType", ref mCompositionType); f.F("Elevation", ref mElevation); }
	}
	[Serializable]
	public abstract class IfcElement : IfcProduct
	{
		internal string mTag;
		/// <summary>
		/// Kept in memory only; Attributes does not visit this list.
		/// </summary>
		internal List<IfcStructuralMember> mMembers = new List<IfcStructuralMember>();
		protected IfcElement() { }
		protected IfcElement(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Tag", ref mTag); }
		public IfcMaterialSelect MaterialSelect() { return GetMaterialSelect(); }
		// Records that a structural member represents this element in the analysis model.
		public void AddMember(IfcStructuralMember member)
		{
			// Null and already-recorded members are ignored, so each member gets exactly one
			// IfcRelAssignsToProduct. That relationship's Relate sets the member's mAssignedTo to
			// this element.
			if (member == null || mMembers.Contains(member)) return;
			mMembers.Add(member);
			new IfcRelAssignsToProduct(this, member);
		}
	}
	[Serializable]
	public abstract class IfcBuiltElement : IfcElement
	{
		protected IfcBuiltElement() { }
		// Places an element on a host: its placement is relative to the host's, and it is
		// contained in the host (or aggregated into it when the host is not spatial).
		protected IfcBuiltElement(IfcProduct host, IfcElementType type, Plane plane) : base(host.Database)
		{
			// The element's frame is the given plane, expressed relative to the host's placement.
			ObjectPlacement = new IfcLocalPlacement(host.Database, host.ObjectPlacement, new IfcAxis2Placement3D(host.Database, plane));
			// Only a building storey counts as a spatial host here. Any other host takes the
			// element by aggregation.
			if (host is IfcBuildingStorey) new IfcRelContainedInSpatialStructure(host, this);
			else host.AddAggregated(this);
			if (type != null) new IfcRelDefinesByType(this, type);
		}
		/// <summary>
		/// The plane constructor runs first with AxisPlane, so local Z runs along the axis and the
		/// geometry below is in local coordinates. A 5-unit axis gives a polyline from (0,0,0) to
		/// (0,0,5).
		/// </summary>
		protected IfcBuiltElement(IfcProduct host, IfcElementType type, Line axis, Vector3d zAxis) : this(host, type, AxisPlane(axis, zAxis))
		{
			DatabaseIfc db = host.Database;
			IfcPolyline polyline = new IfcPolyline(new IfcCartesianPoint(db, 0, 0, 0), new IfcCartesianPoint(db, 0, 0, axis.Length));
			IfcShapeRepresentation rep = new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), polyline, "Axis", "Curve3D");
			List<IfcShapeModel> reps = new List<IfcShapeModel>() { rep };
			// The body comes from the first material profile of the type's profile set. With no
			// type, no profile set or no profile, the element gets only its axis representation.
			IfcMaterialProfileSet set = type?.MaterialSelect as IfcMaterialProfileSet;
			IfcProfileDef profile = set?.FirstMaterialProfile()?.Profile;
			if (profile != null)
				reps.Add(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), new IfcExtrudedAreaSolid(profile, axis.Length), "Body", "SweptSolid"));
			// Going through the Representation setter also registers this element in the shape's
			// ShapeOfProduct.
			Representation = new IfcProductDefinitionShape(reps);
		}
		// A plane at the start of the axis with Z along the axis and X across it, from zAxis.
		internal static Plane AxisPlane(Line axis, Vector3d zAxis)
		{
			Vector3d z = axis.Direction;
			z.Unitize();
			// Removes the part of zAxis that lies along the axis, so y is perpendicular to z. For
			// an axis along +X with zAxis (0,0,1), y is (0,0,1) and x = y × z = (0,1,0).
			Vector3d y = zAxis - (zAxis * z) * z;
			// When zAxis is parallel to the axis, world Z is projected instead. For a
			// near-vertical axis (|z.Z| ≥ 0.9), world X is used. A vertical column from (0,0,0) to
			// (0,0,3) gets y = (1,0,0).
			if (y.IsTiny(1e-9)) y = Math.Abs(z.Z) < 0.9 ? Vector3d.ZAxis - z.Z * z : Vector3d.XAxis - z.X * z;
			y.Unitize();
			// X is y × z, so the plane's normal, x × y, equals z and points along the axis.
			return new Plane(axis.From, Vector3d.CrossProduct(y, z), y);
		}
	}
	[Serializable]
	public class IfcBeam : IfcBuiltElement
	{
		internal IfcBeamTypeEnum mPredefinedType = IfcBeamTypeEnum.NOTDEFINED;
		internal IfcBeam() { }
		internal IfcBeam(IfcProduct host, IfcElementType type, Line axis, Vector3d zAxis) : base(host, type, axis, zAxis) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcBeamStandardCase : IfcBeam
	{
		internal IfcBeamStandardCase() { }
		public IfcBeamStandardCase(IfcProduct host, IfcBeamType type, Line axis, Vector3d zAxis, IfcCardinalPointReference point, IfcObjectPlacement placement, List<int> entities) : base(host, type, axis, zAxis)
		{
			// The element receives its own profile set usage, carrying the cardinal point, while
			// the type keeps its association with the bare set. The caller's list collects the
			// step id of each element built.
			if (type?.MaterialSelect is IfcMaterialProfileSet set) SetMaterialSelect(new IfcMaterialProfileSetUsage(set, point));
			entities.Add(StepId);
		}
	}
	[Serializable]
	public class IfcColumn : IfcBuiltElement
	{
		internal IfcColumnTypeEnum mPredefinedType = IfcColumnTypeEnum.NOTDEFINED;
		internal IfcColumn() { }
		internal IfcColumn(IfcProduct host, IfcElementType type, Line axis, Vector3d zAxis) : base(host, type, axis, zAxis) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcColumnStandardCase : IfcColumn
	{
		internal IfcColumnStandardCase() { }
		public IfcColumnStandardCase(IfcProduct host, IfcColumnType type, Line axis, Vector3d zAxis, IfcCardinalPointReference point, IfcObjectPlacement placement, List<int> entities) : base(host, type, axis, zAxis)
		{
			if (type?.MaterialSelect is IfcMaterialProfileSet set) SetMaterialSelect(new IfcMaterialProfileSetUsage(set, point));
			entities.Add(StepId);
		}
	}
	[Serializable]
	public class IfcSlab : IfcBuiltElement
	{
		internal IfcSlabTypeEnum mPredefinedType = IfcSlabTypeEnum.NOTDEFINED;
		internal IfcSlab() { }
		internal IfcSlab(IfcProduct host, IfcElementType type, Plane plane) : base(host, type, plane) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcSlabStandardCase : IfcSlab
	{
		internal IfcSlabStandardCase() { }
		// The slab's outline is the brep's outer boundary in its plane, extruded by the layer thickness
		// from the offset.
		public IfcSlabStandardCase(IfcProduct host, IfcSlabType type, Brep brep, double offset, bool positive, List<Plane> openings, IfcRepresentationItem.ConvertCurveOptions options, List<int> entities)
			: base(host, type, SlabPlane(brep, options.Tolerance))
		{
			DatabaseIfc db = host.Database;
			// This recomputes the same plane that was passed to the base constructor: the first
			// face's plane when it is planar within tolerance, otherwise world XY.
			Plane plane = SlabPlane(brep, options.Tolerance);
			// Naked edges are joined and only the first joined curve is used.
			Curve outline = Curve.JoinCurves(brep.DuplicateEdgeCurves(true), options.Tolerance).FirstOrDefault();
			IfcMaterialLayerSet set = type?.MaterialSelect as IfcMaterialLayerSet;
			// Thickness is the sum of the layer thicknesses and is 0 when the type has no layer
			// set.
			double thickness = set == null ? 0 : set.MaterialLayers.Sum(x => x.LayerThickness);
			// A body is built only for a polyline outline and a positive thickness; otherwise the
			// slab has no Representation. Since a positive thickness needs a layer set, type is
			// non-null at type.Name below.
			if (outline != null && outline.TryGetPolyline(out Polyline pl) && thickness > 0)
			{
				// Maps the outline from world coordinates into the slab plane's coordinates, which
				// is the frame of the element's placement.
				pl.Transform(Transform.ChangeBasis(Plane.WorldXY, plane));
				IfcArbitraryClosedProfileDef profile = new IfcArbitraryClosedProfileDef(type.Name, new IfcPolyline(db, pl, new List<int>()));
				// The solid starts at local height offset. An offset of -0.2 with layers 0.12 and
				// 0.08 gives thickness 0.2 and a solid starting at z = -0.2.
				IfcExtrudedAreaSolid solid = new IfcExtrudedAreaSolid(profile, thickness) { Position = new IfcAxis2Placement3D(db, new Plane(new Point3d(0, 0, offset), Vector3d.ZAxis)) };
				Representation = new IfcProductDefinitionShape(new List<IfcShapeModel>() { new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), solid, "Body", "SweptSolid") });
			}
			// Layers stack along AXIS3, normal to the slab, from the offset in the chosen sense.
			if (set != null) SetMaterialSelect(new IfcMaterialLayerSetUsage(set, IfcLayerSetDirectionEnum.AXIS3, positive ? IfcDirectionSenseEnum.POSITIVE : IfcDirectionSenseEnum.NEGATIVE, offset));
			entities.Add(StepId);
		}
		static Plane SlabPlane(Brep brep, double tol)
		{
			if (brep != null && brep.Faces.Count > 0 && brep.Faces[0].TryGetPlane(out Plane pl, tol)) return pl;
			return Plane.WorldXY;
		}
	}
	[Serializable]
	public class IfcWall : IfcBuiltElement
	{
		internal IfcWallTypeEnum mPredefinedType = IfcWallTypeEnum.NOTDEFINED;
		internal IfcWall() { }
		internal IfcWall(IfcProduct host, IfcElementType type, Plane plane) : base(host, type, plane) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcWallStandardCase : IfcWall
	{
		internal IfcWallStandardCase() { }
		// A wall along a base line, of the given height; the layers sit from offset across the line.
		public IfcWallStandardCase(IfcProduct host, IfcWallType type, Line line, double height, double offset, bool positive, List<Plane> openings)
			: base(host, type, new Plane(line.From, line.Direction, Vector3d.CrossProduct(Vector3d.ZAxis, line.Direction)))
		{
			DatabaseIfc db = host.Database;
			IfcMaterialLayerSet set = type?.MaterialSelect as IfcMaterialLayerSet;
			double thickness = set == null ? 0 : set.MaterialLayers.Sum(x => x.LayerThickness);
			// The axis lies along local X from 0 to the line length.
			IfcPolyline axis = new IfcPolyline(new IfcCartesianPoint(db, 0, 0, 0), new IfcCartesianPoint(db, line.Length, 0, 0));
			List<IfcShapeModel> reps = new List<IfcShapeModel>() { new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Axis), axis, "Axis", "Curve2D") };
			if (thickness > 0)
			{
				// The rectangle is centred at (length/2, offset + thickness/2), with sides of
				// length and thickness, so it spans the line and covers offset to offset +
				// thickness across it. Length 6, thickness 0.3 and offset -0.15 give centre (3,
				// 0).
				IfcRectangleProfileDef rect = new IfcRectangleProfileDef(db, "", line.Length, thickness) { Position = new IfcAxis2Placement2D(db, new Point2d(line.Length / 2, offset + thickness / 2), new Vector2d(1, 0)) };
				// The footprint is extruded by the wall height.
				reps.Add(new IfcShapeRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Body), new IfcExtrudedAreaSolid(rect, height), "Body", "SweptSolid"));
			}
			Representation = new IfcProductDefinitionShape(reps);
			// Layers stack along AXIS2, across the wall's base line, from the offset.
			if (set != null) SetMaterialSelect(new IfcMaterialLayerSetUsage(set, IfcLayerSetDirectionEnum.AXIS2, positive ? IfcDirectionSenseEnum.POSITIVE : IfcDirectionSenseEnum.NEGATIVE, offset));
		}
	}

	// Types
	[Serializable]
	public abstract class IfcTypeObject : IfcObjectDefinition, IfcDefinitionSelect
	{
		internal string mApplicableOccurrence;
		/// <summary>
		/// Kept as a SET of base objects and visited with the type's attributes.
		/// </summary>
		internal SET<BaseClassIfc> mHasPropertySets = new SET<BaseClassIfc>();
		protected IfcTypeObject() { }
		protected IfcTypeObject(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ApplicableOccurrence", ref mApplicableOccurrence); f.F("HasPropertySets", ref mHasPropertySets); }
	}
	[Serializable]
	public abstract class IfcElementType : IfcTypeObject
	{
		internal LIST<BaseClassIfc> mRepresentationMaps = new LIST<BaseClassIfc>();
		internal string mTag, mElementType;
		protected IfcElementType() { }
		protected IfcElementType(DatabaseIfc db, string name) : base(db) { Name = name; }
		/// <summary>
		/// The type takes its database from the material, which must be a BaseClassIfc and must not
		/// be null; the material is then associated with the type.
		/// </summary>
		protected IfcElementType(string name, IfcMaterialSelect material) : base(((BaseClassIfc)material).Database) { Name = name; SetMaterialSelect(material); }
		/// <summary>
		/// Each assignment adds another association, and the getter returns the latest one.
		/// </summary>
		public IfcMaterialSelect MaterialSelect { get { return GetMaterialSelect(); } set { SetMaterialSelect(value); } }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RepresentationMaps", ref mRepresentationMaps); f.F("Tag", ref mTag); f.F("ElementType", ref mElementType); }
	}
	[Serializable]
	public class IfcBeamType : IfcElementType
	{
		internal IfcBeamTypeEnum mPredefinedType;
		/// <summary>
		/// Not visited by Attributes, so only the predefined type is appended to the type's
		/// attributes.
		/// </summary>
		internal IfcMaterialProfileSet mTapering;
		internal IfcBeamType() { }
		public IfcBeamType(DatabaseIfc db, string name, IfcBeamTypeEnum type) : base(db, name) { mPredefinedType = type; }
		public IfcBeamType(string name, IfcMaterialProfileSet set, IfcBeamTypeEnum type) : base(name, set) { mPredefinedType = type; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcColumnType : IfcElementType
	{
		internal IfcColumnTypeEnum mPredefinedType;
		/// <summary>
		/// As with the beam type, only PredefinedType is visited and this field is not.
		/// </summary>
		internal IfcMaterialProfileSet mTapering;
		internal IfcColumnType() { }
		public IfcColumnType(DatabaseIfc db, string name, IfcColumnTypeEnum type) : base(db, name) { mPredefinedType = type; }
		public IfcColumnType(string name, IfcMaterialProfileSet set, IfcColumnTypeEnum type) : base(name, set) { mPredefinedType = type; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcMemberType : IfcElementType
	{
		/// <summary>
		/// No public constructor is declared, so outside code cannot create this type directly.
		/// </summary>
		internal IfcMemberTypeEnum mPredefinedType;
		internal IfcMemberType() { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcSlabType : IfcElementType
	{
		internal IfcSlabTypeEnum mPredefinedType;
		internal IfcSlabType() { }
		public IfcSlabType(DatabaseIfc db, string name, IfcSlabTypeEnum type) : base(db, name) { mPredefinedType = type; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcWallType : IfcElementType
	{
		internal IfcWallTypeEnum mPredefinedType;
		internal IfcWallType() { }
		public IfcWallType(DatabaseIfc db, string name, IfcWallTypeEnum type) : base(db, name) { mPredefinedType = type; }
		/// <summary>
		/// The wall type is associated with a layer set, which IfcWallStandardCase reads to get its
		/// thickness and layer usage.
		/// </summary>
		public IfcWallType(string name, IfcMaterialLayerSet set, IfcWallTypeEnum type) : base(name, set) { mPredefinedType = type; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); }
	}
}
