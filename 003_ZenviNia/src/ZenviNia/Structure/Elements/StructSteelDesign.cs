/*
 * Holds steel design records. SteelRestraint is a named list of restraint entries; each entry
 * marks a node or a non-node position with a reference, a height and a description. Static
 * factories build preset lists of three, two, one and one entries, all at height 0.
 * SteelBeamDesign stores a grade, area and plastic/elastic ratios, an exposure kind, effective
 * lengths and a temperature. The grade starts as "S275" and both ratios start at 1.
 */
using System.Collections.Generic;

namespace ZenviNia.Structure.Elements
{
    public class SteelRestraint : StructObj
    {
        public enum CommonRestraint { Composite, SimplySupported, CantileverEnd1, CantileverEnd2 }

        /// <summary>
        /// One restraint entry. isNode selects the prefix that ToString writes before the
        /// reference.
        /// </summary>
        public class Restraint
        {
            internal bool isNode = true;
            internal string reference = StringTable.ppk(24910);
            internal double height;
            internal string description = "";
            public Restraint(bool node, string reference, double height, string desc)
            {
                isNode = node;
                this.reference = reference;
                // A reference that matches one table string, ignoring case, is replaced with the
                // default reference string. Every other reference is stored as given.
                if (string.Compare(this.reference, StringTable.ppk(24912), true) == 0)
                    this.reference = StringTable.ppk(24910);
                this.height = height;
                description = desc;
            }
            public override string ToString()
            {
                // Layout: the node or non-node prefix, the reference, a separator, the height
                // formatted with ggBasic.niDOT, another separator, and the description.
                return (isNode ? StringTable.ppk(7486) : StringTable.ppk(24923)) + reference + StringTable.ppk(6501) + height.ToString(ggBasic.niDOT) + StringTable.ppk(6501) + description;
            }
        }

        internal List<Restraint> restraints = new List<Restraint>();

        /// <summary>
        /// Preset with three entries: two node entries with the same description and one non-node
        /// entry.
        /// </summary>
        internal static SteelRestraint CreateTriple(int id)
        {
            return new SteelRestraint(id, StringTable.ppk(27135), new List<Restraint>()
            {
                new Restraint(true, StringTable.ppk(27237), 0, StringTable.ppk(27241)),
                new Restraint(true, StringTable.ppk(27261), 0, StringTable.ppk(27241)),
                new Restraint(false, StringTable.ppk(27263), 0, StringTable.ppk(27200))
            });
        }
        /// <summary>
        /// Preset with two node entries that share one description.
        /// </summary>
        internal static SteelRestraint CreatePair(int id)
        {
            return new SteelRestraint(id, StringTable.ppk(25807), new List<Restraint>()
            {
                new Restraint(true, StringTable.ppk(25908), 0, StringTable.ppk(24790)),
                new Restraint(true, StringTable.ppk(24833), 0, StringTable.ppk(24790))
            });
        }
        /// <summary>
        /// CreateSingle and CreateBasic each wrap a single node entry through the one-entry
        /// constructor.
        /// </summary>
        internal static SteelRestraint CreateSingle(int id)
        {
            return new SteelRestraint(id, StringTable.ppk(24849), new Restraint(true, StringTable.ppk(24938), 0, StringTable.ppk(24940)));
        }
        internal static SteelRestraint CreateBasic(int id)
        {
            return new SteelRestraint(id, StringTable.ppk(24944), new Restraint(true, StringTable.ppk(24904), 0, StringTable.ppk(24906)));
        }

        public SteelRestraint() { }
        internal SteelRestraint(int id, string name, Restraint restraint) : base(id, name)
        {
            restraints.Add(restraint);
        }
        /// <summary>
        /// Copies the entries from restraintList into this object's own list, so later changes to
        /// restraintList itself do not change restraints.
        /// </summary>
        internal SteelRestraint(int id, string name, List<Restraint> restraintList) : base(id, name)
        {
            restraints.AddRange(restraintList);
        }
    }

    /// <summary>
    /// Effective lengths and temperature are 0 unless set. calculatedEffectiveLength starts as
    /// true.
    /// </summary>
    public class SteelBeamDesign : StructObj
    {
        public enum Exposure { EXPO_ALL, EXPO_3SIDES_PROTECT, EXPO_3SIDES_UNPROTECT }
        internal string grade = "S275";
        internal double areaRatio = 1;
        internal double plasticElasticRatio = 1;
        private double lyy;
        private double lzz;
        private double llt;
        private double temperature;
        private bool calculatedEffectiveLength = true;
        internal Exposure exposure;
        public double Lyy { get { return lyy; } set { lyy = value; } }
        public double Lzz { get { return lzz; } set { lzz = value; } }
        public double Llt { get { return llt; } set { llt = value; } }
        public double Temperature { get { return temperature; } set { temperature = value; } }
        public bool CalculatedEffectiveLength { get => calculatedEffectiveLength; set => calculatedEffectiveLength = value; }
        public SteelBeamDesign(){}
        public SteelBeamDesign(int id, string name) : base(id, name)
        {
            grade = "S275";
            areaRatio = 1;
            plasticElasticRatio = 1;
            calculatedEffectiveLength = true;
        }
        /// <summary>
        /// Every constructor leaves calculatedEffectiveLength true. Grade, area ratio,
        /// plastic/elastic ratio and exposure come from the arguments, which overwrite the defaults
        /// set just before.
        /// </summary>
        public SteelBeamDesign(int id, string name, string grade, double areaRatio, double plasticElastic, Exposure exposure) : base(id, name)
        {
            this.grade = "S275"; this.areaRatio = 1; plasticElasticRatio = 1; calculatedEffectiveLength = true;
            this.grade = grade; this.areaRatio = areaRatio; plasticElasticRatio = plasticElastic; this.exposure = exposure;
        }
    }

}
