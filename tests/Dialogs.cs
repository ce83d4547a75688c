using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Program.Tests
{
    /// <summary>
    /// Plays the person in front of the screen: every form that opens while an action runs is read
    /// (caption, message box text, control texts) and answered with the next answer given:
    /// the captions of the radio buttons to check, the text to type into its text box after '=', and the button to click,
    /// joined by '+'.
    /// </summary>
    public static class Dialogs
    {
        /// <summary>
        /// Runs the action on this thread while a background thread polls the open forms every 50
        /// ms. Each form with a button is answered once, taking answers in the order forms are
        /// found. When answers run out, the form is simply closed. Returns the form descriptions in
        /// the order they were handled.
        /// </summary>
        public static List<string> Answer(Action action, params string[] buttons)
        {
            var seen = new List<string>();
            var queue = new Queue<string>(buttons);
            var handled = new HashSet<Form>();
            bool done = false;
            var watcher = new Thread(() =>
            {
                // The flag is shared across threads, hence the volatile read and write.
                while (!Volatile.Read(ref done))
                {
                    Thread.Sleep(50);
                    foreach (Form form in Snapshot())
                    {
                        if (!form.Visible || !form.IsHandleCreated || handled.Contains(form) || !HasButton(form))
                        {
                            continue;
                        }
                        handled.Add(form);
                        string button = queue.Count > 0 ? queue.Dequeue() : null;
                        // Controls may only be touched on the thread that owns the form. The
                        // dialog's modal loop runs the queued answer there.
                        form.BeginInvoke((Action)(() =>
                        {
                            lock (seen)
                            {
                                seen.Add(Describe(form));
                            }
                            Click(form, button);
                        }));
                    }
                }
            });
            // A background thread cannot keep the test process alive.
            watcher.IsBackground = true;
            watcher.Start();
            try
            {
                action();
            }
            finally
            {
                Volatile.Write(ref done, true);
                // Join before reading seen, so no answer is still being added.
                watcher.Join();
            }
            lock (seen)
            {
                return new List<string>(seen);
            }
        }

        private static Form[] Snapshot()
        {
            // OpenForms may change while another thread opens or closes forms. A failed read gives
            // an empty snapshot, and the next poll tries again.
            try
            {
                var forms = new List<Form>();
                foreach (Form form in Application.OpenForms)
                {
                    forms.Add(form);
                }
                return forms.ToArray();
            }
            catch (Exception)
            {
                return new Form[0];
            }
        }

        private static string Describe(Form form)
        {
            string text = form.Text;
            // For forms with a non-public msgbox_text field, its value follows the caption.
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (message != null)
            {
                text += " | " + message.GetValue(form);
            }
            foreach (Control control in All(form))
            {
                text += " | " + control.Text;
            }
            return text;
        }

        private static void Click(Form form, string answer)
        {
            // A null answer becomes one empty caption, which clicks nothing.
            foreach (string caption in (answer ?? string.Empty).Split('+'))
            {
                foreach (Control control in All(form))
                {
                    // An "=" part types into the first text box found.
                    if (control is TextBox && caption.StartsWith("="))
                    {
                        control.Text = caption.Substring(1);
                        break;
                    }
                    // '&' is removed so captions with mnemonics still match the answer.
                    if (control.Text.Replace("&", "") != caption)
                    {
                        continue;
                    }
                    if (control is RadioButton)
                    {
                        ((RadioButton)control).Checked = true;
                    }
                    else if (control is Button)
                    {
                        ((Button)control).PerformClick();
                    }
                    break;
                }
            }
            // If no click closed the form, it is closed anyway so the action can go on.
            if (form.DialogResult == DialogResult.None && form.Visible)
            {
                form.Close();
            }
        }

        // A form without buttons (a progress dialog) waits for no one: it is left alone.
        private static bool HasButton(Form form)
        {
            foreach (Control control in All(form))
            {
                if (control is Button)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Depth first, each control before its own children.
        /// </summary>
        private static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }
    }
}
