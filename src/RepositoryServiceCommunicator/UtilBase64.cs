/*
 * Reads an existing file fully into memory and returns its contents as a Base64 string.
 */
using System;
using System.IO;


namespace SOLLATRA.RepositoryServiceCommunicator
{
    internal static class UtilBase64
    {
        internal static string FileToBase64(string fileName)
        {
            // A missing path raises FileNotFoundException carrying the file name before any open
            // is attempted.
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(null, fileName);
            }
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // The buffer is sized to the whole file, so the file must fit in memory.
                Byte[] orgbuffer = new Byte[fs.Length];
                fs.Read(orgbuffer, 0, (int)fs.Length);
                return Convert.ToBase64String(orgbuffer);
            }
        }
    }
}
