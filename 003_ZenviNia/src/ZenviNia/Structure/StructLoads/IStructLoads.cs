using ZenviNia.Structure;

namespace ZenviNia.Structure.StructLoads
{
    /// <summary>
    /// A load that acts along a direction.
    /// </summary>
    public interface IStructLoadDirected : IStructObj
    {
    }

    /// <summary>
    /// A load spread over a length or an area.
    /// </summary>
    public interface IStructDistributedLoad : IStructObj
    {
    }

    /// <summary>
    /// A load acting at a point.
    /// </summary>
    public interface IStructPointLoad : IStructObj
    {
    }
}
