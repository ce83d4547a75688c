using System;
using System.Net;
using System.IO;

namespace Elnerex.UsageLog.Sender
{
    /// <summary>
    /// This class is used to Upload a file to an HTTP server
    /// </summary>
    public class FileUploader
    {
        /// <summary>
        /// Always ends with "/" once the constructor has run, so a bare file name can be appended
        /// to it directly.
        /// </summary>
        private string _URIAddress;

        /// <summary>
        /// Constructor for the FileUploader class
        /// </summary>
        public FileUploader(string URIAddress)
        {
            _URIAddress = URIAddress;

            if (!_URIAddress.EndsWith("/"))
            {
                _URIAddress += "/";
            }
        }

        /// <summary>
        /// Given a filename here (incl. full path) is uploaded to the HTTP server specified in the URIAddress
        /// property for this FileUploader instance via a PUT operation.
        /// </summary>
        /// <param name="fileName">The name of the file that is to be uploaded.</param>
        /// <param name="errMessage">Receives the error text locally when the upload does not succeed.</param>
        /// <returns>True if the upload succeeds, false otherwise.</returns>
        /// <remarks>The method does not log an error message when it returns false.</remarks>
        public bool UploadFile(string fileName, string errMessage)
        {
            WebClient client = new WebClient();

            // Certificate revocation checking for SSL is disabled; the certificate itself is still validated.
            System.Net.ServicePointManager.CheckCertificateRevocationList = false;
            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                // Only the file name is appended to the address, while the full local path is what
                // gets read.
                client.UploadFile(_URIAddress + fileInfo.Name, "PUT", fileInfo.FullName);

                return true;

            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
            finally
            {
                // Runs on every path, including after the early return of true.
                client.Dispose();
            }
        }
    }
}
