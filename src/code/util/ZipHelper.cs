/*
 * Packs a directory tree into a single zip file with SharpZipLib. CreateZip makes sure the source
 * path ends with a separator, opens the archive, then hands off to CreateZipFiles. That method
 * recurses into subdirectories and writes each file as one entry, with its size and CRC-32 set
 * before the data.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksums;

namespace TorneBex.DJTool.code.util
{
   internal class ZipHelper
    {
       public static void CreateZip(string sourceFilePath, string destinationZipFilePath)
        {
            if (sourceFilePath[sourceFilePath.Length - 1] != System.IO.Path.DirectorySeparatorChar)
            {
                sourceFilePath += System.IO.Path.DirectorySeparatorChar;
            }
            ZipOutputStream zipStream = new ZipOutputStream(File.Create(destinationZipFilePath));
            try
            {
                // SharpZipLib levels run from 0 (store) to 9 (smallest output).
                zipStream.SetLevel(6);
                CreateZipFiles(sourceFilePath, zipStream, sourceFilePath);
                zipStream.Finish();
            }
            finally
            {
                // Closed on every path, so a failed archive does not stay locked.
                zipStream.Close();
            }
        }

        private static void CreateZipFiles(string sourceFilePath, ZipOutputStream zipStream, string staticFile)
        {
            Crc32 crc32 = new Crc32();
            // staticFile stays the original root at every recursion depth, so all entry names are
            // relative to that root.
            string[] filesArray = Directory.GetFileSystemEntries(sourceFilePath);
            foreach (string file in filesArray)
            {
                if (Directory.Exists(file))                     //如果当前是文件夹，递归
                {
                    CreateZipFiles(file, zipStream, staticFile);
                }

                else //如果是文件，开始压缩
                {
                    FileStream fileStream = File.OpenRead(file);
                    // The whole file is buffered in memory so its CRC can be computed before the
                    // entry is written.
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);
                    // Worked example: a root of "C:\data\" puts the last backslash at index 7, so
                    // "C:\data\sub\a.txt" becomes the entry "sub\a.txt".
                    string tempFile = file.Substring(staticFile.LastIndexOf("\\") + 1);
                    ZipEntry entry = new ZipEntry(tempFile);

                    // Entries get the time of zipping, not the file's own modified time.
                    entry.DateTime = DateTime.Now;
                    entry.Size = fileStream.Length;
                    fileStream.Close();
                    crc32.Reset();
                    crc32.Update(buffer);
                    entry.Crc = crc32.Value;
                    zipStream.PutNextEntry(entry);
                    zipStream.Write(buffer, 0, buffer.Length);
                }
            }
        }

    }
}
