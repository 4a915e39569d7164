/*
 * Wraps structural objects, analysis models, analysis cases, section-property parameters, IFC
 * conversion options and class filters as Grasshopper goo so they can pass between components. Of
 * the wrappers, only GH_StructObj and GH_StructureAnalysisModel cast out: the first to integer
 * types via Value.Index, the second to its own model. Persistence is minimal. The Read overrides
 * defined here return false. GH_StructObj writes only its text form, and the model and case
 * wrappers write nothing.
 */
using System;

using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using ZenviNia.Ifc;
using ZenviNia.Structure;
using Structure = ZenviNia.Structure;
using StructLoads = ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
	public class GH_StructObj : GH_Goo<StructObj>
	{
		public GH_StructObj() : base() { Value = null; }
		internal GH_StructObj(StructObj obj) { Value = obj; }
		internal GH_StructObj(GH_StructObj other) { Value = other.Value; }
		/// <summary>
		/// Target types are tried in a fixed order: GH_Integer, then short, int and long, each
		/// built from Value.Index. Value must be set first, since every branch reads its Index.
		/// </summary>
		public override bool CastTo<T>(ref T target)
		{
			// IsAssignableFrom also matches base types of GH_Integer, so asking for object (or
			// IGH_Goo) takes this branch and yields a GH_Integer wrapper rather than a raw int.
			if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_int))
			{
				object obj = new GH_Integer(Value.Index);
				T res = (T)obj;
				target = res;
				return true;
			}
			else if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_int16))
			{
				// Narrowing to 16 bits: in the default unchecked context an Index above
				// short.MaxValue wraps rather than throwing.
				object obj = (short)Value.Index;
				target = (T)obj;
				return true;
			}
			else if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_int32))
			{
				object obj = Value.Index;
				target = (T)obj;
				return true;
			}
			else if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_int64))
			{
				object obj = (long)Value.Index;
				target = (T)obj;
				return true;
			}
			// Any other target type gets its default value and the cast reports failure.
			target = default(T);
			return false;
		}
		public override string ToString()
		{
			// A null Value, or a Value whose text is null or empty, renders as an empty string;
			// otherwise newlines become markup breaks, e.g. "Beam\nS235" becomes "Beam<br>S235".
			if (Value != null)
			{
				string ret = Value.ToString();
				if (!string.IsNullOrEmpty(ret))
					return ret.Replace("\n", "<br>");
			}
			return "";
		}
		public override IGH_Goo Duplicate() { return new GH_StructObj(this); }
		public override bool IsValid { get { return (Value != null); } }
		public override string TypeDescription { get { return "Structural Object"; } }
		public override string TypeName { get { return "StructObject"; } }
		/// <summary>
		/// Nothing is restored on load. Write stores only the rendered text under "StrObj", which
		/// is not enough to rebuild the object.
		/// </summary>
		public override bool Read(GH_IO.Serialization.GH_IReader reader) { return false; }
		public override bool Write(GH_IO.Serialization.GH_IWriter writer)
		{
			GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("StrObj");
			chunk.SetString("Text", ToString());
			return true;
		}
	}
	/// <summary>
	/// Inherits all casting, display and serialization from GH_StructObj and differs only in type,
	/// so parameters can distinguish properties from other structural objects.
	/// </summary>
	public class GH_StructProp : GH_StructObj
	{
		internal GH_StructProp(StructObj prop) : base(prop) { }
		internal GH_StructProp() : base() { }
	}
	public class GH_StructureAnalysisModel : GH_Goo<StructureAnalysisModel>
	{
		/// <summary>
		/// The default constructor supplies a fresh model, so a goo built this way never holds
		/// null, which lets IsValid return true unconditionally.
		/// </summary>
		public GH_StructureAnalysisModel() : base(new StructureAnalysisModel()) { }
		public GH_StructureAnalysisModel(StructureAnalysisModel a) : base(a) { }
		public GH_StructureAnalysisModel(GH_StructureAnalysisModel a) : base(a.Value) { }
		public override bool CastTo<T>(ref T target)
		{
			// Components read the model itself from this goo (DA.GetData(0, ref mModel)).
			if (Value is T model)
			{
				target = model;
				return true;
			}
			target = default(T);
			return false;
		}
		/// <summary>
		/// Unlike GH_StructObj, this delegates straight to Value with no null check.
		/// </summary>
		public override string ToString() { return Value.ToString(); }
		public override IGH_Goo Duplicate() { return new GH_StructureAnalysisModel(this); }
		public override bool IsValid { get { return true; } }
		public override string TypeDescription { get { return "Structural Analysis Model"; } }
		public override string TypeName { get { return "StrAnalMod"; } }
		/// <summary>
		/// Read reports failure and Write stores no data, so the model is not kept in the saved
		/// document and must be recomputed.
		/// </summary>
		public override bool Read(GH_IO.Serialization.GH_IReader reader) { return false; }
		public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return true; }

	}
	public class GH_StructureAnalysisCase : GH_Goo<StructLoads.StructAnalysisCase>
	{
		public GH_StructureAnalysisCase() : base(new StructLoads.StructAnalysisCase()) { }
		public GH_StructureAnalysisCase(StructLoads.StructAnalysisCase a) : base(a) { }
		public GH_StructureAnalysisCase(GH_StructureAnalysisCase a) : base(a.Value) { }

		public override bool CastTo<T>(ref T target)
		{
			// Every cast is refused, so downstream components must take this goo as is.
			target = default(T);
			return false;
		}
		public override string ToString() { return Value.ToString(); }
		public override IGH_Goo Duplicate() { return new GH_StructureAnalysisCase(this); }
		public override bool IsValid { get { return true; } }
		public override string TypeDescription { get { return "Structural Analysis Case"; } }
		public override string TypeName { get { return "StrLoadCase"; } }
		public override bool Read(GH_IO.Serialization.GH_IReader reader) { return false; }
		public override bool Write(GH_IO.Serialization.GH_IWriter writer) { return true; }
	}
}
/// <summary>
/// Declared outside any namespace, so it is reached by its bare name. The label and description are
/// fixed, whatever parameters it holds.
/// </summary>
internal class GH_FilesProperties : GH_Goo<ZenviNia.Structure.Props.StructPropSec.Parameters>
{
	public GH_FilesProperties(ZenviNia.Structure.Props.StructPropSec.Parameters fd) : base(fd) { }
	public override IGH_Goo Duplicate() { return new GH_FilesProperties(Value); }
	public override bool IsValid { get { return true; } }
	public override string ToString() { return "File properties"; }
	public override string TypeDescription { get { return "Element properties from files"; } }
	public override string TypeName { get { return "FilProps"; } }
}
namespace ZenviNia.GH.Structure
{
	public class GH_ConvertFromIfcOptions : GH_Goo<Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions>
	{
		/// <summary>
		/// The default wrapper builds its options with the constructor argument 1.
		/// </summary>
		public GH_ConvertFromIfcOptions() : base(new Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions(1)) { }
		public GH_ConvertFromIfcOptions(GH_ConvertFromIfcOptions ba) : base(ba.Value) { }
		public GH_ConvertFromIfcOptions(Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions ba) : base(ba) { }

