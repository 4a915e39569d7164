/*
 * Describes a structural cross-section: its section constants (area, second moments, moduli, shear
 * areas, torsion and warping) plus an optional GeomXsect in mGeom for drawing. mGeom is filled by
 * the virtual genGeomXSect, which is empty here, and Face, Profile and getOuterProfileCurveSI call
 * it on first use. The static Parse turns a section string into a concrete subclass, checking
 * StructureModel.mCatalogue before or after building from dimensions. The string can be an IFC
 * STEP line, an IFC JSON object, a dimensioned shorthand or a keyworded line with units.
 * CreateFromProfile maps IFC profile definitions onto the matching subclasses, and
 * CreateProfileDef with AddStructuralProperties writes the constants back out as IFC properties.
 * FindPolyCurveSection matches a drawn planar outline against the catalogue.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using ZenviNia.SolviFen;
using ZenviNia.SectionCatalogue;
using ZenviNia.Geometry;
using ZenviNia.Ifc;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Globalization;


namespace ZenviNia.Structure.Props
{
    /// <summary>
    /// Base of the section-property family. Holds the constants in SI units, since Parse converts
    /// millimetre inputs with 1e-3. Geometry in mGeom is built lazily and scaled to CAD units only
    /// by Face and Profile.
    /// </summary>
    public class StructBaseProperties
    {
        public GeomXsect mGeom; public bool mIsCatalogue;
        internal double CentreOffsetY;
        internal double CentreOffsetZ;// Shear centre z direction in local coordinate system (i.e. origin at centroid)
        public double ShearLength_y; //!< for ShearDeform calculation
        public double ShearLength_z; //!< for ShearDeform calculation
        public double Asy; //!< Shear area y direction [m2]
        public double Asz; //!< Shear area z direction [m2]
        public double weight; //!< Weight [kg/m] if specified
        public double A; //!< Cross section area [m2]
        public double Iyy; //!< Area moment of inertia about yy-axis i.e. bending in YZ plane [m4]
        public double Welyy; //!< Elastic modulus about yy axis [m3]
        public double Wplyy; //!< Plastic modulus about yy axis [m3]
        public double RadiusOfGyrationY; //!< Radius of gyration about yy axis [m]
        public double ShearAreaZ; //!< Shear area z direction [m2]
        public double Izz; //!< Area moment of inertia about zz-axis i.e. bending in XZ plane [m4]
        public double Welzz; //!< Elastic modulus about zz axis [m3]
        public double PlasticModulusZ; //!< Plastic modulus about zz axis [m3]
        public double RadiusOfGyrationZ; //!< Radius of gyration about zz axis [m]
        public double ShearCentreOffset;
        public double It; // Torsional modulus [m4, m5]
        public double WarpingConstant; // Warping constant [m6]
        public bool mIsExplicit;
        /// <summary>
        /// Returns the planar section face placed at the given cardinal point, scaled into model
        /// units. Returns null when no geometry can be generated or GeomXsect yields no face.
        /// </summary>
        public Brep Face(double tol, IfcCardinalPointReference IP, bool fillets)
        {
            // Lazy generation. On the base class genGeomXSect does nothing, so a plain
            // StructBaseProperties always returns null here.
            if(mGeom == null)
            {
                genGeomXSect(false, tol);
                if (mGeom == null)
                    return null;
            }
            // mGeom works in SI units, so the face is scaled by SolviFen.mScaleToCAD before it
            // goes to Rhino. The getters further down skip this scaling.
            Brep bSect = mGeom.GetBrepSect(IP, fillets);
            if (bSect != null)
                bSect.Scale(ZenviNia.SolviFen.SolviFen.mScaleToCAD);
            return bSect;
        }
        /// <summary>
        /// Same lazy-generation and CAD-scaling steps as Face, but returns only the outer boundary
        /// curve.
        /// </summary>
        public Curve Profile(double tol, IfcCardinalPointReference IP, bool fillets)
        {
            if (mGeom == null)
            {
                genGeomXSect(false, tol);
                if (mGeom == null)
                    return null;
            }
            Curve cv = mGeom.GetOuterProfileCurve(IP, fillets);
            cv.Scale(ZenviNia.SolviFen.SolviFen.mScaleToCAD);
            return cv;
        }
        /// <summary>
        /// Title and ToString both expose mName. Parse and CreateFromProfile set it to the profile
        /// or designation name.
        /// </summary>
        public string Title { get { return mName; } set { this.mName = value; } }

        protected GeomXsect xSectionGeom;

        /// <summary>
        /// Copy constructor used by Clone through the subclass copy constructors. It copies the
        /// shear areas, weight, all bending, modulus and torsion constants and the catalogue flag.
        /// The centre offsets, shear lengths, CatagogueGroup and mIsExplicit keep their field
        /// defaults.
        /// </summary>
        protected StructBaseProperties(StructBaseProperties bp) : this(bp.mName)
        {
            Asy = bp.Asy; Asz = bp.Asz;
            mIsCatalogue = bp.mIsCatalogue;
            weight = bp.weight; ;
            A = bp.A; Iyy = bp.Iyy; Welyy = bp.Welyy; Wplyy = bp.Wplyy; RadiusOfGyrationY = bp.RadiusOfGyrationY;
            ShearAreaZ = bp.ShearAreaZ;Izz = bp.Izz;Welzz = bp.Welzz;PlasticModulusZ = bp.PlasticModulusZ;RadiusOfGyrationZ = bp.RadiusOfGyrationZ;
            ShearCentreOffset = bp.ShearCentreOffset;It = bp.It;WarpingConstant = bp.WarpingConstant;
            // An invalid transform is not copied, so the copy keeps the identity default rather
            // than inheriting a broken matrix.
            if(bp.Transformation.IsValid)
                Transformation = bp.Transformation;
            // The geometry is rebuilt with GeomXsect's own copy constructor, so the copy gets its
            // own GeomXsect instance and does not share bp's.
            if (bp.mGeom != null)
                mGeom = new GeomXsect(bp.mGeom);
        }



        /// <summary>
        /// Extra placement of the section. Identity unless CreateFromProfile takes it from an
        /// IfcDerivedProfileDef operator, or the copy constructor takes it from a valid source.
        /// </summary>
        internal Transform Transformation = Rhino.Geometry.Transform.Identity;
        public string CatagogueGroup = "";

        protected string mName = "";
        /// <summary>
        /// Assigns through Title so mName is set. The six-argument constructor chains here.
        /// </summary>
        internal StructBaseProperties(string name) { Title = name; }
        /// <summary>
        /// Sets the six core constants explicitly to zero. Title stays empty, as mName starts as
        /// "".
        /// </summary>
        public StructBaseProperties()
        {
            A = 0; Iyy = 0; Izz = 0; It = 0; Asy = 0; Asz = 0;
        }
        /// <summary>
        /// Order is area, Iyy, Izz, It, then the shear areas Asy and Asz. The fallback at the end
        /// of CreateFromProfile relies on this order.
        /// </summary>
        internal StructBaseProperties(string name, double a, double iy, double iz, double j, double sy, double sz) : this(name)
        {
            A = a; Iyy = iy; Izz = iz; It = j; Asy = sy; Asz = sz;
        }

        /// <summary>
        /// Turns a section description into properties, or null when nothing matches. A leading '#'
        /// means an IFC2x3 STEP line and a leading '{' means an IFC JSON object. Anything else,
        /// including text starting with '&lt;' and any of the first two that fail to give a
        /// profile, falls through to the text rules further down. Several rules use double.Parse
        /// and throw on malformed numbers instead of returning null.
        /// </summary>
        public static StructBaseProperties Parse(string def)
        {
            // Null or empty input returns null before def[0] is read.
            if (string.IsNullOrEmpty(def))
                return null;
            if (def[0] == '#')
            {
                // The STEP line is parsed on its own, with a null database, only to recover the
                // profile definition and its name.
                IfcProfileDef prof = ParserIfc.ParseLine(def, ReleaseVersion.IFC2x3, null) as IfcProfileDef;
                if (prof != null)
                {
                    // For STEP input the catalogue is checked first, and a catalogue hit is
                    // flagged mIsCatalogue. Only a miss builds properties from the profile's own
                    // dimensions.
                    StructBaseProperties bp = StructureModel.mCatalogue.FindSectionProperties(prof.Name);
                    if (bp == null)
                    {
                        // CreateFromProfile gives SI values, and scale(mScaleFromCAD) adjusts
                        // them. The base scale returns null, so a type without its own scale ends
                        // with null here and Parse returns null.
                        bp = CreateFromProfile(prof);
                        bp = bp?.scale(ZenviNia.SolviFen.SolviFen.mScaleFromCAD);
                        if (bp == null)
                            return null;
                    }
                    else
                        bp.mIsCatalogue = true;
                    // Whichever route produced the properties, the result is renamed to the IFC
                    // profile name.
                    bp.Title = prof.Name;
                    return bp;
                }
            }
            else if (def[0] != '<')
            {
                // JSON input is parsed against a fresh, unassigned IFC4 database, not the current
                // model.
                if (def[0] == '{')
                {
                    JObject json = JObject.Parse(def);
                    if (json != null)
                    {
                        IfcProfileDef prof = (new DatabaseIfc(false, ModelView.Ifc4NotAssigned)).ParseJsonObject<IfcProfileDef>(json);
                        if (prof != null)
                        {
                            // JSON input uses the opposite order to STEP input: build from
                            // dimensions first, then let a catalogue entry with the same name
                            // replace the built one.
                            StructBaseProperties bp = CreateFromProfile(prof);
                            bp = bp?.scale(ZenviNia.SolviFen.SolviFen.mScaleFromCAD);
                            // Building or scaling failed, so the catalogue is the only remaining
                            // source. Neither route found it, so Parse returns null.
                            if (bp == null)
                            {
                                bp = StructureModel.mCatalogue.FindSectionProperties(prof.Name);
                                if (bp == null)
                                    return null;
                            }
                            else
                            {
                                StructBaseProperties bp2 = StructureModel.mCatalogue.FindSectionProperties(prof.Name);
                                if (bp2 != null)
                                    bp = bp2;
                            }
                            // Catalogue results are renamed here too. They do not get the
                            // mIsCatalogue flag in this branch.
                            bp.Title = prof.Name;
                            return bp;
                        }
                    }
                }
            }
            // Normalisation before matching. Colons and several percent-encoded separator
            // sequences become 'x', and other encoded marks and the "_x0024_x" marker are removed,
            // so all later rules see 'x' as the only dimension separator.
            string input = def.Replace(":", "x");
            // A trailing "_CHS" is moved to the front as a string-table prefix. This exact-case
            // test runs before the encoded replacements below.
            if (input.EndsWith("_CHS"))
                input = StringTable.ppk(22200) + input.Substring(0, input.Length - 4);
            // Same kind of suffix-to-prefix move for an encoded "C—C" ending. Only five characters
            // are stripped, so part of the encoded suffix remains for the replacement on the next
            // line.
            if (input.EndsWith("C%E2%80%94C"))
                input = StringTable.ppk(22182) + input.Substring(0, input.Length - 5);
            input = input.Replace("%E2%80%94", "x");
            input = input.Replace("%E2%80%AC", "");
            input = input.Replace("%E2%80%AA", "");
            input = input.Replace("%C3%97", "x");
            input = input.Replace("_x0024_x", "");
            // Splits on space, underscore, comma, colon and semicolon. One token means a bare
            // designation. More than one means a keyword line handled in the final else branch.
            string[] split = input.Split(" _,:,;".ToCharArray());
            // Default length unit for keyword lines is millimetres. The unit tests on split[1]
            // below may replace it.
            double scale = 0.001;
            // Single-token designations are tried against the catalogue first, then against the
            // shorthand rules in order. The first rule that builds a section wins.
            if (split.Length == 1)
            {
                StructBaseProperties bp = StructureModel.mCatalogue.FindSectionProperties(input);
                if (bp != null)
                    return bp;
                // The simplest shorthand is "AxB" with two plain numbers, read as a solid
                // rectangle.
                int i = input.IndexOf('x');
                // For "300x200", d1 = 300 and d2 = 200. With metres as the model unit this gives
                // StructRectProperties("", 0.2, 0.3): the second number is passed first.
                if (i > 0 && double.TryParse(input.Substring(0, i), out double d1) && double.TryParse(input.Substring(i + 1), out double d2))
                {
                    double sf = 1e-3;
                    RhinoDoc doc = RhinoDoc.ActiveDoc;
                    // In an inch model the numbers are taken in model units and converted with
                    // mScaleFromCAD instead of the millimetre factor.
                    if (doc != null && doc.ModelUnitSystem == UnitSystem.Inches)
                        sf = ZenviNia.SolviFen.SolviFen.mScaleFromCAD;
                    return new StructRectProperties("", d2 * sf, d1 * sf);
                }
                // Solid circular shorthands. The remaining number is read in millimetres as the
                // diameter, the same value CreateFromProfile passes when it doubles an IFC radius.
                if (input.ToUpper().EndsWith("_CHS") && double.TryParse(input.Substring(0, input.Length - 5).Trim(), out double chsR))
                    return new StructCircProperties("", chsR * 1e-3);
                if (input.ToUpper().StartsWith("CHS") && double.TryParse(input.Substring(4), out double chsR2))
                    return new StructCircProperties("", chsR2 * 1e-3);
                if (input.ToUpper().StartsWith("CHS") && double.TryParse(input.Substring(5).Trim(), out double chsR3))
                    return new StructCircProperties("", chsR3 * 1e-3);
                if (input.StartsWith("Ø") && double.TryParse(input.Substring(3), out double chsR4))
                    return new StructCircProperties("", chsR4 * 1e-3);
                // The rules below read input[1] and later characters, so they need at least three
                // characters.
                if (input.Length > 2)
                {
                    // ch and iStart persist across the rules that follow. ch keeps the last
                    // character read by the digit-scanning loops, which the five-part rule near
                    // the end tests. It stays 'x' if no loop ran.
                    char ch = 'x'; int iStart = 3;
                    // "R<depth>x<width>" rectangle form. Digits are collected up to the first
                    // non-digit, which must be 'x'.
                    if (input[0] == 'R')
                    {
                        iStart = 1;
                        if (char.IsDigit(input[iStart]))
                        {
                            string s = "";
                            for (; iStart < input.Length; iStart++)
                            {
                                ch = input[iStart];
                                if (!char.IsDigit(ch))
                                    break;
                                s += ch;
                            }
                            // For "R300x200", s = "300" stops at 'x', then the second scan
                            // collects "200". The result is StructRectProperties("", 0.2, 0.3),
                            // the same argument order as the plain "AxB" rule.
                            if (ch == 'x')
                            {
                                iStart++;
                                if (int.TryParse(s, out int i1))
                                {
                                    s = "";
                                    for (; iStart < input.Length; iStart++)
                                    {
                                        ch = input[iStart];
                                        if (!char.IsDigit(ch))
                                            break;
                                        s += ch;
                                    }
                                    if (int.TryParse(s, out int i2))
                                        return new StructRectProperties("", i2 * 1e-3, i1 * 1e-3);
                                }
                            }
                        }
                    }
                    // Hollow rectangular prefixes. SHS, CSH, RHS, HSS and RCH set the scan start
                    // just past their three letters. BOX keeps the current iStart, which is 3
                    // unless the R rule moved it.
                    bool isRHS = false;
                    if (input.StartsWith("SHS"))
                    {
                        isRHS = true;
                        iStart = 3;
                    }
                    else if (input.StartsWith("CSH"))
                    {
                        isRHS = true;
                        iStart = 3;
                    }
                    else if (input.StartsWith("RHS") || input.StartsWith("HSS"))
                    {
                        isRHS = true;
                        iStart = 3;
                    }
                    else if (input.StartsWith("BOX"))
                        isRHS = true;
                    else if (input.StartsWith("RCH"))
                    {
                        isRHS = true;
                        iStart = 3;
                    }
                    // Reads "<depth>x<width>" from the scan start. "RHS150x100" gives
                    // StructRHSProperties("", 0.15, 0.1). Digits after a second 'x' are not read
                    // by this rule.
                    if (isRHS && iStart < input.Length && char.IsDigit(input[iStart]))
                    {
                        string sDepth = "";
                        for (; iStart < input.Length; iStart++)
                        {
                            ch = input[iStart];
                            if (!char.IsDigit(ch))
                                break;
                            sDepth += ch;
                        }
                        if (ch == 'x')
                        {
                            iStart++;
                            if (int.TryParse(sDepth, out int depth))
                            {
                                string sWidth = "";
                                for (; iStart < input.Length; iStart++)
                                {
                                    ch = input[iStart];
                                    if (!char.IsDigit(ch))
                                        break;
                                    sWidth += ch;
                                }
                                if (int.TryParse(sWidth, out int width))
                                    return new StructRectProperties("", depth * 1e-3, width * 1e-3);
                            }
                        }
                    }
                    // ASTM tube form after its ten-character prefix. It needs four 'x'-separated
                    // parts, and parts 0, 3, 1 and 3 are passed in that order in millimetres.
                    if (input.StartsWith("ASTMA500-B"))
                    {
                        string[] sDims = input.Substring(10).Split("x".ToCharArray());
                        if (sDims.Length == 4 || (sDims.Length > 4 && sDims[4] == "x1/8"))
                            return new StructRHSProperties("", double.Parse(sDims[0]) * 1e-3, double.Parse(sDims[3]) * 1e-3, double.Parse(sDims[1]) * 1e-3, double.Parse(sDims[3]) * 1e-3);
                    }
                    // "D" followed by a number is a solid circle of that diameter in millimetres.
                    if (input[0] == 'D' && char.IsDigit(input[1]))
                    {
                        double d = 0;
                        if (double.TryParse(input.Substring(1), out d))
                            return new StructCircProperties("", d * 1e-3);
                    }
                    // For these numeric prefixes the first two characters are dropped. The rest
                    // splits on 'x' or '/' into outside diameter and wall thickness for a hollow
                    // circle.
                    if (input.StartsWith("000") || input.StartsWith("040") || input.StartsWith("040A") )
                    {
                        split = input.Substring(2).Split("x/".ToCharArray());
                        if (split.Length > 1)
                        {

                            double od = 0, thk = 0;
                            if (double.TryParse(split[0], out od) && double.TryParse(split[1], out thk))
                                return new StructCHSProperties("", od * 1e-3, thk * 1e-3); 
                        }
                    }
                    // "U<depth>x<width>x<thk>" channel. One thickness is used for both web and
                    // flange, so "U200x75x6" gives 0.2, 0.075, 0.006, 0.006.
                    if (input[0] == 'U' && char.IsDigit(input[1]))
                    {
                        string[] sDims = input.Substring(1).Split('x');
                        if (sDims.Length == 3)
                        {
                            double depth = 0, width = 0, thk = 0;
                            if (double.TryParse(sDims[0], out depth) && double.TryParse(sDims[1], out width) && double.TryParse(sDims[2], out thk))
                                return new StructChannelProperties("", depth * 1e-3, width * 1e-3, thk * 1e-3, thk * 1e-3);
                        }
                    }
                    // Angle shorthand. Two parts give an equal-leg angle, with the first number
                    // used for both legs. Three parts pass the legs in the order written, with one
                    // thickness used twice.
                    if (input[0] == 'L' && char.IsDigit(input[1]))
                    {
                        string[] sDims = input.Substring(1).Split('x');
                        if (sDims.Length == 2)
                        {
                            double depth = 0, thk = 0;
                            if (double.TryParse(sDims[0], out depth) && double.TryParse(sDims[1], out thk))
                                return new StructAngleProperties("", depth * 1e-3, depth * 1e-3, thk * 1e-3, thk * 1e-3);
                        }
                        else if (sDims.Length == 3)
                        {
                            double width = 0, depth = 0, thk = 0;
                            if (double.TryParse(sDims[0], out width) && double.TryParse(sDims[1], out depth) && double.TryParse(sDims[2], out thk))
                                return new StructAngleProperties("", width * 1e-3, depth * 1e-3, thk * 1e-3, thk * 1e-3);
                        }
                    }
                    // "PFC<d>x<w>x<t>" channel with a single thickness for web and flange.
                    if (input.StartsWith("PFC"))
                    {
                        string[] sDims = input.Substring(3).Split('x');
                        if (sDims.Length == 3)
                        {
                            double dp = 0, wd = 0, wb = 0;
                            if (double.TryParse(sDims[0], out dp) && double.TryParse(sDims[1], out wd) && double.TryParse(sDims[2], out wb))
                                return new StructChannelProperties("", dp * 1e-3, wd * 1e-3, wb * 1e-3, wb * 1e-3);
                        }
                    }
                    // Suffix form "<a>x<b>PFC". Unlike the other rules it keeps the whole input as
                    // the name and passes the first number twice and the second number twice.
                    if (input.EndsWith("PFC", StringComparison.CurrentCulture))
                    {
                        string[] sDims = input.Substring(0, input.Length - 3).Split('x');
                        if (sDims.Length == 2)
                        {
                            double depth = 0, width = 0;
                            if (double.TryParse(sDims[0], out depth) && double.TryParse(sDims[1], out width))
                                return new StructChannelProperties(input, depth * 1e-3, depth * 1e-3, width * 1e-3, width * 1e-3);
                        }
                    }
                    if (input.StartsWith("UC"))
                    {
                        split = input.Substring(2).Replace(".", "x").Replace(StringTable.ppk(22010), "x").Split('x');
                        if (split.Length == 4)
                        {
       
                            double h = double.Parse(split[0], ggBasic.ni) * 1e-3;
                            double d = double.Parse(split[3], ggBasic.ni) * 1e-3;
                            double bf = double.Parse(split[1], ggBasic.ni) * 1e-3;
                            double tf = double.Parse(split[2], ggBasic.ni) * 1e-3;
                            // The overall depth adds both flanges. "UC200x200x10x8" gives depth
                            // 0.2 + 2·0.01 = 0.22, width 0.2, web 0.008, flange 0.01.
                            return new StructIProperties("", h + 2*tf, bf, d, tf, 0);
                        }
                    }
                    // Same four-part layout as the rule above, but the first number is already the
                    // overall depth and commas also act as separators.
                    if (input.StartsWith("IPE"))
                    {
                        split = input.Substring(3).Replace(".", "x").Replace(",", "x").Split('x');
                        if (split.Length == 4)
                        {
                            double h =   double.Parse(split[0], ggBasic.ni) * 1e-3;
                            double bf  = double.Parse(split[1], ggBasic.ni) * 1e-3;
                            double d = double.Parse(split[3], ggBasic.ni) * 1e-3;
                            double tf= double.Parse(split[2], ggBasic.ni) * 1e-3;
                            return new StructIProperties("", h, bf, d, tf, 0);
                        }
                    }
                    // Identical handling to the rule above under a different prefix: depth, width,
                    // flange thickness, web thickness.
                    if (input.StartsWith("NPI"))
                    {
                        split = input.Substring(3).Replace(".", "x").Replace(",", "x").Split('x');
                        if (split.Length == 4)
                        {
                            double h = double.Parse(split[0], ggBasic.ni) * 1e-3;
                            double bf = double.Parse(split[1], ggBasic.ni) * 1e-3;
                            double tf = double.Parse(split[2], ggBasic.ni) * 1e-3;
                            double tw = double.Parse(split[3], ggBasic.ni) * 1e-3;
                            return new StructIProperties("", h, bf, tw, tf, 0);
                        }
                    }
                    // A bare designation starting with a digit and having four parts is read as
                    // depth, width, flange thickness, web thickness. Two-part numeric forms were
                    // already taken by the rectangle rule near the top.
                    if ( char.IsDigit(input[0]))
                    {
                        split = input.Split('x');
                        if (split.Length == 4)
                        {
                            return new StructIProperties("", double.Parse(split[0], ggBasic.ni) * 1e-3, double.Parse(split[1], ggBasic.ni) * 1e-3, double.Parse(split[3], ggBasic.ni) * 1e-3, double.Parse(split[2], ggBasic.ni) * 1e-3, 0);
                        }
                    }
                    // Fixed seven-character prefix, then height, depth and one wall thickness for
                    // a hollow rectangle. There is no part-count check, so missing parts throw.
                    if (input.StartsWith("BDI"))
                    {
                        split = input.Substring(7).Split('x');
                        double h = double.Parse(split[0], ggBasic.ni) * 1e-3;
                        double d = double.Parse(split[1], ggBasic.ni) * 1e-3;
                        double thk = double.Parse(split[2], ggBasic.ni) * 1e-3;
                        return new StructRHSProperties("", h, d, thk, thk); 
                    }
                    if (input.StartsWith("SHP"))
                    {
                        split = input.Substring(7).Split('x');
                        double h = double.Parse(split[0], ggBasic.ni) * 1e-3;
                        double d = double.Parse(split[1], ggBasic.ni) * 1e-3;
                        double thk = double.Parse(split[2], ggBasic.ni) * 1e-3;
                        return new StructRHSProperties("", h, d, thk, thk); 
                    }
                    // Two-character offset, then the same three-part hollow-rectangle layout as
                    // the two rules above.
                    if (input.StartsWith("BS "))
                    {
                        split = input.Substring(2).Split('x');
                        double h = double.Parse(split[0], ggBasic.ni) * 1e-3;
                        double d = double.Parse(split[1], ggBasic.ni) * 1e-3;
                        double thk = double.Parse(split[2], ggBasic.ni) * 1e-3;
                        return new StructRHSProperties("", h, d, thk, thk); 
                    }
                    // Hollow circle "CHS <od>x<thk>" using TryParse, so bad numbers fall through
                    // instead of throwing.
                    if (input.StartsWith("CHS "))
                    {
                        split = input.Substring(4).Split('x');
                        double od = 0, thk = 0;
                        if(split.Length > 1 && double.TryParse(split[0], NumberStyles.Any, ggBasic.ni, out od) && double.TryParse(split[1], NumberStyles.Any, ggBasic.ni, out thk))
                            return new StructCHSProperties("", od * 1e-3, thk * 1e-3);
                    }
                    if (input.StartsWith("CHS", true, CultureInfo.CurrentCulture) && char.IsDigit(input[1]))
                    {
                        split = input.Substring(1).Split('x');
                        double od = 0, thk = 0;
                        if (split.Length > 1 && double.TryParse(split[0], NumberStyles.Any, ggBasic.ni, out od) && double.TryParse(split[1], NumberStyles.Any, ggBasic.ni, out thk))
                            return new StructCHSProperties("", od * 1e-3, thk * 1e-3);
                    }
                    // Three colon-separated values for a tapered section, passed as first, third,
                    // then second value.
                    if (input.StartsWith("CI "))
                    {
                        split = input.Substring(5).Split(':');
                        double b = double.Parse(split[0], ggBasic.ni) * 1e-3;
                        double t = double.Parse(split[1], ggBasic.ni) * 1e-3;
                        double r = double.Parse(split[2], ggBasic.ni) * 1e-3;
                        return new StructTaperProperties("", b, r, t);
                    }
                    // Five-part box forms behind string-table prefixes. The scan from index 2
                    // skips to the first digit so prefixes of different lengths share one parser.
                    if (input.StartsWith(StringTable.ppk(22023)) || input.StartsWith(StringTable.ppk(22034)) || input.StartsWith(StringTable.ppk(21992)) || input.StartsWith(StringTable.ppk(22008)) || input.StartsWith(StringTable.ppk(22012)))
                    {
                        int j = 2;
                        for (; !char.IsDigit(input[j]); j++) ;
                        split = input.Substring(j).Split('x');
                        if (split.Length == 5)
                        {
                            double thk = double.Parse(split[4], ggBasic.ni) * 1e-3;
                            double b = double.Parse(split[1], ggBasic.ni) * 1e-3;
                            double d = double.Parse(split[3], ggBasic.ni) * 1e-3;
                            // ch is the last character read by the earlier digit scans, or still
                            // 'x' if none ran. 'x' builds a hollow rectangle. Otherwise it builds
                            // a welded box whose third argument is d - 2(thk + b).
                            if (ch == 'x')
                                return new StructRHSProperties("", double.Parse(split[0], ggBasic.ni) * 1e-3, d, b, double.Parse(split[2], ggBasic.ni) * 1e-3);
                            else
                                return new StructWeldedBox("", double.Parse(split[0], ggBasic.ni) * 1e-3, d, d - (2 * (thk + b)), b, double.Parse(split[2], ggBasic.ni) * 1e-3);
                        }
                    }
                    // "<od>x<thk>TS260" hollow circle. Parse errors are caught, so a bad number
                    // moves on to the '#' retry instead of throwing.
                    if (input.EndsWith("TS260"))
                    {
                        split = input.Substring(0, input.Length - 5).Split('x');
                        if (split.Length > 1)
                        {
                            try
                            {
                                double b = double.Parse(split[0], ggBasic.ni);
                                double thk = double.Parse(split[1], ggBasic.ni);
                                return new StructCHSProperties("", b * 1e-3, thk * 1e-3);
                            }
                            catch (Exception) { }
                        }
                    }
                }

                // Last resort for single tokens: '#' is read as the dimension separator and the
                // whole parse is rerun. The rerun input has no '#', so this recursion happens at
                // most once.
                string s0 = input.Replace("#", "x");
                if (string.Compare(s0, input, true) != 0)
                    return StructBaseProperties.Parse(s0);
                return null;
            }
            else
            {
                // Unit detection on the second token. Each later match overwrites the scale, so
                // "feet" wins over "inch", which wins over the string-table unit and "mm".
                if (split[1].IndexOf("mm", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    scale = 1e-3;
                if (split[1].IndexOf(StringTable.ppk(15713), StringComparison.CurrentCultureIgnoreCase) >= 0)
                    scale = 1;
                if (split[1].IndexOf("inch", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    scale = 25.4e-3;
                if (split[1].IndexOf("feet", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    scale = 304.8e-3;

                // sType is the section-type code, the part of split[1] before any space or colon.
                // ParseSectionDimensions keys on it.
                string[] split2 = split[1].Split(" :".ToCharArray());
                string sType = split2[0];
                // SECTDIM line. If the text has a single '(' group, the values inside describe the
                // section at the other end and both ends make a non-prismatic section.
                if (string.Compare("SECTDIM", split[0], true) == 0)
                {
                    string[] g = input.Split(new char[] { '(' });
                    if (g.Length == 2)
                    {
                        // The bracketed values are split on backslash, comma or colon. split4 then
                        // gets "SECTDIM" and the type prepended, so the end dimensions also start
                        // at index 2 as ParseSectionDimensions expects.
                        string[] split3 = g[1].Trim(new char[] { ')' }).Split("\\,:".ToCharArray());
                        string[] split4 = new string[split3.Length + 2];
                        int q = 0;
                        split4[q++] = "SECTDIM";
                        split4[q++] = sType;
                        foreach (string str4 in split3)
                            split4[q++] = str4;
                        return new StructNonPrismaticProperties(ParseSectionDimensions(sType, split, scale), ParseSectionDimensions(sType, split4, scale));
                    }
                    else
                        return ParseSectionDimensions(sType, split, scale);
                }
                else if (string.Compare("SETDIM", split[0], true) == 0)
                    return StructGeomProperties.Parse(input, scale);
                else if (string.Compare("TABLEBS5950", split[0], true) == 0)
                {
                    // Catalogue lookup by table and designation. On a miss the designation alone
                    // is parsed as a fresh string.
                    StructBaseProperties sec = StructureModel.mCatalogue.LookupProperties(split[1], split[2]);
                    return sec != null ? sec : StructBaseProperties.Parse(split[2]);
                }
                else
                {
                    // Unknown keyword: try the whole text as a catalogue name, then retry with '#'
                    // as separator, then with a "GCCAT=" marker removed. Each retry happens only
                    // if the replacement changed the text.
                    StructBaseProperties sectProps = StructureModel.mCatalogue.FindSectionProperties(input);
                    if (sectProps != null)
                        return sectProps;
                    string input1 = input.Replace("#", "x");
                    if (string.Compare(input1, input, true) != 0)
                        return StructBaseProperties.Parse(input1);
                    input1 = input.Replace("GCCAT=", "");
                    if (string.Compare(input1, input, true) != 0)
                        return StructBaseProperties.Parse(input1);
                }

            }
            return null;
        }
        /// <summary>
        /// Builds a section from a keyword line whose dimensions start at split[2], already
        /// multiplied by scale. The type code is compared case-insensitively with string-table
        /// codes, and an unknown code returns null.
        /// </summary>
        private static StructBaseProperties ParseSectionDimensions(string sType, string[] split, double scale)
        {
            // Each branch passes the dimensions in the order they appear. Missing or malformed
            // values throw from double.Parse rather than returning null.
            if (string.Compare(sType , StringTable.ppk(15586), true) == 0)
                return new StructRectProperties("", double.Parse(split[2],ggBasic.ni) * scale, double.Parse(split[3],ggBasic.ni) * scale);
            if (string.Compare(sType , StringTable.ppk(15608), true) == 0)
                return new StructRHSProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale);
            if (string.Compare(sType , StringTable.ppk(15555), true) == 0)
                return new StructWeldedBox("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale, double.Parse(split[6], ggBasic.ni) * scale);
            if (string.Compare(sType , StringTable.ppk(15559), true) == 0)
                return new StructCircProperties("", double.Parse(split[2], ggBasic.ni) * scale);
            if (string.Compare(sType , StringTable.ppk(15561), true) == 0)
                return new StructCHSProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale);
            if (string.Compare(sType , StringTable.ppk(15565), true) == 0)
                return new StructIProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale, 0);

            // This code and one further below are recognised but deliberately give null, like an
            // unknown code.
            if (string.Compare(sType , StringTable.ppk(15567), true) == 0)
                return null;
            // Five arguments come from four values, with the value at index 4 passed twice.
            if (string.Compare(sType , StringTable.ppk(15568), true) == 0)
                return new StructTapTeeProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale);
            if (string.Compare(sType , StringTable.ppk(15570), true) == 0)
                return new StructChannelProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale);
            // First and third dimensions are doubled. Values 100, 50, 4, 6 at scale 1e-3 give
            // depth 0.2, width 0.05, web 0.008, flange 0.006.
            if ( string.Compare(sType , StringTable.ppk(15731), true) == 0)
                return new StructIProperties("", double.Parse(split[2], ggBasic.ni) * scale * 2, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale * 2, double.Parse(split[5], ggBasic.ni) * scale, 0);
            if ( string.Compare(sType , StringTable.ppk(15735), true) == 0)
                return new StructAngleProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale);
            if ( string.Compare(sType , StringTable.ppk(14379), true) == 0)
                return null;
            if ( string.Compare(sType , StringTable.ppk(14345), true) == 0)
                return new StructAngleProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale);
            if ( string.Compare(sType , StringTable.ppk(14350), true) == 0)
                return new StructTaperProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale);
            if ( string.Compare(sType , StringTable.ppk(13437), true) == 0)
            {
                // The integer at index 4 picks the shape: 1 builds the diameter section from two
                // values, anything else an ellipse from the same two values.
                if ( int.Parse(split[4]) == 1)
                    return new StructDiamProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale);
                else
                    return new StructEllipseProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale);
            }
            // Seven arguments from six values, with index 5 repeated. The next tapered-I code
            // reads seven distinct values.
            if ( string.Compare(sType , StringTable.ppk(13478), true) == 0)
                return new StructTapIProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale, double.Parse(split[6], ggBasic.ni) * scale, double.Parse(split[7], ggBasic.ni) * scale);
            if ( string.Compare(sType , StringTable.ppk(13483), true) == 0)
                return new StructTapTeeProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale, double.Parse(split[6], ggBasic.ni) * scale);
            if ( string.Compare(sType , StringTable.ppk(13562), true) == 0)
                return new StructTapAngProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale, double.Parse(split[6], ggBasic.ni) * scale);
            if ( string.Compare(sType , StringTable.ppk(14093), true) == 0)
                return new StructTapIProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale, double.Parse(split[4], ggBasic.ni) * scale, double.Parse(split[5], ggBasic.ni) * scale, double.Parse(split[6], ggBasic.ni) * scale, double.Parse(split[7], ggBasic.ni) * scale, double.Parse(split[8], ggBasic.ni) * scale);
            if (string.Compare(sType , StringTable.ppk(14111), true) == 0)
                return new StructRectCircProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale);
            if ( string.Compare(sType , StringTable.ppk(14162), true) == 0)
                return new StructEllipseProperties("", double.Parse(split[2], ggBasic.ni) * scale, double.Parse(split[3], ggBasic.ni) * scale);
            return null;
        }


        /// <summary>
        /// Tries to recognise a drawn planar outline as a catalogue I-section. Each distinct
        /// straight-edge direction is tried as the section's local x axis. The first designation
        /// found is returned, with the trial properties in alt.
        /// </summary>
        internal static string FindPolyCurveSection(Curve curve, double tol, double angleTol, ZenviNia.SectionCatalogue.StructCatalogueCollection.Region region, out StructBaseProperties alt)
        {
            string result = "";
            // Non-planar curves skip matching entirely and end at the fallback below with an empty
            // result.
            if (curve.TryGetPlane(out Plane pl, tol))
            {
                Curve crv = curve.DuplicateCurve();
                // A duplicate is moved into world XY so the analysis below can use the Z axis as
                // the section normal without changing the caller's curve.
                crv.Transform(Rhino.Geometry.Transform.ChangeBasis(Plane.WorldXY, pl));
                // The area centroid becomes the origin of each trial frame.
                AreaMassProperties amp = AreaMassProperties.Compute(crv);
                PolyCurve pCurve = crv as PolyCurve;
                if (pCurve == null)
                {
                    // A single-segment curve is merged with combinePlanarCurves. A resulting arc
                    // means a round outline, which has no edge direction to test, so it returns ""
                    // with no alt.
                    Curve c1 = CurveUtilities.combinePlanarCurves(crv, tol, tol, angleTol, false, double.NaN);
                    if (c1 is ArcCurve)
                    {
                        alt = null;
                        return "";
                    }
                    pCurve = c1 as PolyCurve;
                }
                // Directions already tried. IsParallelTo is nonzero for both parallel and
                // antiparallel vectors, so each edge orientation is tested once.
                List<Vector3d> directions = new List<Vector3d>();
                for (int i = 0; i < pCurve.SegmentCount; i++)
                {
                    Curve single = pCurve.SegmentCurve(i);
                    // Only straight segments give a candidate axis. Curved segments are skipped.
                    if (single.IsLinear(tol))
                    {
                        Vector3d direction = single.PointAtEnd - single.PointAtStart;
                        direction.Unitize();
                        bool b = true;
                        for (int n = 0; n < directions.Count; n++)
                            if (direction.IsParallelTo(directions[n], angleTol) != 0)
                            {
                                b = false;
                                break;
                            }
                        if (b)
                        {
                            // The cross product with Z gives the in-plane perpendicular, so the
                            // trial plane has the edge as X and its normal as Y, centred on the
                            // centroid.
                            Vector3d dir2 = Vector3d.CrossProduct(Vector3d.ZAxis, direction);
                            pl = new Plane(amp.Centroid, direction, dir2);
                            GeometryBase gb = pCurve.DuplicatePolyCurve();
                            // Changing the polycurve into the trial frame lets its bounding box
                            // give the width along the edge (X) and the depth across it (Y).
                            gb.Transform(Rhino.Geometry.Transform.ChangeBasis(Plane.WorldXY, pl));
                            BoundingBox bbox = gb.GetBoundingBox(true);
                            // An I-section is built from depth and width only, with 5e-3 web and
                            // flange thickness, and handed to the catalogue for a size match
                            // within tol for the region.
                            StructIProperties ia = new StructIProperties("", bbox.Max.Y - bbox.Min.Y, bbox.Max.X - bbox.Min.X, 5e-3, 5e-3, 0);
                            string designation = StructureModel.mCatalogue.FindDesignation(ia, tol, region);
                            if (!string.IsNullOrEmpty(designation))
                            {
                                alt = ia;
                                return designation;
                            }
                            directions.Add(direction);
                        }
                    }
                }
            }
            // No match: alt is null and the original curve is added to the active Rhino document
            // before the empty result returns.
            alt = null;
            RhinoDoc.ActiveDoc.Objects.AddCurve(curve);
            return result;
        }

        public override string ToString()
        {
            return mName;
        }


        /// <summary>
        /// Copies through the copy constructor of the first listed type this object is. A type
        /// deriving from an earlier-listed type is copied as that earlier type. A plain
        /// StructBaseProperties, such as the fallback built at the end of CreateFromProfile,
        /// matches none and gives null.
        /// </summary>
        internal StructBaseProperties Clone()
        {
            StructBaseProperties bp = null;
            if (this is StructAngleProperties)
                bp = new StructAngleProperties((StructAngleProperties)this);
            else if (this is StructChannelProperties)
                bp = new StructChannelProperties((StructChannelProperties)this);
            else if (this is StructCHSProperties)
                bp = new StructCHSProperties((StructCHSProperties)this);
            else if (this is StructCircProperties)
                bp = new StructCircProperties((StructCircProperties)this);
            else if (this is StructCProperties)
                bp = new StructCProperties((StructCProperties)this);
            else if (this is StructDiamProperties)
                bp = new StructDiamProperties((StructDiamProperties)this);
            else if (this is StructEllipseProperties)
                bp = new StructEllipseProperties((StructEllipseProperties)this);
            else if (this is StructINUFlange)
                bp = new StructINUFlange((StructINUFlange)this);
            else if (this is StructIProperties)
                bp = new StructIProperties((StructIProperties)this);
            else if (this is StructRectCircProperties)
                bp = new StructRectCircProperties((StructRectCircProperties)this);
            else if (this is StructRectProperties)
                bp = new StructRectProperties((StructRectProperties)this);
            else if (this is StructRHSProperties)
                bp = new StructRHSProperties((StructRHSProperties)this);
            else if (this is StructTapAngProperties)
                bp = new StructTapAngProperties((StructTapAngProperties)this);
            else if (this is StructTaperProperties)
                bp = new StructTaperProperties((StructTaperProperties)this);
            else if (this is StructTapIProperties)
                bp = new StructTapIProperties((StructTapIProperties)this);
            else if (this is StructTapTeeProperties)
                bp = new StructTapTeeProperties((StructTapTeeProperties)this);
            else if (this is StructUserCurveProperties)
                bp = new StructUserCurveProperties((StructUserCurveProperties)this);
            else if (this is StructGeoPerim)
                bp = new StructGeoPerim((StructGeoPerim)this);
            else if (this is CustomProperties)
                bp = new CustomProperties((CustomProperties)this);
            else if (this is StructZProperties)
                bp = new StructZProperties((StructZProperties)this);
            return bp;
        }
        /// <summary>
        /// Copies only the six core constants: area, two second moments, torsion and the two shear
        /// areas. Moduli, geometry and name stay as they are.
        /// </summary>
        internal void CopyPropertiesFrom(StructBaseProperties bp)
        {
            A = bp.A; Iyy = bp.Iyy; Izz = bp.Izz; It = bp.It; Asy = bp.Asy; Asz = bp.Asz;
        }
        /// <summary>
        /// Base versions of the extrapolation, scaling and data hooks return null or do nothing.
        /// Parse relies on scale returning non-null, so only types that override it survive the IFC
        /// and JSON routes.
        /// </summary>
        public virtual StructBaseProperties extrapSect2d(StructBaseProperties sect2, double scale)
        { return null; }
        public virtual StructBaseProperties extrapSect2d(double scale)
        { return null; }

        public virtual StructBaseProperties scale(double scale)
        { return null; }

        internal virtual SectionData GetSectionData()
        { return null; }

        public virtual void computeAttributes()
        { }
        /// <summary>
        /// Unlike Face and Profile, Rotate and Transform never generate geometry. They report false
        /// when mGeom has not been built.
        /// </summary>
        public bool Rotate(double radAng, bool setVectors, bool forceSecCentroid, double tol)
        {
            if (mGeom != null)
            {
                mGeom.Rotate(radAng, setVectors, forceSecCentroid, tol);
                return true;
            }
            return false;
        }

        public bool Transform(Transform xform)
        {
            if (mGeom != null)
            {
                mGeom.TransformBy(xform); return true;
            }
            return false;
        }
        /// <summary>
        /// These getters return SI geometry straight from mGeom, without the CAD scaling Face
        /// applies. They give null when the geometry has not been built.
        /// </summary>
        public Brep GetBrepSect(IfcCardinalPointReference ip, bool fillets)
        {
            return mGeom == null ? null : mGeom.GetBrepSect(ip, fillets);
        }
        public Brep GetBrep(IfcCardinalPointReference ip, bool cap, bool fillets)
        {
            return mGeom == null ? null : mGeom.GetBrep(ip, cap, fillets);
        }
        public Mesh getMesh(IfcCardinalPointReference ip, bool cap, bool fillets)
        {
            return mGeom == null ? null : mGeom.GetMesh(ip, cap, fillets);
        }
        public List<Curve> getProfileCurvesSI(IfcCardinalPointReference ip, bool fillets)
        {
            if (mGeom == null)
                return null;
            return mGeom.getProfileCurves(ip, fillets);
        }
        /// <summary>
        /// Generates missing geometry with a fixed 1e-3 tolerance, then returns the outer boundary
        /// in SI units.
        /// </summary>
        public Curve getOuterProfileCurveSI(IfcCardinalPointReference ip, bool fillets)
        {
            if (mGeom == null)
                genGeomXSect(false, 1e-3);
            if (mGeom != null)
                return mGeom.GetOuterProfileCurve(ip, fillets);
            return null;
        }

        internal virtual SectionData GetDisplaySectionData()
        { return null; }
        internal virtual bool TryTransformSection(Transform xform, double tol)
        { return false; }
        internal virtual bool MatchesSection(StructBaseProperties bp, double tol)
        { return false; }
        /// <summary>
        /// Subclasses override this to fill mGeom. The base does nothing, so callers must
        /// null-check mGeom afterwards.
        /// </summary>
        public virtual void genGeomXSect(bool forceSecCentroid, double tol)
        { }
        /// <summary>
        /// Width and depth come from mGeom directly and need geometry to exist already.
        /// </summary>
        public virtual double getWidth()
        { return mGeom.GetWidth(); }
        public virtual double getDepth()
        { return mGeom.GetDepth(); }
        internal virtual bool GenerateMeshes(double Tol, ref Mesh outerSectMesh, ref Mesh innerSectMesh, ref Mesh outerSideMesh, ref Mesh innerSideMesh)
        { return false; }
        /// <summary>
        /// Builds section geometry from profile curves. The meshes come from the virtual
        /// GenerateMeshes, called with tolerance 1; the base version returns false and leaves them
        /// null. The curves then set the section through SetFromCurves.
        /// </summary>
        internal protected GeomXsect calcXSectFromCurve(List<Curve> curves, List<Curve> noFillets,bool forceSecCentroid, double tol)
        {
            Mesh outerSectMesh = null; Mesh innerSectMesh = null;
            Mesh outerSideMesh = null; Mesh innerSideMesh = null;
            this.GenerateMeshes(1, ref outerSectMesh, ref innerSectMesh, ref outerSideMesh, ref innerSideMesh);
            GeomXsect gx = new GeomXsect(mName, outerSectMesh, innerSectMesh, outerSideMesh, innerSideMesh);
            gx.SetFromCurves(curves, noFillets, forceSecCentroid, tol);
            return gx;
        }

        /// <summary>
        /// Converts an IFC profile definition to the matching subclass. Lengths are multiplied by
        /// the database's ScaleSI, or 1 without a database, and curves use its tolerance, or 1e-5.
        /// Unrecognised types fall back to property sets read from the profile.
        /// </summary>
        internal static StructBaseProperties CreateFromProfile(IfcProfileDef prof)
        {
            double scale = prof.Database == null ? 1 : prof.Database.ScaleSI;
            double tol = prof.Database == null ? 1e-5 : prof.Database.Tolerance;
            string name = prof.Name;
            if (prof is IfcCircleHollowProfileDef)
            {
                IfcCircleHollowProfileDef circ = prof as IfcCircleHollowProfileDef;
                // IFC stores radii while the circular types take diameters, hence the factor of 2.
                return new StructCHSProperties(name, circ.mRadius * 2 * scale, circ.mWallThickness * scale);
            }
            else if (prof is IfcCircleProfileDef)
            {
                IfcCircleProfileDef circ = prof as IfcCircleProfileDef;
                return new StructCircProperties(name, circ.mRadius * 2 * scale);
            }
            else if (prof is IfcCShapeProfileDef)
            {
                IfcCShapeProfileDef circ = prof as IfcCShapeProfileDef;
                return new StructCProperties(name, circ.Depth * scale, circ.Width * scale, circ.Girth * scale, circ.WallThickness * scale, circ.InternalFilletRadius * scale);
            }
            else if (prof is IfcEllipseProfileDef)
            {
                IfcEllipseProfileDef circ = prof as IfcEllipseProfileDef;
                return new StructEllipseProperties(name, circ.mSemiAxis1 * scale, circ.mSemiAxis2 * scale);
            }
            else if (prof is IfcAsymmetricIShapeProfileDef)
            {
                IfcAsymmetricIShapeProfileDef asi = prof as IfcAsymmetricIShapeProfileDef;
                // Missing top-flange width or thickness, stored as NaN, is replaced by the
                // bottom-flange value, so a partial asymmetric definition becomes symmetric in
                // those dimensions.
                StructAsymmetricIProperties aip = new StructAsymmetricIProperties(name, asi.mOverallDepth * scale,
                    (double.IsNaN(asi.mTopFlangeWidth) ? asi.mBottomFlangeWidth : asi.mTopFlangeWidth) * scale,
                    asi.mBottomFlangeWidth * scale,
                    asi.mWebThickness * scale,
                    (double.IsNaN(asi.mTopFlangeThickness) ? asi.mBottomFlangeThickness : asi.mTopFlangeThickness) * scale,
                    asi.mBottomFlangeThickness * scale);
                // The bottom edge radius is set only when given, leaving the class default
                // otherwise.
                if (!double.IsNaN(asi.BottomFlangeEdgeRadius))
                    aip.erb = asi.BottomFlangeEdgeRadius * scale;
                return aip;
            }
            else if (prof is IfcIShapeProfileDef)
            {
                IfcIShapeProfileDef ii = prof as IfcIShapeProfileDef;
                return new StructIProperties(name, ii.mOverallDepth * scale, ii.mOverallWidth * scale, ii.mWebThickness * scale, ii.mFlangeThickness * scale, ii.mFilletRadius * scale);
            }
            else if (prof is IfcLShapeProfileDef)
            {
                IfcLShapeProfileDef l = prof as IfcLShapeProfileDef;
                // Angle fillet and edge radii are set through the initializer. One thickness is
                // passed for both legs.
                return new StructAngleProperties(name, l.mDepth * scale, l.mWidth * scale, l.mThickness * scale, l.mThickness * scale) { r = l.mFilletRadius * scale, er = l.mEdgeRadius * scale };
            }
            else if (prof is IfcRectangleHollowProfileDef)
            {
                IfcRectangleHollowProfileDef rh = prof as IfcRectangleHollowProfileDef;
                // IFC YDim comes first and XDim second, the same order used for solid and rounded
                // rectangles.
                return new StructRHSProperties(name, rh.mYDim * scale, rh.mXDim * scale, rh.mWallThickness * scale, rh.mWallThickness * scale, rh.mOuterFilletRadius * scale, rh.mInnerFilletRadius * scale);
            }
            else if (prof is IfcRoundedRectangleProfileDef)
            {
                IfcRoundedRectangleProfileDef rh = prof as IfcRoundedRectangleProfileDef;
                return new StructRectCircProperties(name, rh.mYDim * scale, rh.mXDim * scale, rh.mRoundingRadius * scale);
            }
            else if (prof is IfcRectangleProfileDef)
            {
                IfcRectangleProfileDef rp = prof as IfcRectangleProfileDef;
                return new StructRectProperties(name, rp.mYDim * scale, rp.mXDim * scale);
            }
            else if (prof is IfcTrapeziumProfileDef)
            {
                IfcTrapeziumProfileDef rp = prof as IfcTrapeziumProfileDef;
                return new StructTaperProperties(name, rp.mYDim * scale, rp.mTopXDim * scale, rp.mBottomXDim * scale);
            }
            else if (prof is IfcTShapeProfileDef)
            {
                IfcTShapeProfileDef rp = prof as IfcTShapeProfileDef;
                return new StructTapTeeProperties(name, rp.mDepth * scale, rp.mFlangeWidth * scale, rp.mWebThickness * scale, rp.mWebThickness * scale, rp.mFlangeThickness * scale);
            }
            else if (prof is IfcUShapeProfileDef)
            {
                IfcUShapeProfileDef ud = prof as IfcUShapeProfileDef;
                return new StructChannelProperties(name, ud.mDepth * scale, ud.mFlangeWidth * scale, ud.mWebThickness * scale, ud.mFlangeThickness * scale, ud.mFilletRadius * scale, ud.mEdgeRadius * scale);
            }
            else if (prof is IfcZShapeProfileDef)
            {
                IfcZShapeProfileDef rp = prof as IfcZShapeProfileDef;
                // The width passed is twice the flange width less half the web: flange width 80
                // and web 6 give 2·(80 − 3) = 154 before scaling.
                return new StructZProperties(name, rp.mDepth * scale, 2 * (rp.mFlangeWidth - (rp.mWebThickness / 2)) * scale, rp.mWebThickness * scale, rp.mFlangeThickness * scale, rp.mFilletRadius * scale, rp.mEdgeRadius * scale);
            }
            else if (prof is IfcArbitraryClosedProfileDef)
            {
                // Arbitrary outlines are first tried by name through Parse, so a recognisable
                // designation takes priority over the drawn curve.
                StructBaseProperties sectBP = Parse(prof.Name);
                if (sectBP != null)
                    return sectBP;
                IfcArbitraryClosedProfileDef acp = prof as IfcArbitraryClosedProfileDef;
                // A curve that cannot be converted prints a message and yields null.
                Curve profcrv = acp.OuterCurve.ToCurve(tol);
                if (profcrv == null)
                {
                    ggBasic.printMessage(StringTable.ppk(12525) + name + StringTable.ppk(12498));
                    return null;
                }
                // The profile curve is re-expressed between world XY and a plane whose axes are
                // world Y and Z before it becomes a user-curve section.
                Transform xform = Rhino.Geometry.Transform.ChangeBasis(new Plane(new Point3d(), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1)), Plane.WorldXY);
                profcrv.Transform(xform);
                return new StructUserCurveProperties(name, new List<Curve>() { profcrv });
            }
            else if (prof is IfcArbitraryOpenProfileDef)
            {
                IfcArbitraryOpenProfileDef aop = prof as IfcArbitraryOpenProfileDef;
                Curve profcrv = aop.Curve.ToCurve(tol);
                if (profcrv == null)
                {
                    ggBasic.printMessage(StringTable.ppk(12525) + name + StringTable.ppk(12498));
                    return null;
                }
                Transform xform = Rhino.Geometry.Transform.ChangeBasis(new Plane(new Point3d(), new Vector3d(0, 1, 0), new Vector3d(0, 0, 1)), Plane.WorldXY);
                profcrv.Transform(xform);
                return new StructUserCurveProperties(name, new List<Curve>() { profcrv });
            }
            else if (prof is IfcDerivedProfileDef)
            {
                // The parent profile is converted recursively and the derived profile's operator
                // becomes the section's Transformation.
                IfcDerivedProfileDef dp = prof as IfcDerivedProfileDef;
                StructBaseProperties bp = CreateFromProfile(dp.ParentProfile);
                bp.Transformation = dp.Operator.Transform();
                return bp;
            }

            // Fallback for other profile types: values are read from the property set whose name
            // matches a string-table entry. Each recognised single value is taken only when it
            // carries the expected measure type.
            double area = 0, ixd = 0, iyd = 0, it = 0, mass = 0;
            bool found = false;
            foreach (IfcProfileProperties prop in prof.mHasProperties)
            {
                if (string.Compare(prop.Name, StringTable.ppk(11374)) == 0)
                {
                    found = true;
                    foreach (IfcProperty ip in prop.Properties.Values)
                    {
                        IfcPropertySingleValue ipsv = ip as IfcPropertySingleValue;
                        if (ipsv != null)
                        {
                            if (string.Compare(ipsv.Name, StringTable.ppk(11348)) == 0)
                            {
                                IfcAreaMeasure v = ipsv.NominalValue as IfcAreaMeasure;
                                if (v != null)
                                    area = v.Measure;
                            }
                            else if (string.Compare(ipsv.Name, StringTable.ppk(11576)) == 0)
                            {
                                IfcMomentOfInertiaMeasure v = ipsv.NominalValue as IfcMomentOfInertiaMeasure;
                                if (v != null)
                                    ixd = v.Measure;
                            }
                            else if (string.Compare(ipsv.Name, StringTable.ppk(12225)) == 0)
                            {
                                IfcMomentOfInertiaMeasure v = ipsv.NominalValue as IfcMomentOfInertiaMeasure;
                                if (v != null)
                                    iyd = v.Measure;
                            }
                            else if (string.Compare(ipsv.Name, StringTable.ppk(10281)) == 0)
                            {
                                IfcMomentOfInertiaMeasure v = ipsv.NominalValue as IfcMomentOfInertiaMeasure;
                                if (v != null)
                                    it = v.Measure;
                            }
                            else if (string.Compare(ipsv.Name, StringTable.ppk(10298)) == 0)
                            {
                                IfcMassPerLengthMeasure mlm = ipsv.NominalValue as IfcMassPerLengthMeasure;
                                if (mlm != null)
                                    mass = mlm.Measure;
                            }
                        }
                    }
                }
            }
            // With no matching property set the area is set to 1, so A stays positive and
            // AddStructuralProperties still writes properties for it.
            if (!found)
                area = 1;
            // The two inertia readings go in as Iyy and Izz in the order read. Shear areas are
            // zero.
            return new StructBaseProperties(name, area, ixd, iyd, it, 0, 0);
        }

        /// <summary>
        /// Subclasses can override this to write a typed profile. The base writes a generic profile
        /// with the constants attached, and returns null for an IFC2x3 database.
        /// </summary>
        internal virtual IfcProfileDef CreateProfileDef(DatabaseIfc db, string name, double l, List<int> entities)
        {
            if(db != null && db.Release == ReleaseVersion.IFC2x3)
                return null;
            IfcProfileDef profile = new IfcProfileDef(db, name);
            return AddStructuralProperties(profile, l, entities);
        }
        /// <summary>
        /// Appends the StepId of one property entity to entities, so the list must be non-null
        /// whenever A is positive. Sections with zero or negative area get no properties.
        /// </summary>
        internal IfcProfileDef AddStructuralProperties(IfcProfileDef profile, double l, List<int> entities)
        {
            double area = A;
            double tol = 0;
            if (area > tol)
            {
                // Without a database, or before IFC4, the constants go into
                // IfcStructuralProfileProperties. From IFC4 on they go into the
                // Pset_ProfileMechanical set.
                if (profile.Database == null || profile.Database.Release < ReleaseVersion.IFC4)
                    entities.Add(new IfcStructuralProfileProperties(profile) { CrossSectionArea = A, MomentOfInertiaY = Iyy, MomentOfInertiaZ = Izz, TorsionalConstantX = It, ShearDeformationAreaY = Asy, ShearDeformationAreaZ = Asz }.StepId);
                else
                    entities.Add(new Pset_ProfileMechanical(profile) { CrossSectionArea = A, MomentOfInertiaY = Iyy, MomentOfInertiaZ = Izz, TorsionalConstantX = It, ShearAreaY = Asy, ShearAreaZ = Asz } .StepId);
            }
            return profile;
        }

        /// <summary>
        /// Flat section mesh data: a point list plus index lists for face and side connectivity,
        /// stored as given.
        /// </summary>
        public class StructSectMesh
        {
            public List<Point3d> mFacePoints;
            public List<int> mFaceConns;
            public List<int> mSideConns;
            public StructSectMesh(List<Point3d> facePoints, List<int> faceConn, List<int> sideConn)
            {
                mFacePoints = facePoints; mFaceConns = faceConn; mSideConns = sideConn;
            }
            /// <summary>
            /// Point3d is a value type, so each transformed point has to be written back into the
            /// list. Changing p alone would leave the list unchanged.
            /// </summary>
            public void Transform(Transform xform)
            {
                for(int i = 0; i < mFacePoints.Count; i++)
                {
                    Point3d p = mFacePoints[i];
                    p.Transform(xform);
                    mFacePoints[i] = p;
                }
            }
        }
    }
}
