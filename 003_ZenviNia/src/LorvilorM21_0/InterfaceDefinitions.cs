/*
 * Declares two COM interfaces that are bound by GUID and called through dual dispatch. One
 * interface opens a file and creates a new database. The other saves a database under a file name.
 * Strings are marshalled as BSTRs, and the optional arguments are marshalled as VARIANTs.
 */
using Rhino;
using Rhino.Geometry;
using Rhino.Commands;
using Rhino.Render;
using Rhino.Input;
using System;
using System.IO;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace LorvilorM21_0
{
    /// <summary>
    /// The Guid and every DispId must match the COM server's own definition, or late-bound calls
    /// will reach the wrong member.
    /// </summary>
    [ComImport]
    [Guid("378AD685-2100-11D0-A39E-11A024551829")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFModeller : IFDispatch
    {
        // File management
        [DispId(1610809346)]
        void fileOpen([In][MarshalAs(UnmanagedType.BStr)] string filename);

        // Database management
        [DispId(1610809347)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IFDatabase newDatabase([Optional][In][MarshalAs(UnmanagedType.Struct)] object analysisType, [Optional][In][MarshalAs(UnmanagedType.Struct)] object filename);
    }

    /// <summary>
    /// The filename passed to saveAs is marshalled as a BSTR.
    /// </summary>
    [ComImport]
    [Guid("378BD775-2100-11D0-A39E-00A024541529")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IFDatabase : IFGroup
    {
        // Import and Export
        [DispId(1611071618)]
        void saveAs([In][MarshalAs(UnmanagedType.BStr)] string filename);
    }
}
