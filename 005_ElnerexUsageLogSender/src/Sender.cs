/*
 * Uploads one usage log file to the server through two HTTP POSTs that share a cookie container.
 * SendLog checks connectivity and the logging setting, picks a log file and deletes it if it is
 * oversized. It then posts a native challenge, parses the XML reply into response and challenge
 * bytes, and has the native library produce a client response. A second POST carries that response
 * followed by the log zipped in memory, with the zip name in a header. A 200 reply deletes the
 * file and resets the failure counter, while any exception advances the retry backoff kept in
 * settings.
 */
using System;
using System.Text;
using Elnerex.UsageLog.Common;
using System.Xml;
using System.Net;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksum;

namespace Elnerex.UsageLog.Sender
{
    /// <summary>
    /// Instances carry handshake state between calls: _originalMessage and _clientResponse set by
    /// SendGETRequest are read by SendUploadRequest, so the two must run in that order on the same
    /// object.
    /// </summary>
    public class Sender
	{
		#region Class data
        /// <summary>
        /// Plain message length; it matches the 39-byte SizeConst used in LoggerSecurityWrapper for
        /// server and client responses.
        /// </summary>
        private const int MESSAGE_SIZE = 39;
        /// <summary>
        /// Encrypted challenge length; it matches the 88-byte SizeConst used for the client and
        /// server challenges.
        /// </summary>
        private const int ENCMESSAGE_SIZE = 88;

        private string _fileName;
        /// <summary>
        /// Recreated on each SendLog and attached to both requests, so cookies set by the challenge
        /// reply travel with the upload of the same run only.
        /// </summary>
        private CookieContainer _container;
        private StringBuilder _originalMessage;
        private byte[] _clientChallenge;
        private byte[] _serverResponse;
        private byte[] _serverChallenge;
        private byte[] _clientResponse;
        FileInfo _fileInfo;
        HttpWebRequest _request;
        HttpWebResponse _webResponse;

        private string _errorMessage;

        /// <summary>
        /// Set by the FileName setter; it skips the AllowLogging check in SendLog and the directory
        /// scan in GetFileName.
        /// </summary>
        private bool _forcedFileName;

        /// <summary>
        /// An empty value makes GetHTTPWebRequest take the server URI from settings instead.
        /// </summary>
        private string _serverURL;
		#endregion
        #region Constructors
        public Sender()
        {
            _serverURL = string.Empty;
            _fileName = "";
            _forcedFileName = false;
        }
        #endregion
		#region Log Property Accessors
        public string FileName
        {
            set
            {
                // Setting a path also builds _fileInfo, which AddUploadHTTPheaders and UploadFile
                // read; the file need not exist yet.
                _fileName = value;
                _forcedFileName = true;
                _fileInfo = new FileInfo(_fileName);
            }
            get
            {
                return _fileName;
            }
        }

        public string ServerURL
        {
            set
            {
                _serverURL = value;
            }
            get
            {
                return _serverURL;
            }
        }

        public HttpWebRequest Request
        {
            set 
            {
                _request = value;
            }
            get
            {
                return _request;
            }
        }

        public HttpWebResponse WebResponse
        {
            set
            {
                _webResponse = value;
            }
            get
            {
                return _webResponse;
            }
        }

        public string ErrorMessage
        {
            set
            {
                _errorMessage = value;
            }
            get
            {
                return _errorMessage;
            }
        }

		#endregion
		#region Public Functions
        /// <summary>
        /// uploadFailed becomes true only when an exception is caught; the checks before the
        /// handshake return false with _errorMessage set instead.
        /// </summary>
        public bool SendLog(ref bool uploadFailed)
        {
            try
            {
                uploadFailed = false;
                _container = new CookieContainer();
                

                bool isNetworkConnected = SystemStatus.IsConnected();
                if (!isNetworkConnected)
                {
                    _errorMessage = "The machine is not connected to the internet";
                    return false;
                }
                if (!_forcedFileName && !SettingsManager.GetSettings().GetAllowLogging())
                {
                    _errorMessage = "Logging is not enabled";
                    return false;
                }
                else
                {
                    GetFileName();
                    if (_fileName == "" || _fileName == null) {
                        _errorMessage = "There are no log files ready to be sent";
                        return false;
                    }
                    // An oversized file is deleted rather than sent, so it never blocks later
                    // runs.
                    if (LogFileExceedsSizeLimit())
                        return false;
                    if (!SendGETRequest())
                        return false;
                    if (!SendUploadRequest())
                        return false;
                    // Deletion happens only after a 200 reply, so a failed or thrown upload keeps
                    // the file for the next attempt.
                    DeleteUploadedFile();
                    ResetFailedAttempts();
                    return true;
                }
             }
            catch (System.Exception ex)
            {
            // Exceptions from file access, the native calls or HTTP, including a WebException that
            // GetResponse raises on an error status, all land here and count as one failed
            // attempt.
            System.Console.WriteLine(ex.Message);
                 uploadFailed = true;
                 HandleUploadFailure();
                 return false;
            }
        }

