// Plain stand-in host: the Rhino program itself (Rhino.exe; the CAD program is not rebuilt), only the host's part of the start.
// It loads a plug-in assembly (ZenviNia.dll beside it, or the path given as the first argument) as Rhino would: creates the
// PlugIn subclass and runs its OnLoad (the plug-in's own checks run there), makes its commands and registers its file-import
// types. Then it does Grasshopper's part (the component server runs the assembly's priority loaders and registers its
// components) and reads command lines from stdin at a "Command:" prompt, running each through RhinoApp.RunScript, until end of
// input or Exit; both run each plug-in's OnShutdown. Prompts of commands read their answers from the same input.
// Host commands: Import <file> (the import plug-in whose type has the file's extension, else the first registered type, as when
// the type is picked in an import dialog, reads it), SaveAs <file> and Open <file> (the document archive holds the plug-ins'
// chunks only: the stand-in keeps no .3dm geometry), PlugInObject <plug-in name or id> <method> <arguments> (a script's call of a
// method of the object a plug-in gives through GetPlugInObject, as RhinoScript makes it), Exit.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Rhino;
using Rhino.Commands;
using Rhino.FileIO;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;

namespace RhinoStandIn
{
  static class Host
  {
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    internal static readonly List<PlugIn> PlugIns = new List<PlugIn>();
    // Registered import types: plug-in, index in its list, extension.
    internal static readonly List<Tuple<FileImportPlugIn, int, string>> ImportTypes = new List<Tuple<FileImportPlugIn, int, string>>();

    // Runs a protected member of the plug-in base classes on plugin (the overrides run).
    internal static object Call(PlugIn plugin, Type declaring, string name, object[] args)
    {
      try { return declaring.GetMethod(name, Members).Invoke(plugin, args); }
      catch (TargetInvocationException e) { throw e.InnerException; }
    }

    [STAThread]
    static int Main(string[] args)
    {
      string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZenviNia.dll");
      new ImportCommand(); new SaveAsCommand(); new OpenCommand(); new PlugInObjectCommand();
      Assembly assembly;
      try { assembly = Assembly.LoadFrom(path); }
      catch (Exception e) { Console.WriteLine("Unable to load plug-in " + path + ": " + e.Message); return 1; }
      if (LoadPlugIns(assembly))
      {
        try
        {
          if (!Grasshopper.Instances.ComponentServer.LoadAssembly(assembly))
            Console.WriteLine("Grasshopper components of " + assembly.GetName().Name + " not loaded.");
        }
        catch (Exception e) { Console.WriteLine("Grasshopper components of " + assembly.GetName().Name + " not loaded: " + e.Message); }
      }
      while (true)
      {
        RhinoApp.EndLine();
        Console.Write("Command: ");
        string line = RhinoApp.ReadLine();
        if (line == null) { Console.WriteLine(); break; }
        line = line.Trim();
        if (line.Length == 0) continue;
        if (line.TrimStart('_', '!', '-').Equals("Exit", StringComparison.OrdinalIgnoreCase)) break;
        try { RhinoApp.RunScript(line, false); }
        catch (Exception e) { Console.WriteLine("Command failed: " + e.Message); }
      }
      foreach (PlugIn plugin in PlugIns)
      {
        try { Call(plugin, typeof(PlugIn), "OnShutdown", new object[0]); }
        catch (Exception e) { Console.WriteLine(plugin.Name + " shutdown failed: " + e.Message); }
      }
      return 0;
    }

    // Creates each plug-in of the assembly and runs its load; a plug-in that loads gets its commands made and its import
    // types registered. False when none loaded.
    static bool LoadPlugIns(Assembly assembly)
    {
      Type[] types = assembly.GetExportedTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToArray();
      foreach (Type type in types.Where(t => typeof(PlugIn).IsAssignableFrom(t)))
      {
        PlugIn plugin = (PlugIn)Activator.CreateInstance(type);
        object[] load = { "" };
        LoadReturnCode code;
        try { code = (LoadReturnCode)Call(plugin, typeof(PlugIn), "OnLoad", load); }
        catch (Exception e) { Console.WriteLine("Unable to load " + plugin.Name + ": " + e.Message); continue; }
        if (!string.IsNullOrEmpty((string)load[0]))
          Console.WriteLine(plugin.Name + ": " + load[0]);
        if (code != LoadReturnCode.Success)
        {
          Console.WriteLine("Unable to load " + plugin.Name + " plug-in: initialization failed.");
          continue;
        }
        PlugIns.Add(plugin);
        foreach (Type command in types.Where(t => typeof(Command).IsAssignableFrom(t)))
          Activator.CreateInstance(command);
        if (plugin is FileImportPlugIn import)
        {
          FileTypeList list = (FileTypeList)Call(plugin, typeof(FileImportPlugIn), "AddFileTypes", new object[] { new FileReadOptions() });
          int index = 0;
          foreach (KeyValuePair<string, string> t in list.Types)
          {
            ImportTypes.Add(Tuple.Create(import, index++, t.Value.TrimStart('.')));
            Console.WriteLine("Import type: " + t.Key + " (*." + t.Value.TrimStart('.') + ")");
          }
        }
        Console.WriteLine(plugin.Name + " plug-in loaded.");
      }
      if (!types.Any(t => typeof(PlugIn).IsAssignableFrom(t)))
        Console.WriteLine("No plug-in in " + assembly.GetName().Name + ".");
      return PlugIns.Count > 0;
    }

