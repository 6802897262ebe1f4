using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using CRMPluginUtils;
using MicrosoftOutlookServiceProvider;

namespace MicrosoftOutlookPlugin
{
    /// <summary>
    /// Auxiliary class to maintain singleton references of the communication objects
    /// used to connect to the Outlook Add-In, link contact folder objects in a thread safe way, 
    /// as well as client configuration parameters and services.
    /// </summary>
    public class OutlookHelper
    {
        private static ConfigurationManager configurationManager = new ConfigurationManager("3CXCRMUser.ini");
        private static List<ContactFolder> contactFolderList = null;
        private static ChannelFactory<IOutlookServiceProvider> channelFactory = null;

        /// <summary>
        /// Private constructor to prevent instantiation.
        /// </summary>
        private OutlookHelper() { }


        /// <summary>
        /// Gets the Outlook Add-in service provider by using a singleton instance
        /// of the <see cref="ChannelFactory{IOutlookServiceProvider}"/> class, which
        /// encapsulates the corresponding client object.
        /// </summary>
        /// <returns>An object of type <see cref="IOutlookServiceProvider"/> which describes the
        /// methods exposed by the communication objects.</returns>
        public static IOutlookServiceProvider GetServiceProvider()
        {
            if (channelFactory == null)
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.None);
                // The pipe name ends with the current process owner id, so the add-in must build
                // the same name from its own owner id. A plug-in and add-in running as different
                // users will not find each other.
                string endpointAddress = "net.pipe://localhost/OutlookServiceProvider_" + OwnerFinder.GetCurrentProcessOwnerId();
                EndpointAddress address = new EndpointAddress(endpointAddress);
                LogHelper.Log(Environment.SpecialFolder.ApplicationData, "MicrosoftOutlookPlugin.log", "Creating client channel factory to connect to Outlook add-in to pop-up contact records using address: " + endpointAddress);

                // The factory is built once and reused for the life of the process. Every call
                // still opens a new channel from it.
                channelFactory = new ChannelFactory<IOutlookServiceProvider>(binding, address);
          }
            // Each call returns a new proxy channel. Nothing here closes it, and a failed call
            // surfaces as an exception from the channel, not from this method.
            return channelFactory.CreateChannel();
        }

        #region OutlookHelper Contact Folder List

        /// <summary>
        /// Replaces the static list of contact folders cached locally, and generates independent
        /// objects of type <see cref="ContactFolder"/> for each one of them, with the purpose of
        /// avoiding client-server memory reference problems.
        /// </summary>
        /// <param name="remoteContactFolderList">The list of <see cref="ContactFolder"/> obtained
        /// from the RPC server.</param>
        private static void cloneContactFolderList(List<ContactFolder> remoteContactFolderList)
        {
            // A new list is assigned rather than the cached one being cleared, so a list a caller
            // got earlier from GetContactFolderList keeps its old contents.
            contactFolderList = new List<ContactFolder>();
            foreach (ContactFolder item in remoteContactFolderList)
            {
                // Only Path, EntryId and StoreId are copied. Any other member of the remote object
                // is dropped from the cached copy.
                contactFolderList.Add(new ContactFolder(item.Path, item.EntryId, item.StoreId));
            }
        }

        /// <summary>
        /// Finds the contact folder given its path in the cached list of contact folders.
        /// </summary>
        /// <param name="path">The contact folder path is a sequence of the visible contact folder ids,
        /// separated by the slash symbol '/', from the contact folder store root to the contact folder.</param>
        /// <returns>An object of type <see cref="ContactFolder"/> if the contact folder specified by the
        /// specified path is found; otherwise <c>null</c>.</returns>
        private static ContactFolder getContactFolder(string path)
        {
            if (contactFolderList != null)
            {
                foreach (ContactFolder item in contactFolderList)
                {
                    // Paths are compared with ordinal string equality, so case or trailing-slash
                    // differences count as different folders. The first match wins if paths
                    // repeat.
                    if (item.Path == path)
                    {
                        return item;
                    }
                }
            }
            // Also returns null before the first refresh, while the cache is still unset.
            return null;
        }

        /// <summary>
        /// Updates the static list of contact folders cached locally by copying the one returned
        /// by the RPC service.
        /// </summary>
        /// <param name="serviceProvider">An object of type <see cref="IOutlookServiceProvider"/>
        /// which encapsulates the methods used to invoke the remote RPC server.</param>
        public static void RefreshContactFolderList(IOutlookServiceProvider serviceProvider)
        {
            // The remote call runs before the cache is replaced, so if it throws, the previous
            // cached list stays in place.
            cloneContactFolderList(serviceProvider.GetContactFolderList());
        }

        /// <summary>
        /// Returns the static list of contact folders cached locally.
        /// </summary>
        /// <returns>A list of <see cref="ContactFolder"/>.</returns>
        public static List<ContactFolder> GetContactFolderList()
        {
            // Returns the cached instance itself, not a copy, and null until the first refresh.
            return contactFolderList;
        }

        /// <summary>
        /// Returns a filtered list of contact folders, which are selected by the user for processing
        /// incoming calls to the BRIVOLIA client, based on the client configuration settings.
        /// </summary>
        /// <returns>A list of <see cref="ContactFolder"/> which should be selected for processing
        /// incoming calls to the BRIVOLIA client.</returns>
        public static List<ContactFolder> GetEnabledContactFolderList()
        {
            List<ContactFolder> enabledContactFolderList = new List<ContactFolder>();
            // The flag counts as set only when the stored text is exactly "True". A missing key
            // defaults to every folder being enabled.
            bool isEveryFolderEnabled = configurationManager.GetValue("Microsoft Outlook Plugin", "IsEveryContactFolderEnabled", "True") == "True";
            if (isEveryFolderEnabled)
            {
                // This branch iterates the cached list directly, so it needs a completed refresh
                // first.
                foreach (ContactFolder folder in contactFolderList)
                {
                    // Items are the same instances held in the cache. The settings panel relies on
                    // this when it tests membership with Contains.
                    enabledContactFolderList.Add(folder); 
                }
                return enabledContactFolderList;
            }
            
            // The count is read as an integer, and non-numeric text makes Convert throw. Zero or a
            // negative value yields an empty list.
            int enabledContactFolderCount = Convert.ToInt32(configurationManager.GetValue("Microsoft Outlook Plugin", "EnabledContactFolderCount", "0"));
            // Indexes run from 0 to count - 1, matching the keys written by Save. For example,
            // count 2 reads EnabledContactFolder_0 and EnabledContactFolder_1, in that order,
            // which sets the lookup order.
            for (int index = 0; index < enabledContactFolderCount; index++)
            {
                string path = configurationManager.GetValue("Microsoft Outlook Plugin", "EnabledContactFolder_" + index.ToString(), "");
                ContactFolder folder = getContactFolder(path);
                // Stored paths that no longer exist in the cached list are skipped silently, so
                // the result can be shorter than the stored count.
                if (folder != null)
                {
                    enabledContactFolderList.Add(folder);
                }
            }
            return enabledContactFolderList;
        }
        #endregion
    }
}
