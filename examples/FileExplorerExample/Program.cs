// The host's part, as MindManager does it: opens a map in the MindManager stand-in, connects the File Explorer add-in,
// drops a Folder map part on the central topic and answers the add-in's dialogs; prints the topics, changes the folder,
// refreshes the folder topic and a file topic, then reopens the map (background refresh).
// Arguments: a folder in which the example makes Sample/; with a second, the WebDAV URL serving that folder, the central
// topic links there and the map part takes the WebDAV folder ("Select Folder": Yes), else the folder dialog is answered.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Elnerex.WebDAVFileExplorer;
using Mm = Elnerex.MindManager.Interop;

class Program
{
    const string Fe = "http://elnerex.com/2007/WebDAV/FileExplorer";

    [STAThread]
    static void Main(string[] args)
    {
        string sample = Path.Combine(Path.GetFullPath(args[0]), "Sample");
        Directory.CreateDirectory(Path.Combine(sample, "Docs", "Archive"));
        File.WriteAllText(Path.Combine(sample, "notes.txt"), "notes");
        File.WriteAllBytes(Path.Combine(sample, "data.bin"), new byte[2000]);
        File.WriteAllText(Path.Combine(sample, "Docs", "report.txt"), "report");
        File.WriteAllText(Path.Combine(sample, "Docs", "Archive", "old.txt"), "old");
        string map = Path.Combine(Path.GetFullPath(args[0]), "Example.xmmap");
        string link = args.Length > 1 ? "<ap:Hyperlink Url=\"" + args[1].TrimEnd('/') + "/Sample\" Absolute=\"true\"/>" : "";
        File.WriteAllText(map, "<ap:Map xmlns:ap=\"http://schemas.elnerex.com/MindManager/Application/2003\"><ap:OneTopic><ap:Topic><ap:Text PlainText=\"Files\"/>" + link + "</ap:Topic></ap:OneTopic></ap:Map>");
        AnswerDialogs(sample);

        Mm.Application app = new Mm.Application();
        Connect addIn = new Connect();
        app.Connect(addIn);
        Mm.Document document = app.OpenDocument(map);
        Console.WriteLine("W2 drop a Folder map part on the central topic");
        Mm.Topic folder = document.CentralTopic.PerformDrop("<ap:Topic xmlns:ap=\"http://schemas.elnerex.com/MindManager/Application/2003\"><ap:Text PlainText=\"Folder\"/>"
            + "<ap:BusinessTopic Uri=\"" + Fe + "/Folder\"/><cor:Custom xmlns:cor=\"http://schemas.elnerex.com/MindManager/Core/2003\" xmlns:cst1=\"" + Fe + "\" cst1:FEMapPart=\"Y\" cst1:Type=\"FileFolder\"/></ap:Topic>");
        Print(document.CentralTopic, "");
        if (!folder.IsValid)
        {
            return;
        }

        Console.WriteLine("W4 notes.txt grown, data.bin removed, todo.txt added; refresh " + folder.Text);
        File.WriteAllBytes(Path.Combine(sample, "notes.txt"), new byte[5000]);
        File.Delete(Path.Combine(sample, "data.bin"));
        File.WriteAllText(Path.Combine(sample, "todo.txt"), "todo");
        folder.PerformRefresh();
        Print(folder, "");

        Console.WriteLine("W5 notes.txt grown again; refresh its topic");
        File.WriteAllBytes(Path.Combine(sample, "notes.txt"), new byte[3 << 20]);
        Mm.Topic notes = folder.AllSubTopics.First(topic => topic.Text == "notes.txt");
        notes.PerformRefresh();
        Print(notes, "");

        Console.WriteLine("W6 later.txt added; the map saved, closed and reopened");
        File.WriteAllText(Path.Combine(sample, "later.txt"), "later");
        File.WriteAllText(map, document.Xml);
        document.Close();
        Print(app.OpenDocument(map).CentralTopic, "");
        app.Disconnect(addIn);
    }

    static void Print(Mm.Topic topic, string indent)
    {
        Mm.CustomProperties properties = topic.DataContainer.CustomProperties;
        string values = string.Join(", ", new[] { "size", "datemodified", "url" }.Select(name => properties.GetCustomPropertyValue(name)).Where(value => value != null));
        string type = topic.BusinessTopic.BusinessTypeUri.Replace(Fe + "/", "");
        Console.WriteLine(indent + topic.Text + (type.Length > 0 ? " (" + type + ": " + values + ")" : ""));
        foreach (Mm.Topic subtopic in topic.AllSubTopics)
        {
            Print(subtopic, indent + "  ");
        }
    }

    // The user: types the folder into the folder dialog, answers "Select Folder" with Yes, and clicks OK elsewhere.
    static void AnswerDialogs(string folder)
    {
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Visible && form.Tag == null).ToArray())
            {
                form.Tag = "answered";
                form.BeginInvoke((Action)delegate
                {
                    Control[] controls = form.Controls.Cast<Control>().ToArray();
                    object message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
                    Console.WriteLine("  dialog: " + string.Join(" | ", new[] { form.Text, (string)message }.Concat(controls.Select(c => c.Text)).Where(t => !string.IsNullOrEmpty(t))));
                    foreach (TextBox box in controls.OfType<TextBox>())
                    {
                        box.Text = folder;
                    }
                    Button[] buttons = controls.OfType<Button>().ToArray();
                    (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == "Yes") ?? buttons.First(b => b.Text == "OK")).PerformClick();
                });
            }
        };
        timer.Start();
    }
}
