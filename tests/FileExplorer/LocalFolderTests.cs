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
    [TestFixture]
    public class LocalFolderTests : FileExplorerFixture
    {
        // The folder dialog opens at the Desktop: the tests' folder is the (scratch) Desktop, answered with OK.
        private string desktop;

        [SetUp]
        public void MakeFolder()
        {
            desktop = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
            Directory.CreateDirectory(Path.Combine(desktop, "Sub", "Deep"));
            File.WriteAllText(Path.Combine(desktop, "a.txt"), "a");
            File.WriteAllBytes(Path.Combine(desktop, "Sub", "b.bin"), new byte[1536]);
            File.WriteAllText(Path.Combine(desktop, "Sub", "Deep", "c.txt"), "c");
        }

        [TearDown]
        public void RemoveFolder()
        {
            Directory.Delete(desktop, true);
        }

        private Mm.Topic Insert(string type = "FileFolder")
        {
            var seen = new List<string>();
            Mm.Topic topic = Drop(Document.CentralTopic, type, seen, "OK");
            StringAssert.StartsWith("Locate the folder you want to synchronize with", seen.Single());
            return topic;
        }

        [Test]
        public void ConnectRegistersTheBusinessTypesAndCommands()
        {
            Mm.BusinessType folder = App.BusinessTypes.GetBusinessType(Fe + "/Folder"), file = App.BusinessTypes.GetBusinessType(Fe + "/File");
            Assert.AreEqual("foldername:Name,datecreated:Date Created,datemodified:Date Changed,url:URL",
                string.Join(",", folder.DataContainerDefinition.CustomPropertiesDefinition.CustomPropertyDefinitionCollection.Select(d => d.Name + ":" + d.Caption)));
            Assert.AreEqual("filename,datecreated,datemodified,url,size",
                string.Join(",", file.DataContainerDefinition.CustomPropertiesDefinition.CustomPropertyDefinitionCollection.Select(d => d.Name)));
            foreach (Mm.BusinessType type in new[] { folder, file })
            {
                Assert.IsTrue(File.Exists(type.IconPath) && File.Exists(type.Variations.Values.Single()), type.IconPath);
                Assert.IsFalse(type.DataContainerDefinition.CustomPropertiesDefinition.CanDefine || type.DataContainerDefinition.CustomPropertiesDefinition.CanShowBasicOrAll);
            }
            Assert.AreEqual("Select Folder,Cannot make this a legal review resource", string.Join(",", App.Commands.Select(c => c.Caption)));

            var culture = Thread.CurrentThread.CurrentUICulture;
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
            Assert.AreEqual("Desktop", topic.Text);
            Assert.AreEqual(desktop, topic.Hyperlink.Address);
            Assert.AreEqual("Sub,a.txt", Names(topic));
            Mm.Topic sub = Sub(topic, "Sub"), b = Sub(sub, "b.bin");
            Assert.AreEqual("Deep,b.bin", Names(sub));
            Assert.AreEqual("", Names(Sub(sub, "Deep")));
            Assert.AreEqual(Fe + "/Folder", sub.BusinessTopic.BusinessTypeUri);
            Assert.AreEqual(Fe + "/File", b.BusinessTopic.BusinessTypeUri);
            Assert.AreEqual("b.bin|1.5 KB|" + Path.Combine(desktop, "Sub", "b.bin"), Property(b, "filename") + "|" + Property(b, "size").Replace(',', '.') + "|" + Property(b, "url"));
            Assert.AreEqual(Property(b, "url"), b.Hyperlink.Address);
            Assert.IsTrue(b.Title.ReadOnly);
            Assert.AreEqual("Y", topic.GetAttributes(Fe).GetAttributeValue("FEMapPart"));
        }

        [Test]
        public void TheTypeAttributeChoosesFilesOrFoldersAndCancellingRemovesTheTopic()
        {
            Assert.AreEqual("a.txt", Names(Insert("File")));
            Mm.Topic folders = Insert("Folder");
            Assert.AreEqual("Sub|Deep", Names(folders) + "|" + Names(Sub(folders, "Sub")));

            Mm.Topic pasted = null;
            StringAssert.StartsWith("Locate the folder", Dialogs.Answer(() => pasted = Document.CentralTopic.PerformPaste(MapPart("FileFolder")), "Cancel").Single());
            Assert.IsFalse(pasted.IsValid);
            Mm.Topic cancelled = Drop(Document.CentralTopic, "FileFolder", new List<string>(), "Cancel");
            Assert.IsFalse(cancelled.IsValid);
            Assert.AreEqual(2, Document.CentralTopic.AllSubTopics.Count);
        }

        [Test]
        public void RefreshingAFolderTopicFollowsTheFolder()
        {
            Mm.Topic topic = Insert();
            File.Delete(Path.Combine(desktop, "a.txt"));
            File.WriteAllText(Path.Combine(desktop, "new.txt"), "new");
            File.WriteAllBytes(Path.Combine(desktop, "Sub", "b.bin"), new byte[3 << 20]);
            Directory.CreateDirectory(Path.Combine(desktop, "Sub", "Other"));
            topic.PerformRefresh();
            Assert.AreEqual("Sub,new.txt", Names(topic));
            Assert.AreEqual("Deep,Other,b.bin", Names(Sub(topic, "Sub")));
            Assert.AreEqual("3 MB", Property(Sub(Sub(topic, "Sub"), "b.bin"), "size"));
        }

        [Test]
        public void RefreshingAFileTopicUpdatesItsProperties()
        {
            Mm.Topic a = Sub(Insert(), "a.txt");
            File.WriteAllBytes(Path.Combine(desktop, "a.txt"), new byte[1024]);
            a.PerformRefresh();
            Assert.AreEqual("1 KB", Property(a, "size"));
            Assert.IsTrue(a.DataContainer.Visible);
        }

        [Test]
        public void AMissingOrBadHyperlinkIsReported()
        {
            Mm.Topic topic = Insert();
            Document.Selection.Set(Document.CentralTopic);
            Mm.Command selectFolder = App.Commands.First(c => c.RegisteredName == "BTselectfoldercommand");
            StringAssert.StartsWith("Legal Review Resources | The topic doesn’t reference a URL", Dialogs.Answer(selectFolder.PerformClick, "OK").Single());

            Directory.Delete(Path.Combine(desktop, "Sub"), true);
            Mm.Topic sub = Sub(topic, "Sub");
            StringAssert.StartsWith("Refresh Resource | Invalid Folder link", Dialogs.Answer(sub.PerformRefresh, "OK").Single());
        }

        [Test]
        public void OpeningTheMapRefreshesItsFolderMapPartsUnlessTurnedOff()
        {
            Insert();
            File.WriteAllText(Path.Combine(desktop, "new.txt"), "new");
            Assert.AreEqual("Sub,a.txt,new.txt", Names(Reopen()));

            File.WriteAllText(Path.Combine(desktop, "later.txt"), "later");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Elnerex\MindManager\8\Settings"))
            {
                key.SetValue("EnableBackgroundBusinessTopicRefresh", "0");
                Assert.AreEqual("Sub,a.txt,new.txt", Names(Reopen()));
                key.DeleteValue("EnableBackgroundBusinessTopicRefresh");
            }
        }

        [Test]
        public void FileSizesAreShownInBytesKilobytesOrMegabytes()
        {
            Commons.ResourceObject = new System.Resources.ResourceManager("Elnerex.WebDAVFileExplorer.FileExplorer", typeof(Commons).Assembly);
            string[] sizes = { "", "0", "500", "1024", "1536", "1048576", "1887437", "x" };
            Assert.AreEqual("0 KB|0  KB|500 Bytes|1 KB|1.5 KB|1 MB|1.8 MB|xBytes",
                string.Join("|", sizes.Select(size => Commons.GetFileSizeinKB(size).Replace(',', '.'))));
        }
    }
}
