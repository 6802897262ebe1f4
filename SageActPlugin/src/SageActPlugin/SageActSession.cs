/*
 * Connects to a Sage ACT database through the Act framework and shows or records contacts matched
 * by phone number. Login must succeed before ShowContactRecord or StoreCallInformation, because
 * both throw while the session is inactive. Both look up the number with ContactFinder.
 * ShowContactRecord then asks a separate process, over a named pipe, to open the matching record,
 * creating a contact first if asked. StoreCallInformation adds a call history to a matched
 * contact.
 */
namespace SageActPlugin {
    using System;
    using System.ServiceModel;
    using System.Windows.Forms;

    using Act.Framework;
    using Act.Framework.Contacts;
    using Act.Framework.Entities;
    using Act.Framework.Histories;
    using Act.Framework.MutableEntities;
    using CRMPluginUtils;
    using ElmeLio;

    class SageActSession {
        /// <summary>
        /// Read on each show request for the IsRemotePluginRunning flag in the "SageAct Plug-in"
        /// section.
        /// </summary>
        private ConfigurationManager configurationManager = new ConfigurationManager("3CXCRMUser.ini");
        private ActFramework actFramework;
        private ChannelFactory<ISageActServiceProvider> channelFactory;
        /// <summary>
        /// Set only after LogOn returns, so a LogOn that throws leaves the session inactive.
        /// </summary>
        private bool isActive;

        private void setFieldValue(ActFramework actFramework, Contact contact, string fieldName, object fieldValue) {
            ContactFieldDescriptor contactFieldDescriptor = actFramework.Contacts.GetContactFieldDescriptor(fieldName, true);
            contactFieldDescriptor.SetValue(contact, fieldValue);
        }

        private void showContactRecordInSageAct(ContactTypes contactType, string contactId) {
            // The check is an exact string match: a missing key gives "False", and any value other
            // than "True", such as "true", is treated as not running.
            if (this.configurationManager.GetValue("SageAct Plug-in", "IsRemotePluginRunning", "False") != "True") {
                throw new ApplicationException(LocalizedResourceManager.GetString("SageAct", "SageActSession.Error.SageActIsNotRunning"));
            }

            // A new channel is opened for each request from the factory built in the constructor.
            ISageActServiceProvider channel = this.channelFactory.CreateChannel();
            try {
                if (contactType == ContactTypes.Company) {
                    channel.ShowCompanyRecord(contactId);
                } else {
                    channel.ShowContactRecord(contactId);
                }
                ((ICommunicationObject)channel).Close();
            } catch (FaultException) {
                // Only service faults become the not-running message; other communication
                // exceptions reach the caller unchanged.
                throw new ApplicationException(LocalizedResourceManager.GetString("SageAct", "SageActSession.Error.SageActIsNotRunning"));
            } finally {
                // Each channel is released, whether or not the call worked.
                ((ICommunicationObject)channel).Abort();
            }
        }

        private ContactInfo createNewContactRecord(string contactNumber) {
            Contact newContact = this.actFramework.Contacts.CreateContact();
            newContact.Update();

            this.setFieldValue(this.actFramework, newContact, "TBL_CONTACT.BUSINESS_PHONE", contactNumber);
            newContact.Update();

            // The contact is already saved by this point, so if the remote display throws, the new
            // record stays in the database and no ContactInfo is returned.
            this.showContactRecordInSageAct(ContactTypes.Contact, newContact.ID.ToString());
            return new ContactInfo(newContact.ID.ToString(), contactNumber, ContactTypes.Contact);
        }

        public SageActSession() {
            this.actFramework = new ActFramework();

            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            // The pipe name ends with the current process owner's id, so the client reaches only
            // the service published under that same id.
            EndpointAddress address = new EndpointAddress("net.pipe://localhost/SageActServiceProvider_" + OwnerFinder.GetCurrentProcessOwnerId());
            this.channelFactory = new ChannelFactory<ISageActServiceProvider>(binding, address);
        }

        public bool IsActive {
            get { return this.isActive; }
        }

        public void Login(bool isLocalLogin, string databaseServer, string databaseName, string xmlPADFile, string userName, string password) {
            // Local login opens the database from a PAD file; otherwise the server and database
            // names are used.
            if (isLocalLogin) {
                this.actFramework.LogOn(xmlPADFile, userName, password);
            } else {
                this.actFramework.LogOn(userName, password, databaseServer, databaseName);
            }

            this.isActive = true;
        }

        /// <summary>
        /// Safe to call repeatedly: LogOff runs only while the session is active.
        /// </summary>
        public void Logout() {
            if (this.isActive) {
                this.actFramework.LogOff();
                this.isActive = false;
            }
        }

        public ContactInfo ShowContactRecord(string contactNumber, bool createIfNotFound) {
            if (!this.isActive) {
                throw new ApplicationException(LocalizedResourceManager.GetString("SageAct", "SageActSession.Error.NotLoggedIn"));
            }

            ContactFinder contactFinder = new ContactFinder(this.actFramework, contactNumber);
            ContactInfo contactInformation = contactFinder.GetContactInformation();

            // A null result means no match; with createIfNotFound a new contact holding the number
            // as its business phone is created and shown.
            if (contactInformation == null) {
                if (createIfNotFound) {
                    return this.createNewContactRecord(contactNumber);
                } else {
                    throw new ApplicationException(LocalizedResourceManager.GetString("SageAct", "SageActSession.Error.ContactNotFound"));
                }
            } else {
                this.showContactRecordInSageAct(contactInformation.Type, contactInformation.Id);
                return contactInformation;
            }
        }

        public void StoreCallInformation(CallInformation callInformation) {
            if (!this.isActive) {
                throw new ApplicationException(LocalizedResourceManager.GetString("SageAct", "SageActSession.Error.NotLoggedIn"));
            }

            ContactFinder contactFinder = new ContactFinder(this.actFramework, callInformation.ContactNumber);
            ContactInfo contactInformation = contactFinder.GetContactInformation();

            if (contactInformation == null) {
                throw new ApplicationException(LocalizedResourceManager.GetString("SageAct", "SageActSession.Error.ContactNotFound"));
            }

            // Histories are written only for matched contacts, which are loaded again by ID first.
            if (contactInformation.Type == ContactTypes.Contact) {
                // The stored Id must be in GUID format, or the Guid constructor throws before the
                // lookup.
                ContactList matchingContacts = this.actFramework.Contacts.GetContactsByID(null, new Guid[] { new Guid(contactInformation.Id) });
                if (matchingContacts.Count == 0) {
                    throw new ApplicationException(LocalizedResourceManager.GetString("SageAct", "SageActSession.Error.ContactNotFound"));
                } else {
                    // A missed call is stored as the IncomingCall system type, and every other
                    // call type as Call, with the call's start and end times.
                    this.actFramework.Histories.CreateHistory(
                        matchingContacts[0],
                        Guid.Empty,
                        new HistoryType(callInformation.CallType == CallTypes.MissedCall ? SystemHistoryType.IncomingCall : SystemHistoryType.Call),
                        false,
                        callInformation.Start,
                        callInformation.End,
                        string.Empty,
                        string.Empty
                    );
                }
            } else {
                // Company matches are logged to SageAct.log and skipped without an exception, so
                // the caller sees the same result as a successful store.
                LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Call history for company can't be inserted (only contacts), ignoring insertion...");
            }
        }
    }
}
