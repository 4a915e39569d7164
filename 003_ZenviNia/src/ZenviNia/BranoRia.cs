/*
 * Holds the plug-in's single current instance, which the host calls into for load and unload,
 * document options, model reading, summaries, IFC export and import, support and licence requests,
 * and persistent settings. The constructor must run before Instance is used, because Instance is
 * set there. The instance keeps the current analysis model and the event watcher. openModel
 * replaces the model only after a read succeeds, and the summary, clipboard and IFC export methods
 * read whatever model is current. ssiUtilListApply builds a LIST command line that selects or
 * views nodes or elements and runs it as a script. It does nothing while another command is
 * running.
 */
using System;

using System.Windows.Forms;

namespace ZenviNia
{
  public class BranoRia
  {
    /// <summary>
    /// Each constructor call overwrites this field, so Instance returns the last BranoRia built and
    /// is null before the first one.
    /// </summary>
    private static BranoRia _Instance;
    /// <summary>
    /// Source of the persistent settings used by GetSetting; may be null, in which case GetSetting
    /// only returns its defaults.
    /// </summary>
    private Rhino.PlugIns.PlugIn mPlugIn;

    public static BranoRia Instance
    {
      get { return _Instance; }
      private set { _Instance = value; }
    }
    
    /// <summary>
    /// Replaced only by a successful openModel; getSummary, extractNodes and ConvertToIFC read it.
    /// </summary>
    internal Structure.StructureAnalysisModel analysisModel = new Structure.StructureAnalysisModel();
    internal SolviFen.RHINOEventWatcher eventWatcher = new SolviFen.RHINOEventWatcher();

    public BranoRia(Rhino.PlugIns.PlugIn rcPlugin)
    {
      mPlugIn = rcPlugin;
      Instance = this;
    }

    /// <summary>
    /// Returns true in every case. An exception is printed, not thrown, so if the date step fails
    /// the event watcher is already running.
    /// </summary>
    public bool init()
    {
      try
      {        
        // Marks the list commands usable; the static constructor of ssiUtilListApply also sets
        // this flag.
        ssiUtilListApply.initialized = true;

        InitializeEventWatcher();

        DateTime current = DateTime.Today;
        String date = DateCodec.DenoisedString(AppConfig.mSettings.binary);
        // The decoded string is read as fixed-width digits: characters 0-3 are the year, 4-5 the
        // month and the rest the day. A malformed value throws and falls to the catch.
        DateTime documentation = new DateTime(int.Parse(date.Substring(0, 4)), int.Parse(date.Substring(4, 2)), int.Parse(date.Substring(6)));
        // The stored date only moves forward: it is replaced only when today is later, so an
        // earlier system date leaves it unchanged.
        if (current.CompareTo(documentation) > 0)
        {
          // D4 and D2 padding writes the same fixed layout that the parse above expects; for
          // example, month 3 becomes "03".
          String curString = current.Year.ToString("D4") + current.Month.ToString("D2") + current.Day.ToString("D2");
          AppConfig.mSettings.binary = DateCodec.NoisedString(curString);
        }
      }
      catch (Exception e)
      {
        ggBasic.printMessage(e.Message);
      }
      return true;
    }
    
    public void SaveAppSettings()
    {
      try
      {
        // SaveAppSettingsFile returns the name of the file written, and that name is printed.
        String fileName = AppConfig.mSettings.SaveAppSettingsFile(AppConfig.mAppSetDef);
        ggBasic.printMessage("ZenviNia application settings saved: " + fileName);
      }
      catch (Exception e)
      {
        ggBasic.printMessage("Failed to save application settings file: " + e.Message + "\n" + e.StackTrace);
      }
    }

    /// <summary>
    /// Always returns true; a failed save is only printed by SaveAppSettings.
    /// </summary>
    public bool unload()
    {
      SaveAppSettings();
      return true;
    }

    internal bool InitializeEventWatcher()
    {
      // The global transform is refreshed before watching is switched on.
      eventWatcher.updateGlobalTransform();
      eventWatcher.SetWatching(true);
      return true;
    }

