/*
 * Extends the surface member with a list of thicknesses and a shape aspect giving where they
 * apply. These two fields are written to and read from STEP only for releases before IFC4, after
 * the base attributes. One constructor builds a member with no material or geometry and aggregates
 * given members under it.
 */
using ZenviNia.STEP;
using ZenviNia.Structure;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Ifc
{
    [Serializable]
    public class IfcStructuralSurfaceMemberVarying : IfcStructuralSurfaceMember
    {
        [Obsolete("DELETED IFC4")]
        internal List<double> VaryingThicknesses = new List<double>();
        [Obsolete("DELETED IFC4")]
        internal IfcShapeAspect VaryingLocation;
        /// <summary>
        /// Exposes only the location, not the thickness list.
        /// </summary>
        public IfcShapeAspect VaryingThicknessLocation { get { return VaryingLocation; } set { VaryingLocation = value; } }
        internal IfcStructuralSurfaceMemberVarying() : base() { }
        /// <summary>
        /// The thickness values are copied into this object's own list, while the location
        /// reference is shared with the source.
        /// </summary>
        internal IfcStructuralSurfaceMemberVarying(DatabaseIfc db, IfcStructuralSurfaceMemberVarying s, DuplicateOptions options) : base(db, s, options)
        {
            VaryingThicknesses.AddRange(s.VaryingThicknesses);
            VaryingLocation = s.VaryingLocation;
        }
        /// <summary>
        /// Uses the protected base constructor, which neither registers the member in the model nor
        /// sets a material. Each given member is aggregated under this one.
        /// </summary>
        public IfcStructuralSurfaceMemberVarying(IfcStructuralAnalysisModel model, int id, IEnumerable<IfcStructuralSurfaceMemberVarying> subordinates) : base(model, id)
        {
            foreach (IfcStructuralSurfaceMember sub in subordinates)
                AddAggregated(sub);
        }
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            string step = base.BuildStringSTEP(release);
            // For releases before IFC4, a list of the thicknesses is added, followed by "#" and
            // the aspect's StepId, or "$" when there is no location. From IFC4 on, nothing is
            // added.
            if (release < ReleaseVersion.IFC4)
                step += ",(" + string.Join(",", VaryingThicknesses.Select(x => ParserSTEP.DoubleToString(x))) + ")," + (VaryingLocation == null ? "$" : "#" + VaryingLocation.StepId.ToString());
            return step;
        }
        internal override void Parse(string str, ref int pos, ReleaseVersion release, int index, ConcurrentDictionary<int, BaseClassIfc> dictionary)
        {
            base.Parse(str, ref pos, release, index, dictionary);
            if (release < ReleaseVersion.IFC4)
            {
                // Reads the same fields in the same release-dependent order as BuildStringSTEP.
                VaryingThicknesses = ParserSTEP.StripListDouble(str, ref pos, index);
                BaseClassIfc location = null;
                dictionary.TryGetValue(ParserSTEP.StripLink(str, ref pos, index), out location);
                // A link that is absent from the dictionary, or that points to something other
                // than a shape aspect, leaves the location null.
                VaryingLocation = location as IfcShapeAspect;
            }
        }
    }
}
