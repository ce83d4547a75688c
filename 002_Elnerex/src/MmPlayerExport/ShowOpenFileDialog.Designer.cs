using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Elnerex;

namespace Elnerex.MmPlayerExport
{
    public class ShowOpenFileDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonShowFile;
        private System.Windows.Forms.Button buttonContinue;
        private System.Windows.Forms.TextBox lblFileName;
        private System.Windows.Forms.Button buttonOpenFile;
        private const string RunDll = "rundll32.exe";
        private const string OpenAsShell = "shell32.dll,OpenAs_RunDLL ";

        string _fullFileName = "";
        string _fileName = "";

        public ShowOpenFileDialog(string fileName, string fullFileName)
        {
            InitializeComponent();
            buttonContinue.Focus();
            string fileSaveMessage = string.Format(MmPlayerExport.SuccessMessage, fileName);
            lblFileName.Text = fileSaveMessage;
            _fullFileName = fullFileName;
            _fileName = fileName;
        }
        private void buttonShowFile_Click(object sender, System.EventArgs e)
        {
            // Select the file in the explorer
            System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + _fullFileName + "\"");
            Close();
        }

        private void buttonOpenFile_Click(object sender, System.EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(_fullFileName);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                System.Diagnostics.Process.Start(RunDll, OpenAsShell + _fullFileName);
            }
            Close();
        }

        private void buttonContinue_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void ShowOpenFileDialog_Load(object sender, EventArgs e)
        {
            // Fill the captions
            buttonContinue.Text = MmPlayerExport.ContinueCaption;
            buttonShowFile.Text = MmPlayerExport.ShowFileCaption;
            buttonOpenFile.Text = MmPlayerExport.OpenFileCaption;
        }


        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify the contents
        /// of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonShowFile = new System.Windows.Forms.Button();
            this.buttonContinue = new System.Windows.Forms.Button();
            this.lblFileName = new System.Windows.Forms.TextBox();
            this.buttonOpenFile = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // buttonShowFile
            // 
            this.buttonShowFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonShowFile.Location = new System.Drawing.Point(31, 92);
            this.buttonShowFile.Name = "buttonShowFile";
            this.buttonShowFile.Size = new System.Drawing.Size(106, 23);
            this.buttonShowFile.TabIndex = 3;
            this.buttonShowFile.Text = "&Show File";
            this.buttonShowFile.UseVisualStyleBackColor = true;
            this.buttonShowFile.Click += new System.EventHandler(this.buttonShowFile_Click);
            // 
            // buttonContinue
            // 
            this.buttonContinue.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonContinue.Location = new System.Drawing.Point(278, 92);
            this.buttonContinue.Name = "buttonContinue";
            this.buttonContinue.Size = new System.Drawing.Size(111, 23);
            this.buttonContinue.TabIndex = 1;
            this.buttonContinue.Text = "&Continue";
            this.buttonContinue.UseVisualStyleBackColor = true;
            this.buttonContinue.Click += new System.EventHandler(this.buttonContinue_Click);
            // 
            // lblFileName
            // 
            this.lblFileName.BackColor = System.Drawing.SystemColors.Control;
            this.lblFileName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lblFileName.Location = new System.Drawing.Point(12, 12);
            this.lblFileName.Multiline = true;
            this.lblFileName.Name = "lblFileName";
            this.lblFileName.Size = new System.Drawing.Size(375, 53);
            this.lblFileName.TabIndex = 11;
            // 
            // buttonOpenFile
            // 
            this.buttonOpenFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOpenFile.Location = new System.Drawing.Point(148, 92);
            this.buttonOpenFile.Name = "buttonOpenFile";
            this.buttonOpenFile.Size = new System.Drawing.Size(117, 23);
            this.buttonOpenFile.TabIndex = 2;
            this.buttonOpenFile.Text = "&Open File";
            this.buttonOpenFile.UseVisualStyleBackColor = true;
            this.buttonOpenFile.Click += new System.EventHandler(this.buttonOpenFile_Click);
            // 
            // ShowOpenFileDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(399, 136);
            this.ControlBox = false;
            this.Controls.Add(this.buttonOpenFile);
            this.Controls.Add(this.lblFileName);
            this.Controls.Add(this.buttonContinue);
            this.Controls.Add(this.buttonShowFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ShowOpenFileDialog";
            this.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Elnerex Player Export";
            this.Load += new System.EventHandler(this.ShowOpenFileDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
