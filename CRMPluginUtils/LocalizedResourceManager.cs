using System;
using System.IO;

namespace CRMPluginUtils
{
    /// <summary>
    /// Reads the plug-ins' texts from the strings file in StartupPath.
    /// </summary>
    public static class LocalizedResourceManager
    {
        /// <summary>
        /// The folder that holds the strings file; by default the running program's folder.
        /// </summary>
        public static string StartupPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Returns the text of the key in the section, or the key itself when it is missing.
        /// </summary>
        public static string GetString(string section, string key)
        {
            // An absolute path makes ConfigurationManager read this file instead of one in
            // ApplicationData.
            return new ConfigurationManager(Path.Combine(StartupPath, "LocalizedStrings.ini")).GetValue(section, key, key);
        }
    }
}