        /// <summary>
        /// Compares the file length in bytes with the configured limit; _fileInfo must already be
        /// set by GetFileName or the FileName setter.
        /// </summary>
        private bool LogFileExceedsSizeLimit()
        {
            if (_fileInfo.Length > SettingsManager.GetSettings().GetLogFileSizeLimit())
            {
               DeleteUploadedFile();
               return true;
            }
        
            return false;
        }


        /// <summary>
        /// Matches groups of 8, 4, 4, 4 and 12 hex digits joined by hyphens, with an optional brace
        /// at either end; null returns false.
        /// </summary>
        private bool IsGUID(string expression)
        {
            if (expression != null)
            {
                System.Text.RegularExpressions.Regex guidRegEx = new System.Text.RegularExpressions.Regex(@"^(\{{0,1}([0-9a-fA-F]){8}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){4}-([0-9a-fA-F]){12}\}{0,1})$");
                return guidRegEx.IsMatch(expression);
            }
            return false;
        }
		#endregion
        #region Protected/Internal Methods
        /// <summary>
        /// Despite its name, this sends a POST whose whole body is the 88-byte client challenge
        /// from the native library, then authenticates the reply.
        /// </summary>
        internal bool SendGETRequest()
        {
            this.GetHTTPWebRequest();
            // This builder is later passed to ClientProcessServerResponse, so it must stay the
            // same object between the two native calls.
            _originalMessage = new StringBuilder(MESSAGE_SIZE);
            _clientChallenge = new byte[ENCMESSAGE_SIZE];
            LoggerSecurityWrapper.GetClientChallengeMessage(_originalMessage, _clientChallenge);

            System.IO.Stream requestStream;
            requestStream = _request.GetRequestStream();
            requestStream.Write(_clientChallenge, 0, _clientChallenge.Length);
            requestStream.Close();

            
            _webResponse = (HttpWebResponse)_request.GetResponse();

            return AuthenticateServerResponse();
        }

        /// <summary>
        /// A fresh request is built on each call because an HttpWebRequest serves one request; both
        /// handshake steps call this.
        /// </summary>
        internal void GetHTTPWebRequest()
        {
            if (_serverURL != string.Empty)
            {
                _request = (HttpWebRequest)WebRequest.Create(this._serverURL);
            }
            else
            {
               _request = (HttpWebRequest)WebRequest.Create(SettingsManager.GetSettings().GetServerUri());
            }
            _request.CookieContainer = _container;

            _request.Method = "POST";
            _request.ContentType = "text/xml";
        }

        /// <summary>
        /// Expects an XML reply whose document element holds two nodes named by the native library;
        /// a missing node yields null, and GetByteArrayFromXMLNode then throws.
        /// </summary>
        private void ParseResponseStream()
        {
            Stream responseStream;
            responseStream = _webResponse.GetResponseStream();

            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(responseStream);

            StringBuilder serverResponseToFind = new StringBuilder(50);
            LoggerSecurityWrapper.GetServerResponseNodeName(serverResponseToFind);

            // The native name is used as an XPath relative to the document element.
            XmlNode node = xdoc.DocumentElement.SelectSingleNode(serverResponseToFind.ToString());
            _serverResponse = GetByteArrayFromXMLNode(node, MESSAGE_SIZE);

            StringBuilder serverChallengeToFind = new StringBuilder(50);
            LoggerSecurityWrapper.GetServerMessageNodeName(serverChallengeToFind);

            node = xdoc.DocumentElement.SelectSingleNode(serverChallengeToFind.ToString());
            _serverChallenge = GetByteArrayFromXMLNode(node, ENCMESSAGE_SIZE);
        }

        /// <summary>
        /// Decodes '|'-separated signed byte values into an array of MessageLength. For example,
        /// "12|-56||3" yields 12, 200, 0, 3 and zeros after that. Each token keeps its position, so
        /// an empty token leaves a zero, and more tokens than MessageLength throw
        /// IndexOutOfRangeException.
        /// </summary>
        private byte[] GetByteArrayFromXMLNode(XmlNode node, int MessageLength)
        {
            byte[] retVal = new byte[MessageLength];
            String valToParse = node.InnerText;

            string[] vals = valToParse.Split('|');
            for (int i = 0; i < vals.Length; i++)
            {
                if (vals[i] != "")
                {
                    long val = Int64.Parse(vals[i]);
                    
                    // Negative values should be adjusted to positive values.
                    if (val<0)
                    {
                        // Values from -256 to -1 map to 0 through 255, so -56 becomes 200;
                        // anything outside -256 to 255 makes Byte.Parse throw.
                        val += 256;
                    }
                    
                    retVal[i] = Byte.Parse(val.ToString());
                }
            }
            return retVal;
        }

