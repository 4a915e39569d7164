using Rhino.Geometry;

namespace ZenviNia.Structure
{
    /// <summary>
    /// An object of the analysis model, known by its number in the model.
    /// </summary>
    public interface IStructObj
    {
        int Index { get; }
    }

    /// <summary>
    /// A node of the analysis model; Point is in drawing units.
    /// </summary>
    public interface IStructNode : IStructObj
    {
        Point3d Point { get; set; }
    }

    /// <summary>
    /// A line of the analysis model along its centre curve.
    /// </summary>
    public interface IStructLine : IStructObj
    {
        Curve CentLine { get; }
    }

    /// <summary>
    /// An area of the analysis model.
    /// </summary>
    public interface IStructArea : IStructObj
    {
    }
}
