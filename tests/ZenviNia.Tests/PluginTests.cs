/*
 * Drives the plug-in's commands and plug-in overrides through reflection as xUnit facts against
 * the active document. The constructor points the settings variable at a fresh temporary folder
 * and reserves a free loopback port for a local licence server that refuses requests. It then
 * empties the document and builds the plug-in and BranoRia; Dispose stops the server and deletes
 * the folder. Run swaps the console streams so a command's prompts read scripted answers and its
 * printed text is captured, while AnswerDialogs fills in or closes any windows a command opens.
 * Most facts first import a small portal model written into the folder, then check the document,
 * the clipboard, files or printed text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.FileIO;
using Rhino.PlugIns;
using Xunit;
using ZenviNia.Structure;

// The commands share the console, the clipboard and the active document.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenviNia.Tests
{
  // Each test begins behind the EULA: the plug-in object and BranoRia are built directly, OnLoad is not run.
  public class PluginTests : IDisposable
  {
    /// <summary>
    /// The portal model has a comment line, three nodes, a column from node 1 to 2 and a beam from
    /// node 2 to 3, written as tab-separated records, plus one IPE 300 section record. The facts
    /// rely on these counts: three nodes, two elements and one section.
    /// </summary>
    static readonly string[] Model = {
      "# portal",
      "NODE 1 0 0 0", "NODE 2 0 0 3", "NODE 3 4 0 3",
      string.Join("\t", "ELEMENT", "1", "", "Column", "", "0", "2", "1", "2", "1", "0", "1", "0", "0", "0", "0", "MID", ""),
      string.Join("\t", "ELEMENT", "2", "", "Beam", "", "0", "2", "2", "3", "1", "0", "1", "0", "0", "0", "0", "MID", ""),
      "CONTINUE,1,IPE 300,,,IPE300,YES,ROLLED,0" };

    /// <summary>
    /// xUnit builds a new instance for each fact, so each fact gets its own folder, and Dispose
    /// removes it with everything in it.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "PluginTests" + Guid.NewGuid().ToString("N"));
    readonly ggPluginAssembly plugin;
    readonly BranoRia branoRia;
    readonly LicenceServer.RefusingLicenceServer server;

    public PluginTests()
    {
      Directory.CreateDirectory(folder);
      // This is set before the plug-in is built, so anything that reads this variable during
      // construction sees the test's folder.
      Environment.SetEnvironmentVariable("RHINO_STANDIN_SETTINGS", folder);
      // Binding to port 0 lets the system pick a free port. The listener is stopped at once so the
      // licence server can take that same port.
      TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      // The licence address and the server share the port, so licence calls made by the commands
      // reach this local server.
      AppConfig.mSettings.LicenseServerAddress = "http://127.0.0.1:" + port + "/ServiceGGServer";
      server = new LicenceServer.RefusingLicenceServer(AppConfig.mSettings.LicenseServerAddress);
      server.Start();
      // The document is emptied before the plug-in is built because the active document outlives
      // each test instance, and earlier facts leave objects in it.
      ClearDocument();
      plugin = new ggPluginAssembly();
      branoRia = new BranoRia(plugin);
      branoRia.init();
    }

    public void Dispose()
    {
      // The server is stopped before the folder goes, and the recursive delete also removes files
      // that commands wrote there.
      server.Dispose();
      Directory.Delete(folder, true);
    }

    // Runs the command as a script would, its prompts answered by the lines given; out gets what it printed.
    static Result Run(Command command, out string printed, params string[] answers)
    {
      // The original streams are kept so the finally block can restore them even when the command
      // throws.
      TextReader stdin = Console.In;
      TextWriter stdout = Console.Out;
      StringWriter output = new StringWriter();
      // Each answer becomes one line, and the trailing newline ends the last one, so an empty
      // string answers a prompt with Enter.
      Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
      Console.SetOut(output);
      try
      {
        // RunCommand is non-public, so it is invoked by reflection with RunMode.Scripted against
        // the active document. Any exception it throws comes out wrapped in a
        // TargetInvocationException.
        return (Result)typeof(Command).GetMethod("RunCommand", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, new object[] { RhinoDoc.ActiveDoc, RunMode.Scripted });
      }
      finally
      {
        Console.SetIn(stdin);
        Console.SetOut(stdout);
        // printed is assigned after the streams are restored, so it holds everything the command
        // wrote during the run.
        printed = output.ToString();
      }
    }

    static void ClearDocument()
    {
      // Every object found under default enumerator settings is deleted by its id.
      foreach (RhinoObject o in RhinoDoc.ActiveDoc.Objects.GetObjectList(new ObjectEnumeratorSettings()))
        RhinoDoc.ActiveDoc.Objects.Delete(o.Id, true);
    }

    /// <summary>
    /// This calls a non-public instance method looked up on the declaring type. Invoking a virtual
    /// member through its base declaration still dispatches to the plug-in's override.
    /// </summary>
    static object CallPlugIn(PlugIn plugin, Type declaring, string name, params object[] args)
      => declaring.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(plugin, args);

    string ModelFile()
    {
      // The model is written afresh on each call, so the same path can be handed to several
      // commands in one fact.
      string path = Path.Combine(folder, "portal.mdl");
      File.WriteAllLines(path, Model);
      return path;
    }

    void Import()
    {
      // ReadFile is called directly with index 0 and default read options, and it must return true
      // or the fact stops here.
      Assert.True((bool)CallPlugIn(plugin, typeof(FileImportPlugIn), "ReadFile", ModelFile(), 0, RhinoDoc.ActiveDoc, new FileReadOptions()));
    }

    /// <summary>
    /// This is a depth-first walk over a control's descendants: each child comes before its own
    /// children, and c itself is not yielded.
    /// </summary>
    static IEnumerable<Control> All(Control c)
    {
      foreach (Control x in c.Controls)
      {
        yield return x;
        foreach (Control y in All(x))
          yield return y;
      }
    }

    // Runs run while a person answers the dialogs it shows: a file dialog picks file, any other window is closed. Gives the
    // titles of the windows closed.
    static List<string> AnswerDialogs(string file, Action run)
    {
      List<string> closed = new List<string>();
      // A Windows Forms timer ticks through the thread's message loop, so it still fires while a
      // modal dialog shown by run pumps messages. Every 200 ms it handles whichever forms are
      // open.
      using (Timer timer = new Timer { Interval = 200 })
      {
        timer.Tick += (s, e) =>
        {
          // The open forms are copied first because closing a form changes Application.OpenForms
          // during the loop.
          foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
          {
            // A form with a button labelled Open, with the ampersand mnemonic stripped, is treated
            // as a file dialog.
            Button open = All(form).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Open");
            if (open != null)
            {
              // The file goes into the first editable combo box, and First throws if the form has
              // none. When file is null, the text is set to null.
              All(form).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
              open.PerformClick();
            }
            else
            {
              // Titles are recorded before closing, in the order the forms are met.
              closed.Add(form.Text);
              form.Close();
            }
          }
        };
        timer.Start();
        // run executes on this thread. The timer is disposed when run returns, so no tick fires
        // afterwards.
        run();
      }
      return closed;
    }

    [Fact]
    public void VersionPrintsTheAssemblyVersion()
    {
      Assert.Equal(Result.Success, Run(new ssiVerCommand(), out string printed));
      // The expected text is built from the plug-in assembly's own version, so the check holds
      // when the version changes.
      Assert.Contains(" Version " + typeof(ggPluginAssembly).Assembly.GetName().Version, printed);
    }

    [Fact]
    public void ImportOfAModelFileGivesItsNodesAndElementsInTheDocument()
    {
      Import();
      StructureModelBuilder model = branoRia.analysisModel.AnalysisModel;
      // Nodes and Elements can hold null slots, so the counts skip nulls. The three nodes and two
      // elements come from Model.
      Assert.Equal(3, model.Nodes.Count(n => n != null));
      // Each node's point object is found in the document by the node's Guid and must sit at the
      // node's RawPoint.
      foreach (StructNode node in model.Nodes.Where(n => n != null))
        Assert.Equal(node.RawPoint, ((Rhino.Geometry.Point)RhinoDoc.ActiveDoc.Objects.Find(node.Guid).Geometry).Location);
      Assert.Equal(2, model.Elements.Count(e => e != null));
      foreach (Structure.Elements.StructElem element in model.Elements.Where(e => e != null))
        Assert.NotNull(RhinoDoc.ActiveDoc.Objects.Find(element.Guid));
    }

    [Fact]
    public void ImportFromTheClipboardReadsTheModelWhenTheInputIsSwitched()
    {
      // The clipboard gets the same records as the file, joined with newlines.
      Clipboard.SetText(string.Join("\n", Model));
      // Input flips the toggle from File to Clipboard; Enter ends the prompt.
      Assert.Equal(Result.Success, Run(new GGInterpret(), out string printed, "Input", ""));
      Assert.Equal(3, branoRia.analysisModel.AnalysisModel.Nodes.Count(n => n != null));
    }

    [Fact]
    public void ScriptedImportFromAFileAsksItsPathOnTheCommandLine()
    {
      // Cancel at the option prompt ends the command: the path that follows is not read.
      Assert.Equal(Result.Cancel, Run(new GGInterpret(), out string printed, "Cancel", ModelFile()));
      // Enter keeps File; the path is answered at the next prompt.
      Assert.Equal(Result.Success, Run(new GGInterpret(), out printed, "", ModelFile()));
      // Two elements show that the path answered at the second prompt was read.
      Assert.Equal(2, branoRia.analysisModel.AnalysisModel.Elements.Count(e => e != null));
    }

    [Fact]
    public void ImportOfAMissingFileKeepsTheModelRead()
    {
      Import();
      // The first model is kept so the next check can confirm, by reference, that the failed
      // import does not replace it.
      StructureAnalysisModel read = branoRia.analysisModel;
      // Enter keeps File input, and the answered path points at a file that was never written.
      Assert.NotEqual(Result.Success, Run(new GGInterpret(), out string printed, "", Path.Combine(folder, "missing.mdl")));
      Assert.Same(read, branoRia.analysisModel);
    }

    [Fact]
    public void ExportOfNodesPutsTheRecordsOfTheImportedModelOnTheClipboard()
    {
      Import();
      // The clipboard is first set to a marker, so the Contains check cannot pass on text left by
      // an earlier fact.
      Clipboard.SetText("-");
      Assert.Equal(Result.Success, Run(new exportCoords(), out string printed, ""));
      string text = Clipboard.GetText();
      // The node records come back in the same form and order as in Model, each followed by a
      // newline.
      Assert.Contains("NODE 1 0 0 0\nNODE 2 0 0 3\nNODE 3 4 0 3\n", text);
    }

    [Fact]
    public void SummaryCountsTheModelOfTheSelectedElement()
    {
      Import();
      // Elements[2] is the element numbered 2 in Model, which is the beam from node 2 to node 3.
      Guid beam = branoRia.analysisModel.AnalysisModel.Elements[2].Guid;
      // The beam's Guid answers the selection prompt, so the summary covers just the beam, its two
      // nodes and its one section.
      Assert.Equal(Result.Success, Run(new getSelectionSumm(), out string printed, beam.ToString()));
      Assert.Contains("Nodes: 2, Elements: 1, Sections: 1, Loads: 0", printed);
      // Answering Cancel at the selection prompt makes the command return Cancel.
      Assert.Equal(Result.Cancel, Run(new getSelectionSumm(), out printed, "Cancel"));
    }

    [Fact]
    public void IfcRoundTripThroughTheTwoCommandsGivesTheSameModelBehindTheLicence()
    {
      Import();
      string ifc = Path.Combine(folder, "portal.ifc");
      // The export command writes the IFC file to the path answered at its prompt.
      Assert.Equal(Result.Success, Run(new ggConvertToIFC(), out string printed, ifc));
      // The conversion back stays behind its licence check, which the stand-in server refuses.
      Assert.Equal(Result.Failure, Run(new ggConvertFromIFC(), out printed, ifc));
      // The absence of an .lsa file beside the IFC file shows that the refused command wrote
      // nothing.
      Assert.False(File.Exists(Path.ChangeExtension(ifc, ".lsa")));
      // Behind the check, the file reads back into the same model.
      StructureAnalysisModel read = new StructureAnalysisModel();
      ((Ifc.IfcProject)new Ifc.DatabaseIfc(ifc).Context).extractStructureAnalysis(read, new Ifc.IfcStructuralAnalysisModel.ConvertFromIfcOptions(1));
      StructureModelBuilder model = read.AnalysisModel;
      // The facts do not rely on node order after reading, so the points are sorted by X, then Z,
      // giving (0,0,0), (0,0,3), (4,0,3).
      Assert.Equal(new[] { new Rhino.Geometry.Point3d(0, 0, 0), new Rhino.Geometry.Point3d(0, 0, 3), new Rhino.Geometry.Point3d(4, 0, 3) },
        model.Nodes.Where(n => n != null).Select(n => n.RawPoint).OrderBy(p => p.X).ThenBy(p => p.Z));
      Assert.Equal(2, model.Elements.Count(e => e != null));
      // The analysis-program file gets the two members as lines, each carrying the section.
      string text = GhDocumentTest.Report(read);
      Assert.Contains("SURFACE LINE1 ATTACH NAME NODE 1 NODE 2", text);
      Assert.Contains("SURFACE LINE2 ATTACH NAME NODE 2 NODE 3", text);
      // Only the start of the section record is checked, so the area value after "A =" is not
      // compared.
      Assert.Contains("Name = GeometryLine1 Title = \"IPE 300\" A = ", text);
      Assert.Contains("ggSet Type = GeometryLine1, LINE1;", text);
      Assert.Contains("ggSet Type = GeometryLine1, LINE2;", text);
    }

    [Fact]
    public void SaveSettingsWritesTheSettingsFileAndPrintsItsPath()
    {
      // The settings path is static, so it is saved here and restored in finally to keep later
      // facts on the usual path.
      string saved = AppConfig.mAppSetDef;
      // The app subfolder is not created by the test, so the file check passes only if the command
      // creates it.
      AppConfig.mAppSetDef = Path.Combine(folder, "app", "ZenviNia.settings.xml");
      try
      {
        Assert.Equal(Result.Success, Run(new ggSaveSettingsCommand(), out string printed));
        Assert.True(File.Exists(AppConfig.mAppSetDef));
        Assert.Contains(AppConfig.mAppSetDef, printed);
      }
      finally { AppConfig.mAppSetDef = saved; }
    }

    [Fact]
    public void DisableEventWatcherStopsTheWatcher()
    {
      // The watcher must already be running right after init.
      Assert.True(branoRia.eventWatcher.IsWatching());
      Assert.Equal(Result.Success, Run(new disableEventWatcher(), out string printed));
      Assert.False(branoRia.eventWatcher.IsWatching());
    }

    [Fact]
    public void LicenceRequestGoesToTheServerWhichRefuses()
    {
      Result result = Result.Nothing;
      // No file is given because this command is expected to show no file dialog; any window it
      // opens is closed and its title recorded.
      List<string> closed = AnswerDialogs(null, () => result = Run(new SSIRequestLicense(), out string printed));
      Assert.Equal(Result.Success, result);
      Assert.Equal(new[] { "License" }, closed);
      // A request count above zero shows that the command contacted the local server.
      Assert.True(server.RequestCount > 0);
      // After the refusal, the licence check may report any status except Valid.
      Assert.NotEqual(LicenseManager.LicenseStatus.Valid, LicenseManager.CheckLicense());
    }

    [Fact]
    public void LicenceUpdateOfAPickedFileIsReportedInvalid()
    {
      string licence = Path.Combine(folder, "user.lic");
      File.WriteAllText(licence, "KEY=1234");
      Result result = Result.Nothing;
      string printed = "";
      // The file dialog is answered with the licence file's path, and other windows are closed.
      AnswerDialogs(licence, () => result = Run(new SSIUpdateLicense(), out printed));
      Assert.Equal(Result.Failure, result);
      Assert.True(server.RequestCount > 0);
      // The refusal must appear in the command's printed text.
      Assert.Contains("refused", printed);
    }

    [Fact]
    public void DocumentOptionsAreWrittenIntoTheArchiveAndReadBack()
    {
      // A non-default tolerance marks the options, so reading back defaults would fail the final
      // check.
      StructureModel.DocOptions.mTolerance = 0.25;
      MemoryStream archive = new MemoryStream();
      // ShouldCallWriteDocument must return true, or Rhino would skip WriteDocument on save.
      Assert.True((bool)CallPlugIn(plugin, typeof(PlugIn), "ShouldCallWriteDocument", new FileWriteOptions()));
      CallPlugIn(plugin, typeof(PlugIn), "WriteDocument", RhinoDoc.ActiveDoc, new BinaryArchiveWriter(archive), new FileWriteOptions());
      // The options are reset between writing and reading, so a tolerance of 0.25 can only come
      // from the archive.
      StructureModel.DocOptions = new StructDocOptions();
      // The stream is rewound so ReadDocument starts at the first byte that was written.
      archive.Position = 0;
      CallPlugIn(plugin, typeof(PlugIn), "ReadDocument", RhinoDoc.ActiveDoc, new BinaryArchiveReader(archive), new FileReadOptions());
      Assert.Equal(0.25, StructureModel.DocOptions.mTolerance);
    }

    [Fact]
    public void ReadDocumentOfADamagedStringFallsBackToDefaultOptions()
    {
      StructureModel.DocOptions.mTolerance = 0.25;
      string damaged = StructureModel.DocOptions.getXMLString();
      // Half of the XML string is cut off so it cannot be parsed, and the options must then match
      // those of a freshly built StructDocOptions.
      branoRia.ReadDocument(damaged.Substring(0, damaged.Length / 2));
      Assert.Equal(new StructDocOptions("").getXMLString(), StructureModel.DocOptions.getXMLString());
    }

    [Fact]
    public void ScriptObjectOpensAModelFile()
    {
      // GetPlugInObject must return an SSIScript.
      SSIScript script = Assert.IsType<SSIScript>(plugin.GetPlugInObject());
      Assert.True(script.openModel(ModelFile()));
      // The three point objects in the document match the three nodes of Model.
      Assert.Equal(3, RhinoDoc.ActiveDoc.Objects.GetObjectList(new ObjectEnumeratorSettings()).Count(o => o.Geometry is Rhino.Geometry.Point));
    }
  }
}
