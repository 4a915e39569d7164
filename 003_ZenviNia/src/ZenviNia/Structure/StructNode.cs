/*
 * Represents an analysis node: a point held in analysis units, its restraint and spring support,
 * and the elements attached to it, kept in step with a point object in the active Rhino document.
 * Point converts between CAD and analysis scale, while RawPoint stores the analysis value and
 * moves any matching Rhino point by the difference. WriteToRhinoDoc replaces the document point,
 * deleteObj clears the node's flag in the host model, and ToIfc turns restraint and support into
 * an IFC boundary condition on a structural point connection. Lines of the form "NODE id x y z"
 * are read by FromFieldsScaled and written by ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;

using ZenviNia.Ifc;
using System.Drawing;
using ZenviNia.Structure.Elements;

namespace ZenviNia.Structure
{
    [Serializable()]
    public class StructNode : StructMergeableGeometry, IStructNode
    {
        internal StructNodeRestraint nodeRestraint = null;
        internal StructNodeSupport nodeSupport = null;
        internal int springProp;
        internal int constraintAxis = 0;
        internal int constraintGroup;
        internal bool mMerge;
        internal bool isInDocument = false;
        internal virtual bool IsExcluded { get { return false; } }
        /// <summary>
        /// Position in analysis units. The copy constructor sets it directly, which skips moving
        /// the Rhino object that the RawPoint setter would move.
        /// </summary>
        protected Point3d mPt;
        /// <summary>
        /// Indices into the host model's Elements list. AddElementIndex keeps them free of
        /// duplicates, and FindAttachedElement walks them in order.
        /// </summary>
        internal List<int> elementIndices = new List<int>();
        internal List<int> memberIndices = new List<int>();
        internal IfcStructuralPointConnection ifcConnection;

        /// <summary>
        /// Returns the first EdgeLine in the elements set for which ConnectsToNode(p) holds,
        /// skipping null entries. When several match, HashSet enumeration order decides which one
        /// is returned.
        /// </summary>
        internal EdgeLine FindElementById(int p) { foreach (EdgeLine hbr in elements) if (hbr != null && hbr.ConnectsToNode(p)) return hbr; return null; }
        internal bool AddElement(EdgeLine hbr) { return elements.Add(hbr); }
        internal bool RemoveElement(EdgeLine hbr) { return elements.Remove(hbr); }
        /// <summary>
        /// Because this is a set, AddElement returns false for an EdgeLine already present and
        /// RemoveElement returns false for one that is absent.
        /// </summary>
        internal HashSet<EdgeLine> elements = new HashSet<EdgeLine>();
        internal StructNode(IStructNode hbr) : base(hbr) { Point = hbr.Point; }
        /// <summary>
        /// Point is in CAD units and RawPoint in analysis units. Reading multiplies by mScaleToCAD;
        /// writing multiplies by mScaleFromCAD and then goes through the RawPoint setter.
        /// </summary>
        public Point3d Point { get { return RawPoint * ZenviNia.SolviFen.SolviFen.mScaleToCAD; } set { RawPoint = value * ZenviNia.SolviFen.SolviFen.mScaleFromCAD; } }

        internal virtual Point3d RawPoint
        {
            get { return mPt; }
            set
            {
                mPt = value;
                // Needs an active Rhino document. The Rhino point is mapped back with
                // mXformFromCAD, and the offset from it to the new value is scaled to CAD and
                // applied as a translation, so the document point moves rather than being
                // recreated. When no PointObject has this Guid, only mPt changes.
                RhinoObject ro = RhinoDoc.ActiveDoc.Objects.Find(Guid);
                if (ro is PointObject)
                {
                    Point3d ptOld = ((PointObject)ro).PointGeometry.Location;
                    ptOld.Transform(ZenviNia.SolviFen.SolviFen.mXformFromCAD);
                    Transform xForm = Transform.Translation((RawPoint - ptOld) * ZenviNia.SolviFen.SolviFen.mScaleToCAD);
                    RhinoDoc.ActiveDoc.Objects.Transform(Guid, xForm, true);
                }
            }
        }
        public StructNodeRestraint Restraint { get { return nodeRestraint;} set { nodeRestraint = value; } }
        public StructNodeSupport Support { get { return nodeSupport; } set { nodeSupport = value; } }
        internal StructNode(StructNode b) : base(b)
        {
            // Restraint and support are taken through Duplicate() rather than by sharing the
            // source node's references.
            mPt = b.mPt;
            if (b.nodeRestraint != null)
                nodeRestraint = b.nodeRestraint.Duplicate();
            if (b.nodeSupport != null)
                nodeSupport = b.nodeSupport.Duplicate();
        }
        public StructNode()
        { }
        /// <summary>
        /// Assigning through RawPoint also runs the Rhino document lookup in its setter.
        /// </summary>
        internal StructNode(int ID, Point3d node) : base(ID) { RawPoint = new Point3d(node.X, node.Y, node.Z); }
        internal StructNode(int ID, string name, Point3d node) : this(ID, node) { Name = name; }
        internal StructNode(int ID) : this(ID, new Point3d()) { }
        internal StructNode(int ID, Point3d node, int ConstraintAxisVal, StructNodeRestraint restraint, StructNodeSupport support)
        {
            // Sets Index directly rather than through a base constructor taking the id. Restraint
            // and support are duplicated only when they are given.
            Index = ID; RawPoint = node;
            if (restraint != null)
                nodeRestraint = restraint.Duplicate();
            if (support != null)
                nodeSupport = support.Duplicate();
            constraintAxis = ConstraintAxisVal;
        }
        internal void ApplyAttributes(StructNodeAttributes nodeAttr)
        {
            // A null attribute set changes nothing. Name, restraint, spring and support are
            // overwritten only when supplied (non-empty name, non-null objects, spring above 0),
            // whereas colour and constraint axis are always replaced.
            if (nodeAttr == null)
                return;
            if (!string.IsNullOrEmpty(nodeAttr.Name))
            {
                Name = nodeAttr.Name.Replace('_', ' ');
                Name = Name.Replace('Y', ' ');
            }
            if (nodeAttr.Restraint != null)
                nodeRestraint = nodeAttr.Restraint.Duplicate();
            if (nodeAttr.SpringProp > 0)
                springProp = nodeAttr.SpringProp;
            if (nodeAttr.SupportStiffness != null)
                nodeSupport = nodeAttr.SupportStiffness.Duplicate();
            mColour = nodeAttr.Color;
            constraintAxis = nodeAttr.ConstraintAxis;
        }
        new internal static StructNode Parse(StructureAnalysisModel m, string str) { return FromFields(m, getFields(str)); }
        internal static StructNode FromFields(StructureAnalysisModel m, List<string> str) { return FromFieldsScaled(m, str, 1, 1); }
        internal static StructNode FromFieldsScaled(StructureAnalysisModel m, List<string> str, double factor, double factor2)
        {
            if (str == null) return null;
            // Compares str[0] itself with NODE, ignoring case, and any other first field returns
            // null. For the fields NODE 5 1.0 2.0 3.0 with factor 2, the node gets index 5 and
            // RawPoint (2, 4, 6).
            if (string.Compare(str[0], "NODE", true) != 0)
                return null;
            StructNode n = new StructNode(int.Parse(str[1]));
            // Coordinates are parsed with ggBasic.ci. int.Parse and double.Parse throw on
            // malformed or missing fields.
            n.RawPoint = new Point3d(double.Parse(str[2], ggBasic.ci) * factor, double.Parse(str[3], ggBasic.ci) * factor, double.Parse(str[4], ggBasic.ci) * factor);
            return n;
        }

        /// <summary>
        /// Writes the same NODE id x y z layout that FromFieldsScaled reads, in analysis units with
        /// ggBasic.ci formatting, so reading it back with a factor of 1 restores the point.
        /// </summary>
        public override string ToString()  { return "NODE" + " " + Index.ToString() + " " + RawPoint.X.ToString(ggBasic.ci) + " " + RawPoint.Y.ToString(ggBasic.ci) + " " + RawPoint.Z.ToString(ggBasic.ci); }

        protected string restraintToString()
        {
            // Six YES/NO words in X, Y, Z, XX, YY, ZZ order, or an empty string when there is no
            // restraint.
            if (nodeRestraint != null) return (nodeRestraint.X ? "YES" : "NO") + " " + (nodeRestraint.Y ? "YES" : "NO") + " " + (nodeRestraint.Z ? "YES" : "NO") + " " + (nodeRestraint.XX ? "YES" : "NO") + " " + (nodeRestraint.YY ? "YES" : "NO") + " " + (nodeRestraint.ZZ ? "YES" : "NO");
            return "";
        }

        protected string supportToString()
        {
            // Six stiffness numbers in X, Y, Z, XX, YY, ZZ order formatted with ggBasic.ci, or an
            // empty string when there is no support.
            if (nodeSupport != null) return nodeSupport.X.ToString(ggBasic.ci) + " " + nodeSupport.Y.ToString(ggBasic.ci) + " " + nodeSupport.Z.ToString(ggBasic.ci) + " " + nodeSupport.XX.ToString(ggBasic.ci) + " " + nodeSupport.YY.ToString(ggBasic.ci) + " " + nodeSupport.ZZ.ToString(ggBasic.ci);
            return "";
        }



        /// <summary>
        /// An explicit Name wins. Otherwise the name is the analysis layer key followed by "node-"
        /// and the index, e.g. "node-12" after the key.
        /// </summary>
        public override string genName() { if (!string.IsNullOrEmpty(Name)) return Name; return StructureAnalysisModel.AnalysisLayerNameKey + "node-" + Index.ToString(); }
        public override string genNamePref() { return StructureAnalysisModel.AnalysisLayerNameKey + "node"; }

        internal virtual bool WriteToRhinoDoc(RhinoDoc doc)
        {
            // Deleting any earlier object with this Guid first keeps one Rhino point per node. The
            // Guid is then replaced by that of the newly added point.
            RhinoObject ro = doc.Objects.Find(Guid);
            if (ro != null)
                doc.Objects.Delete(ro.Id, true);

            Point3d pt = RawPoint;
            // RawPoint holds analysis coordinates, and mXformToCAD maps them into the document.
            pt.Transform(ZenviNia.SolviFen.SolviFen.mXformToCAD);
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            attr.LayerIndex = StructureModel.Exporter.NodeLayer.LayerIndex;

            // An Empty colour leaves the layer colour in effect.
            if (mColour != System.Drawing.Color.Empty)
            {
                attr.ColorSource = ObjectColorSource.ColorFromObject;
                attr.ObjectColor = mColour;
            }
            setUserStrings(attr);
            attr.SetUserString(StructObj.ObjectTypeKey, "Struct");

            Guid = doc.Objects.AddPoint(pt, attr);
            isInDocument = true;
            return true;
        }

        public override bool deleteObj(bool removeHigher)
        {
            // Clears this node's flag in the host analysis model before the base deletion runs.
            // Without a Host, only the base deletion runs.
            if (Host != null)
                Host.AnalysisModel.SetNodeFlagById(Index, false);
            return base.deleteObj(removeHigher);
        }
        public override bool deleteObj()
        {
            if (Host != null)
                Host.AnalysisModel.SetNodeFlagById(Index, false);
            return base.deleteObj();
        }

        /// <summary>
        /// Six 0/1 flags in X, Y, Z, XX, YY, ZZ order, each followed by a space, e.g. "1 1 1 0 0 0
        /// " for fixed translations only.
        /// </summary>
        private string analysisString(StructNodeRestraint r) { return (r.X ? "1 " : "0 ") + (r.Y ? "1 " : "0 ") + (r.Z ? "1 " : "0 ") + (r.XX ? "1 " : "0 ") + (r.YY ? "1 " : "0 ") + (r.ZZ ? "1" : "0") + " "; }
        internal bool HasRestraint()
        {
            if (nodeRestraint == null)
                return false;
            // Only the three translations count, so a node restrained only in rotation returns
            // false.
            return nodeRestraint.X || nodeRestraint.Y || nodeRestraint.Z;
        }

        internal bool AddElementIndex(int nBar)
        {
            // Duplicates are refused with false, so each element index is listed once.
            if (elementIndices.Contains(nBar))
                return false;
            elementIndices.Add(nBar);
            return true;
        }

        internal bool RemoveElementIndex(int nBar)
        {
            return elementIndices.Remove(nBar);
        }

        internal IfcStructuralPointConnection ToIfc(IfcStructuralAnalysisModel sam, StructureAnalysisModel.ConvertToIfcOptions opts, List<int> contributingResults)
        {
            DatabaseIfc db = sam.Database;
            IfcBoundaryNodeCondition bnc = null;

            // A restraint with every flag false adds no condition. Each true flag becomes a fixed
            // boolean stiffness on that axis, and the condition takes the node's Name.
            if(nodeRestraint != null && (nodeRestraint.X || nodeRestraint.Y || nodeRestraint.Z || nodeRestraint.XX || nodeRestraint.YY || nodeRestraint.ZZ))
            {
				bnc = new IfcBoundaryNodeCondition(db) { Name = Name };
				if(nodeRestraint.X)
					bnc.TranslationalStiffnessX = new IfcTranslationalStiffnessSelect(nodeRestraint.X);
				if(nodeRestraint.Y)
					bnc.TranslationalStiffnessY = new IfcTranslationalStiffnessSelect(nodeRestraint.Y);
				if(nodeRestraint.Z)
					bnc.TranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(nodeRestraint.Z);
				if(nodeRestraint.XX)
					bnc.RotationalStiffnessX = new IfcRotationalStiffnessSelect(nodeRestraint.XX);
				if(nodeRestraint.YY)
					bnc.RotationalStiffnessY = new IfcRotationalStiffnessSelect(nodeRestraint.YY);
				if(nodeRestraint.ZZ)
					bnc.RotationalStiffnessZ = new IfcRotationalStiffnessSelect(nodeRestraint.ZZ);
            }
			// Support stiffness fills only the axes the restraint left empty, and only when its
			// magnitude exceeds 1e-9. For restraint X true and support X = 1000, Y = 500, the X
			// axis stays fixed and Y gets a linear stiffness of 500.
			if(nodeSupport != null)
			{
				if(bnc == null)
					bnc = new IfcBoundaryNodeCondition(db);
				if(Math.Abs(nodeSupport.X) > 1e-9 && bnc.mTranslationalStiffnessX == null)
					bnc.TranslationalStiffnessX = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(nodeSupport.X));
				if(Math.Abs(nodeSupport.Y) > 1e-9 && bnc.mTranslationalStiffnessY == null)
					bnc.TranslationalStiffnessY = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(nodeSupport.Y));
				if(Math.Abs(nodeSupport.Z) > 1e-9 && bnc.mTranslationalStiffnessZ == null)
					bnc.TranslationalStiffnessZ = new IfcTranslationalStiffnessSelect(new IfcLinearStiffnessMeasure(nodeSupport.Z));
				if(Math.Abs(nodeSupport.XX) > 1e-9 && bnc.RotationalStiffnessX == null)
					bnc.RotationalStiffnessX = new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(nodeSupport.XX));
				if(Math.Abs(nodeSupport.YY) > 1e-9 && bnc.RotationalStiffnessY == null)
					bnc.RotationalStiffnessY = new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(nodeSupport.YY));
				if(Math.Abs(nodeSupport.ZZ) > 1e-9 && bnc.RotationalStiffnessZ == null)
					bnc.RotationalStiffnessZ = new IfcRotationalStiffnessSelect(new IfcRotationalStiffnessMeasure(nodeSupport.ZZ));
			}
		        
            Point3d pt = RawPoint;
            // The IFC vertex uses RawPoint, so its coordinates stay in analysis units. Index is
            // used both as the connection id and as its Description, and the connection is kept in
            // ifcConnection as well as returned.
            ifcConnection = new IfcStructuralPointConnection(sam, new IfcVertexPoint(db, pt, contributingResults), Index, contributingResults) { Guid = Guid, Name = Name, Description = Index.ToString(), AppliedCondition = bnc };
            return ifcConnection;
        }

        /// <summary>
        /// Returns the first element, in elementIndices order, whose ContainsNode(caseId) is true, or null.
        /// This needs a Host, and each index must be valid in mElement.
        /// </summary>
        internal ZenviNia.Structure.Elements.StructElem FindAttachedElement(int caseId)
        {
            foreach (int el in elementIndices)
            {
                ZenviNia.Structure.Elements.StructElem elem = Host.AnalysisModel.Elements[el];
                if (elem != null && elem.ContainsNode(caseId))
                    return elem;
            }
            return null;
        }
    }
}
