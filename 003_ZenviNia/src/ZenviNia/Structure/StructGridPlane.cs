/*
 * Holds the settings for one grid plane in the structural model, such as the span mode, grid mode,
 * rotation, plane tolerance, storey flag, the levels below and above, and a display label for its
 * element list. Most settings are plain fields behind get/set properties. The Axis property is
 * resolved each time it is read: either from the stored elevation or from the host analysis
 * model's axis list. The internal constructor sets the index, the name, the grid index and the
 * elevation together, so that Axis can be resolved afterwards.
 */
using System;
using ZenviNia.Structure.StructLists;
using Rhino.Geometry;

namespace ZenviNia.Structure
{
    public class StructGridPlane : StructObj
    {
        public enum SPAN
        {
            ONE,
            TWO,
            MULTI
        }

        public enum GRID
        {
            RIPPLE,
            PLANE_ASPECT,
            PLANE_SMOOTH,
            PLANE_CORNER
        }

        internal int gridIndex;
        internal double elevation;
        public StructAxis Axis
        {
            get
            {
                // Grid index 0 does not look up the model. It builds a new cartesian axis each
                // time, with its origin at (0, 0, elevation) and a horizontal plane. For example,
                // an elevation of 3.5 gives the origin (0, 0, 3.5). Any other value is used
                // directly as an index into Host.AnalysisModel.Axes.
                switch (this.gridIndex)
                {
                    case 0:
                        return new StructAxis(0, StringTable.Get(32042), STRUCTAXISTYPE.CART, new Plane(new Point3d(0, 0, elevation), Vector3d.ZAxis));
                    default:
                        return Host.AnalysisModel.Axes[this.gridIndex];
                }
            }
        }

        internal string elementsLabel = StringTable.Get(32005);
        public StructList Elements
        {
            // The property can only be written. Null stores a fixed label. Otherwise the list's
            // name is stored between two copies of the same table string, so only the label text
            // is kept, not the list itself.
            set { this.elementsLabel = value == null ? StringTable.Get(32059) : StringTable.Get(32055) + value.Name + StringTable.Get(32055); }
        }

        internal SPAN spanMode = SPAN.MULTI;
        public SPAN Span
        {
            get { return this.spanMode; }
            set { this.spanMode = value; }
        }

        internal string tag = StringTable.Get(31240);
        internal double rotation = 0;
        public double Angle
        {
            get { return this.rotation; }
            set { this.rotation = value; }
        }

        internal double tolerance = 0.01;
        public double PlaneTolerance
        {
            get { return this.tolerance; }
            set { this.tolerance = value; }
        }

        internal Boolean storey = true;
        public Boolean IsStorey
        {
            get { return this.storey; }
            set { this.storey = value; }
        }

        internal GRID gridMode = GRID.PLANE_CORNER;
        public GRID Grid
        {
            get { return this.gridMode; }
            set { this.gridMode = value; }
        }

        internal double belowLevel = 0;
        public double Below
        {
            get { return this.belowLevel; }
            set { this.belowLevel = value; }
        }

        internal double aboveLevel = 0;
        public double Above
        {
            get { return this.aboveLevel; }
            set { this.aboveLevel = value; }
        }

        public StructGridPlane() : base() { }
        /// <summary>
        /// The constructor sets the label and the tag to different table strings than the field
        /// initializers do. The other settings are set to the same values as their defaults.
        /// </summary>
        internal StructGridPlane(int num, string name, int f, double el) : base()
        {
            elementsLabel = StringTable.Get(31242);
            spanMode = StructGridPlane.SPAN.MULTI;
            tag = StringTable.Get(31246);
            tolerance = 0.01;
            storey = true;
            gridMode = GRID.PLANE_CORNER;
            this.Index = num;
            this.Name = name;
            gridIndex = f;
            elevation = el;
        }
        private enum Toggle
        {
            Off,
            On
        }
    }
}
