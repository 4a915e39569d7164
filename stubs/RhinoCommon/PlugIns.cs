// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): plug-ins. A host program creates the plug-in and
// calls its protected members by reflection; the base OnLoad, reached when a load succeeds, marks the plug-in as loaded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Rhino.FileIO;

// The stand-in host program (stubs/Rhino) reads the registered import types.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Rhino")]

namespace Rhino.PlugIns
{
  public enum LoadReturnCode { Success = 1, ErrorShowDialog = 0, ErrorNoDialog = -1 }
  public enum PlugInLoadTime { Disabled = 0, AtStartup = 1, WhenNeeded = 2 }

  public class PlugInInfo
  {
    internal PlugInInfo(bool loaded) { IsLoaded = loaded; }
    public bool IsLoaded { get; }
  }

  public abstract class PlugIn
  {
    static readonly List<PlugIn> known = new List<PlugIn>();
    bool loaded;
    protected PlugIn() { lock (known) known.Add(this); }
    // The plug-in id is the assembly's Guid attribute, as Rhino reads it.
    internal Guid Id
    {
      get
      {
        var g = GetType().Assembly.GetCustomAttribute<GuidAttribute>();
        return g != null ? new Guid(g.Value) : GetType().GUID;
      }
    }
    public string Name => GetType().Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? GetType().Assembly.GetName().Name;
    public PersistentSettings Settings => PersistentSettings.FromPlugInId(Id);
    public virtual PlugInLoadTime LoadTime => PlugInLoadTime.WhenNeeded;
    /// <summary>
    /// The loaded flag is set only here, so a plug-in whose OnLoad override does not call this base
    /// stays unloaded for GetPlugInInfo and Loaded in this stub; in Rhino, IsLoaded follows the
    /// host's load whatever the override does.
    /// </summary>
    protected virtual LoadReturnCode OnLoad(ref string errorMessage) { loaded = true; return LoadReturnCode.Success; }
    protected virtual void OnShutdown() { }
    protected virtual bool ShouldCallWriteDocument(FileWriteOptions options) => false;
    protected virtual void WriteDocument(RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options) { }
    protected virtual void ReadDocument(RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options) { }
    public virtual object GetPlugInObject() => null;
    internal static PlugIn Loaded(Guid id) { lock (known) return known.FirstOrDefault(p => p.loaded && p.Id == id); }
    /// <summary>
    /// Gives only the folders of plug-ins constructed in this process, unlike Rhino, which lists
    /// the folders of installed plug-ins.
    /// </summary>
    public static string[] GetInstalledPlugInFolders()
    {
      lock (known) return known.Select(p => Path.GetDirectoryName(p.GetType().Assembly.Location)).Where(d => !string.IsNullOrEmpty(d)).Distinct().ToArray();
    }
    public static PlugInInfo GetPlugInInfo(Guid pluginId)
    {
      lock (known)
      {
        var p = known.FirstOrDefault(x => x.Id == pluginId);
        return p == null ? null : new PlugInInfo(p.loaded);
      }
    }
  }

  public abstract class FileImportPlugIn : PlugIn
  {
    protected FileImportPlugIn() { }
    protected abstract FileTypeList AddFileTypes(FileReadOptions options);
    protected abstract bool ReadFile(string filename, int index, RhinoDoc doc, FileReadOptions options);
  }

  public class FileTypeList
  {
    readonly List<KeyValuePair<string, string>> types = new List<KeyValuePair<string, string>>();
    public FileTypeList() { }
    public int AddFileType(string description, string extension)
    {
      types.Add(new KeyValuePair<string, string>(description, extension));
      return types.Count - 1;
    }
    internal IEnumerable<KeyValuePair<string, string>> Types => types;
  }
}
