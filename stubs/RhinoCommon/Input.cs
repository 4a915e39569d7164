// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): command-line input. Each prompt is printed and
// its answer is one line: the next word left in a running script, else a line read from stdin. An option is answered by its
// name ("Name" flips a toggle or asks for the value, "Name=value" sets it), objects by their ids (or "SelAll"/"All"), an empty line
// takes the default or accepts nothing (else it cancels, as Enter does in Rhino), and end of input or "Cancel" cancels. An answer
// that can't be used is reported and asked again; the third such answer cancels (a script can't press Esc).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Rhino.Input
{
  public enum GetResult { NoResult = 0, Cancel = 1, Nothing = 2, Option = 3, Number = 4, Object = 12, String = 13 }
}

namespace Rhino.Input.Custom
{
  public class CommandLineOption
  {
    internal CommandLineOption(int index, string englishName) { Index = index; EnglishName = englishName; }
    public int Index { get; }
    internal string EnglishName { get; }
  }

  public class OptionToggle
  {
    public OptionToggle(bool initialValue, string offValue, string onValue) { CurrentValue = initialValue; OffValue = offValue; OnValue = onValue; }
    public bool CurrentValue { get; internal set; }
    internal string OffValue { get; }
    internal string OnValue { get; }
  }

  public class OptionDouble
  {
    public OptionDouble(double initialValue) { CurrentValue = initialValue; }
    public double CurrentValue { get; internal set; }
  }

  public class OptionInteger
  {
    public OptionInteger(int initialValue) { CurrentValue = initialValue; }
    public int CurrentValue { get; internal set; }
  }

  public abstract class GetBaseClass
  {
    class Opt { internal CommandLineOption Option; internal object Value; internal string Prompt; }
    readonly List<Opt> options = new List<Opt>();
    string prompt = "";
    string defaultAnswer;
    bool acceptNothing;
    CommandLineOption picked;
    internal GetResult result = GetResult.NoResult;
    internal string why; // set by a parse that finds an answer unusable: the reason shown

    public void SetCommandPrompt(string prompt) { this.prompt = prompt ?? ""; }
    public void AcceptNothing(bool enable) { acceptNothing = enable; }
    public void SetDefaultInteger(int defaultValue) { defaultAnswer = defaultValue.ToString(CultureInfo.InvariantCulture); }
    public void ClearCommandOptions() { options.Clear(); }
    int AddOption(string englishName, object value, string valuePrompt)
    {
      options.Add(new Opt { Option = new CommandLineOption(options.Count + 1, englishName), Value = value, Prompt = valuePrompt });
      return options.Count;
    }
    public int AddOptionToggle(string englishName, ref OptionToggle toggleValue) => AddOption(englishName, toggleValue, null);
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue) => AddOption(englishName, numberValue, null);
    public int AddOptionDouble(string englishName, ref OptionDouble numberValue, string prompt) => AddOption(englishName, numberValue, prompt);
    public int AddOptionInteger(string englishName, ref OptionInteger intValue, string prompt) => AddOption(englishName, intValue, prompt);
    public CommandLineOption Option() => picked;
    // Nothing (Enter where AcceptNothing allows it) finishes the prompt successfully, as the callers expect.
    public Result CommandResult()
      => result == GetResult.Cancel ? Result.Cancel : result == GetResult.NoResult ? Result.Failure : Result.Success;

    static string Show(object v)
      => v is OptionToggle t ? (t.CurrentValue ? t.OnValue : t.OffValue) : v is OptionDouble d ? d.CurrentValue.ToString(CultureInfo.InvariantCulture)
        : ((OptionInteger)v).CurrentValue.ToString(CultureInfo.InvariantCulture);

