/*
 * Describes a structural member's cross-section. It keeps a definition text and the member name,
 * turns them on demand into a StructBaseProperties object, and from that builds profile curves,
 * meshes, Breps, Rhino block definitions, document extrusions and IFC material profiles. Most
 * geometry accessors first call initSection, which parses definitionText (falling back to Name),
 * reads keyword flags from Name into AnalysisFlags and, when asked, generates the section
 * geometry. IsInitialised becomes true only on that geometry-generating call. Changing the
 * definition through Definition, ResetSection or SetProperties clears cached state, so the next
 * accessor re-parses. Sections are read from and written to field lists, and nested types carry
 * section settings and analysis modifiers.
 */
using ZenviNia.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Elements;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Text;

namespace ZenviNia.Structure.Props
{
    /// <summary>
    /// Serialisation stores the whole section as the single string produced by ToString and
    /// rebuilds it through initFromFields. A round trip therefore depends on ToString emitting
    /// fields that initFromFields accepts.
    /// </summary>
    [Serializable()]
    public class StructPropSec : StructProp
    {
        /// <summary>
        /// When true, initSection returns before parsing definitionText or scanning Name for
        /// keywords. BaseProperties must then already be filled, as the explicit-property
        /// constructor and the EXTRUDE branch of initFromFields do.
        /// </summary>
        public bool mIsExplicit { get { return isExplicit; } set { isExplicit = value; } }
        /// <summary>
        /// Rebuilds the planar profile Brep on every read, then moves it with SolviFen.mXformToCAD.
        /// The result is a fresh object each time and is null when no profile curves or planar Brep
        /// can be made.
        /// </summary>
        public Brep Face
        {
            get
            {
                Brep b = CreateProfileBrep();
                if (b == null)
                    return null;
                b.Transform(SolviFen.SolviFen.mXformToCAD);
                return b;
            }
        }

