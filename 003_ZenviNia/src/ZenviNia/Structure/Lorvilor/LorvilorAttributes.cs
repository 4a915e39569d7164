using System;
using System.IO;
using ZenviNia.Structure.Props;
using ZenviNia.Structure.StructLoads;

namespace ZenviNia.Structure.Lorvilor
{
    // Line geometry attribute of the analysis program: a named section with the properties of its shape.
    public class LorvilorGeometryLine : StructPropSec
    {
        internal string _title = "";
        protected StructBaseProperties _props;
        internal LorvilorGeometryLine(string name, StructBaseProperties props) { _title = name; Name = name; _props = props; Guid = Guid.NewGuid(); }
        internal string WriteLorvilorLine(TextWriter tw, double scale, int id) { return write(tw, scale, id); }
        // Writes the attribute with the section values in the export length unit (area scale², inertia scale⁴) and returns its label.
        internal override string write(TextWriter tw, double scale, int groupID)
        {
            string label = "GeometryLine" + groupID.ToString();
            string values = _props == null ? "" : FormattableString.Invariant($" A = {_props.A * scale * scale} Iyy = {_props.Iyy * Math.Pow(scale, 4)} Izz = {_props.Izz * Math.Pow(scale, 4)} J = {_props.It * Math.Pow(scale, 4)} Asy = {_props.Asy * scale * scale} Asz = {_props.Asz * scale * scale}");
            tw.WriteLine($"ggSet Type = NewGeometryLine Name = {label} Title = \"{_title}\"{values};");
            return label;
        }
    }

    // Surface geometry attribute of the analysis program: a named thickness in model units.
    public class LorvilorGeometrySurface : Struct2DProp
    {
        internal LorvilorGeometrySurface(string name, double thickness) { Name = name; mThickness = thickness; Guid = Guid.NewGuid(); }
        internal string WriteLorvilorSurface(TextWriter tw, double scale, int id)
        {
            string label = "GeometrySurface" + id.ToString();
            tw.WriteLine(FormattableString.Invariant($"ggSet Type = NewGeometrySurface Name = {label} Title = \"{Name}\" Thickness = {mThickness * scale};"));
            return label;
        }
    }

    // Line mesh attribute: element type with either a number of divisions or an element size (model units).
    // A mesh given by name alone refers to one that already exists in the analysis program.
    public class LorvilorMeshLine : StructObj
    {
        internal bool isReference, linearDOF = true, isoParametric = true;
        internal LineElementType elementType;
        internal int divisions;
        internal double size;
        internal LorvilorMeshLine(string name) { Name = name; isReference = true; Guid = Guid.NewGuid(); }
        internal LorvilorMeshLine(string name, bool linearDOF, LineElementType type, int divisions) : this(name) { isReference = false; this.linearDOF = linearDOF; elementType = type; this.divisions = divisions; }
        internal LorvilorMeshLine(string name, double size, bool isoParametric, LineElementType type) : this(name) { isReference = false; this.size = size; this.isoParametric = isoParametric; elementType = type; }
        internal string WriteMeshLine(TextWriter tw, double scale, int id)
        {
            if (isReference)
                return Name;
            string label = "MeshLine" + id.ToString();
            string spacing = divisions > 0 ? "Divisions = " + divisions.ToString() : "Size = " + (size * scale).ToString(ggBasic.niDOT);
            tw.WriteLine($"ggSet Type = NewLineMesh Name = {label} Title = \"{Name}\" Element = {elementType} {spacing} DOF = {(linearDOF ? "Linear" : "Quadratic")} Isoparametric = {(isoParametric ? "Yes" : "No")};");
            return label;
        }
    }

    // Surface mesh attribute: element type, element size (model units), integration and DOF order.
    public class LorvilorMeshSurface : StructObj
    {
        internal double size;
        internal bool reducedIntegration = true, linearDOF = true, regular = true;
        internal SurfaceElementType elementType = SurfaceElementType.ThickShell;
        internal LorvilorMeshSurface(string name, double size, bool reducedIntegration, SurfaceElementType type, bool linearDOF, bool regular)
        { Name = name; this.size = size; this.reducedIntegration = reducedIntegration; elementType = type; this.linearDOF = linearDOF; this.regular = regular; Guid = Guid.NewGuid(); }
        internal string WriteMeshSurface(TextWriter tw, double scale, int id)
        {
            string label = "MeshSurface" + id.ToString();
            tw.WriteLine(FormattableString.Invariant($"ggSet Type = NewSurfaceMesh Name = {label} Title = \"{Name}\" Element = {elementType} Size = {size * scale} Mesh = {(regular ? "Regular" : "Irregular")} Integration = {(reducedIntegration ? "Reduced" : "Full")} DOF = {(linearDOF ? "Linear" : "Quadratic")};"));
            return label;
        }
    }
    public class LorvilorMeshSurfaceRegular : LorvilorMeshSurface
    {
        internal LorvilorMeshSurfaceRegular(string name, double size, bool reducedIntegration, SurfaceElementType type, bool linearDOF, bool regular) : base(name, size, reducedIntegration, type, linearDOF, regular) { }
    }
    public class LorvilorMeshSurfaceIrregular : LorvilorMeshSurface
    {
        internal LorvilorMeshSurfaceIrregular(string name, double size, bool reducedIntegration, SurfaceElementType type, bool linearDOF) : base(name, size, reducedIntegration, type, linearDOF, false) { }
    }

