using ZenviNia.Structure;

namespace ZenviNia.Structure.Elements
{
    /// <summary>
    /// A beam element of the analysis model.
    /// </summary>
    public interface IStructBeam : IStructObj
    {
    }
}
