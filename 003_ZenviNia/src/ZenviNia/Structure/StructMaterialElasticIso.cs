/*
 * Isotropic elastic material that adds yield strength, ultimate strength, hardening modulus and
 * hardening ratio to the base constants. It reads itself from a text line that starts with the
 * ELASTIC_ISO keyword. Every numeric constructor ends in the base constructor, so a G of zero or
 * less is derived from E and ν.
 */
using System;
using System.Collections.Generic;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using ZenviNia.Ifc;
using ZenviNia.Structure;

namespace ZenviNia.Structure
{
    [Serializable()]
    public class StructMaterialElasticIso : StructMaterial
    {
        public StructMaterialElasticIso() : base() { }
        internal StructMaterialElasticIso(int id) : base(id, "") { }
        public StructMaterialElasticIso(int id, string Name, double E, double ν, double G, double ρ, double α, double DampingRatio) : base(id, Name, E, ν, G, ρ, α, DampingRatio) { }
        /// <summary>
        /// The arguments come in the order ρ, α, G here, against G, ρ, α in the other constructors,
        /// and are reordered when forwarded.
        /// </summary>
        public StructMaterialElasticIso(int id, string name, MaterialTypes type, double E, double ν, double ρ, double α, double G, double DampingRatio) : this(id, name, E, ν, G, ρ, α, DampingRatio) { materialType = type; }
        public StructMaterialElasticIso(int id, string Name, double E, double ν, double G, double ρ, double α, double Yield, double Ultimate, double Eh, double β, double Damp) : this(id, Name, E, ν, G, ρ, α, Damp)
        {
            yieldStrength = Yield;
            ultimateStrength = Ultimate;
            hardeningModulus = Eh;
            hardeningRatio = β;
        }
        internal static StructMaterialElasticIso Parse(string str) { return FromFields(getFields(str)); }
        internal static StructMaterialElasticIso FromFields(List<string> arrText)
        {
            if (arrText == null)
                return null;
            // Field layout: 1 is the id, 2 the description, 3 the name, and 4 to 13 are E, ν, G,
            // ρ, α, yield, ultimate, hardening modulus, hardening ratio and damping, parsed with
            // ggBasic.ci. Too few fields or bad numbers make the parse throw, and any other
            // keyword returns null.
            if (string.Compare(FieldParser.GetKeyword(arrText[0]), "ELASTIC_ISO", true) == 0)
                return new StructMaterialElasticIso(int.Parse(arrText[1]), arrText[3], double.Parse(arrText[4], ggBasic.ci), double.Parse(arrText[5], ggBasic.ci), double.Parse(arrText[6], ggBasic.ci), double.Parse(arrText[7], ggBasic.ci), double.Parse(arrText[8], ggBasic.ci), double.Parse(arrText[9], ggBasic.ci), double.Parse(arrText[10], ggBasic.ci), double.Parse(arrText[11], ggBasic.ci), double.Parse(arrText[12], ggBasic.ci), double.Parse(arrText[13], ggBasic.ci)) { descriptionText = arrText[2] };
            return null;
        }
    }
}
