/*
 * Runs a WCF named-pipe service for as long as a user is logged on to the host CRM application.
 * OnLoad stores the application object and subscribes to its logon and logoff events. After logon,
 * the plug-in publishes itself through the static SageActServiceProvider.RemotePluginInstance,
 * reads an install path from the 32-bit registry view, opens a pipe endpoint specific to the
 * process owner and records a running flag in the configuration file. Before logoff, it clears the
 * flag, closes the host and clears the static reference.
 */
using System;

using CRMPluginUtils;
using Act.UI;
using Act.Shared.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using System.ServiceModel;

namespace ElmeLio
{
    // Contains main functionality for the remote plug-in.
    public class SageActRemotePlugin : IPlugin
    {
        /// <summary>
        /// Logon and logoff both write the same section and key here, so the flag set at logon is
        /// the one reset at logoff.
        /// </summary>
        ConfigurationManager configurationManager =
            new ConfigurationManager("3CXCRMUser.ini");

        /// <summary>
        /// This is null whenever no service is open; the failure path and logoff both reset it.
        /// </summary>
        ServiceHost serviceHost;
        ActApplication actApp;

        private void actApp_AfterLogon(object sender, EventArgs e)
        {
            try
            {
                // This is set before any step that can throw, so the static still points here even
                // if startup fails later.
                SageActServiceProvider.RemotePluginInstance = this;

                using RegistryKey registryKey = RegistryKey.OpenBaseKey(
                    RegistryHive.LocalMachine,  RegistryView.Registry32);

                using RegistryKey subKey =
                    registryKey.OpenSubKey(@"SOFTWARE\BRIVOLIA\BRIVOLIAPhone for Windows");

                // OpenSubKey returns null when the key is absent; throwing here sends control to
                // the catch block, which shows a message and leaves no host.
                if (subKey == null)
                    throw new ApplicationException("BRIVOLIAPhone for Windows could not be detected.");

                // The as cast yields null if the value is missing or is not a string.
                LocalizedResourceManager.StartupPath =
                    subKey.GetValue("Path") as string;

                NetNamedPipeBinding netNamedPipeBinding =
                    new NetNamedPipeBinding();

                Uri uri =
                    new Uri("net.pipe://localhost/SageActServiceProvider_" +
                        OwnerFinder.GetCurrentProcessOwnerId());

                serviceHost =
                    new ServiceHost(typeof(SageActServiceProvider), uri);

                serviceHost.AddServiceEndpoint(typeof(ISageActServiceProvider),
                    netNamedPipeBinding, uri);

                // Only after Open succeeds is the running flag set to "True"; any failure leaves
                // it unchanged, aborts and drops the host, and shows a message instead.
                serviceHost.Open();

                configurationManager.SetValue("SageAct Plug-in",
                    "IsRemotePluginRunning", "True");
            }
            catch (Exception ex)
            {
                // The host is still null if the failure came before it was constructed. Abort is
                // used because a partly opened or faulted host may not close cleanly.
                if (serviceHost != null)
                {
                    serviceHost.Abort();
                    serviceHost = null;
                }

                MessageBox.Show("Error loading plug-in for BRIVOLIA Phone System:\n\n" +
                    ex.ToString(), "BRIVOLIA Act! Plug-in",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void actApp_BeforeLogoff(object sender, EventArgs e)
        {
            try
            {
                // The flag is cleared before Close, so it reads False even if Close throws.
                configurationManager.SetValue("SageAct Plug-in",
                    "IsRemotePluginRunning", "False");

                if (serviceHost != null)
                {
                    // If Close throws, both serviceHost and the static reference stay set, and
                    // only the message is shown.
                    serviceHost.Close();
                    serviceHost = null;
                }

                SageActServiceProvider.RemotePluginInstance = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error unloading plug-in for BRIVOLIA Phone System:\n\n" +
                    ex.ToString(), "BRIVOLIA Act! Plug-in",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region IPlugin Members
        public ActApplication GetActApplication()
        {
            return actApp;
        }

        public void OnLoad(ActApplication actApp)
        {
            // GetActApplication returns null until this assignment runs.
            this.actApp = actApp;

            this.actApp.AfterLogon += new EventHandler(this.actApp_AfterLogon);
            this.actApp.BeforeLogoff += new EventHandler(this.actApp_BeforeLogoff);
        }

        public void OnUnLoad() { }
        #endregion
    }
}
