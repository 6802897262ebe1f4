using System;
using System.Collections.Generic;
using System.ServiceModel;
using CRMPluginUtils;

namespace MicrosoftOutlookServiceProvider
{
    /// <summary>
    /// The service that the Outlook Add-in opens for the CRM Plug-in.
    /// </summary>
    [ServiceContract]
    public interface IOutlookServiceProvider
    {
        /// <summary>
        /// Shows the contact record of the given phone number, creating one if asked to when none is found.
        /// </summary>
        [OperationContract]
        void ShowContactRecord(string contactNumber, bool createIfNotFound);

        /// <summary>
        /// Stores the call log of a call which has just concluded.
        /// </summary>
        [OperationContract]
        void StoreCallInformation(CallInformation callInformation);

        /// <summary>
        /// Gets the contact folders available on Outlook.
        /// </summary>
        [OperationContract]
        List<ContactFolder> GetContactFolderList();
    }

    /// <summary>
    /// An Outlook contact folder.
    /// </summary>
    [Serializable]
    public class ContactFolder
    {
        public ContactFolder(string path, string entryId, string storeId)
        {
            Path = path;
            EntryId = entryId;
            StoreId = storeId;
        }

        /// <summary>
        /// The visible folder names from the store root to the folder, separated by '/'.
        /// </summary>
        public string Path { get; private set; }
        public string EntryId { get; private set; }
        public string StoreId { get; private set; }
    }

    /// <summary>
    /// The service that the CRM Plug-in opens for the Outlook Add-in.
    /// </summary>
    [ServiceContract]
    public interface IOutboundCallRequestServiceProvider
    {
        /// <summary>
        /// Initiates an outbound call to the contact.
        /// </summary>
        [OperationContract]
        void MakeCall(ContactInfo contactInfo);
    }

    /// <summary>
    /// Hands the Outlook Add-in's outbound call requests to whoever handles them in this process.
    /// </summary>
    public static class OutboundCallRequestManager
    {
        public static event Action<ContactInfo> OnOutboundCallRequest;

        internal static void RequestCall(ContactInfo contactInfo)
        {
            OnOutboundCallRequest?.Invoke(contactInfo);
        }
    }

    /// <summary>
    /// Created by the service host for each request of the Outlook Add-in.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class OutboundCallRequestServiceProvider : IOutboundCallRequestServiceProvider
    {
        public void MakeCall(ContactInfo contactInfo)
        {
            OutboundCallRequestManager.RequestCall(contactInfo);
        }
    }
}
