using System;

namespace CRMPluginUtils
{
    /// <summary>
    /// The settings in section General of the per-user ini file that the plug-ins share.
    /// </summary>
    public static class GeneralConfiguration
    {
        private static ConfigurationManager configurationManager = new ConfigurationManager("3CXCRMUser.ini");

        /// <summary>
        /// Whether the plug-ins write their debug lines to the log.
        /// </summary>
        public static bool IsDebugEnabled
        {
            get { return configurationManager.GetValue("General", "IsDebugEnabled", "False") == "True"; }
        }

        /// <summary>
        /// How many trailing digits of a number are compared.
        /// </summary>
        public static int MaxCompareLength
        {
            get { return Convert.ToInt32(configurationManager.GetValue("General", "MaxCompareLength", "9")); }
        }
    }
}
