/*
 * File-import plug-in that loads at startup and requires license acceptance before loading.
 * Import, document persistence and the exposed plug-in object are handed to BranoRia through
 * BranoRia.Instance. OnLoad creates and initialises a BranoRia before the other overrides use it.
 * When a .3dm is saved, the text from writeDoc goes into this plug-in's chunk. When the file is
 * opened, that text is passed back to BranoRia.ReadDocument.
 */
using System.Runtime.InteropServices;
using System;
using Rhino;
using Rhino.FileIO;
using Rhino.PlugIns;
using System.Reflection;
using System.Security.Policy;
using Rhino.DocObjects;

// The host reads the plug-in id from the assembly's Guid.
[assembly: Guid("0A49C87E-A441-48E0-A51D-14BB635DAD93")]

namespace ZenviNia
{
  public class ggPluginAssembly : FileImportPlugIn
  {
    internal static string strCmdPref = "seldaFen" ;
    public static Guid mPlugInID = new Guid("{0A49C87E-A441-48E0-A51D-14BB635DAD93}");
    internal static string mName = "seldaFen" ;
    internal static string fileDesc = "Lorvilor (*.mdl)" ;
    internal static string dlgFileDesc = "Lorvilor Structural Data (*.mdl)|*.mdl" ;
    internal static string abrev = "Lorvilor" ;
    internal static string mExt = ".mdl" ;
    internal static string mStrModelTypeAbrev = "LORVILOR";
    internal static string mStrModelType = "LORVILOR";
    internal static string mSSITAG = "gg" + abrev;
    /// <summary>
    /// Static fields initialise in textual order, so strCmdPref is already set and this becomes
    /// seldaFenZZLicenseRequest.
    /// </summary>
    internal static string mLicRequest = strCmdPref + "ZZLicenseRequest" ;
    internal static string mVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
    internal static bool mInit = true;
    public override PlugInLoadTime LoadTime { get { return PlugInLoadTime.AtStartup; } }

    protected override LoadReturnCode OnLoad(ref string errorMessage)
    {
      var key = "AcceptedEULA";
      PersistentSettings settings = Settings;
      // If this plug-in's own flag is unset and the other plug-in is loaded, that plug-in's
      // settings are checked and written instead, so one acceptance serves both.
      if (!settings.GetBool(key, false))
      {
        object plugin = RhinoApp.GetPlugInObject(BullAntPlugin.mPlgInGuid);
        if (plugin != null)
          settings = PersistentSettings.FromPlugInId(BullAntPlugin.mPlgInGuid);
        if (!settings.GetBool(key, false))
        {
          ZenviNia.Forms.EulaForm dlg = new Forms.EulaForm();
          dlg.Title = "End User License Agreement " + Name;
          dlg.Topmost = true;
          // Declining or closing the dialog stops loading; the flag is saved only after
          // acceptance.
          if (!dlg.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow))
          {
            return LoadReturnCode.ErrorNoDialog; 
          }
          settings.SetBool(key, true);
        }
      }
      int majv = 7;
      if (RhinoApp.Version.Major < majv)
        return LoadReturnCode.ErrorNoDialog;
      // An initialisation exception only fills errorMessage, and loading continues to the base
      // implementation.
      try
      {
        BranoRia gu = new BranoRia(this);
        gu.init();
      }
      catch (Exception ex)
      {
        errorMessage = ex.Message;
      }
      return base.OnLoad(ref errorMessage);
    }

    protected override void OnShutdown()
    {
      BranoRia.Instance.unload();
    }

    protected override FileTypeList AddFileTypes(FileReadOptions options)
    {
      FileTypeList res = new FileTypeList();
      string extension = "";
      string desc = "" ;
      // BranoRia sets the extension by reference and returns the description shown in the open
      // dialog.
      desc = BranoRia.Instance.AddFileType(ref extension);
      res.AddFileType(desc, extension);
      return res;
    }

    protected override bool ReadFile(string filename, int index, Rhino.RhinoDoc doc, FileReadOptions options)
    {
      return BranoRia.Instance.openModel(doc, filename, true, false);
    }
    protected override bool ShouldCallWriteDocument(FileWriteOptions options)
    {
      // No plug-in data is written for file versions 2 or 3, or when only selected objects are
      // saved.
      if (options.FileVersion == 2 || options.FileVersion == 3)
        return false;
      if (options.WriteSelectedObjectsOnly)
        return false;
      return true;
    }
    protected override void WriteDocument(Rhino.RhinoDoc doc, BinaryArchiveWriter archive, FileWriteOptions options)
    {
      string res = BranoRia.Instance.writeDoc() ;
      if (!string.IsNullOrEmpty(res))
      {
        archive.Write3dmChunkVersion(1, 0);
        archive.WriteString(res);
      }
    }
    protected override void ReadDocument(Rhino.RhinoDoc doc, BinaryArchiveReader archive, FileReadOptions options)
    {
      int major = 0;
      int minor = 0;
      // Read errors are swallowed so the document still opens; the chunk version is read but never
      // checked.
      try
      {
        archive.Read3dmChunkVersion(out major, out minor);
        string xml = archive.ReadString();
        if(!string.IsNullOrEmpty(xml))
          BranoRia.Instance.ReadDocument(xml);
      }
      catch (Exception)
      {
      }
    }
    public override object GetPlugInObject()
    {
        Guid klsID = Guid.Empty;
        var objectInterface = BranoRia.GetPlugInObjectInterface(ref klsID);
        return objectInterface;
    }
  }
}
