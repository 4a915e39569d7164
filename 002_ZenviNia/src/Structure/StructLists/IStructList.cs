/*
 * Defines the kinds a structure list can have and the interface for lists that carry such a kind,
 * serialize and dispose.
 */
#nullable disable

using System;
using System.Runtime.Serialization;
namespace ZenviNia.Structure.StructLists
{
    public enum StructListType
    {
        NODE, ELEMENT, MEMBER, CASE, LINE, AREA, REGION
    }
    public interface IStructList : IStructObj, ISerializable, IDisposable
    {
        #region Properties
        StructListType Type { get; set; }
        string Def {get;}
        #endregion
    }
}
