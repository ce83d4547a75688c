/*
 * Runs the player-export add-in inside an Application. Each test writes a small map XML to a new
 * temp folder, stores the transformation service URL from TRANSFORMATION_SERVICE_URL in the
 * registry, opens the map and connects the add-in. TearDown disconnects, deletes the folder and
 * removes that registry value. The tests cover the registered commands, ribbon control and export
 * filters, and the PDF and SWF files written, recognised by their leading bytes. They also cover
 * mailing through the MAPI outbox folder, when commands are enabled, the registry settings
 * AddInUtilities reads, and error dialogs. Dialogs.Answer replies to each dialog in order and
 * returns the texts shown.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Elnerex;
using Elnerex.MindManager.Interop;
using Elnerex.MmPlayerExport;
using Microsoft.Win32;
using NUnit.Framework;

namespace Program.Tests.PlayerExport
{
    [TestFixture]
    public class PlayerExportTests
    {
        /// <summary>
        /// HKCU key under which the add-in reads TransformationServiceUrl. One test also uses it
        /// with a trailing backslash.
        /// </summary>
        private const string SettingsKey = @"Software\Elnerex\MindManager\8\Settings";
        /// <summary>
        /// A root topic "Plan" with one subtopic "Budget" whose hyperlink docs/budget.xlsx is
        /// relative. The PDF test expects it resolved against the map's folder.
        /// </summary>
        private const string Map = "<ap:Map xmlns:ap='http://schemas.elnerex.com/MindManager/Application/2003'><ap:OneTopic><ap:Topic>"
            + "<ap:Text PlainText='Plan'/><ap:SubTopics><ap:Topic><ap:Text PlainText='Budget'/><ap:Hyperlink Url='docs/budget.xlsx' Absolute='false'/>"
            + "</ap:Topic></ap:SubTopics></ap:Topic></ap:OneTopic></ap:Map>";
        private string _folder;
        private Application _app;
        private Document _document;
        private PlayerExportAddIn _addIn;

        [SetUp]
        public void OpenMapAndConnect()
        {
            // A GUID-named folder keeps each test's Map.xml and exports apart from other runs.
            _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "Map.xml"), Map);
            // The add-in reads the URL from the registry at command time. Tests that overwrite it
            // after connecting still change what the click uses.
            SetServiceUrl(Environment.GetEnvironmentVariable("TRANSFORMATION_SERVICE_URL"));
            _app = new Application();
            _document = _app.Documents.Open(Path.Combine(_folder, "Map.xml"));
            _addIn = new PlayerExportAddIn();
            _app.Connect(_addIn);
        }

        [TearDown]
        public void Disconnect()
        {
            _app.Disconnect(_addIn);
            Directory.Delete(_folder, true);
            // CreateSubKey opens or creates the key. DeleteValue with false does not throw when
            // the value is already gone.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                key.DeleteValue("TransformationServiceUrl", false);
            }
        }

        private static void SetServiceUrl(string url)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
            {
                key.SetValue("TransformationServiceUrl", url);
            }
        }

        private Command Find(string name)
        {
            // First throws InvalidOperationException when no command has the name.
            return _app.Commands.First(command => command.RegisteredName == name);
        }

        private string Read(string name)
        {
            return File.ReadAllText(Path.Combine(_folder, name));
        }

        [Test]
        public void ConnectCreatesCommandsButtonAndFiltersAndDisconnectRemovesThem()
        {
            // CollectionAssert.AreEqual compares in order, so the three commands must be
            // registered in exactly this order.
            CollectionAssert.AreEqual(new[] { "PlayerExportCommand", "PlayerExportAppMenu2Command", "PlayerExportAppMenuCommand" },
                _app.Commands.Select(command => command.RegisteredName));
            // The export group holds a single control, and it is bound to the same Command object
            // as PlayerExportCommand.
            Assert.AreSame(Find("PlayerExportCommand"), _app.GetRibbonGroup("http://www.elnerex.com/MindManager/Ribbon/2007/GeneralExportGroup").Controls.Single().Command);
            Assert.IsTrue(_app.Commands.All(command => File.Exists(command.SmallImagePath) && File.Exists(command.LargeImagePath)));
            // Filter order is fixed, pdf then swf; ExportFiltersWritePdfAndSwf relies on indexes 0
            // and 1.
            CollectionAssert.AreEqual(new[] { "pdf", "swf" }, _app.ExportFilters.Select(filter => filter.Extension));

            // TearDown disconnects again after this, so a second Disconnect must not fail.
            _app.Disconnect(_addIn);
            Assert.IsEmpty(_app.Commands);
            Assert.IsEmpty(_app.ExportFilters);
            Assert.IsEmpty(_app.GetRibbonGroup("http://www.elnerex.com/MindManager/Ribbon/2007/GeneralExportGroup").Controls);
        }

        [Test]
        public void PlayerExportWritesThePdfWithHyperlinksMadeAbsolute()
        {
            // No FileDialogAnswer is set, so the save dialog keeps its initial name and the PDF
            // lands at Map.pdf. The one answered dialog is the completion message.
            var seen = Dialogs.Answer(() => Find("PlayerExportCommand").PerformClick(), "Continue");

            FileDialog dialog = _app.LastFileDialog;
            Assert.AreEqual(Path.Combine(_folder, "Map.pdf"), dialog.InitialFileName);
            CollectionAssert.AreEqual(_app.ExportFilters.Select(filter => filter.Description),
                Enumerable.Range(1, dialog.Filters.Count).Select(i => dialog.Filters[i].Description));
            StringAssert.StartsWith("%PDF", Read("Map.pdf"));
            // The relative link appears as an absolute path under the map's folder: for folder F
            // the PDF holds "(Budget <F/docs/budget.xlsx>)", built here with Path.Combine.
            StringAssert.Contains("(Budget <" + Path.Combine(_folder, "docs/budget.xlsx") + ">)", Read("Map.pdf"));
            StringAssert.Contains("Map.pdf has been exported.", seen.Single());
        }

        [Test]
        public void ExportFiltersWritePdfAndSwf()
        {
            var seen = Dialogs.Answer(() =>
            {
                // PerformExport returns true on success. Each export shows one dialog answered
                // "Continue", which gives the two texts counted below.
                Assert.IsTrue(_app.ExportFilters[0].PerformExport(_document, Path.Combine(_folder, "Out.pdf")));
                Assert.IsTrue(_app.ExportFilters[1].PerformExport(_document, Path.Combine(_folder, "Out.swf")));
            }, "Continue", "Continue");

            StringAssert.StartsWith("%PDF", Read("Out.pdf"));
            // "FWS" opens an uncompressed SWF file, as "%PDF" opens a PDF.
            StringAssert.StartsWith("FWS", Read("Out.swf"));
            Assert.AreEqual(2, seen.Count);
        }

        [Test]
        public void SendMailsTheMapInTheChosenFormat()
        {
            string outbox = Environment.GetEnvironmentVariable("MAPI_OUTBOX");
            // The send command exports Map.swf under LocalApplicationData before mailing. The
            // folder is created so the export has somewhere to go.
            string exported = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Map.swf");
            Directory.CreateDirectory(Path.GetDirectoryName(exported));
            // Snapshot of the outbox, so the one new mail can be found by difference afterwards.
            var before = Directory.GetFiles(outbox);

            // One dialog offers PDF, SWF and OK; the answer picks SWF and confirms.
            var seen = Dialogs.Answer(() => Find("PlayerExportAppMenuCommand").PerformClick(), "SWF+OK");

            // Single throws unless exactly one mail appeared.
            string mail = Directory.GetFiles(outbox).Except(before).Single();
            string text = File.ReadAllText(mail);
            // The mail and the exported file are deleted before the text checks so they do not
            // stay behind when an assertion fails.
            File.Delete(mail);
            StringAssert.StartsWith("FWS", File.ReadAllText(exported));
            File.Delete(exported);
            StringAssert.StartsWith("Subject: Map.swf", text);
            StringAssert.Contains("filename=\"Map.swf\"", text);
            StringAssert.Contains("PDF | SWF | OK", seen.Single());
        }

        [Test]
        public void CommandsAreEnabledOnlyForABrowsableMapThatIsNotLoading()
        {
            // With the map freshly opened and browsable, every command starts enabled.
            Assert.IsTrue(_app.Commands.All(command => command.Enabled));
            // A loading external document disables the command although the map is open.
            _document.ExternalDocument.IsLoading = true;
            Assert.IsFalse(Find("PlayerExportCommand").Enabled);
            _document.ExternalDocument.IsLoading = false;
            _document.IsBrowsable = false;
            Assert.IsFalse(Find("PlayerExportCommand").Enabled);
            // Once the document is closed, the command stays disabled.
            _document.Close();
            Assert.IsFalse(Find("PlayerExportCommand").Enabled);
        }

        [Test]
        public void AddInUtilitiesGiveTitleImagePathAndInternetConnectionOnByDefault()
        {
            Assert.AreEqual("Elnerex Player Export", AddInUtilities.AssemblyTitle);
            Assert.IsTrue(File.Exists(AddInUtilities.ImagePath("PlayerSend.png")));
            // With no InternetConnectionEnabled value in either hive, the connection counts as
            // enabled.
            Assert.IsTrue(AddInUtilities.IsLSDInternetConnectionEnabled());
        }

        [Test]
        public void InternetConnectionIsOffWithZeroUnderHkcuElseUnderHklm()
        {
            // Written under the key name as AddInUtilities reads it (with a trailing '\'): Mono caches each name apart.
            const string SettingsKey = PlayerExportTests.SettingsKey + @"\";
            try
            {
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SettingsKey))
                {
                    // HKLM alone at "0" turns it off.
                    key.SetValue("InternetConnectionEnabled", "0");
                }
                Assert.IsFalse(AddInUtilities.IsLSDInternetConnectionEnabled());
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    // An HKCU value wins over HKLM: "1" turns it back on while HKLM still holds
                    // "0".
                    key.SetValue("InternetConnectionEnabled", "1");
                }
                Assert.IsTrue(AddInUtilities.IsLSDInternetConnectionEnabled());
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey))
                {
                    // "0" under HKCU turns it off again.
                    key.SetValue("InternetConnectionEnabled", "0");
                }
                Assert.IsFalse(AddInUtilities.IsLSDInternetConnectionEnabled());
            }
            finally
            {
                // Both hives are cleaned even when an assertion fails. Passing false to
                // DeleteValue ignores a value that was never written.
                Registry.CurrentUser.CreateSubKey(SettingsKey).DeleteValue("InternetConnectionEnabled", false);
                Registry.LocalMachine.CreateSubKey(SettingsKey).DeleteValue("InternetConnectionEnabled", false);
            }
        }

        [Test]
        public void EmptyServiceUrlShowsWebServiceErrorAndWritesNoFile()
        {
            // With an empty URL the click shows one error dialog, answered OK, and no Map.pdf is
            // created.
            SetServiceUrl("");
            var seen = Dialogs.Answer(() => Find("PlayerExportCommand").PerformClick(), "OK");

            StringAssert.Contains("The transformation service could not be reached.", seen.Single());
            Assert.IsFalse(File.Exists(Path.Combine(_folder, "Map.pdf")));
        }

        [Test]
        public void UnknownExtensionShowsInvalidExtensionThenExportsSwf()
        {
            // The save dialog returns Map.doc. The add-in first reports the extension, answered
            // OK, then writes SWF into Map.doc, answered Continue.
            _app.FileDialogAnswer = Path.Combine(_folder, "Map.doc");
            var seen = Dialogs.Answer(() => Find("PlayerExportCommand").PerformClick(), "OK", "Continue");

            StringAssert.Contains("does not end in .pdf or .swf", seen[0]);
            StringAssert.StartsWith("FWS", Read("Map.doc"));
        }

        [Test]
        public void ServiceRefusingTheKeyShowsWebServiceErrorAndWritesNoFile()
        {
            // "HttpHeaderName" is a key of clientRestrictions.config, but its value is not the one the service accepts.
            SetServiceUrl(Environment.GetEnvironmentVariable("TRANSFORMATION_SERVICE_URL") + ";HttpHeaderName");
            // Here the click shows the error dialog and also lets a WebException escape.
            // Assert.Throws therefore sits inside Answer's action so the dialog is still answered.
            var seen = Dialogs.Answer(() => Assert.Throws<WebException>(() => Find("PlayerExportCommand").PerformClick()), "OK");

            StringAssert.Contains("The transformation service could not be reached.", seen.Single());
            Assert.IsFalse(File.Exists(Path.Combine(_folder, "Map.pdf")));
        }
    }
}