    /// <summary>
    /// A null or empty string leaves DocOptions as they were. A parse failure resets them to
    /// options built from an empty string. The method returns false on every path.
    /// </summary>
    public bool ReadDocument(String xmlString)
    {
      try
      {
        if (!String.IsNullOrEmpty(xmlString))
        {
          Structure.StructureModel.DocOptions = new StructDocOptions(xmlString);
          // A tolerance of zero read from the document is replaced by 0.001.
          if (Structure.StructureModel.DocOptions.mTolerance == 0)
            Structure.StructureModel.DocOptions.mTolerance = 0.001;
          if (Structure.StructureModel.DocOptions.mUIUpdate)
            BranoRia.Instance.eventWatcher.IsWatching();
        }
      }
      catch (Exception e)
      {
        Structure.StructureModel.DocOptions = new StructDocOptions("");
      }
      return false;
    }
    /// <summary>
    /// Any exception while serializing is swallowed, and an empty string is returned instead.
    /// </summary>
    public String writeDoc()
    {
      try
      {
        return Structure.StructureModel.DocOptions.getXMLString();
      }
      catch (Exception e)
      {
      }
      return "";
    }    
    /// <summary>
    /// The extension comes back through the ref parameter; the return value is the title key.
    /// </summary>
    public String AddFileType(ref String extension)
    {
      extension = Structure.StructureAnalysisModel.ProjectNumberKey;
      return Structure.StructureAnalysisModel.ApplicationTitleKey;
    }

    /// <summary>
    /// Returns 0 when the licence file was imported and 3 when it was not.
    /// </summary>
    public int updateLicense()
    {
      int retVal = 0;
      if (!LicenseManager.ImportLicenseFile())
        retVal = 3;
      return retVal;
    }

    // Reads a model file (or the clipboard) into a new analysis model, which becomes the plug-in's
    // model once it is read, and draws it into doc.
    public bool openModel(Rhino.RhinoDoc doc, String file, bool fromFile, bool interactive)
    {
      try
      {
        // The read goes into a new model, so a failed or throwing read keeps the previous
        // analysisModel.
        Structure.StructureAnalysisModel model = new Structure.StructureAnalysisModel();
        if (!model.ReadModel(doc, fromFile, interactive, file))
          return false;
        analysisModel = model;
        return true;
      }
      catch (Exception e)
      {
        ggBasic.printMessage("Failed to read model: " + e.Message);
      }
      return false;
    }

    public int extractNodes()
    {
      return StructModelTools.CopyModelToClipboard(analysisModel);
    }

    public Rhino.Commands.Result requestSupport()
    {
      int exeVersion = Rhino.RhinoApp.ExeVersion;
      String exeVersionString = exeVersion.ToString();
      exeVersion = Rhino.RhinoApp.ExeServiceRelease;
      // The major version and service release are joined as "major.release"; for example, 7 and 4
      // give "7.4".
      String exeServiceReleaseString = exeVersion.ToString();

      String buildDate = Rhino.RhinoApp.BuildDate.ToString("yyyy-MM-dd");
      String rhinoVersion = Rhino.RhinoApp.Version.ToString();

      // Placeholder {3}, the build date, comes before {2}, the full version, so the text reads
      // "Rhino 7.4 (build: yyyy-MM-dd), <version>".
      String sysString = String.Format("Rhino {0}.{1} (build: {3}), {2}",
        exeVersionString, exeServiceReleaseString, rhinoVersion, buildDate);

      String arg = "";
      arg += "MODE=License&Client=GGRHIN";
      // Info carries the settings definition followed directly by the cookie and a closing '|'.
      arg = arg + "&Info=" + AppConfig.mAppSetDef + AppConfig.mCookie.ToString() + "|";
      arg = arg + "&System=" + sysString + "&Message=\"";
      arg += "Enter text to support team here...";
      arg += "\"";

      System.Diagnostics.Process p = new System.Diagnostics.Process();
      String address = "https://support.example/start/Support-Request/";
      address = address + "?ref=" + arg;

      p.StartInfo.FileName = address;
      // Starting the process with the address as FileName opens the support page with the query
      // string attached.
      p.Start();

      return Rhino.Commands.Result.Success;
    }
    public Rhino.Commands.Result requestLicense()
    {
      LicenseManager.ShowLicenseRequestDialog();
      return Rhino.Commands.Result.Success;
    }
    /// <summary>
    /// Returns 3 when the watcher is not running and 0 after stopping it.
    /// </summary>
    public int disableEventWatcher()
    {
      if(!Instance.eventWatcher.IsWatching())
        return 3;
      Instance.eventWatcher.StopWatching();
      return 0;
    }