        /// <summary>
        /// The finally block closes the challenge reply even when parsing or the native call
        /// throws.
        /// </summary>
        private bool AuthenticateServerResponse()
        {
            try
            {
                ParseResponseStream();
                _clientResponse = new byte[MESSAGE_SIZE];

                return LoggerSecurityWrapper.ClientProcessServerResponse(_originalMessage, _serverResponse, _serverChallenge, _clientResponse);
            }
            finally
            {
                _webResponse.Close();
            }
        }

        /// <summary>
        /// Sets _fileName to the chosen log file, or leaves it null when none is usable; a
        /// candidate that fails IsValidFile is deleted from disk.
        /// </summary>
        internal void GetFileName()
        {
            // Just for the sake of testing, if we forced a filename, simply return it
            if (_forcedFileName && _fileName != "")
                return;

            _fileInfo = null;
            _fileName = null;
            GetUploadFileInfo();

            if (_fileInfo != null)
            {
                if (!IsValidFile(_fileInfo))
                {
                    this.DeleteUploadedFile();
                    return;
                }
                // Opening the file with read and write access and closing it at once makes an
                // unopenable file throw here, and the exception reaches SendLog's catch.
                FileStream fs = new FileStream(_fileInfo.FullName, FileMode.Open);

                _fileName = _fileInfo.FullName;
                fs.Close();
            }
        }

        /// <summary>
        /// Only the first 36 characters must form a GUID, and a name shorter than 36 characters
        /// makes Substring throw.
        /// </summary>
        private bool IsValidFile(FileInfo fileInfo)
        {
            if (!IsGUID(fileInfo.Name.Substring(0, 36)))
            {
                return false;
            }
            
            return true;
        }

