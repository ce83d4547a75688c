/*
 * NUnit fixture that runs the sender against the real settings, log folder and server. Setup
 * copies a test log into the configured log folder, and the tests drive file selection, the
 * handshake and the upload step by step through the internal methods.
 */
using System;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Sender;
using NUnit.Framework;
using System.IO;


namespace Elnerex.UsageLog.Sender.Tests
{
    [TestFixture]
    public class LogSenderTests
    {
        /// <summary>
        /// One Sender is shared by all tests, so SendUploadRequestTest depends on
        /// SendGETRequestTest having run first to set the client response.
        /// </summary>
        private Sender _sender;

        private string _logOutFileName = "";

        public LogSenderTests()
        {
        }

        [TestFixtureSetUp]
        public void TestFixtureSetUp()
        {
            _sender = new Sender();
            string setting= SettingsManager.GetSettings().GetLogFolderPath();
            if (!setting.EndsWith("\\"))
            {
                    setting += "\\";
            }
            // The file name is Constants.TestOutputLogFileName plus "100.txt", placed in the log
            // folder after a trailing backslash is ensured.
            _logOutFileName = setting + Constants.TestOutputLogFileName + "100.txt";

            using (FileStream inFile = new FileStream(Constants.TestLogFileName, FileMode.Open))
            {
                FileStream outFile = new FileStream(_logOutFileName, FileMode.Create);
                Byte[] b = new Byte[inFile.Length];
                inFile.Read(b, 0, b.Length);
                outFile.Write(b, 0, b.Length);
                outFile.Close();
            }

        }

        [TestFixtureTearDown]
        public void TestFixtureTearDown()
        {

        }

        [Test]
        public void GetFileNameTest()
        {
           
            _sender.GetFileName();
            Assert.AreNotEqual("", _sender.FileName);
        }

        [Test]
        public void SendGETRequestTest()
        {

            Assert.IsTrue(_sender.SendGETRequest());
        }

        [Test]
        public void SendUploadRequestTest()
        {
            // Forcing FileName skips the directory scan, and the following calls mirror
            // SendUploadRequest so each step's result can be asserted separately.
            _sender.FileName = _logOutFileName;
            _sender.GetHTTPWebRequest();
            _sender.AddUploadHTTPheaders();
            Assert.IsTrue(_sender.SetUploadContent());
            Assert.IsTrue(_sender.GetServerResponseStatus());
        }
    }
}
