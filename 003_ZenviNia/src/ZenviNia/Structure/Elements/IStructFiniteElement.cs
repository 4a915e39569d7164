using Rhino.Geometry;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// Interface for a finite element in a structural model.
    /// </summary>
    public interface IStructFiniteElement : IStructElement
    {
    /// <summary>
    /// Face carries the element geometry. NodeC and NodeD extend the two end nodes to the corner
    /// nodes of the face.
    /// </summary>
    Rhino.Geometry.Mesh Face { get; }
    int NodeC { get; }
    int NodeD { get; }
    }

}
