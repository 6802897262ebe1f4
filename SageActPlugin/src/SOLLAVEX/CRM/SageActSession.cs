/*
 * Wraps a logon to the Act framework and uses it to look up contacts by phone number, create one
 * if asked, show a record in the running Act application through a named-pipe WCF service, and
 * write call histories. Login sets isActive, and ShowContactRecord and StoreCallInformation throw
 * until it is set. Both methods find the contact through ContactFinder first. Every display goes
 * through showContactRecordInSageAct, which checks a configuration flag and then opens a new
 * channel from the factory built in the constructor.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Act.Framework;
using Act.Shared;
using Act.Shared.Exceptions;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Microsoft.Win32;

namespace SOLLAVEX.CRM
{	
	class SageActSession
	{
		private ActFramework actFramework;
		private ConfigurationManager configurationManager = new ConfigurationManager("3CXCRM.ini");
		private ChannelFactory<ISageActServiceProvider> channelFactory;
		private bool isActive;

        public SageActSession()
		{       
			actFramework = new ActFramework();
			NetNamedPipeBinding wcfNamedPipeBinding = new NetNamedPipeBinding();
			// The pipe address ends with the current process owner's id, so the client only
			// reaches a service listening under that same id.
			EndpointAddress serviceAddress = new EndpointAddress("net.pipe://localhost/SageActServiceProvider_" + OwnerFinder.GetCurrentProcessOwnerId());
			channelFactory = new ChannelFactory<ISageActServiceProvider>(wcfNamedPipeBinding, serviceAddress);
		}        	
        
        public bool IsActive
		{
			get { return isActive; }
		}
		
		public void Login(bool isLocalLogin, string databaseServer, string databaseName, string xmlPADFile,
			string userName, string password)
		{
			if (isLocalLogin)
			{
			    actFramework.LogOn(xmlPADFile, userName, password);
			}
			else
			{
			    actFramework.LogOn(userName, password, databaseServer, databaseName);
			}
			    
			// isActive is set only after LogOn returns, so a throwing LogOn leaves the session
			// inactive.
			isActive = true;
		}

		public void Logout()
		{
			// Calling Logout on an inactive session does nothing.
			if (isActive)
			{
				actFramework.LogOff();
				isActive = false;
			}
		}
		
		public ContactInfo ShowContactRecord(string contactNumber, bool createIfNotFound)
		{
			if (!isActive)
			{
				throw new ApplicationException(LocalizedResourceManager.GetString("SageAct Plugin", "SageActSession.Error.NotLoggedIn"));
			}
			ContactFinder contactFinder = new ContactFinder(actFramework, contactNumber);
			ContactInfo contactInfo = contactFinder.GetContactInformation();
			// A null result means no contact or company matched the number.
			if (contactInfo == null)
			{
				if (createIfNotFound)
				{
					return createNewContactRecord(contactNumber);
				}
				throw new ApplicationException(LocalizedResourceManager.GetString("SageAct Plugin", "SageActSession.Error.ContactNotFound"));
			}
			
			showContactRecordInSageAct(contactInfo.Type, contactInfo.Id);
				
			return contactInfo;
		}
		
		private void showContactRecordInSageAct(ContactTypes contactType, string contactId)
		{
			// The flag must equal "True" exactly; a missing value defaults to "False", so the
			// display is refused.
			if (configurationManager.GetValue("SageAct Plug-in", "IsRemotePluginRunning", "False") != "True")
			{
				throw new ApplicationException(LocalizedResourceManager.GetString("SageAct Plugin", "SageActSession.Error.SageActIsNotRunning"));
			}
			ISageActServiceProvider channel = channelFactory.CreateChannel();
			try
			{
				// Companies and contacts are shown through different service operations.
				if (contactType == ContactTypes.Company)
				{
					channel.ShowCompanyRecord(contactId);
				}
				else
				{
					channel.ShowContactRecord(contactId);
				}
				((ICommunicationObject)channel).Close();
			}
			catch (FaultException)
			{
				// Only FaultException is turned into the "not running" error; any other exception
				// passes through after the channel is aborted.
				throw new ApplicationException(LocalizedResourceManager.GetString("SageAct Plugin", "SageActSession.Error.SageActIsNotRunning"));
			}
			finally
			{
				// Each channel is released, whether or not the call worked.
				((ICommunicationObject)channel).Abort();
			}
		}
		
		private ContactInfo createNewContactRecord(string contactNumber)
		{
			Contact contact = actFramework.Contacts.CreateContact();
			contact.Update();
			setFieldValue(actFramework, contact, "TBL_CONTACT.BUSINESS_PHONE", contactNumber);
			contact.Update();
			// The contact is already saved at this point, so if displaying it throws, the new
			// record stays in the database while the caller gets an exception.
			showContactRecordInSageAct(ContactTypes.Contact, contact.ID.ToString());
			return new ContactInfo(contact.ID.ToString(), contactNumber, ContactTypes.Contact);
		}
		
		private void setFieldValue(ActFramework actFramework, Contact contact, string fieldName, object fieldValue)
		{
			ContactFieldDescriptor contactFieldDescriptor = actFramework.Contacts.GetContactFieldDescriptor(fieldName, true);
			contactFieldDescriptor.SetValue(contact, fieldValue);
		}
		
		public void StoreCallInformation(CallInformation callInformation)
		{
			if (!isActive)
			{
				throw new ApplicationException(LocalizedResourceManager.GetString("SageAct Plugin", "SageActSession.Error.NotLoggedIn"));
			}
			ContactFinder contactFinder = new ContactFinder(actFramework, callInformation.ContactNumber);
			ContactInfo contactInfo = contactFinder.GetContactInformation();
			if (contactInfo == null)
			{
				throw new ApplicationException(LocalizedResourceManager.GetString("SageAct Plugin", "SageActSession.Error.ContactNotFound"));			
			}
			// Contacts get a history entry; companies are only logged.
			if (contactInfo.Type == ContactTypes.Contact)
			{
				// The id is parsed as a Guid here, so an id that is not in Guid format throws
				// before any lookup.
				ContactList contacts = actFramework.Contacts.GetContactsByID(null, new Guid(contactInfo.Id));
				if (0 == contacts.Count)
				{
					throw new ApplicationException(LocalizedResourceManager.GetString("SageAct Plugin", "SageActSession.Error.ContactNotFound"));			
				}
				// The history is attached to the first contact returned. CallTypes.Incoming maps
				// to InboundCall, and any other call type is recorded as OutboundCall.
				actFramework.Histories.CreateHistory(contacts[0], Guid.Empty, 
				                                     new HistoryType(callInformation.CallType == CallTypes.Incoming ? SystemHistoryType.InboundCall : SystemHistoryType.OutboundCall),
				                                     false, callInformation.Start, callInformation.End, String.Empty, String.Empty);
			}
			else
			{
				// No exception is raised for a company, so the caller cannot tell the call was not
				// stored.
				LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Call history for company can't be inserted (only contacts), ignoring insertion...");
			}
		}		
	}
}
