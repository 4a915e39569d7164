using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// Application settings, kept in a file in the user's application data folder (mAppSetDef) and
/// read from it at start.
/// </summary>
public static class AppConfig
{
    /// <summary>
    /// The settings kept in the settings file.
    /// </summary>
    [Serializable()]
    public class AppSettings
    {
        /// <summary>The last-run date, hidden by DateCodec.</summary>
        public string binary = "";
        /// <summary>Address of the licence server; by default the stand-in on this machine.</summary>
        public string LicenseServerAddress = "http://127.0.0.1:8731/ServiceGGServer";
        /// <summary>No licence message box in Grasshopper.</summary>
        public bool bSuppressLicense;
        /// <summary>Numbers are written with a decimal point rather than a comma.</summary>
        public bool bDOT = true;

        /// <summary>
        /// Writes the settings to fileName, making its folder when needed; returns the file name.
        /// </summary>
        public string SaveAppSettingsFile(string fileName)
        {
            string folder = Path.GetDirectoryName(fileName);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            using (StreamWriter writer = new StreamWriter(fileName))
                new XmlSerializer(typeof(AppSettings)).Serialize(writer, this);
            return fileName;
        }

        /// <summary>
        /// The settings read from fileName; the defaults when the file is missing or unreadable.
        /// </summary>
        public static AppSettings Load(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                    using (StreamReader reader = new StreamReader(fileName))
                        return (AppSettings)new XmlSerializer(typeof(AppSettings)).Deserialize(reader);
            }
            catch (Exception) { }
            return new AppSettings();
        }
    }

    internal static string mAppSetDef = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZenviNia", "ZenviNia.settings.xml");
    internal static AppSettings mSettings = AppSettings.Load(mAppSetDef);
    /// <summary>Identifies this installation in support requests.</summary>
    internal static Guid mCookie = Guid.NewGuid();
    /// <summary>Application name and line end of the export header "# IFC4REV2/&lt;mAppName&gt;.4.0.0&lt;mHeaderLineEnd&gt;".</summary>
    internal static string mAppName = "ZenviNia";
    internal static string mHeaderLineEnd = " #";
}
