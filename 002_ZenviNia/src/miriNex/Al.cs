/*
 * Supplies Grasshopper goo types that carry a line-load plane, 2D property parameters and building
 * stories, with viewport preview for the two geometric ones. Both geometric wrappers take a copy
 * of a plane when constructed. They use that stored plane, not the wrapped value, for drawing,
 * bounds and casting to GH_Plane or a Rhino Plane. The story wrapper can also bake a fixed-size
 * planar surface into a Rhino document. Transform and morph requests do not move either geometry:
 * the line-load wrapper answers null, and the story wrapper returns itself.
 */
using ZenviNia.Structure.Props;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Types;
using ZenviNia.Structure;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace miriNex
{
    // Vectors defining a line load, placed on the plane mPlane.
    internal class LineLoadVectors
    {
        /// <summary>
        /// Starts as Plane.Unset, which is invalid, so a wrapper around an untouched instance draws
        /// nothing, has an empty box and refuses plane casts.
        /// </summary>
        internal Rhino.Geometry.Plane mPlane = Rhino.Geometry.Plane.Unset;
    }
    internal class LineLoadVectorsGoo : GH_GeometricGoo<LineLoadVectors>, IGH_PreviewData
    {
        private Rhino.Geometry.Plane mPlane = Rhino.Geometry.Plane.Unset;
        /// <summary>
        /// Reads the plane once here. Later changes to the wrapped object's mPlane are not seen by
        /// bounds, casts or drawing, though ToString reads the current value.
        /// </summary>
        public LineLoadVectorsGoo(LineLoadVectors a) : base(a) => mPlane = a.mPlane;
        public override IGH_Goo Duplicate() => new LineLoadVectorsGoo(Value);
        public override bool IsValid => true;
        public override string ToString() => "LineX" + Value.mPlane.ToString();
        public override string TypeDescription => "Vectors defining a Line Load";
        public override string TypeName => "LineX";
        /// <summary>
        /// The box holds only the plane origin as a single point, or is empty when the plane is
        /// invalid; the preview clipping box below stays empty regardless.
        /// </summary>
        public override Rhino.Geometry.BoundingBox Boundingbox
        {
            get
            {
                Rhino.Geometry.BoundingBox empty = Rhino.Geometry.BoundingBox.Empty;
                if (!mPlane.IsValid)
                {
                    return empty;
                }
                empty.Union(mPlane.Origin);
                return empty;
            }
        }
        Rhino.Geometry.BoundingBox IGH_PreviewData.ClippingBox => Rhino.Geometry.BoundingBox.Empty;
        public override IGH_GeometricGoo Morph(Rhino.Geometry.SpaceMorph a) => null;
        /// <summary>
        /// Transforms the origin-only box, so the result covers just the transformed origin point.
        /// </summary>
        public override Rhino.Geometry.BoundingBox GetBoundingBox(Rhino.Geometry.Transform a)
        {
            Rhino.Geometry.BoundingBox boundingbox = Boundingbox;
            boundingbox.Transform(a);
            return boundingbox;
        }
        public override IGH_GeometricGoo Transform(Rhino.Geometry.Transform a) => null;
        public override IGH_GeometricGoo DuplicateGeometry() => new LineLoadVectorsGoo(Value);
        /// <summary>
        /// Offers the stored plane as either a GH_Plane or a Rhino Plane, but only while it is
        /// valid. Any other target type, or an invalid plane, sets the default and returns false.
        /// </summary>
        public override bool CastTo<Q>(ref Q a)
        {
            if (mPlane.IsValid)
            {
                if (typeof(Q).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_plane))
                {
                    a = (Q)(object)new GH_Plane(mPlane);
                    return true;
                }
                if (typeof(Q).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_rc_plane))
                {
                    a = (Q)(object)mPlane;
                    return true;
                }
            }
            a = default(Q);
            return false;
        }
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs a)
        {
            if (mPlane.IsValid)
            {
                double length = Grasshopper.CentralSettings.PreviewPlaneRadius;
                // When the preview colour is exactly RGB 150,0,0, the plane is drawn in gray
                // instead; any other colour is used as given. The last two colours stay dark red
                // and dark green in both cases.
                if (a.Color.R == 150 && a.Color.G == 0 && a.Color.B == 0)
                {
                    GH_Plane.DrawPlane(a.Pipeline, mPlane, length, 4, Color.Gray, Color.DarkRed, Color.DarkGreen);
                }
                else
                {
                    GH_Plane.DrawPlane(a.Pipeline, mPlane, length, 4, a.Color, Color.DarkRed, Color.DarkGreen);
                }
            }
        }
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs a)
        {
        }
    }
    /// <summary>
    /// Wraps 2D property parameters with fixed descriptive text; Duplicate wraps the same Value
    /// again.
    /// </summary>
    internal class Struct2DParametersGoo : GH_Goo<ZenviNia.Structure.Props.Struct2DProp.Parameters>
    {
        public Struct2DParametersGoo(ZenviNia.Structure.Props.Struct2DProp.Parameters a) : base(a) { }
        public override IGH_Goo Duplicate() => new Struct2DParametersGoo(Value);
        public override bool IsValid => true;
        public override string ToString() => "Shell/Solid Parameter";
        public override string TypeDescription => "Parameters of Shell or Solid";
        public override string TypeName => "shell.solid";
    }
    internal class BuildingStoryGoo : GH_GeometricGoo<ZenviNia.Structure.BuildingStory>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Set from the story's getPlane when constructed with a non-null story; the parameterless
        /// constructor leaves it at the default Plane struct.
        /// </summary>
        internal Rhino.Geometry.Plane mPlane;
        internal BuildingStoryGoo() => Value = new ZenviNia.Structure.BuildingStory();
        internal BuildingStoryGoo(ZenviNia.Structure.BuildingStory a) : base(a)
        {
            if (Value != null)
            {
                Rhino.Geometry.Plane plane = Value.getPlane();
                mPlane = new Rhino.Geometry.Plane(plane);
            }
        }
        public override Rhino.Geometry.BoundingBox GetBoundingBox(Rhino.Geometry.Transform a) => Rhino.Geometry.BoundingBox.Empty;
        public override IGH_GeometricGoo Morph(Rhino.Geometry.SpaceMorph a) => this;
        public override IGH_GeometricGoo DuplicateGeometry() => new BuildingStoryGoo(Value);
        public Rhino.Geometry.BoundingBox StoryBoundingBox() => Boundingbox;
        public override IGH_GeometricGoo Transform(Rhino.Geometry.Transform a) => this;
        public override bool LoadGeometry() => false;
        public override bool LoadGeometry(Rhino.RhinoDoc a) => false;
        public override Rhino.Geometry.BoundingBox Boundingbox => Rhino.Geometry.BoundingBox.Empty;
        /// <summary>
        /// Dropping Value makes IsValid false, so ToString then reads Empty and baking stops.
        /// mPlane is kept, so drawing and casts go on using the old plane.
        /// </summary>
        public override void ClearCaches() => Value = null;
        public override bool IsGeometryLoaded => true;
        public override bool IsReferencedGeometry => false;
        public override Guid ReferenceID { get => Guid.Empty; set { } }
        public override bool CastFrom(object a) => false;
        /// <summary>
        /// Unlike the line-load wrapper, this offers the plane as a GH_Plane or Rhino Plane without
        /// checking that it is valid.
        /// </summary>
        public override bool CastTo<T>(ref T a)
        {
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_gh_plane))
            {
                a = (T)(object)new GH_Plane(mPlane);
                return true;
            }
            if (typeof(T).IsAssignableFrom(Grasshopper.Kernel.GH_TypeLib.t_rc_plane))
            {
                a = (T)(object)mPlane;
                return true;
            }
            a = default(T);
            return false;
        }
        public override IGH_Goo Duplicate() => new BuildingStoryGoo(Value);
        public override bool IsValid => Value != null;
        public override string TypeDescription => "BuildingStory Goo";
        public override string TypeName => "BuildingStory";
        /// <summary>
        /// Bakes a square plane surface spanning 0 to 500 along the story plane's X and Y axes from
        /// its origin. It uses a fresh getPlane rather than mPlane, and returns false with an empty
        /// id when Value is null.
        /// </summary>
        public bool BakeGeometry(Rhino.RhinoDoc a, Rhino.DocObjects.ObjectAttributes b, out Guid c)
        {
            if (IsValid)
            {
                Rhino.Geometry.Plane plane = Value.getPlane();
                Rhino.Geometry.PlaneSurface geometry = new Rhino.Geometry.PlaneSurface(plane, new Rhino.Geometry.Interval(0.0, 500.0), new Rhino.Geometry.Interval(0.0, 500.0));
                c = a.Objects.Add(geometry);
                return true;
            }
            c = Guid.Empty;
            return false;
        }
        public Rhino.Geometry.BoundingBox ClippingBox => Boundingbox;
        /// <summary>
        /// The mesh and wire passes both draw the same stored plane with Grasshopper's default
        /// plane style.
        /// </summary>
        void IGH_PreviewData.DrawViewportMeshes(GH_PreviewMeshArgs a)
        {
            _ = mPlane;
            GH_Plane.DrawPlane(a.Pipeline, mPlane);
        }
        void IGH_PreviewData.DrawViewportWires(GH_PreviewWireArgs a)
        {
            _ = mPlane;
            GH_Plane.DrawPlane(a.Pipeline, mPlane);
        }
        public override string ToString()
        {
            return IsValid ? Value.ToString() : "Empty";
        }
    }
}
