/*
 * Holds the member-level data shared by analysis members: enums for member, mesh and exposure
 * kinds, small holders for meshing, fire and timeline settings, and the fields those settings are
 * copied into. StructMember extends StructElem and adds a group owner, a mapping from 2D element
 * types to member types, and a member type name lookup. Derived members such as StructMember1d
 * fill these fields from their attribute objects.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using SC = System.Drawing.Color;

namespace ZenviNia.Structure.Elements
{
    /// <summary>Class for analysis members</summary>
    public class StructMember : StructElem
    {
        public enum MemberType { BEAM, COLUMN, GENERIC_1D, SLAB, WALL, GENERIC_2D, VOID_CUTTER_1D, VOID_CUTTER_2D }
        public enum MeshOption { MESH, SELF, NONE }
        public enum Exposure { ALL, THREE, TOP_BOT, SIDES, ONE, NONE }

        /// <summary>
        /// Pairs a target mesh size with an intersector flag; the parameterless constructor leaves
        /// the size at 0 and the flag at true.
        /// </summary>
        public class MemberMeshParams
        {
            internal double targetMeshSize;
            internal bool isIntersector = true;
            public MemberMeshParams() { }
            public MemberMeshParams(double targetMeshSize, bool isIntersector)
            {
                this.targetMeshSize = targetMeshSize; this.isIntersector = isIntersector;
            }
        }
        /// <summary>
        /// Pairs a fire resistance with a limiting temperature; both are 0 unless given to the
        /// constructor.
        /// </summary>
        public class MemberFireParams
        {
            internal double fireResistance;
            internal double limitingTemperature;
            public MemberFireParams() { }
            public MemberFireParams(double fireResistance, double limitingTemperature)
            {
                this.fireResistance = fireResistance; this.limitingTemperature = limitingTemperature;
            }
        }
        /// <summary>
        /// Four integer timeline stages plus an exposure kind. ToString writes the stages in the
        /// order Creation, DryingStart, LoadingStart, Destroyed.
        /// </summary>
        public class MemberTimeExposureParams
        {
            public int Creation;
            public int DryingStart;
            public int LoadingStart;
            public int Destroyed;
            public Exposure mExposure;
            public MemberTimeExposureParams() { }
            public MemberTimeExposureParams(int creation, int dryingStart, int loadingStart, int destroyed, Exposure exposure)
            {
                Creation = creation; DryingStart = dryingStart; LoadingStart = loadingStart; Destroyed = destroyed;
                mExposure = exposure;
            }
            /// <summary>
            /// Fixed four-field text that uses the same comma-separated layout as ToString.
            /// </summary>
            public static string NullString() { return "0, -1, 1000, 1000"; }
            public override string ToString()
            {
                // Only the four stage numbers are written, each formatted with ggBasic.ni and
                // joined by ", ". mExposure does not appear in the text.
                return Creation.ToString(ggBasic.ni) + ", " + DryingStart.ToString(ggBasic.ni) + ", " + LoadingStart.ToString(ggBasic.ni) + ", " + Destroyed.ToString(ggBasic.ni);
            }
        }
        /// <summary>
        /// Targets for the settings a derived member copies from its attribute holders. memberType2
        /// starts as GENERIC_1D, meshOption as MESH and isMeshIntersector as true.
        /// </summary>
        internal double meshTargetSize;
        internal bool isMeshIntersector = true;
        internal MemberType memberType2 = MemberType.GENERIC_1D;
        internal MeshOption meshOption = MeshOption.MESH;
        internal double fireResistance;
        internal double limitingTemperature;
        /// <summary>
        /// Group owner read and written through Group; it starts at 1.
        /// </summary>
        private int group = 1;
        internal MemberTimeExposureParams timeExposure;
        internal Exposure exposure;
        /// <summary>
        /// SLAB, WALL and VOID_CUTTER_2D map to the member types with the same names. Any other 2D
        /// element type falls through to GENERIC_2D.
        /// </summary>
        protected static MemberType convert(StructMember2d.ELEM2DTYPE type)
        {
            switch (type)
            {
                case StructMember2d.ELEM2DTYPE.SLAB: return MemberType.SLAB;
                case StructMember2d.ELEM2DTYPE.WALL: return MemberType.WALL;
                case StructMember2d.ELEM2DTYPE.VOID_CUTTER_2D: return MemberType.VOID_CUTTER_2D;
                default: return MemberType.GENERIC_2D;
            }
        }
        /// <summary>Internal group owner</summary>
        public int Group { get { return group; } set { group = value; } }
        /// <summary>Default Constructor</summary>
        public StructMember() { }
        internal StructMember(int id) : base(id) { }
        /// <summary>
        /// Splits the record text with StructObj.getFields and passes the field list to
        /// ParseFields.
        /// </summary>
        internal static StructMember Parse(string str, StructureAnalysisModel model)
        {
            return ParseFields(StructObj.getFields(str));            
        }
        internal static StructMember ParseFields(List<string> substrs)
        {
            if (substrs == null)
                return null;
            int cnt = 0;
            String.Compare(FieldParser.GetKeyword(substrs[cnt]), "JOINT", true);
            return null;
        }
        /// <summary>
        /// The switch tests this member's own memberType2 field, not the type argument. When
        /// memberType2 is GENERIC_2D, VOID_CUTTER_2D or GENERIC_1D, a fixed name is returned;
        /// otherwise the result is the enum name of type.
        /// </summary>
        internal string MemberTypeName(MemberType type)
        {
            string s = type.ToString();
            switch (memberType2)
            {
                case MemberType.GENERIC_2D: s = StringTable.ppk(27348); break;
                case MemberType.VOID_CUTTER_2D: s = "VOID_CUTTER_2D"; break;
                case MemberType.GENERIC_1D: s = "GENERIC1D"; break;
            }
            return s;
        }
    }
}
