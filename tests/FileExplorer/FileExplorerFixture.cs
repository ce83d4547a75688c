/*
 * Base fixture for the File Explorer add-in tests. SetUp writes a map whose only topic is the
 * "Files" central topic to a temp .xmmap, starts the MindManager Application, connects the add-in
 * and opens the map. TearDown disconnects the add-in and deletes the map and Folder. Folder is set
 * only by MakeFolder, so every derived fixture must call it in its own SetUp, which NUnit runs
 * after this one; otherwise Directory.Delete gets null and throws. The helpers drop map parts
 * while answering dialogs, and read results back as sorted subtopic names and custom property
 * strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elnerex.WebDAVFileExplorer;
using NUnit.Framework;
using Mm = Elnerex.MindManager.Interop;

namespace Program.Tests.FileExplorer
{
    /// <summary>A map open in the MindManager stand-in with the File Explorer add-in connected, and a sample folder.</summary>
    public class FileExplorerFixture
    {
        /// <summary>
        /// Namespace of the add-in: business type URIs are built from it, and the map part's
        /// FEMapPart and Type attributes live in it.
        /// </summary>
        protected const string Fe = "http://elnerex.com/2007/WebDAV/FileExplorer";
        protected Mm.Application App;
        protected Mm.Document Document;
        protected string Folder;
        private Connect addIn;
        private string map;

        [SetUp]
        public void OpenMap()
        {
            map = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xmmap");
            File.WriteAllText(map, "<ap:Map xmlns:ap=\"http://schemas.elnerex.com/MindManager/Application/2003\"><ap:OneTopic><ap:Topic><ap:Text PlainText=\"Files\"/></ap:Topic></ap:OneTopic></ap:Map>");
            App = new Mm.Application();
            addIn = new Connect();
            App.Connect(addIn);
            Document = App.OpenDocument(map);
        }

        [TearDown]
        public void CloseMap()
        {
            App.Disconnect(addIn);
            File.Delete(map);
            Directory.Delete(Folder, true);
        }

        protected void MakeFolder(string folder)
        {
            Folder = folder;
            // The sample tree has three levels: a.txt at the top, a 1536-byte b.bin in Sub, and
            // c.txt in Sub/Deep. Inserts go two levels deep, so c.txt never appears.
            Directory.CreateDirectory(Path.Combine(folder, "Sub", "Deep"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllBytes(Path.Combine(folder, "Sub", "b.bin"), new byte[1536]);
            File.WriteAllText(Path.Combine(folder, "Sub", "Deep", "c.txt"), "c");
        }

        /// <summary>A File Explorer map part: a Folder business topic carrying FEMapPart="Y" and the fetch type.</summary>
        protected static string MapPart(string type)
        {
            return "<ap:Topic xmlns:ap=\"http://schemas.elnerex.com/MindManager/Application/2003\"><ap:Text PlainText=\"Folder\"/><ap:BusinessTopic Uri=\"" + Fe + "/Folder\"/>"
                + "<cor:Custom xmlns:cor=\"http://schemas.elnerex.com/MindManager/Core/2003\" xmlns:cst1=\"" + Fe + "\" cst1:FEMapPart=\"Y\" cst1:Type=\"" + type + "\"/></ap:Topic>";
        }

        /// <summary>Drops a map part on the central topic, answering the dialogs.</summary>
        protected Mm.Topic Drop(string type, List<string> seen, params string[] answers)
        {
            Mm.Topic dropped = null;
            // Dialog texts shown during the drop are appended to seen, and the dropped topic is
            // captured from inside the action.
            seen.AddRange(Dialogs.Answer(() => dropped = Document.CentralTopic.PerformDrop(MapPart(type)), answers));
            return dropped;
        }

        /// <summary>The folder's files and subfolders, two levels deep, with their properties and hyperlinks.</summary>
        protected void AssertInserted(Mm.Topic topic, string name, string bUrl)
        {
            // Deep is expected empty. b.bin's 1536 bytes (1536 / 1024) must read "1.5 KB", and its
            // url property and hyperlink must both equal bUrl. Commas become dots, so cultures
            // with a decimal comma still match.
            Mm.Topic sub = Sub(topic, "Sub"), b = Sub(sub, "b.bin");
            Assert.AreEqual(name + ":Sub,a.txt Sub:Deep,b.bin Deep:", topic.Text + ":" + Names(topic) + " Sub:" + Names(sub) + " Deep:" + Names(Sub(sub, "Deep")));
            Assert.AreEqual(Fe + "/Folder " + Fe + "/File", sub.BusinessTopic.BusinessTypeUri + " " + b.BusinessTopic.BusinessTypeUri);
            Assert.AreEqual("b.bin|1.5 KB|" + bUrl + "|" + bUrl, Property(b, "filename") + "|" + Property(b, "size").Replace(',', '.') + "|" + Property(b, "url") + "|" + b.Hyperlink.Address);
            Assert.IsTrue(b.Title.ReadOnly && Property(b, "datemodified").Length > 0);
        }

        /// <summary>a.txt removed, new.txt added, b.bin grown, Sub/Other added: the refreshed folder topic follows.</summary>
        protected void AssertFolderRefresh(Mm.Topic topic)
        {
            File.Delete(Path.Combine(Folder, "a.txt"));
            File.WriteAllText(Path.Combine(Folder, "new.txt"), "new");
            // 3 << 20 is 3,145,728 bytes, expected as "3 MB". The refresh must drop a.txt, add
            // new.txt and Other, and keep Deep.
            File.WriteAllBytes(Path.Combine(Folder, "Sub", "b.bin"), new byte[3 << 20]);
            Directory.CreateDirectory(Path.Combine(Folder, "Sub", "Other"));
            topic.PerformRefresh();
            Assert.AreEqual("Sub,new.txt Deep,Other,b.bin 3 MB", Names(topic) + " " + Names(Sub(topic, "Sub")) + " " + Property(Sub(Sub(topic, "Sub"), "b.bin"), "size"));
        }

        /// <summary>a.txt grown: its refreshed topic shows the new size.</summary>
        protected void AssertFileRefresh(Mm.Topic topic)
        {
            Mm.Topic a = Sub(topic, "a.txt");
            // 1024 bytes is expected as "1 KB".
            File.WriteAllBytes(Path.Combine(Folder, "a.txt"), new byte[1024]);
            a.PerformRefresh();
            Assert.AreEqual("1 KB", Property(a, "size"));
        }

        /// <summary>Saves the map, closes it and opens it again (the document-opened events fire).</summary>
        protected Mm.Topic Reopen()
        {
            // Document.Xml is written over the map file, so the reopened map holds the dropped
            // part, which is the first subtopic of the central topic.
            File.WriteAllText(map, Document.Xml);
            Document.Close();
            Document = App.OpenDocument(map);
            return Document.CentralTopic.AllSubTopics[0];
        }

        protected static Mm.Topic Sub(Mm.Topic topic, string text)
        {
            // Null when no subtopic has that text.
            return topic.AllSubTopics.FirstOrDefault(subtopic => subtopic.Text == text);
        }

        protected static string Names(Mm.Topic topic)
        {
            // Ordinal order puts capitals first: "Sub" (S is 0x53) sorts before "a.txt" (a is
            // 0x61).
            return string.Join(",", topic.AllSubTopics.Select(subtopic => subtopic.Text).OrderBy(text => text, StringComparer.Ordinal));
        }

        protected static string Property(Mm.Topic topic, string name)
        {
            return (string)topic.DataContainer.CustomProperties.GetCustomPropertyValue(name);
        }
    }
}
