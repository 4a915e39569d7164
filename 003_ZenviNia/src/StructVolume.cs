/*
 * Writes a solid volume defined by a list of faces, then names it and optionally binds a mesh to
 * it.
 */
using System.Collections.Generic;
using System.IO;
using ZenviNia.Structure;
using ZenviNia.Structure.Lorvilor;

class StructVolume : StructObj
{
    internal LorvilorMeshVolume MeshVolume;
    internal List<AnalysisFace> Faces = new List<AnalysisFace>();

    /// <summary>
    /// The faces are copied into this volume's own list, so later changes to the source sequence
    /// are not seen.
    /// </summary>
    internal StructVolume(int id, IEnumerable<AnalysisFace> faces) : base(id)
    {
        Faces.AddRange(faces);
    }

    internal void WriteDefinition(TextWriter writer, ModelWriter modelWriter)
    {
        writer.WriteLine("VOLUME FACES {");
        foreach (AnalysisFace face in Faces)
            writer.WriteLine("  FACE " + face.Index.ToString() + ",");
        writer.WriteLine("}");
        writer.WriteLine("VOLUME {");
        writer.WriteLine("  TYPE = SOLID");
        writer.WriteLine("  ID = " + Index.ToString() + ";");
        writer.WriteLine("}");
        // The label is set here, during writing. Assignment lines written later by an analysis
        // case use this value.
        mLabel = "Volume" + Index.ToString();
        writer.WriteLine("VOLUME NAME = " + mLabel + ";");
        writer.WriteLine("END VOLUME");
        writer.WriteLine("");
        // The mesh line is written only when a mesh volume is attached. The mesh name comes back
        // from the ModelWriter after it writes the mesh definition.
        if (MeshVolume != null)
        {
            string meshName = modelWriter.WriteMeshVolume(writer, MeshVolume);
            writer.WriteLine("ASSIGN MESH " + meshName + " TO " + mLabel + ";");
        }
    }
}
