/*
 * Starts the real log sender program from the build output, through Client.UsageLog's
 * StartLogService or directly, and watches it from outside. It checks the window by title, the
 * process through /proc, the Run registry value that starts it at login, and the zip the server
 * stores for an archived log. SetUp turns logging on, records the program folder as the
 * installation path and makes sure the Run key exists. TearDown kills the senders this run
 * started, deletes the files in _files, removes those registry values and resets the upload
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Microsoft.Win32;
using NUnit.Framework;

// In UsageLogServerSetUp's namespace: the server setting names the usage-log server stand-in, the log folder exists.
namespace Elnerex.UsageLog.Sender.Tests.Service
{
    [TestFixture]
    public class LogSenderServiceTests
    {
        /// <summary>
        /// Build output of the sender project, found relative to the test directory.
        /// </summary>
        private static readonly string Folder = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../005_ElnerexUsageLogSender/MmDesignPartner/bin/Debug"));
        private static readonly string Program = Path.Combine(Folder, Constants.LogSenderApplnName);
        private readonly List<string> _files = new List<string>();

        // Under Mono every program's process is named after mono, so the sender programs this run started are found by their command line.
        private static List<Process> Senders()
        {
            string self = Process.GetCurrentProcess().Id.ToString();
            return Process.GetProcesses().Where(p =>
            {
                // /proc/<pid>/stat reads like "123 (mono) S 456 ...". Split after ')' and then on
                // spaces gives "", "S", "456", so index 2 is the parent pid, compared with this
                // process's id. Processes that exit during the scan throw IOException and are
                // skipped.
                try { return File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains(Constants.LogSenderApplnName) && File.ReadAllText("/proc/" + p.Id + "/stat").Split(')')[1].Split(' ')[2] == self; }
                catch (IOException) { return false; }
            }).ToList();
        }

        private static bool Wait(Func<bool> done)
        {
            // Polls up to 100 times, 200 ms apart (about 20 s). It checks once more at the end so
            // the result reflects the latest state.
            for (int i = 0; i < 100 && !done(); i++) Thread.Sleep(200);
            return done();
        }

        private static bool WindowShown()
        {
            // FindWindow yields 0 when no window has this title.
            return Utils.FindWindow(null, Constants.LogSenderWindowTitle) != 0;
        }

        // An archived log in the log folder; returns the file that the server stores it as.
        private string ArchivedLog()
        {
            string name = Guid.NewGuid() + ".20240101000000000";
            string file = Path.Combine(SettingsManager.GetSettings().GetLogFolderPath(), name + ".txt");
            File.Copy(Constants.TestLogFileName, file);
            _files.Add(file);
            _files.Add(Path.Combine(Environment.GetEnvironmentVariable("USAGELOG_SERVER_FOLDER"), name + ".zip"));
            // _files[1] is this log's zip only on the first ArchivedLog call of a test; TearDown
            // clears the list.
            return _files[1];
        }

        private static object RunValue()
        {
            // GetValue returns null when the value is absent. SetUp creates the Run key so
            // OpenSubKey finds it.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Constants.WinStartUpApplns))
                return key.GetValue(Constants.LogSenderApplnName);
        }

        [SetUp]
        public void SetUp()
        {
            RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.AllowLoggingValueName, 1, RegistryValueKind.DWord);
            // The assertion on the Run value expects StartLogService to launch and register
            // Program, the file in this folder.
            RegistryUtils.WriteHklmRegistryValue(Constants.MmInstallerKeyName, Constants.MMInstallationPath, Folder, RegistryValueKind.String);
            Registry.CurrentUser.CreateSubKey(Constants.WinStartUpApplns).Close();
        }

        [TearDown]
        public void TearDown()
        {
            // Only processes this test run started are killed, matched by their parent pid.
            Senders().ForEach(p => p.Kill());
            _files.ForEach(File.Delete);
            _files.Clear();
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.WinStartUpApplns))
                key.DeleteValue(Constants.LogSenderApplnName, false);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.MmSettingsKeyName))
                key.DeleteValue(Constants.AllowLoggingValueName);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Constants.MmInstallerKeyName))
                key.DeleteValue(Constants.MMInstallationPath);
            SettingsManager.GetSettings().SetFailedAttempts(0);
            SettingsManager.GetSettings().SetUploadInterval(Constants.DefaultUploadInterval);
        }

        [Test]
        public void StartLogServiceStartsTheSenderThatSendsTheLogsAndStopLogServiceEndsIt()
        {
            string zip = ArchivedLog();
            Client.UsageLog log = new Client.UsageLog();

            log.StartLogService();

            Assert.IsTrue(Wait(WindowShown));
            List<Process> senders = Senders();
            Assert.AreEqual(1, senders.Count);
            // While the sender runs, the Run value holds the program's full path.
            Assert.AreEqual(Program, RunValue());
            Assert.IsTrue(Wait(() => File.Exists(zip)));
            // Once the zip exists on the server, the log in the log folder has been removed.
            Assert.IsFalse(File.Exists(_files[0]));
            // A second start must not launch another sender.
            log.StartLogService();
            Thread.Sleep(3000); // a second sender would be up by now
            Assert.AreEqual(1, Senders().Count);

            log.StopLogService();

            // StopLogService ends the process within 10 s and removes the Run value.
            Assert.IsTrue(senders[0].WaitForExit(10000));
            Assert.IsNull(RunValue());
        }

        [Test]
        public void TheSenderSendsAgainEveryUploadInterval()
        {
            // A short interval so another send follows soon after the one at start.
            SettingsManager.GetSettings().SetUploadInterval(1000);
            Process.Start(Program);
            Assert.IsTrue(Wait(WindowShown));
            Thread.Sleep(1000); // past the send at start

            // The log is archived only after the first send, so only a repeat send can upload it.
            string zip = ArchivedLog();

            Assert.IsTrue(Wait(() => File.Exists(zip)));
        }
    }
}