    // Asks until the answer is usable: an option, a value accepted by parse, nothing (when allowed), or a cancel.
    internal GetResult Ask(Func<string, GetResult?> parse, bool allowNothing)
    {
      picked = null;
      for (int unusable = 0; unusable < 3; unusable++)
      {
        string text = prompt;
        if (options.Count > 0) text += " ( " + string.Join(" ", options.Select(o => o.Option.EnglishName + "=" + Show(o.Value))) + " )";
        if (defaultAnswer != null) text += " <" + defaultAnswer + ">";
        string line = RhinoApp.ReadAnswer(text);
        if (line == null || line.Trim().Equals("Cancel", StringComparison.OrdinalIgnoreCase)) return result = GetResult.Cancel;
        line = line.Trim();
        if (line.Length == 0)
        {
          if (defaultAnswer != null) line = defaultAnswer;
          else if (allowNothing || acceptNothing) return result = GetResult.Nothing;
          else return result = GetResult.Cancel;
        }
        string name = line.Split('=')[0].Trim();
        var opt = options.FirstOrDefault(o => string.Equals(o.Option.EnglishName, name, StringComparison.OrdinalIgnoreCase));
        if (opt != null)
        {
          string value = line.Contains("=") ? line.Substring(line.IndexOf('=') + 1).Trim() : null;
          if (SetOption(opt, value)) { picked = opt.Option; return result = GetResult.Option; }
          Console.WriteLine("Invalid value for " + opt.Option.EnglishName);
          continue;
        }
        var r = parse(line);
        if (r.HasValue) return result = r.Value;
        Console.WriteLine(why ?? "Unknown answer: " + line);
        why = null;
      }
      Console.WriteLine("Cancelled.");
      return result = GetResult.Cancel;
    }
    bool SetOption(Opt opt, string value)
    {
      if (opt.Value is OptionToggle t)
      {
        if (value == null) t.CurrentValue = !t.CurrentValue;
        else if (string.Equals(value, t.OnValue, StringComparison.OrdinalIgnoreCase)) t.CurrentValue = true;
        else if (string.Equals(value, t.OffValue, StringComparison.OrdinalIgnoreCase)) t.CurrentValue = false;
        else return false;
        return true;
      }
      if (value == null) value = RhinoApp.ReadAnswer(opt.Prompt ?? opt.Option.EnglishName)?.Trim();
      if (value == null) return false;
      if (opt.Value is OptionDouble d && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)) { d.CurrentValue = x; return true; }
      if (opt.Value is OptionInteger i && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) { i.CurrentValue = n; return true; }
      return false;
    }
  }

  public class GetOption : GetBaseClass
  {
    public GetOption() { }
    public GetResult Get() => Ask(_ => null, false);
  }

  public class GetString : GetBaseClass
  {
    string text = "";
    public GetString() { }
    public GetResult Get() => Ask(s => { text = s; return GetResult.String; }, false);
    public string StringResult() => text;
  }

  public class GetInteger : GetBaseClass
  {
    int number;
    public GetInteger() { }
    public GetResult Get()
      => Ask(s => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) ? GetResult.Number : (GetResult?)null, false);
    public int Number() => number;
  }

  public class GetObject : GetBaseClass
  {
    List<ObjRef> picked = new List<ObjRef>();
    bool preSelect = true;
    public GetObject() { }
    public ObjectType GeometryFilter { get; set; }
    public bool SubObjectSelect { get; set; } = true;
    public int ObjectCount => picked.Count;
    public ObjRef Object(int index) => picked[index];
    public void DisablePreSelect() { preSelect = false; }
    public bool EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects) { preSelect = enable; return preSelect; }
    public GetResult Get() => GetMultiple(1, 1);
    bool Accepts(RhinoObject o) => GeometryFilter == ObjectType.None || (o.ObjectType & GeometryFilter) != 0;
    public GetResult GetMultiple(int minimumNumber, int maximumNumber)
    {
      // Objects already selected in the document are taken without asking when pre-selection is on.
      var doc = RhinoDoc.ActiveDoc;
      picked.Clear();
      if (preSelect && doc != null)
      {
        var sel = doc.Objects.All.Where(o => o.IsSelected && Accepts(o)).ToList();
        if (sel.Count > 0 && sel.Count >= minimumNumber && (maximumNumber <= 0 || sel.Count <= maximumNumber))
        {
          picked = sel.Select(o => new ObjRef(o)).ToList();
          return result = GetResult.Object;
        }
      }
      return Ask(line =>
      {
        var found = new List<RhinoObject>();
        if (line.Equals("SelAll", StringComparison.OrdinalIgnoreCase) || line.Equals("All", StringComparison.OrdinalIgnoreCase))
        {
          found = doc.Objects.All.Where(o => !o.IsHidden && Accepts(o)).ToList();
          // More than may be picked: the ids are listed (the viewport a user would pick in) so that one can be typed.
          if (maximumNumber > 0 && found.Count > maximumNumber)
            why = found.Count + " objects match, at most " + maximumNumber + " may be picked; type the id of one: " + string.Join(" ", found.Select(o => o.Id));
        }
        else
          foreach (var word in line.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
          {
            var o = Guid.TryParse(word, out Guid id) ? doc?.Objects.Find(id) : null;
            if (o == null || !Accepts(o)) return null;
            found.Add(o);
          }
        if (found.Count == 0 || found.Count < minimumNumber || maximumNumber > 0 && found.Count > maximumNumber) return null;
        picked = found.Select(o => new ObjRef(o)).ToList();
        return GetResult.Object;
      }, minimumNumber == 0);
    }
  }
}
