using System;
using System.IO;

namespace CRMPluginUtils
{
    /// <summary>
    /// Writes the plug-ins' log files.
    /// </summary>
    public static class LogHelper
    {
        private static object lockObj = new object();

        /// <summary>
        /// Appends a line with a time stamp to the file in the special folder.
        /// </summary>
        public static void Log(Environment.SpecialFolder folder, string fileName, string message)
        {
            lock (lockObj)
            {
                string folderPath = Environment.GetFolderPath(folder);
                Directory.CreateDirectory(folderPath);
                File.AppendAllText(Path.Combine(folderPath, fileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
