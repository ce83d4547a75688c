using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elnerex.WebDAVFileExplorer;
using NUnit.Framework;
using Mm = Elnerex.MindManager.Interop;

namespace Program.Tests.FileExplorer
{
    /// <summary>A map open in the MindManager stand-in with the File Explorer add-in connected.</summary>
    public class FileExplorerFixture
    {
        protected const string Fe = "http://elnerex.com/2007/WebDAV/FileExplorer";
        protected Mm.Application App;
        protected Mm.Document Document;
        private Connect addIn;
        private string mapFolder;

        [SetUp]
        public void OpenMap()
        {
            mapFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(mapFolder);
            File.WriteAllText(Path.Combine(mapFolder, "map.xmmap"), "<ap:Map xmlns:ap=\"http://schemas.elnerex.com/MindManager/Application/2003\">"
                + "<ap:OneTopic><ap:Topic><ap:Text PlainText=\"Files\"/></ap:Topic></ap:OneTopic></ap:Map>");
            App = new Mm.Application();
            addIn = new Connect();
            App.Connect(addIn);
            Document = App.OpenDocument(Path.Combine(mapFolder, "map.xmmap"));
        }

        [TearDown]
        public void CloseMap()
        {
            App.Disconnect(addIn);
            Directory.Delete(mapFolder, true);
        }

        /// <summary>A File Explorer map part: a Folder business topic carrying FEMapPart="Y" and the fetch type.</summary>
        protected static string MapPart(string type)
        {
            return "<ap:Topic xmlns:ap=\"http://schemas.elnerex.com/MindManager/Application/2003\"><ap:Text PlainText=\"Folder\"/><ap:BusinessTopic Uri=\"" + Fe + "/Folder\"/>"
                + "<cor:Custom xmlns:cor=\"http://schemas.elnerex.com/MindManager/Core/2003\" xmlns:cst1=\"" + Fe + "\" cst1:FEMapPart=\"Y\" cst1:Type=\"" + type + "\"/></ap:Topic>";
        }

        /// <summary>Drops a File Explorer map part on the topic, answering the dialogs.</summary>
        protected Mm.Topic Drop(Mm.Topic parent, string type, List<string> seen, params string[] answers)
        {
            Mm.Topic dropped = null;
            seen.AddRange(Dialogs.Answer(() => dropped = parent.PerformDrop(MapPart(type)), answers));
            return dropped;
        }

        /// <summary>Saves the map, closes it and opens it again (the document-opened events fire).</summary>
        protected Mm.Topic Reopen()
        {
            string map = Path.Combine(mapFolder, "map.xmmap");
            File.WriteAllText(map, Document.Xml);
            Document.Close();
            Document = App.OpenDocument(map);
            return Document.CentralTopic.AllSubTopics[0];
        }

        protected static Mm.Topic Sub(Mm.Topic topic, string text)
        {
            return topic.AllSubTopics.FirstOrDefault(subtopic => subtopic.Text == text);
        }

        protected static string Names(Mm.Topic topic)
        {
            return string.Join(",", topic.AllSubTopics.Select(subtopic => subtopic.Text).OrderBy(text => text, StringComparer.Ordinal));
        }

        protected static string Property(Mm.Topic topic, string name)
        {
            return (string)topic.DataContainer.CustomProperties.GetCustomPropertyValue(name);
        }
    }
}
