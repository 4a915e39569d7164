/*
 * A composite curve that also refers to a basis surface. The STEP text appends the surface
 * reference after the base fields and Parse reads it back after them, so both must keep that
 * order.
 */
using Rhino.Geometry;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZenviNia.STEP;

namespace ZenviNia.Ifc
{
    [Serializable]
    public class IfcCompositeCurveOnSurface : IfcCompositeCurve, IfcCurveOnSurface
    {
        #region Attributes
        /// <summary>
        /// Must be set before writing STEP, because BuildStringSTEP reads its StepId.
        /// </summary>
        internal IfcSurface mBasisSurface;
        public IfcSurface BasisSurface { get { return mBasisSurface; } set { mBasisSurface = value; } }
        #endregion

        #region Constructor
        internal IfcCompositeCurveOnSurface() : base() { }
        /// <summary>
        /// The surface is copied through the factory after the base copy has handled the segments
        /// and the owning element.
        /// </summary>
        internal IfcCompositeCurveOnSurface(DatabaseIfc m, IfcCompositeCurveOnSurface c, DuplicateOptions options) : base(m, c, options) { BasisSurface = m.Factory.Duplicate(c.BasisSurface); }
        public IfcCompositeCurveOnSurface( List<IfcCompositeCurveSegment> segs , IfcSurface surface ) : base( segs) { BasisSurface = surface; }
        #endregion

        #region Methods
        protected override string BuildStringSTEP(ReleaseVersion release)
        {
            return base.BuildStringSTEP(release) + ",#" + mBasisSurface.StepId.ToString();
        }
        internal override void Parse(string strDef, ref int nIndex, ReleaseVersion release, int nCurrent , ConcurrentDictionary<int, BaseClassIfc> dictionary )
        {
            base.Parse(strDef, ref nIndex, release, nCurrent , dictionary);
            // An id missing from the dictionary throws, and an entity that is not a surface is
            // stored as null.
            mBasisSurface = dictionary[ParserSTEP.StripLink(strDef, ref nIndex , nCurrent )] as IfcSurface;
        }
        #endregion
    }
}
