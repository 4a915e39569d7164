using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ZenviNia.SolviFen
{
    /// <summary>
    /// Geometry helpers of SolviFen: lofts, sweeps, blocks and brep borders.
    /// </summary>
    public static partial class SolviFen
    {
        /// <summary>
        /// A brep lofted through the section curves in order, capped where planar; null when the
        /// loft fails.
        /// </summary>
        public static Brep CreateLoft(List<Curve> curves, double tolerance)
        {
            Brep[] breps = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, LoftType.Normal, false);
            if (breps == null || breps.Length == 0)
                return null;
            Brep capped = breps[0].CapPlanarHoles(tolerance);
            return capped ?? breps[0];
        }

        /// <summary>
        /// The shape swept along the rail; null when the sweep fails.
        /// </summary>
        public static Brep all(Curve rail, Curve shape, bool closed, Vector3d startTangent, double tolerance, double angleTolerance)
        {
            Brep[] breps = Brep.CreateFromSweep(rail, shape, closed, tolerance);
            if (breps == null || breps.Length == 0)
                return null;
            return breps[0];
        }

        /// <summary>
        /// Makes a block definition named name from the object's geometry, on the layer with
        /// layerIndex. Returns the definition index, or -1.
        /// </summary>
        public static int CreateBlock(RhinoObject obj, string name, int layerIndex)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null || obj == null)
                return -1;
            ObjectAttributes attr = obj.Attributes.Duplicate();
            attr.LayerIndex = layerIndex;
            return doc.InstanceDefinitions.Add(name, "", Point3d.Origin, new GeometryBase[] { obj.Geometry }, new ObjectAttributes[] { attr });
        }

        /// <summary>
        /// The naked borders of the brep joined into closed curves, outer border first; null when
        /// there are none.
        /// </summary>
        public static List<Curve> duplicateBrepBorders(Brep brep)
        {
            Curve[] edges = brep.DuplicateNakedEdgeCurves(true, true);
            if (edges == null || edges.Length == 0)
                return null;
            Curve[] joined = Curve.JoinCurves(edges);
            if (joined == null || joined.Length == 0)
                return null;
            List<Curve> borders = new List<Curve>(joined);
            borders.Sort((a, b) => b.GetBoundingBox(true).Diagonal.Length.CompareTo(a.GetBoundingBox(true).Diagonal.Length));
            return borders;
        }

        /// <summary>
        /// Colours the sub-layers of parent along the contour colours from min to max, and sets
        /// their visibility.
        /// </summary>
        public static void contourSubLayers(Layer parent, bool visible, double min, double max)
        {
            if (parent == null)
                return;
            Layer[] children = parent.GetChildren();
            if (children == null)
                return;
            for (int i = 0; i < children.Length; i++)
            {
                double t = children.Length > 1 ? min + (max - min) * i / (children.Length - 1) : min;
                children[i].Color = ggBasic.contourColour(t);
                children[i].IsVisible = visible;
            }
        }
    }
}
