/*
 * Links an aggregate, a target property and a member, and records each link in the aggregate's
 * lookup tables as it is built. Every concrete relation constructor looks up the set for its
 * target in one of the aggregate's dictionaries. It adds the member if the set exists and
 * otherwise creates a set holding just that member. ExportableAnalysisCase.WriteTo and the load
 * export later read these tables. Building a relation is therefore enough to register it, and no
 * separate add call is needed.
 */
using System.Collections.Generic;
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using ZenviNia.Structure.StructLoads;

/// <summary>
/// Non-generic base, so relations of different type arguments can share one reference type.
/// </summary>
abstract class RelationBase
{
    protected RelationBase() { }
}

/// <summary>
/// The constraints limit the aggregate to load aggregates and the target and member to structural
/// objects that carry a Name.
/// </summary>
abstract class Relation<TAggregate, TTarget, TMember> : RelationBase
    where TAggregate : StructLoadAggregate
    where TTarget : StructObj
    where TMember : StructObj
{
    internal TAggregate Aggregate;
    internal TTarget Target;
    internal TMember Member;

    protected Relation(TAggregate aggregate, TTarget target, TMember member)
    {
        Aggregate = aggregate;
        Target = target;
        Member = member;
    }

    /// <summary>
    /// Produces "Aggregate - Target - Member" from the three names. All three fields must be
    /// non-null or this throws.
    /// </summary>
    public override string ToString()
    {
        return Aggregate.Name + " - " + Target.Name + " - " + Member.Name;
    }
}

class LineMemberRelation : Relation<ExportableAnalysisCase, LorvilorGeometryLine, EdgeLine>
{
    /// <summary>
    /// The relation is recorded as soon as it is constructed. A repeated line for the same geometry
    /// leaves the set unchanged because HashSet ignores duplicates.
    /// </summary>
    internal LineMemberRelation(ExportableAnalysisCase analysisCase, LorvilorGeometryLine geometry, EdgeLine line) : base(analysisCase, geometry, line)
    {
        if (analysisCase.LineMembersByGeometry.TryGetValue(geometry, out HashSet<EdgeLine> lines))
            lines.Add(line);
        else
            analysisCase.LineMembersByGeometry[geometry] = new HashSet<EdgeLine>() { line };
    }
}

/// <summary>
/// Same pattern as LineMemberRelation, keyed by surface geometry in SurfaceMembersByGeometry.
/// </summary>
class SurfaceMemberRelation : Relation<ExportableAnalysisCase, LorvilorGeometrySurface, AnalysisFace>
{
    internal SurfaceMemberRelation(ExportableAnalysisCase analysisCase, LorvilorGeometrySurface geometry, AnalysisFace face) : base(analysisCase, geometry, face)
    {
        if (analysisCase.SurfaceMembersByGeometry.TryGetValue(geometry, out HashSet<AnalysisFace> faces))
            faces.Add(face);
        else
            analysisCase.SurfaceMembersByGeometry[geometry] = new HashSet<AnalysisFace>() { face };
    }
}

/// <summary>
/// Material-to-line links feed the MemberLinesByMaterial block of WriteTo.
/// </summary>
class MaterialLineRelation : Relation<ExportableAnalysisCase, StructMaterial, EdgeLine>
{
    internal MaterialLineRelation(ExportableAnalysisCase analysisCase, StructMaterial material, EdgeLine line) : base(analysisCase, material, line)
    {
        if (analysisCase.MemberLinesByMaterial.TryGetValue(material, out HashSet<EdgeLine> lines))
            lines.Add(line);
        else
            analysisCase.MemberLinesByMaterial[material] = new HashSet<EdgeLine>() { line };
    }
}

/// <summary>
/// Material-to-face links feed the SurfacesByMaterial block.
/// </summary>
class MaterialSurfaceRelation : Relation<ExportableAnalysisCase, StructMaterial, AnalysisFace>
{
    internal MaterialSurfaceRelation(ExportableAnalysisCase analysisCase, StructMaterial material, AnalysisFace face) : base(analysisCase, material, face)
    {
        if (analysisCase.SurfacesByMaterial.TryGetValue(material, out HashSet<AnalysisFace> faces))
            faces.Add(face);
        else
            analysisCase.SurfacesByMaterial[material] = new HashSet<AnalysisFace>() { face };
    }
}

