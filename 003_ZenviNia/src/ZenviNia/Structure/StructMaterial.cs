/*
 * Describes a structural material by its elastic constants (E, ν, G, density, thermal expansion,
 * damping, yield) and turns it into an IFC material. Materials come about in three ways: from a
 * catalogue type through the MaterialTypes constructor, from explicit constants through the
 * numeric constructor or Default, or from a name string through CreateFromName. ToIfcMaterial
 * reads these constants and stores its result in the TypeCache passed in, so repeated exports
 * under one name give a single IfcMaterial.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure;

namespace ZenviNia.Structure
{
    [Serializable()]
    public class StructMaterial : StructObj
    {
        /// <summary>
        /// Set to true only by the MaterialTypes constructor, which marks a material that carries a
        /// type and a name but no numeric constants.
        /// </summary>
        public bool IsCatalouge = false;
        internal string descriptionText;
        internal double elasticModulus;
        internal double poissonRatio = 0.3;
        internal double shearModulus;
        internal double density;
        internal double thermalExpansion;
        internal double ultimateStrength = 0;
        internal double hardeningModulus = 0;
        internal double hardeningRatio = 0;
        internal double dampingRatioValue = 0;
        internal double yieldStrength = 0;
        public enum StandardMaterials { STEEL = 0, CONC_SHORT = 1, CONC_LONG = 2, ALUMINIUM = 3, GLASS = 4, TIMBER = 5 };
        public enum MaterialTypes { STEEL = 0, CONCRETE = 1, ALUMINIUM = 2, GLASS = 3, TIMBER = 4, UNDEF = 5, FRP = 6, REBAR = 7};
        /// <summary>
        /// Stays UNDEF unless the MaterialTypes constructor or a StructMaterialElasticIso
        /// constructor taking a type sets it. ToIfcMaterial writes its enum name as the IFC
        /// category.
        /// </summary>
        internal MaterialTypes materialType = MaterialTypes.UNDEF;

        public double ElasticModulus { get { return elasticModulus; } set { elasticModulus = value; } }
        public double ν { get { return poissonRatio; } set { poissonRatio = value; } }
        public double ShearModulus { get { return shearModulus; } set { shearModulus = value; } }
        public double ρ { get { return density; } set { density = value; } }
        public double α { get { return thermalExpansion; } set { thermalExpansion = value; } }
        public double YieldStrength { get { return yieldStrength; } set { yieldStrength = value; } }


        public double DampingRatio { get { return dampingRatioValue; } set { dampingRatioValue = value; } }

        public string Description { get { return descriptionText; } set { descriptionText = value; } }
        
        public StructMaterial() { }
        public StructMaterial(int id, string name) : base(id, name) { }
        public StructMaterial(MaterialTypes type)
        {
            // Name is the enum text, so CONCRETE gives "CONCRETE". E, G and density stay 0, while
            // ν keeps its 0.3 default.
            Name = type.ToString();
            IsCatalouge = true;
            materialType = type;
        }

        public StructMaterial(int id, string Name, double E, double ν, double G, double ρ, double α, double DampingRatio) : base(id, Name)
        {
            elasticModulus = E;
            poissonRatio = ν;
            // A G of zero or less is replaced by the isotropic relation G = E / (2(1 + ν)). For E
            // = 2.05E11 and ν = 0.3 this gives 2.05E11 / 2.6 ≈ 7.8846E10.
            if (G > 0)
                shearModulus = G;
            else
                shearModulus = E / (2 * (1 + ν));
            density = ρ;
            thermalExpansion = α;
            dampingRatioValue = DampingRatio;
        }
        /// <summary>
        /// G is passed explicitly and equals E / (2(1 + ν)) for the E and ν given. Yield, ultimate,
        /// hardening modulus, hardening ratio and damping are all 0.
        /// </summary>
        public static StructMaterial Default() { return new StructMaterialElasticIso(0, "C25/30", 2.05E11, 0.3, 7.8846153846E10, 7850.0, 1.2E-5, 0, 0, 0, 0, 0); }
        
        public static StructMaterial Parse(string str) { return parseFields(StructObj.getFields(str)); }
        public static StructMaterial parseFields(List<string> arrText)
        {
            if (arrText == null)
                return null;
            int id = 0; FieldParser.parseIntOld(arrText[0], ref id);
            return null;
        }

        internal static string[] GetMaterialTypeNames() { return Enum.GetNames(typeof(MaterialTypes)); }
        internal static StructMaterial CreateFromName(string str)
        {
            // Comparisons ignore case, so "steel" and "STEEL" both give the STEEL catalogue
            // material. "Ungeregelt" yields TIMBER.
            if (string.Compare("Concrete", str, true) == 0)
                return new StructMaterial(MaterialTypes.CONCRETE);
            else if (string.Compare("Steel", str, true) == 0)
                return new StructMaterial(MaterialTypes.STEEL);
            else if (string.Compare("Aluminium", str, true) == 0)
                return new StructMaterial(MaterialTypes.ALUMINIUM);
            else if (string.Compare("Undefined", str, true) == 0)
                return new StructMaterial(MaterialTypes.UNDEF);
            else if (string.Compare("Ungeregelt", str, true) == 0)
                return new StructMaterial(MaterialTypes.TIMBER);
            else
            {
                int id = 0;
                // A numeric string keeps its number as the id, so "42" gives id 42 named "COMNO
                // 42". Any other unmatched text gives an empty material with no name.
                if (int.TryParse(str, out id))
                    return new StructMaterial(id, "COMNO " + str);
                return new StructMaterial();
            }
        }

        internal static string NormalizeMaterialName(string arg)
        {
            // Maps several spellings onto one canonical name, ignoring case, e.g. "EUROPEAN"
            // becomes "User" and "Aluminum" becomes "Aluminium". Text that matches none comes back
            // unchanged, so "Glass" stays "Glass".
            if (string.Compare("Undefined", arg, true) == 0)
                return "Undefined";
            else if (string.Compare("PER TABLE", arg, true) == 0)
                return "PerTable";
            else if (string.Compare("EUROPEAN", arg, true) == 0 || string.Compare("User", arg, true) == 0)
                return "User";
            else if (string.Compare("Aluminium", arg, true) == 0 || string.Compare("Aluminium", arg, true) == 0)
                return "Aluminium";
            else if (string.Compare("Alunminio", arg, true) == 0 || string.Compare("Aluminum", arg, true) == 0)
                return "Aluminium";
            else if (string.Compare("Timber", arg, true) == 0)
                return "Timber";
            else if (string.Compare("Ungeregelt", arg, true) == 0)
                return "Timber";
            else
                return arg;
        }
        public override string ToString() { return Name; }

        internal IfcMaterial ToIfcMaterial(DatabaseIfc db, StructureModel.TypeCache dd)
        {
            // The cache key is the unique name from Host's PrimaryCache rather than Name itself,
            // so Host must be set. An earlier export under the same key returns the stored
            // IfcMaterial and no second one is created.
            string name = Host.PrimaryCache.getUniqueName(Name);
            IfcMaterial mtrl;
            if (dd.MaterialsByName.TryGetValue(name, out mtrl))
                return mtrl;

            mtrl = new IfcMaterial(db, name) { Description = descriptionText, Category = materialType.ToString() };
            // Only E, G, ν, α and density are handed over; the first argument is 0 and the list is
            // empty. Yield, ultimate, hardening and damping values are not passed on here.
            mtrl.SetMechanical(0, elasticModulus, shearModulus, poissonRatio, thermalExpansion, density, new List<int>());
            // Storing the material under its key before returning lets later calls during the same
            // export reuse it.
            dd.MaterialsByName[name] = mtrl;
            return mtrl;
        }
    }
}