    // Volume mesh attribute: element type and shape with an element size (model units).
    public class LorvilorMeshVolume : StructObj
    {
        internal double size;
        internal bool linearDOF = true;
        internal VolumeElementType elementType = VolumeElementType.Stress;
        internal VolumeShapeType shape = VolumeShapeType.Tetrahedral;
        internal LorvilorMeshVolume(string name, double size, bool linearDOF, VolumeElementType type, VolumeShapeType shape)
        { Name = name; this.size = size; this.linearDOF = linearDOF; elementType = type; this.shape = shape; Guid = Guid.NewGuid(); }
        internal string WriteMeshVolume(TextWriter tw, double scale, int id)
        {
            string label = "MeshVolume" + id.ToString();
            tw.WriteLine(FormattableString.Invariant($"ggSet Type = NewVolumeMesh Name = {label} Title = \"{Name}\" Element = {elementType} Shape = {shape} Size = {size * scale} DOF = {(linearDOF ? "Linear" : "Quadratic")};"));
            return label;
        }
    }

    // Support attribute for the nodes grouped under it: fixed directions and spring stiffnesses.
    public class LorvilorNodeSupport : StructObj
    {
        internal StructNodeRestraint Restraint = new StructNodeRestraint();
        internal StructNodeSupport Springs;
        internal bool Warping, LocalAxes, Partial;
        internal double WarpingStiffness, LocalStiffness;
        internal LorvilorNodeSupport(string name, StructNodeRestraint restraint, StructNodeSupport springs)
        { Name = name; if (restraint != null) Restraint = restraint.Duplicate(); if (springs != null) Springs = springs.Duplicate(); Guid = Guid.NewGuid(); }
        // Translational stiffness is force per length and rotational stiffness force times length, so they take 1/scale and scale.
        internal string WriteLorvilorNode(TextWriter tw, double scale, int id)
        {
            string label = "Support" + id.ToString();
            string springs = Springs == null ? "" : FormattableString.Invariant($" Springs = {Springs.X / scale} {Springs.Y / scale} {Springs.Z / scale} {Springs.XX * scale} {Springs.YY * scale} {Springs.ZZ * scale} {WarpingStiffness} {LocalStiffness}");
            string options = (Warping ? " Warping" : "") + (LocalAxes ? " Axes = Local" : "") + (Partial ? " Partial" : "");
            tw.WriteLine($"ggSet Type = NewSupport Name = {label} Title = \"{Name}\" Fixity = {Restraint}{options}{springs};");
            return label;
        }
    }

    // Node load written as a load patch of the analysis program.
    public class LorvilorLoadPatch : StructLoadNode
    {
        internal LorvilorLoadPatch(string list, int caseID) : base(list, caseID) { }
        // Four-point patch: corner points with their load coefficients, and the faces for the positive and negative normal.
        internal Rhino.Geometry.Point3d[] Points;
        internal double[] Coefficients;
        internal int[] Faces;
        internal LorvilorLoadPatch(string name, Rhino.Geometry.Point3d p1, Rhino.Geometry.Point3d p2, Rhino.Geometry.Point3d p3, Rhino.Geometry.Point3d p4, double c1, double c2, double c3, double c4, int face1, int face2) : base("", 0)
        { Name = name; Points = new[] { p1, p2, p3, p4 }; Coefficients = new[] { c1, c2, c3, c4 }; Faces = new[] { face1, face2 }; }
        // Writes the patch corners in the export length unit, each with its coefficient, and returns its label.
        internal override string WriteToFile(TextWriter tw, ModelWriter writer)
        {
            if (Points == null)
                return base.WriteToFile(tw, writer);
            FileLabel = "Patch" + Name.Replace(";", "");
            tw.WriteLine($"ggSet Type = NewLoadPatch Name = {FileLabel} Faces = {Faces[0]} {Faces[1]};");
            for (int i = 0; i < 4; i++)
                tw.WriteLine($"ggSet Type = {FileLabel} Point = {(Points[i].X * writer.UnitScale).ToString(ggBasic.niDOT)} {(Points[i].Y * writer.UnitScale).ToString(ggBasic.niDOT)} {(Points[i].Z * writer.UnitScale).ToString(ggBasic.niDOT)} Coefficient = {Coefficients[i].ToString(ggBasic.niDOT)};");
            return FileLabel;
        }
    }
}
