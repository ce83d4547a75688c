/*
 * Runs the file explorer map part against WebDAV folders. Each test makes a folder with a fresh
 * name under WEBDAV_FOLDER, links the central topic to that folder's URL on the anonymous or the
 * login server, and drops a FileFolder part on it while answering the dialogs. It then checks the
 * inserted topics, refreshes, messages for a vanished folder, and the credential prompt. TearDown
 * clears CREDUI_USERNAME and CREDUI_PASSWORD so a credential set by one test cannot answer a
 * prompt in another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NUnit.Framework;
using Mm = Elnerex.MindManager.Interop;

namespace Program.Tests.FileExplorer
{
    /// <summary>WebDAV folders on the servers test.sh starts (rclone serve webdav: anonymous, and with a user and password).</summary>
    [TestFixture]
    public class WebDavFolderTests : FileExplorerFixture
    {
        /// <summary>
        /// Folder name for the current test: "f" plus a GUID in N format, which is 32 hex digits
        /// with no hyphens. Each test therefore gets its own folder, and the name can be appended
        /// to a URL as it is.
        /// </summary>
        private string name;

        [SetUp]
        public void MakeServedFolder()
        {
            name = "f" + Guid.NewGuid().ToString("N");
            // Made on disk inside the served directory. The assertions below expect it to hold
            // Sub/b.bin and a.txt. The name is appended straight to the server URLs, so those URLs
            // must end in '/'.
            MakeFolder(Path.Combine(Environment.GetEnvironmentVariable("WEBDAV_FOLDER"), name));
        }

        [TearDown]
        public void ForgetCredentials()
        {
            // Setting a variable to null removes it from the process environment.
            Environment.SetEnvironmentVariable("CREDUI_USERNAME", null);
            Environment.SetEnvironmentVariable("CREDUI_PASSWORD", null);
        }

        /// <summary>The central topic links to the server's folder; a map part dropped on it takes that folder ("Select Folder": Yes).</summary>
        private Mm.Topic Insert(string server, List<string> seen)
        {
            Document.CentralTopic.CreateHyperlink(Environment.GetEnvironmentVariable(server) + name);
            // Drop answers "Yes" to the folder question and then "OK", and records each dialog
            // text it sees in seen, in order.
            Mm.Topic topic = Drop("FileFolder", seen, "Yes", "OK");
            StringAssert.StartsWith("Legal Review Resources | Select Folder", seen[0]);
            return topic;
        }

        [Test]
        public void ADroppedMapPartTakesTheLinkedWebDavFolderTwoLevelsDeep()
        {
            var seen = new List<string>();
            // The deepest expected link is the linked folder's URL plus /Sub/b.bin, the file two
            // levels below it.
            AssertInserted(Insert("WEBDAV_URL", seen), name, Environment.GetEnvironmentVariable("WEBDAV_URL") + name + "/Sub/b.bin");
            // On the anonymous server only the Select Folder dialog appears.
            Assert.AreEqual(1, seen.Count);
        }

        [Test]
        public void RefreshingAWebDavFolderTopicFollowsTheServer()
        {
            AssertFolderRefresh(Insert("WEBDAV_URL", new List<string>()));
        }

        [Test]
        public void RefreshingAWebDavFileTopicUpdatesItsProperties()
        {
            AssertFileRefresh(Insert("WEBDAV_URL", new List<string>()));
        }

        [Test]
        public void RefreshingTopicsWhoseFolderIsGoneFromTheServerSaysWhy()
        {
            Mm.Topic sub = Sub(Insert("WEBDAV_URL", new List<string>()), "Sub"), b = Sub(sub, "b.bin");
            // Removes Sub and b.bin from the served directory, so the server now answers 404 for
            // both topics.
            Directory.Delete(Path.Combine(Folder, "Sub"), true);

            // One Answer call covers both refreshes, replying OK to each dialog in turn and
            // returning both texts.
            var seen = Dialogs.Answer(() => { sub.PerformRefresh(); b.PerformRefresh(); }, "OK", "OK");

            Assert.AreEqual(2, seen.Count);
            // The folder topic and the file topic fail with different messages: the first names
            // Live Editing, the second the server's 404.
            Assert.AreEqual("No Link | Live Editing is not enabled for this server | OK", seen[0]);
            StringAssert.StartsWith("Elnerex MindManager | The remote server returned an error: (404) Not Found.", seen[1]);
        }

        [Test]
        public void AServerAskingForCredentialsGetsThePromptsAnswer()
        {
            // The credential prompt is answered from these variables, copied here from the login
            // server's user and password.
            Environment.SetEnvironmentVariable("CREDUI_USERNAME", Environment.GetEnvironmentVariable("WEBDAV_USER"));
            Environment.SetEnvironmentVariable("CREDUI_PASSWORD", Environment.GetEnvironmentVariable("WEBDAV_PASSWORD"));
            Mm.Topic topic = Insert("WEBDAV_LOGIN_URL", new List<string>());
            Assert.AreEqual("Sub,a.txt", Names(topic));
            AssertFileRefresh(topic);

            // With a wrong password, seen[0] is still the Select Folder prompt and seen[1] the
            // verification failure.
            Environment.SetEnvironmentVariable("CREDUI_PASSWORD", "wrong");
            var seen = new List<string>();
            Mm.Topic refused = Insert("WEBDAV_LOGIN_URL", seen);
            StringAssert.StartsWith("Legal Review Resources | Credentials could not be verified.", seen[1]);
            Assert.IsFalse(refused.IsValid);
        }
    }
}
