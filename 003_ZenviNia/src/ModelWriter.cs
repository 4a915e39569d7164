/*
 * Writes parts of a structural model to a TextWriter and hands back the label under which each
 * part was written. Each Write method checks a dictionary keyed by the item's Guid first, so an
 * item asked for twice is written once and the same label comes back the second time. Most labels
 * are numbered from that dictionary's current count plus one, so each kind of item has its own run
 * of numbers. UnitScale is set once from the model units and passed to the item writers. Callers
 * fill MergeableGeometries, and WriteGeometryList then writes it out as a block.
 */
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;
using System;
using System.Collections.Generic;
using System.IO;
using StructLoads = ZenviNia.Structure.StructLoads;

class ModelWriter
  {
  /// <summary>
  /// Stays 1 until the constructor replaces it with the length factor for the given units. The
  /// mesh, geometry, section, member and local-coordinate writers receive it, but materials and
  /// constraints do not.
  /// </summary>
  internal double UnitScale = 1d;
  /// <summary>
  /// Nothing in this class adds to this list; it is only read by WriteGeometryList, so callers must
  /// fill it before that call.
  /// </summary>
  internal List<StructMergeableGeometry> MergeableGeometries = new List<StructMergeableGeometry>();
  internal ModelWriter(StructureAnalysisModel.ModelUnits units)
    {
    UnitScale = StructureAnalysisModel.GetLengthScaleFactor(units);
    }
  /// <summary>
  /// Built from the node's Index on each call and never cached, so the same Index always gives the
  /// same label and nothing is written.
  /// </summary>
  internal string NodeLabel(StructNode node) { return StringTable.ppk(21189) + node.Index.ToString(); }
  internal string GeometryItemLabel(EdgeLine edge) { return StringTable.ppk(21202) + edge.Index.ToString(); }
  internal string WriteMaterial(TextWriter textWriter, StructMaterial m)
    {
    string re;
    // If this Guid already has a label, it is returned and nothing is written, so a material
    // shared by many members appears only once in the output.
    if (materialLabels.TryGetValue(m.Guid, out re))
      return re;
    // The number is the count of materials already labelled plus one. For example, after two
    // materials the third gets number 3.
    re = StringTable.ppk(21452) + (materialLabels.Count + 1).ToString();
    // When mReferByName is set, only the name line is written and the elastic and thermal values are left
    // out.
    if (m.mReferByName)
      {
      textWriter.WriteLine(StringTable.ppk(21470) + re + StringTable.ppk(19493) + m.Name + StringTable.ppk(19476));
      materialLabels[m.Guid] = re;
      return re;
      }
    textWriter.WriteLine(StringTable.ppk(21470) + re + StringTable.ppk(19481) + m.Name + StringTable.ppk(17656) + m.ElasticModulus.ToString(ZenviNia.ggBasic.niDOT) + StringTable.ppk(16543) + m.ν.ToString(ZenviNia.ggBasic.niDOT) + StringTable.ppk(16543) + m.ρ.ToString(ZenviNia.ggBasic.niDOT) + StringTable.ppk(16609));
    // A NaN value for α means there is no value, and its extra line is skipped.
    if (!double.IsNaN(m.α))
      textWriter.WriteLine(StringTable.ppk(16618) + re + StringTable.ppk(16632) + m.α.ToString(ZenviNia.ggBasic.niDOT) + StringTable.ppk(16835));
    // The description line is written only for a non-null, non-empty description.
    if (!string.IsNullOrEmpty(m.Description))
      textWriter.WriteLine(StringTable.ppk(16618) + re + StringTable.ppk(16838) + m.Description + StringTable.ppk(19476));
    // The label is stored only after all lines are written, so the count on the next call is one
    // higher.
    materialLabels[m.Guid] = re;
    return re;
    }
  Dictionary<Guid, string> materialLabels = new Dictionary<Guid, string>();
  internal string WriteMeshLine(TextWriter textWriter, LorvilorMeshLine meshLine)
    {
    string re;
    if (meshLineLabels.TryGetValue(meshLine.Guid, out re))
      return re;

    // The item writes its own lines and builds its own label from the number given. For example,
    // with no mesh lines labelled yet it receives 1.
    re = meshLine.WriteMeshLine(textWriter, UnitScale, meshLineLabels.Count + 1);
    meshLineLabels[meshLine.Guid] = re;
    return re;
    }
  Dictionary<Guid, string> meshLineLabels = new Dictionary<Guid, string>();
  internal string WriteMeshSurface(TextWriter textWriter, LorvilorMeshSurface meshLine)
    {
    string re;
    if (meshSurfaceLabels.TryGetValue(meshLine.Guid, out re))
      return re;
    re = meshLine.WriteMeshSurface(textWriter, UnitScale, meshSurfaceLabels.Count + 1);
    meshSurfaceLabels[meshLine.Guid] = re;
    return re;
    }
  Dictionary<Guid, string> meshSurfaceLabels = new Dictionary<Guid, string>();
  internal string WriteMeshVolume(TextWriter textWriter, LorvilorMeshVolume meshLine)
    {
    string re;
    if (meshVolumeLabels.TryGetValue(meshLine.Guid, out re))
      return re;
    re = meshLine.WriteMeshVolume(textWriter, UnitScale, meshVolumeLabels.Count + 1);
    meshVolumeLabels[meshLine.Guid] = re;
    return re;
    }
  Dictionary<Guid, string> meshVolumeLabels = new Dictionary<Guid, string>();
  internal string WriteGeometryLine(TextWriter textWriter, LorvilorGeometryLine meshLine)
    {
    string re;
    if (geometryLineLabels.TryGetValue(meshLine.Guid, out re))
      return re;
    re = meshLine.WriteLorvilorLine(textWriter, UnitScale, geometryLineLabels.Count + 1);
    geometryLineLabels[meshLine.Guid] = re;
    return re;
    }
  Dictionary<Guid, string> geometryLineLabels = new Dictionary<Guid, string>();
  internal string WriteGeometrySurface(TextWriter textWriter, LorvilorGeometrySurface meshLine)
    {
    string re;
    if (geometrySurfaceLabels.TryGetValue(meshLine.Guid, out re))
      return re;
    re = meshLine.WriteLorvilorSurface(textWriter, UnitScale, geometrySurfaceLabels.Count + 1);
    geometrySurfaceLabels[meshLine.Guid] = re;
    return re;
    }
  Dictionary<Guid, string> geometrySurfaceLabels = new Dictionary<Guid, string>();
  internal string WriteSectionItem(TextWriter textWriter, LorvilorNodeSupport support)
    {
    string re;
    if (sectionLabels.TryGetValue(support.Guid, out re))
      return re;
    re = support.WriteLorvilorNode(textWriter, UnitScale, sectionLabels.Count + 1);
    sectionLabels[support.Guid] = re;
    return re;
    }
  Dictionary<Guid, string> sectionLabels = new Dictionary<Guid, string>();
  /// <summary>
  /// Unlike the other writers, no number or UnitScale is passed, so the label comes entirely from
  /// the constraint. Two different Guids that produce the same name are still both written.
  /// </summary>
  internal string WriteConstraint(TextWriter textWriter, StructConstraint nodeConstraint)
    {
    string nom;
    if (constraintLabels.TryGetValue(nodeConstraint.Guid, out nom))
      return nom;
    nom = nodeConstraint.WriteConstraint(textWriter);
    constraintLabels[nodeConstraint.Guid] = nom;
    return nom;
    }
  Dictionary<Guid, string> constraintLabels = new Dictionary<Guid, string>();
  internal string WriteMemberItem(TextWriter textWriter, MemberItem member)
    {
    string nom;
    if (memberLabels.TryGetValue(member.Guid, out nom))
      return nom;
    nom = member.WriteNodeSet(textWriter, UnitScale, memberLabels.Count + 1);
    memberLabels[member.Guid] = nom;
    return nom;
    }
  Dictionary<Guid, string> memberLabels = new Dictionary<Guid, string>();
  internal string WriteLocalCoords(TextWriter textWriter, LorvilorLocalCoordinateSystem coords)
    {
    string nom;
    if (localCoordsLabels.TryGetValue(coords.Guid, out nom))
      return nom;
    nom = coords.WriteLocalCoords(textWriter, UnitScale, localCoordsLabels.Count + 1);
    localCoordsLabels[coords.Guid] = nom;
    return nom;
    }
  Dictionary<Guid, string> localCoordsLabels = new Dictionary<Guid, string>();
  /// <summary>
  /// The load receives this writer, so its own writing code can reach UnitScale and the label
  /// caches while it writes.
  /// </summary>
  internal string WriteLoadNode(TextWriter textWriter, StructLoads.StructLoadNode nodeLoad)
    {
    string nom;
    if (loadNodeLabels.TryGetValue(nodeLoad.Guid, out nom))
      return nom;
    nom = nodeLoad.WriteToFile(textWriter, this);
    loadNodeLabels[nodeLoad.Guid] = nom;
    return nom;
    }
  Dictionary<Guid, string> loadNodeLabels = new Dictionary<Guid, string>();
  internal string WriteBeamUdl(TextWriter textWriter, StructLoads.StructLoadBeamUDL beamLoad)
    {
    StructLoads.AxisReference ar = beamLoad.mAxisRef;
    // Global and local loads use separate caches, so the lookup depends on mAxisRef at the time of
    // the call as well as on the Guid. Either way the label comes from the load's own WriteToFile.
    if (ar == StructLoads.AxisReference.GLOBAL)
      {
      string globalname;
      if (beamUdlGlobalLabels.TryGetValue(beamLoad.Guid, out globalname))
        return globalname;

      string re = beamLoad.WriteToFile(textWriter, this);
      beamUdlGlobalLabels[beamLoad.Guid] = re;
      return re;
      }
    string localname;
    if (beamUdlLocalLabels.TryGetValue(beamLoad.Guid, out localname))
      return localname;
    localname = beamLoad.WriteToFile(textWriter, this);
    beamUdlLocalLabels[beamLoad.Guid] = localname;
    return localname;
    }
  Dictionary<Guid, string> beamUdlLocalLabels = new Dictionary<Guid, string>();
  Dictionary<Guid, string> beamUdlGlobalLabels = new Dictionary<Guid, string>();
  /// <summary>
  /// Uses WriteScript rather than WriteToFile, and also passes this writer.
  /// </summary>
  internal string WriteLoadFace(TextWriter textWriter, StructLoads.StructLoad2DFace structLoadFace)
    {
    string nom;
    if (loadFaceLabels.TryGetValue(structLoadFace.Guid, out nom))
      return nom;
    nom = structLoadFace.WriteScript(textWriter, this);
    loadFaceLabels[structLoadFace.Guid] = nom;
    return nom;
    }
  Dictionary<Guid, string> loadFaceLabels = new Dictionary<Guid, string>();
  internal void WriteGeometryList(TextWriter textWriter)
    {
    int iMaxInd = MergeableGeometries.Count;
    // An empty list writes nothing at all, including the opening and closing lines.
    if (iMaxInd <= 0)
      return;
    textWriter.WriteLine(StringTable.ppk(16977));
    foreach (StructMergeableGeometry mesh in MergeableGeometries)
      {
      // Nodes are tested first. An item that is neither a StructNode nor an EdgeLine is skipped
      // without output.
      StructNode node = mesh as StructNode;
      if (node != null)
        {
        textWriter.WriteLine(StringTable.ppk(32314) + NodeLabel(node) + StringTable.ppk(32366));
        continue;
        }
      EdgeLine edge = mesh as EdgeLine;
      if (edge != null)
        textWriter.WriteLine(StringTable.ppk(32314) + GeometryItemLabel(edge) + StringTable.ppk(32366));
      }
    // These three lines close the block after every listed item, and they are written only when
    // the list was not empty.
    textWriter.WriteLine(StringTable.ppk(32381));
    textWriter.WriteLine(StringTable.ppk(32384));
    textWriter.WriteLine(StringTable.ppk(32411));
    }
  }
