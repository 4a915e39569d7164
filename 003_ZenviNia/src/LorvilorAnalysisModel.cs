/*
 * Groups model objects into one analysis case and writes that case to a text writer. The relation
 * constructors fill the keyed sets: by material, by geometry line or surface, by support, by
 * constraint, by member item and by local coordinate system. WriteTo then writes a header, the
 * case's loads, and one block per non-empty set. Each block asks the ModelWriter to write the
 * key's definition, which returns a name, and then writes one assignment line per member using
 * that name. ModelAnalysisCase is the variant that registers itself on the model it is built for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.StructLoads;

/// <summary>
/// Each dictionary maps a shared property object to the set of members that use it, so a member
/// added twice under the same key is stored once.
/// </summary>
class ExportableAnalysisCase : StructAnalysisCase
{
    internal Dictionary<StructMaterial, HashSet<EdgeLine>> MemberLinesByMaterial = new Dictionary<StructMaterial, HashSet<EdgeLine>>();
    internal Dictionary<StructMaterial, HashSet<AnalysisFace>> SurfacesByMaterial = new Dictionary<StructMaterial, HashSet<AnalysisFace>>();
    internal Dictionary<LorvilorGeometryLine, HashSet<EdgeLine>> LineMembersByGeometry = new Dictionary<LorvilorGeometryLine, HashSet<EdgeLine>>();
    internal Dictionary<LorvilorGeometrySurface, HashSet<AnalysisFace>> SurfaceMembersByGeometry = new Dictionary<LorvilorGeometrySurface, HashSet<AnalysisFace>>();
    internal Dictionary<StructMaterial, HashSet<StructVolume>> VolumesByMaterial = new Dictionary<StructMaterial, HashSet<StructVolume>>();
    internal Dictionary<LorvilorNodeSupport, HashSet<StructNode>> NodesByLoadGroup = new Dictionary<LorvilorNodeSupport, HashSet<StructNode>>();
    internal Dictionary<StructConstraint, HashSet<StructNode>> NodesByConstraint = new Dictionary<StructConstraint, HashSet<StructNode>>();
    internal Dictionary<MemberItem, HashSet<StructNode>> NodesByNodeSet = new Dictionary<MemberItem, HashSet<StructNode>>();
    internal Dictionary<LorvilorLocalCoordinateSystem, HashSet<StructNode>> NodesByLocalCoords = new Dictionary<LorvilorLocalCoordinateSystem, HashSet<StructNode>>();
    internal List<LoadCaseExport> Loads = new List<LoadCaseExport>();
    /// <summary>
    /// When true, WriteTo writes a section header in place of the load case lines.
    /// </summary>
    internal bool IsAllCase;

    internal ExportableAnalysisCase(string name)
    {
        Name = name;
    }

    internal void WriteTo(System.IO.TextWriter writer, ModelWriter cat)
    {
        // Spaces in Name become underscores here. For example "Dead Load" gives "ggSet Name =
        // Dead_Load", while the raw Name still appears after "Name =" on the line below.
        string name = $"ggSet Name = {Name.Replace(" ", "_")}";
        if (IsAllCase == true)
        {
            writer.WriteLine($"newsection / partname={Name};");
        }
        else
        {
            writer.WriteLine($"ggSet Type = NewLoadcase {name} Name = {Name};");
            // Only ModelAnalysisCase instances get this extra line, which carries the type's name
            // string alone.
            if (this is ModelAnalysisCase)
                writer.WriteLine($"ggSet Type = {name};");
            writer.WriteLine($"ggSet Type = {name} Function = r ;");
        }
        // Loads are written first, each tagged with this case's Name, before any group
        // assignments.
        foreach (LoadCaseExport load in Loads)
            load.WriteLoads(Name, writer, cat);
        foreach (KeyValuePair<LorvilorGeometryLine, HashSet<EdgeLine>> kvp in LineMembersByGeometry)
        {
            // Empty sets are skipped, so no definition is written for a key that has no members.
            if (kvp.Value.Count == 0)
                continue;
            // The writer emits the geometry definition and returns the name that the assignment
            // lines below refer to.
            string geomName = cat.WriteGeometryLine(writer, kvp.Key);

            foreach (EdgeLine fe in kvp.Value)
                writer.WriteLine($"ggSet Type = {geomName}, {fe.Reference};");
        }
        foreach (KeyValuePair<LorvilorGeometrySurface, HashSet<AnalysisFace>> kvp in SurfaceMembersByGeometry)
        {
            if (kvp.Value.Count == 0)
				continue;
            string geomName = cat.WriteGeometrySurface(writer, kvp.Key);

			foreach (AnalysisFace fe in kvp.Value)
				writer.WriteLine($"ggSet Type = {geomName}, {fe.Reference};");
		}
        foreach (KeyValuePair<StructMaterial, HashSet<EdgeLine>> kvp in MemberLinesByMaterial)
        {
            if (kvp.Value.Count == 0)
                continue;
            // A material can be a key in the line, surface and volume dictionaries, so
            // WriteMaterial runs once for each dictionary it appears in.
            string matName = cat.WriteMaterial(writer, kvp.Key);
            foreach (EdgeLine fe in kvp.Value)
                writer.WriteLine($"ggSet Type = {matName}, {fe.Reference};");
        }
        foreach (KeyValuePair<StructMaterial, HashSet<AnalysisFace>> kvp in SurfacesByMaterial)
        {
            if (kvp.Value.Count == 0)
                continue;
            string matName = cat.WriteMaterial(writer, kvp.Key);
            foreach (AnalysisFace fe in kvp.Value)
                writer.WriteLine($"ggSet Type = {matName}, {fe.Reference};");
        }
        foreach (KeyValuePair<StructMaterial, HashSet<StructVolume>> kvp in VolumesByMaterial)
        {
            if (kvp.Value.Count == 0)
                continue;
            string matName = cat.WriteMaterial(writer, kvp.Key);
            foreach (StructVolume volume in kvp.Value)
                writer.WriteLine($"ggSet Type = {matName}, {volume.mLabel};");
        }
        foreach (KeyValuePair<LorvilorNodeSupport, HashSet<StructNode>> kvp in NodesByLoadGroup)
        {
            if (kvp.Value.Count == 0)
                continue;
            string clsName = cat.WriteSectionItem(writer, kvp.Key);
            foreach (StructNode node in kvp.Value)
                writer.WriteLine($"ggSet Type = {clsName}, {node.mLabel};");
        }
        foreach (KeyValuePair<StructConstraint, HashSet<StructNode>> kvp in NodesByConstraint)
        {
            if (kvp.Value.Count == 0)
                continue;
            // Every non-empty constraint group is preceded by this hinge line, which comes before
            // the constraint's own definition.
            writer.WriteLine("ggHingeDOF HINGEREL");
            string clsName = cat.WriteConstraint(writer, kvp.Key);
            foreach (StructNode node in kvp.Value)
                writer.WriteLine($"ggSet Type = {clsName}, {node.mLabel};");
        }
        foreach (KeyValuePair<MemberItem, HashSet<StructNode>> kvp in NodesByNodeSet)
        {
            if (kvp.Value.Count == 0)
                continue;
            string setName = cat.WriteMemberItem(writer, kvp.Key);
            foreach (StructNode node in kvp.Value)
                writer.WriteLine($"ggSet Type = {setName}, {node.mLabel};");
        }
        foreach (KeyValuePair<LorvilorLocalCoordinateSystem, HashSet<StructNode>> kvp in NodesByLocalCoords)
        {
            if (kvp.Value.Count == 0)
                continue;
            string coordsName = cat.WriteLocalCoords(writer, kvp.Key);
            foreach (StructNode node in kvp.Value)
                writer.WriteLine($"ggSet Type = {coordsName}, {node.mLabel};");
        }
    }
}

class ModelAnalysisCase : ExportableAnalysisCase
{
    /// <summary>
    /// The empty name keeps Name non-null, so the Replace call in WriteTo does not throw.
    /// </summary>
    public ModelAnalysisCase() : base("") { }

    internal ModelAnalysisCase(StructureAnalysisModel model, string name) : base(name)
    {
        // The model keeps a reference to this case, so the last ModelAnalysisCase built for a
        // model is the one it holds.
        model.ModelNotesProxy = this;
    }
}
