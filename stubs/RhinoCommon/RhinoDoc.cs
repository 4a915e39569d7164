// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): the document kept in memory, the application on the
// console (RunScript runs registered commands, prompts read stdin), unit maths and per-plug-in settings files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.PlugIns;

namespace Rhino
{
  public enum UnitSystem { None = 0, Millimeters = 2, Centimeters = 3, Meters = 4, Inches = 8, Feet = 9 }

  public static class RhinoMath
  {
    internal const double UnsetValue = -1.23432101234321e+308;
    internal const double ZeroTolerance = 2.3283064365386963e-10;
    internal const double DefaultAngleTolerance = Math.PI / 180;
    internal static bool IsValidDouble(double x) => x != UnsetValue && !double.IsNaN(x) && !double.IsInfinity(x);
    static double MetersPerUnit(UnitSystem u)
    {
      switch (u)
      {
        case UnitSystem.Millimeters: return 0.001;
        case UnitSystem.Centimeters: return 0.01;
        case UnitSystem.Meters: return 1;
        case UnitSystem.Inches: return 0.0254;
        case UnitSystem.Feet: return 0.3048;
        default: return 1;
      }
    }
    public static double UnitScale(UnitSystem from, UnitSystem to) => MetersPerUnit(from) / MetersPerUnit(to);

    // Eigenvectors (as unit vectors) and eigenvalues of a symmetric 3x3 matrix, by Jacobi rotations.
    internal static Vector3d[] SymmetricEigen(double[,] m, out double[] values)
    {
      var a = (double[,])m.Clone();
      var v = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
      for (int sweep = 0; sweep < 50; sweep++)
      {
        double off = Math.Abs(a[0, 1]) + Math.Abs(a[0, 2]) + Math.Abs(a[1, 2]);
        if (off < 1e-300) break;
        for (int p = 0; p < 2; p++)
          for (int q = p + 1; q < 3; q++)
          {
            if (a[p, q] == 0) continue;
            double theta = (a[q, q] - a[p, p]) / (2 * a[p, q]);
            double t = Math.Sign(theta == 0 ? 1 : theta) / (Math.Abs(theta) + Math.Sqrt(theta * theta + 1));
            double c = 1 / Math.Sqrt(t * t + 1), s = t * c;
            for (int k = 0; k < 3; k++)
            {
              double akp = a[k, p], akq = a[k, q];
              a[k, p] = c * akp - s * akq; a[k, q] = s * akp + c * akq;
            }
            for (int k = 0; k < 3; k++)
            {
              double apk = a[p, k], aqk = a[q, k];
              a[p, k] = c * apk - s * aqk; a[q, k] = s * apk + c * aqk;
            }
            for (int k = 0; k < 3; k++)
            {
              double vkp = v[k, p], vkq = v[k, q];
              v[k, p] = c * vkp - s * vkq; v[k, q] = s * vkp + c * vkq;
            }
          }
      }
      values = new[] { a[0, 0], a[1, 1], a[2, 2] };
      return Enumerable.Range(0, 3).Select(i => new Vector3d(v[0, i], v[1, i], v[2, i]).Unit).ToArray();
    }
  }

  public class DocumentEventArgs : EventArgs
  {
    internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
  }

  public class DocumentOpenEventArgs : DocumentEventArgs
  {
    internal DocumentOpenEventArgs(RhinoDoc doc) : base(doc) { }
  }

  public class RhinoDoc
  {
    RhinoDoc()
    {
      Objects = new ObjectTable(this);
      Layers = new LayerTable(this);
      Views = new ViewTable();
      NamedConstructionPlanes = new NamedConstructionPlaneTable();
      InstanceDefinitions = new InstanceDefinitionTable();
    }
    // A new empty document (the template is not read: the stand-in has none).
    public static RhinoDoc Create(string modelTemplateFileName) => new RhinoDoc();
    // The one document of the stand-in host; a host program may put another in its place.
    public static RhinoDoc ActiveDoc { get; set; } = new RhinoDoc();
    public ObjectTable Objects { get; }
    public LayerTable Layers { get; }
    public ViewTable Views { get; }
    public NamedConstructionPlaneTable NamedConstructionPlanes { get; }
    public InstanceDefinitionTable InstanceDefinitions { get; }
    public double ModelAbsoluteTolerance { get; set; } = 0.001;
    public double ModelAngleToleranceRadians { get; set; } = Math.PI / 180;
    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Meters;
    public ObjectAttributes CreateDefaultAttributes() => new ObjectAttributes { LayerIndex = Layers.CurrentLayerIndex };
  }

