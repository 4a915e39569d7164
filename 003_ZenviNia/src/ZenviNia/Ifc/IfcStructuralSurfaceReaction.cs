/*
 * Defines a reaction on a structural surface that adds a predefined activity type to the base
 * reaction. The type is written as the last STEP field as a dotted enumeration, and is read back
 * only when the field is an enumeration.
 */
using ZenviNia.STEP;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;

namespace ZenviNia.Ifc
{
    [Serializable]
    public class IfcStructuralSurfaceReaction : IfcStructuralReaction
    {
        private IfcStructuralSurfaceActivityTypeEnum mPredefinedType;
        /// <summary>
        /// The setter checks the type against the database release, or against IFC4X3 when there is
        /// no database. Parse writes the field directly and skips this check.
        /// </summary>
        public IfcStructuralSurfaceActivityTypeEnum PredefinedType { get { return mPredefinedType; } set { mPredefinedType = validPredefinedType(value, Database == null ? ReleaseVersion.IFC4X3 : Database.Release); } }
        public IfcStructuralSurfaceReaction() : base() { }
        public IfcStructuralSurfaceReaction(IfcStructuralLoad appliedLoad, IfcGlobalOrLocalEnum globalOrLocal, IfcStructuralSurfaceActivityTypeEnum predefinedType) : base(appliedLoad, globalOrLocal)
        {
            PredefinedType = predefinedType;
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            // Always written in dotted form; NOTDEFINED is written like any other value.
            return base.BuildStringSTEP(release) + ",." + mPredefinedType.ToString() + ".";
        }
        internal override void Parse(string str, ref int pos, ReleaseVersion release, int index, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.Parse(str, ref pos, release, index, dictionary);
            string strName = ParserSTEP.StripField(str, ref pos, index);
            // Only fields beginning with a dot are parsed. Any other field, such as "$", leaves
            // the current type unchanged.
            if (strName.StartsWith("."))
                Enum.TryParse(strName.Replace(".", ""), true, out mPredefinedType);
        }
    }
}
