/*
 * Writes product version 8.0 build 217, resource language and install time to the machine keys and
 * a colour scheme to the user key, all before the UsageLog is created. The log is then started,
 * given three command events and one environment snapshot, then shut down and disposed. Only after
 * that is the log file path read from the settings and printed with its whole text.
 */
using System;
using System.IO;
using Elnerex.UsageLog.Client;
using Elnerex.UsageLog.Client.Environment;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Microsoft.Win32;

// Does MindManager's part: seeds what its installer and options store, logs through UsageLog, prints the log file.
class Program
{
    static void Main()
    {
        RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionMajorValueName, "8", RegistryValueKind.String);
        RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionMinorValueName, "0", RegistryValueKind.String);
        RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionBuildValueName, "217", RegistryValueKind.String);
        RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ResourceLanguageValueName, "en", RegistryValueKind.String);
        // The install time is ten days before now in UTC, given as month-day-year and 24-hour time
        // joined by a pipe.
        RegistryUtils.WriteHklmRegistryValue(Constants.MmInstallerKeyName, "InstallTime", DateTime.UtcNow.AddDays(-10).ToString("MM-dd-yyyy|HH:mm:ss"), RegistryValueKind.String);
        // The enum is cast to int because the value is stored as a DWord.
        RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, "ColorScheme", (int)MmColorScheme.Silver, RegistryValueKind.DWord);

        UsageLog log = new UsageLog();
        log.Start();
        log.LogCommandEvent("mm.fileSave", "Save", null, "Ribbon", CommandContextUI.Ribbon, "mmHome.Tab", null, "mmInsert.Tab", null, null, null, false, "en");
        log.LogCommandEvent("mm.topicDelete", "Delete", null, "Context Menu", CommandContextUI.ContextMenu, null, null, null, "TaskPaneTabReference", null, "node", true, "en");
        // This is the same kind of event as the two calls above, but it is built directly as a
        // CommandInfo whose context sets only the Backstage UI.
        log.LogEvent(EventType.Command, new CommandInfo("mm.fileOpen", "Open", null, "Backstage", new CommandContext(CommandContextUI.Backstage, null, null, null, null, null, null), false, "en"));

        // The environment is set up with Initialize, filled by the setters below and passed once
        // to LogEnvironment.
        IEnvironmentInfo environment = new EnvironmentInfo();
        environment.Initialize();
        AddInsInfo addIns = new AddInsInfo();
        addIns.SetAddIns(new[] { "Elnerex.MmPlayerExport", "Elnerex.WebDav.FileExplorer.2" });
        environment.SetAddIns(addIns);
        QatInfo qat = new QatInfo();
        qat.SetContents(new[] { "mm.fileSave", "mm.editUndo" });
        environment.SetQat(qat);
        environment.SetRibbon(new RibbonInfo(WindowState.Minimized));
        environment.SetTaskPane(new TaskPaneInfo("TaskPaneTabReference"));
        environment.SetWindow(new WindowInfo(WindowState.Maximized));
        environment.SetPanAndZoom(new PanAndZoomInfo(true));
        environment.SetPurchasedStatus(new PurchasedStatusInfo(false));
        environment.SetAutomaticSignIn(new AutomaticSignInInfo(true));
        log.LogEnvironment(environment);

        log.ShutDown();
        log.Dispose();

        string file = SettingsManager.GetSettings().GetLogFilePath();
        Console.WriteLine(file);
        // ReadAllText throws if no file exists at that path.
        Console.WriteLine(File.ReadAllText(file));
    }
}
