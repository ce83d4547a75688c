// The host's part, as MindManager does it: opens Example.xml (a map with a relative hyperlink) in the MindManager
// stand-in, connects the Player Export add-in and does as a user would, answering its dialogs.
// Needs TRANSFORMATION_SERVICE_URL (the service's address) and MAPI_OUTBOX (the mail stand-in's folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Elnerex.MmPlayerExport;
using Microsoft.Win32;
using Mm = Elnerex.MindManager.Interop;

class Program
{
    [STAThread]
    static void Main()
    {
        // The map is worked on in a Maps folder under the user's personal folder.
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Maps");
        string map = Path.Combine(folder, "Example.xml");
        Directory.CreateDirectory(folder);
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)); // as on a user's machine
        // Overwriting resets the map to the shipped copy on every run.
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Example.xml"), map, true);
        // The add-in reads the service URL from this key, so it must be written before connecting.
        // An unset variable gives null, which SetValue rejects with ArgumentNullException.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Elnerex\MindManager\8\Settings"))
        {
            key.SetValue("TransformationServiceUrl", Environment.GetEnvironmentVariable("TRANSFORMATION_SERVICE_URL"));
        }
        AnswerDialogs();

        Mm.Application app = new Mm.Application();
        Mm.Document document = app.Documents.Open(map);
        PlayerExportAddIn addIn = new PlayerExportAddIn();
        app.Connect(addIn);
        Mm.Command export = app.GetRibbonGroup("http://www.elnerex.com/MindManager/Ribbon/2007/GeneralExportGroup").Controls[0].Command;
        // Enabled asks the command's UpdateState handlers. It is false unless a handler enables
        // it.
        Console.WriteLine(export.Caption + " enabled with a browsable map: " + export.Enabled);

        Console.WriteLine("Click " + export.Caption);
        export.PerformClick();
        // The export is expected to write the PDF next to the map, as Example.pdf.
        Show(Path.ChangeExtension(map, "pdf"));

        foreach (Mm.ExportFilter filter in app.ExportFilters)
        {
            Console.WriteLine("Export through " + filter.Description);
            // Each filter writes Filter.<its extension> in the Maps folder, which Show then reads
            // back.
            filter.PerformExport(document, Path.Combine(folder, "Filter." + filter.Extension));
            Show(Path.Combine(folder, "Filter." + filter.Extension));
        }

        // First throws if the add-in registered no command by this name.
        Mm.Command send = app.Commands.First(command => command.RegisteredName == "PlayerExportAppMenuCommand");
        Console.WriteLine("Click " + send.Caption);
        send.PerformClick();
        // Lists every .eml file in the MAPI_OUTBOX folder. For each it prints the first line and
        // the first line holding filename=, and First throws if no line has it.
        foreach (string mail in Directory.GetFiles(Environment.GetEnvironmentVariable("MAPI_OUTBOX"), "*.eml"))
        {
            string[] lines = File.ReadAllLines(mail);
            Console.WriteLine("  mail " + mail + ": " + lines[0] + ", " + lines.First(line => line.Contains("filename=")));
        }

        document.Close();
        Console.WriteLine(export.Caption + " enabled with no map: " + export.Enabled);
        app.Disconnect(addIn);
    }

    static void Show(string file)
    {
        // Code page 28591 is ISO-8859-1, which maps each byte to one char. So content.Length
        // equals the file's size in bytes, and binary data survives the read.
        string content = File.ReadAllText(file, Encoding.GetEncoding(28591));
        // In a PDF, each topic is taken from a (text) ' show operator, matched non-greedily.
        // Anything else is read from the 26th character up to the first NUL, one topic per line.
        IEnumerable<string> topics = content.StartsWith("%PDF")
            ? Regex.Matches(content, @"\((.*?)\) '").Cast<Match>().Select(match => match.Groups[1].Value)
            : content.Substring(25).Split('\0')[0].Split('\n');
        // The type is told from the leading bytes "%PDF" or "FWS". Any other file shows as "?".
        Console.WriteLine("  " + file + ": " + content.Length + " bytes, " + (content.StartsWith("%PDF") ? "PDF" : content.StartsWith("FWS") ? "SWF" : "?")
            + ", topics as the service received them: " + string.Join(" | ", topics));
    }

    // The user: checks "PDF" where it is offered and clicks Continue or OK in every dialog with buttons.
    static void AnswerDialogs()
    {
        // Add returns false for a form already answered, so each dialog is answered once.
        HashSet<Form> answered = new HashSet<Form>();
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                List<Control> controls = form.Controls.Cast<Control>().ToList();
                // A visible form without buttons is skipped before Add runs. It stays unmarked and
                // is checked again on later ticks.
                if (!form.Visible || !controls.OfType<Button>().Any() || !answered.Add(form))
                {
                    continue;
                }
                form.BeginInvoke((Action)delegate
                {
                    Console.WriteLine("  dialog: " + form.Text + " | " + string.Join(" | ", controls.Select(c => c.Text).Where(t => t.Length > 0)));
                    // Every radio button labelled PDF is checked before the button click.
                    foreach (RadioButton radio in controls.OfType<RadioButton>().Where(r => r.Text == "PDF"))
                    {
                        radio.Checked = true;
                    }
                    // "&" marks a keyboard mnemonic in Windows Forms button text, so "&Continue"
                    // also matches. First throws if no Continue or OK button exists.
                    controls.OfType<Button>().First(b => b.Text.Replace("&", "") == "Continue" || b.Text == "OK").PerformClick();
                });
            }
        };
        timer.Start();
    }
}