    // A file path asked on the command line; null when none is given.
    internal static string AskPath(string prompt)
    {
      GetString gs = new GetString();
      gs.SetCommandPrompt(prompt);
      return gs.Get() == GetResult.String ? gs.StringResult().Trim().Trim('"') : null;
    }
  }

  class ImportCommand : Command
  {
    public override string EnglishName => "Import";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string file = Host.AskPath("File to import");
      if (file == null) return Result.Cancel;
      if (!File.Exists(file)) { RhinoApp.WriteLine("File not found: " + file); return Result.Failure; }
      string extension = Path.GetExtension(file).TrimStart('.');
      var type = Host.ImportTypes.FirstOrDefault(t => string.Equals(t.Item3, extension, StringComparison.OrdinalIgnoreCase)) ?? Host.ImportTypes.FirstOrDefault();
      if (type == null) { RhinoApp.WriteLine("No import plug-in is loaded."); return Result.Failure; }
      bool read = (bool)Host.Call(type.Item1, typeof(FileImportPlugIn), "ReadFile", new object[] { file, type.Item2, doc, new FileReadOptions() });
      RhinoApp.WriteLine(read ? "Imported " + file : "Unable to import " + file);
      return read ? Result.Success : Result.Failure;
    }
  }

  // The archive: a mark, then for each plug-in that writes, its id, then the length and bytes of its chunk.
  class SaveAsCommand : Command
  {
    internal const string Mark = "Rhino stand-in archive 1";
    public override string EnglishName => "SaveAs";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string file = Host.AskPath("File to save");
      if (file == null) return Result.Cancel;
      var options = new FileWriteOptions();
      using (var writer = new BinaryWriter(File.Create(file)))
      {
        writer.Write(Mark);
        foreach (PlugIn plugin in Host.PlugIns)
        {
          if (!(bool)Host.Call(plugin, typeof(PlugIn), "ShouldCallWriteDocument", new object[] { options })) continue;
          var chunk = new MemoryStream();
          Host.Call(plugin, typeof(PlugIn), "WriteDocument", new object[] { doc, new BinaryArchiveWriter(chunk), options });
          writer.Write(plugin.GetType().Assembly.GetName().Name);
          writer.Write((int)chunk.Length);
          writer.Write(chunk.ToArray());
        }
      }
      RhinoApp.WriteLine("Saved " + file);
      return Result.Success;
    }
  }

  class OpenCommand : Command
  {
    public override string EnglishName => "Open";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string file = Host.AskPath("File to open");
      if (file == null) return Result.Cancel;
      if (!File.Exists(file)) { RhinoApp.WriteLine("File not found: " + file); return Result.Failure; }
      using (var reader = new BinaryReader(File.OpenRead(file)))
      {
        bool archive;
        try { archive = reader.ReadString() == SaveAsCommand.Mark; } catch (IOException) { archive = false; }
        if (!archive) { RhinoApp.WriteLine("Not a document archive: " + file); return Result.Failure; }
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
          string name = reader.ReadString();
          byte[] chunk = reader.ReadBytes(reader.ReadInt32());
          PlugIn plugin = Host.PlugIns.FirstOrDefault(p => p.GetType().Assembly.GetName().Name == name);
          if (plugin != null)
            Host.Call(plugin, typeof(PlugIn), "ReadDocument", new object[] { doc, new BinaryArchiveReader(new MemoryStream(chunk)), new FileReadOptions() });
        }
      }
      RhinoApp.WriteLine("Opened " + file);
      return Result.Success;
    }
  }

  // Stands in for a script (RhinoScript, Python) that calls a method of a plug-in's object: the arguments are asked one by one
  // (strings, numbers and true/false as typed) and the method's answer is printed.
  class PlugInObjectCommand : Command
  {
    public override string EnglishName => "PlugInObject";
    protected override Result RunCommand(RhinoDoc doc, RunMode mode)
    {
      string name = Host.AskPath("Plug-in name or id");
      PlugIn plugin = name == null ? null : Host.PlugIns.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) || Guid.TryParse(name, out Guid id) && p.Id == id);
      object target = plugin == null ? null : RhinoApp.GetPlugInObject(plugin.Id);
      if (target == null) { RhinoApp.WriteLine("No script object from plug-in " + name); return Result.Failure; }
      string methodName = Host.AskPath("Method of " + target.GetType().Name);
      MethodInfo method = methodName == null ? null : target.GetType().GetMethods().FirstOrDefault(m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase));
      if (method == null) { RhinoApp.WriteLine("No method " + methodName + " in " + target.GetType().Name); return Result.Failure; }
      var args = new List<object>();
      foreach (ParameterInfo parameter in method.GetParameters())
      {
        string value = Host.AskPath(parameter.Name);
        if (value == null) return Result.Cancel;
        args.Add(Convert.ChangeType(value, parameter.ParameterType, System.Globalization.CultureInfo.InvariantCulture));
      }
      object answer;
      try { answer = method.Invoke(target, args.ToArray()); }
      catch (TargetInvocationException e) { RhinoApp.WriteLine(method.Name + " failed: " + e.InnerException.Message); return Result.Failure; }
      RhinoApp.WriteLine(method.Name + " returned " + (answer ?? "nothing"));
      return Result.Success;
    }
  }
}
