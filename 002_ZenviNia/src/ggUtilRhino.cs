/*
 * BranoRia is the Rhino-side helper that registers itself as Instance when constructed. It holds
 * an analysis model and an event watcher and handles startup, shutdown with a settings save, and
 * reading and writing document options as XML. It also opens a support mail and reads plug-in
 * persistent settings. ssiUtilListApply builds a scripted Rhino command that applies or clears a
 * node or element list. It runs only while its static all flag is set and no command is active.
 */
using System;
using Rhino;
using Rhino.Commands;
using Rhino.Collections;
using System.IO;
using Rhino.Render;
using Newtonsoft.Json.Linq;
using Rhino.PlugIns;
using ZenviNia.Structure;
using System.Windows.Forms;
using System.Diagnostics;
using Rhino.DocObjects;
using Rhino.Display;

namespace ZenviNia
{
    /// <summary>
    /// Utility Plugin of the gg library specific to Rhinoceros
    /// @nosubgrouping
    /// </summary>
    public class BranoRia
    {
        /// <summary>
        /// This stays null if no plug-in is found under that name; GetSetting then returns defaults
        /// without storing them.
        /// </summary>
        private Rhino.PlugIns.PlugIn mPlug = null;

        private static BranoRia mInstance = null;
        /// <summary>
        /// Each constructor call overwrites Instance, so the last BranoRia built is the one other
        /// code reaches.
        /// </summary>
        public static BranoRia Instance { get { return mInstance; } private set { mInstance = value; } }
        internal ZenviNia.Structure.StructureAnalysisModel sam = new ZenviNia.Structure.StructureAnalysisModel();
        internal SolviFen.RHINOEventWatcher eventWatcher = new SolviFen.RHINOEventWatcher();
        public BranoRia()
        {
            BranoRia.Instance = this;
            mPlug = RhinoApp.GetPlugInObject(branoRiaLus.mName) as PlugIn;
        }
        public bool init()
        {
            try
            {
                // init turns list commands on and resets and enables the event watcher before
                // doing any date handling.
                ssiUtilListApply.all = true;
                enableExceptions(); // initializes enabled
                DateTime dtvreq = DateTime.Today;
                // The decoded string is parsed as four year digits, two month digits, and the
                // remainder as the day.
                string s = digita2.Decode(Resources.XmlResources.binary);
                DateTime dtactual = new DateTime(int.Parse(s.Substring(0, 4)), int.Parse(s.Substring(4, 2)), int.Parse(s.Substring(6)));
                // If today is later than the stored date, today is encoded back into the resource,
                // so the stored date only moves forward.
                if (dtvreq.CompareTo(dtactual) > 0)
                {
                    // Zero-padding keeps the fixed layout the parser above expects.
                    string yr = dtvreq.Year.ToString("D4");
                    string mo = dtvreq.Month.ToString("D2");
                    string day = dtvreq.Day.ToString("D2");
                    Resources.XmlResources.binary = digita2.Encode(yr + mo + day);
                }
                return true;
            }
            catch (Exception ex)
            {
                // A failure is only printed; init returns true on both paths.
                ggBasic.printMessage(ex.Message);
            }
            return true;
        }
        public void SaveAppSettings()
        {
            try
            {
                string msg = Resources.XmlResources.SaveAppSettingsFile(Resources.gendir);
                ggBasic.printMessage("Settings saved to file=" + msg);
            }
            catch (Exception ex)
            {
                ggBasic.printMessage("Settings save error: " + ex.Message + ' ' + ex.StackTrace);
            }
        }
        public bool unload()
        {
            // Settings are saved on unload, and errors are reported inside SaveAppSettings rather
            // than thrown.
            SaveAppSettings();
            return true;
        }
        public bool ReadDocument(string xmlString)
        {
            try
            {
                // A null or empty string leaves the current activeOptions untouched.
                if (!string.IsNullOrEmpty(xmlString))
                {                   
                    ZenviNia.Structure.StructureModel.activeOptions = new StructDocOptions(xmlString);
                    // A length factor of zero is replaced with 0.001 so the option never holds
                    // zero.
                    if (ZenviNia.Structure.StructureModel.activeOptions.mLengthFactor == 0)
                        ZenviNia.Structure.StructureModel.activeOptions.mLengthFactor = 0.001;
                }
            }
            catch (Exception )
            {
                // Any parse failure resets the options to ones built from an empty string; the
                // method returns false on every path.
                ZenviNia.Structure.StructureModel.activeOptions = new StructDocOptions("");
            }
            return false;
        }
        public string writeDoc()
        {
            try
            {
                // If serialising throws, an empty string is returned instead.
                return ZenviNia.Structure.StructureModel.activeOptions.getXMLString();
            }
            catch (Exception ) { }
            return "";
        }
        /// <summary>
        /// The export extension is written through the ref parameter, and the export description is
        /// returned.
        /// </summary>
        public string AddFileType(ref string extension)
        {
            extension = ZenviNia.Structure.StructureAnalysisModel.ExportEx;
            return ZenviNia.Structure.StructureAnalysisModel.Export;
        }
        public int updateLicense()
        {
            // This returns 3 when the license check fails and 0 otherwise.
            if (!ggServerComms.validLicense())
                return 3;
            return 0;
        }
        public Result requestSupport()
        {
            string RUI = RhinoApp.ExeVersion.ToString();
            string sr = RhinoApp.ExeServiceRelease.ToString();
            string build = RhinoApp.BuildDate.ToString("yyyyMMdd");
            string exe = RhinoApp.Version.ToString();
            // The version string reads "ExeVersion-ServiceRelease (Version) build".
            string version = string.Format("{0}-{1} ({2}) {3}", RUI, sr, exe, build);
            string bodyData = "";
            bodyData += "<request>";
            // gendir and userName are joined with no separator.
            bodyData = bodyData + "<user>" + Resources.gendir + Resources.userName.ToString() + "</user>";
            bodyData = bodyData + "<version>" + version + "</version>";
            bodyData += "<app>miriNex</app>";
            bodyData += "</request>";
            System.Diagnostics.Process chrome = new System.Diagnostics.Process();
            string url = "mailto:support@support-desk.example?subject=Support Request";
            // The request XML is percent-escaped with Uri.EscapeDataString and appended to the
            // mail body. Starting a process on a mailto URL lets the shell open the default mail
            // handler.
            url = url + "&body=Please DO NOT change any of the following data or email might be considered spam and deleted!" + Uri.EscapeDataString(bodyData);
            chrome.StartInfo.FileName = url;
            chrome.Start();
            return Result.Success;
        }
        public Result requestLicense()
        {
            ggServerComms.requestLicense();
            return Result.Success;
        }
        public int disableEventWatcher()
        {
            // This reads the watcher through the static instance rather than this object, and
            // returns 3 when it is disabled.
            if (!mInstance.eventWatcher.isEnabled())
                return 3;
            return 0;
        }
        internal bool enableExceptions()
        {
            SolviFen.RHINOEventWatcher watcher = eventWatcher;
            // The watcher is reset before it is enabled, so it starts from a cleared state.
            watcher.reset();
            eventWatcher.enable(true);
            return true;
        }
        /// <summary>
        /// A stored value is returned when present. Otherwise the default is written to the
        /// settings and returned, so the next call finds it.
        /// </summary>
        public string GetSetting(string key, string defaultValue)
        {
            Rhino.PersistentSettings settings = null;
            if (mPlug != null)
                settings = mPlug.Settings;
            if (settings != null)
            {
                string val;
                if (settings.TryGetString(key, out val))
                    return val;
                // The setting doesn't exist yet so create it.
                settings.SetString(key, defaultValue);
            }
            return defaultValue;
        }
        /// <summary>
        /// This works the same way as the string overload, using the bool accessors.
        /// </summary>
        public bool GetSetting(string key, bool defaultValue)
        {
            Rhino.PersistentSettings settings = null;
            if (mPlug != null)
                settings = mPlug.Settings;
            if (settings != null)
            {
                bool val;
                if (settings.TryGetBool(key, out val))
                    return val;
                // The setting doesn't exist yet so create it.
                settings.SetBool(key, defaultValue);
            }
            return defaultValue;
        }
    }
    public class ssiUtilListApply
    {
        public static string mCmdName = branoRiaLus.mProduct + "_ApplyList";
        public static string mMode = "Mode";
        public static string mSelect = "Selected";
        public static string mView = "Visible";
        public static string mNodes = "Nodes";
        public static string mElements = "Elements";
        public static string mType = "Type";
        public static string mTrue = "File";
        public static string mFalse = "Clipboard";
        public static string mResetHidden = "UnHide";
        public static string mClear = "Clear";
        /// <summary>
        /// mListDef holds the list only while RunScript executes, then it is cleared to empty.
        /// </summary>
        public static string mListDef = "";
        /// <summary>
        /// When all is false, both list methods return without doing anything.
        /// </summary>
        internal static bool all = true;

        public static void applyListCmd(bool nodes, bool select, string list)
        {
            if (all)
            {
                // Skipping while any command is active keeps the script from starting inside
                // another command.
                if (Rhino.Commands.Command.InCommand())
                    return;
                string cmd = mCmdName + " " + mType + "=";
                if (nodes)
                    cmd += mNodes;
                else
                    cmd += mElements;
                cmd = cmd + " " + mMode + "=";
                if (select)
                    cmd += mSelect;
                else
                    cmd += mView;
                mListDef = list;
                // Quotes are stripped so the list stays one quoted argument, and a null list
                // becomes "". For example, nodes=true, select=false and list 1,"2" give: name
                // Type=Nodes Mode=Visible "1,2".
                cmd = cmd + " \"" + (list ?? "").Replace("\"", "") + "\"";
                RhinoApp.RunScript(cmd, false);
                mListDef = "";
            }
        }
        public static void clearListCmd()
        {
            if (all)
            {
                if (Rhino.Commands.Command.InCommand())
                    return;
                // The Clear option is passed as a bare word after the command name.
                RhinoApp.RunScript(mCmdName + " " + mClear, false);
            }
        }
    }
}
