/*
 * Defines a serializable, disposable structural element joined to two nodes by index.
 */
using System;
using System.Runtime.Serialization;
using Rhino.Geometry;

namespace ZenviNia.Structure.Elements
{
    public interface IStructElement : IStructObj, ISerializable, IDisposable
    {
        int PropID { get; }
        int NodeA { get; }
        int NodeB { get; }
    }
}
