/*
 * Represents one element of a structural analysis model: a two-node curve (beam or column), a
 * three- or four-node area, or a volume, with nodes referenced by id in Host.AnalysisModel. Node
 * positions, the end offsets in localAxes, orientNode, pointOffset and RotationAngleCore are
 * combined into an axis curve (ElementCurve) and a local frame (OrientationPlane), and most
 * drawing, meshing and IFC methods start from these two. The Add* methods take section or 2D
 * properties and place breps, meshes, extrusions or lofts in the active Rhino document, and can
 * merge a run of consecutive elements into one object that every covered element then references
 * by Guid. ToIfcStructuralMember and ToIfcBuiltElement create the analytic member and the physical
 * beam, column, slab or wall, and store them in ifcMember and builtElement. Whichever of the two
 * runs second links the pair. ToString and Parse/initFromFields write and read the element as a
 * positional text record.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Geometry;
using ZenviNia.Ifc;
using ZenviNia.Structure.Props;
using AXIS = ZenviNia.Structure.Elements.StructElem.OrientationAxis.AXIS;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Fields such as nodeIds, propId, localAxes, releases, orientNode, Index, Guid and
    /// RotationAngleCore come from the base classes; this class reads and writes them directly
    /// rather than keeping copies.
    /// </summary>
    [Serializable]
    public class StructElem : StructElementBase, IStructBeam
    {
        /// <summary>
        /// Explicit axis curve. When it is set, ElementCurve and GetAnalysisLine use it in place of
        /// node positions, and CreateAreaBrep uses it as a planar boundary.
        /// </summary>
        private Curve axisCurve = null;
        /// <summary>
        /// Chosen from the node count in the constructors and in initFromFields: two ids give CURVE
        /// and any other count gives AREA. setAtts forces CURVE. The enum default, CURVE, applies
        /// to elements built without node ids.
        /// </summary>
        internal ELEMTYPE elemType;
        /// <summary>
        /// A value above zero overrides nodeIds.Length as the vertex count in Face, GetLabelPoint
        /// and Add3DRepresentation, so an array can carry spare entries. Zero means the whole array
        /// is used. ApplyTo uses it to size localAxes.
        /// </summary>
        internal int nodeCount = 0;
        /// <summary>
        /// Index into Host.AnalysisModel.Materials. Values of zero or below mean the element names
        /// no material of its own, and IFC export then uses the property's material or none.
        /// </summary>
        internal int materialIndex = 0;
        /// <summary>
        /// Thickness given on the element itself for area members. Add3DRepresentation falls back
        /// to the Struct2DProp thickness when this is zero or less, and ToIfcSurfaceMember falls
        /// back when it is below 1e-6.
        /// </summary>
        internal double thickness = 0;

        /// <summary>
        /// Gives BEAM whatever the element type is.
        /// </summary>
        internal ZenviNia.DSTV.ElementTypeEnum GetDstvElementType()
        {
            return ZenviNia.DSTV.ElementTypeEnum.BEAM;
        }

        protected double mOffset = 0;
        protected POS mPos = POS.CENT;
        /// <summary>
        /// Extra transform applied to section geometry before the element orientation is applied.
        /// It starts as a zero translation, i.e. identity. ToString writes it as 16 row-major
        /// values, and the continuation tests require neighbours to have equal transforms before
        /// they are merged.
        /// </summary>
        protected Transform mSectTransform = Transform.Translation(0, 0, 0);
        protected Vector3d mNorm = Vector3d.Unset;

        /// <summary>
        /// The five orientation settings below are passed unchanged to
        /// CurveUtilities.ElementLocalPlane in GetPlane, together with verticalTolerance. They are
        /// the only inputs to that call that do not come from the element's geometry.
        /// </summary>
        protected AXIS mOrientionAxisWhenVertical = AXIS.Y;
        protected Vector3d mDefaultDirectionWhenNonVertical = Vector3d.ZAxis;
        protected Vector3d mVerticalDirection = Vector3d.ZAxis;
        protected Vector3d mDefaultDirectionWhenVertical = Vector3d.YAxis;
        protected AXIS mOrientationAxisWhenNonVertical = AXIS.Z;
        /// <summary>
        /// Offset from the curve start toward an orientation point. Unset means none. In
        /// OrientationPlane a valid value takes priority over orientNode. SetOrientationPoint sets
        /// it only long enough to read a plane, then clears it again.
        /// </summary>
        private Vector3d pointOffset = Vector3d.Unset;
        /// <summary>
        /// When startPoint is valid, ElementCurve and GetAnalysisLine build the axis from these two
        /// points instead of the nodes. endPoint must then be set too, or no axis is produced.
        /// </summary>
        internal Point3d startPoint = Point3d.Unset, endPoint = Point3d.Unset;

        /// <summary>
        /// ToString writes this enum by name and initFromFields reads it back with Enum.Parse, so
        /// renaming members breaks stored records.
        /// </summary>
        internal IfcCardinalPointReference cardinalPoint;
        internal IfcStructuralMember ifcMember = null;
        /// <summary>
        /// Set once ToIfcBuiltElement has run for this element, either directly or as part of a
        /// merge chain. Later calls return it unchanged, and CollectChain skips elements that
        /// already have one.
        /// </summary>
        internal IfcBuiltElement builtElement = null;
        /// <summary>
        /// What GetIfcMemberType reports; IfcStructuralCurveMember predefined types come from here
        /// unless a subclass overrides that method.
        /// </summary>
        internal IfcStructuralCurveMemberTypeEnum memberType = IfcStructuralCurveMemberTypeEnum.RIGID_JOINED_MEMBER;

        /// <summary>
        /// Static, so every element shares the single value that GetDefaultRelease returns.
        /// </summary>
        protected static string mDefaultRelese = "";
        /// <summary>
        /// cos(1°), about 0.99985, passed to ElementLocalPlane as its vertical tolerance.
        /// </summary>
        private static double verticalTolerance = Math.Cos(Math.PI / 180);
        // Option key of the IFC GUID kept in the element's description (ToIfcBuiltElement).
        private static readonly string attributeName = "GUID";

        /// <summary>
        /// Writes the fields in a fixed order: type tag, Index, Guid, Name, description, dummy
        /// flag, node count and ids, propId, group, materialIndex, orientNode, rotation, axis count
        /// with one "x,y,z" field each, release count with one six-letter code each, cardinal point
        /// name, and 16 transform values. Example: a beam on nodes 3 and 7 with no offsets or
        /// releases produces 18 fields, with "2","3","7" at positions 6 to 8 and "0","0" for the
        /// empty axis and release lists.
        /// </summary>
        public override string ToString()
        {
            // The tab-separated record Parse/initFromFields read back (the element's user string).
            List<string> f = new List<string>() { ToString(ElemType.ELEMENT), Index.ToString(), Guid.ToString(), Name, mDescription, mDummy ? "1" : "0" };
            // A null node array is written as a count of zero, so the reader creates no array and
            // leaves the element type unchanged.
            int[] ns = nodeIds ?? new int[0];
            f.Add(ns.Length.ToString());
            f.AddRange(ns.Select(x => x.ToString()));
            f.AddRange(new string[] { propId.ToString(), mGroup.ToString(), materialIndex.ToString(), orientNode.ToString(), RotationAngleCore.ToString() });
            Vector3d[] axes = localAxes ?? new Vector3d[0];
            f.Add(axes.Length.ToString());
            // The "R" format with the ggBasic.ci culture lets VecFromString read back exactly the
            // same doubles.
            f.AddRange(axes.Select(v => v.X.ToString("R", ggBasic.ci) + "," + v.Y.ToString("R", ggBasic.ci) + "," + v.Z.ToString("R", ggBasic.ci)));
            StructElementRelease[] rls = releases ?? new StructElementRelease[0];
            f.Add(rls.Length.ToString());
            // Letters follow x, y, z, xx, yy, zz, with R for a set flag and F for a clear one;
            // e.g. only yy set gives "FFFFRF". A null release is written as six F letters, which
            // initFromFields reads back as a new release with no flag set.
            f.AddRange(rls.Select(r => r == null ? "FFFFFF" : (r.x ? "R" : "F") + (r.y ? "R" : "F") + (r.z ? "R" : "F") + (r.xx ? "R" : "F") + (r.yy ? "R" : "F") + (r.zz ? "R" : "F")));
            f.Add(cardinalPoint.ToString());
            // Index i maps to row i/4 and column i%4; for example, i = 6 reads entry [1,2]. The 16
            // values are joined with commas into a single field.
            f.Add(string.Join(",", Enumerable.Range(0, 16).Select(i => mSectTransform[i / 4, i % 4].ToString("R", ggBasic.ci))));
            return string.Join(chsep.ToString(), f);
        }

        /// <summary>
        /// Sets only the id. nodeIds stays as the base leaves it, and elemType keeps its default of
        /// CURVE.
        /// </summary>
        public StructElem(int id): base(id)
        { }

        /// <summary>
        /// Builds a two-node element from NodeA, NodeB and PropID. The cast to StructElementBase
        /// throws InvalidCastException for any other IStructElement implementation. elemType is not
        /// set here, so it stays CURVE.
        /// </summary>
        public StructElem(IStructElement elem) : base((StructElementBase)elem)
        {
            nodeIds = new int[2];
            nodeIds[0] = elem.NodeA;
            nodeIds[1] = elem.NodeB;
            propId = elem.PropID;
        }
        /// <summary>
        /// A one-face mesh of an area element's nodes, returned after the mXformToCAD transform. It
        /// is null for non-area elements, when nodeIds is null, or when any node lookup is null. A
        /// fresh mesh is built on every read.
        /// </summary>
        public Mesh Face
        {
            get
            {
                if(IsArea() && nodeIds != null)
                {
                    int num = nodeIds.GetUpperBound(0) + 1;
                    if (nodeCount > 0)
                        num = nodeCount;
                    // A four-node face whose last id repeats the first or the third is drawn as a
                    // triangle. For example, {5,8,9,9} gives three vertices and face 0-1-2. Counts
                    // above four still use only the first four vertices in AddFace.
                    if (num == 4 && (nodeIds[3] == nodeIds[0] || nodeIds[3] == nodeIds[2]))
                        num = 3;
                    Mesh m = new Mesh();
                    for(int i=0; i<num; i++)
                    {
                        StructNode n = Host.AnalysisModel.Nodes[nodeIds[i]];
                        if (n == null)
                            return null;
                        m.Vertices.Add(n.RawPoint);
                    }
                    if(num == 3)
                        m.Faces.AddFace(0, 1, 2);
                    else
                        m.Faces.AddFace(0, 1, 2, 3);
                    m.Transform(SolviFen.SolviFen.mXformToCAD);
                    return m;
                }
                return null;
            }
        }
        /// <summary>
        /// The getter transforms the curve returned by ElementCurve, which as defined here is a
        /// duplicate or a new LineCurve. The stored axis is therefore never moved. The setter
        /// stores a duplicate of the given curve after applying mXformFromCAD, and null clears the
        /// explicit axis.
        /// </summary>
        public Curve Curve
        {
            get
            {
                Curve c = ElementCurve;
                if (c != null)
                    c.Transform(ZenviNia.SolviFen.SolviFen.mXformToCAD);
                return c;
            }
            set
            {
                if (value != null)
                {
                    mAxisCurve = value.DuplicateCurve();
                    mAxisCurve.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
                }
                else
                    mAxisCurve = null;
            }
        }
        /// <summary>
        /// Applies only the uniform mScaleToCAD scale to get3DRepresentation's mesh, not the full
        /// mXformToCAD transform used by Face and Curve.
        /// </summary>
        public Mesh MeshRep
        {
            get
            {
                Mesh m = get3DRepresentation();
                if (m != null)
                    m.Scale(SolviFen.SolviFen.mScaleToCAD);
                return m;
            }
        }
        /// <summary>
        /// Direct access to axisCurve. Unlike the Curve setter, assigning here stores the given
        /// instance with no copy and no transform.
        /// </summary>
        public Curve mAxisCurve { get { return axisCurve; } set { axisCurve = value; } }

        internal bool IsCurve()
        {
            return (elemType == ELEMTYPE.CURVE);
        }
        internal bool IsArea()
        {
            return (elemType == ELEMTYPE.AREA);
        }
        internal bool IsVolume()
        {
            return (elemType == ELEMTYPE.VOLUME);
        }

        /// <summary>
        /// Read-only view of elemType; code in this class changes the type through setAtts, the
        /// constructors and initFromFields.
        /// </summary>
        public ELEMTYPE Type
        {
            get
            {
                return elemType;
            }
        }

        /// <summary>
        /// Used by SetOrientationPoint to set the offset temporarily; OrientationPlane and GetPlane
        /// read the backing field.
        /// </summary>
        internal Vector3d PointOffset
        {
            get { return pointOffset; }
            set { pointOffset = value; }
        }

        /// <summary>
        /// Copy constructor. The explicit axis curve is duplicated so the copy owns its own curve.
        /// Points, vectors and transforms are structs and are copied by value. cardinalPoint,
        /// offsets, orientation settings, thickness, nodeCount and mSectTransform are carried over.
        /// </summary>
        internal StructElem(StructElem ig) : base(ig)
        {
            elemType = ig.elemType;
            cardinalPoint = ig.cardinalPoint;

            startPoint = ig.startPoint;
            endPoint = ig.endPoint;

            if (ig.mAxisCurve != null)
                mAxisCurve = ig.mAxisCurve.DuplicateCurve();
            materialIndex = ig.materialIndex;
            mOrientionAxisWhenVertical = ig.mOrientionAxisWhenVertical;
            mOrientationAxisWhenNonVertical = ig.mOrientationAxisWhenNonVertical;
            mDefaultDirectionWhenVertical = ig.mDefaultDirectionWhenVertical;
            mVerticalDirection = ig.mVerticalDirection;
            pointOffset = ig.pointOffset;
            thickness = ig.thickness;
            mOffset = ig.mOffset;
            nodeCount = ig.nodeCount;
            mSectTransform = ig.mSectTransform;
            thickness = ig.thickness;
            mNorm = ig.mNorm;
            mPos = ig.mPos;
        }

        /// <summary>
        /// Used by Parse to make an empty element that initFromFields then fills.
        /// </summary>
        public StructElem()
        {
        }

        /// <summary>
        /// Two-node shorthand; the second argument is forwarded as the property id.
        /// </summary>
        internal StructElem(int lowID, int group, int v1, int v2) : this(lowID, group, new int[] { v1, v2 })
        {
        }
        /// <summary>
        /// ns is stored, not copied, so later changes to the caller's array reach this element. A
        /// length of exactly 2 gives CURVE and any other length gives AREA. A null array throws at
        /// ns.Length.
        /// </summary>
        internal StructElem(int lowID, int prpid, int[] ns) :base(lowID)
        {
            propId = prpid;
            nodeIds = ns;
            elemType = (ns.Length == 2 ? ELEMTYPE.CURVE : ELEMTYPE.AREA);
        }
        /// <summary>
        /// An element with property 1 and node ids -1 and -2. The ids differ, so the same-node
        /// checks do not reject it, and ContainsNode matches neither of them against any
        /// non-negative node id.
        /// </summary>
        internal static StructElem CreatePlaceholder(int va)
        {
            return new StructElem(va, 1, -1, -2);
        }

        /// <summary>
        /// Returns null unless the record begins with the element type tag. The whole split list,
        /// tag included, goes to initFromFields, which reads by position. Malformed numbers throw
        /// FormatException from the parsing calls rather than returning null.
        /// </summary>
        internal static StructElem Parse(string str, StructureAnalysisModel sm)
        {
            if (!str.StartsWith(ToString(ElemType.ELEMENT)))
                return null;
            List<string> lst = str.Split(chsep).ToList<string>();
            StructElem elem = new StructElem();
            elem.initFromFields(lst);
            return elem;
        }
        protected override void initFromFields(List<string> fields)
        {
            // Fields 0 to 5 form the fixed header (tag, Index, Guid, Name, description, dummy), so
            // variable-length data starts at 6. pos is advanced past each field read, so the order
            // below must match ToString exactly.
            int pos = 6;
            Index = int.Parse(fields[1]);
            if (!string.IsNullOrEmpty(fields[2]))
            {
                // Text that is not a valid GUID is ignored and Guid keeps its previous value. An
                // empty field skips the parse entirely.
                try { Guid = new Guid(fields[2]); } 
                catch (Exception) { }
            }
            Name = fields[3];
            mDescription = fields[4];
            // Any non-zero integer reads as true; ToString writes only "1" or "0".
            mDummy = Convert.ToBoolean(int.Parse(fields[5]));
            // A node count of zero leaves nodeIds and elemType as they were; the count itself is
            // still consumed.
            int count = int.Parse(fields[pos++]);
            if (count > 0)
            {
                nodeIds = new int[count];
                for (int i = 0; i < count; i++)
                    nodeIds[i] = int.Parse(fields[pos++]);
                elemType = (count == 2 ? ELEMTYPE.CURVE : ELEMTYPE.AREA);
            }
            propId = int.Parse(fields[pos++]);
            mGroup = int.Parse(fields[pos++]);
            materialIndex = int.Parse(fields[pos++]);
            orientNode = int.Parse(fields[pos++]);
            RotationAngleCore = double.Parse(fields[pos++]);
            // Worked example for a beam on nodes 3 and 7: the count at 6 is 2, ids are read at 7
            // and 8, the five scalars at 9 to 13, the axis count "0" at 14, the release count "0"
            // at 15, the cardinal point at 16 and the transform at 17.
            count = int.Parse(fields[pos++]);
            if (count > 0)
            {
                localAxes = new Vector3d[count];
                for (int i = 0; i < count; i++)
                    localAxes[i] = BasicOpenNurbs.VecFromString(fields[pos++]);
            }
            count = int.Parse(fields[pos++]);
            if (count > 0)
            {
                releases = new StructElementRelease[count];
                for (int i = 0; i < count; i++)
                {
                    string rls = fields[pos++];
                    releases[i] = new StructElementRelease();
                    // Only the letter R sets a flag, so F or any other character leaves it false.
                    // A code shorter than six characters throws IndexOutOfRangeException.
                    if (rls[0] == 'R') releases[i].x = true;
                    if (rls[1] == 'R') releases[i].y = true;
                    if (rls[2] == 'R') releases[i].z = true;
                    if (rls[3] == 'R') releases[i].xx = true;
                    if (rls[4] == 'R') releases[i].yy = true;
                    if (rls[5] == 'R') releases[i].zz = true;
                }
            }
            // Enum.Parse here is case-sensitive and throws on an unknown name.
            cardinalPoint = (IfcCardinalPointReference)Enum.Parse(typeof(IfcCardinalPointReference), fields[pos++]);
            mSectTransform = BasicOpenNurbs.XFormFromString(fields[pos++]);
        }

        /// <summary>
        /// Add3DRepresentation returns at once when this is true; this class never excludes.
        /// </summary>
        internal virtual bool IsExcluded { get { return false; } }
        /// <summary>
        /// Linear scan over nodeIds; a null array makes the foreach throw.
        /// </summary>
        internal bool ContainsNode(int value)
        {
            foreach (int i in nodeIds)
            {
                if (value == i)
                    return true;
            }
            return false;
        }
        internal virtual string[] GetExportFields()
        {
            return null;
        }
        /// <summary>
        /// For an area, gives the previous and next vertex around the ring; for a curve, gives the
        /// other end. A triangle is detected by three ids, or by a quad whose third and fourth ids
        /// match. Example quad {1,2,3,4}: value 2 gives {1,3} and value 1 gives {4,2}. Triangle
        /// {1,2,3,3}: value 1 gives {3,2}. Ids not in the element, and volumes, give null.
        /// </summary>
        internal List<int> GetAdjacentNodes(int value)
        {
            if (IsVolume())
                return null;
            else if(IsArea())
            {
                if (nodeIds == null)
                    return null;
                // With exactly three ids the first test short-circuits, so nodeIds[3] is read only
                // when a fourth entry exists.
                if(nodeIds.GetUpperBound(0) == 2 || nodeIds[2] == nodeIds[3])
                {
                    if (nodeIds[0] == value)
                        return new List<int>(new int[] { nodeIds[2], nodeIds[1] });
                    else if(nodeIds[1] == value)
                        return new List<int>(new int[] { nodeIds[0], nodeIds[2] });
                    else if(nodeIds[2] == value)
                        return new List<int>(new int[] { nodeIds[1], nodeIds[0] });
                    else
                        return null;
                }
                else
                {
                    if (nodeIds[0] == value)
                        return new List<int>(new int[] { nodeIds[3], nodeIds[1] });
                    else if (nodeIds[1] == value)
                        return new List<int>(new int[] { nodeIds[0], nodeIds[2] });
                    else if (nodeIds[2] == value)
                        return new List<int>(new int[] { nodeIds[1], nodeIds[3] });
                    else if (nodeIds[3] == value)
                        return new List<int>(new int[] { nodeIds[2], nodeIds[0] });
                    else
                        return null;
                }
            }
            else
            {
                if (nodeIds == null)
                    return null;
                else if (nodeIds[0] == value)
                    return new List<int>(new int[] { nodeIds[1] });
                else if (nodeIds[1] == value)
                    return new List<int>(new int[] { nodeIds[0] });
            }
            return null;
        }
        /// <summary>
        /// Stores Offset at position Pos and grows localAxes to Pos + 1 when it is shorter, keeping
        /// earlier entries. Skipped slots become zero vectors, not Unset. Example: length 1 and Pos
        /// 3 gives length 4, with [1] and [2] zero. A negative Pos throws. The result is false in
        /// every case.
        /// </summary>
        public bool addOffsets( Vector3d Offset, int Pos)
        {
            if (localAxes == null)
                localAxes = new Vector3d[Pos + 1];
            if (localAxes.GetUpperBound(0) < Pos)
            {
                Vector3d[] resized = new Vector3d[Pos + 1];
                localAxes.CopyTo(resized, 0);
                localAxes = resized;
            }
            localAxes[Pos] = Offset;
            return false;
        }

        /// <summary>
        /// Reverses the element's direction or winding in place. A line swaps its ends and a
        /// triangle swaps ids 1 and 2. Any other ring reverses every id after the first: {a,b,c,d}
        /// becomes {a,d,c,b}, and six nodes {a,b,c,d,e,f} become {a,f,e,d,c,b}. Volumes and
        /// single-id arrays return false. The line and triangle cases are tested before the volume
        /// check.
        /// </summary>
        public bool flipElem()
        {
            int num = nodeIds.GetUpperBound(0);
            if (num > 0)
            {
                if (num == 1) //LINE
                {
                    int val = nodeIds[0];
                    nodeIds[0] = nodeIds[1];
                    nodeIds[1] = val;
                    return true;
                }
                else if (num == 2) //TRIA
                {
                    int vb = nodeIds[1];
                    nodeIds[1] = nodeIds[2];
                    nodeIds[2] = vb;
                    return true;
                }
                else if (IsVolume())
                    return false;
                else if (num > 2)  //QUAD 
                {
                    // i = num / 2 pairs index j + 1 with num - j; for num = 3 only j = 0 runs,
                    // swapping entries 1 and 3.
                    int i = num / 2;
                    for (int j = 0; j < i; j++)
                    {
                        int k = nodeIds[j + 1];
                        nodeIds[j + 1] = nodeIds[num - j];
                        nodeIds[num - j] = k;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Applies curve attributes and forces the element to CURVE even when a is null. Name
        /// changes only for a non-empty name.
        /// </summary>
        internal virtual void setAtts(StructCurveElemAtts a)
        {
            elemType = ELEMTYPE.CURVE;
            if (a == null)
                return;
            mColour = a.mColour;
            mGroup = a.mGroup;
            if (!string.IsNullOrEmpty(a.Name))
                Name = a.Name;
            mDummy = a.mDummy;
            // Offsets are applied only when at least one end exceeds 0.0005 in length. They are
            // added onto any existing localAxes rather than replacing them, so an existing array
            // needs at least two entries. Unset offsets fail IsValid and are skipped.
            if(a.offsetA.Length > 0.0005 || a.offsetB.Length > 0.0005)
            {
                if (localAxes == null)
                    localAxes = new Vector3d[] { Vector3d.Zero, Vector3d.Zero };
                if ((a.offsetA).IsValid)
                    localAxes[0] += a.offsetA;
                if ((a.offsetB).IsValid)
                    localAxes[1] += a.offsetB;
            }
            // releases is replaced only when some end has a released direction or a stiffness that
            // is not NaN. An end that is null then becomes a new default release. Example: A has
            // no flags and NaN stiffnesses, while B has yy set; rel becomes true and releases
            // becomes {A, B}.
            bool rel = false;
            StructElementRelease A = a.releaseA;   StructElementRelease B = a.releaseB;
            if (A != null)
            {
                StructElementRelease srr = a.releaseA;
                if (srr != null)
                {
                    if (srr.x || srr.y || srr.z || srr.xx || srr.yy || srr.zz || !double.IsNaN(srr.Sx) || !double.IsNaN(srr.Sy) || !double.IsNaN(srr.Sz) || !double.IsNaN(srr.Sxx) || !double.IsNaN(srr.Syy) || !double.IsNaN(srr.Szz))
                        rel = true;
                }
            }
            if (!rel && B != null)
            {
                StructElementRelease srr = B;
                if (srr != null)
                {
                    if (srr.x || srr.y || srr.z || srr.xx || srr.yy || srr.zz || !double.IsNaN(srr.Sx) || !double.IsNaN(srr.Sy) || !double.IsNaN(srr.Sz) || !double.IsNaN(srr.Sxx) || !double.IsNaN(srr.Syy) || !double.IsNaN(srr.Szz))
                        rel = true;
                }
            }
            if(rel)
                releases = new StructElementRelease[] { A == null ? new StructElementRelease() : A, B == null ? new StructElementRelease() : B };
        }
        /// <summary>
        /// Empty here, so genName gives AnalysisLayerNameKey + "--" + Index; for example, Index 12
        /// ends in "--12".
        /// </summary>
        internal virtual string GetTypeName()
        {
            return "";
        }
        internal virtual string GetDefaultRelease()
        {
            return mDefaultRelese;
        }
        /// <summary>
        /// Scales only the plane origin by f, so the axes stay unit length. Callers pass 1 or
        /// mScaleToCAD. The change of basis between the plane and WorldXY is what callers apply to
        /// section geometry built about WorldXY. An invalid plane, such as Unset from a missing
        /// node, gives Identity.
        /// </summary>
        internal Transform GetOrientationTransform(double f)
        {
            Plane p = OrientationPlane();
            p.Origin = f * p.Origin;
            if (p.IsValid)
                return Transform.ChangeBasis(p, Plane.WorldXY);
            return Transform.Identity;
        }
        /// <summary>
        /// Turns a point into a stored rotation. Orientation node, rotation and offset are cleared
        /// first, so p1 is the unrotated default plane. The offset to pt is then set just long
        /// enough to read p2, and cleared again. The angle calcAngleBetweenVectors finds between
        /// p2.XAxis, p1.YAxis and p2.YAxis, in degrees, is stored plus ang, with NaN counting as 0.
        /// No curve returns 0 and leaves the element unrotated.
        /// </summary>
        internal double SetOrientationPoint(Point3d pt, double ang)
        {
            orientNode = 0;
            RotationAngleCore = 0;
            pointOffset = Vector3d.Unset;
            Plane p1 = OrientationPlane();
            Curve c = ElementCurve;
            if (c == null)
                return 0;
            Vector3d v = pt - c.PointAtStart;
            PointOffset = v;
            Plane p2 = OrientationPlane();
            pointOffset = Vector3d.Unset;
            double a = BasicOpenNurbs.calcAngleBetweenVectors(p2.XAxis, p1.YAxis, p2.YAxis) * 180 / Math.PI;
            RotationAngle = 0;
            RotationAngleCore = a + (double.IsNaN(ang) ? 0 : ang);
            return RotationAngleCore;
        }
        /// <summary>
        /// Curves: the point 30 percent of the arc length along the straight start-to-end
        /// direction, after the mXformToCAD transform. For example, (0,0,0) to (10,0,0) gives
        /// (3,0,0). Areas: the mean of the node points scaled by mScaleToCAD. Null nodes add
        /// nothing but still count in the divisor, so a square (0,0,0),(2,0,0),(2,2,0),(0,2,0) at
        /// scale 1 gives (1,1,0).
        /// </summary>
        internal Point3d GetLabelPoint()
        {
            if (IsCurve())
            {
                Curve axis = ElementCurve;
                if (axis != null)
                {
                    axis.Transform(SolviFen.SolviFen.mXformToCAD);
                    Vector3d dir = axis.PointAtEnd - axis.PointAtStart;
                    dir.Unitize();
                    double len = axis.GetLength();
                    dir *= len * 0.3;
                    return axis.PointAtStart + dir;
                }
                return new Point3d();
            }
            else
            {
                int cnt = nodeCount;
                if (cnt <= 0)
                    cnt = nodeIds.GetUpperBound(0) + 1;
                Point3d pt = new Point3d();
                for (int i = 0; i < cnt; i++)
                {
                    StructNode nd = Host.AnalysisModel.Nodes[nodeIds[i]];
                    if (nd != null)
                        pt += nd.RawPoint;
                }
                double d = SolviFen.SolviFen.mScaleToCAD / cnt;
                pt = new Point3d(d * pt.X, d * pt.Y, d * pt.Z);
                return pt;
            }
        }
        /// <summary>
        /// RotationAngleCore is set to ang before OrientationPlane is read, so for areas p1 already
        /// includes that rotation. The new value is the angle from the plane's X axis to v about
        /// its normal, plus ang. Curves delegate to SetOrientationPoint with the point one unit
        /// along v from the curve start. An invalid v only stores ang and returns true. Volumes
        /// return false.
        /// </summary>
        internal bool SetOrientationVector(Vector3d v, double ang)
        {
            RotationAngleCore = ang;
            if (!v.IsValid)
                return true;
            Plane p1 = OrientationPlane();
            Vector3d v1 = v;
            v1.Unitize();
            if (IsArea())
            {
                RotationAngleCore = (BasicOpenNurbs.calcAngleBetweenVectors(p1.ZAxis, p1.XAxis, v1) * 180 / Math.PI) + ang;
                return true;
            }
            else if (IsCurve())
            {
                Curve c = ElementCurve;
                SetOrientationPoint(c.PointAtStart + v1, ang);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds an area's local plane from its corner nodes, each shifted by the matching
        /// localAxes entry when that entry is not Unset. Any null among the first three nodes gives
        /// Plane.Unset, as do non-area elements. A fourth corner counts only when more than three
        /// ids exist and nodeCount is 0 or above 3. The origin is GetLabelPoint.
        /// </summary>
        internal Plane GetAreaPlane(bool ax)
        {
            if (IsArea())
            {
                Struct2DProp prp = Host.AnalysisModel.Props2D[propId];

                StructNode nd = Host.AnalysisModel.Nodes[nodeIds[0]];
                if (nd == null) return Plane.Unset;
                Point3d p1 = nd.RawPoint;
                nd = Host.AnalysisModel.Nodes[nodeIds[1]];
                if (nd == null) return Plane.Unset;
                Point3d p2 = nd.RawPoint;
                nd = Host.AnalysisModel.Nodes[nodeIds[2]];
                if (nd == null) return Plane.Unset;
                Point3d p3 = nd.RawPoint;
                Point3d p4 = p1;
                bool quad = nodeIds.GetUpperBound(0) > 2 && (nodeCount == 0 || nodeCount > 3);
                if (quad)
                {
                    nd = Host.AnalysisModel.Nodes[nodeIds[3]];
                    if (nd != null)
                        p4 = nd.RawPoint;
                }
                if(localAxes != null)
                {
                    int l = localAxes.GetUpperBound(0);
                    if (l >= 0)
                    {
                        Vector3d v1 = localAxes[0];
                        if (v1 != Vector3d.Unset)
                            p1 = p1 + v1;
                        if(l > 0)
                        {
                            v1 = localAxes[1];
                            if (v1 != Vector3d.Unset)
                                p2 = p2 + v1;
                            if(l > 1)
                            {
                                v1 = localAxes[2];
                                if (v1 != Vector3d.Unset)
                                    p3 = p3 + v1;
                                if(quad && l > 2)
                                {
                                    v1 = localAxes[3];
                                    if (v1 != Vector3d.Unset)
                                        p4 = p4 + v1;
                                }
                            }
                        }
                    }
                }

                // The normal is the cross product of the two diagonals p1→p3 and p2→p4. For a
                // triangle, p4 stays p1, so the second diagonal becomes the edge p2→p1. Example:
                // (0,0,0), (1,0,0), (0,1,0) gives vx (0,1,0), vy (-1,0,0) and vz (0,0,1).
                Vector3d vx = p3 - p1;
                Vector3d vy = p4 - p2;
                vx.Unitize();
                vy.Unitize();
                Vector3d vz = Vector3d.CrossProduct(vx, vy);
                vz.Unitize();
                Point3d orig = GetLabelPoint();

                // With mLocalAxesFromGlobal, a normal whose angle to global X has |cos| above the
                // tolerance is crossed with Z, and any other normal is crossed with X. This avoids
                // a zero cross product. Example: a wall with normal (1,0,0) gives vz2 (0,-1,0) and
                // vy2 (0,0,1). The returned plane then has X along +Y and Y along +Z.
                if(prp != null && prp.mLocalAxesFromGlobal)
                {
                    if (Math.Abs(Math.Cos(BasicOpenNurbs.calcAngleBetweenVectors(vz, Vector3d.XAxis))) > Host.AngleCosineTolerance)
                    {
                        Vector3d vz2 = Vector3d.CrossProduct(vz, Vector3d.ZAxis);
                        Vector3d vy2 = Vector3d.CrossProduct(vz2, vz);
                        return new Plane(orig, -vz2, vy2);
                    }
                    else
                    {
                        // Example: a slab with normal (0,0,1) gives vz2 (0,1,0) and vy2 (1,0,0).
                        // Passed as (vy2, vz2), that is the world XY orientation at the label
                        // point.
                        Vector3d vz2 = Vector3d.CrossProduct(vz, Vector3d.XAxis);
                        Vector3d vy2 = Vector3d.CrossProduct(vz2, vz);
                        return new Plane(orig, vy2, vz2);
                    }
                }

                // Without the global flag, X follows the first edge p1→p2 and Y is the normal
                // crossed with that edge. This method applies no RotationAngleCore.
                Vector3d vx2 = p2 - p1;
                Vector3d vy3 = Vector3d.CrossProduct(vz, vx2);
                return new Plane(orig, vx2, vy3);
            }
            return Plane.Unset;
        }

        /// <summary>
        /// Same corner and offset handling as GetAreaPlane, but always uses global axes, whatever
        /// the property flag. The test takes no absolute value, so only a normal whose cosine with
        /// +X exceeds the tolerance uses the Z cross product. A non-zero RotationAngleCore rotates
        /// both axes about global Z through the world origin, not about the normal.
        /// </summary>
        internal Plane GetAreaPlaneGlobal()
        {
            if (IsArea())
            {
                StructNode nd = Host.AnalysisModel.Nodes[nodeIds[0]];
                if (nd == null) return Plane.Unset;
                Point3d p1 = nd.RawPoint;
                nd = Host.AnalysisModel.Nodes[nodeIds[1]];
                if (nd == null) return Plane.Unset;
                Point3d p2 = nd.RawPoint;
                nd = Host.AnalysisModel.Nodes[nodeIds[2]];
                if (nd == null) return Plane.Unset;
                Point3d p3 = nd.RawPoint;
                Point3d p4 = p1;
                bool quad = nodeIds.GetUpperBound(0) > 2 && (nodeCount == 0 || nodeCount > 3);
                if (quad)
                {
                    nd = Host.AnalysisModel.Nodes[nodeIds[3]];
                    if (nd != null)
                        p4 = nd.RawPoint;
                }
                if (localAxes != null)
                {
                    int l = localAxes.GetUpperBound(0);
                    if (l >= 0)
                    {
                        Vector3d v1 = localAxes[0];
                        if (v1 != Vector3d.Unset)
                            p1 = p1 + v1;
                        if (l > 0)
                        {
                            v1 = localAxes[1];
                            if (v1 != Vector3d.Unset)
                                p2 = p2 + v1;
                            if (l > 1)
                            {
                                v1 = localAxes[2];
                                if (v1 != Vector3d.Unset)
                                    p3 = p3 + v1;
                                if (quad && l > 2)
                                {
                                    v1 = localAxes[3];
                                    if (v1 != Vector3d.Unset)
                                        p4 = p4 + v1;
                                }
                            }
                        }
                    }
                }

                Vector3d vx = p3 - p1;
                Vector3d vy = p4 - p2;
                vx.Unitize();
                vy.Unitize();
                Vector3d vz = Vector3d.CrossProduct(vx, vy);
                Point3d p = GetLabelPoint();

                if (Math.Cos(BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.XAxis, vz)) > Host.AngleCosineTolerance)
                {
                    Vector3d vz2 = Vector3d.CrossProduct(vz, Vector3d.ZAxis);
                    vz2.Unitize();
                    Vector3d vy2 = Vector3d.CrossProduct(vz2, vz);
                    if (Math.Abs(RotationAngleCore) > 0.000001)
                    {
                        Transform xf = Transform.Rotation(RotationAngleCore * Math.PI / 180, Vector3d.ZAxis, Point3d.Origin);
                        vy2.Transform(xf);
                        vz2.Transform(xf);
                    }
                    return new Plane(p, vy2, vz2);
                }
                else
                {
                    Vector3d vz2 = Vector3d.CrossProduct(vz, Vector3d.XAxis);
                    vz2.Unitize();
                    Vector3d vy2 = Vector3d.CrossProduct(vz2, vz);
                    if (Math.Abs(RotationAngleCore) > 0.000001)
                    {
                        Transform xf = Transform.Rotation(RotationAngleCore * Math.PI / 180, Vector3d.ZAxis, Point3d.Origin);
                        vy2.Transform(xf);
                        vz2.Transform(xf);
                    }
                    return new Plane(p, vy2, vz2);
                }
            }
            return Plane.Unset;
        }
        /// <summary>
        /// Local plane at parameter t of c, using the curve point, its tangent and pref as
        /// reference. Callers pass Point3d.Unset for pref when no orientation node exists.
        /// </summary>
        internal Plane GetPlaneAt(double t, Point3d pref, Curve c)
        {
            Vector3d plus_tangent = c.TangentAt(t);
            Point3d ct = c.PointAt(t);
            return GetPlane(ct, ct + plus_tangent, pref);
        }

        /// <summary>
        /// Passes this element's pointOffset, RotationAngleCore and vertical/non-vertical defaults
        /// to ElementLocalPlane. AddLoftedRepresentation relies on this and swaps RotationAngleCore
        /// to get planes for other elements' rotations.
        /// </summary>
        internal Plane GetPlane(Point3d pt, Point3d v, Point3d vref)
        {
            return CurveUtilities.ElementLocalPlane(pt, v, vref, pointOffset, RotationAngleCore, mVerticalDirection, mDefaultDirectionWhenVertical, mOrientionAxisWhenVertical, mDefaultDirectionWhenNonVertical, mOrientationAxisWhenNonVertical, verticalTolerance);
        }

        /// <summary>
        /// Areas: same corner, offset and normal steps as GetAreaPlane, with RotationAngleCore
        /// rotating the axes about the normal. Everything else takes the curve branch. Volumes have
        /// no ElementCurve there and get Plane.Unset.
        /// </summary>
        public virtual Plane OrientationPlane()
        {
            if (IsArea())
            {
                Struct2DProp prp = Host.AnalysisModel.Props2D[propId];

                StructNode nd = Host.AnalysisModel.Nodes[nodeIds[0]];
                if (nd == null) return Plane.Unset;
                Point3d p1 = nd.RawPoint;
                nd = Host.AnalysisModel.Nodes[nodeIds[1]];
                if (nd == null) return Plane.Unset;
                Point3d p2 = nd.RawPoint;
                nd = Host.AnalysisModel.Nodes[nodeIds[2]];
                if (nd == null) return Plane.Unset;
                Point3d p3 = nd.RawPoint;
                Point3d p4 = p1;
                bool quad = nodeIds.GetUpperBound(0) > 2 && (nodeCount == 0 || nodeCount > 3);
                if (quad)
                {
                    nd = Host.AnalysisModel.Nodes[nodeIds[3]];
                    if (nd != null)
                        p4 = nd.RawPoint;
                }
                if(localAxes != null)
                {
                    int l = localAxes.GetUpperBound(0);
                    if (l >= 0)
                    {
                        Vector3d v1 = localAxes[0];
                        if (v1 != Vector3d.Unset)
                            p1 = p1 + v1;
                        if(l > 0)
                        {
                            v1 = localAxes[1];
                            if (v1 != Vector3d.Unset)
                                p2 = p2 + v1;
                            if(l > 1)
                            {
                                v1 = localAxes[2];
                                if (v1 != Vector3d.Unset)
                                    p3 = p3 + v1;
                                if(quad && l > 2)
                                {
                                    v1 = localAxes[3];
                                    if (v1 != Vector3d.Unset)
                                        p4 = p4 + v1;
                                }
                            }
                        }
                    }
                }

                Vector3d vx = p3 - p1;
                Vector3d vy = p4 - p2;
                vx.Unitize();
                vy.Unitize();
                Vector3d vz = Vector3d.CrossProduct(vx, vy);
                vz.Unitize();
                Point3d orig = GetLabelPoint();

                // Without the mLocalAxesFromGlobal flag, local X follows the first edge and is rotated about the
                // normal by RotationAngleCore degrees.
                if( prp == null || !prp.mLocalAxesFromGlobal)
                {
                    // Example: triangle (0,0,0), (1,0,0), (0,1,0) with no rotation gives v1
                    // (1,0,0) and v2 (0,1,0), i.e. world XY orientation.
                    Vector3d v1 = p2 - p1;
                    v1.Unitize();
                    Vector3d v2 = Vector3d.CrossProduct(vz, v1);
                    if (Math.Abs(RotationAngleCore) > 0.000001)
                    {
                        Transform xf = Transform.Rotation(RotationAngleCore * Math.PI / 180, vz, Point3d.Origin);
                        v1.Transform(xf);
                        v2.Transform(xf);
                    }
                    return new Plane(orig, v1, v2);
                }

                // With the mLocalAxesFromGlobal flag, the axes come from global Z, or from global X when the normal
                // lies close to X.
                if (Math.Abs(Math.Cos(BasicOpenNurbs.calcAngleBetweenVectors(Vector3d.XAxis, vz))) > Host.AngleCosineTolerance)
                {
                    // Example: normal (1,0,0) gives vz2 (0,-1,0) and vy2 (0,0,1). The plane's X
                    // runs along +Z and its Y along -Y.
                    Vector3d vz2 = Vector3d.CrossProduct(vz, Vector3d.ZAxis);
                    vz2.Unitize();
                    Vector3d vy2 = Vector3d.CrossProduct(vz2, vz);
                    if (Math.Abs(RotationAngleCore) > 0.000001)
                    {
                        Transform xf = Transform.Rotation(RotationAngleCore * Math.PI / 180, vz, Point3d.Origin);
                        vy2.Transform(xf);
                        vz2.Transform(xf);
                    }
                    return new Plane(orig, vy2, vz2);
                }
                else
                {
                    // Example: normal (0,0,1) gives vz2 (0,1,0) and vy2 (1,0,0), so the plane
                    // matches world XY before rotation.
                    Vector3d vz2 = Vector3d.CrossProduct(vz, Vector3d.XAxis);
                    vz2.Unitize();
                    Vector3d vy2 = Vector3d.CrossProduct(vz2, vz);
                    if (Math.Abs(RotationAngleCore) > 0.000001)
                    {
                        Transform xf = Transform.Rotation(RotationAngleCore * Math.PI / 180, vz, Point3d.Origin);
                        vy2.Transform(xf);
                        vz2.Transform(xf);
                    }
                    return new Plane(orig, vy2, vz2);
                }
            }
            else
            {
                // Curves: the plane sits at the curve start with the tangent at the domain start.
                // Only a positive orientNode is looked up, and a null node gives Unset. A valid
                // pointOffset then overrides the node point.
                Curve c = ElementCurve;
                if(c == null)
                    return Plane.Unset;
                Point3d p1 = c.PointAtStart;
                Point3d p2 = p1 + c.TangentAt(c.Domain.Min);
                Plane p = Plane.Unset;
                Point3d pt = Point3d.Unset;
                if(orientNode > 0)
                {
                    StructNode n = Host.AnalysisModel.Nodes[orientNode];
                    if (n == null)
                        return p;
                    pt = n.RawPoint;
                }
                if (pointOffset.IsValid)
                    pt = p1 + pointOffset;
                p = GetPlane(p1, p2, pt);
                return p;
            }
        }

        // True when the element has been drawn: its analysis object is in the document.
        internal bool hasAnalysisResults() { return Guid != Guid.Empty && RhinoDoc.ActiveDoc?.Objects.Find(Guid) != null; }
        // True when the element's drawn object lies on the layer with this index.
        internal bool Layer_Name(int layerIndex)
        {
            RhinoObject ro = RhinoDoc.ActiveDoc?.Objects.Find(Guid);
            return ro != null && ro.Attributes.LayerIndex == layerIndex;
        }
        /// <summary>
        /// Straight line between the element ends. An explicit axis curve gives its chord, with
        /// offsets ignored. Areas and volumes give Line.Unset, as do equal end nodes, a null node,
        /// or a start point without an end point. The offset handling differs from ElementCurve, as
        /// described at the isEnabled branch.
        /// </summary>
        internal Line GetAnalysisLine()
        {
            if(mAxisCurve != null)
                return new Line(mAxisCurve.PointAtStart, mAxisCurve.PointAtEnd);

            if (IsArea())
                return Line.Unset;
            if (IsVolume())
                return Line.Unset;

            Point3d p1 = new Point3d(), p2 = new Point3d();
            if (startPoint.IsValid)
            {
                p1 = startPoint;
                if (!endPoint.IsValid) return Line.Unset;
                p2 = endPoint;
            }
            else
            {
                if (nodeIds[0] == nodeIds[1])
                    return Line.Unset;
                StructNode n1 = Host.AnalysisModel.Nodes[nodeIds[0]];
                if (n1 == null)
                    return Line.Unset;
                p1 = n1.RawPoint;
                n1 = Host.AnalysisModel.Nodes[nodeIds[1]];
                if (n1 == null)
                    return Line.Unset;
                p2 = n1.RawPoint;
            }
            Point3d pp1 = p1;
            Point3d pp2 = p2;
            if (localAxes != null)
            {
                Vector3d v1 = Vector3d.Unset;
                // When isEnabled is true, offsets are added as global vectors. Otherwise their
                // components are measured along the orientation plane's axes. Example: offset
                // (0,0,0.1) in the second case moves the end 0.1 along the plane's Z.
                if (isEnabled)
                {
                    v1 = localAxes[0];
                    if (v1 != Vector3d.Unset)
                        pp1 = p1 + v1;
                    if (localAxes.GetUpperBound(0) > 0)
                    {
                        v1 = localAxes[1];
                        if (v1 != Vector3d.Unset)
                            pp2 = p2 + v1;
                    }
                }
                else
                {
                    Plane p3 = OrientationPlane();
                    v1 = localAxes[0];
                    if (v1 != Vector3d.Unset)
                        pp1 = p1 + v1.X * p3.XAxis + v1.Y * p3.YAxis + v1.Z * p3.ZAxis;
                    if (localAxes.GetUpperBound(0) > 0)
                    {
                        v1 = localAxes[1];
                        if (v1 != Vector3d.Unset)
                            pp2 = p2 + v1.X * p3.XAxis + v1.Y * p3.YAxis + v1.Z * p3.ZAxis;
                    }
                }
            }
            return new Line(pp1, pp2);
        }

        internal virtual IfcCardinalPointReference CardinalPoint { get { return cardinalPoint; } }

        /// <summary>
        /// Section outline placed along the element by the section's GetTransformedCurve, using
        /// origin + ZAxis of the orientation plane as reference and the element rotation. The
        /// result is transformed with mXformToCAD. The orientation transform is only checked for
        /// validity. Null when the orientation is invalid, or the section or curve is missing.
        /// </summary>
        internal Curve GetTransformedProfile()
        {
            Transform xf = GetOrientationTransform(1);
            if (xf.IsValid)
            {
                StructPropSec sp = Host.AnalysisModel.PropSections[propId];
                if (sp != null)
                {
                    Plane p = OrientationPlane();
                    Curve c = ElementCurve;
                    if (c != null)
                    {
                        Curve cc = sp.GetTransformedCurve(c, p.Origin + p.ZAxis, RotationAngleCore);
                        if (cc != null)
                            cc.Transform(SolviFen.SolviFen.mXformToCAD);
                        return cc;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The brep from getBrepWorker is duplicated and only the duplicate is transformed with
        /// mXformToCAD.
        /// </summary>
        public Brep GetBrep(bool accurate)
        {
            Brep b = getBrepWorker(accurate);
            if (b == null)
                return null;
            b = b.DuplicateBrep();
            b.Transform(SolviFen.SolviFen.mXformToCAD);
            return b;
        }

        /// <summary>
        /// Sweeps the section along the axis with rotation 0 and the document tolerance scaled by
        /// mScaleFromCAD. For a coarse build, capped and Fillets are saved, cleared on the shared
        /// section property, and the saved values written back through Cap and Fillets. An
        /// inward-facing solid is flipped. A mesh result yields null.
        /// </summary>
        protected virtual Brep getBrepWorker(bool accurate)
        {
            StructPropSec prp = Host.AnalysisModel.PropSections[propId];
            if (prp == null) return null;
            Curve c = ElementCurve;
            Plane p = OrientationPlane();

            bool cap = prp.capped;
            bool finicap = prp.Fillets;
            if (!accurate)
            {
                prp.capped = false;
                prp.Fillets = false;
            }
            GeometryBase g = prp.CreateGeometryBase(c, p.Origin + p.ZAxis, 0, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD, accurate, CardinalPoint);
            prp.Cap = cap;
            prp.Fillets = finicap;
            if (g == null) return null;
            if (this.mSectTransform.IsValid)
                g.Transform(this.mSectTransform);
            Brep rc = g as Brep;
            if (rc != null && rc.SolidOrientation == BrepSolidOrientation.Inward)
                rc.Flip();
            return g as Brep;
        }

        /// <summary>
        /// Curved axes are swept coarsely and, when a brep comes back, meshed with coarse settings
        /// at relative tolerance 0.2 and appended into one mesh. Straight axes take the section
        /// mesh, apply mSectTransform, stretch it along X by the curve length, then apply the
        /// orientation transform. Any exception gives null.
        /// </summary>
        internal virtual Mesh get3DRepresentation()
        {
            try
            {
                Transform xf = GetOrientationTransform(1);
                if (xf.IsValid)
                {
                    Curve c = ElementCurve;
                    if (c != null)
                    {
                        StructPropSec prp = Host.AnalysisModel.PropSections[propId];
                        if (prp == null) return null;
                        Plane p = OrientationPlane();
                        double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
                        if (!c.IsLinear(tol))
                        {
                            bool cap = prp.capped;
                            bool finicap = prp.Fillets;
                            prp.capped = false;
                            prp.Fillets = false;
                            GeometryBase g = prp.CreateGeometryBase(c, p.Origin + p.ZAxis, RotationAngleCore, tol, false, CardinalPoint);
                            prp.Cap = cap;
                            prp.Fillets = finicap;
                            if (g == null)
                                return null;
                            if (mSectTransform.IsValid)
                                g.Transform(mSectTransform);
                            if (g as Mesh != null)
                                return (Mesh)g;
                            Brep br = g as Brep;
                            if (br != null)
                            {
                                MeshingParameters par = MeshingParameters.Coarse;
                                par.RelativeTolerance = 0.2;
                                Mesh[] ms = Mesh.CreateFromBrep(br, par);
                                if (ms != null && ms.Length > 0)
                                {
                                    Mesh m = ms[0];
                                    for (int i = 1; i < ms.Length; i++)
                                        m.Append(ms[i]);
                                    return m;
                                }
                            }
                            return null;
                            
                        }
                        Mesh mr = prp.GetMesh(CardinalPoint);
                        if (mr == null) return null;
                        if (mSectTransform.IsValid)
                            mr.Transform(mSectTransform);
                        double len = c.GetLength();
                        // Scales only X, so a section mesh spanning X from 0 to 1 ends up spanning
                        // 0 to len.
                        Transform xf2 = Transform.Scale(Plane.WorldXY, len, 1, 1);
                        mr.Transform(xf2);

                        mr.Transform(xf);

                        return mr;
                    }
                }
            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Raw positions of every node id in order; a single null node makes the whole result null.
        /// </summary>
        internal List<Point3d> GetNodePoints()
        {
            List<Point3d> pts = new List<Point3d>();
            int num = nodeIds.GetUpperBound(0);
            for (int i = 0; i <= num; i++)
            {
                StructNode nd = Host.AnalysisModel.Nodes[nodeIds[i]];
                if (nd == null)
                    return null;
                pts.Add(nd.RawPoint);
            }
            return pts;
        }

        /// <summary>
        /// Unset for an index past the end. Negative indexes throw. The node lookup result is used
        /// without a null check.
        /// </summary>
        internal Point3d GetNodePoint(int i)
        {
            if (i > nodeIds.GetUpperBound(0))
                return Point3d.Unset;
            return Host.AnalysisModel.Nodes[nodeIds[i]].RawPoint;
        }

        /// <summary>
        /// Collinear run of curve elements through this one, ordered from the far start end to the
        /// far end end. Empty for areas, volumes and non-line axes.
        /// </summary>
        internal List<StructElem> GetMergeChain()
        {
            return CollectChain(MergeMode.End, true);
        }

        /// <summary>
        /// Walks outward through shared nodes. End adds this element and searches both ends; Start
        /// searches only beyond the end node; None searches only beyond the start node. A released
        /// direction at either end stops the walk there. A neighbour must share propId, lack a
        /// builtElement, not be a dummy, and have a LineCurve axis.
        /// </summary>
        private List<StructElem> CollectChain(MergeMode mode, bool prepend)
        {
            if (IsArea())
                return new List<StructElem>();
            if (IsVolume())
                return new List<StructElem>();
            LineCurve c = ElementCurve as LineCurve;
            if (c == null)
                return new List<StructElem>();
            List<StructElem> chain = new List<StructElem>();
            StructNode n1 = Host.AnalysisModel.Nodes[nodeIds[0]];
            StructNode n2 = Host.AnalysisModel.Nodes[nodeIds[1]];
            Plane p = OrientationPlane();
            if (mode == MergeMode.End)
                chain.Add(this);
            if (mode != MergeMode.None)
            {
                bool rel = false;
                if (releases != null)
                {
                    StructElementRelease r2 = releases[1];
                    rel = r2.x || r2.y || r2.z || r2.xx || r2.yy || r2.zz;
                }
                // Only elements listed at the end node are tried. A neighbour running the same way
                // (its NodeA is this NodeB) continues with Start. A reversed one continues with
                // None, so the search always moves to the neighbour's far node.
                if (!rel && n2 != null)
                {
                    foreach (int i in n2.elementIndices)
                    {
                        if (i != Index)
                        {
                            StructElem eAfter = Host.AnalysisModel.Elements[i];
                            if (eAfter != null && eAfter.propId == propId && eAfter.builtElement == null && !eAfter.mDummy)
                            {
                                LineCurve curve = eAfter.ElementCurve as LineCurve;
                                if(curve != null)
                                {
                                    // The far endpoint of the neighbour is picked; this element's
                                    // end must then lie within 0.001 of the line from this start
                                    // to that far point. Example: (0,0,0)-(1,0,0) followed by
                                    // (1,0,0)-(2,0.0005,0) is off by about 0.00025 and is
                                    // accepted. The plane Z axes must also agree within 0.1°.
                                    bool farStart = curve.PointAtStart.DistanceTo(c.PointAtEnd) > curve.PointAtEnd.DistanceTo(c.PointAtEnd);
                                    Line l = new Line(c.PointAtStart, farStart ? curve.PointAtStart : curve.PointAtEnd);
                                    Point3d p2 = l.ClosestPoint(c.PointAtEnd, true);
                                    if (p2.DistanceTo(c.PointAtEnd) <= 0.001)
                                    {
                                        Plane pAfter = eAfter.OrientationPlane();
                                        Vector3d vz = p.ZAxis;
                                        if (vz.IsParallelTo(pAfter.ZAxis, 0.1 * Math.PI / 180) == 1)
                                        {
                                            // Forward neighbours are appended unless this call is
                                            // building a prepended list. That keeps the chain
                                            // ordered from the start side to the end side at every
                                            // level of recursion.
                                            if (mode == MergeMode.End || !prepend)
                                            {
                                                chain.Add(eAfter);
                                                chain.AddRange(eAfter.CollectChain(eAfter.NodeA == NodeB ? MergeMode.Start : MergeMode.None, false));
                                            }
                                            else
                                            {
                                                chain.Insert(0, eAfter);
                                                chain.InsertRange(0, eAfter.CollectChain(eAfter.NodeA == NodeB ? MergeMode.Start : MergeMode.None, true));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (mode != MergeMode.Start)
            {
                bool rel = false;
                if (releases != null)
                {
                    StructElementRelease r2 = releases[0];
                    rel = r2.x || r2.y || r2.z || r2.xx || r2.yy || r2.zz;
                }
                if (!rel && n1 != null)
                {
                    foreach (int i in n1.elementIndices)
                    {
                        if (i != Index)
                        {
                            StructElem eAfter = Host.AnalysisModel.Elements[i];
                            if (eAfter != null && eAfter.propId == propId && eAfter.builtElement == null && !eAfter.mDummy)
                            {
                                LineCurve curve = eAfter.ElementCurve as LineCurve;
                                if (curve != null)
                                {
                                    // Mirror of the forward test: the neighbour's far end is
                                    // chosen, and this element's start must lie within 0.001 of
                                    // the line from that point to this end. A neighbour with the
                                    // same NodeA points away and continues with Start; one ending
                                    // here continues with None.
                                    bool start = c.PointAtStart.DistanceTo(curve.PointAtStart) < c.PointAtStart.DistanceTo(curve.PointAtEnd);
                                    Line l = new Line(start ? curve.PointAtEnd : curve.PointAtStart, c.PointAtEnd);
                                    Point3d p2 = l.ClosestPoint(c.PointAtStart, true);
                                    if (p2.DistanceTo(c.PointAtStart) <= 0.001)
                                    {
                                        Plane pAfter = eAfter.OrientationPlane();
                                        Vector3d vz = p.ZAxis;
                                        if (vz.IsParallelTo(pAfter.ZAxis, 0.1 * Math.PI / 180) == 1)
                                        {
                                            if (prepend)
                                            {
                                                chain.Insert(0, eAfter);
                                                chain.InsertRange(0, eAfter.CollectChain(eAfter.NodeA == NodeA ? MergeMode.Start : MergeMode.None, prepend));
                                            }
                                            else
                                            {
                                                chain.Add(eAfter);
                                                chain.AddRange(eAfter.CollectChain(eAfter.NodeA == NodeA ? MergeMode.Start : MergeMode.None, prepend));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return chain;
        }
        /// <summary>
        /// Returns a copy of the explicit axis when one is set. Otherwise a straight LineCurve
        /// between the start/end points or the two nodes, each end moved by localAxes[0] or [1] as
        /// a global vector unless Unset. Example: nodes (0,0,0) and (4,0,0) with offsets (0,0,0.2)
        /// give (0,0,0.2)-(4,0,0.2). Equal node ids, null nodes, areas and volumes give null.
        /// </summary>
        internal virtual Curve ElementCurve
        {
            get
            {
                if (mAxisCurve != null)
                    return mAxisCurve.DuplicateCurve();

                if (IsArea())
                    return null;
                if (IsVolume())
                    return null;

                Point3d p1 = new Point3d(), p2 = new Point3d();
                if (startPoint.IsValid)
                {
                    p1 = startPoint;
                    if (endPoint == Point3d.Unset) return null;
                    p2 = endPoint;
                }
                else
                {
                    if (nodeIds[0] == nodeIds[1])
                        return null;
                    StructNode n1 = Host.AnalysisModel.Nodes[nodeIds[0]];
                    if (n1 == null)
                        return null;
                    p1 = n1.RawPoint;
                    n1 = Host.AnalysisModel.Nodes[nodeIds[1]];
                    if (n1 == null)
                        return null;
                    p2 = n1.RawPoint;
                }
                Point3d pp1 = p1;
                Point3d pp2 = p2;
                if(localAxes != null)
                {
                    Vector3d v1 = Vector3d.Unset, v2 = Vector3d.Unset;
                    v1 = localAxes[0];
                    if (localAxes.GetUpperBound(0) > 0)
                        v2 = localAxes[1];
                    if (v1 != Vector3d.Unset)
                        pp1 = p1 + v1;
                    if (v2 != Vector3d.Unset)
                        pp2 = p2 + v2;
                }
                return new LineCurve(new Line(pp1, pp2));
            }
        }

        /// <summary>
        /// All ids but the last are always used; the last is added only when it is not 0 and not
        /// equal to the one before. The ring is then closed. Five points (a quad) use
        /// CreateFromCornerPoints, which also covers non-planar quads. Any other count uses a
        /// planar brep. Example: {4,5,6,6} yields a closed triangle of four points, so the planar
        /// path is taken.
        /// </summary>
        private Brep CreateFaceBrep(List<int> nodes)
        {
            int cnt = nodes.Count;
            List<Point3d> lstPts = new List<Point3d>(cnt);
            for(int i=0; i<cnt - 1; i++)
            {
                StructNode nd = Host.AnalysisModel.Nodes[nodes[i]];
                if (nd == null)
                    return null;
                lstPts.Add(nd.RawPoint);
            }
            int index = nodes[cnt - 1];
            if (index != 0 && index != nodes[cnt - 2])
            {
                StructNode nd = Host.AnalysisModel.Nodes[index];
                if (nd == null)
                    return null;
                lstPts.Add(nd.RawPoint);
            }
            lstPts.Add(lstPts[0]);
            if(lstPts.Count == 5)
            {
                Brep br1 = Brep.CreateFromCornerPoints(lstPts[0], lstPts[1], lstPts[2], lstPts[3], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                return br1;
            }
            
            Brep[] brs = Brep.CreatePlanarBreps(new PolylineCurve(lstPts));
            if(brs != null && brs.Length > 0)
            {
                return brs[0];
            }
            return null;
        }
        /// <summary>
        /// Node id 0 at index 3 marks a four-node solid made of base triangle 0-1-2 and apex id 4,
        /// with four faces. Any other value is read as an eight-node brick with bottom 0-3, top 4-7
        /// and four side quads. The first brep JoinBreps returns is used.
        /// </summary>
        private Brep CreateVolumeBrep()
        {
            Brep br = null;
            int id = nodeIds[3];
            if (id == 0)
            {
                Brep[] brs = new Brep[4];
                List<int> tmp = new List<int>(new int[] { nodeIds[0], nodeIds[1], nodeIds[2] });
                brs[0] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[0], nodeIds[1], nodeIds[4] });
                brs[1] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[1], nodeIds[2], nodeIds[4] });
                brs[2] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[2], nodeIds[0], nodeIds[4] });
                brs[3] = CreateFaceBrep(tmp);
                br = Brep.JoinBreps(brs, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)[0];
            }
            else
            {
                Brep[] brs = new Brep[6];
                List<int> tmp = new List<int>(new int[] { nodeIds[0], nodeIds[1], nodeIds[2], nodeIds[3] });
                brs[0] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[4], nodeIds[5], nodeIds[6], nodeIds[7] });
                brs[1] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[0], nodeIds[1], nodeIds[5], nodeIds[4] });
                brs[2] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[1], nodeIds[2], nodeIds[6], nodeIds[5] });
                brs[3] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[2], nodeIds[3], nodeIds[7], nodeIds[6] });
                brs[4] = CreateFaceBrep(tmp);
                tmp = new List<int>(new int[] { nodeIds[3], nodeIds[0], nodeIds[4], nodeIds[7] });
                brs[5] = CreateFaceBrep(tmp);
                br = Brep.JoinBreps(brs, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD)[0];
            }
            return br;
        }

        /// <summary>
        /// A set explicit axis curve is used as the planar boundary, and the first planar brep is
        /// returned. Otherwise the face is built from all node ids.
        /// </summary>
        private Brep CreateAreaBrep()
        {
            Curve cAx = mAxisCurve;
            if (cAx != null)
            {
                Brep[] b1 = Brep.CreatePlanarBreps(new CurveList(new Curve[] { mAxisCurve }));
                return b1[0];
            }

            Brep br = CreateFaceBrep(nodeIds.ToList());
            if (br != null)
                return br;
            return null;
        }

        /// <summary>
        /// Attributes for an object that covers elements Index through va. The user string
        /// "G:Index:va" is what GetLinkedElementIds parses; element 4 covering to 7 gives "G:4:7".
        /// The name gets "-" plus the last element's name, or its number when that element is null.
        /// The section colour is applied before the element colour, so the element colour wins when
        /// set.
        /// </summary>
        internal ObjectAttributes CreateAttributes(int va)
        {
            ObjectAttributes attr = RhinoDoc.ActiveDoc.CreateDefaultAttributes();
            attr.Name = genName();
            attr.SetUserString(AttributeKeys.UserStringKey, "G:" + Index.ToString() + ":" + va.ToString());
            if (va != Index)
            {
                StructElem e = Host.AnalysisModel.Elements[va];
                if (e != null)
                {
                    attr.Name = attr.Name + "-" + e.genName();
                }
                else
                {
                    attr.Name = attr.Name + "-" + va.ToString();
                }
            }
            if (IsCurve())
            {
                StructPropSec prp = Host.AnalysisModel.PropSections[propId];
                if (prp != null)
                {
                    attr.LayerIndex = prp.get3DLayer();
                    if (prp.mColour != Color.Empty)
                    {
                        attr.ObjectColor = prp.mColour;
                        attr.ColorSource = ObjectColorSource.ColorFromObject;
                    }
                }
                if (prp != null)
                    attr.SetUserString(AttributeKeys.SectionDefinitionKey, prp.Definition);
            }
            else
            {
                Struct2DProp prp = Host.AnalysisModel.Props2D[propId];
                if (prp != null)
                {
                    attr.LayerIndex = prp.get3DLayer();
                }
            }
            if (mColour != Color.Empty)
            {
                attr.ObjectColor = mColour;
                attr.ColorSource = ObjectColorSource.ColorFromObject;
            }
            return attr;
        }

        /// <summary>
        /// True for any non-null, non-empty element tag string, whatever its content.
        /// </summary>
        internal static bool HasElementTag(ObjectAttributes attr)
        {
            string str = attr.GetUserString(AttributeKeys.UserStringKey);
            if (str != null && str != "")
                return true;
            return false;
        }

        /// <summary>
        /// Parses "G:first:last" from this element's drawn object and returns every id in that
        /// range except its own. Element 4 with "G:4:7" gives {5,6,7}, and element 6 on the same
        /// object gives {4,5,7}. A missing object or a tag with fewer than three parts gives null.
        /// No tag gives an empty list.
        /// </summary>
        internal List<int> GetLinkedElementIds()
        {
            List<int> ints = new List<int>();
            RhinoObject ro2 = RhinoDoc.ActiveDoc.Objects.Find(Guid);
            if (ro2 == null)
                return null;
            string str = ro2.Attributes.GetUserString(AttributeKeys.UserStringKey);
            if (str != null && str != "")
            {
                string[] splits = str.Split(':');
                if (splits.Length < 3)
                    return null;
                int i1 = int.Parse(splits[1]);
                int i2 = int.Parse(splits[2]);
                for(int i=i1; i<=i2; i++)
                {
                    if (i != Index)
                        ints.Add(i);
                }
            }
            return ints;
        }

        /// <summary>
        /// Draws this element and returns the last element index the new object covers, which is
        /// Index when nothing was merged. Areas become a planar face thickened by thk. Curves are
        /// drawn only when the section's NonLinearGeometry flag is set. Merged runs delete the
        /// older objects of the following elements and end with every covered element pointing to
        /// the new Guid.
        /// </summary>
        internal virtual int Add3DRepresentation(RhinoDoc dr)
        {
            if(IsExcluded)
                return Index;
            // A dummy returns before deletion unless ahm is set. With ahm set it falls through,
            // loses its previous object, and returns at the next check without drawing.
            if(mDummy && !StructureModel.DocOptions.ahm)
                return Index;
            EndCut startOffset = null;
            EndCut endOffset = null;
            int lastElem = Index;
            bool done = false;
            DeleteRepresentation();
            if (mDummy) return Index;
            if(IsVolume())
            {
                return Index;
            }
            double tol = 0.0001;
            tol = dr.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
            if (IsArea())
            {
                double thk = thickness;
                ObjectAttributes attr = CreateAttributes(Index);
                // The exporter's member layer is the default. It is replaced by the property's
                // layer only when thickness comes from the property.
                attr.LayerIndex = StructureModel.Exporter.MemberLayer.LayerIndex;
                if (thk <= 0)
                {
                    Struct2DProp stProp = Host.AnalysisModel.Props2D[propId];
                    if (stProp == null)
                        return Index;
                    thk = stProp.mThickness;
                    attr.LayerIndex = stProp.get3DLayer();
                    
                }
                if (thk <= 0)
                    return Index;
                List<Point3d> pts2 = new List<Point3d>();
                int cnt = 0;
                // Vertex count rule as in Face: nodeCount when positive, else the array length.
                // The loop does not null-check node lookups.
                if(nodeCount > 0)
                    cnt = nodeCount;
                else
                    cnt = nodeIds.GetUpperBound(0) + 1;
                for(int i=0; i<cnt; i++)
                {
                    Point3d pt = Host.AnalysisModel.Nodes[nodeIds[i]].RawPoint;
                    pts2.Add(pt);
                }
                pts2.Add(pts2[0]);
                Brep br = Brep.CreatePlanarBreps(new PolylineCurve(pts2), tol)[0];
                if (br != null)
                {
                    if (thk > 0)
                        br = BrepThickener.Thicken(br, thk, tol);
                    br.Transform(SolviFen.SolviFen.mXformToCAD);
                    // The element's Guid becomes the new object's id, and TagKey on that object is
                    // set to the same id as a string.
                    Guid = RhinoDoc.ActiveDoc.Objects.AddBrep(br, attr);
                    RhinoObject ro = RhinoDoc.ActiveDoc.Objects.Find(Guid);
                    ObjectAttributes attr2 = ro.Attributes;
                    attr2.SetUserString(AttributeKeys.TagKey, Guid.ToString());
                    attr2.LayerIndex = attr2.LayerIndex;
                    RhinoDoc.ActiveDoc.Objects.ModifyAttributes(ro, attr2, true);
                    return Index;
                }
                else
                {
                    ggBasic.printMessage("Failed to generate 3D representation of Structural Element with ID " + Index.ToString() + ".");
                    return Index;
                }
            }
            if (!IsCurve())
            {
                return Index;
            }
            StructPropSec prop = Host.AnalysisModel.PropSections[propId];
            if (prop == null)
                return Index;
            if (!prop.AnalysisFlags.NonLinearGeometry)
                return Index;
            Curve axis = ElementCurve;
            if (axis == null)
                return Index;
            
            if (!axis.IsLinear())
            {
                AddSingleRepresentation(dr, axis, tol);
                done = true;
            }
            else if(prop.GetOuterProfileCurve() != null)
            {
                // elemSpanLimit is the highest element index. The loops stop there, so ++lastElem
                // never reads past the last element.
                int elemSpanLimit = Host.AnalysisModel.Elements.Last;
                if (!prop.AnalysisFlags.ShowAxis)
                {
                    StructElem nextElem;
                    
                    // Curved runs are merged only when the section has Fix, aho is off and the
                    // next element continues the curve. Example: elements 10, 11 and 12 continue
                    // and 13 does not. Element 11's object is deleted in the loop, element 12's
                    // after it, and the loft spans 10 to 12.
                    if (prop.AnalysisFlags.Fix && !StructureModel.DocOptions.aho && IsCurvedContinuation(this))
                    {
                        nextElem = Host.AnalysisModel.Elements[++lastElem];
                        while (lastElem < elemSpanLimit && IsCurvedContinuation(nextElem))
                        {
                            nextElem.DeleteRepresentation();
                            nextElem = Host.AnalysisModel.Elements[++lastElem];
                        }
                        nextElem.DeleteRepresentation();
                        if (prop.AnalysisFlags.InPlane)
                        {
                            StructElem prevElem2 = this;
                            // A start cut against the previous element comes only from this
                            // section's InPlane flag. An end cut against the element after the run
                            // comes only from the Region flag on the last element's section.
                            startOffset = prevElem2.GetEndCut(true);
                        }
                        if (Host.AnalysisModel.PropSections[Host.AnalysisModel.Elements[lastElem].propId].AnalysisFlags.Region)
                        {
                            StructElem nextElem2 = Host.AnalysisModel.Elements[lastElem];
                            endOffset = nextElem2.GetEndCut(false);
                        }
                        AddLoftedRepresentation(dr, lastElem, startOffset, endOffset);
                        done = true;
                    }
                    if(!done)
                    {
                        axis = ElementCurve;
                        if (axis == null) return Index;
                        // pt1, v1 and len describe the straight backbone: start point, unit chord
                        // direction, and running length. Example: this element (0,0,0)-(3,0,0) has
                        // len 3. A next element (3,0,0)-(5,0,0) must then end at pt1 + v1 * 5, and
                        // len becomes 5.
                        Vector3d v1 = axis.PointAtEnd - axis.PointAtStart;
                        v1.Unitize();
                        Point3d pt1 = axis.PointAtStart;
                        double len = axis.GetLength();
                        if (IsStraightContinuation(this, pt1, v1, len))
                        {
                            nextElem = Host.AnalysisModel.Elements[++lastElem];
                            axis = nextElem.ElementCurve;
                            double l2 = axis.GetLength();
                            len += l2;
                            while (lastElem < elemSpanLimit && IsStraightContinuation(nextElem, pt1, v1, len))
                            {
                                nextElem.DeleteRepresentation();
                                nextElem = Host.AnalysisModel.Elements[++lastElem];
                                axis = nextElem.ElementCurve;
                                len += axis.GetLength();
                            }
                            nextElem.DeleteRepresentation();
                            if (prop.AnalysisFlags.InPlane)
                            {
                                StructElem prevElem2 = this;
                                startOffset = prevElem2.GetEndCut(true);
                            }
                            if (Host.AnalysisModel.PropSections[Host.AnalysisModel.Elements[lastElem].propId].AnalysisFlags.Region)
                            {
                                endOffset = Host.AnalysisModel.Elements[lastElem].GetEndCut(false);
                            }
                            AddExtendedRepresentation(dr, lastElem, startOffset, endOffset);
                            done = true;
                        }
                    }
                }
            }
            if (!done)
            {
                AddSingleRepresentation(dr, axis, tol);
            }
            else
            {
                // Every element from Index to lastElem gets this element's Guid, so each resolves
                // to the one merged object. The TagKey on that object is set to the same id.
                for(int i=Index; i<=lastElem; i++)
                {
                    StructElem e = Host.AnalysisModel.Elements[i];
                    e.Guid = Guid; 
                    RhinoObject ro = dr.Objects.Find(e.Guid);
                    if (ro != null)
                    {
                        ObjectAttributes attr2 = ro.Attributes;
                        attr2.SetUserString(AttributeKeys.TagKey, Guid.ToString());
                        attr2.LayerIndex = attr2.LayerIndex;
                        dr.Objects.ModifyAttributes(ro, attr2, true);
                    }
                }
            }
            return lastElem;
        }
        /// <summary>
        /// Sweeps the section along cl using origin + ZAxis of the orientation plane as the up
        /// reference, with the element's rotation and the given tolerance. A missing section gives
        /// null.
        /// </summary>
        protected Brep getSweptBrep( Curve cl, double tol)
        {
            {
                StructPropSec p = Host.AnalysisModel.PropSections[propId];
                if (p == null)
                    return null;
                Plane pl = OrientationPlane();
                return p.CreateBrep(cl, pl.Origin + pl.ZAxis, RotationAngleCore, tol);

            }
        }

        /// <summary>
        /// Draws this element alone. A curved axis is swept with ahr as the accuracy flag and added
        /// as a mesh or brep. A straight axis is added as a mesh from get3DRepresentation when aho
        /// is set, and otherwise as an extrusion mitred against its neighbours. Zero length or a
        /// null section gives false. Each added object gets its own id under TagKey.
        /// </summary>
        private bool AddSingleRepresentation(RhinoDoc dr, Curve axis, double tol)
        {
            StructPropSec prop = Host.AnalysisModel.PropSections[propId];
            if (prop == null)
                return false;

            ObjectAttributes attr = CreateAttributes(Index);
            attr.LayerIndex = prop.get3DLayer();
            double length;
            if (axis.IsLinear() == false)
            {
                Plane pl = OrientationPlane();
                Point3d p = pl.Origin + pl.ZAxis;
                GeometryBase g = prop.CreateGeometryBase(axis, p, RotationAngleCore, tol, StructureModel.DocOptions.ahr, CardinalPoint);
                if (g == null)
                    return false;
                g.Transform(SolviFen.SolviFen.mXformToCAD);
                if (g as Mesh != null)
                    Guid = dr.Objects.AddMesh((Mesh)g, attr);
                else if (g as Brep != null)
                    Guid = dr.Objects.AddBrep((Brep)g, attr);
                if (dr.Objects.Find(Guid) != null)
                {
                    RhinoObject ro = dr.Objects.Find(Guid);
                    if (ro != null)
                    {
                        ObjectAttributes attr2 = ro.Attributes.Duplicate();
                        attr2.SetUserString(AttributeKeys.TagKey, Guid.ToString());
                        attr2.LayerIndex = attr2.LayerIndex;
                        dr.Objects.ModifyAttributes(ro, attr2, true);
                    }
                }
                return true;
            }
            GetOrientationTransform(SolviFen.SolviFen.mScaleToCAD);
            length = axis.GetLength();
            if (length == 0)
                return false;
            if (StructureModel.DocOptions.aho)
            {
                Mesh m = get3DRepresentation();
                if (m == null)
                    return false;
                m.Transform(SolviFen.SolviFen.mXformToCAD);
                Guid = dr.Objects.AddMesh(m, attr);
                if(dr.Objects.Find(Guid) == null)
                    return false;
                RhinoObject ro = dr.Objects.Find(Guid);
                ObjectAttributes attr2 = ro.Attributes.Duplicate();
                attr2.SetUserString(AttributeKeys.TagKey, Guid.ToString());
                attr2.LayerIndex = attr2.LayerIndex;
                dr.Objects.ModifyAttributes(ro, attr2, true);
                return true;
            }
            EndCut startOffset = null, endOffset = null;
            
            if (prop.AnalysisFlags.InPlane)
            {
                startOffset = GetEndCut(true);
            }

            if (prop.AnalysisFlags.Region)
            {
                endOffset = GetEndCut(false);
            }
            
            Guid = AddExtrusion(dr, length, startOffset, endOffset, attr, CardinalPoint);
            if (dr.Objects.Find(Guid) == null)
                return false;
            RhinoObject ro3 = RhinoDoc.ActiveDoc.Objects.Find(Guid);
            if (ro3 != null)
            {
                ObjectAttributes attr3 = ro3.Attributes.Duplicate();
                attr3.SetUserString(AttributeKeys.TagKey, Guid.ToString());
                attr3.LayerIndex = attr3.LayerIndex;
                dr.Objects.ModifyAttributes(ro3, attr3, true);
            }
            return true;
        }

        /// <summary>
        /// Lofts one object across elements Index to last_elem_ptr. A cubic NURBS runs through the
        /// first start node and each element's end node, each shifted by its offsets. The curve is
        /// extended at both ends, and section outlines are placed at the start, at each element's
        /// midpoint and at the end. The loft is then optionally clipped by the end-cut planes.
        /// Callers pass a run of at least two elements, since Index + 1 and last_elem_ptr - 1 are
        /// read.
        /// </summary>
        internal bool AddLoftedRepresentation(RhinoDoc dr, int last_elem_ptr, EndCut start_offset, EndCut end_offset)
        {
            double tol = dr.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
            double startLen;
            List<Point3d> pts = new List<Point3d>();
            int nd = nodeIds[0];
            StructNode nd1 = Host.AnalysisModel.Nodes[nd];
            if (nd1 == null) return false;
            Point3d p = nd1.RawPoint;
            if (localAxes != null)
                p = p + localAxes[0];
            pts.Add(p);
            int i = Index;
            for (; i < last_elem_ptr; i++)
            {
                StructElem e = Host.AnalysisModel.Elements[i];
                nd = e.nodeIds[1];
                p = Host.AnalysisModel.Nodes[nd].RawPoint;
                if (e.localAxes != null)
                    p = p + e.localAxes[1];
                pts.Add(p);
            }
            StructElem e2 = Host.AnalysisModel.Elements[i];
            nd = e2.nodeIds[1];
            nd1 = Host.AnalysisModel.Nodes[nd];
            if (nd1 == null) return false;
            p = nd1.RawPoint;
            if (e2.localAxes != null)
                p = p + e2.localAxes[1];
            pts.Add(p);
            NurbsCurve c = NurbsCurve.Create(false, 3, pts);

            List<Curve> crvs = new List<Curve>();
            StructPropSec prop1 = null;
            StructPropSec prop = Host.AnalysisModel.PropSections[propId];
            
            startLen = prop.AnalysisFlags.StartExtension;
            if(start_offset != null)
                startLen += Math.Max(prop.BaseProperties.getWidth(), prop.BaseProperties.getDepth()) / Math.Atan(start_offset.angle);
            Curve c1 = c.DuplicateCurve();
            c1.Extend(CurveEnd.Start, startLen, CurveExtensionStyle.Smooth);
            Curve c0 = ElementCurve;
            Curve c01 = Host.AnalysisModel.Elements[Index + 1].ElementCurve;
            Point3d p0Mid = c01.PointAt(c01.Domain.Mid);
            double tot = c0.PointAt(c0.Domain.Mid).DistanceTo(p0Mid);
            double sub = c1.PointAtStart.DistanceTo(p0Mid);
            Curve cStart = null;
            StructBaseProperties sp = prop.BaseProperties;
            e2 = Host.AnalysisModel.Elements[Index + 1];
            // When the next element uses another section, the start outline is interpolated
            // between the two at sub / tot. tot is the distance between the two elements'
            // midpoints and sub the distance from the extended start to the next midpoint.
            // Midpoints 1 apart with the start 1.5 from the next midpoint give 1.5.
            if (e2.propId == prop.Index)
                cStart = prop.GetOuterProfileCurve();
            else
            {
                prop1 = Host.AnalysisModel.PropSections[e2.propId];
                StructBaseProperties sp2 = prop1.BaseProperties;
                cStart = SectionFactory.InterpolateSection(sp, sp2, sub / tot, false, tol).getOuterProfileCurveSI(prop.CardinalPointRef, true);
            }
            if (e2.mSectTransform.IsValid)
                cStart.Transform(e2.mSectTransform);
            Point3d pt = Point3d.Unset;
            StructNode n = Host.AnalysisModel.Nodes[orientNode];
            if (n != null)
                pt = n.RawPoint;
            Transform xfStart = Transform.ChangeBasis(GetPlaneAt(c1.Domain.Min, pt, c1), Plane.WorldXY);
            cStart.Transform(xfStart);
            crvs.Add(cStart);

            Point3d prevPt = Host.AnalysisModel.Nodes[nodeIds[0]].RawPoint;
            double angPrev = RotationAngleCore;
            // Each element's outline is placed on the curve at the point closest to the midpoint
            // of its node chord. Its own section, transform, orientation node and rotation are
            // used. RotationAngleCore is overwritten here because GetPlane reads it, and is
            // restored from angPrev after the end plane is read.
            for (int i1 = Index; i1 <= last_elem_ptr; i1++)
            {
                e2 = Host.AnalysisModel.Elements[i1];
                RotationAngleCore = e2.RotationAngleCore;
                nd1 = Host.AnalysisModel.Nodes[e2.nodeIds[1]];
                Point3d p1 = nd1.RawPoint;
                if (e2.localAxes != null)
                    p1 = p1 + e2.localAxes[1];
                Point3d pc = BasicOpenNurbs.calcMidPoint(prevPt, p1);
                prop = Host.AnalysisModel.PropSections[e2.propId];
                Curve cm = prop.GetOuterProfileCurve();
                if (e2.mSectTransform.IsValid)
                    cm.Transform(e2.mSectTransform);
                pt = Point3d.Unset;
                n = Host.AnalysisModel.Nodes[e2.orientNode];
                if (n != null)
                    pt = n.RawPoint;
                double t; c1.ClosestPoint(pc, out t);
                Transform xf = Transform.ChangeBasis(GetPlaneAt(t, pt, c1), Plane.WorldXY);
                cm.Transform(xf);
                crvs.Add(cm);
                prevPt = p1;
            }
            StructElem e3 = Host.AnalysisModel.Elements[last_elem_ptr];
            prop = Host.AnalysisModel.PropSections[e3.propId];
            double endLen2 = prop.AnalysisFlags.EndExtension;
            // The end extension adds only the section width divided by atan of the cut angle, not
            // the larger of width and depth.
            if(end_offset != null)
                endLen2 += prop.BaseProperties.getWidth() / Math.Atan(end_offset.angle);

            c1.Extend(CurveEnd.End, endLen2, CurveExtensionStyle.Smooth);
            pt = Point3d.Unset;
            n = Host.AnalysisModel.Nodes[e3.orientNode];
            if (n != null)
                pt = n.RawPoint;
            RotationAngleCore = e3.RotationAngleCore;
            Plane pln = GetPlaneAt(c1.Domain.Max, pt, c1);
            RotationAngleCore = angPrev;
            Transform xfEnd = Transform.ChangeBasis(pln, Plane.WorldXY);
            Point3d epc = c1.PointAtEnd;
            Curve ce3 = e3.ElementCurve;
            Point3d c10 = ce3.PointAt(ce3.Domain.Mid);
            StructElem e1 = Host.AnalysisModel.Elements[last_elem_ptr - 1];
            Curve ce1 = e1.ElementCurve;
            Point3d c11 = ce1.PointAt(ce1.Domain.Mid);

            // Same interpolation as at the start, between the last element and the one before it,
            // measured from the extended end point.
            tot = c10.DistanceTo(c11);
            sub = epc.DistanceTo(c11);
            sp = prop.BaseProperties;
            prop1 = Host.AnalysisModel.PropSections[e1.propId];
            Curve cEnd;
            if (prop.Index == prop1.Index)
                cEnd = prop.GetOuterProfileCurve().DuplicateCurve();
            else
            {
                StructBaseProperties sp2 = prop1.BaseProperties;
                cEnd = SectionFactory.InterpolateSection(sp, sp2, sub / tot, false, tol).getOuterProfileCurveSI(prop.CardinalPointRef, true);
            }

            if (e3.mSectTransform.IsValid)
                cEnd.Transform(e3.mSectTransform);
            cEnd.Transform(xfEnd);
            crvs.Add(cEnd);
            Brep brOut = SolviFen.SolviFen.CreateLoft(crvs, tol);
            if (brOut != null)
            {
                // The start clip keeps the first piece Split returns and the end clip keeps the
                // second. The clipping planes pass through a box much larger than the loft.
                if (start_offset != null || end_offset != null)
                {
                    BoundingBox clipBox = GetClipBox(brOut);
                    if (start_offset != null)
                    {
                        PlaneSurface clippingPlane1 = PlaneSurface.CreateThroughBox(start_offset.plane, clipBox);
                        brOut = brOut.Split(clippingPlane1.ToBrep(), tol)[0];
                    }
                    if (end_offset != null)
                    {
                        PlaneSurface clippingPlane1 = PlaneSurface.CreateThroughBox(end_offset.plane, clipBox);
                        brOut = brOut.Split(clippingPlane1.ToBrep(), tol)[1];
                    }
                }
                brOut.Transform(SolviFen.SolviFen.mXformToCAD);

                // Attributes record the whole range Index to last_elem_ptr. TagKey is not written
                // here; Add3DRepresentation's final loop sets it.
                ObjectAttributes attr = CreateAttributes(last_elem_ptr);

                Guid = dr.Objects.AddBrep(brOut, attr);
                return true;
            }

            ggBasic.printMessage("Failed to generate 3D brep of Structural Elements with ID " + Index.ToString() + ".");
            return false;
        }

        /// <summary>
        /// One straight object from this element's start to the end of element last_elem_ptr; len
        /// is that direct distance. With aho it is the section mesh stretched to len and placed by
        /// the orientation transform. Otherwise it is an extrusion with the given end cuts. Returns
        /// true in both cases, including a null mesh from AddMesh's input check failing upstream
        /// only when GetMesh gives null, which returns false.
        /// </summary>
        internal bool AddExtendedRepresentation(RhinoDoc dr, int last_elem_ptr, EndCut start_offset, EndCut end_offset)
        {
            Curve axis = ElementCurve;
            Point3d pt = Host.AnalysisModel.Elements[last_elem_ptr].ElementCurve.PointAtEnd;
            double len = pt.DistanceTo(axis.PointAtStart);
            ObjectAttributes attr = CreateAttributes(last_elem_ptr);
            if (StructureModel.DocOptions.aho)
            {
                Transform xfUCS = GetOrientationTransform(1);
                Mesh m = Host.AnalysisModel.PropSections[propId].GetMesh(cardinalPoint);
                if(m == null)
                    return false;
                if (mSectTransform.IsValid)
                    m.Transform(mSectTransform);
                m.Transform(Transform.Scale(Plane.WorldXY, len, 1, 1));
                m.Transform(xfUCS);
                m.Transform(SolviFen.SolviFen.mXformToCAD);
                Guid = dr.Objects.AddMesh(m, attr);
            }
            else
            {
                Guid = AddExtrusion(dr, len, start_offset, end_offset, attr, CardinalPoint);
            }
            return true;
        }

        /// <summary>
        /// Lofts two scaled section outlines along the element's local X, transformed with
        /// mXformToCAD. Null when the orientation transform is invalid or the loft fails.
        /// </summary>
        internal Brep CreateTaperedBrep(RhinoDoc dr)
        {
            double tol = dr.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
            List<Curve> crvs = new List<Curve>(2);
            Transform xfUcs = GetOrientationTransform(1);
            if (!xfUcs.IsValid)
                return null;
            StructPropSec prop = Host.AnalysisModel.PropSections[propId];
            prop.BaseProperties.extrapSect2d(prop.AnalysisFlags.ChordRatio);
            // The same scaled section is used at both ends: ChordRatio at the start and its reciprocal at
            // the end, with the end placed one element length along local X.
            crvs.Add(prop.BaseProperties.extrapSect2d(prop.AnalysisFlags.ChordRatio).getOuterProfileCurveSI(prop.CardinalPointRef, true));
            crvs.Add(prop.BaseProperties.extrapSect2d(1 / prop.AnalysisFlags.ChordRatio).getOuterProfileCurveSI(prop.CardinalPointRef, true));
            crvs[0].Transform(xfUcs);
            Transform xf = Transform.Translation(new Vector3d (ElementCurve.GetLength(), 0, 0));
            // Rhino multiplies right to left, so xf moves the end outline along section X first
            // and xfUcs then places it.
            crvs[1].Transform(xfUcs * xf);
            Brep br = SolviFen.SolviFen.CreateLoft(crvs, tol);
            if(br != null)
                br.Transform(SolviFen.SolviFen.mXformToCAD);
            return br;
        }

        /// <summary>
        /// Extrudes the section between points on the orientation plane's X axis. The path runs
        /// from origin - X * StartExtension to origin + X * (length + EndExtension). Example:
        /// origin (0,0,0), length 5 and extensions 0.1 and 0.2 give (-0.1,0,0) to (5.2,0,0) before
        /// mXformToCAD. The first profile is the outer one and the rest are holes. Missing profiles
        /// or an invalid extrusion give Guid.Empty.
        /// </summary>
        internal Guid AddExtrusion(  RhinoDoc dr, double length, EndCut start_offset, EndCut end_offset, ObjectAttributes attr, IfcCardinalPointReference pos)
        {
            StructPropSec prop = Host.AnalysisModel.PropSections[this.propId];

            double startOffsetLen = prop.AnalysisFlags.StartExtension;
            double endOffsetLen = prop.AnalysisFlags.EndExtension;

            List<Curve> crvs = prop.GetProfileCurvesAt(pos);
            if (crvs == null)
                return Guid.Empty;
            Plane p = OrientationPlane();
            Point3d ptStart = p.Origin - p.XAxis * startOffsetLen;
            Point3d ptEnd = p.Origin + p.XAxis * (length + endOffsetLen);
            ptStart.Transform(SolviFen.SolviFen.mXformToCAD);
            ptEnd.Transform(SolviFen.SolviFen.mXformToCAD);
            Extrusion ex = new Extrusion();
            ex.SetPathAndUp(ptStart, ptEnd, p.ZAxis);
            Curve cOut = crvs[0];
            // Each profile gets mSectTransform, then a change of basis between WorldXY and
            // WorldYZ, then mXformToCAD. The order matters because the section transform is
            // expressed in the profile's own plane.
            Transform xfUCS = SolviFen.SolviFen.mXformToCAD * Transform.ChangeBasis(Plane.WorldXY, Plane.WorldYZ);
            if (mSectTransform.IsValid)
                cOut.Transform(mSectTransform);
            cOut.Transform(xfUCS);
            ex.SetOuterProfile(cOut, prop.capped);
            for (int i = 1; i < crvs.Count; i++)
            {
                cOut = crvs[i];
                if (mSectTransform.IsValid)
                    cOut.Transform(mSectTransform);
                cOut.Transform(xfUCS);
                ex.AddInnerProfile(cOut);
            }
            // Each miter normal is the Z axis of the matching end-cut plane from GetEndCut.
            if (start_offset != null)
                ex.MiterPlaneNormalAtStart = start_offset.plane.ZAxis;
            if (end_offset != null)
                ex.MiterPlaneNormalAtEnd = end_offset.plane.ZAxis;
            if (ex.IsValid)
                return dr.Objects.AddExtrusion(ex, attr);
            return Guid.Empty;
        }

        /// <summary>
        /// Builds the section brep, then applies transforms right to left: shift by -startOffsetLen
        /// along X, scale X to the full length plus extensions, then place with the orientation
        /// transform. Extensions are converted with mScaleToCAD. Each cut splits the brep, keeping
        /// the piece whose area centroid is nearest the opposite end of the axis. Planar holes are
        /// capped after the end cut.
        /// </summary>
        internal Brep CreateClippedBrep(double length, EndCut start_offset, EndCut end_offset, bool ax)
        {
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
            StructPropSec prp = Host.AnalysisModel.PropSections[propId];
            double startOffsetLen = prp.AnalysisFlags.StartExtension * SolviFen.SolviFen.mScaleToCAD;
            double endOffsetLen = prp.AnalysisFlags.EndExtension * SolviFen.SolviFen.mScaleToCAD;
            if (start_offset != null)
                startOffsetLen += prp.BaseProperties.getWidth() / Math.Atan(start_offset.angle) * SolviFen.SolviFen.mScaleToCAD;
            if (end_offset != null)
                endOffsetLen += prp.BaseProperties.getWidth() / Math.Atan(end_offset.angle) * SolviFen.SolviFen.mScaleToCAD;

            Transform xfScale = Transform.Scale(Plane.WorldXY, length * SolviFen.SolviFen.mScaleToCAD + startOffsetLen + endOffsetLen, 1, 1);
            Transform xfStart = Transform.Translation(-startOffsetLen, 0, 0);
            Transform xf_ucs = GetOrientationTransform(SolviFen.SolviFen.mScaleToCAD);
            if (!xf_ucs.IsValid)
                return null;
            Brep g = prp.GetBrep(cardinalPoint);
            if (g == null)
                return null;
            if (mSectTransform.IsValid)
                g.Transform(mSectTransform);
            g.Transform(xf_ucs * xfScale * xfStart);
            if (start_offset != null || end_offset != null)
            {
                BoundingBox clipBox = GetClipBox(g);

                if (start_offset != null)
                {
                    PlaneSurface clippingPlane1 = PlaneSurface.CreateThroughBox(start_offset.plane, clipBox);
                    Brep[] brs = g.Split(clippingPlane1.ToBrep(), tol);
                    Point3d ptCM = AreaMassProperties.Compute(brs[0]).Centroid;
                    Curve axis = ElementCurve;
                    double closestLen = ptCM.DistanceTo(axis.PointAtEnd); int ptrInd = 0;
                    for (int i = 1; i < brs.Length; i++)
                    {
                        ptCM = AreaMassProperties.Compute(brs[i]).Centroid;
                        double curLen = ptCM.DistanceTo(axis.PointAtEnd);
                        if (curLen < closestLen)
                        {
                            closestLen = curLen;
                            ptrInd = i;
                        }
                    }
                    g = brs[ptrInd];
                }
                if (end_offset != null)
                {
                    PlaneSurface clippingPlane1 = PlaneSurface.CreateThroughBox(end_offset.plane, clipBox);
                    Brep[] brs = g.Split(clippingPlane1.ToBrep(), tol);
                    Point3d ptCM = AreaMassProperties.Compute(brs[0]).Centroid;
                    Curve axis = ElementCurve;
                    double closestLen = ptCM.DistanceTo(axis.PointAtStart); int ptrInd = 0;
                    for (int i = 1; i < brs.Length; i++)
                    {
                        ptCM = AreaMassProperties.Compute(brs[i]).Centroid;
                        double curLen = ptCM.DistanceTo(axis.PointAtStart);
                        if (curLen < closestLen)
                        {
                            closestLen = curLen;
                            ptrInd = i;
                        }
                    }
                    g = brs[ptrInd];
                    g = g.CapPlanarHoles(RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                }
            }
            return g;
        }

        /// <summary>
        /// True when element Index + 1 can join this one in a lofted curve. It must be a non-dummy
        /// curve with a section profile, ShowAxis and Continuous off, and Fix on. It must start at
        /// this element's end node, have a property id within Host.RevisionNumber of this one, and
        /// the same section transform. Both geometric checks use agj.
        /// </summary>
        internal static bool IsCurvedContinuation(StructElem e1)
        {
            int ptr1 = e1.Index;
            int ptr2 = e1.Host.AnalysisModel.Elements.Last;
            if (ptr1 >= ptr2)
                return false;
            StructElem e2 = e1.Host.AnalysisModel.Elements[e1.Index + 1];
            if (e2 == null)
                return false;
            if (e2.mDummy)
                return false;
            if (!e2.IsCurve())
                return false;
            StructPropSec prp2 = e1.Host.AnalysisModel.PropSections[e2.propId];
            if (prp2 == null)
                return false;
            if (prp2.GetOuterProfileCurve() == null)
                return false;
            if (prp2.AnalysisFlags.ShowAxis)
                return false;
            if (prp2.AnalysisFlags.Continuous)
                return false;
            if (!prp2.AnalysisFlags.Fix)
                return false;
            if (e1.nodeIds[1] != e2.nodeIds[0])
                return false;
            if (Math.Abs(e1.propId - e2.propId) > e1.Host.RevisionNumber)
                return false;
            if (e1.mSectTransform != e2.mSectTransform)
                return false;
            Curve axis = e1.ElementCurve;
            Curve axis2 = e2.ElementCurve;
            Line l1;
            Point3d p = axis.PointAtEnd;
            if (p.DistanceTo(axis2.PointAtStart) > StructureModel.DocOptions.agj)
                return false;
            // This element's end must lie within agj of the chord from its start to the next
            // element's end. Example: (0,0,0)-(1,0,0) followed by (1,0,0)-(2,0.1,0) is off by
            // about 0.05.
            l1 = new Line(axis.PointAtStart, axis2.PointAtEnd);
            p = l1.ClosestPoint(axis.PointAtEnd, true);
            if (p.DistanceTo(axis.PointAtEnd) > StructureModel.DocOptions.agj)
                return false;
            return true;
        }

        /// <summary>
        /// The loop body returns on its first pass, so only the element at Index + 1 is ever tested.
        /// </summary>
        internal static bool IsStraightContinuation(StructElem e1, Point3d backbonePt, Vector3d v1, double backboneLen)
        {
            int ptr1 = e1.Index;
            int ptr2 = e1.Host.AnalysisModel.Elements.Last;

            for (; ptr1 < ptr2; ptr1++)
            {
                StructElem e2 = e1.Host.AnalysisModel.Elements[e1.Index + 1];
                if (e2 == null)
                    return false;
                if (e2.mDummy)
                    return false;
                if (!e2.IsCurve())
                    return false;
                StructPropSec prp2 = e1.Host.AnalysisModel.PropSections[e2.propId];
                if (prp2 == null)
                    return false;
                if (prp2.GetOuterProfileCurve() == null)
                    return false;
                if (prp2.AnalysisFlags.ShowAxis)
                    return false;
                // A different section transform leaves the loop and so returns false, like the
                // other failed checks.
                if (e1.mSectTransform != e2.mSectTransform)
                    break;
                Curve axis = e1.ElementCurve;
                Curve axis2 = e2.ElementCurve;
                if (axis2 == null)
                    return false;
                Point3d p = axis.PointAtEnd;
                // The gap between this end and the next start must be within ahf, and both
                // elements must share the same property id.
                if (p.DistanceTo(axis2.PointAtStart) > StructureModel.DocOptions.ahf)
                    return false;
                if (e1.propId != e2.propId)
                    return false;
                double len = axis2.GetLength();
                
                // s is where the next element must end if it continues the backbone: start point
                // plus direction times the length so far plus its own length. Its real end must
                // lie within ahf of s.
                Point3d s = backbonePt + v1 * (backboneLen + len);
                p = axis2.PointAtEnd;
                if (p.DistanceTo(s) > StructureModel.DocOptions.ahf)
                    return false;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Grows the bounding box by twice its size on every side, so each span becomes five times
        /// as wide. For example, X from 0 to 1 becomes -2 to 3. Clipping planes built through it
        /// cover the whole brep.
        /// </summary>
        internal BoundingBox GetClipBox(Brep a)
        {
            BoundingBox bb = a.GetBoundingBox(false);
            Vector3d v = bb.Max - bb.Min;
            v = new Vector3d(v.X * 2, v.Y * 2, v.Z * 2);
            bb = new BoundingBox(bb.Min - v, bb.Max + v);
            return bb;
        }

        /// <summary>
        /// The element's Name when set; otherwise layer key, type name and Index joined with "-".
        /// </summary>
        public override string genName()
        {
            if (!string.IsNullOrEmpty(Name))
                return Name;
            return StructureAnalysisModel.AnalysisLayerNameKey + "-" + GetTypeName() + "-" + Index.ToString();
        }

        public override string genNamePref()
        {
            return StructureAnalysisModel.AnalysisLayerNameKey + "-" + GetTypeName();
        }

        /// <summary>
        /// Replaces the element's drawn object. The old one is deleted first, even when a dummy
        /// then returns false because ahm is off. Volumes add a joined brep and areas add the Face
        /// mesh only when agh is set. Curves add the axis after mXformToCAD, rejecting null axes
        /// and axes shorter than the document tolerance. The element colour is applied after the
        /// section colour and wins.
        /// </summary>
        internal virtual bool AddToDocument(int groupIndex)
        {
            RhinoDoc.ActiveDoc.Objects.Delete(Guid, true);
            if (mDummy)
            {
                if (!StructureModel.DocOptions.ahm)
                    return false;
            }

            ObjectAttributes attr = RhinoDoc.ActiveDoc.CreateDefaultAttributes();
            attr.LayerIndex = groupIndex;
            setUserStrings(attr);

            StructPropSec p = Host.AnalysisModel.PropSections[propId];
            if (p != null && p.mColour != Color.Empty)
            {
                attr.ObjectColor = p.mColour;
                attr.ColorSource = ObjectColorSource.ColorFromObject;
            }
            if (mColour != Color.Empty)
            {
                attr.ObjectColor = mColour;
                attr.ColorSource = ObjectColorSource.ColorFromObject;
            }

            if (IsVolume())
            {
                Brep b = CreateVolumeBrep();
                if (b != null)
                {
                    b.Transform(SolviFen.SolviFen.mXformToCAD);
                    Guid = RhinoDoc.ActiveDoc.Objects.AddBrep(b, attr);
                }
            }
            else if (IsArea())
            {
                if (!StructureModel.DocOptions.agh)
                    return false;
                Mesh m = Face;
                if (m != null)
                {
                    Mesh m2 = m.DuplicateMesh();
                    Guid = RhinoDoc.ActiveDoc.Objects.AddMesh(m2, attr);
                }
                else
                {
                    ggBasic.printMessage("Failed to generate Mesh for Element with ID " + Index.ToString() + ".");
                    return false;
                }
            }
            else
            {
                Curve axis = ElementCurve;
                if (axis == null)
                {
                    ggBasic.printMessage("ID of element " + Index + " is empty, or degenerate - input definition is " + nodeIds[0] + " and " + nodeIds[1] + ".");
                    return false;
                }
                axis.Transform(SolviFen.SolviFen.mXformToCAD);
                if (axis.PointAtStart.DistanceTo(axis.PointAtEnd) < RhinoDoc.ActiveDoc.ModelAbsoluteTolerance)
                {
                    ggBasic.printMessage("ID of element " + Index + " is empty, or coincident.");
                    return false;
                }
                Guid = RhinoDoc.ActiveDoc.Objects.AddCurve(axis, attr);
            }
            return true;
        }
        /// <summary>
        /// Draws a section brep placed by the orientation transform, only for elements that are not
        /// curves and whose section has an outer profile. Other elements just return true. False
        /// only for an invalid orientation or a null brep.
        /// </summary>
        internal virtual bool AddBrepRepresentation()
        {
            if (!IsCurve())
            {
                StructPropSec p = Host.AnalysisModel.PropSections[propId];
                if (p != null && p.GetOuterProfileCurve() != null)
                {
                    Transform xfUCS = GetOrientationTransform(1);
                    if (!xfUCS.IsValid)
                        return false;
                    Brep g = p.GetBrep(cardinalPoint);
                    if (g == null)
                        return false;
                    g.Transform(xfUCS);
                    g.Transform(SolviFen.SolviFen.mXformToCAD);
                    ObjectAttributes attr = RhinoDoc.ActiveDoc.CreateDefaultAttributes();
                    attr.Name = StructureAnalysisModel.AnalysisLayerNameKey + "-" + GetTypeName() + "-" + Index.ToString() ;
                    Guid = RhinoDoc.ActiveDoc.Objects.AddBrep(g, attr);
                }
            }
            return true;

        }

        /// <summary>
        /// Mitre plane at the joint with element Index - 1 (start) or Index + 1 (end). The
        /// neighbour's axis must touch this one within the scaled document tolerance. v1 and v2 are
        /// unit tangents pointing away from the joint, one along each element.
        /// </summary>
        internal EndCut GetEndCut(bool atStart)
        {
            double tol = RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD;
            Curve axis = ElementCurve;
            Vector3d v1;
            Vector3d v2;
            Point3d p1;
            if (atStart)
            {
                StructElem e2 = Host.AnalysisModel.Elements[Index - 1];
                if (e2 == null) return null;
                Curve axis1 = e2.ElementCurve;
                p1 = axis1.PointAtEnd;
                if( p1.DistanceTo(axis.PointAtStart) > tol)
                    return null;
                v1 = axis1.TangentAtEnd * -1;
                v2 = axis.TangentAtStart;
            }
            else
            {
                if (Index >= Host.AnalysisModel.Elements.Last)
                    return null;
                StructElem e2 = Host.AnalysisModel.Elements[Index + 1];
                if (e2 == null)
                    return null;
                p1 = axis.PointAtEnd;
                Curve axis3 = e2.ElementCurve;
                if (p1.DistanceTo(axis3.PointAtStart) > tol)
                    return null;
                v1 = axis.TangentAtEnd * -1;
                v2 = axis3.TangentAtStart;
            }

            v1.Unitize();
            v2.Unitize();
            Vector3d v4 = v1 - v2;
            Vector3d v5 = v1 + v2;
            // v1 and v2 are equal when the neighbour folds straight back over this element, and
            // opposite when it runs straight on. Neither joint has a usable bisector, so no end cut
            // is produced.
            if (v4.IsTiny(tol) || v5.IsTiny(tol))
            {
                return null;
            }
            // Plane X is the bisector v1 + v2, and plane Y is v1 × v2, normal to the bend. The
            // plane's Z, their cross product, is the mitre normal used by AddExtrusion. Example:
            // previous element along +X and this one along +Y gives v1 (-1,0,0), v2 (0,1,0), v3
            // (0,0,-1) and a normal of (-1,-1,0)/√2.
            Vector3d v3 = Vector3d.CrossProduct(v1, v2);
            // Half of π minus the angle between the two tangents; a right-angle joint gives (π -
            // π/2) / 2 = π/4.
            double a = (Math.PI - Math.Acos(Vector3d.Multiply(v1, v2))) / 2;

            return new EndCut(new Plane(p1, v5, v3), a);
        }

        /// <summary>
        /// Deletes the object stored under this element's Guid. Elements sharing a merged object
        /// share that Guid.
        /// </summary>
        internal bool DeleteRepresentation()
        {
            return RhinoDoc.ActiveDoc.Objects.Delete(Guid, true);
        }

        /// <summary>
        /// The drawn object is removed only when removeHigher is set; the base deletion always
        /// runs.
        /// </summary>
        public override bool deleteObj(bool removeHigher)
        {
            if (removeHigher)
                DeleteRepresentation();
            return base.deleteObj();
        }

        /// <summary>
        /// type is left as passed here, so the caller's ObjectType stays unset unless a subclass
        /// fills it.
        /// </summary>
        internal virtual IfcStructuralCurveMemberTypeEnum GetIfcMemberType(ref string type)
        {
            return memberType;
        }
        /// <summary>
        /// Needs ifcMember to be set. A non-empty Name is copied into both its Description and
        /// Name.
        /// </summary>
        protected void setIfcAnalytic()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                ifcMember.Description = Name;
                ifcMember.Name = Name;
            }
        }

        /// <summary>
        /// Returns the cached builtElement when one exists; dummies give null. Curves become a
        /// beam, or a column when within 10° of vertical. Each uses a type cached per section index
        /// in cm and the analysis line, stretched over the merge chain when that option is on.
        /// Areas with an analytic surface member go to ToIfcWall. Otherwise a planar face becomes a
        /// slab (normal within 30° of Z) or, with four nodes, a wall.
        /// </summary>
        internal IfcBuiltElement ToIfcBuiltElement(IfcProduct host, StructureAnalysisModel.ConvertToIfcOptions op, StructureModel.TypeCache cm, List<IfcStructuralSurfaceMember.StoreyFaceSets> lst)
        {
            if (builtElement != null)
                return builtElement;
            if (mDummy)
                return null;
            DatabaseIfc m = host.Database;
            if (IsCurve())
            {
                StructPropSec p = Host.AnalysisModel.PropSections[propId];
                if (p == null)
                {
                    ggBasic.printMessage("StructElem " + Index.ToString() + " Does not reference a named section: " + Name);
                    return null;
                }
                if (!p.IsInitialised)
                    p.initSection(true);
                if (p.mIsExplicit && p.BaseProperties == null)
                    return null;
                Line l = GetAnalysisLine();
                Plane pl = OrientationPlane();
                List<StructElem> se2 = (op.MergeAdjacentCurveElements ? GetMergeChain() : new List<StructElem>() { this });
                if (se2.Count > 1)
                {
                    Line l2 = se2[0].GetAnalysisLine();
                    // Each end is replaced by the end of the first or last chain line farther from
                    // the opposite end. Example: this line (5,0,0)-(6,0,0) and first chain line
                    // (0,0,0)-(1,0,0); (0,0,0) is 6 from To and (1,0,0) is 5, so From becomes
                    // (0,0,0).
                    l.From = (l2.From.DistanceTo(l.To) > l2.To.DistanceTo(l.To) ? l2.From : l2.To);
                    l2 = se2[se2.Count - 1].GetAnalysisLine();
                    l.To = (l2.To.DistanceTo(l.From) > l2.From.DistanceTo(l.From) ? l2.To : l2.From);
                }
                if (l.Length < 0.001)
                    return null;

                Vector3d v1 = pl.ZAxis;
                IfcCardinalPointReference pos = IfcCardinalPointReference.MID;
                IfcMaterial mat = null;
                if (materialIndex > 0)
                {
                    StructMaterial s1 = Host.AnalysisModel.Materials[materialIndex];
                    if (s1 != null)
                        mat = s1.ToIfcMaterial(m, cm);
                }
                IfcMaterialProfileSet prof = p.GetMaterialProfileSet(m, Host, mat, cm);
                if (!prof.FirstMaterialProfile().Profile.GetType().IsSubclassOf(typeof(IfcProfileDef)))
                    return null;
                Vector3d v2 = l.To - l.From;
                IfcBuiltElement el = null;
                double tolAngle = 10 * Math.PI / 180;
                // IsParallelTo returns 0 only when the axis is neither parallel nor antiparallel
                // to Z within 10°, so everything else becomes a column.
                if (v2.IsParallelTo(Vector3d.ZAxis, tolAngle) == 0)
                {
                    // TOPMID is used only for a pending conversion of a horizontal member with no
                    // rotation and no orientation node; all other members keep MID.
                    if (op.IsConversionPending && v2.IsPerpendicularTo(Vector3d.ZAxis, tolAngle) && Math.Abs(RotationAngleCore) < 0.000001 && orientNode == 0)
                        pos = IfcCardinalPointReference.TOPMID;
                    IfcBeamType bt = null;
                    if(!cm.BeamTypes.TryGetValue(p.Index, out bt))
                    {
                        if (prof.mTaperEnd != null)
                        {
                            bt = new IfcBeamType(m, p.Name, IfcBeamTypeEnum.BEAM) { mTapering = prof };
                        }
                        else
                            bt = new IfcBeamType(p.Name, prof, IfcBeamTypeEnum.BEAM);
                        m.Context.AddDeclared(bt);
                        cm.BeamTypes[p.Index] = bt;
                    }
                    
                    el = new IfcBeamStandardCase(host, bt, l, v1, pos, null, new List<int>()) { Guid = Guid, Name = Name };

                }
                else
                {
                    IfcColumnType ct = null;
                    if (!cm.ColumnTypes.TryGetValue(p.Index, out ct))
                    {
                        if (prof.mTaperEnd != null)
                        {
                            ct = new IfcColumnType(m, p.Name, IfcColumnTypeEnum.COLUMN) { mTapering = prof };
                        }
                        else
                            ct = new IfcColumnType(p.Name, prof, IfcColumnTypeEnum.COLUMN);
                        m.Context.AddDeclared(ct);
                        cm.ColumnTypes[p.Index] = ct;
                    }
                    // Column lines always run from the lower end to the upper end.
                    if(l.From.Z > l.To.Z)
                        l = new Line(l.To, l.From);
                    el = new IfcColumnStandardCase(host, ct, l, v1, pos, null, new List<int>()) { Guid = Guid, Name = Name };
                }
                // A GUID stored under "GUID" in the description is reused when it parses.
                // Otherwise the element keeps the Guid given at construction. The id finally used
                // is written back into the description, so later exports keep it.
                string guidStr = FieldParser.GetOptionValue(mDescription, attributeName);
                Guid gd = Guid.NewGuid();
                if (!string.IsNullOrEmpty(guidStr) && Guid.TryParse(guidStr, out gd))
                    el.Guid = gd;

                mDescription = FieldParser.SetOptionValue(mDescription, attributeName, el.Guid.ToString());
                // For a merged chain every member points to the same built element, and each one's
                // analytic member is attached to it.
                if(se2.Count > 1)
                {
                    foreach(StructElem e in se2)
                    {
                        if (e.ifcMember != null)
                            el.AddMember(e.ifcMember);
                        e.builtElement = el;
                    }
                }
                else
                {
                    builtElement = el;
                    if (ifcMember != null)
                        el.AddMember(ifcMember);
                }

                return el;
            }
            else if(nodeIds.Length > 0)
            {
                IfcStructuralSurfaceMember bsm = ifcMember as IfcStructuralSurfaceMember;
                if (bsm != null)
                    return ToIfcWall(host, bsm, cm, lst);
                Brep brep = CreateAreaBrep();
                if (brep == null)
                    return null;
                Struct2DProp p = Host.AnalysisModel.Props2D[propId];
                if (p == null)
                    return null;
                if (p.mThickness < m.Tolerance)
                    return null;
                Plane pl;
                if (brep.Faces[0].TryGetPlane(out pl, host.Database.Tolerance))
                {
                    // IsParallelTo is non-zero for normals within 30° of Z in either direction, so
                    // floors and soffits both become slabs.
                    if (pl.Normal.IsParallelTo(Vector3d.ZAxis, Math.PI / 6) != 0)
                    {
                        IfcSlabType st = null;
                        if(!cm.SlabTypes.TryGetValue(p.Index, out st))
                        {
                            st = new IfcSlabType(m, p.Name, IfcSlabTypeEnum.FLOOR);
                            StructMaterial mat = Host.AnalysisModel.Materials[p.mMatIndex];
                            IfcMaterial mt = (mat == null ? null : mat.ToIfcMaterial(m, cm));
                            IfcMaterialLayer ml = (mt == null ? new IfcMaterialLayer(m, p.mThickness, p.Name) : new IfcMaterialLayer(mt, p.mThickness, p.Name));
                            st.MaterialSelect = new IfcMaterialLayerSet(ml, p.Name);
                            cm.SlabTypes[p.Index] = st;
                        }

                        IfcRepresentationItem.ConvertCurveOptions cco = new IfcRepresentationItem.ConvertCurveOptions(m);
                        IfcSlabStandardCase slb = new IfcSlabStandardCase(host, st, brep, -p.mThickness / 2, true, new List<Plane>(), cco, new List<int>());
                        builtElement = slb;
                        return slb;
                    }
                    else if(pl.Normal.IsPerpendicularTo(Vector3d.ZAxis, Math.PI / 6) && nodeIds.Length == 4)
                    {
                        IfcWallType st = null;
                        if (!cm.WallTypes.TryGetValue(p.Index, out st))
                        {
                            st = new IfcWallType(m, p.Name, IfcWallTypeEnum.STANDARD);
                            StructMaterial mat = Host.AnalysisModel.Materials[p.mMatIndex];
                            IfcMaterial mt = (mat == null ? null : mat.ToIfcMaterial(m, cm));
                            IfcMaterialLayer ml = (mt == null ? new IfcMaterialLayer(m, p.mThickness, p.Name) : new IfcMaterialLayer(mt, p.mThickness, p.Name));
                            st.MaterialSelect = new IfcMaterialLayerSet(ml, p.Name);
                            cm.WallTypes[p.Index] = st;
                        }

                        // The base line is the edge with the lowest midpoint, and the height is
                        // the length of an edge next to it. Example: (0,0,3), (0,0,0), (4,0,0),
                        // (4,0,3) picks edge 1→2 from (0,0,0) to (4,0,0). The height is then 3,
                        // the length of edge 2→3.
                        List<Point3d> pts = nodeIds.ToList().ConvertAll(GetNodePosition);
                        
                        Line l = new Line(pts[3], pts[0]);
                        double dist = pts[1].DistanceTo(pts[0]);
                        Point3d lMid = l.PointAt(0.5);
                        for(int i=0; i<3; i++)
                        {
                            Line l2 = new Line(pts[i], pts[i + 1]);
                            Point3d midMid = l2.PointAt(0.5);
                            if (midMid.Z < lMid.Z)
                            {
                                lMid = midMid;
                                l = l2;
                                dist = i == 2 ? pts[1].DistanceTo(pts[2]) : pts[i + 2].DistanceTo(pts[i + 1]);
                            }
                        }
                        builtElement = new IfcWallStandardCase(host, st, l, dist, -p.mThickness / 2, true, new List<Plane>() { });
                        return builtElement;
                    }
                }
            }
            return null;
        }

        private StructNode GetNode(int i)
        {
            return Host.AnalysisModel.Nodes[i];
        }

        /// <summary>
        /// Used by ConvertAll; a null node lookup throws here.
        /// </summary>
        private Point3d GetNodePosition(int i)
        {
            return Host.AnalysisModel.Nodes[i].RawPoint;
        }

        internal virtual IfcRepresentationItem GetIfcRepresentation(DatabaseIfc a, List<IfcStyleAssignmentSelect> b)
        {
            return null;  
        }

        /// <summary>
        /// Relies on the node's ifcConnection already being set, which the node conversion must do
        /// first.
        /// </summary>
        private IfcVertexPoint GetVertexPoint(int i)
        {
            return Host.AnalysisModel.Nodes[i].ifcConnection.Vertex;
        }

        /// <summary>
        /// Dummies are skipped only when IgnoreDummyElements is set. Curves need two distinct,
        /// non-null nodes. End releases become boundary conditions and localAxes[0] and [1] become
        /// eccentricities. The axis reference is the orientation plane's Z, or global Z when the
        /// plane is invalid. Areas and volumes use vertex points of ids above zero, so {3,4,5,0}
        /// gives a triangle.
        /// </summary>
        internal virtual IfcStructuralMember ToIfcStructuralMember(IfcStructuralAnalysisModel model, StructureAnalysisModel.ConvertToIfcOptions op, StructureModel.TypeCache cache)
        {
            if(mDummy)
            {
                if (op.IgnoreDummyElements)
                    return null;
            }
            if (IsCurve())
            {
                if (nodeIds[0] == nodeIds[1])
                {
                    ggBasic.printMessage("Structural Element " + Index.ToString() + " has same start and end node " + ToString());
                    return null;
                }
                StructNode nd1 = Host.AnalysisModel.Nodes[nodeIds[0]];
                StructNode nd2 = Host.AnalysisModel.Nodes[nodeIds[1]];
                if (nd1 == null || nd2 == null)
                    return null;
                StructPropSec p = Host.AnalysisModel.PropSections[propId];
                Line l = GetAnalysisLine();

                Plane pl = OrientationPlane();

                string type = "";
                IfcBoundaryNodeCondition act1 = null, act2 = null;
                if (releases != null)
                {
                    act1 = model.Database.Factory.BoundaryNodeCondition(releases[0], model.Database);
                    act2 = model.Database.Factory.BoundaryNodeCondition(releases[1], model.Database);

                }
                IfcStructuralCurveMember.ExtremityAttributes att1 = new IfcStructuralCurveMember.ExtremityAttributes() { BoundaryCondition = act1 };
                IfcStructuralCurveMember.ExtremityAttributes att2 = new IfcStructuralCurveMember.ExtremityAttributes() { BoundaryCondition = act2 };
                if (localAxes != null)
                {
                    Vector3d v2 = localAxes[0];
                    att1.Eccentricity = Tuple.Create(v2.X, v2.Y, v2.Z);
                    v2 = localAxes[1];
                    att2.Eccentricity = Tuple.Create(v2.X, v2.Y, v2.Z);
                }
                IfcMaterial mat = null;
                if (materialIndex > 0)
                {
                    StructMaterial s1 = Host.AnalysisModel.Materials[materialIndex];
                    if (s1 != null)
                        mat = s1.ToIfcMaterial(model.Database, cache);
                }
                IfcMaterialProfileSet prof = null;
                if (p != null)
                    prof = p.GetMaterialProfileSet(model.Database, Host, mat, cache);
                Vector3d v1 = (pl.IsValid ? pl.ZAxis : Vector3d.ZAxis);
                IfcStructuralCurveMember bsc = new IfcStructuralCurveMember(model, nd1.ifcConnection, att1, nd2.ifcConnection, att2, prof == null ? null : prof.MaterialProfiles[0], v1, Index);
                ifcMember = bsc;
                bsc.PredefinedType = GetIfcMemberType(ref type);
                if (!string.IsNullOrEmpty(type))
                    bsc.ObjectType = type;
                // Links to a built element made earlier. When the built element comes later,
                // ToIfcBuiltElement attaches this member instead.
                if (builtElement != null)
                    builtElement.AddMember(ifcMember);
                setIfcAnalytic();
                return bsc;
            }
            else
            {
                List<IfcVertexPoint> vps = nodeIds.Where(va => va > 0).Select(GetVertexPoint).ToList();
                return ToIfcSurfaceMember(model, vps, cache);
            }
        }

        /// <summary>
        /// Builds an IFC shell face from the given vertex points. A LOAD property gives null. The
        /// element's material is used first, then the property's when its index is above zero.
        /// </summary>
        internal IfcStructuralSurfaceMember ToIfcSurfaceMember(IfcStructuralAnalysisModel model, List<IfcVertexPoint> pts, StructureModel.TypeCache cm)
        {
            List<int> shellPos = new List<int>();

            StructMaterial mat = null;
            if (materialIndex > 0)
            {
                mat = Host.AnalysisModel.Materials[materialIndex];
            }
            double thk = thickness;
            double tol = 0.000001;
            IfcFace fc = new IfcFace( pts, shellPos);
            Struct2DProp p = Host.AnalysisModel.Props2D[propId];
            if (p != null)
            {
                if (p.mType == Struct2DProp.PROP2DTYPE.LOAD)
                    return null;
                if(mat == null && p.mMatIndex > 0)
                    mat = Host.AnalysisModel.Materials[p.mMatIndex];
                // Thickness is taken from the element first, then from the property's mAnalysisThickness, then
                // from the property's thickness, whichever is first above 1e-6.
                if (thk < tol)
                    thk = p.mAnalysisThickness;
                if (thk < tol)
                    thk = p.mThickness;
            }
            IfcMaterial im = null;
            if(mat != null)
                im = mat.ToIfcMaterial(model.Database, cm);
            IfcStructuralSurfaceMember bsm = new IfcStructuralSurfaceMember(model, fc, IfcStructuralSurfaceMemberTypeEnum.SHELL, thk, im, Index, shellPos) { Guid = Guid };
            ifcMember = bsm;
            setIfcAnalytic();
            return bsm;
        }

        /// <summary>
        /// Turns an analytic surface into physical data. Faces within 5° of horizontal go into
        /// storey face sets keyed by propId. Vertical faces with one closed four-corner boundary
        /// become walls attached to bsm. Load properties, thickness below the database tolerance,
        /// no faces or a non-planar boundary give null. Every path returns null.
        /// </summary>
        internal IfcBuiltElement ToIfcWall(IfcProduct host, IfcStructuralSurfaceMember bsm, StructureModel.TypeCache cm, List<IfcStructuralSurfaceMember.StoreyFaceSets> lst)
        {
            Struct2DProp pr = Host.AnalysisModel.Props2D[propId];
            Struct2dPropLoad pr2 = pr as Struct2dPropLoad;
            double tol = host.Database.Tolerance;
            if (pr2 != null)
                return null;
            if (pr != null && pr.mThickness < tol)
                return null;
            bool vert = false;

            List<IfcFace> fcs = bsm.Representation.Extract<IfcFace>();
            if (fcs.Count == 0)
                return null;
            Curve c = fcs[0].OuterBound.Bound.ToCurve(tol);
            Plane pl = Plane.Unset;
            if (!c.TryGetPlane(out pl, 0.001 * host.Database.ScaleSI))
                return null;
            bool horz = pl.Normal.IsParallelTo(Vector3d.ZAxis, 5 * Math.PI / 180) != 0;
            vert = pl.Normal.IsPerpendicularTo(Vector3d.ZAxis, 5 * Math.PI / 180);
            double elev = pl.Origin.Z;
            if(horz)
            {
                foreach (IfcFace fc in fcs)
                {
                    // Walks lst in order and keeps the last storey whose elevation is at most elev
                    // + 1. With storeys at 0, 3 and 6, a face at 3.5 goes to 3, and so does a face
                    // at 2.5.
                    IfcStructuralSurfaceMember.StoreyFaceSets st = lst[0];
                    for (int i = 1; i < lst.Count; i++)
                    {
                        if (lst[i].Storey.Elevation > elev + 1)
                            break;
                        st = lst[i];
                    }

                    if (!st.AboveFaceSets.ContainsKey(propId))
                        st.AboveFaceSets.Add(propId, new IfcConnectedFaceSet(new List<IfcFace>() { fc }));
                    else
                        st.AboveFaceSets[propId].CfsFaces.Add(fc);
                }
            }
            else if(vert)
            {
                foreach (IfcFace fc in fcs)
                {
                    var b = fc.Bounds;
                    if (b.Count == 1)
                    {
                        var p = b.First().Bound.Polyline(tol);
                        if (p.Count == 5)
                        {
                            Point3d pt1 = p[0];
                            Point3d pt2 = p[1];
                            Point3d pt3 = p[2];
                            // The base edge is the lower of the two bottom edges and len the
                            // vertical rise. Example: (0,0,0), (4,0,0), (4,0,3), (0,0,3) keeps
                            // base (0,0,0)-(4,0,0) with len 3. If the third corner is below the
                            // first, the base moves to edge 1→2 or 2→3, whichever starts lower.
                            double len = pt3.Z - pt1.Z;
                            if (pt3.Z < pt1.Z)
                            {
                                len = pt1.Z - pt3.Z;
                                if (pt2.Z < p[3].Z)
                                {
                                    pt1 = pt2;
                                    pt2 = pt3;
                                }
                                else
                                {
                                    pt1 = pt3;
                                    pt2 = p[3];
                                }
                            }
                            else
                            {
                                if (p[3].Z < pt2.Z)
                                {
                                    len = pt2.Z - p[3].Z;
                                    pt2 = pt1;
                                    pt1 = p[3];
                                }
                            }
                            // Wall types are cached per property index; a property with no
                            // material layer ends the whole call with null.
                            IfcWallType st = null;
                            if (!cm.WallTypes.TryGetValue(pr.Index, out st))
                            {
                                IfcMaterialLayer ml = pr.getMaterialLayer(host.Database, cm);
                                if (ml == null)
                                    return null;
                                st = new IfcWallType(pr.Name, new IfcMaterialLayerSet(ml, ""), IfcWallTypeEnum.STANDARD);
                                cm.WallTypes[pr.Index] = st;
                            }
                            IfcWallStandardCase wsc = new IfcWallStandardCase(host, st, new Line(pt1, pt2), len, -pr.mThickness / 2, true, null);
                            wsc.AddMember(bsm);
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Attributes applied to a curve element by setAtts: releases and offsets for each end,
        /// plus a global-offset switch.
        /// </summary>
        public class StructCurveElemAtts : StructObj.StructAtts
        {
            internal double coincidenceTolerance;
            public bool GlobalOffset { get { return globalOffset; } set { globalOffset = value; } }

            internal StructElementRelease releaseA = new StructElementRelease();
            internal StructElementRelease releaseB = new StructElementRelease();
            internal Vector3d offsetA = Vector3d.Zero;
            internal Vector3d offsetB = Vector3d.Zero;
            private bool globalOffset = true;
            public int mLowNodeID = 1;
            // Id of the element's drawn object, given to the new element.
            public Guid mGlobalID = Guid.Empty;

            /// <summary>
            /// Copies field by field. The release objects are shared with atts, not duplicated.
            /// </summary>
            public StructCurveElemAtts(StructCurveElemAtts atts) : base(atts)
            {
                mGlobalID = atts.mGlobalID;
                releaseA = atts.releaseA;
                releaseB = atts.releaseB;
                offsetA = atts.offsetA;
                offsetB = atts.offsetB;
                GlobalOffset = atts.GlobalOffset;
                mLowNodeID = atts.mLowNodeID;
                coincidenceTolerance = atts.coincidenceTolerance;
            }

            public StructCurveElemAtts()
            {
            }

            /// <summary>
            /// The releases are stored as given, so a null rA or rB later makes setAtts use a new
            /// default release for that end.
            /// </summary>
            public StructCurveElemAtts(int lowID, string name, Color col, bool dummy, int lowNodeID, StructElementRelease rA, StructElementRelease rB
                , Vector3d offA, Vector3d offB, double coincTol) : base(lowID, name, 0, col, dummy)
            {
                mLowNodeID = lowNodeID;
               
                releaseA = rA;
                releaseB = rB;
                offsetA = offA;
                offsetB = offB;
                coincidenceTolerance = coincTol;
            }
        }

        /// <summary>
        /// Attributes for area and other finite elements; ApplyTo writes them onto an element.
        /// </summary>
        public class StructFiniteElemAtts : StructObj.StructAtts
        {
            internal StructElementRelease[] releases;
            internal Vector3d[] offsets;
            public double mCoincTol;
            public double mAngle;
            internal bool quadraticElems = false;
            public int mLowNodeID = 1;

            public StructFiniteElemAtts()
            {
            }
            
            public StructFiniteElemAtts(int lowID, string name, int group, Color col, bool dummy, int lowNodeID, StructElementRelease[] releases, Vector3d[] offsets, double coincTol, double angle) : base(lowID, name, group, col, dummy)
            {
                mLowNodeID = lowNodeID;
                this.releases = releases;
                this.offsets = offsets;
                mCoincTol = coincTol;
                mAngle = angle;
            }

            public StructFiniteElemAtts(int lowID, string name, int group, Color col, bool dummy, int lowNodeID, StructElementRelease[] releases, Vector3d[] offsets, double coincTol, double angle, bool quadraticElems) : base(lowID, name, group, col, dummy)
            {
                mLowNodeID = lowNodeID;
                this.releases = releases;
                this.offsets = offsets;
                mCoincTol = coincTol;
                mAngle = angle;
                this.quadraticElems = quadraticElems;
            }

            /// <summary>
            /// Resizes localAxes to nodeCount, filling positions beyond the given offsets with zero
            /// vectors. Example: nodeCount 4 and two offsets give {o0, o1, 0, 0}. Releases are
            /// stored as the same array. Name is copied even when empty, unlike setAtts.
            /// </summary>
            internal void ApplyTo(StructElem m)
            {
                if (offsets != null)
                {
                    m.localAxes = new Vector3d[m.nodeCount];
                    for (int i = 0; i < m.nodeCount; i++)
                        m.localAxes[i] = (i >= offsets.Length ? Vector3d.Zero : offsets[i]);
                }
                if (releases != null)
                    m.releases = releases;
                m.mColour = mColour;
                m.Name = Name;
            }
        }

        /// <summary>
        /// A mitre at one end of a member: a plane through the joint and half the supplement of the
        /// joint angle, in radians, as produced by GetEndCut.
        /// </summary>
        internal class EndCut
        {
            internal Plane plane;
            internal double angle;
            internal EndCut(Plane p, double a)
            {
                plane = p;
                angle = a;
            }
        }

        /// <summary>
        /// Parses and prints one signed axis. The match is case-insensitive, and ToString writes
        /// lower case, so its output parses back. Unrecognised text stays NA, which prints as "n".
        /// </summary>
        public class OrientationAxis
        {
            public enum AXIS { X, Y, Z, NEGX, NEGY, NEGZ, NA};
            internal AXIS mAxis = AXIS.NA;
            internal OrientationAxis(string str)
            {
                if (String.Compare("x", str, true) == 0)
                    this.mAxis = AXIS.X;
                if (String.Compare("y", str, true) == 0)
                    this.mAxis = AXIS.Y;
                if (String.Compare("z", str, true) == 0)
                    this.mAxis = AXIS.Z;
                if (String.Compare("-x", str, true) == 0)
                    this.mAxis = AXIS.NEGX;
                if (String.Compare("-y", str, true) == 0)
                    this.mAxis = AXIS.NEGY;
                if (String.Compare("-z", str, true) == 0)
                    this.mAxis = AXIS.NEGZ;
            }
            public override string ToString()
            {
                switch (mAxis)
                {
                    case AXIS.X: return "x";
                    case AXIS.Y: return "y";
                    case AXIS.Z: return "z";
                    case AXIS.NEGX: return "-x";
                    case AXIS.NEGY: return "-y";
                    case AXIS.NEGZ: return "-z";
                }
                return "n";
            }
        }

        internal class NameGroup
        {
            internal string key;
            internal List<string> values;
            internal List<string> extras;
            internal NameGroup(string mat)
            {
                key = mat;
            }
        }

        /// <summary>
        /// A profile index with two lists that start empty.
        /// </summary>
        internal class ProfileSamples
        {
            internal int index;
            internal List<double> positions = new List<double>();
            internal List<double> weights = new List<double>();
            internal ProfileSamples(int lp)
            {
                index = lp;
            }
        }

        /// <summary>
        /// CURVE is 0 and therefore the default for new elements.
        /// </summary>
        public enum ELEMTYPE { CURVE = 0, AREA = 1, VOLUME = 2, MASS = 3 }

        protected enum POS { CENT = 0, ABOV = 1, BELO = 2 }

        /// <summary>
        /// Search modes for CollectChain: End searches both ends and includes the element itself,
        /// Start searches past the end node only, and None past the start node only.
        /// </summary>
        internal enum MergeMode { None = 0, Start = 1, End = 2 }
    }
}
