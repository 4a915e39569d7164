using System;
using System.IO;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using ZenviNia;
using ZenviNia.MellaVex;

/// <summary>
/// The licence check. A licence is valid only when the licence server (its address is the
/// setting AppConfig.mSettings.LicenseServerAddress) confirms it; there is no key and no offline
/// pass. A server that refuses, fails or cannot be reached leaves the licence not valid.
/// </summary>
internal static class LicenseManager
{
    internal enum LicenseStatus { Invalid, Valid, Expired }

    /// <summary>Client name sent with every request.</summary>
    private const string Client = "GGRHIN";
    private static LicenseStatus? lastStatus;
    private static string lastMessage = "";

    /// <summary>
    /// Sends one request to the licence server and reads its answer. The answer confirms a licence
    /// only as an XML document whose Status element is "Valid" (or "Expired" for an expired one);
    /// anything else, a fault or no answer is Invalid, with message saying why.
    /// </summary>
    private static LicenseStatus Request(string kind, string content, ref string message)
    {
        string xml = new XElement("LicenseRequest",
            new XElement("Kind", kind),
            new XElement("Machine", Environment.MachineName),
            new XElement("Product", AppInfo.PlugInName),
            new XElement("Content", content ?? "")).ToString();
        ServiceGGServerClient client = null;
        try
        {
            client = new ServiceGGServerClient(new BasicHttpBinding(), new EndpointAddress(AppConfig.mSettings.LicenseServerAddress));
            // A WinForms synchronization context left by a dialog on this thread is not pumped while
            // the call blocks; without one, the reply does not wait for it.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            string answer;
            try
            {
                answer = client.LicenseRequest(Client, xml, AppInfo.PlugInName, Environment.UserName);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(context);
            }
            client.Close();
            LicenseStatus status;
            XElement reply = XElement.Parse(answer);
            string text = (string)reply.Element("Status");
            if (text != null && Enum.TryParse(text, false, out status) && Enum.IsDefined(typeof(LicenseStatus), status))
            {
                message = (string)reply.Element("Message") ?? "";
                return status;
            }
            message = "The licence server gave no licence status. ";
        }
        catch (Exception e)
        {
            if (client != null)
                client.Abort();
            message = "The licence server did not confirm a licence: " + e.Message + " ";
        }
        return LicenseStatus.Invalid;
    }

    /// <summary>
    /// The status last confirmed by the server; the server is asked when it has not been yet.
    /// </summary>
    internal static LicenseStatus ValidateWithoutRefresh(ref string message)
    {
        if (lastStatus == null)
            return ValidateLicenseWithRetry(ref message);
        message = lastMessage;
        return lastStatus.Value;
    }

    /// <summary>
    /// Asks the server again, up to three times while it does not answer Valid.
    /// </summary>
    internal static LicenseStatus ValidateLicenseWithRetry(ref string message)
    {
        LicenseStatus status = LicenseStatus.Invalid;
        for (int attempt = 0; attempt < 3 && status != LicenseStatus.Valid; attempt++)
            status = Request("Validate", "", ref message);
        lastStatus = status;
        lastMessage = message;
        return status;
    }

    internal static LicenseStatus CheckLicense()
    {
        string message = "";
        return ValidateWithoutRefresh(ref message);
    }

    /// <summary>
    /// Lets the user pick a licence file and sends it to the server; true only when the server
    /// confirms it.
    /// </summary>
    internal static bool ImportLicenseFile()
    {
        string fileName;
        using (OpenFileDialog dialog = new OpenFileDialog() { Title = "Import licence file", Filter = "Licence files (*.lic)|*.lic|All files (*.*)|*.*" })
        {
            if (dialog.ShowDialog() != DialogResult.OK)
                return false;
            fileName = dialog.FileName;
        }
        string message = "";
        LicenseStatus status = Request("Import", File.ReadAllText(fileName), ref message);
        lastStatus = status;
        lastMessage = message;
        if (status != LicenseStatus.Valid)
            ggBasic.printMessage(message);
        return status == LicenseStatus.Valid;
    }

    /// <summary>
    /// Sends a licence request for this machine and user and shows the server's answer.
    /// </summary>
    internal static void ShowLicenseRequestDialog()
    {
        string message = "";
        LicenseStatus status = Request("Request", "", ref message);
        MessageBox.Show(status == LicenseStatus.Valid ? "Licence granted." : "Licence request not granted. " + message, "License", MessageBoxButtons.OK);
    }
}
