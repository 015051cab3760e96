/*
 * Returns the file's length in bytes, or 0 when no file exists at that path.
 */
using System.IO;

namespace App
{
    static class FileHelper
    {
        public static long GetFileSize(string name)
        {
            if(File.Exists(name))
            {
                FileInfo fi = new FileInfo(name);
                return fi.Length;
            }

            return 0;
        }
    }
}
