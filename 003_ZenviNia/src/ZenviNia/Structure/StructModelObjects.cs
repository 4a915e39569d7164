using System;
using System.Collections.Generic;
using System.IO;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using ZenviNia.Geometry;
using ZenviNia.Structure.Props;

namespace ZenviNia.DSTV
{
    public enum ElementTypeEnum { BEAM }
}

namespace ZenviNia.Structure
{
    // Base of the model objects that sit at shared positions (nodes, lines, areas) and may be merged when they coincide.
    [Serializable()]
    public class StructMergeableGeometry : StructObj
    {
        internal string Reference = "";
        public StructMergeableGeometry() { }
        internal StructMergeableGeometry(int id) : base(id) { }
        internal StructMergeableGeometry(IStructObj o) : base(o.Index) { }
        internal StructMergeableGeometry(StructMergeableGeometry g) : base(g) { Reference = g.Reference; }
    }

    // Fixity of the six degrees of freedom of a node, in the order X Y Z XX YY ZZ.
    [Serializable()]
    public class StructNodeRestraint
    {
        public bool X, Y, Z, XX, YY, ZZ;
        public StructNodeRestraint() { }
        public StructNodeRestraint(bool x, bool y, bool z, bool xx, bool yy, bool zz) { X = x; Y = y; Z = z; XX = xx; YY = yy; ZZ = zz; }
        public StructNodeRestraint Duplicate() { return new StructNodeRestraint(X, Y, Z, XX, YY, ZZ); }
        // Six letters, R for restrained and F for free, e.g. "RRRFFF" for a pin.
        public override string ToString() { return (X ? "R" : "F") + (Y ? "R" : "F") + (Z ? "R" : "F") + (XX ? "R" : "F") + (YY ? "R" : "F") + (ZZ ? "R" : "F"); }
    }

    // Spring stiffness of a node support in the order X Y Z XX YY ZZ.
    [Serializable()]
    public class StructNodeSupport
    {
        public double X, Y, Z, XX, YY, ZZ;
        public StructNodeSupport() { }
        public StructNodeSupport(double x, double y, double z, double xx, double yy, double zz) { X = x; Y = y; Z = z; XX = xx; YY = yy; ZZ = zz; }
        public StructNodeSupport Duplicate() { return new StructNodeSupport(X, Y, Z, XX, YY, ZZ); }
    }

