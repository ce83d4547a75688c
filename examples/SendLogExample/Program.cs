using System;
using System.IO;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Elnerex.UsageLog.Sender;
using Microsoft.Win32;

// Sends the newest archived usage log in the log folder to the usage-log server whose address is given (the UsageLogServerUri
// setting). A file given second is first put in the log folder as an archived log, as the client would.
class Program
{
    static void Main(string[] args)
    {
        RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.UsageLogServerUriValueName, args[0], RegistryValueKind.String);
        RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.AllowLoggingValueName, 1, RegistryValueKind.DWord);
        if (args.Length > 1)
        {
            string folder = SettingsManager.GetSettings().GetLogFolderPath();
            Directory.CreateDirectory(folder);
            File.Copy(args[1], Path.Combine(folder, SettingsManager.GetSettings().GetLogArchiveFilename()));
        }
        bool uploadFailed = false;
        Sender sender = new Sender();
        bool sent = sender.SendLog(ref uploadFailed);
        Console.WriteLine(sent ? "Sent" : uploadFailed ? "Upload failed" : "Not sent: " + sender.ErrorMessage);
    }
}
