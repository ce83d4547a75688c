using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NUnit.Framework;
using Mm = Elnerex.MindManager.Interop;

namespace Program.Tests.FileExplorer
{
    /// <summary>WebDAV folders on the servers test.sh starts (rclone serve webdav: anonymous, and with a user and password).</summary>
    [TestFixture]
    public class WebDavFolderTests : FileExplorerFixture
    {
        private string name, folder;

        [SetUp]
        public void MakeFolder()
        {
            name = "f" + Guid.NewGuid().ToString("N");
            folder = Path.Combine(Environment.GetEnvironmentVariable("WEBDAV_FOLDER"), name);
            Directory.CreateDirectory(Path.Combine(folder, "Sub", "Deep"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllBytes(Path.Combine(folder, "Sub", "b.bin"), new byte[1536]);
            File.WriteAllText(Path.Combine(folder, "Sub", "Deep", "c.txt"), "c");
        }

        [TearDown]
        public void RemoveFolder()
        {
            Directory.Delete(folder, true);
            Environment.SetEnvironmentVariable("CREDUI_USERNAME", null);
            Environment.SetEnvironmentVariable("CREDUI_PASSWORD", null);
        }

        /// <summary>The central topic links to the server's folder; a map part dropped on it takes that folder ("Select Folder": Yes).</summary>
        private Mm.Topic Insert(string server, List<string> seen)
        {
            Document.CentralTopic.CreateHyperlink(Environment.GetEnvironmentVariable(server) + name);
            Mm.Topic topic = Drop(Document.CentralTopic, "FileFolder", seen, "Yes", "OK");
            StringAssert.StartsWith("Legal Review Resources | Select Folder", seen[0]);
            return topic;
        }

        [Test]
        public void ADroppedMapPartTakesTheLinkedWebDavFolderTwoLevelsDeep()
        {
            var seen = new List<string>();
            Mm.Topic topic = Insert("WEBDAV_URL", seen);
            Assert.AreEqual(1, seen.Count);
            Assert.AreEqual(name + ":Sub,a.txt", topic.Text + ":" + Names(topic));
            Mm.Topic sub = Sub(topic, "Sub"), b = Sub(sub, "b.bin");
            Assert.AreEqual("Deep,b.bin", Names(sub));
            Assert.AreEqual("", Names(Sub(sub, "Deep")));
            Assert.AreEqual(Fe + "/Folder", sub.BusinessTopic.BusinessTypeUri);
            string url = Environment.GetEnvironmentVariable("WEBDAV_URL") + name + "/Sub/b.bin";
            Assert.AreEqual("b.bin|1.5 KB|" + url + "|" + url, Property(b, "filename") + "|" + Property(b, "size").Replace(',', '.') + "|" + Property(b, "url") + "|" + b.Hyperlink.Address);
            Assert.AreEqual(Fe + "/File", b.BusinessTopic.BusinessTypeUri);
            Assert.IsNotEmpty(Property(b, "datemodified"));
        }

        [Test]
        public void RefreshingAWebDavFolderTopicFollowsTheServer()
        {
            Mm.Topic topic = Insert("WEBDAV_URL", new List<string>());
            File.Delete(Path.Combine(folder, "a.txt"));
            File.WriteAllText(Path.Combine(folder, "new.txt"), "new");
            File.WriteAllBytes(Path.Combine(folder, "Sub", "b.bin"), new byte[3 << 20]);
            Directory.CreateDirectory(Path.Combine(folder, "Sub", "Other"));
            topic.PerformRefresh();
            Assert.AreEqual("Sub,new.txt", Names(topic));
            Assert.AreEqual("Deep,Other,b.bin", Names(Sub(topic, "Sub")));
            Assert.AreEqual("3 MB", Property(Sub(Sub(topic, "Sub"), "b.bin"), "size"));
        }

        [Test]
        public void RefreshingAWebDavFileTopicUpdatesItsProperties()
        {
            Mm.Topic a = Sub(Insert("WEBDAV_URL", new List<string>()), "a.txt");
            File.WriteAllBytes(Path.Combine(folder, "a.txt"), new byte[1024]);
            a.PerformRefresh();
            Assert.AreEqual("1 KB", Property(a, "size"));
        }

        [Test]
        public void AServerAskingForCredentialsGetsThePromptsAnswer()
        {
            Environment.SetEnvironmentVariable("CREDUI_USERNAME", Environment.GetEnvironmentVariable("WEBDAV_USER"));
            Environment.SetEnvironmentVariable("CREDUI_PASSWORD", Environment.GetEnvironmentVariable("WEBDAV_PASSWORD"));
            Mm.Topic topic = Insert("WEBDAV_LOGIN_URL", new List<string>());
            Assert.AreEqual("Sub,a.txt", Names(topic));
            File.WriteAllText(Path.Combine(folder, "new.txt"), "new");
            topic.PerformRefresh();
            Assert.AreEqual("Sub,a.txt,new.txt", Names(topic));

            Environment.SetEnvironmentVariable("CREDUI_PASSWORD", "wrong");
            var seen = new List<string>();
            Mm.Topic refused = Insert("WEBDAV_LOGIN_URL", seen);
            StringAssert.StartsWith("Legal Review Resources | Credentials could not be verified.", seen[1]);
            Assert.IsFalse(refused.IsValid);
        }
    }
}
