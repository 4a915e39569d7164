using System.Collections.Generic;

using Rhino.Geometry;
using Grasshopper.Kernel.Types;

using ZenviNia.Structure;
using ZenviNia.Structure.Elements;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.GH.Structure
{
	// Carries one object of the analysis model between components. Copies share the object, and
	// an object with a number casts to an integer through it, as GH_StructObj does.
	public abstract class GH_StructGoo<T> : GH_Goo<T> where T : class
	{
		protected GH_StructGoo() { }
		protected GH_StructGoo(T value) : base(value) { }
		public override bool CastTo<Q>(ref Q target)
		{
			if (Value is IStructObj obj)
			{
				if (typeof(Q).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_int))
				{
					target = (Q)(object)new GH_Integer(obj.Index);
					return true;
				}
				if (typeof(Q).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_int32))
				{
					target = (Q)(object)obj.Index;
					return true;
				}
			}
			return base.CastTo(ref target);
		}
		public override IGH_Goo Duplicate() { return (IGH_Goo)MemberwiseClone(); }
		public override bool IsValid { get { return Value != null; } }
		public override string TypeName { get { return typeof(T).Name; } }
		public override string TypeDescription { get { return "Structural " + typeof(T).Name; } }
		public override string ToString() { return Value == null ? "" : Value.ToString(); }
	}

	public class ggNode : GH_StructGoo<StructNode>
	{
		public ggNode() { }
		public ggNode(StructNode node) : base(node) { }
	}
	public class GH_StructNode : ggNode
	{
		public GH_StructNode() { }
		public GH_StructNode(StructNode node) : base(node) { }
	}
	public class GH_LorvilorNode : GH_StructNode
	{
		public GH_LorvilorNode() { }
		public GH_LorvilorNode(StructNode node) : base(node) { }
	}
	// The node a load is assigned to (seldaFenAssignPointLoad's "Structure" input).
	public class GH_Structure : ggNode
	{
		public GH_Structure() { }
	}
	public class ggStructLine : GH_StructGoo<IStructLine>
	{
		public ggStructLine() { }
		public ggStructLine(IStructLine line) : base(line) { }
	}
	public class GH_StructLine : ggStructLine
	{
		public GH_StructLine() { }
		public GH_StructLine(IStructLine line) : base(line) { }
	}
	public class ggStructArea : GH_StructGoo<StructArea>
	{
		public ggStructArea() { }
		public ggStructArea(StructArea area) : base(area) { }
	}
	public class GH_StructArea : ggStructArea
	{
		public GH_StructArea() { }
		public GH_StructArea(StructArea area) : base(area) { }
	}
	public class GH_StructSurface : GH_StructArea
	{
		public GH_StructSurface() { }
		public GH_StructSurface(StructArea area) : base(area) { }
	}
	public class GH_StructBeam : GH_StructGoo<IStructBeam>
	{
		public GH_StructBeam() { }
		public GH_StructBeam(IStructBeam beam) : base(beam) { }
	}
	public class GH_StructFiniteElement : GH_StructGoo<StructElem>
	{
		public GH_StructFiniteElement() { }
		public GH_StructFiniteElement(StructElem elem) : base(elem) { }
	}
	public class GH_StructPropSec : GH_StructProp
	{
		public GH_StructPropSec() { }
		public GH_StructPropSec(StructPropSec prop) : base(prop) { }
	}
	public class GH_StructSectionProperty : GH_StructPropSec
	{
		public GH_StructSectionProperty() { }
		public GH_StructSectionProperty(StructPropSec prop) : base(prop) { }
	}
	public class GH_Struct2dProp : GH_StructProp
	{
		public GH_Struct2dProp() { }
		public GH_Struct2dProp(Struct2DProp prop) : base(prop) { }
	}
	// A section shape. convert takes it from this goo, from a profile curve (a user-drawn
	// section) or from its text (a catalogue name or dimensions, as StructBaseProperties.Parse
	// reads them); null when none fits.
	public class GH_StructProfileShape : GH_StructGoo<StructBaseProperties>
	{
		public GH_StructProfileShape() { }
		public GH_StructProfileShape(StructBaseProperties shape) : base(shape) { }
		internal static StructBaseProperties convert(IGH_Goo goo)
		{
			object value = goo?.ScriptVariable();
			if (value is StructBaseProperties shape)
				return shape;
			if (value is Curve curve)
			{
				// A profile drawn in world XY is turned into the section's YZ plane and scaled from
				// document units to metres, as the catalogue reader does.
				Curve profile = curve.DuplicateCurve();
				if (profile.TryGetPlane(out Plane plane) && plane.ZAxis.IsParallelTo(Vector3d.ZAxis) != 0)
					profile.Transform(Transform.ChangeBasis(Plane.WorldYZ, Plane.WorldXY));
				profile.Transform(Transform.Scale(Point3d.Origin, SolviFen.SolviFen.GetUnitScale()));
				return new StructUserCurveProperties("", new List<Curve>() { profile });
			}
			string text = null;
			if (goo != null && goo.CastTo(ref text) && !string.IsNullOrWhiteSpace(text))
			{
				// A shape read from its text keeps that text as its title, so it is written as given.
				StructBaseProperties parsed = StructBaseProperties.Parse(text);
				if (parsed != null && parsed.Title == "")
					parsed.Title = text;
				return parsed;
			}
			return null;
		}
	}
	public class GH_LineMesh : GH_StructGoo<LorvilorMeshLine>
	{
		public GH_LineMesh() { }
		public GH_LineMesh(LorvilorMeshLine mesh) : base(mesh) { }
	}
	public class GH_SurfaceMesh : GH_StructGoo<LorvilorMeshSurface>
	{
		public GH_SurfaceMesh() { }
		public GH_SurfaceMesh(LorvilorMeshSurface mesh) : base(mesh) { }
	}
	public class GH_VolumeMesh : GH_StructGoo<LorvilorMeshVolume>
	{
		public GH_VolumeMesh() { }
		public GH_VolumeMesh(LorvilorMeshVolume mesh) : base(mesh) { }
	}
	// A load case, or the analysis case the loads are exported with.
	public class GH_LoadCase : GH_StructGoo<StructLoadAggregate>
	{
		public GH_LoadCase() { }
		public GH_LoadCase(StructLoadAggregate loadCase) : base(loadCase) { }
	}
	public class GH_Support : GH_StructGoo<LorvilorNodeSupport>
	{
		public GH_Support() { }
		public GH_Support(LorvilorNodeSupport support) : base(support) { }
	}
	public class GH_RigidLink : GH_StructGoo<StructConstraint>
	{
		public GH_RigidLink() { }
		public GH_RigidLink(StructConstraint link) : base(link) { }
	}
	public class GH_LocalCoords : GH_StructGoo<StructObj>
	{
		public GH_LocalCoords() { }
		public GH_LocalCoords(StructObj coords) : base(coords) { }
	}
	public class GH_LORVILORLocalCoordSys : GH_LocalCoords
	{
		public GH_LORVILORLocalCoordSys() { }
		public GH_LORVILORLocalCoordSys(StructObj coords) : base(coords) { }
	}
	// End releases of an element; a new one releases nothing, and a copy has its own releases.
	public class GH_ElemRelease : GH_StructGoo<StructElementRelease>
	{
		public GH_ElemRelease() : base(new StructElementRelease()) { }
		public GH_ElemRelease(GH_ElemRelease other) : base(other.Value.Duplicate()) { }
	}
}
