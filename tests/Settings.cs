using System;
using System.IO;
using CRMPluginUtils;
using Microsoft.Win32;

namespace Tests
{
    /// <summary>
    /// The per-user ini file and logs that the plug-ins share, emptied before each test.
    /// </summary>
    static class Settings
    {
        public static string Folder => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        public static ConfigurationManager Reset()
        {
            File.Delete(Path.Combine(Folder, "3CXCRMUser.ini"));
            return new ConfigurationManager("3CXCRMUser.ini");
        }

        /// <summary>
        /// Writes the phone client's install key, as its installer would, with the strings file's
        /// folder as its Path.
        /// </summary>
        public static void InstallPhone()
        {
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                .CreateSubKey(@"SOFTWARE\BRIVOLIA\BRIVOLIAPhone for Windows")
                .SetValue("Path", AppDomain.CurrentDomain.BaseDirectory);
        }

        public static string ReadLog(string fileName)
        {
            string path = Path.Combine(Folder, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        public static void DeleteLog(string fileName)
        {
            File.Delete(Path.Combine(Folder, fileName));
        }
    }
}
