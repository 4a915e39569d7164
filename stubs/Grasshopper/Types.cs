// Plain stand-in for the Grasshopper host (Grasshopper.Kernel.Types): goo wrappers that carry and cast the data flowing between parameters.
using System;
using System.Drawing;
using System.Globalization;
using GH_IO.Serialization;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        bool CastTo<Q>(ref Q target);
        object ScriptVariable();
        bool Read(GH_IReader reader);
        bool Write(GH_IWriter writer);
    }

    public interface IGH_GeometricGoo : IGH_Goo { }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected GH_Goo() { }
        protected GH_Goo(T internal_data) { Value = internal_data; }
        protected GH_Goo(GH_Goo<T> other) { Value = other.Value; }

        public virtual T Value { get; set; }
        public abstract bool IsValid { get; }
        public abstract string TypeName { get; }
        public abstract string TypeDescription { get; }
        public abstract IGH_Goo Duplicate();

        public virtual bool CastFrom(object source)
        {
            if (!(source is T value))
                return false;
            Value = value;
            return true;
        }
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (!(Value is Q value))
                return false;
            target = value;
            return true;
        }
        public virtual object ScriptVariable() => Value;
        public virtual bool Read(GH_IReader reader) => true;
        public virtual bool Write(GH_IWriter writer) => true;
    }

    public abstract class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        protected GH_GeometricGoo() { }
        protected GH_GeometricGoo(T internal_data) : base(internal_data) { }

        public abstract BoundingBox Boundingbox { get; }
        public abstract BoundingBox GetBoundingBox(Transform xform);
        public abstract IGH_GeometricGoo Transform(Transform xform);
        public abstract IGH_GeometricGoo Morph(SpaceMorph xmorph);
        public abstract IGH_GeometricGoo DuplicateGeometry();
        public virtual Guid ReferenceID { get; set; }
        public virtual bool IsReferencedGeometry => ReferenceID != Guid.Empty;
        public virtual bool IsGeometryLoaded => Value != null;
        public virtual bool LoadGeometry() => LoadGeometry(RhinoDoc.ActiveDoc);
        public virtual bool LoadGeometry(RhinoDoc doc) => IsGeometryLoaded;
        public virtual void ClearCaches() { }
    }

    public class GH_Integer : GH_Goo<int>
    {
        public GH_Integer() { }
        public GH_Integer(int internal_data) : base(internal_data) { }

        public override bool IsValid => true;
        public override string TypeName => "Integer";
        public override string TypeDescription => "A 32-bit signed integer";
        public override IGH_Goo Duplicate() => new GH_Integer(Value);
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);

        public override bool CastFrom(object source)
        {
            object value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            if (!(value is IConvertible))
                return false;
            try
            {
                Value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return false;
            }
        }
        public override bool Write(GH_IWriter writer)
        {
            writer.SetInt32("Integer", Value);
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            int value = 0;
            if (!reader.TryGetInt32("Integer", ref value))
                return false;
            Value = value;
            return true;
        }
    }

    public class GH_String : GH_Goo<string>
    {
        public GH_String() { }
        public GH_String(string internal_data) : base(internal_data) { }

        public override bool IsValid => Value != null;
        public override string TypeName => "Text";
        public override string TypeDescription => "A textual value";
        public override IGH_Goo Duplicate() => new GH_String(Value);
        public override string ToString() => Value;

        public override bool CastFrom(object source)
        {
            object value = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            if (value == null)
                return false;
            Value = Convert.ToString(value, CultureInfo.InvariantCulture);
            return true;
        }
        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("String", Value);
            return true;
        }
        public override bool Read(GH_IReader reader)
        {
            if (!reader.ItemExists("String"))
                return false;
            Value = reader.GetString("String");
            return true;
        }
    }

    /// <summary>
    /// Grasshopper's GH_Brep derives from geometric goo, has a parameterless constructor and casts
    /// from several geometry types; here it is plain goo that takes in only a Brep value, with no
    /// bounding box or transform members.
    /// </summary>
    public class GH_Brep : GH_Goo<Brep>
    {
        public GH_Brep(Brep internal_data) : base(internal_data) { }

        public override bool IsValid => Value != null;
        public override string TypeName => "Brep";
        public override string TypeDescription => "Boundary representation";
        public override IGH_Goo Duplicate() => new GH_Brep(Value?.DuplicateBrep());
    }

    /// <summary>
    /// Grasshopper's GH_Mesh is also geometric goo and casts from more types; here it is plain goo
    /// that takes in only a Mesh value.
    /// </summary>
    public class GH_Mesh : GH_Goo<Mesh>
    {
        public GH_Mesh(Mesh internal_data) : base(internal_data) { }

        public override bool IsValid => Value != null;
        public override string TypeName => "Mesh";
        public override string TypeDescription => "Polygon mesh";
        public override IGH_Goo Duplicate() => new GH_Mesh(Value?.DuplicateMesh());
    }

    /// <summary>
    /// Grasshopper's GH_Plane derives from geometric goo and can be transformed; here it is plain
    /// goo that takes in only a Plane value.
    /// </summary>
    public class GH_Plane : GH_Goo<Plane>
    {
        public GH_Plane(Plane internal_data) : base(internal_data) { }

        public override bool IsValid => Value.IsValid;
        public override string TypeName => "Plane";
        public override string TypeDescription => "A construction plane";
        public override IGH_Goo Duplicate() => new GH_Plane(Value);
        public override string ToString() => Value.ToString();

        // Viewport drawing: the viewport is not rebuilt, so nothing is drawn.
        public static void DrawPlane(DisplayPipeline display, Plane plane) { }
        public static void DrawPlane(DisplayPipeline display, Plane plane, double size, int segments, Color edgeColour, Color xColour, Color yColour) { }
    }

    // Holds a value that is not goo itself, as generic parameters receive it.
    internal sealed class GH_ObjectWrapper : GH_Goo<object>
    {
        public GH_ObjectWrapper(object internal_data) : base(internal_data) { }

        public override bool IsValid => Value != null;
        public override string TypeName => Value?.GetType().Name ?? "Null";
        public override string TypeDescription => "Generic data";
        public override IGH_Goo Duplicate() => new GH_ObjectWrapper(Value);
        public override string ToString() => Value?.ToString() ?? "<null>";
    }
}
