using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Elnerex.UsageLog.Common;
using Elnerex.UsageLog.Common.Utilities;

namespace Elnerex.UsageLog.Client
{
    /// <summary>
    /// This class writes events to a local log file.
    /// </summary>
    /// <remarks>
    /// Because events are logged very frequently, it is inefficient to open, flush to disk
    /// and then close the log file every time an event is logged. This class will keep an open
    /// handle to the log file and will regularly flush buffered events to disk. In order to keep
    /// events in the correct order they will be logged in a first in, first out order, even though
    /// they may not get written to disk immediately.
    /// </remarks>
    internal class Logger : IDisposable
    {
        #region Fields

        /// <summary>
        /// Must equal the indentation XmlSerializer writes before each &lt;LogEntry&gt;, so the
        /// trimmed text keeps the first entry's indent.
        /// </summary>
        private const string XmlIndentation = "  ";

        private List<LogEntry> _entryList;
        private StreamWriter _logWriter;
        private long _logFileSize;
        private long _entriesSize;

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// Flushes before closing so buffered entries reach disk. After this the instance cannot
        /// log again, because the entry list is null.
        /// </summary>
        public void Dispose()
        {
            // Flush the log first so we don't lose any messages.
            Flush();
            this._entryList = null;
            _logWriter.Close();
            _logWriter = null;
        }

        #endregion IDisposable Members

        #region Construction

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="filename">File path and name of the log file.</param>
        /// <param name="logBufferSize">The number of log entries to buffer.</param>
        internal Logger(string filename, int logBufferSize)
        {
            this._entryList = new List<LogEntry>(logBufferSize);

            // Need to make sure log path has been created.
            DirectoryInfo logPathInfo = new DirectoryInfo(SettingsManager.GetSettings().GetLogFolderPath());

            if (!logPathInfo.Exists)
            {
                logPathInfo.Create();
            }

            string filePath = SettingsManager.GetSettings().GetLogFilePath();

            // Opens in append mode, and the existing file length seeds the running size used for
            // the archive threshold.
            _logWriter = new StreamWriter(filePath, true);

            FileInfo info = new FileInfo(filePath);
            _logFileSize = info.Length;
        }

        #endregion Construction

        #region Internal Methods

        internal void Log(LogEntry entry)
        {
            // The size check runs before buffering. If it archives, this entry lands in the new
            // file.
            CheckLogSize(entry);

            // Flush the log if the buffer is full.
            if (_entryList.Count == this._entryList.Capacity)
            {
                this.Flush();
            }

            this._entryList.Add(entry);
        }

        internal void Flush()
        {
            if (this._entryList.Count > 0)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<LogEntry>));

                StringBuilder sb = new StringBuilder();
                using (TextWriter tw = new StringWriter(sb))
                {
                    serializer.Serialize(tw, this._entryList);
                    _entryList.Clear();

                    // Clean serialized data before writing in the file.
                    string sLine = sb.ToString();
                    // Strips the XML declaration and opening root element but keeps the two-space
                    // indent before the first <LogEntry>.
                    sLine = sLine.Remove(0, ((sLine.IndexOf("<LogEntry>")) - XmlIndentation.Length));
                    // Drops the closing root element. The file is therefore a run of LogEntry
                    // fragments with no single root.
                    sLine = sLine.Remove(sLine.LastIndexOf("</LogEntry>") + ("</LogEntry>").Length);
                    // Pending entries are now counted in _logFileSize, so the pending estimate
                    // starts over.
                    _entriesSize = 0;

                    // Counts characters, not bytes. With non-ASCII text the file on disk grows by
                    // more than this.
                    _logFileSize += sLine.Length;

                    // Write to file, as cleaned string (logEntries).
                    _logWriter.WriteLine(sLine);
                    _logWriter.Flush();
                }
            }
        }

        /// <summary>
        /// Flushes, closes, moves the live log to the archive name, then reopens a fresh log at the
        /// original path.
        /// </summary>
        internal void Archive()
        {
            string archiveFilename = SettingsManager.GetSettings().GetLogArchiveFilename();
            string archiveFile = Path.Combine(SettingsManager.GetSettings().GetLogFolderPath(), archiveFilename);

            Flush();
            _logWriter.Close();

            string logFilePath = SettingsManager.GetSettings().GetLogFilePath();
            try
            {
                File.Move(logFilePath, archiveFile);

                CheckLogFolderSize();
            }
            finally
            {
                // create a new one.
                _logWriter = new StreamWriter(logFilePath, true);
            }
            // Reached only when the move and folder check both succeed.
            _logFileSize = 0;
        }

        #endregion Internal Methods

        /// <summary>
        /// Estimates an entry's written size by serializing it alone. Unlike Flush, the closing
        /// root tag is kept here, so the estimate is slightly larger.
        /// </summary>
        private void CheckLogSize(LogEntry entry)
        {
            int logBufferSize = SettingsManager.GetSettings().GetLogBufferSize();
            List<LogEntry> logList = new List<LogEntry>(logBufferSize);
            logList.Add(entry);

            // Checking the total Log file size by serializing the new entry.
            XmlSerializer serializer = new XmlSerializer(typeof(List<LogEntry>));
            StringBuilder sb = new StringBuilder();
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Suppresses the xmlns:xsi and xmlns:xsd attributes so they do not inflate the
            // estimate.
            ns.Add("", "");

            using (TextWriter tw = new StringWriter(sb))
            {
                serializer.Serialize(tw, logList, ns);

                // Clean serialized data.
                string sLine = sb.ToString();
                sLine = sLine.Remove(0, ((sLine.IndexOf("<LogEntry>")) - XmlIndentation.Length));
                this._entriesSize += sLine.Length;
            }

            // Compares file size plus buffered entries against the limit. Archive flushes, which
            // resets _entriesSize.
            if (this._logFileSize + _entriesSize >= SettingsManager.GetSettings().GetLogFileSizeLimit())
            {
                this.Archive();
            }
        }

        private void CheckLogFolderSize()
        {
            string folderPath = SettingsManager.GetSettings().GetLogFolderPath();
            long folderSizeLimit = SettingsManager.GetSettings().GetLogFolderSizeLimit();

            // The folder size in megabytes is compared directly with the limit. Only one oldest
            // file is deleted per archive, so the folder can stay above the limit.
            if (PathUtils.GetFolderSizeInMegabytes(folderPath) > folderSizeLimit)
            {
                PathUtils.DeleteOldestFile(folderPath);
            }
        }
    }
}
