using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// 2d member, i.e. a Slab, Wall, 2D Generic, 2d Fe to be used in an Analysis Model. 
    /// </summary>
    public class StructMember2d : StructMember
    {
        /// <summary>
        /// Member2dAtts contains type specific values.
        /// </summary>
        public class StructMember2dAtts : StructObj.StructAtts
        {
            /// <summary>
            /// The 2d analytical member type. 
            /// </summary>
            public ELEM2DTYPE mType = ELEM2DTYPE.GENERIC_2D;
            
            /// <summary>
            /// The analytical offset of this member in Z. If Auto Internal Offset is not enabled this value is used for this member.
            /// </summary>
            public double mOffZ;
            
            /// <summary>
            /// True if make the analytical offset such that the outside of the member corresponds to the analytical curve. False if analytical curve corresponds to the middle of the member. 
            /// </summary>
            public bool mOffAutoInternal = true;
            
            /// <summary>
            /// The <see cref = "ANALYSISTYPE" /> for calculation.
            /// </summary>
            public ANALYSISTYPE mAnalysisType2d;
            
            /// <summary>
            /// Contains the mesh setting
            /// </summary>
            /// <seealso cref = "StructMember.MemberMeshParams" />
            public MemberMeshParams mMeshParams = new MemberMeshParams();
            
            /// <summary>
            /// Contains the fire parameters
            /// </summary>
            /// <seealso cref = "StructMember.MemberFireParams" />
			public MemberFireParams mFireParams = new MemberFireParams();
			
			/// <summary>
			/// Contains the time/exposure parameters
			/// </summary>
            /// <seealso cref = "StructMember.MemberTimeExposureParams" />
			public MemberTimeExposureParams mTimeExposureParams = new MemberTimeExposureParams();

            /// <summary>
            /// Constructs a new Member2dAtts.
            /// </summary>
            public StructMember2dAtts() : base() { }

            /// <summary>
			/// Constructs a new StructMember2dAtts from an existing StructMember2dAtts.
			/// </summary>
			/// <param name = "atts">Atts to clone.</param>
			public StructMember2dAtts(StructMember2d.StructMember2dAtts atts) : base(atts.mLowID, "", atts.mGroup, atts.mColour, atts.mDummy)
			{
                // The copy takes the ID, group, colour and dummy flag of the source, but its name
                // is always empty.
                this.mType = atts.mType;
                this.mOffAutoInternal = atts.mOffAutoInternal;
                this.mOffZ = atts.mOffZ;
				this.mAnalysisType2d = atts.mAnalysisType2d;
				// The mesh, fire and time/exposure parameter objects are shared with the source,
				// not copied, so a change to one is seen by both.
				this.mMeshParams = atts.mMeshParams;
				this.mFireParams = atts.mFireParams;
				this.mTimeExposureParams = atts.mTimeExposureParams;
			}

			/// <summary>
			/// Constructs a new Member2dAtts.
			/// </summary>
			/// <param name = "lowID">Low/local ID of object.</param>
			/// <param name = "name">Name of object.</param>
			/// <param name = "group">Model analysisGroup of object.</param>
			/// <param name = "col">Colour of this object usually used for FE representation.</param>
			/// <param name = "dummy">Is this object dummy i.e. has no effect in FE?</param>
			/// <param name="offset">The analytical offset of this member in Z. If Auto Internal Offset is not enabled this value is used for this member.</param>
            /// <param name="autoInternalOffset">True if make the analytical offset such that the outside of the member corresponds to the analytical curve. False if analytical curve corresponds to the middle of the member.</param>
            /// <param name="memberType">The <see cref = "ELEM2DTYPE" /> defining 2d analytical member type.</param>
			/// <param name = "analysisType">The <see cref = "ANALYSISTYPE" /> for calculation.</param>
			/// <param name="meshParams"> The mesh settings </param>
            /// <param name="fireParams"> The fire parameters </param>
			/// <param name="timeParams"> The time/exposure parameters </param>
			public StructMember2dAtts(int lowID, string name, int group, System.Drawing.Color col, bool dummy, double offset, bool autoInternalOffset, ELEM2DTYPE memberType, ANALYSISTYPE analysisType, MemberMeshParams meshParams, MemberFireParams fireParams, MemberTimeExposureParams timeParams) : base(lowID, name, group, col, dummy)
            {
                mType = memberType;
                mOffAutoInternal = autoInternalOffset;
                mOffZ = offset;
                mAnalysisType2d = analysisType;
				// The parameter objects are kept as passed; a null argument here replaces the
				// default instance and makes ApplyAttributes throw when it reads them.
				this.mMeshParams = meshParams;
				this.mFireParams = fireParams;
				this.mTimeExposureParams = timeParams;
            }
        }

        /// <summary>
        /// The fields below are set from a StructMember2dAtts by ApplyAttributes rather than read
        /// from it each time.
        /// </summary>
        internal ANALYSISTYPE AnalysisType;

        internal Topology2dMember Topology;
        internal bool OffsetAutoInternal = true;
        internal double OffsetZ;

        /// <summary>
        /// Constructs a default StructMember2d.
        /// </summary>
        public StructMember2d() : base() { }

        /// <summary>Constructs a new StructMember2d.</summary>
        /// <param name="lowID">Low/local ID of object.</param>
        /// <param name="typeID">Id of element type.</param>
        /// <param name="top">Topology of element.</param>
        internal StructMember2d(int lowID, int typeID, Topology2dMember top) : base(lowID)
        {
            this.propId = typeID;
            Topology = top;
        }
        internal void ApplyAttributes(StructMember2d.StructMember2dAtts atts)
		{
            // A null or empty name in the attributes leaves the current name unchanged, unlike
            // every other field here, which is always overwritten.
            if (string.IsNullOrEmpty(atts.Name) == false)
                this.Name = atts.Name;
            this.OffsetZ = atts.mOffZ;
            this.OffsetAutoInternal = atts.mOffAutoInternal;
            AnalysisType = atts.mAnalysisType2d;
            this.mGroup = atts.mGroup;
            this.mColour = atts.mColour;
            this.mDummy = atts.mDummy;
            // The 2d type enum is mapped into the base member's own type through
            // StructMember.convert.
            this.memberType2 = StructMember.convert(atts.mType);
            meshTargetSize = atts.mMeshParams.targetMeshSize;
            isMeshIntersector = atts.mMeshParams.isIntersector;
			fireResistance = atts.mFireParams.fireResistance;
            limitingTemperature = atts.mFireParams.limitingTemperature;
            // Both the whole time/exposure object and its exposure value are stored; the object is
            // shared with the attributes.
            timeExposure = atts.mTimeExposureParams;
            exposure = atts.mTimeExposureParams.mExposure;
        }
        
        /// <summary>
        /// Contains node ordering and analysis options as defined by <see cref="Topology2dMember"/>.
        /// </summary>
        public class Topology2dMember
        {
            /// <summary>
            /// The topology keeps node IDs only, so later changes to the StructNode objects do not
            /// alter it.
            /// </summary>
            private List<int> perimeterIds = new List<int>();
            private List<List<int>> voidIds = new List<List<int>>(), lineIds = new List<List<int>>();
            private List<int> pointIds = new List<int>();
            
            /// <summary>
            /// Constructs a new topology from the constituent components.
            /// </summary>
            /// <param name="perimeter">Nodes that define the outside edge of the Member2d.</param>
            /// <param name="voids">Nodes that define void holes within the Member2d.</param>
            /// <param name="lines">Nodes that define lines within the Member2d that are embedded or partially embedded.</param>
            /// <param name="points">Nodes that define supports within the Member2d.</param>
            public Topology2dMember(List<StructNode> perimeter, List<NodeList> voids, List<NodeList> lines, List<StructNode> points)
            {
                // The perimeter is required and is dereferenced without a check; voids, lines and
                // points may be null and then stay empty.
                perimeterIds = perimeter.ConvertAll(node => node.Index);
                if (voids != null)
                    foreach (List<StructNode> nodes in voids)
                        voidIds.Add(nodes.ConvertAll(node => node.Index));
                if (lines != null)
                    foreach (List<StructNode> nodes in lines)
                        lineIds.Add(nodes.ConvertAll(node => node.Index));
                if (points != null)
                    pointIds = points.ConvertAll(node => node.Index);
            }
            /// <summary>
            /// Returns a string that represents the current object.
            /// </summary>
            /// <returns>A string that represents the current object.</returns>
            public override string ToString()
            {
                // Format example: perimeter 1, 2, 3 with one void 4, 5 gives "1, 2, 3" then a new
                // line "Opening: 4, 5:".
                string ret = string.Join(", ", perimeterIds);
                foreach (List<int> l in voidIds)
                    ret += "\nOpening: " + string.Join(", ", l) + ":";
                foreach (List<int> l in lineIds)
                    ret += "\nEmbedded: " + string.Join(", ", l) + ":";
                // The points line is written only when there is at least one point, whereas each
                // void and line list gets its own line.
                if (pointIds.Count > 0)
                    ret += "\nPoints: " + string.Join(", ", pointIds) + ":";
                return ret;
            }
            /// <summary>
            /// Get the curve defining the perimeter of the member.
            /// </summary>
            /// <param name="brep">Brep from which the curve is to be deduced.</param>
            /// <returns></returns>
            public static Rhino.Geometry.Curve GetPerimeterCurve(Rhino.Geometry.Brep brep)
            {
                // Every outer loop is collected and joined, and only the first joined curve is
                // returned; with no outer loop JoinCurves gives no curves and indexing throws.
                List<Rhino.Geometry.Curve> curves = new List<Rhino.Geometry.Curve>();
                foreach (Rhino.Geometry.BrepLoop bl in brep.Loops)
                    if (bl.LoopType == Rhino.Geometry.BrepLoopType.Outer)
                        curves.Add(bl.To3dCurve());
                return Rhino.Geometry.Curve.JoinCurves(curves)[0];
            }
            /// <summary>
            /// Get the curve(s) defining the voids of the member.
            /// </summary>
            /// <param name="brep">Brep from which the curve is to be deduced.</param>
            /// <returns></returns>
            public static List<Rhino.Geometry.Curve> GetVoidCurves(Rhino.Geometry.Brep brep)
            {
                // Inner loops are joined, so touching voids can merge into one curve; an empty
                // list results when the brep has no holes.
                List<Rhino.Geometry.Curve> curves = new List<Rhino.Geometry.Curve>();
                foreach (Rhino.Geometry.BrepLoop bl in brep.Loops)
                    if (bl.LoopType == Rhino.Geometry.BrepLoopType.Inner)
                        curves.Add(bl.To3dCurve());
                return Rhino.Geometry.Curve.JoinCurves(curves).ToList();
            }
        }

        /// <summary>ELEM2DTYPE Enum</summary>
        public enum ELEM2DTYPE
        {
            SLAB,
            WALL,
            GENERIC_2D,
            VOID_CUTTER_2D
        }
        /// <summary>ANALYSISTYPE Enum</summary>
        public enum ANALYSISTYPE
        {
            LINEAR,
            PARABOLIC,
            RIGID
        }

        /// <summary>
        /// A specialised List of StructNode. Used for Member2d open/embedded parameters.
        /// </summary>
        public class NodeList : List<StructNode>
        {
            /// <summary>
            /// The ID text is fixed at construction, so nodes added to the list later do not appear
            /// in ToString.
            /// </summary>
            internal string idText = "";
            public NodeList(IEnumerable<StructNode> list)
            {
                this.AddRange(list);
                idText = string.Join(", ", list.Select(node => node.Index));
            }
            /// <summary>
            /// Returns a string that represents the current object.
            /// </summary>
            /// <returns>A string that represents the current object.</returns>
            public override string ToString()
            {
                return this.idText;
            }

        }
    }
}
