using System;
using System.Windows.Forms;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;

namespace Elnerex.UsageLog.Sender
{
    /// <summary>
    /// MmDesignPartner.exe, the log sender that Utils.StartLogSenderService starts: it sends the usage logs at start and
    /// then every upload interval, until its window is closed (Utils.StopLogSenderService).
    /// </summary>
    public class LogSenderForm : Form
    {
        private Timer _timer = new Timer();

        public LogSenderForm()
        {
            Text = Constants.LogSenderWindowTitle;
            _timer.Tick += delegate { SendLog(); };
            Load += delegate { SendLog(); };
        }

        private void SendLog()
        {
            _timer.Stop();
            bool uploadFailed = false;
            new Sender().SendLog(ref uploadFailed);
            _timer.Interval = (int)SettingsManager.GetSettings().GetUploadInterval();
            _timer.Start();
        }

        [STAThread]
        public static void Main()
        {
            // One sender: under Mono a running sender's process is named after mono, so StartLogSenderService can't see it.
            if (Utils.FindWindow(null, Constants.LogSenderWindowTitle) != 0)
            {
                return;
            }
            Application.Run(new LogSenderForm());
        }
    }
}
