/*
 * GZip-compresses a file into a sibling ".gzip" file and expands a GZip file into a named output
 * file. Neither method throws on failure: each returns false and puts the exception message in
 * errMessage.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Elnerex.UsageLog.Common.Utilities
{
    public static class Compression
    {
        /// <summary>
        /// Reads the whole input into memory, then writes it compressed, so memory use grows with
        /// file size. fullFileName is changed to the output path, for example "log.txt" becomes
        /// "log.txt.gzip".
        /// </summary>
        public static bool CompressFile(ref string fullFileName, bool overwrite, ref string errMessage)
        {
            try
            {
                byte[] data;
                FileInfo fileInfo = new FileInfo(fullFileName);
                data = new byte[(Int32)fileInfo.Length];
                FileStream filestrm = new FileStream(fileInfo.FullName, FileMode.Open);
                filestrm.Read(data, 0, (int)fileInfo.Length);
                filestrm.Close();

                // The ref parameter is updated before the output is opened, so even when creating
                // the output fails the caller already holds the new name.
                fullFileName = fullFileName + ".gzip";

                // With overwrite false, CreateNew throws IOException if the output file exists;
                // the catch below turns that into false.
                if (overwrite == true)
                {
                    filestrm = new FileStream(fullFileName, FileMode.Create);
                }
                else
                {
                    filestrm = new FileStream(fullFileName, FileMode.CreateNew);
                }

                // Closing the GZip stream writes the compressed trailer and closes the underlying
                // file stream too.
                GZipStream gzstrm = new GZipStream(filestrm, CompressionMode.Compress);
                gzstrm.Write(data, 0, data.Length);
                gzstrm.Close();
                return true;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

        public static bool DecompressFile(string inputFileName, string outputFileName, bool overwrite, ref string errMessage)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(inputFileName);

                using (FileStream inFile = new FileStream(fileInfo.FullName, FileMode.Open))
                using (GZipStream gzFile = new GZipStream(inFile, CompressionMode.Decompress, true))
                using (FileStream outFile = new FileStream(outputFileName, overwrite ? FileMode.Create : FileMode.CreateNew))
                {
                    int mybyte;
                    // Copies one byte at a time until ReadByte returns -1 at the end of the
                    // decompressed data.
                    while ((mybyte = gzFile.ReadByte()) != -1)
                    {
                        outFile.WriteByte((byte)mybyte);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return false;
            }
        }

    }
}
