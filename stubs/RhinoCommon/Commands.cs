// Plain stand-in for the RhinoCommon host (the CAD program is not rebuilt): commands. Every command made registers itself,
// and RhinoApp.RunScript runs them by English name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Commands
{
  public enum Result { Success = 0, Cancel = 1, Nothing = 2, Failure = 3 }
  public enum RunMode { Interactive = 0, Scripted = 1 }
  public enum Style { None = 0, Hidden = 1, ScriptRunner = 2, Transparent = 4 }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CommandStyleAttribute : Attribute
  {
    public CommandStyleAttribute(Style styles) { Styles = styles; }
    internal Style Styles { get; }
  }

  public abstract class Command
  {
    static readonly List<Command> registered = new List<Command>();
    static int running;
    protected Command() { lock (registered) registered.Add(this); }
    public virtual Guid Id => GetType().GUID;
    public abstract string EnglishName { get; }
    protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
    public static bool InCommand() => running > 0;
    internal static Command Find(string englishName)
    {
      lock (registered) return registered.LastOrDefault(c => string.Equals(c.EnglishName, englishName, StringComparison.OrdinalIgnoreCase));
    }
    internal Result Run(RhinoDoc doc, RunMode mode)
    {
      running++;
      try { return RunCommand(doc, mode); }
      finally { running--; }
    }
  }
}
