/*
 * Builds a contour-coloured mesh of a brep: a copy is changed into the given plane's basis, meshed
 * coarsely, coloured by vertex height, and the finished mesh is changed back to world coordinates.
 */
using Rhino.Geometry;
using ZenviNia;
using ZenviNia.Structure;

internal class ContourMesh : StructObj
{
    internal Brep sourceBrep;
    internal Plane plane;
    internal Mesh mesh = new Mesh();
    public ContourMesh() : base()
    { }
    internal ContourMesh(Brep nm, Plane plane) : this()
    {
        this.plane = plane;
        sourceBrep = nm.DuplicateBrep();
        sourceBrep.Transform(Transform.ChangeBasis(Plane.WorldXY, plane));
        Mesh[] meshes = Mesh.CreateFromBrep(sourceBrep, MeshingParameters.Coarse);
        Rhino.Geometry.BoundingBox bb = sourceBrep.GetBoundingBox(false);
        double maxZ = bb.Max.Z, diffZ = maxZ - bb.Min.Z;
        if (meshes != null)
        {
            for (int i = 0; i < meshes.Length; i++)
                mesh.Append(meshes[i]);
            // The colour input is 0 at the top and 1 at the bottom: with maxZ 10, minZ 0 and a
            // vertex Z of 2.5 it is 0.75.
            for (int i = 0; i < mesh.Vertices.Count; i++)
                mesh.VertexColors.Add(ggBasic.contourColour((maxZ - mesh.Vertices[i].Z) / diffZ));
        }
        mesh.Transform(Transform.ChangeBasis(plane, Plane.WorldXY));
    } 
}
