// The host's part, as MindManager does it: opens a map in the MindManager stand-in, connects the File Explorer add-in,
// drops a Folder map part on the central topic, answers the dialogs, prints the topics; changes the folder and refreshes
// the folder topic and a file topic; reopens the map. Arguments: the folder for Sample/ [, the WebDAV URL serving it].
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Elnerex.WebDAVFileExplorer;
using Mm = Elnerex.MindManager.Interop;

class Program
{
    /// <summary>
    /// Fe is the add-in's namespace. It forms the Folder business type URI and is the namespace of
    /// the cst1 attributes in the dropped XML. Ap is the map namespace.
    /// </summary>
    const string Fe = "http://elnerex.com/2007/WebDAV/FileExplorer", Ap = "http://schemas.elnerex.com/MindManager/Application/2003";

    [STAThread]
    static void Main(string[] args)
    {
        // The map file lies next to Sample, in the folder given as the first argument.
        string sample = Path.Combine(Path.GetFullPath(args[0]), "Sample"), map = Path.Combine(sample, "..", "Example.xmmap");
        Directory.CreateDirectory(Path.Combine(sample, "Docs", "Archive"));
        // Arguments come in pairs of relative name and size in bytes. Every file is filled with
        // zero bytes.
        Write(sample, "notes.txt", 5, "data.bin", 2000, "Docs/report.txt", 6, "Docs/Archive/old.txt", 3);
        // The hyperlink is the second argument with "Sample" appended, so that argument must end
        // with "/" to name the folder.
        string link = args.Length > 1 ? "<ap:Hyperlink Url=\"" + args[1] + "Sample\" Absolute=\"true\"/>" : "";
        File.WriteAllText(map, "<ap:Map xmlns:ap=\"" + Ap + "\"><ap:OneTopic><ap:Topic><ap:Text PlainText=\"Files\"/>" + link + "</ap:Topic></ap:OneTopic></ap:Map>");
        // Started before the add-in is connected, so the polling timer is running when the add-in
        // shows its first modal dialog.
        AnswerDialogs(sample);

        Mm.Application app = new Mm.Application();
        Connect addIn = new Connect();
        app.Connect(addIn);
        Mm.Document document = app.OpenDocument(map);
        Console.WriteLine("Drop a Folder map part on the central topic");
        // The XML gives the topic the Folder business type and marks it through the FEMapPart and
        // Type attributes. The topic returned is used below as the folder topic.
        Mm.Topic folder = document.CentralTopic.PerformDrop("<ap:Topic xmlns:ap=\"" + Ap + "\"><ap:BusinessTopic Uri=\"" + Fe + "/Folder\"/><cor:Custom xmlns:cor="
            + "\"http://schemas.elnerex.com/MindManager/Core/2003\" xmlns:cst1=\"" + Fe + "\" cst1:FEMapPart=\"Y\" cst1:Type=\"FileFolder\"/></ap:Topic>");
        Print(document.CentralTopic, "");
        // The refresh and reopen steps run only when the dropped topic is still valid.
        if (folder.IsValid)
        {
            Console.WriteLine("notes.txt grown, data.bin removed, todo.txt added; refresh the folder topic");
            File.Delete(Path.Combine(sample, "data.bin"));
            Write(sample, "notes.txt", 5000, "todo.txt", 4);
            folder.PerformRefresh();
            Print(folder, "");
            Console.WriteLine("notes.txt grown; refresh its topic");
            // 3 << 20 is 3 × 1,048,576 = 3,145,728 bytes.
            Write(sample, "notes.txt", 3 << 20);
            // First throws if no subtopic has the text notes.txt.
            Mm.Topic notes = folder.AllSubTopics.First(topic => topic.Text == "notes.txt");
            notes.PerformRefresh();
            Print(notes, "");
            Console.WriteLine("later.txt added; the map saved and reopened");
            Write(sample, "later.txt", 5);
            // The document's XML is written over the map file, so the reopen reads the map as the
            // add-in left it.
            File.WriteAllText(map, document.Xml);
            document.Close();
            Print(app.OpenDocument(map).CentralTopic, "");
        }
        app.Disconnect(addIn);
    }

    /// <summary>
    /// Sizes must be boxed ints, or the cast throws. An odd number of arguments makes the last i +
    /// 1 run past the array.
    /// </summary>
    static void Write(string folder, params object[] namesAndSizes)
    {
        for (int i = 0; i < namesAndSizes.Length; i += 2)
        {
            File.WriteAllBytes(Path.Combine(folder, (string)namesAndSizes[i]), new byte[(int)namesAndSizes[i + 1]]);
        }
    }

    static void Print(Mm.Topic topic, string indent)
    {
        Mm.CustomProperties properties = topic.DataContainer.CustomProperties;
        // GetCustomPropertyValue gives null for a missing property, so only the properties a topic
        // has are printed.
        Console.WriteLine(indent + topic.Text + " " + string.Join(", ", new[] { "size", "datemodified", "url" }.Select(properties.GetCustomPropertyValue).Where(value => value != null)));
        foreach (Mm.Topic subtopic in topic.AllSubTopics)
        {
            // Each level down adds two spaces of indent.
            Print(subtopic, indent + "  ");
        }
    }

    // The user: types the folder into the folder dialog, answers Yes to "Select Folder", else OK.
    static void AnswerDialogs(string folder)
    {
        // A Windows Forms timer ticks only while a message loop runs, as a modal dialog's does. It
        // polls every 100 ms.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            // Tag marks a form as handled, so each dialog is answered once. ToArray takes a
            // snapshot because answering closes forms.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Visible && form.Tag == null).ToArray())
            {
                form.Tag = "answered";
                // Posts the answer to the form's thread, to run after this tick returns.
                form.BeginInvoke((Action)delegate
                {
                    Control[] controls = form.Controls.Cast<Control>().ToArray();
                    // Reads a private field by reflection. When the form has no such field,
                    // message is null and no text is taken from it.
                    FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Console.WriteLine("  dialog: " + string.Join(" | ", new[] { form.Text, (string)message?.GetValue(form) }.Concat(controls.Select(c => c.Text)).Where(t => t != "" && t != null)));
                    controls.OfType<TextBox>().ToList().ForEach(box => box.Text = folder);
                    // Yes is clicked in preference to OK. First throws if a dialog has neither.
                    Button[] buttons = controls.OfType<Button>().ToArray();
                    (buttons.FirstOrDefault(b => b.Text == "Yes") ?? buttons.First(b => b.Text == "OK")).PerformClick();
                });
            }
        };
        timer.Start();
    }
}
