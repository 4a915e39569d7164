using System;

namespace ZenviNia
{
    /// <summary>
    /// Names shown to the user.
    /// </summary>
    internal static class AppInfo
    {
        internal static string PlugInName = "ZenviNia";
        internal static string LicenseMessage = "ZenviNia needs a licence confirmed by the licence server";
        /// <summary>Separator between the parts of a licence message.</summary>
        internal static string ajw = Environment.NewLine;
    }
}