        /// <summary>
        /// The getter returns the stored definitionText for catalogue, explicit and
        /// StructGeomProperties sections. For other parsed sections it regenerates the text from
        /// BaseProperties.ToString and falls back to definitionText when that text is empty or the
        /// call throws.
        /// </summary>
        public string Definition
        {
            get
            {
                try
                {
                    if (BaseProperties != null)
                    {
                        if (BaseProperties.mIsCatalogue)
                            return definitionText;
                        if (BaseProperties.mIsExplicit)
                            return definitionText;
                        if (BaseProperties is StructGeomProperties)
                            return definitionText;
                        string str = BaseProperties.ToString();
                        if (str != "")
                            return str;
                    }
                }
                catch(Exception)
                {   }
                return definitionText;
            }
            // Clears the explicit flag, the initialised flag and the parsed properties, so the
            // next accessor calls initSection and re-parses the new text. Re-parsing happens only
            // while ParseOnInit is still true.
            set
            {
                mIsExplicit = false;
                IsInitialised = false;
                BaseProperties = null;
                definitionText = value;
            }
        }
        public Ifc.IfcCardinalPointReference CardinalPointRef { get { return mInsertPoint; } set { mInsertPoint = value; } }
        public bool Cap { get { return capped; } set { capped = value; } }
        public bool Mesh { get { return mbMesh; } set { mbMesh = value; } }
        public bool Fillets { get { return mbFillets; } set { mbFillets = value; } }
        /// <summary>
        /// Reading this can trigger initSection(false), which parses the definition and scans Name
        /// for keywords but does not build geometry.
        /// </summary>
        public bool IsCatalogue
        {
            get
            {
                return GetIsCatalogue();
            }
        }
        /// <summary>
        /// Builds a new IFC profile on every read. It uses a throwaway DatabaseIfc, a scale of 1
        /// and an empty list, so the result is not tied to any export database.
        /// </summary>
        public Ifc.IfcProfileDef Profile
        {
            get
            {
                if (!IsInitialised || BaseProperties == null)
                    initSection(true);
                if (BaseProperties == null)
                    return null;
                return BaseProperties.CreateProfileDef(new Ifc.DatabaseIfc(false, ModelView.Ifc4NotAssigned), Name, 1, new List<int>());
            }
        }
        /// <summary>
        /// The parsed section description that all geometry and IFC output is derived from. When it
        /// is null, those methods return null or Guid.Empty.
        /// </summary>
        internal StructBaseProperties BaseProperties;
        internal double Cost;
        internal Section_Analysis Analysis;
        internal bool Calculated;
        /// <summary>
        /// True only after initSection(true). Calls with false leave it false, so later geometry
        /// accessors still run initSection again to generate geometry.
        /// </summary>
        internal bool IsInitialised;
        private bool isExplicit;
        private Ifc.IfcCardinalPointReference mInsertPoint;
        private bool mbMesh;
        private bool mbFillets;
        internal TYPE SectionType;
        internal PlateType PlateKind;
        internal bool IsPlate;
        /// <summary>
        /// Cached block definition from GetOrCreateInstanceDefinition. ResetSection clears it so a
        /// changed section gets a new block.
        /// </summary>
        private InstanceDefinition mInstance;
        internal string Label = "", Tag = "";
        internal bool capped = true;
        /// <summary>
        /// Controls whether initSection parses definitionText when BaseProperties is null.
        /// SetProperties and SetPropertiesFromGeometry turn it off, and SetDefinitionName turns it
        /// back on.
        /// </summary>
        internal bool ParseOnInit = true;
        internal string definitionText = "";
        protected ACCEPT mPrincipal = ACCEPT.NO;
        /// <summary>
        /// Filled by initSection from keywords found in Name, such as eccentricity, end extensions,
        /// chord ratio and fix or continuity flags.
        /// </summary>
        internal AnalysisResult AnalysisFlags = new AnalysisResult();
        #region Constructors
        /// <summary>
        /// Copies settings from another section. BaseProperties is assigned by reference, so both
        /// instances share the same properties object, while Analysis gets its own copy. Fillets is
        /// always set to true rather than copied.
        /// </summary>
        public StructPropSec(StructPropSec sps)
            : base(sps)
        {
            mPrincipal = sps.mPrincipal;
            SectionType = sps.SectionType;
            Cost = sps.Cost;
            if (sps.Analysis != null)
                Analysis = new Section_Analysis(sps.Analysis);
            Calculated = sps.Calculated;
            capped = sps.capped;
            mIsExplicit = sps.mIsExplicit;
            mInsertPoint = sps.mInsertPoint;
            ParseOnInit = sps.ParseOnInit;
            definitionText = sps.definitionText;
            BaseProperties = sps.BaseProperties;
            initFillets();
        }
        /// <summary>
        /// Returns every IfcCardinalPointReference value, in the order Enum.GetValues gives (sorted
        /// by underlying value), for binding to a selection list.
        /// </summary>
        public static BindingList<Ifc.IfcCardinalPointReference> findBindingList()
        {
            BindingList<Ifc.IfcCardinalPointReference> list = new BindingList<Ifc.IfcCardinalPointReference>();
            foreach (Ifc.IfcCardinalPointReference e in Enum.GetValues(typeof(Ifc.IfcCardinalPointReference)))
                list.Add(e);
            return list;
        }
        /// <summary>
        /// Every constructor calls this, so new sections start with fillets enabled.
        /// </summary>
        private void initFillets()
        {
            Fillets = true;
        }
        public StructPropSec()
        {
            initFillets();
        }
        internal StructPropSec(int i)
            : base(i)
        {
            initFillets();
        }
        internal StructPropSec(int i, string n)
            : base(i, n)
        {
            initFillets();
        }
        public StructPropSec(int ID, string name, string material, TYPE type, double cost)
            :base(ID, name, material)
        {
            SectionType = type;
            Cost = cost;
            initFillets();
        }
        internal StructPropSec(int i, string n, string m)
            : base(i, n, m)
        {
            initFillets();
        }
        /// <summary>
        /// Creates an explicit section from numeric properties. The last two arguments are factors
        /// of the area: for example A = 0.01 and sy = 0.8 give a shear area Asy of 0.008. Because
        /// mIsExplicit is set, initSection will not try to parse the name.
        /// </summary>
        internal StructPropSec(int i, string n, string m, double A, double yy, double zz, double J, double sy, double sz)
            : this(i, n, m)
        {
            initFillets();
            mDescription = StringTable.ppk(30373);
            mIsExplicit = true;
            BaseProperties = new StructBaseProperties(n, A, yy, zz, J, sy * A, sz * A);
        }
        /// <summary>
        /// Parses without generating geometry if needed. A section with no parsable definition
        /// reports false.
        /// </summary>
        virtual internal bool GetIsCatalogue()
        {
            if (!IsInitialised)
                initSection(false);
            if (BaseProperties != null)
                return BaseProperties.mIsCatalogue;
            return false;
        }
        virtual internal void SetDefinitionName(string s)
        {
            string t = s.Replace(" ", "");
            string rest = t.Replace(" mm", "");
            if (rest == "")
                return;
            string unit = "";
            string digits = "";
            for (int i = 0, iTo = rest.Length; i < iTo; i++)
            {
                char c = rest[i];
                if (!char.IsLetter(c))
                {
                    digits = rest.Substring(i);
                    break;
                }
                else
                    unit += c.ToString();
            }
            if (unit.StartsWith("I", true, CultureInfo.CurrentCulture))
            {
                rest = "I" + digits + (unit.Length > 1 ? unit.Substring(2) : "");
                unit = "I";
            }
            Definition = "contour " + unit + " " + rest;
            // Definition's setter does not change ParseOnInit, so it is re-enabled here; otherwise
            // the new text would not be parsed.
            ParseOnInit = true;
        }
        /// <summary>
        /// Forces the next accessor to re-parse and regenerate geometry and a block. The cached
        /// depth values are not cleared here.
        /// </summary>
        virtual internal void ResetSection()
        {
            IsInitialised = false;
            BaseProperties = null;
            mInstance = null;
        }
        /// <summary>
        /// Ensures properties are parsed (without geometry) before asking them to compute their
        /// derived attributes. It does nothing when parsing yields no properties.
        /// </summary>
        internal void ComputeSectionAttributes()
        {
            if (!IsInitialised)
                initSection(false);
            if (BaseProperties != null)
                BaseProperties.computeAttributes();
        }
        #endregion
        #region Serialisation
        /// <summary>
        /// Rebuilds the section from the single string stored under ElementUserStringKey. The
        /// string is split into fields and fed to initFromFields, so this constructor accepts
        /// whatever layout that method does.
        /// </summary>
        public StructPropSec(SerializationInfo info, StreamingContext context)
        {
            initFromFields(getFields(info.GetString(StructureAnalysisModel.ElementUserStringKey)));
        }
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(StructureAnalysisModel.ElementUserStringKey, ToString());
        }
        #endregion
        internal void Placeholder()
        {
        }
        /// <summary>
        /// Parses the definition and reads modifier keywords from Name. A negative Index or an
        /// explicit section returns straight after recording IsInitialised, so neither is parsed
        /// nor scanned. Keyword matching is case-insensitive and substring-based anywhere in Name:
        /// "FIX" is found inside any longer word that contains it. Values set by several keywords
        /// are applied in order, so later matches overwrite earlier ones.
        /// </summary>
        public virtual void initSection(bool genGeometry)
        {
            string str = Name;
            IsInitialised = genGeometry;
            if (Index < 0)
                return;
            if (mIsExplicit)
                return;
            if (BaseProperties == null)
            {
                // Only runs when nothing is parsed yet. definitionText is tried first, and the
                // member name only when that fails and the name is not empty.
                if (ParseOnInit && !string.IsNullOrEmpty(definitionText))
                {
                    BaseProperties = StructBaseProperties.Parse(definitionText);
                    if (BaseProperties == null && !string.IsNullOrEmpty(str))
                        BaseProperties = StructBaseProperties.Parse(str);
                }
            }
            // The eccentricity vector follows "ECCEN". The scan starts four characters past the
            // match and skips ahead to the first digit or letter A; an A marks the vector as
            // global rather than local axes. For example "ECCEN0.1,0,0.05" gives the vector (0.1,
            // 0, 0.05).
            int i = str.IndexOf("ECCEN", System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                AnalysisFlags.Eccentric = true;
                i += 4;
                int dummy;
                while (i < str.Length && (string.Compare(str.Substring(i, 1), "A", true) != 0 && !int.TryParse(str.Substring(i, 1), out dummy)))
                    i++;
                if (i < str.Length)
                {
                    if (string.Compare(str.Substring(i, 1), "A", true) == 0)
                    {
                        AnalysisFlags.EccentricityInLocalAxes = false;
                        i++;
                    }
                    // Everything after the start point is split on commas and the first three
                    // parts are read as x, y and z. Fewer than three parts, or text that is not a
                    // number, throws here.
                    string[] vals = str.Substring(i).Split(",".ToCharArray());

                    AnalysisFlags.EccentricityVector = new Vector3d(double.Parse(vals[0], ggBasic.niDOT), double.Parse(vals[1], ggBasic.niDOT), double.Parse(vals[2], ggBasic.niDOT));
                    
                } 
            }
            // The number directly after the five-letter keyword becomes the start extension, read
            // by ggBasic.extractInitialNumber.
            i = str.IndexOf("START",  System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                int d = 0;
                AnalysisFlags.StartExtension = ggBasic.extractInitialNumber(str.Substring(i + 5), ref d);
            }
            // TAPER feeds EndExtension, the counterpart of START, read the same way from past the
            // five-letter keyword.
            i = str.IndexOf("TAPER", System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                int d = 0;
                AnalysisFlags.EndExtension = ggBasic.extractInitialNumber(str.Substring(i + 5), ref d);
            }
            if (str.IndexOf("FIX", StringComparison.InvariantCultureIgnoreCase) >= 0)
                AnalysisFlags.Fix = true;
            if (str.IndexOf("CONTINUOUS", StringComparison.InvariantCultureIgnoreCase) >= 0)
                AnalysisFlags.Continuous = true;
            i = str.IndexOf("INPLANE", System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
                AnalysisFlags.InPlane = true;
            i = str.IndexOf("REGION", System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
                AnalysisFlags.Region = true;
            // The value is negated here and overwrites the one set above; the number is read from
            // 8 characters past the match.
            i = str.IndexOf("RELATIVE", System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                int d = 0;
                AnalysisFlags.StartExtension = -1 * ggBasic.extractInitialNumber(str.Substring(i + 8), ref d);
            }
            i = str.IndexOf("RELABOVE", System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                int d = 0;
                AnalysisFlags.EndExtension = -1 * ggBasic.extractInitialNumber(str.Substring(i + 8), ref d);
            }
            // This value sets the lofted end scale in the block definition; the number is read
            // from past the keyword.
            i = str.IndexOf("CHORDRATIO", System.StringComparison.InvariantCultureIgnoreCase);
            if (i >= 0)
            {
                int d = 0;
                AnalysisFlags.ChordRatio = ggBasic.extractInitialNumber(str.Substring(i + 10), ref d);
            }
            // SHOWAXIS and NoNLgeom are presence flags; NoNLgeom switches non-linear geometry off.
            if (str.IndexOf("SHOWAXIS", StringComparison.InvariantCultureIgnoreCase) >= 0)
                AnalysisFlags.ShowAxis = true;
            if (str.IndexOf("NoNLgeom", StringComparison.InvariantCultureIgnoreCase) >= 0)
                AnalysisFlags.NonLinearGeometry = false;
            // EXTERNAL disables end caps, overriding any capped value set earlier.
            if (str.IndexOf("EXTERNAL", System.StringComparison.InvariantCultureIgnoreCase) >= 0)
                capped = false;
            // Geometry errors are swallowed, so a failed generation leaves the section without
            // geometry rather than throwing. An unparsed section only prints a message naming its
            // index and definition.
            if (genGeometry)
            {
                try
                {
                    if (BaseProperties != null)
                        BaseProperties.genGeomXSect(false, 0.0001);
                    else
                        ggBasic.printMessage("Unknown definition of section " + Index.ToString() + ": " + Definition);
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Splits on commas, pipes and semicolons and passes the words to ParseFromList.
        /// </summary>
        internal static StructPropSec Parse(string str) { return ParseFromList(str.Split(",|;".ToCharArray()).ToList<string>()); }
        /// <summary>
        /// Accepts three forms. A record whose keyword is MEMBER, the ppk(27511) keyword or
        /// CONTINUE is read directly by initFromFields. A record whose keyword is ppk(27469) is
        /// searched for a later word starting with CONTINUE, and the tail from that word is parsed
        /// recursively. Any other keyword, or a ppk(27469) record with no CONTINUE word, returns
        /// null.
        /// </summary>
        internal static StructPropSec ParseFromList(List<string> words)
        {
            if (words == null)
                return null;
            string first = FieldParser.GetKeyword(words[0]);
            if (string.Compare(first, "MEMBER", true) == 0 || string.Compare(first, StringTable.ppk(27511), true) == 0 || string.Compare(first, "CONTINUE", true) == 0)
            {
                StructPropSec sps = new StructPropSec();
                sps.initFromFields(words);
                return sps;
            }
            if (string.Compare(first, StringTable.ppk(27469), true) != 0)
                return null;
            List<string> newWords = new List<string>();
            newWords.AddRange(words);
            for (int i = 1; i < words.Count; i++)
            {
                if (words[i].ToUpper().StartsWith("CONTINUE"))
                {
                    // The sublist starts at the CONTINUE word, so the recursive call takes the
                    // CONTINUE branch. Index and Name are then overwritten with the outer record's
                    // second and fourth words.
                    StructPropSec cont = ParseFromList(newWords.GetRange(i, words.Count - i));
                    cont.Index = int.Parse(words[1]);
                    cont.Name = words[3];
                    return cont;
                }
            }
            return null;
        }
        /// <summary>
        /// Reads a section record whose first field holds a keyword plus options. In the CONTINUE
        /// layout, fields 1 and 2 are index and name, two fields are skipped, then come definition,
        /// ACCEPT, TYPE and cost, plus an optional EXTRUDE group. In the SECTION layout they are
        /// index, name, material, definition, TYPE and cost, plus an optional numeric group. A
        /// record whose keyword is ppk(27479) skips both and only reads options.
        /// </summary>
        protected override void initFromFields(List<string> arrText)
        {
            int index = 1;
            int k = arrText.Count;
            if (k < 1)
                return;
            string first = FieldParser.GetKeyword(arrText[0]);
            if (string.Compare(first, StringTable.ppk(27479), true) != 0)
            {
                if (string.Compare(first, "CONTINUE", true) == 0)
                {
                    Index = int.Parse(arrText[index++]);
                    Name = arrText[index++];
                    index += 2;
                    // Errors after the name are swallowed, so fields parsed before the failing one
                    // stay set and later ones keep their previous values.
                    try
                    {
                        definitionText = arrText[index++];
                        mPrincipal = (ACCEPT)Enum.Parse(typeof(ACCEPT), arrText[index++]);
                        SectionType = (TYPE)Enum.Parse(typeof(TYPE), arrText[index++]);
                        Cost = double.Parse(arrText[index++], ggBasic.ni);
                        if (index < k)
                        {
                            // EXTRUDE introduces explicit numbers: area, Iyy, Izz, It and two
                            // shear factors. The shear factors are multiplied by the area, as in
                            // the explicit-property constructor.
                            if (string.Compare(arrText[index++], "EXTRUDE", true) == 0)
                            {
                                mIsExplicit = true;
                                if (BaseProperties == null)
                                {
                                    BaseProperties = new StructBaseProperties();
                                    BaseProperties.mIsExplicit = true;
                                }
                                BaseProperties.A = double.Parse(arrText[index++], ggBasic.ni);
                                BaseProperties.Iyy = double.Parse(arrText[index++], ggBasic.ni);
                                BaseProperties.Izz = double.Parse(arrText[index++], ggBasic.ni);
                                BaseProperties.It = double.Parse(arrText[index++], ggBasic.ni);
                                BaseProperties.Asy = BaseProperties.A * double.Parse(arrText[index++], ggBasic.ni);
                                BaseProperties.Asz = BaseProperties.A * double.Parse(arrText[index++], ggBasic.ni);
                            }
                        }
                    }
                    catch (Exception) { }
                }
                else if (string.Compare(FieldParser.GetKeyword(arrText[0]), "SECTION", true) == 0)
                {

                    // Unlike the CONTINUE branch, this layout has no try block, so a bad index,
                    // type or cost throws to the caller.
                    Index = int.Parse(arrText[index++]);
                    Name = arrText[index++];
                    mStrMaterial = StructMaterial.CreateFromName(arrText[index++]).Name;
                    definitionText = arrText[index++];
                    SectionType = (TYPE)Enum.Parse(typeof(TYPE), arrText[index++]);
                    Cost = double.Parse(arrText[index++], ggBasic.ni);
                    // Any field after cost makes the section explicit and is read as the six
                    // explicit numbers in the same order as the EXTRUDE group.
                    if (index < k)
                    {
                        mIsExplicit = true;
                        if (BaseProperties == null)
                        {
                            BaseProperties = new StructBaseProperties();
                            BaseProperties.mIsExplicit = true;
                        }
                        BaseProperties.A = double.Parse(arrText[index++], ggBasic.ni);
                        BaseProperties.Iyy = double.Parse(arrText[index++], ggBasic.ni);
                        BaseProperties.Izz = double.Parse(arrText[index++], ggBasic.ni);
                        BaseProperties.It = double.Parse(arrText[index++], ggBasic.ni);
                        BaseProperties.Asy = BaseProperties.A * double.Parse(arrText[index++], ggBasic.ni);
                        BaseProperties.Asz = BaseProperties.A * double.Parse(arrText[index++], ggBasic.ni);
                    }
                }
            }
            // Options ride on the first field. IP sets the cardinal point only when it names a
            // valid enum value, and NOCAP and MESH act on presence alone. The option string is
            // kept in mstrMemberDef.
            string str = FieldParser.GetOptions(arrText[0]);
            string result = FieldParser.GetOptionValue(str, "IP");
            try
            {
                if (!string.IsNullOrEmpty(result))
                    Enum.TryParse(result, out mInsertPoint);
            }
            catch (Exception) { }
            if (FieldParser.GetOptionValue(str, "NOCAP") != null)
                capped = false;
            if (FieldParser.GetOptionValue(str, "MESH") != null)
                Mesh = true;

            mstrMemberDef = str;
        }
        /// <summary>
        /// Reuses one material profile set per section Index within a TypeCache. The first caller
        /// creates and stores it, and later callers with the same Index get that same object
        /// whatever material they pass.
        /// </summary>
        internal IfcMaterialProfileSet GetMaterialProfileSet(Ifc.DatabaseIfc db, StructureAnalysisModel m, Ifc.IfcMaterial material, StructureModel.TypeCache sm)
        {
            Ifc.IfcMaterialProfileSet mps;
            if (!sm.MaterialProfileSets.TryGetValue(Index, out mps))
            {
                mps = CreateMaterialProfileSet(db, m, material, sm);
                sm.MaterialProfileSets[Index] = mps;
            }
            return mps;
        }
        virtual internal Ifc.IfcMaterialProfileSet CreateMaterialProfileSet(Ifc.DatabaseIfc db, StructureAnalysisModel m, Ifc.IfcMaterial material, StructureModel.TypeCache sm)
        {
            return new Ifc.IfcMaterialProfileSet(Name, CreateMaterialProfile(db, m, material, sm));
        }
        /// <summary>
        /// Builds the IFC material profile. The profile name is the properties' Title or the
        /// section name, lowercased and passed through SecondaryCache.Translate, and lengths are
        /// scaled by 1 / db.ScaleSI. Outside IFC2x3, a bare IfcProfileDef replaces a failed profile
        /// and mechanical properties are attached. Only positive values are written, so zero or
        /// unknown values are left unset.
        /// </summary>
        internal Ifc.IfcMaterialProfile CreateMaterialProfile(Ifc.DatabaseIfc db, StructureAnalysisModel m, Ifc.IfcMaterial oMaterial, StructureModel.TypeCache sm)
        {
            if (!IsInitialised)
                initSection(false);
            if (oMaterial == null)
                oMaterial = getMaterial(db, m, sm);
            string id = Index.ToString();
            string strProfileName = (BaseProperties == null || string.IsNullOrEmpty(BaseProperties.Title) ? Name : BaseProperties.Title);
            strProfileName = m.SecondaryCache.Translate(strProfileName.ToLower());
            Ifc.IfcProfileDef prof = BaseProperties == null? null : BaseProperties.CreateProfileDef(db, strProfileName, 1.0 / db.ScaleSI, new List<int>());
            if(prof==null && db.mRelease!=ReleaseVersion.IFC2x3)
                prof = new Ifc.IfcProfileDef(db, strProfileName);
            if (prof != null && BaseProperties != null && (BaseProperties.A > 0 || BaseProperties.Iyy > 0 || BaseProperties.Izz > 0 || BaseProperties.WarpingConstant > 0 || BaseProperties.It > 0 || BaseProperties.weight > 0) &&
                db.mRelease != ReleaseVersion.IFC2x3)
            {
                Ifc.Pset_ProfileMechanical ppm = new Pset_ProfileMechanical(prof);
                if (BaseProperties.A > 0)
                    ppm.CrossSectionArea = BaseProperties.A;
                if(BaseProperties.Iyy > 0)
                    ppm.MomentOfInertiaY = BaseProperties.Iyy;
                if (BaseProperties.Izz > 0)
                    ppm.MomentOfInertiaZ = BaseProperties.Izz;
                if (BaseProperties.It > 0)
                    ppm.TorsionalConstantX = BaseProperties.It;
                // Weight is divided by 9.806 to give mass per length: for example a weight of
                // 980.6 gives 100.
                if(BaseProperties.weight>0)
                    ppm.MassPerLength = BaseProperties.weight/ 9.806;
                if (BaseProperties.Asy > 0)
                    ppm.ShearAreaY = BaseProperties.Asy;
                if (BaseProperties.Asz > 0)
                    ppm.ShearAreaZ = BaseProperties.Asz;
            }
            // The section index goes into Description as text, alongside the section name,
            // material and profile.
            return new Ifc.IfcMaterialProfile(db) { Name = Name, Description = id, Material = oMaterial, Profile = prof };
        }
        /// <summary>
        /// Appends the current Definition text to the base name, so layer names change when the
        /// definition changes.
        /// </summary>
        protected override string genName(int prefixLength)
        {
            return base.genName(prefixLength) + " " + Definition;
        }
        /// <summary>
        /// Builds the block name that identifies this section's geometry. It joins
        /// LORVILOR_Definition, the ppk(24766) prefix with Index, the name with backslashes
        /// replaced by underscores, the definition and the insert point, separated by '|', with
        /// NOCAP and MESH appended when they apply. Any change to these parts yields a different
        /// block.
        /// </summary>
        internal string BuildKey()
        {
            char sep = (char)124;
            string ret = LORVILOR_Definition + sep + StringTable.ppk(24766) + Index.ToString() + sep + Name.Replace("\\", "_") + sep + Definition + sep + mInsertPoint.ToString();
            if (!capped)
                ret += sep + "NOCAP";
            if (Mesh)
                ret += sep + "MESH";
            return ret;
        }
        /// <summary>
        /// The depth is cached after the first positive result. A value of zero triggers
        /// initSection(true) and a new query on every call.
        /// </summary>
        internal double GetDepth()
        {
            double dDepth = depth;
            if (dDepth > 0)
                return depth;
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties != null)
                depth = BaseProperties.getDepth();
            return depth;
        }
        private double depth = 0;
        private double height = 0;
        /// <summary>
        /// Cached separately from GetDepth but filled from the same getDepth call.
        /// </summary>
        internal double GetSecondaryDepth()
        {
            double dDepth = height;
            if (dDepth > 0)
                return height;
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties != null)
                height = BaseProperties.getDepth();
            return height;
        }
        /// <summary>
        /// Uses the stored insert point and fillet flag, generating geometry first if needed.
        /// </summary>
        internal Curve GetOuterProfileCurve()
        {
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties != null)
                return BaseProperties.getOuterProfileCurveSI(mInsertPoint, Fillets);
            return null;
        }
        /// <summary>
        /// Passing DEFAULT means use the section's own insert point; any other value overrides it
        /// for this call only.
        /// </summary>
        internal Mesh GetMesh(Ifc.IfcCardinalPointReference insertPoint)
        {
            Ifc.IfcCardinalPointReference point = insertPoint == IfcCardinalPointReference.DEFAULT ? mInsertPoint : insertPoint;
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties != null)
                return BaseProperties.getMesh(point, capped, Fillets);
            return null;
        }
        internal Brep GetBrep(Ifc.IfcCardinalPointReference insertPoint)
        {
            Ifc.IfcCardinalPointReference point = insertPoint == IfcCardinalPointReference.DEFAULT ? mInsertPoint : insertPoint;
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties != null)
                return BaseProperties.GetBrep(point, capped, Fillets);
            return null;
        }
        internal List<Curve> GetProfileCurves()
        { return GetProfileCurvesAt(Ifc.IfcCardinalPointReference.DEFAULT); }
        /// <summary>
        /// The returned list comes straight from BaseProperties, so callers that transform its
        /// curves act on whatever objects that method hands out.
        /// </summary>
        internal List<Curve> GetProfileCurvesAt(Ifc.IfcCardinalPointReference insertPoint)
        {
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties != null)
                return BaseProperties.getProfileCurvesSI(insertPoint == IfcCardinalPointReference.DEFAULT ? mInsertPoint : insertPoint, Fillets);
            return null;

        }
        /// <summary>
        /// Only the first planar Brep is returned, so profile curves that form several separate
        /// regions yield one region.
        /// </summary>
        internal Brep CreateProfileBrep()
        {
            List<Curve> curves = GetProfileCurvesAt(IfcCardinalPointReference.DEFAULT);
            if (curves == null || curves.Count < 1)
                return null;
            Brep[] breps = Brep.CreatePlanarBreps(curves);
            if (breps == null || breps.Length == 0)
                return null;
            return breps[0];
        }
        /// <summary>
        /// Returns the Rhino block for this section, looking first in the instance cache and then
        /// in the document by the BuildKey name, and creating it only when neither has it. With
        /// ChordRatio 1 the block holds the plain mesh or Brep. Otherwise it is a loft between the
        /// outer profile scaled by ChordRatio and by its inverse, placed one unit apart along X.
        /// For example ChordRatio 2 lofts from the profile for 2 to the one for 0.5.
        /// </summary>
        internal InstanceDefinition GetOrCreateInstanceDefinition()
        {
            double docTol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
            double sf = SolviFen.SolviFen.mScaleFromCAD;
            InstanceDefinition idef = mInstance;
            if (idef != null)
                return mInstance;
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties == null)
                return null;
            string name = BuildKey();
            idef = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(name, false);
            if (idef != null)
            {
                mInstance = idef;
                return idef;
            }
            // The layer is resolved before the geometry is added so CreateBlock can place the
            // block on this section's layer.
            int ipList = get3DLayer();
            RhinoObject obj;
            double extrap = AnalysisFlags.ChordRatio;
            if (extrap == 1)
            {
                if (Mesh)
                {
                    Mesh m = BaseProperties.getMesh(mInsertPoint, capped, Fillets);
                    Guid id = RhinoDoc.ActiveDoc.Objects.AddMesh(m);
                    obj = RhinoDoc.ActiveDoc.Objects.Find(id);
                }
                else
                {
                    Brep b = BaseProperties.GetBrep(mInsertPoint, capped, Fillets);
                    Guid id = RhinoDoc.ActiveDoc.Objects.AddBrep(b);
                    obj = RhinoDoc.ActiveDoc.Objects.Find(id);
                }
            }
            else
            {
                List<Curve> curves = new List<Curve>(2);
                curves.Add(BaseProperties.extrapSect2d(extrap).getOuterProfileCurveSI(mInsertPoint, Fillets));
                curves.Add(BaseProperties.extrapSect2d(1 / extrap).getOuterProfileCurveSI(mInsertPoint, Fillets));
                if (curves[0] == null || curves[1] == null)
                    return null;
                // The unit spacing along X matches the unit-length convention BuildBrep uses,
                // where section geometry is stretched along X by the member length.
                Transform xform = Transform.Translation(new Vector3d(1, 0, 0));
                curves[1].Transform(xform);
                Brep[] breps = Brep.CreateFromLoft(curves, Point3d.Unset, Point3d.Unset, LoftType.Tight, false);
                if (breps == null || breps.Length < 1)
                    return null;
                Brep b = breps[0];

                Guid id = RhinoDoc.ActiveDoc.Objects.AddBrep(b);
                obj = RhinoDoc.ActiveDoc.Objects.Find(id);
            }
            if (obj == null)
                return null;
            
            SolviFen.SolviFen.CreateBlock(obj, name, ipList);
            // The instance is looked up again by name after CreateBlock; if that lookup fails the
            // cache stays null and the next call repeats the search.
            mInstance = RhinoDoc.ActiveDoc.InstanceDefinitions.Find(name, true);
            return mInstance;
        }
        /// <summary>
        /// Only text starting with "--" is accepted, and it is stored as-is. Unlike the Definition
        /// setter, this does not clear BaseProperties or IsInitialised.
        /// </summary>
        internal bool TrySetDefinition(string s)
        {
            if (s.StartsWith("--"))
            {
                definitionText = s;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Installs new section properties. If strName itself parses, that result wins and sbp is
        /// ignored, with definitionText left unchanged. Otherwise the type of sbp picks a branch
        /// that rebuilds it under strName with lengths multiplied by unitSF: for example h = 300
        /// and unitSF = 0.001 give 0.3. The branches are tested in order and an is-test also
        /// matches derived types, so the first matching branch handles the object. It returns false
        /// only when the name does not parse and sbp is null.
        /// </summary>
        internal bool SetProperties(StructBaseProperties sbp, string strName, double unitSF)
        {
            IsInitialised = false;
            ParseOnInit = false;
            StructBaseProperties newSP = StructBaseProperties.Parse(strName);
            if (newSP != null)
            {
                BaseProperties = newSP;
                return true;
            }

            // A welded box is stored as the same object, not rebuilt, so its dimensions are not
            // multiplied by unitSF.
            if (sbp is StructWeldedBox)
            {
                BaseProperties = (sbp as StructWeldedBox); 
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructIProperties)
            {
                StructIProperties stru = (sbp as StructIProperties);
                BaseProperties = new StructIProperties(strName, stru.h * unitSF, stru.b * unitSF, stru.tw * unitSF, stru.tf * unitSF, stru.r * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructRHSProperties)
            {
                StructRHSProperties sta = (sbp as StructRHSProperties);
                // The last argument is (r - tw) scaled: r = 10 and tw = 4 with unitSF 1 give 6.
                BaseProperties = new StructRHSProperties(strName, sta.h * unitSF, sta.b * unitSF, sta.tw * unitSF, sta.tf * unitSF, sta.r * unitSF, (sta.r - sta.tw) * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructRectProperties)
            {
                StructRectProperties srp = (StructRectProperties)sbp;
                BaseProperties = new StructRectProperties(strName, srp.h * unitSF, srp.b * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            // Double angles and double channels are copied without unit scaling and get a fixed
            // definition text, so they are not re-parsed from text.
            if (sbp is StructAngleDoubleProperties)
            {
                BaseProperties = new StructAngleDoubleProperties(sbp as StructAngleDoubleProperties);
                definitionText = StringTable.ppk(24885);
                ParseOnInit = false;
                return true;
            }
            if (sbp is StructAngleProperties)
            {
                StructAngleProperties saap = (sbp as StructAngleProperties);
                BaseProperties = new StructAngleProperties(strName, saap.h * unitSF, saap.b * unitSF, saap.tw * unitSF, saap.tf * unitSF, saap.r * unitSF, saap.er * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructChannelDoubleProperties)
            {
                BaseProperties = new StructChannelDoubleProperties(sbp as StructChannelDoubleProperties);
                definitionText = StringTable.ppk(24835);
                ParseOnInit = false;
                return true;
            }
            if (sbp is StructCProperties)
            {
                StructCProperties scp = (sbp as StructCProperties);
                BaseProperties = new StructCProperties(strName, scp.h * unitSF, scp.b * unitSF, scp.lip * unitSF, scp.tw * unitSF, scp.r * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructChannelProperties)
            {
                StructChannelProperties scp = (sbp as StructChannelProperties);
                BaseProperties = new StructChannelProperties(strName, scp.h * unitSF, scp.b * unitSF, scp.tw * unitSF, scp.tf * unitSF, scp.r * unitSF, scp.er * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructCHSProperties)
            {
                StructCHSProperties sch = (sbp as StructCHSProperties);
                BaseProperties = new StructCHSProperties(strName, sch.d * unitSF, sch.t * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructCircProperties)
            {
                StructCircProperties scp = (sbp as StructCircProperties);
                BaseProperties = new StructCircProperties(strName, scp.d * unitSF);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructTapIProperties)
            {
                StructTapIProperties stap = (sbp as StructTapIProperties);
                BaseProperties = new StructTapIProperties(stap.Title, stap.h, stap.bt, stap.bb, stap.tw1, stap.tw2, stap.tft, stap.tfb);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructTapTeeProperties)
            {
                StructTapTeeProperties stap = (sbp as StructTapTeeProperties);
                BaseProperties = new StructTapTeeProperties(strName, stap.h, stap.b, stap.tw1, stap.tw2, stap.tf);
                definitionText = BaseProperties.ToString();
                return true;
            }
            if (sbp is StructUserCurveProperties)
            {
                BaseProperties = new StructUserCurveProperties(sbp as StructUserCurveProperties);
                definitionText = sbp.ToString();
                return true;
            }
            if (sbp is CustomProperties)
            {
                CustomProperties custom = (sbp as CustomProperties);
                BaseProperties = new CustomProperties(custom);
                definitionText = custom.ToString();
                return true;
            }


            // Any other non-null type is stored as the same object with its own text.
            if (sbp != null)
            {
                BaseProperties = sbp;
                definitionText = sbp.ToString();
                return true;
            }

            return false;
        }
        /// <summary>
        /// Derives properties from drawn geometry. The input must be a planar curve or a single
        /// planar Brep face, and anything else returns false. A circle becomes a circular section
        /// from its diameter. Other shapes are moved into the world YZ plane, unless they already
        /// lie in the plane X = 0 facing along X. Shapes lying in the XY plane at Z = 0 are mapped
        /// by world basis, others by their own plane. A rectangle then becomes a rectangular
        /// section and any other outline a polyline perimeter.
        /// </summary>
        internal bool SetPropertiesFromGeometry(Rhino.Geometry.GeometryBase gb, double tol, double angleTol)
        {
            IsInitialised = false;
            ParseOnInit = false;
            if (gb is Curve)
            {
                Curve c = (Curve)gb;
                // The curve is duplicated so the transforms below do not move the caller's
                // geometry.
                c = c.DuplicateCurve();
                if (!c.TryGetPlane(out Plane pl))
                    return false;
                if (c.IsCircle(tol))
                {
                    if (c.TryGetCircle(out Circle circ))
                    {
                        BaseProperties = new StructCircProperties("", circ.Diameter);
                        definitionText = BaseProperties.ToString();
                        return true;
                    }
                }
                if (Math.Abs(pl.OriginX) <= tol && pl.ZAxis.IsParallelTo(Vector3d.XAxis, angleTol) != 0)
                {
                //ON X=0
                }
                else if (Math.Abs(pl.OriginZ) >= tol || pl.ZAxis.IsParallelTo(Vector3d.ZAxis, angleTol) == 0)
                    c.Transform(Transform.ChangeBasis(Plane.WorldYZ, pl));
                else
                    c.Transform(Transform.ChangeBasis(Plane.WorldYZ, Plane.WorldXY));
                // GetRectangleSizeYZ returns Unset for non-rectangles; Y is passed as the first
                // size argument and X as the second.
                Point2d s2d = ZenviNia.Geometry.BasicOpenNurbs.GetRectangleSizeYZ(c, tol);
                if (s2d != Point2d.Unset)
                {
                    BaseProperties = new StructRectProperties("", s2d.Y, s2d.X);
                    definitionText = BaseProperties.ToString();
                    return true;
                }
                else
                {
                    Polyline pline = CurveUtilities.CurveToPolyline(c, tol, tol, angleTol);
                    BaseProperties = new StructGeoPerim(pline, 1);
                    definitionText = BaseProperties.Title;
                    return true;
                }
            }
            if (gb is Brep)
            {
                Brep brep = (gb as Brep);
                // Only single-face Breps are handled. The face is shrunk to its trimmed extent on
                // a duplicate before its plane is tested.
                if (brep.Faces.Count == 1)
                {
                    brep = brep.DuplicateBrep();
                    brep.Faces.ShrinkFaces();
                    if (brep.Faces[0].TryGetPlane(out Plane pl, tol))
                    {
                        if (Math.Abs(pl.OriginX) <= tol && pl.ZAxis.IsParallelTo(Vector3d.XAxis, angleTol) != 0)
                        {
                        //ON X=0
                        }
                        else if (Math.Abs(pl.OriginZ) >= tol || pl.ZAxis.IsParallelTo(Vector3d.ZAxis, angleTol) == 0)
                            brep.Transform(Transform.ChangeBasis(Plane.WorldYZ, pl));
                        else
                            brep.Transform(Transform.ChangeBasis(Plane.WorldYZ, Plane.WorldXY));
                        int[] indices = brep.Faces[0].AdjacentEdges();
                        List<Curve> curves = new List<Curve>(indices.Length);
                        for (int i = 0; i < indices.Length; i++)
                            curves.Add(brep.Edges[indices[i]].DuplicateCurve());
                        // The longest joined loop is taken as the outer boundary and placed first,
                        // and the rest follow as inner loops. For example loops of length 400 and
                        // 100 give the 400 loop as outer.
                        Curve[] joined = Curve.JoinCurves(curves, tol);
                        int ind = 0;
                        double len = joined[0].GetLength();
                        for (int i = 1; i < joined.Length; i++)
                        {
                            double l = joined[i].GetLength();
                            if (l > len)
                            {
                                len = l;
                                ind = i;
                            }
                        }
                        List<Polyline> plines = new List<Polyline>();
                        plines.Add(CurveUtilities.CurveToPolyline(joined[ind], tol, tol, angleTol));
                        for (int i = 0; i < joined.Length; i++)
                            if (i != ind)
                                plines.Add(CurveUtilities.CurveToPolyline(joined[i], tol, tol, angleTol));

                        BaseProperties = new StructGeoPerim(plines, tol, 1);
                        definitionText = BaseProperties.Title;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Adds a straight extrusion along beamAxis to the active document. The path ends are
        /// scaled by mScaleToCAD, the up direction comes from the section plane at the start of the
        /// axis, and each profile curve is mapped from the YZ basis to XY and scaled. The first
        /// curve is the outer profile and the rest become holes. The existing object is deleted
        /// only once the new extrusion is valid; otherwise Guid.Empty is returned and nothing
        /// changes.
        /// </summary>
        internal Guid AddExtrusionToDocument(Line beamAxis, Point3d referencePoint, double orientationAngle, Guid guidExisting, ObjectAttributes attributes, Ifc.IfcCardinalPointReference insertPoint)
        {
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties == null)
                return Guid.Empty;
            LineCurve path2d = new LineCurve(beamAxis);
            double sfToCAD = SolviFen.SolviFen.mScaleToCAD;
            Plane dim = CurveUtilities.SectionPlaneAt(path2d.Domain.Min, referencePoint, orientationAngle, path2d);
            List<Curve> curves = GetProfileCurvesAt(insertPoint);
            if (curves == null)
                return Guid.Empty;
            Extrusion iExtrude = new Extrusion();
            Point3d start = beamAxis.From * sfToCAD;
            Point3d end = beamAxis.To * sfToCAD;
            iExtrude.SetPathAndUp(start, end, dim.ZAxis);
            Transform scaleToLORVILOR = Transform.Scale(Point3d.Origin, sfToCAD) * Transform.ChangeBasis(Plane.WorldXY, Plane.WorldYZ);
            Curve curve = curves[0];
            curve.Transform(scaleToLORVILOR);
            iExtrude.SetOuterProfile(curve, capped);
            for (int i = 1; i < curves.Count; i++)
            {
                curve = curves[i];
                curve.Transform(scaleToLORVILOR);
                iExtrude.AddInnerProfile(curve);
            }
            if (iExtrude.IsValid)
            {
                if (guidExisting != Guid.Empty)
                    RhinoDoc.ActiveDoc.Objects.Delete(guidExisting, true);
                if (attributes != null)
                    return RhinoDoc.ActiveDoc.Objects.AddExtrusion(iExtrude, attributes);
                return RhinoDoc.ActiveDoc.Objects.AddExtrusion(iExtrude);
            }
            return Guid.Empty;
        }
        /// <summary>
        /// Uses the stored insert point and cap setting. It returns null if mGeom has not been
        /// generated, since BuildBrep rejects a null cross-section.
        /// </summary>
        internal Brep CreateBrep(Curve centerLine, Point3d referencePoint, double orientationAngle, double param) {
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties == null)
                return null;
            return BuildBrep(BaseProperties.mGeom, centerLine, referencePoint, orientationAngle, param, mInsertPoint, capped, Fillets);
        }
        /// <summary>
        /// Places either the outer profile curve or the section Brep on the section plane at param
        /// of the center line. The plane origin is first converted with mXformFromCAD, and the
        /// geometry is then moved with mXformToCAD times the basis change. This is static so it can
        /// be used with any properties object.
        /// </summary>
        internal static GeometryBase CreateGeometry(StructBaseProperties bp, Curve centerLine, double param, Point3d referencePoint, double orientationAngle, Ifc.IfcCardinalPointReference insertPoint, bool profile, bool fillets)
        {
            if (bp == null)
                return null;
            Point3d pointAt = centerLine.PointAt(param);
            Vector3d vector3d = centerLine.TangentAt(param);
            Plane plane = CurveUtilities.SectionPlaneAt(param, referencePoint, orientationAngle, centerLine);
            Point3d Origin = plane.Origin;
            Origin.Transform(SolviFen.SolviFen.mXformFromCAD);
            plane = new Plane(Origin, plane.XAxis, plane.YAxis);
            Transform ChangeBasis = Transform.ChangeBasis(plane, Plane.WorldXY);
            if (profile)
            {
                Curve curve = bp.getOuterProfileCurveSI(insertPoint, fillets);
                if (curve == null)
                    return null;
                curve.Transform(SolviFen.SolviFen.mXformToCAD * ChangeBasis);
                return curve;
            }
            Brep brep = bp.GetBrepSect(insertPoint, fillets);
            if (brep == null)
                return null;
            brep.Transform(SolviFen.SolviFen.mXformToCAD * ChangeBasis);
            return brep;
        }
        /// <summary>
        /// The curve is duplicated before moving, so the properties' own curve is left in place. It
        /// is placed at the start of the center line with fillets always on.
        /// </summary>
        internal Curve GetTransformedCurve(Curve centerLine, Point3d referencePoint, double orientationAngle)
        {
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties == null)
                return null;
            Curve curve = BaseProperties.getOuterProfileCurveSI(mInsertPoint, true);
            if (curve == null)
                return null;
            curve = curve.DuplicateCurve();
            Interval domain = centerLine.Domain;
            Transform ChangeBasis = Transform.ChangeBasis(CurveUtilities.SectionPlaneAt(domain.Min, referencePoint, orientationAngle, centerLine), Plane.WorldXY);
            curve.Transform(ChangeBasis);
            return curve;
        }
        /// <summary>
        /// For a center line that is straight within param, with Mesh on, returns the section mesh
        /// stretched along X by the line length and placed on the start plane. Otherwise, or if no
        /// mesh is made, it ensures cross-section geometry exists and builds a Brep.
        /// </summary>
        virtual internal GeometryBase CreateGeometryBase(Curve centerLine, Point3d referencePoint, double orientationAngle, double param, bool profile, Ifc.IfcCardinalPointReference insert)
        {
            if (!IsInitialised)
                initSection(true);
            if (BaseProperties == null)
                return null;
            if (centerLine.IsLinear(param) && Mesh)
            {
                Mesh m = BaseProperties.getMesh(insert == IfcCardinalPointReference.DEFAULT? mInsertPoint : insert, capped, Fillets);
                if (m != null)
                {
                    double length = centerLine.GetLength();
                    Transform xform = Transform.Scale(Plane.WorldXY, length, 1, 1);
                    Transform ChangeBasis = Transform.ChangeBasis(CurveUtilities.SectionPlaneAt(centerLine.Domain.Min, referencePoint, orientationAngle, centerLine), Plane.WorldXY);
                    m.Transform(ChangeBasis * xform);
                    return m;
                }
            }
            if (insert == IfcCardinalPointReference.DEFAULT)
                insert = mInsertPoint;
            if (BaseProperties.mGeom == null)
                BaseProperties.genGeomXSect(true, 0.001);
            return BuildBrep(BaseProperties.mGeom, centerLine, referencePoint, orientationAngle, param, insert, capped, Fillets);
        }
        /// <summary>
        /// Builds the member solid. Here param is used as a distance tolerance for the straightness
        /// test, sweep, cap and join steps, not as a curve parameter. A straight center line
        /// stretches the unit-length section Brep by the line length and places it on the start
        /// plane. A curved one sweeps each section curve along the line, adds planar end caps and
        /// joins the pieces. The result is flipped if it faces inward.
        /// </summary>
        internal static Brep BuildBrep(GeomXsect xSect, Curve centerLine, Point3d referencePoint, double orientationAngle,
            double param, IfcCardinalPointReference insertPoint, bool cap, bool fillets)
        {
            if (xSect == null)
                return null;
            StructElem eSect = new StructElem();
            eSect.RotationAngleCore = orientationAngle;
            if (centerLine == null)
                return null;
            Plane dim = eSect.GetPlaneAt(centerLine.Domain.Min, referencePoint, centerLine);
            Brep b = null;
            if (centerLine.IsLinear(param))
            {
                b = xSect.GetBrep(insertPoint, cap, fillets);
                b.Transform(Transform.ChangeBasis(dim, Plane.WorldXY) * Transform.Scale(Plane.WorldXY, centerLine.GetLength(), 1, 1));
                if (b.SolidOrientation == BrepSolidOrientation.Inward)
                    b.Flip();
                return b;
            }
            else
            {
                List<Curve> beamSects = xSect.GetSectCurves(insertPoint, fillets);
                if (beamSects == null || beamSects.Count <1)
                    return null;
                Curve curve = beamSects[0];
                if (curve == null)
                    return null;
                b = null;
                Transform xform = Transform.ChangeBasis(dim, Plane.WorldXY);
                List<Curve> disSideLeft = new List<Curve>(), disSideRight = new List<Curve>();
                List<Brep> toJoin = new List<Brep>();
                for (int i = 0; i < beamSects.Count; i++)
                {
                    Curve sweepPath = beamSects[i];
                    sweepPath.Transform(xform);
                    // A failed sweep of any section curve aborts the whole Brep.
                    b = SolviFen.SolviFen.all(centerLine, sweepPath, false, Vector3d.Unset, param, RhinoDoc.ActiveDoc.ModelAngleToleranceRadians);
                    if (b == null)
                        return null;
                    toJoin.Add(b);
                    if (cap)
                    {
                        List<Curve> list5 = ZenviNia.Geometry.BasicOpenNurbs.GetNakedEdgeCurves(b);
                        if (list5 != null)
                        {
                            // The first two joined naked-edge loops of each swept piece are taken
                            // as its two ends, so the left and right cap lists line up across
                            // pieces.
                            Curve[] crvs = Curve.JoinCurves(list5, param);
                            if (crvs.Length >= 2)
                            {
                                disSideLeft.Add(crvs[0]);
                                disSideRight.Add(crvs[1]);
                            }
                        }
                    }
                }
                if (cap)
                {
                    // Building one planar set from all left loops lets an outer loop and its inner
                    // loops form a single face with holes. The right caps are only attempted when
                    // the left call returns a result.
                    Brep[] b2 = Brep.CreatePlanarBreps(disSideLeft, param);
                    if (b2 != null)
                    {
                        if (b2.GetUpperBound(0) >= 0)
                            toJoin.AddRange(b2);
                        b2 = Brep.CreatePlanarBreps(disSideRight, param);
                        if (b2 != null && b2.GetUpperBound(0) >= 0)
                            toJoin.AddRange(b2);
                    }
                }
                // The join tolerance is 2.1 times param: 0.001 gives 0.0021. Only the first joined
                // Brep is kept.
                Brep[] breps = Brep.JoinBreps(toJoin, 2.1 * param);
                if (breps != null && breps.Length != 0)
                    b = breps[0];
                if (b == null)
                    return null;
                b.Faces.SplitKinkyFaces();
            }
            if (b.SolidOrientation == BrepSolidOrientation.Inward)
                b.Flip();
            return b;
        }
        /// <summary>
        /// Resolves and caches this section's display layer. The digit width is
        /// floor(log10(max(last section number, 1))): a last number of 250 gives 2, and 0 gives 0.
        /// The name from genName has "content" and "_n_" removed and is found or created under the
        /// exporter's model layer with the section colour.
        /// </summary>
        public int get3DLayer()
        {
            if (mInd3DLayer < 0)
            {
                int maxDigits = (int)Math.Floor(Math.Log10(Math.Max(Host.AnalysisModel.PropSections.Last, 1)));
                mInd3DLayer = SolviFen.SolviFen.findLayer(genName(maxDigits).Replace("content", "").Replace("_n_", ""), StructureModel.Exporter.ModelLayer, true, mColour).LayerIndex;
            }
            return mInd3DLayer;
        }

        /// <summary>
        /// Maps each InsertPoint member to the IfcCardinalPointReference member of the same name.
        /// Values without a match fall back to DEFAULT.
        /// </summary>
        public static IfcCardinalPointReference convert(InsertPoint ip)
        {
            if (ip == InsertPoint.BOTLEFT)
                return IfcCardinalPointReference.BOTLEFT;
            if (ip == InsertPoint.BOTMID)
                return IfcCardinalPointReference.BOTMID;
            if (ip == InsertPoint.BOTRIGHT)
                return IfcCardinalPointReference.BOTRIGHT;
            if (ip == InsertPoint.CENTROID)
                return IfcCardinalPointReference.CENTROID;
            if (ip == InsertPoint.DEFAULT)
                return IfcCardinalPointReference.DEFAULT;
            if (ip == InsertPoint.MID)
                return IfcCardinalPointReference.MID;
            if (ip == InsertPoint.MIDLEFT)
                return IfcCardinalPointReference.MIDLEFT;
            if (ip == InsertPoint.MIDRIGHT)
                return IfcCardinalPointReference.MIDRIGHT;
            if (ip == InsertPoint.TOPLEFT)
                return IfcCardinalPointReference.TOPLEFT;
            if (ip == InsertPoint.TOPMID)
                return IfcCardinalPointReference.TOPMID;
            if (ip == InsertPoint.TOPRIGHT)
                return IfcCardinalPointReference.TOPRIGHT;
            return IfcCardinalPointReference.DEFAULT;
        }
        /// <summary>
        /// Bundle of creation settings for a section. LoId defaults to 1 and Color to Color.Empty
        /// when the empty constructor is used.
        /// </summary>
        public class Parameters
        {
            internal int LoId = 1;
            internal Color Color = Color.Empty;
            internal TYPE SectionType;
            internal Section_Analysis Analysis;
            internal double Cost;
            internal double Tolerance;
            internal bool Principal;
            internal PlateType PlateKind;
            internal bool CalculateJ;

            public Parameters(int loid, TYPE type, Section_Analysis mod, bool principal, double cost, double tol, Color col, PlateType plateType, bool calculateJ)
            {
                LoId = loid;
                Cost = cost;
                SectionType = type;
                Principal = principal;
                PlateKind = plateType;
                CalculateJ = calculateJ;
                Analysis = mod;
                Tolerance = tol;
                Color = col;
            }
            public Parameters() { }
        }
        /// <summary>
        /// Analysis modifiers for a section. All values default to 1, and IsEnabled defaults to
        /// true.
        /// </summary>
        public class Section_Analysis: StructObj
        {
            internal bool IsEnabled = true;
            internal double Area = 1, I1 = 1, I2 = 1, J = 1, Shear1 = 1, Shear2 = 1, 
                Mass = 1, Factor = 1, Weight = 1;
            public Section_Analysis() { }
            /// <summary>
            /// Writes six values, in the order area, I1, I2, J, Shear1, Shear2, using ggBasic.ni
            /// formatting.
            /// </summary>
            public override string ToString()
            {
                return Area.ToString(ggBasic.ni) + "," + I1.ToString(ggBasic.ni) + "," + I2.ToString(ggBasic.ni)
                    + "," + J.ToString(ggBasic.ni) + "," + Shear1.ToString(ggBasic.ni) + "," + Shear2.ToString(ggBasic.ni);
            }
            /// <summary>
            /// Copies the six values that ToString writes.
            /// </summary>
            public Section_Analysis(Section_Analysis psm)
            {
                Area = psm.Area;
                I1 = psm.I1;
                I2 = psm.I2;
                J = psm.J;
                Shear1 = psm.Shear1;
                Shear2 = psm.Shear2;
            }
            /// <summary>
            /// Note that the argument order differs from the field order used by ToString: area,
            /// both shear values and J come before I1 and I2, followed by mass and weight.
            /// </summary>
            public Section_Analysis(double areaMod, double shear1Mod, double shear2Mod, double JMod, double I1Mod, 
               double I2Mod, double massMod, double weightMod)
            {
                Area = areaMod;
                Shear1 = shear1Mod;
                Shear2 = shear2Mod;
                J = JMod;
                I1 = I1Mod;
                I2 = I2Mod;
                Mass = massMod;
                Weight = weightMod;
            }
        }
        /// <summary>
        /// These enums are also read from record text by Enum.Parse, which accepts either the
        /// member name or its number.
        /// </summary>
        public enum PlateType { NO_PLATE = 0, FLAME_CUT = 1, AS_ROLLED = 2 }
        public enum TYPE { NA = 0, WELDED = 1, ROLLED = 2, FORMED = 3 }
    }
}
