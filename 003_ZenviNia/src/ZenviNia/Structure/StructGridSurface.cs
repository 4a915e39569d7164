/*
 * Holds the settings for one grid surface and rebuilds them from a text record. Parse splits a
 * string into fields, and ParseSurface checks the keyword and version before it fills a new
 * instance from fixed field positions. The span, grid and load kinds are enums, matched by name or
 * by number while parsing. The trib-area flag is stored as a public field and is read from the
 * span field's suffix.
 */
using System;
using System.Collections.Generic;
using ZenviNia.Structure.StructLists;

namespace ZenviNia.Structure
{
    public class StructGridSurface : StructObj
    {
        public enum SPAN
        {
            ONE,
            TWO
        }

        public enum GRID
        {
            LEGACY,
            PLANE_ASPECT,
            PLANE_SMOOTH,
            PLANE_CORNER
        }


        public enum LOADELEMENTS
        {
            D1,
            D2
        }

        internal int surfaceType;

        internal string elementsLabel = StringTable.Get(31334);
        public StructList Elements
        {
            set { this.elementsLabel = value == null ? StringTable.Get(31256) : StringTable.Get(32299) + value.Name + StringTable.Get(32299); }
        }

        internal SPAN spanMode;
        public SPAN Span
        {
            get { return this.spanMode; }
            set { this.spanMode = value; }
        }

        internal string tag = StringTable.Get(31348);
        internal double rotation;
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

        internal bool storey = true;
        public bool IsStorey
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

        internal double belowLevel;
        public double Below
        {
            get { return this.belowLevel; }
            set { this.belowLevel = value; }
        }

        internal double aboveLevel;
        public double Above
        {
            get { return this.aboveLevel; }
            set { this.aboveLevel = value; }
        }

        internal LOADELEMENTS loadKind;
        public LOADELEMENTS LoadElementType
        {
            get { return this.loadKind; }
            set { this.loadKind = value; }
        }

        /// <summary>
        /// This flag starts as true in every constructor. Only ParseSurface can clear it, when the
        /// suffix of the span field matches one table string.
        /// </summary>
        public bool mSimpleTribAreas = true;

        public StructGridSurface() : base() { }
        internal StructGridSurface(int num, string name, int type) : base()
        {
            elementsLabel = StringTable.Get(31299);
            tag = StringTable.Get(31312);
            tolerance = 0.01;
            storey = true;
            gridMode = GRID.PLANE_CORNER;
            mSimpleTribAreas = true;
            this.Index = num;
            this.Name = name;
            surfaceType = type;
        }

        internal static StructGridSurface Parse(string str)
        {
            return ParseSurface(getFields(str));
        }
        internal static StructGridSurface ParseSurface(List<string> fields)
        {
            // A null field list gives null, and so does a keyword or version mismatch. The keyword
            // compare ignores case, and only version 1 is accepted.
            if (fields == null)
                return null;
            int version = 0;
            if (string.Compare(FieldParser.GetKeyword(fields[0], ref version), StringTable.Get(31314), true) != 0)
                return null;
            if (version != 1)
                return null;
            // Fields 1 to 3 are the index, the name and the surface type, in that order. int.Parse
            // throws on text that is not a number.
            StructGridSurface surface = new StructGridSurface(int.Parse(fields[1]), fields[2], int.Parse(fields[3]));
            // Only the value 1 gives D1. Any other integer, such as 0 or 2, gives D2.
            if (int.Parse(fields[4]) == 1)
                surface.loadKind = LOADELEMENTS.D1;
            else
                surface.loadKind = LOADELEMENTS.D2;
            surface.elementsLabel = fields[5];
            // The tolerance and the rotation are parsed with the ggBasic.ni number format, so the
            // decimal separator does not depend on the machine's culture.
            surface.tolerance = double.Parse(fields[6], ggBasic.ni);
            // Field 7 is expected to contain an underscore. For example, "TWO_x" gives the span
            // TWO and the suffix "x". Without an underscore, reading spanFields[1] throws.
            string[] spanFields = fields[7].Split(new char[] { '_' });
            // TryParse ignores case. When it fails, spanMode is set to the enum default, ONE.
            Enum.TryParse<SPAN>(spanFields[0], true, out surface.spanMode);
            if (string.Compare(spanFields[1], StringTable.Get(31393)) == 0)
                surface.mSimpleTribAreas = false;
            surface.rotation = double.Parse(fields[8], ggBasic.ni);
            // Below and Above are not read from the record, so they stay 0 after parsing.
            Enum.TryParse<GRID>(fields[9], true, out surface.gridMode);
            return surface;
        }
    }
}