		public override string ToString() { return "IFC Structural Analysis Options"; }
		public override IGH_Goo Duplicate() { return new GH_ConvertFromIfcOptions(this); }
		public override bool IsValid { get { return true; } }
		public override string TypeDescription { get { return "Configuration for IFC Structural Analysis"; } }
		public override string TypeName { get { return "IfcFromOptionsStrAnal"; } }
	}
	public class GH_ConvertFromIfcClassFilter : GH_Goo<Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter>
	{
		/// <summary>
		/// The default constructor wraps a new, default-constructed filter, so Value is set from
		/// the start.
		/// </summary>
		public GH_ConvertFromIfcClassFilter() : base(new Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter()) { }
		public GH_ConvertFromIfcClassFilter(GH_ConvertFromIfcClassFilter ba) : base(ba.Value) { }
		public GH_ConvertFromIfcClassFilter(Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions.ClassFilter ba) : base(ba) { }

		public override string ToString() { return "Type Class Priorities"; }
		public override IGH_Goo Duplicate() { return new GH_ConvertFromIfcClassFilter(this); }
		public override bool IsValid { get { return true; } }
		public override string TypeDescription { get { return "Classes to check for when resolving type object"; } }
		public override string TypeName { get { return "IfcClassFilterStrAnal"; } }
	}
}