    // Line of the analysis model between two nodes (a third node for arcs); geometry in model units.
    [Serializable()]
    public class StructLine : StructMergeableGeometry, IStructLine
    {
        public enum LINETYPE { LINE, ARC_THIRD_PT, ARC_RADIUS }
        internal int[] NodeIds = new int[2];
        internal LINETYPE LineType = LINETYPE.LINE;
        public StructLine() { }
        internal StructLine(int id) : base(id) { }
        internal StructLine(IStructLine line) : base(line.Index)
        {
            StructLine s = line as StructLine;
            if (s == null)
                return;
            if (s.NodeIds != null)
                NodeIds = (int[])s.NodeIds.Clone();
            LineType = s.LineType;
            Host = s.Host;
        }
        public Curve CentLine { get { return CreateCentreCurve(); } }
        internal virtual Curve CreateCentreCurve()
        {
            if (Host == null || NodeIds == null || NodeIds.Length < 2)
                return null;
            StructNode n1 = Host.AnalysisModel.Nodes[NodeIds[0]], n2 = Host.AnalysisModel.Nodes[NodeIds[1]];
            if (n1 == null || n2 == null)
                return null;
            if (LineType == LINETYPE.ARC_THIRD_PT && NodeIds.Length > 2 && Host.AnalysisModel.Nodes[NodeIds[2]] != null)
                return new ArcCurve(new Arc(n1.RawPoint, Host.AnalysisModel.Nodes[NodeIds[2]].RawPoint, n2.RawPoint));
            return new LineCurve(n1.RawPoint, n2.RawPoint);
        }
        internal bool ConnectsToNode(int node) { return NodeIds != null && Array.IndexOf(NodeIds, node) >= 0; }
        internal int GetOtherNode(int node)
        {
            if (NodeIds[0] == node) return NodeIds[1];
            if (NodeIds[1] == node) return NodeIds[0];
            return -1;
        }
        // Replaces any drawn curve of this line by the centre line in drawing units on the member layer.
        internal bool AddCentreLineToDocument()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc.Objects.Find(Guid) != null)
                doc.Objects.Delete(Guid, true);
            Curve c = CreateCentreCurve();
            if (c == null)
                return false;
            c.Transform(SolviFen.SolviFen.mXformToCAD);
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            attr.Name = genName();
            attr.LayerIndex = StructureModel.Exporter.MemberLayer.LayerIndex;
            attr.SetUserString(StructObj.ObjectTypeKey, "Struct");
            Guid = doc.Objects.AddCurve(c, attr);
            return true;
        }
    }

    // Area of the analysis model bounded by a polyline in model units, with a 2D property.
    [Serializable()]
    public class StructArea : StructMergeableGeometry, IStructArea
    {
        internal int propId;
        internal Polyline perimeter;
        public StructArea() { }
        internal StructArea(IStructArea area) : base(area.Index)
        {
            StructArea s = area as StructArea;
            if (s == null)
                return;
            propId = s.propId;
            perimeter = s.perimeter == null ? null : new Polyline(s.perimeter);
            Host = s.Host;
        }
        internal StructArea(int id, int prop, Polyline perim, StructureAnalysisModel model) : base(id)
        {
            propId = prop;
            perimeter = new Polyline(perim);
            Host = model;
        }
        public int PropID { get { return propId; } }
        // The face in drawing units.
        public Brep Face
        {
            get
            {
                Curve c = null;
                Brep b = CreatePlanarBrep(ref c);
                if (b != null)
                    b.Transform(SolviFen.SolviFen.mXformToCAD);
                return b;
            }
        }
        internal virtual Brep CreatePlanarBrep(ref Curve boundary)
        {
            if (perimeter == null || perimeter.Count < 3)
                return null;
            Polyline p = new Polyline(perimeter);
            if (p[0].DistanceTo(p[p.Count - 1]) > 0)
                p.Add(p[0]);
            boundary = new PolylineCurve(p);
            Brep[] b = Brep.CreatePlanarBreps(boundary, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD);
            return b != null && b.Length > 0 ? b[0] : null;
        }
        internal bool AddToDocument()
        {
            RhinoDoc doc = RhinoDoc.ActiveDoc;
            if (doc.Objects.Find(Guid) != null)
                doc.Objects.Delete(Guid, true);
            Brep b = Face;
            if (b == null)
                return false;
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            attr.Name = genName();
            attr.LayerIndex = StructureModel.Exporter.ElementLayer.LayerIndex;
            attr.SetUserString(StructObj.ObjectTypeKey, "Struct");
            Guid = doc.Objects.AddBrep(b, attr);
            return true;
        }
        // Adds the face thickened by the thickness of its 2D property as a solid; returns its id or Guid.Empty.
        internal Guid AddThickenedBrep(RhinoDoc doc)
        {
            Struct2DProp prop = Host == null ? null : Host.AnalysisModel.Props2D[propId];
            if (prop == null || prop.mThickness <= 0)
                return Guid.Empty;
            Curve c = null;
            Brep b = CreatePlanarBrep(ref c);
            if (b == null)
                return Guid.Empty;
            b = BrepThickener.Thicken(b, prop.mThickness, doc.ModelAbsoluteTolerance * SolviFen.SolviFen.mScaleFromCAD);
            b.Transform(SolviFen.SolviFen.mXformToCAD);
            ObjectAttributes attr = doc.CreateDefaultAttributes();
            attr.Name = genName();
            attr.LayerIndex = StructureModel.Exporter.ElementLayer.LayerIndex;
            return doc.Objects.AddBrep(b, attr);
        }
    }

    // Grid line in plan, a straight line from (x, y) of given length at angle theta1, or an arc of that radius
    // about (x, y) from theta1 to theta2 (degrees); model units.
    [Serializable()]
    public class StructGridLine : StructObj
    {
        internal bool isArc;
        internal double x, y, length, theta1, theta2;
        private Curve curve;
        public StructGridLine() { }
        internal StructGridLine(int id, string name, bool arc, double x, double y, double length, double theta1, double theta2) : base(id, name)
        {
            isArc = arc; this.x = x; this.y = y; this.length = length; this.theta1 = theta1; this.theta2 = theta2;
        }
        // Builds the curve from the definition.
        internal void buildCurve()
        {
            double a1 = theta1 * Math.PI / 180, a2 = theta2 * Math.PI / 180;
            Point3d o = new Point3d(x, y, 0);
            if (isArc)
            {
                Point3d p1 = o + length * new Vector3d(Math.Cos(a1), Math.Sin(a1), 0), p2 = o + length * new Vector3d(Math.Cos(a2), Math.Sin(a2), 0);
                double am = (a1 + a2) / 2;
                curve = length > 0 && a1 != a2 ? new ArcCurve(new Arc(p1, o + length * new Vector3d(Math.Cos(am), Math.Sin(am), 0), p2)) : null;
            }
            else
                curve = length > 0 ? new LineCurve(o, o + length * new Vector3d(Math.Cos(a1), Math.Sin(a1), 0)) : null;
        }
        // A copy of the curve, in drawing units when toCAD is set.
        internal Curve getCurve(bool toCAD)
        {
            if (curve == null)
                buildCurve();
            if (curve == null)
                return null;
            Curve c = curve.DuplicateCurve();
            if (toCAD)
                c.Transform(SolviFen.SolviFen.mXformToCAD);
            return c;
        }
    }

    // Storey of a building at an elevation in model units.
    [Serializable()]
    public class BuildingStory : StructObj
    {
        internal double elevation;
        public BuildingStory() { }
        internal BuildingStory(int id, string name, double elevation) : base(id, name) { this.elevation = elevation; }
        // Horizontal plane of the storey in drawing units.
        public Plane getPlane() { return new Plane(new Point3d(0, 0, elevation * SolviFen.SolviFen.mScaleToCAD), Vector3d.ZAxis); }
    }

    // Rigid link tying the nodes assigned to it in the directions that its restraint fixes.
    [Serializable()]
    public class StructConstraint : StructObj
    {
        internal StructNodeRestraint Tied = new StructNodeRestraint(true, true, true, true, true, true);
        public StructConstraint() { }
        // Defines the link and returns its name; the name alone identifies it in the script.
        internal string WriteConstraint(TextWriter writer)
        {
            string name = string.IsNullOrEmpty(Name) ? "Constraint" + Index.ToString() : Name.Replace(" ", "_");
            writer.WriteLine($"ggSet Type = NewConstraint Name = {name} DOF = {Tied};");
            return name;
        }
    }

    // Named set of nodes in the export.
    [Serializable()]
    public class MemberItem : StructObj
    {
        public MemberItem() { }
        internal MemberItem(int id, string name) : base(id, name) { }
        // Writes the set definition under the next free number and returns its label.
        internal string WriteNodeSet(TextWriter writer, double scale, int number)
        {
            string label = "NodeSet" + number.ToString();
            writer.WriteLine($"ggSet Type = NewNodeSet Name = {label} Title = \"{Name}\";");
            return label;
        }
    }

    // Attachment of a member to the model: the two node indices it refers to.
    [Serializable()]
    public class MemberRelease
    {
        internal int LocalId;
        internal int Rotation;
        public MemberRelease() { }
        internal MemberRelease(int localId, int rotation) { LocalId = localId; Rotation = rotation; }
    }
}
