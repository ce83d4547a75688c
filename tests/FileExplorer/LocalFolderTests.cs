/*
 * Runs the File Explorer add-in against a new local temp folder per test. Insert drops a map part
 * on the central topic, answers the one folder dialog with the sample folder and OK, and returns
 * the inserted topic for the shared assertions of FileExplorerFixture to check. The other tests
 * cover what Connect registers and the UI culture it sets, the Type attribute, cancelling, error
 * dialogs, refreshing on reopen, detaching, and size formatting.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Elnerex.WebDAVFileExplorer;
using Microsoft.Win32;
using NUnit.Framework;
using Mm = Elnerex.MindManager.Interop;

namespace Program.Tests.FileExplorer
{
    /// <summary>Local folders: the sample folder is typed into the folder dialog, which is answered with OK.</summary>
    [TestFixture]
    public class LocalFolderTests : FileExplorerFixture
    {
        [SetUp]
        public void MakeSample()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test gets its own
            // folder.
            MakeFolder(Path.Combine(Path.GetTempPath(), "Sample" + System.Guid.NewGuid().ToString("N")));
        }

        private Mm.Topic Insert(string type = "FileFolder")
        {
            var seen = new List<string>();
            Mm.Topic topic = Drop(type, seen, "=" + Folder + "+OK");
            // Single fails unless exactly one dialog was shown.
            StringAssert.StartsWith("Locate the folder you want to synchronize with", seen.Single());
            return topic;
        }

        [Test]
        public void ConnectRegistersTheBusinessTypesAndCommands()
        {
            // Exactly two business types, Folder then File, each with its property names and
            // captions; only File has size.
            Assert.AreEqual(Fe + "/Folder:foldername=Name,datecreated=Date Created,datemodified=Date Changed,url=URL "
                + Fe + "/File:filename=Name,datecreated=Date Created,datemodified=Date Changed,url=URL,size=Size", string.Join(" ", App.BusinessTypes.Select(type =>
                    type.Uri + ":" + string.Join(",", type.DataContainerDefinition.CustomPropertiesDefinition.CustomPropertyDefinitionCollection.Select(d => d.Name + "=" + d.Caption)))));
            foreach (Mm.BusinessType type in App.BusinessTypes)
            {
                Mm.CustomPropertiesDefinition definition = type.DataContainerDefinition.CustomPropertiesDefinition;
                // Each type's icon and its one variation must exist on disk, and CanDefine and
                // CanShowBasicOrAll must both be false.
                Assert.IsTrue(File.Exists(type.IconPath) && File.Exists(type.Variations.Values.Single()) && !definition.CanDefine && !definition.CanShowBasicOrAll);
            }
            Assert.AreEqual("Select Folder,Cannot make this a legal review resource", string.Join(",", App.Commands.Select(c => c.Caption)));

            var culture = Thread.CurrentThread.CurrentUICulture;
            // A second application in de-DE. Connecting sets this thread's UI culture to it, so
            // the test saves and restores the culture, and disconnecting must leave no business
            // types or commands.
            var other = new Mm.Application { MindManagerLanguage = "de-DE" };
            var addIn = new Connect();
            other.Connect(addIn);
            Assert.AreEqual("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
            Thread.CurrentThread.CurrentUICulture = culture;
            other.Disconnect(addIn);
            Assert.AreEqual(0, other.BusinessTypes.Count + other.Commands.Count);
        }

        [Test]
        public void ADroppedFolderMapPartTakesTheChosenFolderTwoLevelsDeep()
        {
            Mm.Topic topic = Insert();
            AssertInserted(topic, Path.GetFileName(Folder), Path.Combine(Folder, "Sub", "b.bin"));
            Assert.AreEqual(Folder, topic.Hyperlink.Address);
        }

        [Test]
        public void TheTypeAttributeChoosesFilesOrFoldersAndCancellingRemovesTheTopic()
        {
            // Type "File" inserts only a.txt; "Folder" inserts only the subfolders, Sub and then
            // Deep inside it.
            Assert.AreEqual("a.txt", Names(Insert("File")));
            Mm.Topic folders = Insert("Folder");
            Assert.AreEqual("Sub|Deep", Names(folders) + "|" + Names(Sub(folders, "Sub")));

            Mm.Topic pasted = null;
            // Cancelling the folder dialog after a paste or a drop invalidates the new topic,
            // leaving just the two topics inserted above.
            StringAssert.StartsWith("Locate the folder", Dialogs.Answer(() => pasted = Document.CentralTopic.PerformPaste(MapPart("FileFolder")), "Cancel").Single());
            Mm.Topic cancelled = Drop("FileFolder", new List<string>(), "Cancel");
            Assert.IsFalse(pasted.IsValid || cancelled.IsValid);
            Assert.AreEqual(2, Document.CentralTopic.AllSubTopics.Count);
        }

        [Test]
        public void RefreshingAFolderTopicFollowsTheFolder()
        {
            AssertFolderRefresh(Insert());
        }

        [Test]
        public void RefreshingAFileTopicUpdatesItsProperties()
        {
            AssertFileRefresh(Insert());
        }

        [Test]
        public void AMissingOrBadHyperlinkIsReported()
        {
            Mm.Topic topic = Insert();
            // The central topic carries no URL, so selecting a folder for it reports that.
            Document.Selection.Set(Document.CentralTopic);
            Mm.Command selectFolder = App.Commands.First(c => c.RegisteredName == "BTselectfoldercommand");
            StringAssert.StartsWith("Legal Review Resources | The topic doesn’t reference a URL", Dialogs.Answer(selectFolder.PerformClick, "OK").Single());

            // Once Sub is gone, refreshing its topic reports an invalid folder link.
            Directory.Delete(Path.Combine(Folder, "Sub"), true);
            StringAssert.StartsWith("Refresh Resource | Invalid Folder link", Dialogs.Answer(Sub(topic, "Sub").PerformRefresh, "OK").Single());
        }

        [Test]
        public void OpeningTheMapRefreshesItsFolderMapPartsUnlessTurnedOff()
        {
            Insert();
            File.WriteAllText(Path.Combine(Folder, "new.txt"), "new");
            // Reopening refreshes the map part, so new.txt shows.
            Assert.AreEqual("Sub,a.txt,new.txt", Names(Reopen()));

            File.WriteAllText(Path.Combine(Folder, "later.txt"), "later");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Elnerex\MindManager\8\Settings"))
            {
                // With EnableBackgroundBusinessTopicRefresh set to "0", the reopened map is not
                // refreshed and later.txt is missing. The value is removed again before the key
                // closes.
                key.SetValue("EnableBackgroundBusinessTopicRefresh", "0");
                Assert.AreEqual("Sub,a.txt,new.txt", Names(Reopen()));
                key.DeleteValue("EnableBackgroundBusinessTopicRefresh");
            }
        }

        [Test]
        public void DetachingATopicTakesItOutOfTheFileExplorer()
        {
            Mm.Command detach = App.Commands.First(c => c.RegisteredName == "businessTopicCommand");
            // The command is disabled before anything is inserted and enabled once a.txt is
            // selected.
            Assert.IsFalse(detach.Enabled);
            Mm.Topic topic = Insert(), a = Sub(topic, "a.txt");
            Document.Selection.Set(a);
            Assert.IsTrue(detach.Enabled);

            // Detaching strips the add-in's attribute namespace from a.txt, so the folder refresh
            // after its file is deleted leaves the topic in place.
            detach.PerformClick();
            Assert.IsFalse(a.get_HasAttributesNamespace(Fe));
            File.Delete(Path.Combine(Folder, "a.txt"));
            topic.PerformRefresh();
            Assert.IsTrue(a.IsValid);
        }

        [Test]
        public void FileSizesAreShownInBytesKilobytesOrMegabytes()
        {
            // Sets the resource manager Commons reads from, before GetFileSizeinKB is called.
            Commons.ResourceObject = new System.Resources.ResourceManager("Elnerex.WebDAVFileExplorer.FileExplorer", typeof(Commons).Assembly);
            // 1536 / 1024 gives 1.5 KB, and 1887437 / 1048576 gives about 1.80, shown as "1.8 MB";
            // commas are replaced so decimal-comma cultures match.
            string[] sizes = { "", "0", "500", "1024", "1536", "1048576", "1887437", "x" };
            Assert.AreEqual("0 KB|0  KB|500 Bytes|1 KB|1.5 KB|1 MB|1.8 MB|xBytes",
                string.Join("|", sizes.Select(size => Commons.GetFileSizeinKB(size).Replace(',', '.'))));
        }
    }
}
