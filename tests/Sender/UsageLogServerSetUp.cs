using System.IO;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;
using Microsoft.Win32;
using NUnit.Framework;

namespace Elnerex.UsageLog.Sender.Tests
{
    // Before the sender's tests: the server setting names the usage-log server stand-in (test.sh exports its address) and the log
    // folder exists. After them: the file that LogSenderTests writes at "<log folder>\<name>" (beside the folder here) goes.
    [SetUpFixture]
    public class UsageLogServerSetUp
    {
        [OneTimeSetUp]
        public void SetUp()
        {
            // A SetUpFixture runs once for its namespace and those below it, so the Service tests
            // use this server setting too.
            RegistryUtils.WriteHklmRegistryValue(Constants.MmSettingsKeyName, Constants.UsageLogServerUriValueName,
                System.Environment.GetEnvironmentVariable("USAGELOG_SERVER_URL"), RegistryValueKind.String);
            Directory.CreateDirectory(SettingsManager.GetSettings().GetLogFolderPath());
        }

        [OneTimeTearDown]
        public void TearDown()
        {
            // The file name is the output log name followed by "100.txt".
            File.Delete(SettingsManager.GetSettings().GetLogFolderPath() + "\\" + Constants.TestOutputLogFileName + "100.txt");
        }
    }
}