    /// <summary>
    /// When the key is missing, the default is written into the settings so later reads find it.
    /// Without a plug-in or settings, only the default is returned.
    /// </summary>
    public String GetSetting(String key, String defaultValue)
    {
      Rhino.PersistentSettings settings=null;
      if (mPlugIn != null)
        settings = mPlugIn.Settings;
      if (settings!=null)
      {
        String value;
        if(settings.TryGetString(key, out value))
          return value;
        settings.SetString(key, defaultValue);
      }      
      return defaultValue;
    }
    /// <summary>
    /// Same lookup as the string overload, for bool values.
    /// </summary>
    public bool GetSetting(String key, bool defaultValue)
    {
      Rhino.PersistentSettings settings=null;
      if (mPlugIn != null)
        settings = mPlugIn.Settings;
      if (settings!=null)
      {
        bool value;
        if(settings.TryGetBool(key, out value))
          return value;
        settings.SetBool(key, defaultValue);
      }      
      return defaultValue;
    }

    /// <summary>
    /// Prints the counts of the model read from the selected objects: nodes, elements, the
    /// sections those elements use and the loads on them. Returns a Result code.
    /// </summary>
    public int getSummary()
    {
      Structure.StructureAnalysisModel model = StructModelTools.ReadModelFromScene(analysisModel, "Select structural elements for summary", true);
      // A null model, for example from a cancelled selection, gives the Cancel result code.
      if (model == null)
        return (int)Rhino.Commands.Result.Cancel;
      System.Collections.Generic.HashSet<int> nodes = new System.Collections.Generic.HashSet<int>();
      System.Collections.Generic.HashSet<int> elements = new System.Collections.Generic.HashSet<int>();
      System.Collections.Generic.HashSet<int> sections = new System.Collections.Generic.HashSet<int>();
      // Last is an inclusive upper index; empty (null) slots are skipped, and the set holds slot
      // indices.
      for (int i = 0; i <= model.AnalysisModel.Nodes.Last; i++)
        if (model.AnalysisModel.Nodes[i] != null)
          nodes.Add(i);
      for (int i = 0; i <= model.AnalysisModel.Elements.Last; i++)
      {
        Structure.Elements.StructElem elem = model.AnalysisModel.Elements[i];
        if (elem == null)
          continue;
        // Elements are keyed by their own Index rather than by the loop slot.
        elements.Add(elem.Index);
        // The set counts each section once, however many elements share its propId.
        if (analysisModel.AnalysisModel.PropSections[elem.propId] != null)
          sections.Add(elem.propId);
      }
      int loads = 0;
      // Node loads list node ids, the other loads element ids.
      foreach (Structure.StructLoads.StructLoad load in analysisModel.AnalysisModel.Loads)
        if (load != null && load.ListIds().Exists(id => load is Structure.StructLoads.StructLoadNode ? nodes.Contains(id) : elements.Contains(id)))
          loads++;
      ggBasic.printMessage("Nodes: " + nodes.Count + ", Elements: " + elements.Count + ", Sections: " + sections.Count + ", Loads: " + loads);
      return 0;
    }

    // Asks on the command line for a file path; null when nothing usable is given.
    static String GetPath(String prompt)
    {
      Rhino.Input.Custom.GetString gs = new Rhino.Input.Custom.GetString();
      gs.SetCommandPrompt(prompt);
      // A non-string result such as a cancel, or an empty string, gives null.
      if (gs.Get() != Rhino.Input.GetResult.String || String.IsNullOrEmpty(gs.StringResult()))
        return null;
      // Whitespace is trimmed before the quotes so a pasted path such as ` "C:\a b.ifc" ` becomes
      // C:\a b.ifc.
      return gs.StringResult().Trim().Trim('"');
    }

    /// <summary>
    /// Writes the analysis model (nodes as point connections, then elements as members) to an
    /// IFC file whose path the user gives. True when the file was written.
    /// </summary>
    public bool ConvertToIFC()
    {
      String path = GetPath("IFC file to write");
      if (path == null)
        return false;
      try
      {
        Ifc.DatabaseIfc db = new Ifc.DatabaseIfc(false, Ifc.ModelView.Ifc4NotAssigned);
        Ifc.IfcProject project = new Ifc.IfcProject(db, System.IO.Path.GetFileNameWithoutExtension(path), Ifc.IfcUnitAssignment.Length.Metre);
        Ifc.IfcStructuralAnalysisModel sam = new Ifc.IfcStructuralAnalysisModel(project, "Analysis", Ifc.IfcAnalysisModelTypeEnum.LOADING_3D);
        Structure.StructureAnalysisModel.ConvertToIfcOptions options = new Structure.StructureAnalysisModel.ConvertToIfcOptions();
        Structure.StructureModel.TypeCache cache = new Structure.StructureModel.TypeCache();
        int nodes = 0, members = 0;
        // Each node gets a fresh empty list; only nodes whose ToIfc returns an object are counted.
        for (int i = 0; i <= analysisModel.AnalysisModel.Nodes.Last; i++)
          if (analysisModel.AnalysisModel.Nodes[i] != null && analysisModel.AnalysisModel.Nodes[i].ToIfc(sam, options, new System.Collections.Generic.List<int>()) != null)
            nodes++;
        // One TypeCache is shared across all members during the export.
        for (int i = 0; i <= analysisModel.AnalysisModel.Elements.Last; i++)
          if (analysisModel.AnalysisModel.Elements[i] != null && analysisModel.AnalysisModel.Elements[i].ToIfcStructuralMember(sam, options, cache) != null)
            members++;
        // A failed write returns false without printing a message.
        if (!db.WriteFile(path))
          return false;
        ggBasic.printMessage("IFC written: " + path + " (" + nodes + " nodes, " + members + " members)");
        return true;
      }
      catch (Exception e)
      {
        ggBasic.printMessage("Failed to write IFC: " + e.Message);
      }
      return false;
    }

