using System.Drawing;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace ZenviNia.SolviFen
{
    /// <summary>
    /// The link between the model, kept in metres, and the Rhino document, drawn in the document's
    /// units: the scales and transforms each way, and the layers objects are drawn on.
    /// </summary>
    public static partial class SolviFen
    {
        /// <summary>Document units per model unit (metre), e.g. 1000 for a millimetre document.</summary>
        public static double mScaleToCAD = 1.0;
        /// <summary>Model units (metres) per document unit.</summary>
        public static double mScaleFromCAD = 1.0;
        public static Transform mXformToCAD = Transform.Identity;
        public static Transform mXformFromCAD = Transform.Identity;

        /// <summary>
        /// Metres per unit of the unit system; units not listed count as metres.
        /// </summary>
        private static double MetresPerUnit(UnitSystem unitSystem)
        {
            switch (unitSystem)
            {
                case UnitSystem.Millimeters: return 0.001;
                case UnitSystem.Centimeters: return 0.01;
                case UnitSystem.Feet: return 0.3048;
                case UnitSystem.Inches: return 0.0254;
                default: return 1.0;
            }
        }

        /// <summary>
        /// Sets the scales and transforms for a document drawn in unitSystem.
        /// </summary>
        public static bool setScales(UnitSystem unitSystem)
        {
            mScaleFromCAD = MetresPerUnit(unitSystem);
            mScaleToCAD = 1.0 / mScaleFromCAD;
            mXformToCAD = Transform.Scale(Point3d.Origin, mScaleToCAD);
            mXformFromCAD = Transform.Scale(Point3d.Origin, mScaleFromCAD);
            return true;
        }

        /// <summary>
        /// Sets the scales for the units of doc; false without a document.
        /// </summary>
        public static bool setScales(RhinoDoc doc)
        {
            if (doc == null)
                return false;
            return setScales(doc.ModelUnitSystem);
        }

        /// <summary>
        /// Metres per unit of the active document as it is now; mScaleFromCAD without a document.
        /// </summary>
        public static double GetUnitScale()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            return doc == null ? mScaleFromCAD : MetresPerUnit(doc.ModelUnitSystem);
        }

        public static Layer findLayer(string name, Layer parent, bool visible)
        {
            return findLayer(name, parent, visible, Color.Empty);
        }

        /// <summary>
        /// The layer named name, made under parent when it does not exist; its visibility is set,
        /// and its colour when color is not empty. Null without an active document.
        /// </summary>
        public static Layer findLayer(string name, Layer parent, bool visible, Color color)
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc == null)
                return null;
            Layer layer = doc.Layers.FindName(name);
            if (layer == null)
            {
                layer = new Layer();
                layer.Name = name;
                if (parent != null)
                    layer.ParentLayerId = parent.Id;
                layer = doc.Layers[doc.Layers.Add(layer)];
            }
            if (!color.IsEmpty)
                layer.Color = color;
            layer.IsVisible = visible;
            return layer;
        }

        /// <summary>
        /// A visible layer named name under parent, in color.
        /// </summary>
        public static Layer CreateLayer(string name, Layer parent, Color color)
        {
            return findLayer(name, parent, true, color);
        }
    }
}
