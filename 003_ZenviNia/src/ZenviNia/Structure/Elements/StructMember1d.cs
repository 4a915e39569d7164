/*
 * Models a one-dimensional analysis member: element kind, load reference, material, end sections,
 * end restraints, effective lengths and automatic end offsets. StructMember1dAtts gathers the
 * user-facing settings, and ApplyAtts copies them onto the member and the StructMember fields it
 * inherits. Attribute objects are built through one private constructor that sets the shared
 * settings. Each public constructor then adds its own form of end restraint.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using System.ServiceModel;
using System.Drawing;
using SC = System.Drawing.Color;
using G = ZenviNia.Structure.GSA;
using System.Security.Permissions;
using System.Xml.Serialization;

namespace ZenviNia.Structure.Elements
{
    /// <summary> Class for one-dimensional members</summary>
    public class StructMember1d : StructMember, IStructBeam
    {
        public enum ELEM1DTYPE { BAR, BEAM, CABLE, LINK, SPACER, STRUT, TIE }

        /// <summary>
        /// Reference level that loadHeight is measured from: shear centre, top flange or bottom
        /// flange.
        /// </summary>
        public enum LOADREF { SHR_CENTRE, TOP_FLANGE, BOT_FLANGE }

        /// <summary>
        /// Effective length factors about the y and z axes and for lateral torsion. Each is 1
        /// unless the constructor sets it.
        /// </summary>
        public class MemberEffectiveLength
        {
            public double mAboutY = 1;
            public double mAboutZ = 1;
            public double mLateralTorsion = 1;
            public MemberEffectiveLength(double aboutY, double aboutZ, double lateralTorsion)
            {
                mAboutY = aboutY; mAboutZ = aboutZ; mLateralTorsion = lateralTorsion;
            }
            public override string ToString()
            {
                // Writes the three factors with the ggBasic.ni format. The text has four leading
                // spaces and ends with a trailing ", ".
                return "    " + mAboutY.ToString(ggBasic.ni) + ", " + mAboutZ.ToString(ggBasic.ni) + ", " + mLateralTorsion.ToString(ggBasic.ni) + ", ";
            }
        }
        public enum MembMaterial { STEEL, CONCRETE, UNDEF }
        /// <summary>
        /// Settings bundle passed to ApplyAtts. The parameterless constructor creates fresh mesh,
        /// fire and timeline holders, so ApplyAtts can read their members. The parameterised
        /// constructors store whatever holders are passed, and if any of them is null, ApplyAtts
        /// throws a NullReferenceException.
        /// </summary>
        public class StructMember1dAtts
        {
            public StructMemberEnd.Restraint mRestraint1;
            public StructMemberEnd.Restraint mRestraint2;
            public int mRestraintEnd1;
            public int mRestraintEnd2;
            public MemberEffectiveLength mEffectiveLength;
            public bool mAutoOffsetXEnd1;
            public bool mAutoOffsetXEnd2;
            public StructMember.MemberType mType = StructMember.MemberType.GENERIC_1D;
            public StructMember.MemberMeshParams mMeshParams = new StructMember.MemberMeshParams();
            public double mLoadHeight;
            public LOADREF mLoadRef;
            public StructMember.MemberFireParams mFireParams = new StructMember.MemberFireParams();
            public StructMember.MemberTimeExposureParams mTimeExposureParams = new StructMember.MemberTimeExposureParams();
            public StructMember1dAtts() { }
            /// <summary>
            /// Chains to the private constructor for the shared settings, then sets the enum
            /// restraints. mRestraintEnd1 and mRestraintEnd2 stay 0.
            /// </summary>
            public StructMember1dAtts(StructMemberEnd.Restraint restraintEnd1, StructMemberEnd.Restraint restraintEnd2, MemberEffectiveLength effectiveLength, bool autoOffsetX1, bool autoOffsetX2, MemberType type, double loadHeight, LOADREF loadRef, MemberMeshParams meshParams, MemberFireParams fireParams, MemberTimeExposureParams timeParams)
                            : this(effectiveLength, autoOffsetX1, autoOffsetX2, type, loadHeight, loadRef, meshParams, fireParams, timeParams)
            {
                mRestraint1 = restraintEnd1;
                mRestraint2 = restraintEnd2;
            }            
            /// <summary>
            /// Integer restraint form. Only mRestraintEnd1 and mRestraintEnd2 are set here; the
            /// enum restraints keep their default values.
            /// </summary>
            [Obsolete("Superseded GSA10.1")]
            public StructMember1dAtts(int restraintEnd1, int restraintEnd2, MemberEffectiveLength effectiveLength, bool autoOffsetX1, bool autoOffsetX2, MemberType type, double loadHeight, LOADREF loadRef, MemberMeshParams meshParams, MemberFireParams fireParams, MemberTimeExposureParams timeParams)
                                : this(effectiveLength, autoOffsetX1, autoOffsetX2, type, loadHeight, loadRef, meshParams, fireParams, timeParams)
            {
                mRestraintEnd1 = restraintEnd1;
                mRestraintEnd2 = restraintEnd2;
            }
            /// <summary>
            /// Common part of both public constructors. It sets everything except the end
            /// restraints.
            /// </summary>
            private StructMember1dAtts(MemberEffectiveLength effectiveLength, bool autoOffsetX1, bool autoOffsetX2, MemberType type, double loadHeight, LOADREF loadRef, MemberMeshParams meshParams, MemberFireParams fireParams, MemberTimeExposureParams timeParams)
            {
                mType = type;
                mEffectiveLength = effectiveLength;
                mAutoOffsetXEnd1 = autoOffsetX1;
                mAutoOffsetXEnd2 = autoOffsetX2;
                mLoadHeight = loadHeight;
                mLoadRef = loadRef;
                mMeshParams = meshParams;
                mFireParams = fireParams;
                mTimeExposureParams = timeParams;
            }
        }

        /// <summary>
        /// Member state written by ApplyAtts. Ends start Free with auto offsets on, both sections
        /// start at 1, the load reference starts at the shear centre with height 0, and the
        /// material starts UNDEF.
        /// </summary>
        internal int groupRef;
        internal int restraintEndA = 0;
        internal int restraintEndB;
        internal double loadHeight = 0;
        internal LOADREF loadRef = LOADREF.SHR_CENTRE;
        internal ELEM1DTYPE elementType;
        internal MembMaterial material = MembMaterial.UNDEF;
        internal int sectionA = 1;
        internal int sectionB = 1;
        internal StructMemberEnd.Restraint restraint1 = StructMemberEnd.Restraint.Free;
        internal StructMemberEnd.Restraint restraint2 = StructMemberEnd.Restraint.Free;
        internal MemberEffectiveLength effectiveLength;
        private bool reservedFlag = true;
        internal bool autoOffsetEnd1 = true;
        internal bool autoOffsetEnd2 = true;
        internal double reservedValue1;
        internal double reservedValue2;
        internal double reservedValue3;
        internal double reservedValue4;

        /// <summary>Default Constructor</summary>
        public StructMember1d() { }
        internal StructMember1d(int id) : base(id) { }
        /// <summary>
        /// NodeA and NodeB setters allocate the two-slot node array if it is null, so node ids can
        /// be assigned directly after the id-only base construction.
        /// </summary>
        internal StructMember1d(int id, StructMember.MemberType type, int pid, int n1, int n2) : base(id)
        {
            this.propId = pid; memberType2 = type; NodeA = n1; NodeB = n2;
        }
        /// <summary>
        /// Splits the record text with StructObj.getFields and passes the field list to
        /// ParseFields2.
        /// </summary>
        internal static StructMember1d Parse(string str, StructureAnalysisModel model)
        {
            return ParseFields2(StructObj.getFields(str));
        }
        internal static StructMember1d ParseFields2(List<string> substrs)
        {
            if (substrs == null)
                return null;
            int cnt = 0;
            String.Compare(FieldParser.GetKeyword(substrs[0], ref cnt), "MEMBER", true);
            return null;
        }

        /// <summary>
        /// Copies every setting in atts onto this member. Both restraint forms are copied, so
        /// whichever form the atts constructor left unset overwrites the member with its default.
        /// effectiveLength and timeExposure keep references to the objects held by atts, so later
        /// changes through atts remain visible here. The fire and mesh values are copied out as
        /// numbers and flags.
        /// </summary>
        internal void ApplyAtts(StructMember1dAtts atts, StructElem.ELEMTYPE type)
        {
            restraint1 = atts.mRestraint1;
            restraint2 = atts.mRestraint2;
            restraintEndA = atts.mRestraintEnd1;
            restraintEndB = atts.mRestraintEnd2;
            effectiveLength = atts.mEffectiveLength;
            autoOffsetEnd1 = atts.mAutoOffsetXEnd1;
            autoOffsetEnd2 = atts.mAutoOffsetXEnd2;
            loadHeight = atts.mLoadHeight;
            loadRef = atts.mLoadRef;
            limitingTemperature = atts.mFireParams.limitingTemperature;
            fireResistance = atts.mFireParams.fireResistance;
            meshTargetSize = atts.mMeshParams.targetMeshSize;
            isMeshIntersector = atts.mMeshParams.isIntersector;
            exposure = atts.mTimeExposureParams.mExposure;
            timeExposure = atts.mTimeExposureParams;
            memberType2 = atts.mType;
            // Maps the element type to ELEM1DTYPE by enum name, so BEAM maps to BEAM. If no 1D
            // kind has that name, TryParse fails and sets elementType to the first value, BAR.
            Enum.TryParse<ELEM1DTYPE>(type.ToString(), out elementType);
        }
    }
}