    /// <summary>
    /// Converts the structural analysis model of an IFC file whose path the user gives through
    /// ggGHUtil.BakeFromIFC. True when the conversion was done.
    /// </summary>
    public bool convertFromIFC()
    {
      String path = GetPath("IFC file to read");
      if (path == null)
        return false;
      // The conversion appends to log by ref, and the log is printed only when it is not empty.
      String log = "";
      try
      {
        // The IFC model goes through the Grasshopper import's own path, licence check first, to the
        // analysis program's file beside the IFC file.
        bool done = ggGHUtil.BakeFromIFC(new Ifc.DatabaseIfc(path), true, System.IO.Path.ChangeExtension(path, ".lsa"), new Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions(1), ref log);
        if (!String.IsNullOrEmpty(log))
          ggBasic.printMessage(log);
        return done;
      }
      catch (Exception e)
      {
        ggBasic.printMessage("Failed to read IFC: " + e.Message);
      }
      return false;
    }

    /// <summary>
    /// The object scripts reach through the host (GetPlugInObject): an SSIScript; klsID is set to
    /// its class id.
    /// </summary>
    public static object GetPlugInObjectInterface(ref Guid klsID)
    {
      klsID = typeof(SSIScript).GUID;
      return new SSIScript();
    }
  }

  public class ssiUtilListApply
  {
    /// <summary>
    /// Keywords joined by applyListCmd and clearListCmd into the LIST command line.
    /// </summary>
    public static String mCmdName, mMode, mSelect, mView, mNodes, mElements, mType, mTrue, mFalse, mResetHidden, mClear;

    /// <summary>
    /// Holds the list text only while the LIST script runs; it is empty otherwise.
    /// </summary>
    public static String mListDef;

    internal static bool initialized;

    /// <summary>
    /// Also sets initialized, so the list commands work even before BranoRia.init runs.
    /// </summary>
    static ssiUtilListApply()
    {
      mCmdName = AppInfo.PlugInName + " LIST";
      mMode = "MODE=";
      mSelect = "SELECT";
      mView = "VIEW";
      mNodes = "NODES";
      mElements = "ELEMENTS";
      mType = "TYPE=";
      mTrue = "TRUE";
      mFalse = "FALSE";
      mResetHidden = "PREVIOUSLYHIDDEN";
      mClear = "CLEAR";
      mListDef = "";
      initialized = true;
    }

    /// <summary>
    /// For example, nodes=true, select=false and list "1-5" run "&lt;PlugInName&gt; LIST TYPE=NODES
    /// MODE=VIEW "1-5"".
    /// </summary>
    public static void applyListCmd(bool nodes, bool select, String list)
    {
      if (initialized)
      {
        // Does nothing while another command is running.
        if (Rhino.Commands.Command.InCommand())
          return;
        String command = mCmdName + " " + mType;
        if (nodes)
          command += mNodes;
        else
          command += mElements;
        command += " " + mMode;
        if (select)
          command += mSelect;
        else
          command += mView;
        // The list is published in mListDef for the duration of RunScript and cleared once
        // RunScript returns.
        mListDef = list;
        command += " \"" + list + "\"";

        Rhino.RhinoApp.RunScript(command, false);
        mListDef = "";
      }
    }

    /// <summary>
    /// Runs "&lt;PlugInName&gt; LIST CLEAR" under the same guards as applyListCmd.
    /// </summary>
    public static void clearListCmd()
    {
      if (initialized)
      {
        if (Rhino.Commands.Command.InCommand())
          return;
        Rhino.RhinoApp.RunScript(mCmdName + " " + mClear, false);
      }
    }
  }
}
