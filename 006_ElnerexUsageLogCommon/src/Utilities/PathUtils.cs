/*
 * Folder housekeeping helpers that look only at files directly inside the folder, not in
 * subfolders: one deletes the earliest-created file and one totals file sizes in whole megabytes.
 * File-system exceptions are rethrown to the caller.
 */
using System;
using System.IO;

namespace Elnerex.UsageLog.Common.Utilities
{
    public class PathUtils
    {
        public static void DeleteOldestFile(string folderPath)
        {
            try
            {
                DirectoryInfo folderInfo = new DirectoryInfo(folderPath);
                FileInfo[] fileInfoList = folderInfo.GetFiles();

                // Starting from the current time means only files created before now are
                // candidates; an empty folder deletes nothing.
                DateTime oldestFileDateTime = DateTime.Now;
                FileInfo fileInfoObj = null;

                foreach (FileInfo fileInfo in fileInfoList)
                {
                    // Strict comparison, so when creation times tie, the file listed first is the
                    // one deleted.
                    if (fileInfo.CreationTime < oldestFileDateTime)
                    {
                        oldestFileDateTime = fileInfo.CreationTime;
                        fileInfoObj = fileInfo;
                    }
                }
                if (fileInfoObj != null)
                {
                    File.Delete(fileInfoObj.FullName);
                }
            }
            catch
            {
                throw;
            }
        }

        public static long GetFolderSizeInMegabytes(string folderPath)
        {
            long size = 0;
            try
            {
                DirectoryInfo folderInfo = new DirectoryInfo(folderPath);
                FileInfo[] fileInfoColl = folderInfo.GetFiles();

                foreach (FileInfo fileInfo in fileInfoColl)
                {
                    // Example: files totalling 1,572,864 bytes give 1, because integer division by
                    // 1,048,576 drops the remainder; anything under 1 MB gives 0.
                    size = size + fileInfo.Length;
                }
            }
            catch
            {
                throw;
            }
            // Convert File size in bytes to megabytes
            return size / Constants.BytesPerMegabyte;
        }
    }
}
