/*
 * Checks the logging layer. Logger and Log4netLogger write through log4net, using the
 * log4net.config in the test directory, into logfile.txt under Application.LocalUserAppDataPath. A
 * starting logger moves an existing logfile.txt to logfile.bak and still starts when that move
 * fails. DefaultLogger writes its level and exception text to the Trace listeners.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MindManagerViewer.Log;
using NUnit.Framework;

namespace Program.Tests.Log
{
    [TestFixture]
    public class LogTests
    {
        [Test]
        public void LoggerWritesThroughLog4netToTheAppDataLogFile()
        {
            // Set before any logging call in each test so every logger built in the test reads
            // this configuration.
            Log4netLogger.configurationFileInfo = new FileInfo(Path.Combine(TestContext.CurrentContext.TestDirectory, "log4net.config"));
            Logger.Info("an info line");
            Logger.Error("an error line", new InvalidOperationException("broken"));

            string log = ReadShared(Path.Combine(Application.LocalUserAppDataPath, "logfile.txt"));
            StringAssert.Contains("INFO  - an info line", log);
            StringAssert.Contains("ERROR - an error line", log);
            StringAssert.Contains("System.InvalidOperationException: broken", log);
        }

        [Test]
        public void AnExistingLogFileBecomesLogfileBak()
        {
            Log4netLogger.configurationFileInfo = new FileInfo(Path.Combine(TestContext.CurrentContext.TestDirectory, "log4net.config"));
            // Each new Log4netLogger moves the current logfile.txt to logfile.bak as it starts.
            // The first line therefore ends the .bak file and is missing from the new .txt.
            new Log4netLogger().Info("earlier run");
            new Log4netLogger().Info("this run");

            string folder = Application.LocalUserAppDataPath;
            StringAssert.EndsWith("INFO  - earlier run" + Environment.NewLine, ReadShared(Path.Combine(folder, "logfile.bak")));
            StringAssert.DoesNotContain("earlier run", ReadShared(Path.Combine(folder, "logfile.txt")));
        }

        [Test]
        public void AFailedMoveToLogfileBakStillLetsTheFirstLoggerStart()
        {
            Log4netLogger.configurationFileInfo = new FileInfo(Path.Combine(TestContext.CurrentContext.TestDirectory, "log4net.config"));
            string folder = Application.LocalUserAppDataPath;
            // An empty logfile.txt guarantees a file to move, and a directory named logfile.bak
            // makes the move fail.
            File.AppendAllText(Path.Combine(folder, "logfile.txt"), "");
            Directory.CreateDirectory(Path.Combine(folder, "logfile.bak"));
            // Clearing Logger's private static _instance makes the next Logger call build a new
            // logger, so the failing move happens during this test.
            typeof(Logger).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            try
            {
                Logger.Info("after a failed move");
            }
            finally
            {
                // Removed even if logging throws, so later tests can rotate into logfile.bak
                // again.
                Directory.Delete(Path.Combine(folder, "logfile.bak"));
            }
            StringAssert.Contains("INFO  - after a failed move", ReadShared(Path.Combine(folder, "logfile.txt")));
        }

        [Test]
        public void DefaultLoggerWritesLevelAndExceptionToTrace()
        {
            var text = new StringWriter();
            var listener = new TextWriterTraceListener(text);
            // Captures Trace output in memory. The listener is removed in finally so it does not
            // collect other tests' output.
            Trace.Listeners.Add(listener);
            try
            {
                new DefaultLogger().Warning("disk low", new Exception("full"));
                new DefaultLogger().Debug("plain");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // Expected form: level, " - ", message, then ". Exception: " and the exception
            // message, e.g. " WARN - disk low. Exception: full". A message without an exception
            // ends right after the text.
            StringAssert.Contains(" WARN - disk low. Exception: full" + Environment.NewLine, text.ToString());
            StringAssert.EndsWith(" DEBUG - plain" + Environment.NewLine, text.ToString());
        }

        private static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the file be read while the log4net appender still holds it
            // open for writing.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
