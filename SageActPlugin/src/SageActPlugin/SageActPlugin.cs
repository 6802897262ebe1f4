using MyPhonePlugins;
using System;
using System.Threading;
using CRMPluginUtils;

namespace SageActPlugin
{
    /// <summary>
    /// Load the MyPhone CRM Plugin.
    /// </summary>
    [CRMPluginLoaderAttribute()]
    public class SageActPlugin : AbsCallNotifier
    {
        /// <summary>
        /// Load the plugin on when needed.
        /// </summary>
        /// <param name="callHandler"></param>
        [CRMPluginInitializerAttribute()]
        public static void Loader(IMyPhoneCallHandler callHandler)
        {
            // The lock makes the loader create only one plug-in, even when it is called more than
            // once or from several threads.
            lock (lockObj)
                if (instance == null) instance = new SageActPlugin(callHandler);
        }

        private ConfigurationManager configurationManager;
        private SageActSession session;

        // For the user parameters
        private static object lockObj = new object();
        /// <summary>
        /// Shared across the process. The handler events are registered only when the constructor
        /// runs.
        /// </summary>
        private static SageActPlugin instance = null;
        /// <summary>
        /// These fields hold the last settings applied; reloadConfiguration compares against them
        /// to decide whether to log in again.
        /// </summary>
        private bool isLocalLogin = true;
        private string databaseServer = string.Empty;
        private string databaseName = string.Empty;
        private string xmlPADFile = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;

        /// <summary>
        /// Initializes a new instance of the SageActPlugin class.
        /// </summary>
        /// <param name="callHandler"></param>
        private SageActPlugin(IMyPhoneCallHandler callHandler)
            : base("SageAct.log", callHandler)
        {
            // Register to get status information from MyPhone
            callHandler.OnCallStatusChanged += new CallInfoHandler(callHandler_OnCallStatusChanged);
            callHandler.OnMyPhoneStatusChanged += new MyPhoneStatusHandler(callHandler_OnMyPhoneStatusChanged);

            configurationManager = new ConfigurationManager("3CXCRMUser.ini");
            session = new SageActSession();

            // Load the configuration values in a thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(reloadConfiguration));
        }

        /// <summary>
        /// Call from the MyPhone call handler if the MyPhone status is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="status"></param>
        private void callHandler_OnMyPhoneStatusChanged(object sender, MyPhonePlugins.MyPhoneStatus status)
        {
            onMyPhoneStatusChanged(sender, status);
        }

        /// <summary>
        /// Call from the MyPhone call handler if the Call status is changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="callInfo"></param>
        private void callHandler_OnCallStatusChanged(object sender, MyPhonePlugins.CallStatus callInfo)
        {
            onCallStatusChanged(sender, callInfo);
        }

        /// <summary>
        /// Shot the contact window of the CRM. The result (contact information) is returned in a ContactInfo class.
        /// </summary>
        /// <param name="contactNumber"></param>
        /// <param name="createIfNotFound"></param>
        /// <returns>Returns the contact information.</returns>
        protected override ContactInfo onShowContact(string contactNumber, bool createIfNotFound)
        {
            lock (lockObj)
            {
                // Settings are read again on every contact request, so edits to the ini file take
                // effect with no restart. The lock is re-entrant, so this nested call does not
                // deadlock.
                reloadConfiguration(null);

                // Connect to database if not connected
                if (!session.IsActive) session.Login(isLocalLogin, databaseServer, databaseName, xmlPADFile, userName, password);

                // Still inside the lock, so a call record cannot be stored while a contact is
                // being shown or the session is being replaced.
                return session.ShowContactRecord(contactNumber, createIfNotFound);
            }
        }

        /// <summary>
        /// Store the call information in the CRM.
        /// </summary>
        /// <param name="callInformation"></param>
        protected override void onStoreCallInformation(CallInformation callInformation)
        {
            lock (lockObj)
            {
                // If not connected to the data base...
                if (!session.IsActive)
                {
                    // Connect to data base
                    session.Login(isLocalLogin, databaseServer, databaseName, xmlPADFile, userName, password);
                }

                session.StoreCallInformation(callInformation);
            }
        }

        /// <summary>
        /// Reload all the user parameters.
        /// </summary>
        /// <param name="state"></param>
        private void reloadConfiguration(object state)
        {
            lock (lockObj)
            {
                try
                {
                    // Any value other than exactly "True", including "true", means a login that is
                    // not local.
                    bool tmpIsLocalLogin = configurationManager.GetValue("SageAct Plug-in", "IsLocalLogin", "True") == "True";
                    string tmpDatabaseServer = configurationManager.GetValue("SageAct Plug-in", "DatabaseServer", "");
                    string tmpDatabaseName = configurationManager.GetValue("SageAct Plug-in", "DatabaseName", "");
                    string tmpXmlPADFile = configurationManager.GetValue("SageAct Plug-in", "XmlPADFile", "");
                    string tmpUserName = configurationManager.GetValue("SageAct Plug-in", "UserName", "");
                    string tmpPassword = configurationManager.GetCryptedValue("SageAct Plug-in", "Password", "");

                    // If the configuration is changed...
                    if (isLocalLogin != tmpIsLocalLogin || databaseServer != tmpDatabaseServer || databaseName != tmpDatabaseName || xmlPADFile != tmpXmlPADFile || userName != tmpUserName || password != tmpPassword)
                    {
                        isLocalLogin = tmpIsLocalLogin;
                        databaseServer = tmpDatabaseServer;
                        databaseName = tmpDatabaseName;
                        xmlPADFile = tmpXmlPADFile;
                        userName = tmpUserName;
                        password = tmpPassword;

                        // If the user logged on...
                        if (session.IsActive)
                        {
                            // User log off
                            session.Logout();
                        }

                        session.Login(isLocalLogin, databaseServer, databaseName, xmlPADFile, userName, password);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged, so the old session stays in use. Fields that were
                    // already updated stay changed, and onShowContact will try to log in again.
                    LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Error loading configuration: " + ErrorHelper.GetErrorDescription(ex));
                }
            }
        }
    }
}
