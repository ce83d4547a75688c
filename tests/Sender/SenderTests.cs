/*
 * Tests the usage-log sender against a server whose upload URL is USAGELOG_SERVER_URL and whose
 * received files land in USAGELOG_SERVER_FOLDER. An archived log copied into the log folder is
 * zipped, uploaded and deleted. Failed uploads raise a counter that stretches the upload interval.
 * Nothing is sent without the allow-logging value or a well-named log, and a server that answers
 * the challenge wrongly is refused. SetUp turns logging on after saving the previous value.
 * TearDown deletes every path in _files, restores that value and resets the counter and interval
 * in the shared settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Elnerex.UsageLog.Sender;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using NUnit.Framework;

namespace Elnerex.UsageLog.Sender.Tests
{
    [TestFixture]
    public class SenderTests
    {
        /// <summary>
        /// Folder where the server stores what it receives; the zips are looked for here.
        /// </summary>
        private static readonly string Received = Environment.GetEnvironmentVariable("USAGELOG_SERVER_FOLDER");
        /// <summary>
        /// Fetched on each use. Its values persist between tests, which is why TearDown resets
        /// them.
        /// </summary>
        private static SettingsManager Settings { get { return SettingsManager.GetSettings(); } }
        /// <summary>
        /// Paths deleted in TearDown, including files the server writes, so an assertion failure
        /// leaves nothing behind.
        /// </summary>
        private readonly List<string> _files = new List<string>();
        /// <summary>
        /// Registry value as read before SetUp, null when it did not exist.
        /// </summary>
        private object _allowLogging;

        private string ArchivedLog(string name)
        {
            // Archived logs are named <name>.<numeric stamp>.txt. A name part that is not a GUID
            // is deleted without being sent, as
            // NothingIsSentWithoutLoggingAllowedOrAValidArchivedLog shows.
            string file = Path.Combine(Settings.GetLogFolderPath(), name + ".20240101000000000.txt");
            File.Copy(Constants.TestLogFileName, file);
            _files.Add(file);
            return file;
        }

        private static void AllowLogging(int allow)
        {
            RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.AllowLoggingValueName, allow, RegistryValueKind.DWord);
        }

        private static string UnusedUrl()
        {
            // Port 0 lets the OS pick a free loopback port. Stopping the listener right away
            // leaves a URL where nothing is listening, so uploads to it fail. The challenge test
            // instead starts its own HttpListener on such a port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        [SetUp]
        public void SetUp()
        {
            _allowLogging = RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.AllowLoggingValueName);
            AllowLogging(1);
        }

        [TearDown]
        public void TearDown()
        {
            _files.ForEach(File.Delete);
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.MmSettingsKeyName))
            {
                // A value that did not exist before is removed; otherwise its old value is written
                // back.
                if (_allowLogging == null) key.DeleteValue(Constants.AllowLoggingValueName); else key.SetValue(Constants.AllowLoggingValueName, _allowLogging);
            }
            Settings.SetFailedAttempts(0);
            Settings.SetUploadInterval(Constants.DefaultUploadInterval);
        }

        [Test]
        public void TheArchivedLogIsSentZippedAndDeleted()
        {
            string file = ArchivedLog(Guid.NewGuid().ToString());
            byte[] bytes = File.ReadAllBytes(file);
            // A nonzero counter and a doubled interval beforehand show that a successful send
            // resets both.
            Settings.SetFailedAttempts(3);
            Settings.SetUploadInterval(2 * Constants.DefaultUploadInterval);
            // Starts true so the assertion shows success clears it.
            bool uploadFailed = true;

            Assert.IsTrue(new Sender().SendLog(ref uploadFailed));

            Assert.IsFalse(uploadFailed);
            Assert.IsFalse(File.Exists(file));
            // The server stores the upload as <log file name without .txt>.zip, with one entry
            // named like the log and holding the same bytes.
            string zipFile = Path.Combine(Received, Path.GetFileNameWithoutExtension(file) + ".zip");
            _files.Add(zipFile);
            using (ZipFile zip = new ZipFile(zipFile))
            {
                Assert.AreEqual(1, zip.Count);
                Assert.AreEqual(Path.GetFileName(file), zip[0].Name);
                MemoryStream entry = new MemoryStream();
                zip.GetInputStream(zip[0]).CopyTo(entry);
                CollectionAssert.AreEqual(bytes, entry.ToArray());
            }
            Assert.AreEqual(0, Settings.GetFailedAttempts());
            Assert.AreEqual(Constants.DefaultUploadInterval, Settings.GetUploadInterval());
        }

        [Test]
        public void UploadFilePutsTheFileIntoTheServerFolder()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllText(file, "usage log");
            _files.Add(file);
            _files.Add(Path.Combine(Received, Path.GetFileName(file)));

            Assert.IsTrue(new FileUploader(Environment.GetEnvironmentVariable("USAGELOG_SERVER_URL")).UploadFile(file, null));

            Assert.AreEqual("usage log", File.ReadAllText(Path.Combine(Received, Path.GetFileName(file))));
        }

        [Test]
        public void FailedUploadsAreCountedAndEveryTenthAddsFourHoursUpToFourDays()
        {
            string file = ArchivedLog(Guid.NewGuid().ToString());
            // ServerURL replaces the URL taken from the registry.
            Sender sender = new Sender { ServerURL = UnusedUrl() };
            // From 8, the first failure gives 9 with the interval unchanged. The next failure
            // leaves the count at 1 and adds DefaultUploadInterval once, so D becomes 2D.
            Settings.SetFailedAttempts(8);
            bool uploadFailed = false;

            Assert.IsFalse(sender.SendLog(ref uploadFailed));
            Assert.IsTrue(uploadFailed);
            // A failed upload keeps the log for a later try.
            Assert.IsTrue(File.Exists(file));
            Assert.AreEqual(9, Settings.GetFailedAttempts());
            Assert.AreEqual(Constants.DefaultUploadInterval, Settings.GetUploadInterval());

            sender.SendLog(ref uploadFailed);
            Assert.AreEqual(1, Settings.GetFailedAttempts());
            Assert.AreEqual(2 * Constants.DefaultUploadInterval, Settings.GetUploadInterval());

            Settings.SetFailedAttempts(9);
            // At MaxUploadInterval, the failure that would lengthen the interval leaves it at the
            // cap.
            Settings.SetUploadInterval(Constants.MaxUploadInterval);
            sender.SendLog(ref uploadFailed);
            Assert.AreEqual(Constants.MaxUploadInterval, Settings.GetUploadInterval());
        }

        [Test]
        public void NothingIsSentWithoutLoggingAllowedOrAValidArchivedLog()
        {
            string file = ArchivedLog(Guid.NewGuid().ToString());
            AllowLogging(0);
            Sender sender = new Sender();
            bool uploadFailed = false;
            Assert.IsFalse(sender.SendLog(ref uploadFailed));
            // With logging off nothing is sent, the file stays, and ErrorMessage says why.
            Assert.AreEqual("Logging is not enabled", sender.ErrorMessage);
            Assert.IsTrue(File.Exists(file));

            File.Delete(file);
            AllowLogging(1);
            // With logging on but no archived log at all, SendLog fails with the no-files message.
            Assert.IsFalse(sender.SendLog(ref uploadFailed));
            Assert.AreEqual("There are no log files ready to be sent", sender.ErrorMessage);

            // A name part that is not a GUID: the file is not sent but deleted, and this does not
            // count as an upload failure.
            file = ArchivedLog(Constants.TestOutputLogFileName + "-notaguid");
            sender = new Sender();
            Assert.IsFalse(sender.SendLog(ref uploadFailed));
            Assert.AreEqual("There are no log files ready to be sent", sender.ErrorMessage);
            Assert.IsFalse(File.Exists(file));
            Assert.IsFalse(uploadFailed);
        }

        [Test]
        public void AServerThatAnswersTheChallengeWronglyIsRefused()
        {
            string file = ArchivedLog(Guid.NewGuid().ToString());
            byte[] challenge = new byte[88];
            // Builds a genuine client challenge, and the real server answers it once. That answer
            // belongs to a different challenge from any the Sender will later make.
            LoggerSecurityWrapper.GetClientChallengeMessage(new StringBuilder(39), challenge);
            byte[] otherAnswer = new WebClient().UploadData(Environment.GetEnvironmentVariable("USAGELOG_SERVER_URL"), challenge);
            string url = UnusedUrl();
            HttpListener server = new HttpListener();
            server.Prefixes.Add(url);
            server.Start();
            // Replays the stale answer to every request until server.Close makes GetContext throw,
            // which ends the loop.
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext context = server.GetContext();
                    context.Response.OutputStream.Write(otherAnswer, 0, otherAnswer.Length);
                    context.Response.Close();
                }
            });
            bool uploadFailed = false;

            // The wrong answer makes SendLog return false, yet it is not an upload failure, and
            // the log stays for a later try.
            Assert.IsFalse(new Sender { ServerURL = url }.SendLog(ref uploadFailed));

            server.Close();
            Assert.IsFalse(uploadFailed);
            Assert.IsTrue(File.Exists(file));
        }
    }
}
