using System;
using System.Collections.Generic;
using System.IO;
using Rhino.Geometry;
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.Props;

namespace ZenviNia.Structure.Lorvilor
{
    // Line geometry attribute given by its profile's name, from which the analysis program builds the section parametrically.
    public class LorvilorGeometryLineParametric : LorvilorGeometryLine
    {
        internal LorvilorGeometryLineParametric(string name, StructBaseProperties props) : base(name, props) { }
        internal override string write(TextWriter tw, double scale, int groupID)
        {
            string label = "GeometryLine" + groupID.ToString();
            tw.WriteLine($"ggSet Type = NewGeometryLine Name = {label} Title = \"{_title}\" Profile = \"{_props}\";");
            return label;
        }
    }

    // Local coordinate system of the analysis program: a named plane whose origin is in document units.
    public class LorvilorLocalCoordinateSystem : StructObj
    {
        internal Plane Plane;
        internal LorvilorLocalCoordinateSystem(Plane plane) { Plane = plane; }
        internal string WriteLocalCoords(TextWriter tw, double scale, int id)
        {
            string label = "LocalCoords" + id.ToString();
            Point3d o = Plane.Origin * ZenviNia.SolviFen.SolviFen.mScaleFromCAD * scale;
            tw.WriteLine(FormattableString.Invariant($"ggSet Type = NewLocalCoordinates Name = {label} Title = \"{Name}\" Origin = {o.X} {o.Y} {o.Z} XAxis = {Plane.XAxis.X} {Plane.XAxis.Y} {Plane.XAxis.Z} YAxis = {Plane.YAxis.X} {Plane.YAxis.Y} {Plane.YAxis.Z};"));
            return label;
        }
    }
}

// Puts a node in a local coordinate system of an analysis case.
class AssignLocalCoords : Relation<ExportableAnalysisCase, LorvilorLocalCoordinateSystem, StructNode>
{
    internal AssignLocalCoords(ExportableAnalysisCase analysisCase, LorvilorLocalCoordinateSystem coords, StructNode node) : base(analysisCase, coords, node)
    {
        if (analysisCase.NodesByLocalCoords.TryGetValue(coords, out HashSet<StructNode> nodes))
            nodes.Add(node);
        else
            analysisCase.NodesByLocalCoords[coords] = new HashSet<StructNode>() { node };
    }
}