        // Leaves _fileInfo null if there are no usage log files or if they are all files currently being written to by the logger.
        // Sets it to the most recently created one otherwise.
        private void GetUploadFileInfo()
        {
            DirectoryInfo dirInfo = new System.IO.DirectoryInfo(SettingsManager.GetSettings().GetLogFolderPath());
            if (dirInfo == null)
            {
                return;
            }

            _fileInfo = null;

            FileInfo[] info = dirInfo.GetFiles("*.txt", System.IO.SearchOption.TopDirectoryOnly);
            foreach (System.IO.FileInfo fileInfo in info)
            {
                // A name of exactly 40 characters, such as a 36-character GUID plus ".txt", is
                // skipped; all other .txt files compete on CreationTime.
                if (fileInfo.Name.Length != 40)
                {
                    if (_fileInfo == null)
                    {
                        _fileInfo = fileInfo;
                    }
                    else
                    {
                        if (fileInfo.CreationTime > _fileInfo.CreationTime)
                        {
                            _fileInfo = fileInfo;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the current file from disk and clears both _fileName and _fileInfo, taking the
        /// path from _fileInfo when only that field is set.
        /// </summary>
        private void DeleteUploadedFile()
        {
            if (_fileName != null || _fileInfo != null)
            {
                if (_fileName == null)
                    _fileName = _fileInfo.FullName;
                // delete the file
                _fileInfo = new FileInfo(_fileName);

                if (_fileInfo != null)
                {
                    System.IO.File.Delete(_fileName);
                    _fileName = null;
                    _fileInfo = null;
                }

            }
        }

        /// <summary>
        /// It adds the log into the request first and then does the upload of the file
        /// It returns true if upload is succesfull and false if not.
        /// </summary>
        internal bool SetUploadContent()
        {
            //Adding content to WEBRequest
            Stream stream = _request.GetRequestStream();
            // The client response bytes are written into the upload body before UploadFile writes
            // the zip, and this stream is closed only after UploadFile returns.
            try
            {
                stream.Write(_clientResponse, 0, _clientResponse.Length);

                return UploadFile();
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// The order matters: a fresh request, then the file-name header, which must be set before
        /// the body stream is opened, then the body, then the status check.
        /// </summary>
        internal bool SendUploadRequest()
        {
            this.GetHTTPWebRequest();
            AddUploadHTTPheaders();
            // This is the code snippet that uploads usage log
            if (!SetUploadContent())
            {
                return false;
            }
            return GetServerResponseStatus();
            
        }

        /// <summary>
        /// Only status 200 counts as success, while error statuses surface earlier as a
        /// WebException from GetResponse.
        /// </summary>
        internal bool GetServerResponseStatus()
        {
            bool status = false;
            _webResponse = (HttpWebResponse)_request.GetResponse();
            if (_webResponse.StatusCode == HttpStatusCode.OK)
            {
                status = true;
            }
            _webResponse.Close();

            return status;
        }

        internal void AddUploadHTTPheaders()
        {
            StringBuilder fileNameHeader = new StringBuilder(50);
            LoggerSecurityWrapper.GetFileNameHdr(fileNameHeader);
            
            // The header value is the log's base name with ".zip", so "C:\logs\a.txt" gives
            // "a.zip"; CleanName normalises the separators.
            string fileName = ZipEntry.CleanName(Path.GetFileNameWithoutExtension(_fileInfo.FullName) + ".zip");

            _request.Headers.Add(fileNameHeader.ToString(), fileName);
        }

        /// <summary>
        /// Called only after a successful upload, it restores the default interval and zeroes the
        /// counter that HandleUploadFailure reads.
        /// </summary>
        private void ResetFailedAttempts()
        {
            int numFailedAttempts = 0;
            long uploadInterval = Constants.DefaultUploadInterval; // reset to 4 hours.
            SettingsManager.GetSettings().SetUploadInterval(uploadInterval);
            SettingsManager.GetSettings().SetFailedAttempts(numFailedAttempts);

        }

        /// <summary>
        /// Increment the upload interval so that the configured one plus additionally 4 hours has elapsed since the last upload attempt.
        /// The maximum increased interval may not exceed 4 days.
        /// </summary>
        private void HandleUploadFailure()
        {
            // Example with MaxFailedAttempts of 3: the stored count goes 1, then 2, then the third
            // failure adds DefaultUploadInterval to the interval and stores 1. After that, the
            // interval grows every two failures. A bump that would pass MaxUploadInterval is
            // dropped, and the interval stays as it was.
            int uploadFailedAttempts = SettingsManager.GetSettings().GetFailedAttempts();
            uploadFailedAttempts++;
            
            if (uploadFailedAttempts >= Constants.MaxFailedAttempts)
            {
                long uploadInterval = SettingsManager.GetSettings().GetUploadInterval();
                uploadInterval += Constants.DefaultUploadInterval; // 4 hours
                if (uploadInterval <= Constants.MaxUploadInterval) // 4 days
                {
                    SettingsManager.GetSettings().SetUploadInterval(uploadInterval);
                }

                uploadFailedAttempts = 1;
            }
            
            SettingsManager.GetSettings().SetFailedAttempts(uploadFailedAttempts);
        }

        /// <summary>
        /// Uploads the file to the server
        /// </summary>
        /// <returns>true if the file is uploaded successfully, false if not.</returns>
        internal bool UploadFile()
        {

            // An empty name or a missing FileInfo returns false, which SendUploadRequest reports
            // as failure.
            if (_fileName == "" || _fileInfo == null)
            {
                return false;
            }

            // Builds a zip with one entry named after the file, reading the whole file into memory
            // to set its size, timestamp and CRC-32.
            Crc32 crc32 = new Crc32();
            // compress
            MemoryStream ms = new MemoryStream();

            // Use SharpZipLib to compress files to store in the memory
            ZipOutputStream s = new ZipOutputStream(ms);
            using (System.IO.FileStream fs = new System.IO.FileStream(_fileName, System.IO.FileMode.Open))
            {
                ZipEntry entry = new ZipEntry(ZipEntry.CleanName(Path.GetFileName(_fileInfo.FullName)));
                entry.DateTime = _fileInfo.LastWriteTime;
                entry.Size = fs.Length;
                entry.ZipFileIndex = 1;

                Byte[] bArray = new Byte[fs.Length];
                fs.Read(bArray, 0, bArray.Length);


                crc32.Reset();
                crc32.Update(bArray);
                entry.Crc = crc32.Value;

                s.PutNextEntry(entry);
                s.Write(bArray, 0, bArray.Length);
                // Finish writes the zip's trailing directory into ms, so the archive is complete
                // before it is copied to the request.
                s.Finish();
            }
            // put it in the web stream

            using (System.IO.Stream requestStream = _request.GetRequestStream())
            {
                // Copies the whole in-memory archive into the request body.
                ms.WriteTo(requestStream);
            }
            s.Close();
            ms.Close();
            return true;
        }

        #endregion
    }
}
