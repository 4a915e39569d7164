/*
 * Declares the contract for structure lists: serializable, disposable objects whose category is a
 * settable StructListType and whose Def string is read-only.
 */
using System;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using Rhino.Collections;
using System.Runtime.CompilerServices;
using Rhino.FileIO;

namespace ZenviNia.Structure.StructLists
{
    public interface IStructList : IStructObj, ISerializable, IDisposable
    {
        StructListType Type { get; set; }
        string Def { get;  }
    }

    /// <summary>
    /// Gives the seven categories that an IStructList's Type can hold.
    /// </summary>
    public enum StructListType { NODE, ELEMENT, MEMBER, CASE, LINE, AREA , REGION}
}
