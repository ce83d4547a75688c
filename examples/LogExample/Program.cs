/*
 * Points log4net at log4net.config in the base directory, writes one message at each of four
 * levels through the static Logger and two through a DefaultLogger instance, then lists the
 * app-data files with their sizes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MindManagerViewer.Log;

// Logs through log4net (Logger) into the application-data folder, then through DefaultLogger to the console.
class Program
{
    static void Main()
    {
        Log4netLogger.configurationFileInfo = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config"));
        Logger.Debug("debug message");
        Logger.Info("info message");
        Logger.Warning("warning message");
        Logger.Error("error message", new InvalidOperationException("example failure"));

        Trace.Listeners.Add(new ConsoleTraceListener());
        ILogger trace = new DefaultLogger();
        trace.Info("info message");
        trace.Error("error message", new InvalidOperationException("example failure"));

        // LocalUserAppDataPath is built from company, product and version and is created if
        // missing; GetFiles returns only its top-level files.
        foreach (string file in Directory.GetFiles(Application.LocalUserAppDataPath))
        {
            Console.WriteLine("{0} ({1} bytes)", file, new FileInfo(file).Length);
        }
    }
}
