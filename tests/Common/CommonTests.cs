/*
 * Tests the shared settings and helpers directly. Settings are read through fresh SettingsManager
 * objects built with the non-public constructor, and each registry test deletes or resets the HKCU
 * values it changes. The other tests cover gzip compression in a temp folder, the MindManager
 * registry date format, the error dialogs answered through Dialogs.Answer, and the folder-size and
 * oldest-file helpers.
 */
using System;
using System.IO;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Microsoft.Win32;
using NUnit.Framework;

namespace Program.Tests.Common
{
    [TestFixture]
    public class CommonTests
    {
        /// <summary>
        /// Activator.CreateInstance with nonPublic true runs SettingsManager's non-public
        /// constructor, so each call yields a new object rather than the one GetSettings returns.
        /// </summary>
        private static SettingsManager FreshSettings()
        {
            return (SettingsManager)Activator.CreateInstance(typeof(SettingsManager), true);
        }

        private static void DeleteSetting(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Constants.MmSettingsKeyName))
            {
                key.DeleteValue(name, false);
            }
        }

        [Test]
        public void SettingsAreReadFromTheRegistryWithTheirDefaults()
        {
            // With the value deleted, the getter returns the default and the registry then holds
            // that default, so reading a missing setting writes the default back.
            DeleteSetting(Constants.UsageLogUploadIntervalValueName);
            Assert.AreEqual(Constants.DefaultUploadInterval, FreshSettings().GetUploadInterval());
            Assert.AreEqual(Constants.DefaultUploadInterval, RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.UsageLogUploadIntervalValueName));

            // A value set through one instance is read by a different one, which shows it went to
            // the registry.
            FreshSettings().SetUploadInterval(1234L);
            Assert.AreEqual(1234L, FreshSettings().GetUploadInterval());

            RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.UsageLogFolderSizeLimitValueName, 7, RegistryValueKind.DWord);
            Assert.AreEqual(7, FreshSettings().GetLogFolderSizeLimit());
            DeleteSetting(Constants.UsageLogFolderSizeLimitValueName);
            FreshSettings().SetUploadInterval(Constants.DefaultUploadInterval);
        }

        [Test]
        public void TheUserGuidIsCreatedOnceAndReadBack()
        {
            // The user's existing Guid is saved first and written back in finally; when there was
            // none, the Guid created here stays.
            object kept = RegistryUtils.ReadHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.UserGuidValueName);
            DeleteSetting(Constants.UserGuidValueName);
            try
            {
                Guid created = FreshSettings().GetUserGuid();
                Assert.AreNotEqual(Guid.Empty, created);
                SettingsManager later = FreshSettings();
                Assert.AreEqual(created, later.GetUserGuid());
                // Log file names derive from the Guid: <guid>.txt for the live log, and <guid>.<17
                // digits>.txt for archives.
                Assert.AreEqual(created + ".txt", later.GetLogFilename());
                StringAssert.IsMatch("^" + created + @"\.\d{17}\.txt$", later.GetLogArchiveFilename());
            }
            finally
            {
                if (kept != null)
                {
                    RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.UserGuidValueName, kept, RegistryValueKind.String);
                }
            }
        }

        [Test]
        public void TheLogFolderFollowsTheLocalUserDataDirectorySetting()
        {
            RegistryUtils.WriteHkcuRegistryValue(Constants.MmSettingsKeyName, Constants.LocalUserDataDirectoryValueName, "/data/mm", RegistryValueKind.String);
            // The log folder is DesignPartner under the configured directory. With the setting
            // gone, it is DesignPartner under LocalApplicationData\Elnerex\MindManager\8.
            Assert.AreEqual(Path.Combine("/data/mm", "DesignPartner"), FreshSettings().GetLogFolderPath());
            DeleteSetting(Constants.LocalUserDataDirectoryValueName);
            Assert.AreEqual(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Elnerex\MindManager\8", "DesignPartner"), FreshSettings().GetLogFolderPath());
        }

        [Test]
        public void CompressedFileDecompressesToTheSameBytes()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "log.txt");
            File.WriteAllText(file, "<LogEntry>usage</LogEntry>");

            // CompressFile takes the path by reference and replaces it with the compressed file's
            // path, which is the source path plus ".gzip". The bool asks for overwriting, and
            // error receives any message.
            string compressed = file, error = null;
            Assert.IsTrue(Compression.CompressFile(ref compressed, true, ref error));
            Assert.AreEqual(file + ".gzip", compressed);
            Assert.IsTrue(Compression.DecompressFile(compressed, Path.Combine(folder, "back.txt"), true, ref error));

            Assert.AreEqual("<LogEntry>usage</LogEntry>", File.ReadAllText(Path.Combine(folder, "back.txt")));
            // A missing source is expected to give false, not an exception.
            Assert.IsFalse(Compression.DecompressFile(Path.Combine(folder, "missing.gzip"), Path.Combine(folder, "x.txt"), true, ref error));

            // Compressed again over the .gzip: overwritten when asked (a shorter file leaves none of the old bytes), else refused.
            File.WriteAllText(file, "<LogEntry/>");
            compressed = file;
            Assert.IsTrue(Compression.CompressFile(ref compressed, true, ref error));
            compressed = file;
            // With overwrite false, the existing .gzip is refused, so the decompression below
            // still shows the content from the call before.
            Assert.IsFalse(Compression.CompressFile(ref compressed, false, ref error));
            Assert.IsTrue(Compression.DecompressFile(compressed, Path.Combine(folder, "back.txt"), true, ref error));
            Assert.AreEqual("<LogEntry/>", File.ReadAllText(Path.Combine(folder, "back.txt")));
        }

        [Test]
        public void MindManagerRegistryDatesParseAndBadOnesAreRefused()
        {
            // The format is month-day-year, a bar, then 24-hour time, read as UTC; any other
            // format throws ArgumentException.
            Assert.AreEqual(new DateTime(2009, 12, 24, 13, 45, 10, DateTimeKind.Utc), Utils.ParseMmRegistryDateTime("12-24-2009|13:45:10"));
            Assert.Throws<ArgumentException>(() => Utils.ParseMmRegistryDateTime("2009/12/24"));
        }

        [Test]
        public void ErrorsAreShownInAnErrorBox()
        {
            // Dialogs.Answer runs the action, answers the two dialogs with OK, and returns their
            // texts in order. Each text must begin with "Elnerex MindManager", a bar and the
            // message, whether the message came from an exception or from a plain string.
            var seen = Dialogs.Answer(() =>
            {
                Utils.HandleError(new InvalidOperationException("it failed"));
                Utils.ShowExceptionDialog("plain message");
            }, "OK", "OK");
            Assert.AreEqual(2, seen.Count);
            StringAssert.StartsWith("Elnerex MindManager | it failed", seen[0]);
            StringAssert.StartsWith("Elnerex MindManager | plain message", seen[1]);
        }

        [Test]
        public void TheOldestFileIsDeletedAndTheFolderSizeCounted()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            // Two 1 MB files count as 2 megabytes; old.txt, written first, is the file expected to
            // be removed.
            File.WriteAllBytes(Path.Combine(folder, "old.txt"), new byte[Constants.BytesPerMegabyte]);
            File.WriteAllBytes(Path.Combine(folder, "new.txt"), new byte[Constants.BytesPerMegabyte]);
            Assert.AreEqual(2, PathUtils.GetFolderSizeInMegabytes(folder));

            PathUtils.DeleteOldestFile(folder);

            CollectionAssert.AreEqual(new[] { Path.Combine(folder, "new.txt") }, Directory.GetFiles(folder));
        }
    }
}
