/*
 * Holds the restraint type and the start and end releases of a member end. It also has helpers
 * that turn those enum values into output keywords.
 */
namespace ZenviNia.Structure.Elements
{
    public class StructMemberEnd : StructObj
    {
        /// <summary>
        /// The restraint type of a member end.
        /// </summary>
        public enum Restraint
        {
            Pinned,
            Fixed,
            Free,
            FullRotational,
            PartialRotational,
            TopFlangeLateral,
        };
        /// <summary>
        /// The released degrees of freedom of a member end.
        /// </summary>
        public enum Release
        {
            None,
            x,
            y,
            z,
            xy,
            yz,
            zx,
            All
        };

        /// <summary>
        /// One restraint type and two release values are set together by the constructor and kept
        /// as plain fields.
        /// </summary>
        internal Restraint Restraint2;
        internal Release StartRelease, EndRelease;
        /// <summary>
        /// Constructs a default StructMemberEnd.
        /// </summary>
        public StructMemberEnd() : base() { }
        internal StructMemberEnd(int id, string name, Restraint restraintType, Release startRelease, Release endRelease) : base(id, name)
        {
            this.Restraint2 = restraintType;
            this.StartRelease = startRelease;
            this.EndRelease = endRelease;
        }
        /// <summary>
        /// Three restraint types have their own keywords; any other value falls back to the enum
        /// name, so Pinned becomes "Pinned".
        /// </summary>
        private static string RestraintToString(StructMemberEnd.Restraint restraintType)
        {
            switch (restraintType)
            {
                case Restraint.FullRotational:
                    return "FIXED";
                case Restraint.PartialRotational:
                    return "PIN_ROTY";
                case Restraint.TopFlangeLateral:
                    return "RESTRAINEDLATERALLY";
                default:
                    return restraintType.ToString();
            }
        }
        /// <summary>
        /// Each single or paired axis maps to a FREESTART keyword, for example zx gives
        /// "FREESTARTXZ". None gives "ALLFIXED".
        /// </summary>
        private static string ReleaseToString(Release release)
        {
            switch (release)
            {
                case Release.None:
                    return "ALLFIXED";
                case Release.x:
                    return "FREESTARTX";
                case Release.y:
                    return "FREESTARTY";
                case Release.z:
                    return "FREESTARTZ";
                case Release.xy:
                    return "FREESTARTXY";
                case Release.yz:
                    return "FREESTARTYZ";
                case Release.zx:
                    return "FREESTARTXZ";
                // All, and any value not listed above, yields the fully released keyword.
                default:
                    return "FREESTARTXYZ";
            }
        }
    }
}
