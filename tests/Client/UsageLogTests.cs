/*
 * Drives the usage-log client end to end through the registry and the log file. SetUp points the
 * local user data directory at a new temp folder. Each test starts a UsageLog, logs through it and
 * disposes it; Entries then reads the written file back as LogEntry objects, and Names reduces
 * them to command names. Set writes a setting and nulls SettingsManager's private _instance, and
 * TearDown deletes the registry values the tests write before removing the folder. Start alone
 * writes two entries, a startup command and the environment, which is why every expected name list
 * opens with "Application Startup" and null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Elnerex.UsageLog.Client;
using Elnerex.UsageLog.Client.Environment;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Microsoft.Win32;
using NUnit.Framework;

namespace Program.Tests.Client
{
    [TestFixture]
    public class UsageLogTests
    {
        /// <summary>
        /// Temp folder for the current test, registered as the local user data directory; TearDown
        /// deletes it with all its contents.
        /// </summary>
        private string _folder;

        /// <summary>
        /// Asked of the settings on each read, so it follows the values Set writes during a test.
        /// </summary>
        private string LogFile
        {
            get { return SettingsManager.GetSettings().GetLogFilePath(); }
        }

        /// <summary>
        /// A new Guid names the folder, so no test sees another test's log file; Set also nulls the
        /// settings instance after writing the value.
        /// </summary>
        [SetUp]
        public void UseOwnLogFolder()
        {
            _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Set(Constants.LocalUserDataDirectoryValueName, _folder, RegistryValueKind.String);
        }

        /// <summary>
        /// DeleteValue is called with false, so values a test never wrote are skipped without
        /// error; Set with a null name writes nothing and only nulls SettingsManager's _instance
        /// before the next test.
        /// </summary>
        [TearDown]
        public void RestoreSettings()
        {
            Delete(Registry.CurrentUser, Constants.MmSettingsKeyName, Constants.LocalUserDataDirectoryValueName, Constants.UsageLogBufferSizeValueName,
                Constants.UsageLogFileSizeLimitValueName, Constants.UsageLogFolderSizeLimitValueName, "ColorScheme");
            Delete(Registry.LocalMachine, Constants.MmSettingsKeyName, Constants.ProductVersionMajorValueName, Constants.ProductVersionMinorValueName, Constants.ProductVersionBuildValueName);
            Delete(Registry.LocalMachine, Constants.MmInstallerKeyName, "InstallTime");
            Set(null, null, RegistryValueKind.String);
            Directory.Delete(_folder, true);
        }

        [Test]
        public void StartLogsTheStartupCommandAndTheEnvironment()
        {
            // Major 8, minor 1 and build 2 must come back as the version "8.1.2". The install time
            // is written in the MM-dd-yyyy|HH:mm:ss form, 10.5 days back, and the test expects 19
            // trial days remaining from it.
            RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionMajorValueName, 8, RegistryValueKind.DWord);
            RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionMinorValueName, 1, RegistryValueKind.DWord);
            RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.ProductVersionBuildValueName, 2, RegistryValueKind.DWord);
            RegistryUtils.WriteHklmRegistryValue(Constants.MmInstallerKeyName, "InstallTime", DateTime.UtcNow.AddDays(-10.5).ToString("MM-dd-yyyy|HH:mm:ss"), RegistryValueKind.String);
            // A ColorScheme of 3 is expected to be reported as MmColorScheme.Black.
            Set("ColorScheme", 3, RegistryValueKind.DWord);

            // Dispose writes the buffered entries, so the file holds Start's startup and
            // environment entries before they are read.
            Started().Dispose();

            List<LogEntry> entries = Entries();
            // The log file is named after the client Guid carried in the entries, plus ".txt".
            Assert.AreEqual(entries[0].ClientGuid + ".txt", Path.GetFileName(LogFile));
            Assert.AreEqual("Application Startup", entries[0].EntryInformation.CommandInformation.Name);
            EnvironmentInfo environment = entries[1].EntryInformation.EnvironmentInformation;
            Assert.AreEqual(System.Environment.OSVersion.VersionString, environment.OperatingSystem.Version);
            Assert.AreEqual("8.1.2", environment.MindManager.Version);
            Assert.AreEqual(MmColorScheme.Black, environment.MindManager.ColorScheme);
            Assert.AreEqual(19, environment.MindManager.Trial.DaysRemaining);
            Assert.IsTrue(environment.Video.Displays[0].Bounds.Width > 0);
        }

        [Test]
        public void CommandEventsAndEventsAreLogged()
        {
            UsageLog log = Started();
            // The UI kind, both ribbon tab ids, the task pane tab and the context menu passed here
            // are read back from the third entry below.
            log.LogCommandEvent("mm.topicDelete", "Delete", null, "Context Menu", CommandContextUI.ContextMenu, "mmHome.Tab", null, "mmInsert.Tab", "TaskPaneTabReference", null, "node", true, "en");
            log.LogEvent(EventType.Command, Command("Open"));
            log.Dispose();

            // The null is the environment entry that Start writes; the two logged commands follow
            // in call order.
            CollectionAssert.AreEqual(new[] { "Application Startup", null, "Delete", "Open" }, Names());
            CommandContext context = Entries()[2].EntryInformation.CommandInformation.CommandContext;
            Assert.AreEqual(new object[] { CommandContextUI.ContextMenu, "mmHome.Tab", "mmInsert.Tab", "TaskPaneTabReference", "node" },
                new object[] { context.CommandContextUI, context.RibbonTab.ID, context.RibbonTab.PreviousId, context.TaskPaneTab.Id, context.ContextMenu });
        }

        [Test]
        public void TheEnvironmentIsLoggedWithThePartsTheClientSets()
        {
            IEnvironmentInfo environment = new EnvironmentInfo();
            environment.Initialize();
            AddInsInfo addIns = new AddInsInfo();
            addIns.SetAddIns(new[] { "Elnerex.MmPlayerExport" });
            environment.SetAddIns(addIns);
            QatInfo qat = new QatInfo();
            qat.SetContents(new[] { "mm.fileSave" });
            environment.SetQat(qat);
            environment.SetRibbon(new RibbonInfo(WindowState.Minimized));
            environment.SetTaskPane(new TaskPaneInfo("TaskPaneTabReference"));
            environment.SetWindow(new WindowInfo(WindowState.Maximized));
            environment.SetPanAndZoom(new PanAndZoomInfo(true));
            environment.SetPurchasedStatus(new PurchasedStatusInfo(true));
            environment.SetAutomaticSignIn(new AutomaticSignInInfo(true));

            UsageLog log = Started();
            log.LogEnvironment(environment);
            log.Dispose();

            // Entries 0 and 1 come from Start, so index 2 is the environment logged by the test.
            EnvironmentInfo e = Entries()[2].EntryInformation.EnvironmentInformation;
            Assert.AreEqual(new object[] { "Elnerex.MmPlayerExport", "mm.fileSave", WindowState.Minimized, "TaskPaneTabReference", WindowState.Maximized, true, true, true },
                new object[] { e.AddIns.AddIns[0], e.Qat.Contents[0], e.Ribbon.State, e.TaskPane.ActivePane, e.Window.State, e.PanAndZoom.Visible, e.PurchasedStatus.PurchasedStatus, e.AutomaticSignIn.AutomaticSignIn });
        }

        [Test]
        public void ShutDownIsLoggedAndDisposeFlushesEverything()
        {
            UsageLog log = Started();
            log.LogEvent(EventType.Command, Command("Open"));
            // ShutDown adds the shutdown entry but leaves the file empty. The first Dispose writes
            // all four entries; the second Dispose and disposing a log that was never started add
            // no entries.
            log.ShutDown();
            Assert.AreEqual(0, new FileInfo(LogFile).Length);
            log.Dispose();
            log.Dispose();
            new UsageLog().Dispose();

            CollectionAssert.AreEqual(new[] { "Application Startup", null, "Open", "Application Shutdown" }, Names());
        }

        [Test]
        public void GeneralEventsAreDropped()
        {
            UsageLog log = Started();
            log.LogEvent(EventType.General, Command("Dropped"));
            log.LogEvent(EventType.Command, Command("Kept"));
            log.Dispose();

            CollectionAssert.AreEqual(new[] { "Application Startup", null, "Kept" }, Names());
        }

        [Test]
        public void EntriesAreFlushedWhenTheBufferIsFullAndNotBefore()
        {
            // With a buffer of 3, Start's two entries plus Third fill it and nothing is written.
            // Fourth finds the buffer full, so the three buffered entries are written, while
            // Fourth stays buffered until Dispose.
            Set(Constants.UsageLogBufferSizeValueName, 3, RegistryValueKind.DWord);
            UsageLog log = Started();
            log.LogEvent(EventType.Command, Command("Third"));
            Assert.AreEqual(0, new FileInfo(LogFile).Length);

            log.LogEvent(EventType.Command, Command("Fourth"));
            CollectionAssert.AreEqual(new[] { "Application Startup", null, "Third" }, Names());
            log.Dispose();
        }

        [TestCase(50, true)]
        [TestCase(1, false)]
        public void AtTheFileSizeLimitTheLogIsArchivedAndPastTheFolderLimitTheOldestFileDeleted(int folderSizeLimit, bool oldFileKept)
        {
            // The file limit goes in as a QWord of 10240 and the folder limit as a DWord; the
            // existing 10000-character log file written below is the one that gets archived.
            Set(Constants.UsageLogFileSizeLimitValueName, 10240L, RegistryValueKind.QWord);
            Set(Constants.UsageLogFolderSizeLimitValueName, folderSizeLimit, RegistryValueKind.DWord);
            string logFolder = SettingsManager.GetSettings().GetLogFolderPath();
            string oldFile = Path.Combine(logFolder, "old.txt");
            Directory.CreateDirectory(logFolder);
            // old.txt is 2 MB. The case with limit 1 expects it deleted as the oldest file, and
            // the case with 50 expects it kept.
            File.WriteAllBytes(oldFile, new byte[2 * Constants.BytesPerMegabyte]);
            File.WriteAllText(LogFile, new string('x', 10000));

            Started().Dispose();

            // Archives are named <user Guid>.<17 digits>.txt. Exactly one must exist and hold the
            // old log unchanged, while the live file starts over with only Start's two entries.
            string[] archived = Directory.GetFiles(logFolder, SettingsManager.GetSettings().GetUserGuid() + ".*.txt");
            Assert.AreEqual(1, archived.Length);
            StringAssert.IsMatch(@"^[-0-9a-f]{36}\.\d{17}\.txt$", Path.GetFileName(archived[0]));
            Assert.AreEqual(new string('x', 10000), File.ReadAllText(archived[0]));
            Assert.AreEqual(oldFileKept, File.Exists(oldFile));
            CollectionAssert.AreEqual(new[] { "Application Startup", null }, Names());
        }

        private static UsageLog Started()
        {
            UsageLog log = new UsageLog();
            log.Start();
            return log;
        }

        /// <summary>
        /// The name fills both of CommandInfo's first two arguments, with a ribbon context on
        /// mmHome.Tab; Names reads it back from CommandInformation.Name.
        /// </summary>
        private static CommandInfo Command(string name)
        {
            return new CommandInfo(name, name, null, "Ribbon", new CommandContext(CommandContextUI.Ribbon, null, null, "mmHome.Tab", null, null, null), false, "en");
        }

        /// <summary>
        /// Writes the value under the HKCU settings key when a name is given. It then nulls
        /// SettingsManager's private static _instance through reflection. Tests read settings only
        /// after this call, and TearDown passes a null name to get the reset alone.
        /// </summary>
        private static void Set(string name, object value, RegistryValueKind kind)
        {
            if (name != null)
            {
                RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, name, value, kind);
            }
            typeof(SettingsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// CreateSubKey opens the key, creating it if needed, and DeleteValue with false ignores
        /// absent values.
        /// </summary>
        private static void Delete(RegistryKey hive, string keyName, params string[] names)
        {
            using (RegistryKey key = hive.CreateSubKey(keyName))
            {
                foreach (string name in names)
                {
                    key.DeleteValue(name, false);
                }
            }
        }

        private List<LogEntry> Entries()
        {
            // FileShare.ReadWrite lets the file be read while the log may still hold it open, as
            // it does before Dispose in the buffer test.
            using (StreamReader reader = new StreamReader(new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // The file is a run of LogEntry elements with no root. It is wrapped in the
                // ArrayOfLogEntry root that XmlSerializer expects for a List<LogEntry>.
                return (List<LogEntry>)new XmlSerializer(typeof(List<LogEntry>)).Deserialize(new StringReader("<ArrayOfLogEntry>" + reader.ReadToEnd() + "</ArrayOfLogEntry>"));
            }
        }

        private List<string> Names()
        {
            // Entries without CommandInformation, such as the environment entry, map to null.
            return Entries().ConvertAll(e => e.EntryInformation.CommandInformation == null ? null : e.EntryInformation.CommandInformation.Name);
        }
    }
}
