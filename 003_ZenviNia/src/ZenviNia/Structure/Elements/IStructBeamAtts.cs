namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// The Interface for a properties to a generic beam in a structural model.
    /// </summary>
    public interface IStructBeamAtts
    {
    /// <summary>
    /// These are attributes only. Node connectivity and the property id live on IStructElement.
    /// </summary>
    System.Drawing.Color Color { get; set; }
    bool Dummy { get; set; }
    string Name { get; set; }
    int Group { get; set; }
    /// <summary>
    /// There is one release and one offset for each end. A-values belong to NodeA and B-values
    /// belong to NodeB.
    /// </summary>
    StructElementRelease ReleaseA { get; set; }
    StructElementRelease ReleaseB { get; set; }
    Rhino.Geometry.Vector3d OffsetA { get; set; }
    Rhino.Geometry.Vector3d OffsetB { get; set; }

    }
}
