/*
 * Builds a structural analysis model in IFC form and exposes the fields that get visited. A model
 * group owns a shared placement, and every structural item created against the model copies that
 * placement and joins the group. Point connections carry a vertex topology, and curve members span
 * two such vertices. Each end of a curve member is tied to its connection by a relationship
 * object, which registers itself on the member when constructed. Load cases add themselves to the
 * model's LoadedBy set. Their Add methods create one action per non-null item; each action copies
 * the item's placement, joins the load case, and gets a back-reference through a connects-activity
 * relationship. Because of these constructor links, the model must exist before its items, and
 * connections must have their vertex representation before a curve member uses them. Attributes
 * overrides hand each field to the visitor by reference, so the same override can both read and
 * assign it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Geometry;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
	// The structural analysis model: a group of members, connections and load groups that share
	// one placement.
	[Serializable]
	public partial class IfcStructuralAnalysisModel : IfcGroup
	{
		/// <summary>
		/// LOADING_3D only survives when the internal parameterless constructor is used; the public
		/// constructor always overwrites it with the caller's type.
		/// </summary>
		internal IfcAnalysisModelTypeEnum mPredefinedType = IfcAnalysisModelTypeEnum.LOADING_3D;
		internal IfcAxis2Placement3D mOrientationOf2DPlane;
		/// <summary>
		/// Filled by the IfcStructuralLoadGroup constructor, which adds each new group here; the
		/// model never adds to it itself.
		/// </summary>
		internal SET<IfcStructuralLoadGroup> mLoadedBy = new SET<IfcStructuralLoadGroup>();
		internal SET<BaseClassIfc> mHasResults = new SET<BaseClassIfc>();
		/// <summary>
		/// Each IfcStructuralItem constructor copies this reference into its ObjectPlacement, and
		/// actions copy the item's placement in turn. Assigning a new value through SharedPlacement
		/// affects only items created afterwards.
		/// </summary>
		internal IfcObjectPlacement mSharedPlacement;
		internal List<IfcStructuralSurfaceMember> mSurfaceMembers = new List<IfcStructuralSurfaceMember>();
		public IfcObjectPlacement SharedPlacement { get { return mSharedPlacement; } set { mSharedPlacement = value; } }
		/// <summary>
		/// Returns the same database the model was created in; it has no separate project object.
		/// </summary>
		internal DatabaseIfc mIFCProject { get { return mDatabase; } }
		internal IfcStructuralAnalysisModel() { }
		/// <summary>
		/// Builds the shared placement before registering the model, so any item created after this
		/// constructor gets a non-null placement.
		/// </summary>
		public IfcStructuralAnalysisModel(IfcContext context, string name, IfcAnalysisModelTypeEnum type) : base(context.Database)
		{
			Name = name;
			mPredefinedType = type;
			// The local placement receives null as its first argument and an axis placement built
			// from Rhino's world XY plane, so the shared placement sits at the world origin with
			// world axes.
			mSharedPlacement = new IfcLocalPlacement(context.Database, null, new IfcAxis2Placement3D(context.Database, Plane.WorldXY));
			// Registers the model as declared in the given context.
			context.AddDeclared(this);
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			// Visits the model-specific fields after the group's own fields.
			f.F("PredefinedType", ref mPredefinedType); f.F("OrientationOf2DPlane", ref mOrientationOf2DPlane); f.F("LoadedBy", ref mLoadedBy);
			f.F("HasResults", ref mHasResults); f.F("SharedPlacement", ref mSharedPlacement);
		}
		/// <summary>
		/// Returns the same reference as the SharedPlacement property.
		/// </summary>
		internal IfcObjectPlacement GetSharedPlacement() { return mSharedPlacement; }
		/// <summary>
		/// Filters the group's Members by runtime type, so Items&lt;IfcStructuralCurveMember&gt;()
		/// yields only curve members. Items reach Members through the AddRelated call in the
		/// IfcStructuralItem constructor.
		/// </summary>
		internal IEnumerable<T> Items<T>() { return Members.OfType<T>(); }

		/// <summary>
		/// Plain option holder. ModelIndex starts at 1 but is always replaced by the value passed
		/// to the only constructor.
		/// </summary>
		public class ConvertFromIfcOptions
		{
			public class ClassFilter
			{
				/// <summary>
				/// All four class filters default to true, so every listed kind is included unless
				/// the caller turns it off.
				/// </summary>
				public bool PointConnections = true, CurveMembers = true, SurfaceMembers = true, LoadCases = true;
			}
			public int ModelIndex = 1;
			public ClassFilter Filter = new ClassFilter();
			public ConvertFromIfcOptions(int modelIndex) { ModelIndex = modelIndex; }
		}
	}
	public partial class IfcStructuralAnalysisModel : IfcDefinitionSelect { }

	[Serializable]
	public abstract class IfcStructuralItem : IfcProduct
	{
		/// <summary>
		/// Set by the constructor or copied from the source item. Relate can also recover it from
		/// Description, but only while it is still zero.
		/// </summary>
		internal int mID;
		public int ID { get { return mID; } }
		protected IfcStructuralItem() { }
		/// <summary>
		/// Order matters here. The base constructor creates the product in the model's database,
		/// the item then takes the model's placement, and only then is it added to the model group.
		/// </summary>
		protected IfcStructuralItem(IfcStructuralAnalysisModel model, int id) : base(model.Database)
		{
			mID = id;
			// Copies whatever the model holds at this moment; if SharedPlacement was set to null,
			// the item gets null.
			ObjectPlacement = model.SharedPlacement;
			// Adds the item to the model group, which is how Items<T> finds it later.
			model.AddRelated(this);
		}
		/// <summary>
		/// The id is assigned after CopyFrom, so it always equals the source item's id.
		/// </summary>
		protected IfcStructuralItem(DatabaseIfc db, IfcStructuralItem s, DuplicateOptions options) : base(db) { CopyFrom(s, options); mID = s.mID; }
		// The id is kept in the tag-like Description when read back.
		internal override void Relate() { base.Relate(); if (mID == 0 && int.TryParse(Description, NumberStyles.Integer, CultureInfo.InvariantCulture, out int id)) mID = id; }
	}
	[Serializable]
	public abstract class IfcStructuralMember : IfcStructuralItem
	{
		internal IfcElement mAssignedTo;
		/// <summary>
		/// Both accessors go through the inherited GetMaterialSelect and SetMaterialSelect methods,
		/// so there is no material field on this class.
		/// </summary>
		public IfcMaterialSelect MaterialSelect { get { return GetMaterialSelect(); } set { SetMaterialSelect(value); } }
		/// <summary>
		/// The 'as' cast yields null whenever the material select is something other than a plain
		/// IfcMaterial, for example the material profile passed by the curve member constructor.
		/// </summary>
		public IfcMaterial Material { get { return GetMaterialSelect() as IfcMaterial; } }
		protected IfcStructuralMember() { }
		/// <summary>
		/// The material is set after the base constructor, so the member is already placed and
		/// added to the model when SetMaterialSelect runs.
		/// </summary>
		protected IfcStructuralMember(IfcStructuralAnalysisModel model, IfcMaterialSelect material, int id) : base(model, id) { SetMaterialSelect(material); }
		protected IfcStructuralMember(DatabaseIfc db, IfcStructuralMember s, DuplicateOptions options) : base(db, s, options) { }
		internal IfcElement GetAssignedElement() { return mAssignedTo; }
	}
	[Serializable]
	public class IfcStructuralCurveMember : IfcStructuralMember
	{
		/// <summary>
		/// Default used when the caller never sets PredefinedType; no constructor changes it.
		/// </summary>
		internal IfcStructuralCurveMemberTypeEnum mPredefinedType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;
		internal IfcDirection mAxis;
		public IfcStructuralCurveMemberTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = value; } }
		public IfcDirection Axis { get { return mAxis; } }
		/// <summary>
		/// Never filled by the member itself. Each IfcRelConnectsStructuralMember adds itself here
		/// in Relate, in creation order.
		/// </summary>
		internal List<IfcRelConnectsStructuralMember> mConnectedBy = new List<IfcRelConnectsStructuralMember>();

		/// <summary>
		/// Per-end settings for the constructor. Either field, or the whole object, may be null: a
		/// null Eccentricity gives a plain relationship, and a null BoundaryCondition leaves the
		/// relationship's condition null.
		/// </summary>
		public class ExtremityAttributes
		{
			public IfcBoundaryNodeCondition BoundaryCondition;
			public Tuple<double, double, double> Eccentricity;
		}
		internal IfcStructuralCurveMember() { }
		// A member on the edge between two point connections, each end joined to its connection
		// with the given condition and eccentricity; the profile gives the material.
		public IfcStructuralCurveMember(IfcStructuralAnalysisModel model, IfcStructuralPointConnection start, ExtremityAttributes startAttributes, IfcStructuralPointConnection end, ExtremityAttributes endAttributes, IfcMaterialProfile profile, Vector3d zAxis, int id)
			: base(model, profile, id)
		{
			// All objects below are created in the model's database, not in the database of the
			// connections or the profile.
			DatabaseIfc db = model.Database;
			// The given zAxis vector is stored as an IfcDirection in Axis.
			mAxis = new IfcDirection(db, zAxis);
			// Both connections must already carry a vertex representation, because their Vertex
			// property reads it from their Representation.
			IfcEdge edge = new IfcEdge(start.Vertex, end.Vertex);
			// The edge is wrapped in a topology representation in the Reference subcontext, the
			// same subcontext used by point connections.
			Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(db.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), edge));
			// Start is connected before end, so Connections yields the start connection first.
			Connect(start, startAttributes);
			Connect(end, endAttributes);
		}
		/// <summary>
		/// Builds the relationship between this member and one connection. The new object is not
		/// kept here; its constructor calls Relate, which puts it in mConnectedBy.
		/// </summary>
		void Connect(IfcStructuralPointConnection connection, ExtremityAttributes attributes)
		{
			// With eccentricity given, an eccentric relationship is created whose constraint point
			// is the connection's vertex. For example, Eccentricity (0, 0.1, 0) stores
			// EccentricityInY = 0.1 and zero in X and Z.
			IfcRelConnectsStructuralMember rel = attributes?.Eccentricity == null ? new IfcRelConnectsStructuralMember(this, connection) :
				new IfcRelConnectsWithEccentricity(this, connection, new IfcConnectionPointEccentricity(connection.Vertex, attributes.Eccentricity));
			// The condition goes on the relationship, not on the connection's own
			// AppliedCondition, so connections shared by several members keep theirs unchanged.
			rel.mAppliedCondition = attributes?.BoundaryCondition;
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PredefinedType", ref mPredefinedType); f.F("Axis", ref mAxis); }
		/// <summary>
		/// Maps each relationship to its related connection and keeps only point connections, in
		/// the order the relationships were added.
		/// </summary>
		internal IEnumerable<IfcStructuralPointConnection> Connections { get { return mConnectedBy.Select(x => x.mRelatedStructuralConnection).OfType<IfcStructuralPointConnection>(); } }
	}
	[Serializable]
	public abstract class IfcStructuralConnection : IfcStructuralItem
	{
		/// <summary>
		/// The condition of the connection itself, separate from conditions set on individual
		/// member relationships.
		/// </summary>
		internal IfcBoundaryCondition mAppliedCondition;
		public IfcBoundaryCondition AppliedCondition { get { return mAppliedCondition; } set { mAppliedCondition = value; } }
		protected IfcStructuralConnection() { }
		protected IfcStructuralConnection(IfcStructuralAnalysisModel model, int id) : base(model, id) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("AppliedCondition", ref mAppliedCondition); }
	}
	[Serializable]
	public class IfcStructuralPointConnection : IfcStructuralConnection
	{
		internal IfcAxis2Placement3D mConditionCoordinateSystem;
		internal IfcStructuralPointConnection() { }
		/// <summary>
		/// The vertex is wrapped in a topology representation in the Reference subcontext, which is
		/// what Vertex later reads. The entities list must not be null, since the new StepId is
		/// appended to it for the caller.
		/// </summary>
		public IfcStructuralPointConnection(IfcStructuralAnalysisModel model, IfcVertexPoint point, int id, List<int> entities) : base(model, id)
		{
			Representation = new IfcProductDefinitionShape(new IfcTopologyRepresentation(model.Database.Factory.SubContext(IfcGeometricRepresentationSubContext.SubContextIdentifier.Reference), point));
			entities.Add(StepId);
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ConditionCoordinateSystem", ref mConditionCoordinateSystem); }
		/// <summary>
		/// Searches the items of every representation for the first IfcVertexPoint. It returns null
		/// when there is no representation or no vertex among the items.
		/// </summary>
		public IfcVertexPoint Vertex { get { return Representation?.Representations.SelectMany(x => x.Items).OfType<IfcVertexPoint>().FirstOrDefault(); } }
	}
	[Serializable]
	public class IfcRelConnectsStructuralMember : IfcRoot
	{
		internal IfcStructuralMember mRelatingStructuralMember;
		internal IfcStructuralConnection mRelatedStructuralConnection;
		internal IfcBoundaryCondition mAppliedCondition;
		internal BaseClassIfc mAdditionalConditions;
		/// <summary>
		/// NaN marks the supported length as not given.
		/// </summary>
		internal double mSupportedLength = double.NaN;
		internal IfcAxis2Placement3D mConditionCoordinateSystem;
		internal IfcRelConnectsStructuralMember() { }
		/// <summary>
		/// Calls Relate at the end, so a curve member sees the new relationship in mConnectedBy as
		/// soon as construction returns.
		/// </summary>
		internal IfcRelConnectsStructuralMember(IfcStructuralMember member, IfcStructuralConnection connection) : base(member.Database)
		{
			mRelatingStructuralMember = member;
			mRelatedStructuralConnection = connection;
			Relate();
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("RelatingStructuralMember", ref mRelatingStructuralMember); f.F("RelatedStructuralConnection", ref mRelatedStructuralConnection); f.F("AppliedCondition", ref mAppliedCondition);
			f.F("AdditionalConditions", ref mAdditionalConditions); f.F("SupportedLength", ref mSupportedLength); f.F("ConditionCoordinateSystem", ref mConditionCoordinateSystem);
		}
		internal override void Relate()
		{
			// Only curve members keep a back-list. The Contains check makes repeated Relate calls
			// leave a single entry, though it scans the list linearly.
			if (mRelatingStructuralMember is IfcStructuralCurveMember m && !m.mConnectedBy.Contains(this)) m.mConnectedBy.Add(this);
		}
	}
	[Serializable]
	public class IfcRelConnectsWithEccentricity : IfcRelConnectsStructuralMember
	{
		internal IfcConnectionPointEccentricity mConnectionConstraint;
		internal IfcRelConnectsWithEccentricity() { }
		/// <summary>
		/// The constraint is assigned after the base constructor has already run Relate, so
		/// registration on the member does not depend on it.
		/// </summary>
		internal IfcRelConnectsWithEccentricity(IfcStructuralMember member, IfcStructuralConnection connection, IfcConnectionPointEccentricity constraint) : base(member, connection) { mConnectionConstraint = constraint; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ConnectionConstraint", ref mConnectionConstraint); }
	}
	[Serializable]
	public class IfcConnectionPointEccentricity : BaseClassIfc
	{
		internal BaseClassIfc mPointOnRelatingElement, mPointOnRelatedElement;
		internal double mEccentricityInX, mEccentricityInY, mEccentricityInZ;
		internal IfcConnectionPointEccentricity() { }
		/// <summary>
		/// The vertex becomes the point on the relating element, and the tuple items map to X, Y
		/// and Z in order; the point on the related element stays null.
		/// </summary>
		internal IfcConnectionPointEccentricity(IfcVertexPoint point, Tuple<double, double, double> e) : base(point.Database)
		{
			mPointOnRelatingElement = point;
			mEccentricityInX = e.Item1; mEccentricityInY = e.Item2; mEccentricityInZ = e.Item3;
		}
		protected override void Attributes(AttributeVisitor f)
		{
			// Visits only these five fields and does not call the base Attributes.
			f.F("PointOnRelatingElement", ref mPointOnRelatingElement); f.F("PointOnRelatedElement", ref mPointOnRelatedElement);
			f.F("EccentricityInX", ref mEccentricityInX); f.F("EccentricityInY", ref mEccentricityInY); f.F("EccentricityInZ", ref mEccentricityInZ);
		}
	}

	// Boundary conditions
	[Serializable]
	public abstract class IfcBoundaryCondition : BaseClassIfc
	{
		internal string mName;
		public string Name { get { return mName; } set { mName = value; } }
		protected IfcBoundaryCondition() { }
		protected IfcBoundaryCondition(DatabaseIfc db) : base(db) { }
		/// <summary>
		/// Name is the only field visited at this level; the node condition adds its six
		/// stiffnesses after it.
		/// </summary>
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); }
	}
	[Serializable]
	public class IfcBoundaryNodeCondition : IfcBoundaryCondition
	{
		/// <summary>
		/// Each of the six directions may be left null independently.
		/// </summary>
		internal IfcTranslationalStiffnessSelect mTranslationalStiffnessX, mTranslationalStiffnessY, mTranslationalStiffnessZ;
		internal IfcRotationalStiffnessSelect mRotationalStiffnessX, mRotationalStiffnessY, mRotationalStiffnessZ;
		public IfcTranslationalStiffnessSelect TranslationalStiffnessX { get { return mTranslationalStiffnessX; } set { mTranslationalStiffnessX = value; } }
		public IfcTranslationalStiffnessSelect TranslationalStiffnessY { get { return mTranslationalStiffnessY; } set { mTranslationalStiffnessY = value; } }
		public IfcTranslationalStiffnessSelect TranslationalStiffnessZ { get { return mTranslationalStiffnessZ; } set { mTranslationalStiffnessZ = value; } }
		public IfcRotationalStiffnessSelect RotationalStiffnessX { get { return mRotationalStiffnessX; } set { mRotationalStiffnessX = value; } }
		public IfcRotationalStiffnessSelect RotationalStiffnessY { get { return mRotationalStiffnessY; } set { mRotationalStiffnessY = value; } }
		public IfcRotationalStiffnessSelect RotationalStiffnessZ { get { return mRotationalStiffnessZ; } set { mRotationalStiffnessZ = value; } }
		internal IfcBoundaryNodeCondition() { }
		public IfcBoundaryNodeCondition(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("TranslationalStiffnessX", ref mTranslationalStiffnessX); f.F("TranslationalStiffnessY", ref mTranslationalStiffnessY); f.F("TranslationalStiffnessZ", ref mTranslationalStiffnessZ);
			f.F("RotationalStiffnessX", ref mRotationalStiffnessX); f.F("RotationalStiffnessY", ref mRotationalStiffnessY); f.F("RotationalStiffnessZ", ref mRotationalStiffnessZ);
		}
	}
	// A stiffness given either as fixed/free or as a spring value.
	[Serializable]
	public abstract class IfcStiffnessSelect : IStepValue
	{
		/// <summary>
		/// Only meaningful while mStiffness is null; a measured stiffness takes precedence in
		/// ToSTEP.
		/// </summary>
		internal bool mRigid;
		internal IfcMeasureValue mStiffness;
		/// <summary>
		/// NaN when the stiffness is given as the rigid/free boolean rather than as a measure.
		/// </summary>
		public double Stiffness { get { return mStiffness == null ? double.NaN : mStiffness.Measure; } }
		/// <summary>
		/// With no measure, the value is written as IFCBOOLEAN wrapped around mRigid; otherwise the
		/// measure writes itself.
		/// </summary>
		public string ToSTEP() { return mStiffness == null ? "IFCBOOLEAN(" + ParserSTEP.BoolToString(mRigid) + ")" : mStiffness.ToSTEP(); }
		public void ParseSTEP(string field, IDictionary<int, BaseClassIfc> entities)
		{
			// The prefix test ignores case. A boolean field sets mRigid and returns, leaving
			// mStiffness null.
			if (field.StartsWith("IFCBOOLEAN", StringComparison.OrdinalIgnoreCase)) { mRigid = ParserSTEP.ParseBool(field); return; }
			// Any other field is turned into a measure value. If the created object is not an
			// IfcMeasureValue, the cast yields null and the next line skips parsing, so ToSTEP
			// then falls back to the boolean form.
			mStiffness = StepValues.Create(typeof(IfcMeasureValue), field) as IfcMeasureValue;
			mStiffness?.ParseSTEP(field, entities);
		}
	}
	[Serializable]
	public class IfcTranslationalStiffnessSelect : IfcStiffnessSelect
	{
		internal IfcTranslationalStiffnessSelect() { }
		/// <summary>
		/// Each constructor sets exactly one of the two forms; the rigid form leaves mStiffness
		/// null.
		/// </summary>
		public IfcTranslationalStiffnessSelect(bool rigid) { mRigid = rigid; }
		public IfcTranslationalStiffnessSelect(IfcLinearStiffnessMeasure stiffness) { mStiffness = stiffness; }
	}
	[Serializable]
	public class IfcRotationalStiffnessSelect : IfcStiffnessSelect
	{
		internal IfcRotationalStiffnessSelect() { }
		/// <summary>
		/// Same pattern as the translational select, but taking a rotational stiffness measure.
		/// </summary>
		public IfcRotationalStiffnessSelect(bool rigid) { mRigid = rigid; }
		public IfcRotationalStiffnessSelect(IfcRotationalStiffnessMeasure stiffness) { mStiffness = stiffness; }
	}

	// Loads
	[Serializable]
	public abstract class IfcStructuralLoad : BaseClassIfc
	{
		internal string mName;
		public string Name { get { return mName; } set { mName = value; } }
		protected IfcStructuralLoad() { }
		protected IfcStructuralLoad(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { f.F("Name", ref mName); }
	}
	[Serializable]
	public abstract class IfcStructuralLoadOrResult : IfcStructuralLoad
	{
		protected IfcStructuralLoadOrResult() { }
		protected IfcStructuralLoadOrResult(DatabaseIfc db) : base(db) { }
	}
	[Serializable]
	public abstract class IfcStructuralLoadStatic : IfcStructuralLoadOrResult
	{
		protected IfcStructuralLoadStatic() { }
		protected IfcStructuralLoadStatic(DatabaseIfc db) : base(db) { }
		/// <summary>
		/// Maps unset NaN components to zero, so (NaN, 5, NaN) becomes (0, 5, 0). The vector
		/// getters below rely on it, so an unset load reads as the zero vector.
		/// </summary>
		internal static Vector3d Get(double x, double y, double z) { return new Vector3d(double.IsNaN(x) ? 0 : x, double.IsNaN(y) ? 0 : y, double.IsNaN(z) ? 0 : z); }
	}
	[Serializable]
	public class IfcStructuralLoadLinearForce : IfcStructuralLoadStatic
	{
		/// <summary>
		/// NaN in every component means not given. Only the vector setters replace them.
		/// </summary>
		internal double mLinearForceX = double.NaN, mLinearForceY = double.NaN, mLinearForceZ = double.NaN;
		internal double mLinearMomentX = double.NaN, mLinearMomentY = double.NaN, mLinearMomentZ = double.NaN;
		/// <summary>
		/// The setter writes all three components, so a zero component becomes an explicit 0 rather
		/// than staying NaN.
		/// </summary>
		public Vector3d LinearForce { get { return Get(mLinearForceX, mLinearForceY, mLinearForceZ); } set { mLinearForceX = value.X; mLinearForceY = value.Y; mLinearForceZ = value.Z; } }
		public Vector3d LinearMoment { get { return Get(mLinearMomentX, mLinearMomentY, mLinearMomentZ); } set { mLinearMomentX = value.X; mLinearMomentY = value.Y; mLinearMomentZ = value.Z; } }
		internal IfcStructuralLoadLinearForce() { }
		public IfcStructuralLoadLinearForce(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("LinearForceX", ref mLinearForceX); f.F("LinearForceY", ref mLinearForceY); f.F("LinearForceZ", ref mLinearForceZ);
			f.F("LinearMomentX", ref mLinearMomentX); f.F("LinearMomentY", ref mLinearMomentY); f.F("LinearMomentZ", ref mLinearMomentZ);
		}
	}
	[Serializable]
	public class IfcStructuralLoadPlanarForce : IfcStructuralLoadStatic
	{
		internal double mPlanarForceX = double.NaN, mPlanarForceY = double.NaN, mPlanarForceZ = double.NaN;
		public Vector3d PlanarForce { get { return Get(mPlanarForceX, mPlanarForceY, mPlanarForceZ); } set { mPlanarForceX = value.X; mPlanarForceY = value.Y; mPlanarForceZ = value.Z; } }
		internal IfcStructuralLoadPlanarForce() { }
		public IfcStructuralLoadPlanarForce(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("PlanarForceX", ref mPlanarForceX); f.F("PlanarForceY", ref mPlanarForceY); f.F("PlanarForceZ", ref mPlanarForceZ); }
	}
	[Serializable]
	public class IfcStructuralLoadSingleForce : IfcStructuralLoadStatic
	{
		/// <summary>
		/// All six components start as NaN, meaning not given.
		/// </summary>
		internal double mForceX = double.NaN, mForceY = double.NaN, mForceZ = double.NaN, mMomentX = double.NaN, mMomentY = double.NaN, mMomentZ = double.NaN;
		/// <summary>
		/// Returns the raw field, so it is NaN when unset, while Force.X returns 0 in the same
		/// case.
		/// </summary>
		public double ForceX { get { return mForceX; } set { mForceX = value; } }
		public Vector3d Force { get { return Get(mForceX, mForceY, mForceZ); } set { mForceX = value.X; mForceY = value.Y; mForceZ = value.Z; } }
		public Vector3d Moment { get { return Get(mMomentX, mMomentY, mMomentZ); } set { mMomentX = value.X; mMomentY = value.Y; mMomentZ = value.Z; } }
		internal IfcStructuralLoadSingleForce() { }
		public IfcStructuralLoadSingleForce(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("ForceX", ref mForceX); f.F("ForceY", ref mForceY); f.F("ForceZ", ref mForceZ); f.F("MomentX", ref mMomentX); f.F("MomentY", ref mMomentY); f.F("MomentZ", ref mMomentZ);
		}
	}
	[Serializable]
	public class IfcStructuralLoadSingleDisplacement : IfcStructuralLoadStatic
	{
		internal double mDisplacementX = double.NaN, mDisplacementY = double.NaN, mDisplacementZ = double.NaN;
		/// <summary>
		/// The rotational components have no vector property; they are only visited by Attributes.
		/// </summary>
		internal double mRotationalDisplacementRX = double.NaN, mRotationalDisplacementRY = double.NaN, mRotationalDisplacementRZ = double.NaN;
		public Vector3d Displacement { get { return Get(mDisplacementX, mDisplacementY, mDisplacementZ); } set { mDisplacementX = value.X; mDisplacementY = value.Y; mDisplacementZ = value.Z; } }
		internal IfcStructuralLoadSingleDisplacement() { }
		public IfcStructuralLoadSingleDisplacement(DatabaseIfc db) : base(db) { }
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("DisplacementX", ref mDisplacementX); f.F("DisplacementY", ref mDisplacementY); f.F("DisplacementZ", ref mDisplacementZ);
			f.F("RotationalDisplacementRX", ref mRotationalDisplacementRX); f.F("RotationalDisplacementRY", ref mRotationalDisplacementRY); f.F("RotationalDisplacementRZ", ref mRotationalDisplacementRZ);
		}
	}
	[Serializable]
	public class IfcStructuralLoadTemperature : IfcStructuralLoadStatic
	{
		/// <summary>
		/// These default to 0, not NaN, and are only set by the public constructor.
		/// </summary>
		internal double mDeltaTConstant, mDeltaTY, mDeltaTZ;
		internal IfcStructuralLoadTemperature() { }
		public IfcStructuralLoadTemperature(DatabaseIfc db, double constant, double y, double z) : base(db) { mDeltaTConstant = constant; mDeltaTY = y; mDeltaTZ = z; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("DeltaTConstant", ref mDeltaTConstant); f.F("DeltaTY", ref mDeltaTY); f.F("DeltaTZ", ref mDeltaTZ); }
	}
	// Loads at locations along a member, each location a list of one length.
	[Serializable]
	public class IfcStructuralLoadConfiguration : IfcStructuralLoad
	{
		/// <summary>
		/// mValues and mLocations are parallel lists: the load at index i acts at mLocations[i].
		/// </summary>
		internal LIST<IfcStructuralLoadOrResult> mValues = new LIST<IfcStructuralLoadOrResult>();
		internal LIST<LIST<double>> mLocations = new LIST<LIST<double>>();
		internal IfcStructuralLoadConfiguration() { }
		/// <summary>
		/// A single load at one location, for example (load, 0.5) gives Values [load] and Locations
		/// [[0.5]].
		/// </summary>
		public IfcStructuralLoadConfiguration(IfcStructuralLoadOrResult load, double location) : base(load.Database) { Add(load, location); }
		/// <summary>
		/// Start and end loads in call order. For example, (A, 0.0, B, 1.0) gives Values [A, B] and
		/// Locations [[0.0], [1.0]].
		/// </summary>
		public IfcStructuralLoadConfiguration(IfcStructuralLoadOrResult start, double startLocation, IfcStructuralLoadOrResult end, double endLocation) : base(start.Database)
		{
			Add(start, startLocation);
			Add(end, endLocation);
		}
		/// <summary>
		/// Appends to both lists together, which keeps them the same length, with each location
		/// wrapped in a one-element list.
		/// </summary>
		void Add(IfcStructuralLoadOrResult load, double location) { mValues.Add(load); mLocations.Add(new LIST<double>() { location }); }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("Values", ref mValues); f.F("Locations", ref mLocations); }
	}

	// Load groups and cases
	[Serializable]
	public class IfcStructuralLoadGroup : IfcGroup
	{
		/// <summary>
		/// LOAD_GROUP is the default here; IfcStructuralLoadCase overwrites it with LOAD_CASE.
		/// </summary>
		internal IfcLoadGroupTypeEnum mPredefinedType = IfcLoadGroupTypeEnum.LOAD_GROUP;
		internal IfcActionTypeEnum mActionType = IfcActionTypeEnum.NOTDEFINED;
		internal IfcActionSourceTypeEnum mActionSource = IfcActionSourceTypeEnum.NOTDEFINED;
		/// <summary>
		/// NaN marks the coefficient as not given.
		/// </summary>
		internal double mCoefficient = double.NaN;
		internal string mPurpose;
		public IfcActionTypeEnum ActionType { get { return mActionType; } set { mActionType = value; } }
		public IfcActionSourceTypeEnum ActionSource { get { return mActionSource; } set { mActionSource = value; } }
		internal IfcStructuralLoadGroup() { }
		/// <summary>
		/// Adds the group to the model's LoadedBy set. Only subclasses can reach this constructor,
		/// so in this code every group built through it is a load case.
		/// </summary>
		protected IfcStructuralLoadGroup(IfcStructuralAnalysisModel model, string name) : base(model.Database)
		{
			Name = name;
			model.mLoadedBy.Add(this);
		}
		protected override void Attributes(AttributeVisitor f)
		{
			base.Attributes(f);
			f.F("PredefinedType", ref mPredefinedType); f.F("ActionType", ref mActionType); f.F("ActionSource", ref mActionSource); f.F("Coefficient", ref mCoefficient); f.F("Purpose", ref mPurpose);
		}
	}
	[Serializable]
	public class IfcStructuralLoadCase : IfcStructuralLoadGroup
	{
		internal LIST<double> mSelfWeightCoefficients;
		public Vector3d SelfWeightVector
		{
			// Returns zero when the list is missing or holds fewer than three values; entries
			// beyond the third are ignored.
			get { return mSelfWeightCoefficients == null || mSelfWeightCoefficients.Count < 3 ? Vector3d.Zero : new Vector3d(mSelfWeightCoefficients[0], mSelfWeightCoefficients[1], mSelfWeightCoefficients[2]); }
			// Replaces the whole list with a new three-element list.
			set { mSelfWeightCoefficients = new LIST<double>() { value.X, value.Y, value.Z }; }
		}
		internal IfcStructuralLoadCase() { }
		/// <summary>
		/// The type is changed after the base constructor has already added the case to the model.
		/// </summary>
		public IfcStructuralLoadCase(IfcStructuralAnalysisModel model, string name) : base(model, name) { mPredefinedType = IfcLoadGroupTypeEnum.LOAD_CASE; }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("SelfWeightCoefficients", ref mSelfWeightCoefficients); }

		/// <summary>
		/// Creates one point action per non-null connection, all sharing the same load object and
		/// name. For example, three connections with one null give two actions and two ids appended
		/// to entities.
		/// </summary>
		public void AddPointLoad(string name, List<IfcStructuralPointConnection> connections, IfcStructuralLoadSingleForce load, bool global, List<int> entities)
		{
			foreach (IfcStructuralPointConnection c in connections.Where(x => x != null))
				entities.Add(new IfcStructuralPointAction(this, c, load, global) { Name = name }.StepId);
		}
		public void AddLinearLoad(string name, List<IfcStructuralCurveMember> members, IfcStructuralLoadLinearForce load, bool global, bool projected, List<int> entities)
		{
			// A linear load is a curve action with the CONST activity type.
			add(name, members, load, global, projected, IfcStructuralCurveActivityTypeEnum.CONST, entities);
		}
		/// <summary>
		/// Accepts any load and any curve activity type, passing both straight to the curve
		/// overload of add.
		/// </summary>
		public void AddCurveLoad(string name, List<IfcStructuralCurveMember> members, IfcStructuralLoad load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type, List<int> entities)
		{
			add(name, members, load, global, projected, type, entities);
		}
		/// <summary>
		/// One curve action per non-null member, with the same load, name, coordinate choice and
		/// projection flag for each. Each new StepId is appended to the caller's list.
		/// </summary>
		public void add(string name, List<IfcStructuralCurveMember> members, IfcStructuralLoad load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type, List<int> entities)
		{
			foreach (IfcStructuralCurveMember m in members.Where(x => x != null))
				entities.Add(new IfcStructuralCurveAction(this, m, load, global, projected, type) { Name = name }.StepId);
		}
		/// <summary>
		/// Surface overload: one planar action per non-null surface member, with its StepId
		/// appended in member order.
		/// </summary>
		public void add(string name, List<IfcStructuralSurfaceMember> members, IfcStructuralLoadPlanarForce load, bool global, bool projected, List<int> entities)
		{
			foreach (IfcStructuralSurfaceMember m in members.Where(x => x != null))
				entities.Add(new IfcStructuralPlanarAction(this, m, load, global, projected) { Name = name }.StepId);
		}
	}

	// Actions and reactions
	[Serializable]
	public abstract class IfcStructuralActivity : IfcProduct
	{
		internal IfcStructuralLoad mAppliedLoad;
		internal IfcGlobalOrLocalEnum mGlobalOrLocal;
		/// <summary>
		/// Set only by IfcRelConnectsStructuralActivity.Relate, not by the activity's own
		/// constructors.
		/// </summary>
		internal IfcStructuralItem mAssignedToStructuralItem;
		public IfcStructuralLoad AppliedLoad { get { return mAppliedLoad; } }
		protected IfcStructuralActivity() { }
		/// <summary>
		/// Sets only the load and coordinate choice, with no placement, group or item. Reactions
		/// use this path.
		/// </summary>
		protected IfcStructuralActivity(IfcStructuralLoad load, IfcGlobalOrLocalEnum globalOrLocal) : base(load.Database) { mAppliedLoad = load; mGlobalOrLocal = globalOrLocal; }
		/// <summary>
		/// The global flag maps to GLOBAL_COORDS when true and LOCAL_COORDS when false.
		/// </summary>
		protected IfcStructuralActivity(IfcStructuralLoadGroup group, IfcStructuralItem item, IfcStructuralLoad load, bool global) : this(load, global ? IfcGlobalOrLocalEnum.GLOBAL_COORDS : IfcGlobalOrLocalEnum.LOCAL_COORDS)
		{
			// The action takes the item's placement, which for items built against a model is the
			// model's shared placement.
			ObjectPlacement = item.ObjectPlacement;
			// Adds the action to the load group, so the group lists it.
			group.AddRelated(this);
			// The relationship is not kept here; its constructor runs Relate, which sets
			// mAssignedToStructuralItem on this action.
			new IfcRelConnectsStructuralActivity(item, this);
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("AppliedLoad", ref mAppliedLoad); f.F("GlobalOrLocal", ref mGlobalOrLocal); }
	}
	[Serializable]
	public class IfcRelConnectsStructuralActivity : IfcRoot
	{
		internal IfcStructuralItem mRelatingElement;
		internal IfcStructuralActivity mRelatedStructuralActivity;
		internal IfcRelConnectsStructuralActivity() { }
		internal IfcRelConnectsStructuralActivity(IfcStructuralItem item, IfcStructuralActivity activity) : base(item.Database)
		{
			mRelatingElement = item;
			mRelatedStructuralActivity = activity;
			Relate();
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("RelatingElement", ref mRelatingElement); f.F("RelatedStructuralActivity", ref mRelatedStructuralActivity); }
		/// <summary>
		/// Sets the activity's back-reference to the relating item, and does nothing when the
		/// activity is null.
		/// </summary>
		internal override void Relate() { if (mRelatedStructuralActivity != null) mRelatedStructuralActivity.mAssignedToStructuralItem = mRelatingElement; }
	}
	[Serializable]
	public abstract class IfcStructuralAction : IfcStructuralActivity
	{
		/// <summary>
		/// Defaults to false, and no constructor here sets it.
		/// </summary>
		internal bool mDestabilizingLoad;
		protected IfcStructuralAction() { }
		protected IfcStructuralAction(IfcStructuralLoadGroup group, IfcStructuralItem item, IfcStructuralLoad load, bool global) : base(group, item, load, global) { }
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("DestabilizingLoad", ref mDestabilizingLoad); }
	}
	public enum IfcProjectedOrTrueLengthEnum { PROJECTED_LENGTH, TRUE_LENGTH }
	[Serializable]
	public class IfcStructuralPointAction : IfcStructuralAction
	{
		internal IfcStructuralPointAction() { }
		public IfcStructuralPointAction(IfcStructuralLoadCase loadCase, IfcStructuralPointConnection connection, IfcStructuralLoadSingleForce load, bool global) : base(loadCase, connection, load, global) { }
	}
	[Serializable]
	public class IfcStructuralCurveAction : IfcStructuralAction
	{
		/// <summary>
		/// Replaced in the constructor, where projected true gives PROJECTED_LENGTH and false gives
		/// TRUE_LENGTH.
		/// </summary>
		internal IfcProjectedOrTrueLengthEnum mProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
		internal IfcStructuralCurveActivityTypeEnum mPredefinedType;
		public IfcStructuralCurveActivityTypeEnum PredefinedType { get { return mPredefinedType; } }
		internal IfcStructuralCurveAction() { }
		public IfcStructuralCurveAction(IfcStructuralLoadCase loadCase, IfcStructuralCurveMember member, IfcStructuralLoad load, bool global, bool projected, IfcStructuralCurveActivityTypeEnum type) : base(loadCase, member, load, global)
		{
			mProjectedOrTrue = projected ? IfcProjectedOrTrueLengthEnum.PROJECTED_LENGTH : IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
			// The activity type is stored as given; AddLinearLoad always passes CONST.
			mPredefinedType = type;
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ProjectedOrTrue", ref mProjectedOrTrue); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcStructuralSurfaceAction : IfcStructuralAction
	{
		internal IfcProjectedOrTrueLengthEnum mProjectedOrTrue = IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
		/// <summary>
		/// No constructor changes this, so every surface action built here keeps CONST.
		/// </summary>
		internal IfcStructuralSurfaceActivityTypeEnum mPredefinedType = IfcStructuralSurfaceActivityTypeEnum.CONST;
		internal IfcStructuralSurfaceAction() { }
		/// <summary>
		/// The constructor is internal; from outside, surface actions are made through
		/// IfcStructuralPlanarAction, which accepts only planar force loads.
		/// </summary>
		internal IfcStructuralSurfaceAction(IfcStructuralLoadCase loadCase, IfcStructuralSurfaceMember member, IfcStructuralLoad load, bool global, bool projected) : base(loadCase, member, load, global)
		{
			mProjectedOrTrue = projected ? IfcProjectedOrTrueLengthEnum.PROJECTED_LENGTH : IfcProjectedOrTrueLengthEnum.TRUE_LENGTH;
		}
		protected override void Attributes(AttributeVisitor f) { base.Attributes(f); f.F("ProjectedOrTrue", ref mProjectedOrTrue); f.F("PredefinedType", ref mPredefinedType); }
	}
	[Serializable]
	public class IfcStructuralPlanarAction : IfcStructuralSurfaceAction
	{
		internal IfcStructuralPlanarAction() { }
		/// <summary>
		/// Restricts the load to IfcStructuralLoadPlanarForce and passes everything else straight
		/// to the surface action constructor.
		/// </summary>
		public IfcStructuralPlanarAction(IfcStructuralLoadCase loadCase, IfcStructuralSurfaceMember member, IfcStructuralLoadPlanarForce load, bool global, bool projected) : base(loadCase, member, load, global, projected) { }
	}
	[Serializable]
	public abstract class IfcStructuralReaction : IfcStructuralActivity
	{
		protected IfcStructuralReaction() { }
		/// <summary>
		/// Unlike actions, reactions get no placement, group membership or item link from this
		/// constructor.
		/// </summary>
		protected IfcStructuralReaction(IfcStructuralLoad load, IfcGlobalOrLocalEnum globalOrLocal) : base(load, globalOrLocal) { }
	}
}
