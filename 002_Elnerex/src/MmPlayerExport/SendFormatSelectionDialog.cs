/*
 * Builds a small fixed-size form with PDF and SWF radio buttons and OK and Cancel buttons, and
 * reports the choice as a file extension through SelectedFormat. The buttons' DialogResult values
 * become the form's result when it is shown with ShowDialog, and the caller reads SelectedFormat
 * after it closes.
 */
using System.Drawing;
using System.Windows.Forms;
using Elnerex.MmPlayerExport.Utilities;

namespace Elnerex.MmPlayerExport
{
    /// <summary>
    /// Asks in which format (PDF or SWF) the map is sent.
    /// </summary>
    public class SendFormatSelectionDialog : Form
    {
        private RadioButton radioPdf;
        private RadioButton radioSwf;

        public SendFormatSelectionDialog(Elnerex.MindManager.Interop.Application application)
        {
            // PDF starts checked. Both radio buttons sit in the same container, so checking one
            // unchecks the other.
            radioPdf = new RadioButton { Text = "PDF", Checked = true, Location = new Point(12, 12) };
            radioSwf = new RadioButton { Text = "SWF", Location = new Point(12, 38) };
            Button buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(12, 72) };
            Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(100, 72) };
            Controls.AddRange(new Control[] { radioPdf, radioSwf, buttonOk, buttonCancel });
            // Enter activates OK and Escape activates Cancel.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            ClientSize = new Size(190, 108);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = MmPlayerExport.DisplayName;
        }

        /// <summary>The extension of the chosen format.</summary>
        public string SelectedFormat
        {
            // Any state other than SWF checked yields the PDF extension, which is the default.
            get { return radioSwf.Checked ? Constants.FileExtensionSwf : Constants.FileExtensionPdf; }
        }
    }
}
