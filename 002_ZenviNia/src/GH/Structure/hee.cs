/*
 * Wraps structural model objects and load definitions as Grasshopper data, and provides the canvas
 * components that create loads and assign them. GH_AreaGeometry and GH_LoadIntensity are geometric
 * wrappers that draw in the viewport and can be baked into the Rhino document. GH_LoadDir and
 * GH_Load2dDir carry direction settings. The node, displacement and beam-load components each read
 * a name and two vectors, build a load object and output it wrapped as GH_LoadPoint or
 * GH_DistLoad. The assignment component takes a load case, a load point and a structure, records
 * the relation it builds, and removes those entries again when its data is cleared.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using GH_IO.Serialization;
namespace ZenviNia.GH.Structure
{
	/// <summary>
	/// Grasshopper wrapper around a StructArea. The area is the goo Value, while the Brep taken
	/// from the area's Face at construction is what gets measured, drawn, cast and baked.
	/// </summary>
	internal class GH_AreaGeometry : Grasshopper.Kernel.Types.GH_GeometricGoo<ZenviNia.Structure.StructArea>, Grasshopper.Kernel.IGH_BakeAwareData, IGH_PreviewData
	{
		/// <summary>
		/// Face Brep behind bounding boxes, casting, preview and baking. It is null after the
		/// parameterless constructor or after copying an invalid instance, and every member that
		/// uses it checks for null first.
		/// </summary>
		internal Brep mFace;
		internal GH_AreaGeometry(ZenviNia.Structure.StructArea area) : base(area) { mFace = area.Face; }
		public GH_AreaGeometry() { }
		/// <summary>
		/// Copies only from a valid source, meaning one with a non-null Value; copying an invalid
		/// one leaves both mFace and Value null. The Brep reference is assigned, not duplicated, so
		/// both wrappers share one face object.
		/// </summary>
		internal GH_AreaGeometry(GH_AreaGeometry other)
		{
			if (other.IsValid)
			{
				mFace = other.mFace;
				Value = other.Value;
			}
		}

		/// <summary>
		/// Both duplicate methods go through the copy constructor, so the copies share the face
		/// reference with this instance.
		/// </summary>
		public override IGH_Goo Duplicate() { return new GH_AreaGeometry(this); }
		public override IGH_GeometricGoo DuplicateGeometry() { return new GH_AreaGeometry(this); }
		public override string TypeDescription { get { return ""; } }
		public override string TypeName { get { return ""; } }
		/// <summary>
		/// Works on a duplicate so the transform never moves the stored face. The transformed box
		/// uses the fast, non-tight estimate.
		/// </summary>
		public override BoundingBox GetBoundingBox(Transform xform)
		{
			if (mFace != null)
			{
				GeometryBase g = mFace.DuplicateBrep();
				g.Transform(xform);
				return g.GetBoundingBox(false);
			}
			return BoundingBox.Empty;
		}
		public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
		{
			return this;
		}
		public BoundingBox CalculateBoundingBox()
		{
			return this.Boundingbox;
		}
		public override IGH_GeometricGoo Transform(Transform xform)
		{
			return null;
		}
		public override bool LoadGeometry()
		{
			return false;
		}
		public override bool LoadGeometry(RhinoDoc doc)
		{
			return false;
		}
		/// <summary>
		/// Uses the tight bounding box of the face, so it can be smaller than what GetBoundingBox
		/// gives for an identity transform.
		/// </summary>
		public override BoundingBox Boundingbox
		{
			get
			{
				if (mFace != null)
					return mFace.GetBoundingBox(true);
				return BoundingBox.Empty;
			}
		}
		/// <summary>
		/// Only Value is dropped, which makes IsValid false. mFace is kept, so preview, bounding
		/// box and baking still have the face.
		/// </summary>
		public override void ClearCaches()
		{
			Value = null;
		}
		public override bool IsGeometryLoaded { get { return true; } }
		public override bool IsReferencedGeometry { get { return false; } }
		public override Guid ReferenceID
		{
			get { return Guid.Empty; }
			set { }
		}
		public override bool CastFrom(object source)
		{
			return false;
		}
		/// <summary>
		/// Both branches hand out a fresh duplicate, so downstream edits cannot alter the stored
		/// face. GH_Brep is tested first, so a target of type object receives a GH_Brep, while a
		/// Brep target receives a plain Brep. With no face, the call returns false and a default
		/// target.
		/// </summary>
		public override bool CastTo<Q>(ref Q target)
		{
			if (typeof(Q).IsAssignableFrom(typeof(GH_Brep)) && mFace != null)
			{
				GH_Brep gb = new GH_Brep(mFace.DuplicateBrep());
				target = (Q)(object)gb;
				return true;
			}
			if (typeof(Q).IsAssignableFrom(typeof(Brep)) && mFace != null)
			{
				Brep b = mFace.DuplicateBrep();
				target = (Q)(object)b;
				return true;
			}
			target = default(Q);
			return false;
		}
		/// <summary>
		/// Validity depends on Value alone, not on whether a face is present.
		/// </summary>
		public override bool IsValid { get { return Value != null; } }
		public override bool Write(GH_IWriter writer)
		{
			return true;
		}
		/// <summary>
		/// Adds the face to the document's object table with the given attributes. Without a face
		/// it returns false and an empty Guid.
		/// </summary>
		public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
		{
			if (mFace != null)
			{
				obj_guid = doc.Objects.AddBrep(mFace, att);
				return true;
			}
			obj_guid = Guid.Empty;
			return false;
		}
		/// <summary>
		/// Preview clipping uses the same tight box as Boundingbox.
		/// </summary>
		public BoundingBox ClippingBox { get { return Boundingbox; } }
		/// <summary>
		/// Shaded preview uses the material Grasshopper passes in; nothing is drawn without a face.
		/// </summary>
		void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
		{
			if (mFace != null)
			{
				args.Pipeline.DrawBrepShaded(mFace, args.Material);
			}
		}
		void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
		{
			if (mFace != null)
			{
				args.Pipeline.DrawBrepWires(mFace, args.Color, args.Thickness);
			}
		}
		public override string ToString()
		{
			return "";
		}
	}
	/// <summary>
	/// Goo for a load direction. The parameterless constructor defaults to the global Z axis,
	/// CastTo never converts, and IsValid is always true.
	/// </summary>
	public class GH_LoadDir : Grasshopper.Kernel.Types.GH_Goo<ZenviNia.Structure.StructLoads.StructLoadDirection>
	{
		public GH_LoadDir() : base(new ZenviNia.Structure.StructLoads.StructLoadDirection(ZenviNia.Structure.StructLoads.AxisReference.GLOBAL, ZenviNia.Structure.DIRECTION.Z)) { }
		public GH_LoadDir(ZenviNia.Structure.StructLoads.StructLoadDirection n) : base(n) { }
		/// <summary>
		/// The copy is built from the source's Value as it is; no new direction object is made
		/// here.
		/// </summary>
		public GH_LoadDir(GH_LoadDir other) : base(other.Value) { }

		public override bool CastTo<T>(ref T target)
		{
			target = default(T);
			return false;
		}
		public override string ToString()
		{
			return Value.ToString();
		}

		public override IGH_Goo Duplicate()
		{
			return new GH_LoadDir(this);
		}

		public override bool IsValid { get { return true; } }
		public override string TypeDescription { get { return "GH_Load Direction"; } }
		public override string TypeName { get { return "Load Direction"; } }
		public override bool Read(GH_IReader reader)
		{
			return false;
		}
		public override bool Write(GH_IWriter writer) { return true; }
	}
	/// <summary>
	/// Enum goo for an in-plane load direction, defaulting to BOTH.
	/// </summary>
	public class GH_Load2dDir : GH_SSIEnum<ZenviNia.Structure.StructLoads.DIRECTION2d>
	{
		public GH_Load2dDir() : base(ZenviNia.Structure.StructLoads.DIRECTION2d.BOTH) { }
		public GH_Load2dDir(ZenviNia.Structure.StructLoads.DIRECTION2d v) : base(v) { }
	}
	/// <summary>
	/// Wraps a mesh that shows load intensity, together with the number of intensity intervals it
	/// was built with. The mesh is the goo Value.
	/// </summary>
	public class GH_LoadIntensity : Grasshopper.Kernel.Types.GH_GeometricGoo<Mesh>, Grasshopper.Kernel.IGH_BakeAwareData, IGH_PreviewData
	{
		/// <summary>
		/// Interval count, carried unchanged through every copy made by the copy constructor.
		/// </summary>
		internal int mNumIntensityIntervals;
		internal GH_LoadIntensity() : base() { }
		internal GH_LoadIntensity(int numMeshIntervals, Mesh n) : base(n) { mNumIntensityIntervals = numMeshIntervals; }
		/// <summary>
		/// The copy receives the same Mesh reference, so the original and the copy share one mesh.
		/// </summary>
		internal GH_LoadIntensity(GH_LoadIntensity other) : this(other.mNumIntensityIntervals, other.Value) { }

		/// <summary>
		/// Duplicates the mesh before transforming, so the stored mesh stays in place.
		/// </summary>
		public override BoundingBox GetBoundingBox(Transform xform)
		{
			if (Value != null)
			{
				GeometryBase g = Value.DuplicateMesh();
				g.Transform(xform);
				return g.GetBoundingBox(false);
			}
			return BoundingBox.Empty;
		}
		public override IGH_GeometricGoo Morph(SpaceMorph xMorph)
		{
			return this;
		}
		public override IGH_GeometricGoo DuplicateGeometry()
		{
			return new GH_LoadIntensity(this);
		}
		public BoundingBox CalculateBoundingBox()
		{
			return this.Boundingbox;
		}
		public override IGH_GeometricGoo Transform(Transform xform)
		{
			return new GH_LoadIntensity(this);
		}
		public override bool LoadGeometry()
		{
			return false;
		}
		public override bool LoadGeometry(RhinoDoc doc)
		{
			return false;
		}
		public override BoundingBox Boundingbox
		{
			get
			{
				if (Value != null)
					return Value.GetBoundingBox(false);
				return BoundingBox.Empty;
			}
		}
		/// <summary>
		/// Dropping Value makes IsValid false, which stops preview, baking and writing.
		/// </summary>
		public override void ClearCaches()
		{
			Value = null;
		}
		public override bool IsGeometryLoaded { get { return true; } }
		public override bool IsReferencedGeometry { get { return false; } }
		public override Guid ReferenceID
		{
			get { return Guid.Empty; }
			set { }
		}
		public override bool CastFrom(object source)
		{
			return false;
		}
		/// <summary>
		/// GH_Mesh is tried first, so a target of type object receives a GH_Mesh. A Mesh target
		/// receives the stored mesh itself, not a copy.
		/// </summary>
		public override bool CastTo<Q>(ref Q target)
		{
			if (typeof(Q).IsAssignableFrom(typeof(GH_Mesh)))
			{
				GH_Mesh gm = new GH_Mesh(Value);
				target = (Q)(object)gm;
				return true;
			}
			if (typeof(Q).IsAssignableFrom(typeof(Mesh)))
			{
				Mesh m = Value;
				target = (Q)(object)m;
				return true;
			}
			target = default(Q);
			return false;
		}
		public override IGH_Goo Duplicate() { return new GH_LoadIntensity(this); }
		public override bool IsValid { get { return Value != null; } }
		public override string TypeDescription { get { return "Load Intensity representation as a GH_Structural Mesh"; } }
		public override string TypeName { get { return "Load Intensity"; } }
		public override bool Read(GH_IReader reader)
		{
			return true;
		}
		/// <summary>
		/// When valid, writes a chunk named GH_LoadIntensity that holds the mesh's ToString text
		/// under the key "Mesh". An invalid instance writes nothing and still returns true.
		/// </summary>
		public override bool Write(GH_IWriter writer)
		{
			if (this.IsValid)
			{
				GH_IWriter chunk = writer.CreateChunk("GH_LoadIntensity");
				chunk.SetString("Mesh", Value.ToString());
			}
			return true;
		}
		public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
		{
			if (this.IsValid)
			{
				obj_guid = doc.Objects.AddMesh(Value, att);
				return true;
			}
			obj_guid = Guid.Empty;
			return false;
		}
		public BoundingBox ClippingBox { get { return Boundingbox; } }
		/// <summary>
		/// False-color drawing shows the mesh with its own vertex colors instead of the preview
		/// material.
		/// </summary>
		void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs args)
		{
			if (Value != null)
			{
				args.Pipeline.DrawMeshFalseColors(Value);
			}
		}
		void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs args)
		{
			if (Value != null)
			{
				args.Pipeline.DrawMeshWires(Value, args.Color, args.Thickness);
			}
		}
		public override string ToString()
		{
			return "";
		}
	}
	/// <summary>
	/// Component that turns a name plus force and moment vectors into a nodal load wrapped as
	/// GH_LoadPoint.
	/// </summary>
	public class ggLoadNode : ZenviNia.GH.ggGHComp
	{
		public ggLoadNode() : base(ZenviNia.seldaFenInfo.seldaFenACC + "Load Point", "Nodal Load", "Add Load to a Node", ZenviNia.seldaFenInfo.seldaFenSubCategoryLoad, ZenviNia.seldaFenInfo.seldaFenSubCategoryPrefix + "StructuralCC") { }
		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.primary; }
		}
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// The name has no default, so the component outputs nothing until a name arrives. The
			// vectors default to zero when left unconnected.
			pManager.AddTextParameter("Name", "N", "Text String to belocated with load", GH_ParamAccess.item);
			pManager.AddVectorParameter("Load", "F", "Load", GH_ParamAccess.item, Vector3d.Zero);
			pManager.AddVectorParameter("Moments", "M", "Moments", GH_ParamAccess.item, Vector3d.Zero);
		}
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("Point Load", "Pt", "Point load", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			string name = "";
			if (DA.GetData(0, ref name))
			{
				Vector3d F = Vector3d.Zero;
				if (!DA.GetData(1, ref F))
					return;
				Vector3d M = Vector3d.Zero;
				if (!DA.GetData(2, ref M))
					return;
				// The error fires only when both vectors are invalid. A valid force with an
				// invalid moment, or the reverse, still builds a load.
				if (!F.IsValid && !M.IsValid)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Force is Invalid");
					return;
				}
				// The three leading arguments are passed as zero, and the name is set after
				// construction.
				ZenviNia.Structure.StructLoads.StructLoadNode s = new ZenviNia.Structure.StructLoads.StructLoadNode(0, 0, 0, F, M) { Name = name };
				DA.SetData(0, new GH_LoadPoint(s));
			}
		}
		/// <summary>
		/// Saved definitions find this component by this Guid, so it must stay fixed.
		/// </summary>
		public override Guid ComponentGuid
		{
			get { return new Guid("{91CD2033-4342-464B-9ACC-3146F2CC339F}"); }
		}
		protected override System.Drawing.Bitmap Icon
		{
			get { return Properties.Resources.MultiNodeLoad; }
		}
	}
	/// <summary>
	/// Same input flow as the nodal load component, but the vectors are a translation and a
	/// rotation. The result is a StructLoadNodeDisp, still output as a GH_LoadPoint.
	/// </summary>
	public class ggLoadPrescribedDisplacement : ZenviNia.GH.ggGHComp
	{
		public ggLoadPrescribedDisplacement() : base(ZenviNia.seldaFenInfo.seldaFenACC + "Prescribed Displacement", "Prescribed Displacement", "Add a Prescribed Displacement to a Node", ZenviNia.seldaFenInfo.seldaFenSubCategoryLoad, ZenviNia.seldaFenInfo.seldaFenSubCategoryPrefix + "StructuralCC") { }
		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.primary; }
		}
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddTextParameter("Name", "N", "Text String to belocated with load", GH_ParamAccess.item);
			pManager.AddVectorParameter("Translation", "T", "Translation", GH_ParamAccess.item, Vector3d.Zero);
			pManager.AddVectorParameter("Rotation", "R", "Rotation", GH_ParamAccess.item, Vector3d.Zero);
		}
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("Point Load", "Disp", "Point load", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			string name = "";
			if (DA.GetData(0, ref name))
			{
				Vector3d F = Vector3d.Zero;
				if (!DA.GetData(1, ref F))
					return;
				Vector3d M = Vector3d.Zero;
				if (!DA.GetData(2, ref M))
					return;
				// The message speaks of force, but here it covers the translation and rotation
				// vectors. As before, it fires only when both are invalid.
				if (!F.IsValid && !M.IsValid)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Force is Invalid");
					return;
				}
				ZenviNia.Structure.StructLoads.StructLoadNodeDisp s = new ZenviNia.Structure.StructLoads.StructLoadNodeDisp(F, M) { Name = name };
				DA.SetData(0, new GH_LoadPoint(s));
			}
		}
		public override Guid ComponentGuid
		{
			get { return new Guid("{887B220D-5C17-485F-9064-29808189635D}"); }
		}
		protected override System.Drawing.Bitmap Icon
		{
			get { return Properties.Resources.MultiNodeLoad; }
		}
	}
	/// <summary>
	/// Component that links a load point to a structure within a load case, and keeps each link it
	/// makes so that ClearData can remove it again.
	/// </summary>
	public class seldaFenAssignPointLoad : ggGHComp
	{
		private List<LoadNodeRelation> mLoads = new List<LoadNodeRelation>();
		public seldaFenAssignPointLoad() : base(ZenviNia.seldaFenInfo.seldaFenACC + "Assign Load", "Assign Load to Node", "Assign Load to a Node", ZenviNia.seldaFenInfo.seldaFenSubCategoryLoad, ZenviNia.seldaFenInfo.seldaFenSubCategoryPrefix + "StructuralCC") { }
		public override GH_Exposure Exposure
		{
			// senary places it in the sixth group of the ribbon panel.
			get { return GH_Exposure.senary; }
		}
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			// All three inputs are generic, so their types are checked only when GetData converts
			// them to the goo types below.
			pManager.AddGenericParameter("Loads", "L", "Loads to apply", GH_ParamAccess.item);
			pManager.AddGenericParameter("Point", "Pt", "Point to which to assign load", GH_ParamAccess.item);
			pManager.AddGenericParameter("Structure", "Str", "Structure to contain/modify", GH_ParamAccess.item);
		}
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("Load", "Load", "Name of the Load Case", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			// Any exception from reading inputs or building the relation becomes an error message
			// with its stack trace, so it does not escape the solve.
			try
			{
				GH_LoadCase gh_loadcase = null;
				if (!DA.GetData(0, ref gh_loadcase))
					return;
				GH_LoadPoint gh_loadPt = null;
				if (!DA.GetData(1, ref gh_loadPt))
					return;

				GH_Structure gh_struc = null;
				if (!DA.GetData(2, ref gh_struc))
					return;
				// The load case must hold a LoadCaseExport; any other value gives an error and no
				// output.
				LoadCaseExport lcase = gh_loadcase.Value as LoadCaseExport;
				if (lcase == null)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Load Case is not defined");
					// Each run records its assignment here so that ClearData can later take the
					// node out of the load case again. ClearData empties the list, so it holds the
					// assignment of the last solve only.
					return;
				}
				ZenviNia.Structure.StructNode str = gh_struc.Value;
				if (str == null)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Structure is not defined");
					return;
				}
				// Only StructLoadNode values are accepted. Anything else held by the GH_LoadPoint
				// gives the "Load Point is not defined" error.
				ZenviNia.Structure.StructLoads.StructLoadNode loadpt = gh_loadPt.Value as ZenviNia.Structure.StructLoads.StructLoadNode;
				if (loadpt == null)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Load Point is not defined");
					return;
				}
				// The relation itself is the output, wrapped as it is.
				LoadNodeRelation X = new LoadNodeRelation(lcase, loadpt, str);
				mLoads.Add(X);
				DA.SetData(0, X);
			}
			catch (Exception e)
			{
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message + "\nAt Stack Trace: " + e.StackTrace);
			}
		}
		/// <summary>
		/// Runs the base clearing first. Then, for each recorded relation, it looks up the set in
		/// Aggregate.NodeLoads under Target and removes Member, skipping relations whose key is
		/// absent, and finally forgets all relations.
		/// </summary>
		public override void ClearData()
		{
			base.ClearData();
			foreach (var v in mLoads)
			{
				HashSet<ZenviNia.Structure.StructNode> hs;
				if (v.Aggregate.NodeLoads.TryGetValue(v.Target, out hs))
					hs.Remove(v.Member);
			}
			mLoads.Clear();
		}
		public override Guid ComponentGuid
		{
			get { return new Guid("{AA632D48-6091-4130-9C1A-7196A4332C02}"); }
		}
		protected override System.Drawing.Bitmap Icon
		{
			get { return ZenviNia.seldaFenInfo.ggAssignLoadIcon; }
		}
	}
	/// <summary>
	/// Builds a per-length distributed load from a name, a load vector and a moment vector, and
	/// outputs it as GH_DistLoad.
	/// </summary>
	public class ggLoadGlobalDistributedPerLength : ZenviNia.GH.ggGHComp
	{
		public ggLoadGlobalDistributedPerLength() : base(ZenviNia.seldaFenInfo.seldaFenACC + "FEMDistributedLoadPerLength", "Beam Load per length", "Distributed Load (per length) acting on the whole pink area", ZenviNia.seldaFenInfo.seldaFenSubCategoryLoad,ZenviNia.seldaFenInfo.seldaFenSubCategoryPrefix + "StructuralCC") { }
		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.secondary; }
		}
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddTextParameter("Name", "N", "Text String to be located with load", GH_ParamAccess.item);
			pManager.AddVectorParameter("Load", "L", "Line load per length", GH_ParamAccess.item, Vector3d.Zero);
			pManager.AddVectorParameter("Moment", "M", "Distributed moment per length", GH_ParamAccess.item, Vector3d.Zero);
		}
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("Distributed Load", "UDL", "Distibuted Load", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			string name = "";
			if (DA.GetData(0, ref name))
			{
				Vector3d F = Vector3d.Zero;
				if (!DA.GetData(1, ref F))
					return;
				Vector3d M = Vector3d.Zero;
				if (!DA.GetData(2, ref M))
					return;
				if (!F.IsValid && !M.IsValid)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Load per length is Invalid");
					return;
				}
				// Differs from ggLoadGlobalDistributed only in the last constructor argument,
				// which is false here and true there.
				ZenviNia.Structure.StructLoads.StructLoadBeamUDL s = new ZenviNia.Structure.StructLoads.StructLoadBeamUDL(false, F, M, false) { Name = name };
				DA.SetData(0, new GH_DistLoad(s));
			}
		}
		public override Guid ComponentGuid
		{
			get { return new Guid("{DBF78620-B22D-45BF-9B68-5A14D08EAEF8}"); }
		}
		protected override System.Drawing.Bitmap Icon
		{
			get { return Properties.Resources.MultiNodeLoad; }
		}
	}
	/// <summary>
	/// Same flow as the per-length beam load, but passes true as the last constructor argument.
	/// </summary>
	public class ggLoadGlobalDistributed : ZenviNia.GH.ggGHComp
	{
		public ggLoadGlobalDistributed() : base(ZenviNia.seldaFenInfo.seldaFenACC + "Beam Load", "Beam Load", "Beam Load acting in in Global coordinates", ZenviNia.seldaFenInfo.seldaFenSubCategoryLoad, ZenviNia.seldaFenInfo.seldaFenSubCategoryPrefix + "StructuralCC") { }
		public override GH_Exposure Exposure
		{
			get { return GH_Exposure.secondary; }
		}
		protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
		{
			pManager.AddTextParameter("Name", "N", "Text String to belocated with load", GH_ParamAccess.item);
			pManager.AddVectorParameter("Load", "L", "Line load per length", GH_ParamAccess.item, Vector3d.Zero);
			pManager.AddVectorParameter("Moment", "M", "Distributed moment per length", GH_ParamAccess.item, Vector3d.Zero);
		}
		protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
		{
			pManager.AddGenericParameter("Distributed Load", "UDL", "Distributed Load", GH_ParamAccess.item);
		}
		protected override void SolveInstance(IGH_DataAccess DA)
		{
			string name = "";
			if (DA.GetData(0, ref name))
			{
				Vector3d F = Vector3d.Zero;
				if (!DA.GetData(1, ref F))
					return;
				Vector3d M = Vector3d.Zero;
				if (!DA.GetData(2, ref M))
					return;
				// As in the other load components, both vectors must be invalid for the error to
				// fire.
				if (!F.IsValid && !M.IsValid)
				{
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Load is Invalid");
					return;
				}
				ZenviNia.Structure.StructLoads.StructLoadBeamUDL s = new ZenviNia.Structure.StructLoads.StructLoadBeamUDL(false, F, M, true) { Name = name };
				DA.SetData(0, new GH_DistLoad(s));
			}
		}
		public override Guid ComponentGuid
		{
			get { return new Guid("{FC78ACF6-A64B-4DFD-8DFD-4D966375054F}"); }
		}
		protected override System.Drawing.Bitmap Icon
		{
			get { return Properties.Resources.MultiNodeLoad; }
		}
	}
	
}
