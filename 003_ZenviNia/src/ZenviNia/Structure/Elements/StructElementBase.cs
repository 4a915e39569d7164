using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Rhino.Geometry;
using G = ZenviNia.Structure.GSA;

namespace ZenviNia.Structure.Elements
{
    /// <summary>Class for structural element based on a Rhino Curve Geometry. Can have 0 to many nodes</summary>
    public abstract class StructElementBase : StructObj
    {
        /// <summary>
        /// Only the default constructor gives the node pair its -1 and -2 values; the id
        /// constructor leaves both at 0.
        /// </summary>
        internal int[] nodeIds = new int[2];
        internal int propId = 0;
        internal int orientNode = 0;
        private double rotationAngle;
        /// <summary>Optional local axes of element</summary>
        internal Vector3d[] localAxes;
        /// <summary>
        /// Stays null until ReleaseA or ReleaseB is set, so both getters can return null.
        /// </summary>
        internal StructElementRelease[] releases;
        internal bool isEnabled = true;
        // True when an end frees a degree of freedom or has a release stiffness.
        internal bool IsReleased { get { return releases != null && releases.Any(r => r != null && (r.x || r.y || r.z || r.xx || r.yy || r.zz || r.getStiffness().Any(k => k != 0))); } }
        /// <summary>Reference to node at start of element</summary>
        public int NodeA { get { return nodeIds[0]; } set { if (nodeIds == null) nodeIds = new int[2]; nodeIds[0] = value; } }
        /// <summary>Reference to node at end of element</summary>
        public int NodeB { get { return nodeIds[1]; } set { if (nodeIds == null) nodeIds = new int[2]; nodeIds[1] = value; } }
        /// <summary>Beam End Release at one end</summary>
        public StructElementRelease ReleaseA
        {
            get { return releases != null ? releases[0] : null; }
            // The first assignment makes both ends at once, so the other end starts with every
            // axis fixed and every stiffness NaN.
            set { if (releases == null) releases = new StructElementRelease[] { new StructElementRelease(), new StructElementRelease() }; releases[0] = value; }
        }
        /// <summary>Beam End Release at one end</summary>
        public StructElementRelease ReleaseB
        {
            get { return releases != null ? releases[1] : null; }
            set { if (releases == null) releases = new StructElementRelease[] { new StructElementRelease(), new StructElementRelease() }; releases[1] = value; }
        }
        /// <summary>Reference to orientation node of element</summary>
        public virtual int OrientNode { get { return orientNode; } set { orientNode = value; } }
        /// <summary>Beam rotation in degrees about extruded line about "Z",  positive being counterclockwise.</summary>
        public virtual double RotationAngle { get { return double.IsNaN(rotationAngle) ? 0 : rotationAngle; } set { RotationAngleCore = value; } }
        /// <summary>Reference to structural property</summary>
        public int PropID { get { return propId; } set { propId = value; } }
        /// <summary>Reference to structural group</summary>
        public int GroupID { get { return mGroup; } set { mGroup = value; } }
        /// <summary>
        /// RotationAngle reads 0 when the stored value is NaN, but this core value returns the raw
        /// stored field.
        /// </summary>
        internal virtual double RotationAngleCore { get { return rotationAngle; } set { rotationAngle = value; } }
        /// <summary>Default constructor</summary>
        public StructElementBase() { nodeIds = new int[] { -1, -2 }; }
        /// <summary>Constructor from id</summary>
        internal StructElementBase(int id) { Index = id; }
        /// <summary>Constructor from parameters</summary>
        internal StructElementBase(StructElementBase e) : base(e)
        {
            propId = e.propId;
            // Copies the node ids into a new array so changing the copy's nodes does not alter the
            // source element.
            nodeIds = (new List<int>(e.nodeIds)).ToArray();
            orientNode = e.orientNode;
            rotationAngle = e.rotationAngle;
            if(e.localAxes != null)
            {
                // GetUpperBound(0) is the last index, so a length-3 array gives upperIndex 2 and a
                // new array of size 3.
                int upperIndex = e.localAxes.GetUpperBound(0);
                // Vector3d is a struct, so the element-by-element copy duplicates each vector.
                this.localAxes = new Vector3d[upperIndex + 1];
                for(int i=0; i<=upperIndex; i++)
                    this.localAxes[i] = e.localAxes[i];
            }
            if(e.releases != null)
            {
                int upperIndex = e.releases.GetUpperBound(0);
                this.releases = new StructElementRelease[upperIndex + 1];
                for (int i = 0; i <= upperIndex; i++)
                    this.releases[i] = e.releases[i].Duplicate();
            }
        }
    }
}
