using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CRMPluginUtils
{
    /// <summary>
    /// An ini file ([section], key=value) in the user's ApplicationData folder. The file is read on
    /// every call, so values written by another instance or process are seen at once.
    /// </summary>
    public class ConfigurationManager
    {
        private static object lockObj = new object();
        private string filePath;

        /// <summary>
        /// Initializes a new instance of the ConfigurationManager class.
        /// </summary>
        /// <param name="fileName">The ini file's name in the ApplicationData folder.</param>
        public ConfigurationManager(string fileName)
        {
            filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), fileName);
        }

        /// <summary>
        /// Reads a value, or returns defaultValue when the file, the section or the key is missing.
        /// </summary>
        public string GetValue(string section, string key, string defaultValue)
        {
            lock (lockObj)
            {
                List<string> lines = readLines();
                int index = findKey(lines, section, key);
                return index < 0 ? defaultValue : lines[index].Substring(lines[index].IndexOf('=') + 1);
            }
        }

        /// <summary>
        /// Writes a value, adding the section or the key when missing.
        /// </summary>
        public void SetValue(string section, string key, string value)
        {
            lock (lockObj)
            {
                List<string> lines = readLines();
                int index = findKey(lines, section, key);
                if (index >= 0)
                {
                    lines[index] = key + "=" + value;
                }
                else
                {
                    int sectionIndex = lines.IndexOf("[" + section + "]");
                    if (sectionIndex < 0)
                    {
                        lines.Add("[" + section + "]");
                        sectionIndex = lines.Count - 1;
                    }
                    lines.Insert(sectionIndex + 1, key + "=" + value);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllLines(filePath, lines);
            }
        }

        /// <summary>
        /// Reads a value stored encrypted for the current user (ProtectedData, as base64).
        /// </summary>
        public string GetCryptedValue(string section, string key, string defaultValue)
        {
            string value = GetValue(section, key, null);
            if (string.IsNullOrEmpty(value))
                return defaultValue;
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }

        private List<string> readLines()
        {
            return File.Exists(filePath) ? new List<string>(File.ReadAllLines(filePath)) : new List<string>();
        }

        /// <summary>
        /// Returns the index of the key's line in the section, or -1.
        /// </summary>
        private static int findKey(List<string> lines, string section, string key)
        {
            bool inSection = false;
            for (int index = 0; index < lines.Count; index++)
            {
                string line = lines[index].Trim();
                if (line.StartsWith("["))
                    inSection = line == "[" + section + "]";
                else if (inSection && line.StartsWith(key + "="))
                    return index;
            }
            return -1;
        }
    }
}