/// <summary>
/// Material-to-volume links feed the block of WriteTo that refers to volumes by mLabel.
/// </summary>
class MaterialVolumeRelation : Relation<ExportableAnalysisCase, StructMaterial, StructVolume>
{
    internal MaterialVolumeRelation(ExportableAnalysisCase analysisCase, StructMaterial material, StructVolume volume) : base(analysisCase, material, volume)
    {
        if (analysisCase.VolumesByMaterial.TryGetValue(material, out HashSet<StructVolume> volumes))
            volumes.Add(volume);
        else
            analysisCase.VolumesByMaterial[material] = new HashSet<StructVolume>() { volume };
    }
}

/// <summary>
/// Fills NodesByNodeSet, which WriteTo writes through WriteMemberItem.
/// </summary>
class NodeSetRelation : Relation<ExportableAnalysisCase, MemberItem, StructNode>
{
    internal NodeSetRelation(ExportableAnalysisCase analysisCase, MemberItem nodeSet, StructNode node) : base(analysisCase, nodeSet, node)
    {
        if (analysisCase.NodesByNodeSet.TryGetValue(nodeSet, out HashSet<StructNode> nodes))
            nodes.Add(node);
        else
            analysisCase.NodesByNodeSet[nodeSet] = new HashSet<StructNode>() { node };
    }
}

/// <summary>
/// Keyed by the support object but stored in NodesByLoadGroup; WriteTo emits these through
/// WriteSectionItem.
/// </summary>
class NodeGroupRelation : Relation<ExportableAnalysisCase, LorvilorNodeSupport, StructNode>
{
    internal NodeGroupRelation(ExportableAnalysisCase analysisCase, LorvilorNodeSupport support, StructNode node) : base(analysisCase, support, node)
    {
        if (analysisCase.NodesByLoadGroup.TryGetValue(support, out HashSet<StructNode> nodes))
            nodes.Add(node);
        else
            analysisCase.NodesByLoadGroup[support] = new HashSet<StructNode>() { node };
    }
}

/// <summary>
/// Fills NodesByConstraint. Each key gets its own hinge line and constraint definition when the
/// case is written.
/// </summary>
class ConstraintNodeRelation : Relation<ExportableAnalysisCase, StructConstraint, StructNode>
{
    internal ConstraintNodeRelation(ExportableAnalysisCase analysisCase, StructConstraint constraint, StructNode node) : base(analysisCase, constraint, node)
    {
        if (analysisCase.NodesByConstraint.TryGetValue(constraint, out HashSet<StructNode> nodes))
            nodes.Add(node);
        else
            analysisCase.NodesByConstraint[constraint] = new HashSet<StructNode>() { node };
    }
}

/// <summary>
/// Load relations record into the LoadCaseExport aggregate's NodeLoads rather than into an analysis
/// case.
/// </summary>
class LoadNodeRelation : Relation<LoadCaseExport, StructLoadNode, StructNode>
{
    internal LoadNodeRelation(LoadCaseExport loadCase, StructLoadNode load, StructNode node) : base(loadCase, load, node)
    {
        if (loadCase.NodeLoads.TryGetValue(load, out HashSet<StructNode> nodes))
            nodes.Add(node);
        else
            loadCase.NodeLoads[load] = new HashSet<StructNode>() { node };
    }
}

/// <summary>
/// Groups beam lines by uniform beam load in BeamLoads; the first line for a load creates the set.
/// </summary>
class BeamUdlRelation : Relation<LoadCaseExport, StructLoadBeamUDL, EdgeLine>
{
    internal BeamUdlRelation(LoadCaseExport loadCase, StructLoadBeamUDL load, EdgeLine line) : base(loadCase, load, line)
    {
        if (loadCase.BeamLoads.TryGetValue(load, out HashSet<EdgeLine> lines))
            lines.Add(line);
        else
            loadCase.BeamLoads[load] = new HashSet<EdgeLine>() { line };
    }
}

/// <summary>
/// Groups faces by face load in FaceLoads, one set per load object.
/// </summary>
class FaceLoadRelation : Relation<LoadCaseExport, StructLoad2DFace, AnalysisFace>
{
    internal FaceLoadRelation(LoadCaseExport loadCase, StructLoad2DFace load, AnalysisFace face) : base(loadCase, load, face)
    {
        if (loadCase.FaceLoads.TryGetValue(load, out HashSet<AnalysisFace> faces))
            faces.Add(face);
        else
            loadCase.FaceLoads[load] = new HashSet<AnalysisFace>() { face };
    }
}
