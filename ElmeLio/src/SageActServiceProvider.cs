/*
 * Defines a two-operation WCF contract and the service that the named-pipe host from
 * SageActRemotePlugin dispatches calls to. Each call gets a fresh instance, and calls may run
 * concurrently off the UI synchronization context. Each operation therefore looks up its record by
 * GUID through the framework, then hands the display step to the application thread through
 * Invoke. If no record matches, the client receives a FaultException with a localized message.
 */
using System;
using System.ServiceModel;
using CRMPluginUtils;
using Act.UI;
using Act.Framework.Contacts;
using Act.Shared.Collections;
using System.Windows.Forms;
using Act.Framework.Companies;

namespace ElmeLio
{
    // Defines the service contract for our WCF service.
    [ServiceContract]
    public interface ISageActServiceProvider
    {
        [OperationContract]
        void ShowContactRecord(string contactId);

        [OperationContract]
        void ShowCompanyRecord(string companyId);
    }

    // Called by the phone client to show contact and company records
    // in Act! via the WCF service.
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple,
        InstanceContextMode = InstanceContextMode.PerCall,
        UseSynchronizationContext = false)]
    public class SageActServiceProvider : ISageActServiceProvider
    {
        /// <summary>
        /// Every per-call instance shares this field. The plug-in sets it before opening the host
        /// and clears it after closing the host, so operations rely on it being set.
        /// </summary>
        internal static SageActRemotePlugin RemotePluginInstance;

        #region ISageActServiceProvider Members
        public void ShowContactRecord(string contactId)
        {
            ActApplication actApplication =
                RemotePluginInstance.GetActApplication();

            // new Guid throws before any lookup if the string is null or not in a GUID format.
            ContactList contactList =
                actApplication.ActFramework.Contacts.GetContactsByID(
                null, new Guid(contactId));

            // An empty list means no contact has this id; when records are found, only the first
            // one is displayed.
            if (contactList.Count == 0)
            {
                throw new FaultException(
                    LocalizedResourceManager.GetString("SageAct",
                    "SageActRemotePlugin.Error.InvalidContactId"));
            }

            // The operation runs on a WCF thread, so ShowContact is passed through Invoke to
            // execute on the application's thread.
            actApplication.Invoke(
                new ShowContactHandler(
                actApplication.UIContactManager.ShowContact),
                contactList[0]);
        }

        public void ShowCompanyRecord(string companyId)
        {
            ActApplication actApplication =
                RemotePluginInstance.GetActApplication();

            CompanyList companyList =
                actApplication.ActFramework.Companies.GetCompaniesByID(
                null, new Guid(companyId));

            // An empty list means no company has this id; this mirrors the contact check.
            if (companyList.Count == 0)
            {
                throw new FaultException(
                    LocalizedResourceManager.GetString("SageAct",
                    "SageActRemotePlugin.Error.InvalidCompanyId"));
            }

            actApplication.Invoke(
                new ShowCompanyHandler(
                actApplication.UICompanyManager.ShowCompany),
                companyList[0]);
        }
        #endregion

        /// <summary>
        /// These typed delegates let the method groups be passed to Invoke with their single
        /// argument.
        /// </summary>
        private delegate void ShowContactHandler(Contact contact);
        private delegate void ShowCompanyHandler(Company company);
    }
}