  public static class RhinoApp
  {
    public static Version Version => new Version(8, 0);
    public static int ExeVersion => Version.Major;
    public static int ExeServiceRelease => 0;
    public static DateTime BuildDate => File.GetLastWriteTime(typeof(RhinoApp).Assembly.Location);
    // No viewports or main window: the stand-in host is a console program.
    public static bool IsRunningHeadless => true;
    // A prompt starts on a line of its own, as on the host's command line, even after a Write that ended mid-line.
    static bool midLine;
    public static void Write(string message) { Console.Write(message); if (!string.IsNullOrEmpty(message)) midLine = !message.EndsWith("\n"); }
    public static void WriteLine(string message) { Console.WriteLine(message); midLine = false; }
    internal static void EndLine() { if (midLine) WriteLine(""); }

    public static object GetPlugInObject(Guid pluginId) => PlugIn.Loaded(pluginId)?.GetPlugInObject();

    // Words of a script not yet used: prompts take them before reading stdin, and a word left over starts the next command.
    static readonly Queue<string> pending = new Queue<string>();
    internal static string ReadAnswer(string prompt)
    {
      EndLine();
      Console.Write(prompt + ": ");
      if (pending.Count > 0) { string s = pending.Dequeue(); Console.WriteLine(s); return s; }
      return ReadLine();
    }
    // A line of input; read from a pipe or file, it is shown as a terminal would show it typed.
    internal static string ReadLine()
    {
      string line = Console.In.ReadLine();
      if (line != null && Console.IsInputRedirected) Console.WriteLine(line);
      return line;
    }

    public static bool RunScript(string script, bool echo)
    {
      foreach (var word in Words(script ?? "")) pending.Enqueue(word);
      bool ran = false;
      while (pending.Count > 0)
      {
        string name = pending.Dequeue();
        if (name.Length == 0) continue;
        var mode = name.TrimStart('_', '!', '\'').StartsWith("-") ? RunMode.Scripted : RunMode.Interactive;
        var command = Command.Find(name.TrimStart('_', '!', '\'', '-', '_'));
        if (command == null)
        {
          Console.WriteLine("Unknown command: " + name);
          pending.Clear();
          return ran;
        }
        if (echo) Console.WriteLine(command.EnglishName);
        command.Run(RhinoDoc.ActiveDoc, mode);
        ran = true;
      }
      return ran;
    }
    static IEnumerable<string> Words(string script)
    {
      var word = new StringBuilder();
      bool quoted = false, any = false;
      foreach (char ch in script + " ")
      {
        if (ch == '"') { quoted = !quoted; any = true; continue; }
        if (!quoted && char.IsWhiteSpace(ch))
        {
          if (any)
          {
            string w = word.ToString();
            yield return string.Equals(w.TrimStart('_'), "Enter", StringComparison.OrdinalIgnoreCase) ? "" : w.StartsWith("_") ? w.Substring(1) : w;
          }
          word.Clear(); any = false;
          continue;
        }
        word.Append(ch); any = true;
      }
    }
  }

  // Settings of one plug-in, kept as "key=value" lines in <folder>/<plug-in id>.txt; the folder is $RHINO_STANDIN_SETTINGS,
  // else ~/.config/RhinoStandIn. Each change is written at once.
  public class PersistentSettings
  {
    static readonly Dictionary<string, PersistentSettings> open = new Dictionary<string, PersistentSettings>();
    readonly string path;
    readonly Dictionary<string, string> values = new Dictionary<string, string>();
    PersistentSettings(string path)
    {
      this.path = path;
      if (File.Exists(path))
        foreach (var line in File.ReadAllLines(path))
        {
          int i = line.IndexOf('=');
          if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
        }
    }
    public static PersistentSettings FromPlugInId(Guid pluginId)
    {
      string dir = Environment.GetEnvironmentVariable("RHINO_STANDIN_SETTINGS");
      if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "RhinoStandIn");
      string path = Path.Combine(dir, pluginId.ToString("D") + ".txt");
      lock (open)
      {
        if (!open.TryGetValue(path, out var s)) open[path] = s = new PersistentSettings(path);
        return s;
      }
    }
    void Save()
    {
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllLines(path, values.Select(kv => Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value)));
    }
    public bool TryGetString(string key, out string value) => values.TryGetValue(key, out value);
    public void SetString(string key, string value) { values[key] = value ?? ""; Save(); }
    public bool TryGetBool(string key, out bool value)
    {
      value = false;
      return values.TryGetValue(key, out var s) && bool.TryParse(s, out value);
    }
    public bool GetBool(string key, bool defaultValue) => TryGetBool(key, out bool v) ? v : defaultValue;
    public void SetBool(string key, bool value) => SetString(key, value ? "true" : "false");
  }
}
