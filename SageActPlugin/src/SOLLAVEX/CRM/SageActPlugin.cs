/*
 * Finds the Sage ACT! contact or company that matches a phone number and links 3CX call events to
 * an ACT! session. Loader creates one plugin instance under a shared lock. Its constructor
 * subscribes to the call handler's events and queues a configuration reload on the thread pool.
 * Showing a contact reloads settings, logs in if the session is inactive and then hands the work
 * to the session. ContactFinder reads two order settings and runs contact and company lookups in
 * that order; each lookup ORs a "contains" test over several phone columns using the tail of the
 * number.
 */
using System;
using System.ServiceModel;
using System.Collections.Generic;

using Act.Framework;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Dashboard;
using Act.Framework.Entities;
using Act.Framework.History;
using Act.Shared.Collections;
using Act.Framework.Lookups;

namespace SOLLAVEX.CRM
{
    public abstract class AbsLookupInfo
    {
        private static ConfigurationManager configurationManager = new ConfigurationManager("3CXCRM.ini");

        protected string contactNumber;
        /// <summary>
        /// Holds the last MaxCompareLength characters of the number, so stored numbers with a
        /// different prefix can still match through the Contains operator.
        /// </summary>
        private string match;

        public AbsLookupInfo(string contactNumber)
        {
            this.contactNumber = contactNumber;

            var length = GeneralConfiguration.MaxCompareLength;
            // Example: with a compare length of 7, "0049301234567" (13 characters) becomes
            // Substring(6), which is "1234567". A number no longer than the limit is used whole. A
            // null number throws here on Length.
            match = ((contactNumber.Length > length) ? contactNumber.Substring(contactNumber.Length - length) : contactNumber);
        }

        #region Abstract methods

        /// <summary>
        /// Must return at least one column: Lookup indexes Count - 1, so an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        protected abstract List<CriteriaColumn> getCriteriaColumns(ActFramework actFramework);
        /// <summary>
        /// Receives the finished criteria chain and returns the first matching record as
        /// ContactInfo, or null when nothing matches.
        /// </summary>
        protected abstract ContactInfo lookup(ActFramework actFramework, List<Criteria> criteriaList);

        #endregion

        #region Public methods

        public ContactInfo Lookup(ActFramework actFramework)
        {
            List<CriteriaColumn> criteriaColumnList = getCriteriaColumns(actFramework);
            List<Criteria> criteriaList = new List<Criteria>(criteriaColumnList.Count);

            OperatorEnum contains = OperatorEnum.Contains;
            // Every column except the last gets Or and the last gets Noop, so the three company
            // columns read FAX or BUSINESS or TOLL-FREE. Each criterion tests against the same
            // trimmed match.
            for (int i = 0; i < criteriaColumnList.Count - 1; i++)
                criteriaList.Add(new Criteria(LogicalOperator.Or, 0, 0, criteriaColumnList[i], contains, match));

            criteriaList.Add(new Criteria(LogicalOperator.Noop, 0, 0, criteriaColumnList[criteriaColumnList.Count - 1], contains, match));

            return lookup(actFramework, criteriaList);
        }

        #endregion
    }

    public class CompanyLookupInfo : AbsLookupInfo
    {
        #region Protected methods

        protected override List<CriteriaColumn> getCriteriaColumns(ActFramework actFramework)
        {
            List<CriteriaColumn> criteriaColumnList = new List<CriteriaColumn>();

            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_COMPANY", "FAX_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_COMPANY", "BUSINESS_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_COMPANY", "TOLL-FREE_PHONE", true));

            return criteriaColumnList;
        }

        protected override ContactInfo lookup(ActFramework actFramework, List<Criteria> criteriaList)
        {
            CompanyLookup companyLookup = actFramework.Lookups.LookupCompaniesReplace(criteriaList.ToArray());

            CompanyList companyList = companyLookup.GetCompanies(null);

            // Only the first match is used; the result carries the full caller number, not the
            // trimmed match.
            if (companyList.Count > 0)
            {
                Company company = companyList[0];

                return new ContactInfo(company.ID.ToString(), contactNumber, ContactTypes.Company);
            }

            return null;
        }

        #endregion

        public CompanyLookupInfo(string contactNumber)
            : base(contactNumber)
        { }
    }

    public class ContactFinder
    {
        private ActFramework actFramework;

        #region Private methods

        /// <summary>
        /// Writes a log entry before and after the lookup; the result message tells a contact from
        /// a company by the returned Type.
        /// </summary>
        private ContactInfo lookup(AbsLookupInfo lookupInfo)
        {
            LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Start looking for contact information...");
            ContactInfo contactInfo = lookupInfo.Lookup(actFramework);
            LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Contact lookup result: " + (contactInfo == null ? "contact not found" : (contactInfo.Type == ContactTypes.Contact ? "contact found" : "company found")));
            return contactInfo;
        }

        /// <summary>
        /// index is the lookup slot (0 or 1). If both settings equal the same slot, only the
        /// contact lookup runs for it, because it is checked first.
        /// </summary>
        private ContactInfo lookupInOrder(int index, int lookupContactsOrder, int lookupCompaniesOrder)
        {
            if (lookupContactsOrder == index)
            {
                return lookup(new ContactLookupInfo(contactNumber));
            }
            if (lookupCompaniesOrder == index)
            {
                return lookup(new CompanyLookupInfo(contactNumber));
            }

            return null;
        }

        #endregion

        private ConfigurationManager configurationManager = new ConfigurationManager("3CXCRM.ini");

        private string contactNumber = string.Empty;

        #region Constructors

        public ContactFinder(ActFramework actFramework, string contactNumber)
        {
            this.actFramework = actFramework;
            this.contactNumber = contactNumber;
        }

        #endregion

        public ContactInfo GetContactInformation()
        {
            // The defaults are contacts 0 and companies -1, so without configuration only contacts
            // are searched. Convert.ToInt32 throws FormatException on a non-numeric value.
            var lookupContactsOrder = Convert.ToInt32(configurationManager.GetValue("SageAct Plug-in", "LookupContactsOrder", "0"));
            var lookupCompaniesOrder = Convert.ToInt32(configurationManager.GetValue("SageAct Plug-in", "LookupCompaniesOrder", "-1"));

            // Example: contacts 1 and companies 0 search companies first and try contacts only if
            // no company matched. An order outside 0 and 1 means that lookup never runs.
            var contactInfo = lookupInOrder(0, lookupContactsOrder, lookupCompaniesOrder);

            if (null == contactInfo)
                contactInfo = lookupInOrder(1, lookupContactsOrder, lookupCompaniesOrder);

            return contactInfo;
        }
    }

    public class ContactLookupInfo : AbsLookupInfo
    {
        #region Protected methods

        protected override List<CriteriaColumn> getCriteriaColumns(ActFramework actFramework)
        {
            List<CriteriaColumn> criteriaColumnList = new List<CriteriaColumn>();

            // Six contact phone columns are searched; Lookup ORs them in this order.
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "MOBILE_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "ALTERNATE_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "HOME_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "FAX_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "PAGER_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "BUSINESS_PHONE", true));

            return criteriaColumnList;
        }

        protected override ContactInfo lookup(ActFramework actFramework, List<Criteria> criteriaList)
        {
            ContactLookup contactLookup = actFramework.Lookups.LookupContactsReplace(criteriaList.ToArray(), true, true);

            ContactList contactList = contactLookup.GetContacts(null);

            if (contactList.Count > 0)
            {
                Contact contact = contactList[0];

                return new ContactInfo(contact.ID.ToString(), contactNumber, ContactTypes.Contact);
            }

            return null;
        }

        #endregion
        public ContactLookupInfo(string contactNumber)
            : base(contactNumber)
        { }
    }

    /// <summary>
    /// SageAct plug-in for 3CX Phone System
    /// </summary>
    [MyPhonePlugins.CRMPluginLoader]
    public class SageActPlugin : AbsCallNotifier
    {
        /// <summary>
        /// Shared by Loader, onShowContact, onStoreCallInformation and reloadConfiguration, so the
        /// settings and the session are used by one thread at a time.
        /// </summary>
        private static object lockObj = new object();
        private static SageActPlugin instance = null;

        #region Private members

        private ConfigurationManager configurationManager;

        /// <summary>
        /// These start as true and empty strings. If the first reload reads exactly these values,
        /// it sees no change and does not log in; login then happens on first use.
        /// </summary>
        private bool isLocalLogin = true;
        private string databaseServer = string.Empty;
        private string databaseName = string.Empty;
        private string xmlPADFile = string.Empty;
        private string userName = string.Empty;
        private string password = string.Empty;

        private SageActSession session;

        #endregion

        /// <summary>
        /// Forwards the handler's event to the base class handler.
        /// </summary>
        private void callHandler_OnMyPhoneStatusChanged(object sender, MyPhonePlugins.MyPhoneStatus status)
        {
            onMyPhoneStatusChanged(sender, status);
        }

        private void callHandler_OnCallStatusChanged(object sender, MyPhonePlugins.CallStatus callInfo)
        {
           onCallStatusChanged(sender, callInfo);
        }

        #region Constructors

        /// <summary>
        /// Private, so instances come only from Loader.
        /// </summary>
        private SageActPlugin(MyPhonePlugins.IMyPhoneCallHandler callHandler)
            : base("SageAct.log", callHandler)
        {
            callHandler.OnCallStatusChanged += new MyPhonePlugins.CallInfoHandler(callHandler_OnCallStatusChanged);
            callHandler.OnMyPhoneStatusChanged += new MyPhonePlugins.MyPhoneStatusHandler(callHandler_OnMyPhoneStatusChanged);
            
            configurationManager = new ConfigurationManager("3CXCRM.ini");
            session = new SageActSession();
            // Runs the first reload off the caller's thread. It blocks on lockObj until Loader
            // releases it.
            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(reloadConfiguration));
        }

        [MyPhonePlugins.CRMPluginInitializer]
        static public void Loader(MyPhonePlugins.IMyPhoneCallHandler callHandler)
        {
            // The null check under the lock allows only one instance; later calls and their call
            // handlers are ignored.
            lock (lockObj)
            {
                if (null == instance)
                {
                    instance = new SageActPlugin(callHandler);
                }
            }
        }

        #endregion

        protected override ContactInfo onShowContact(string contactNumber, bool createIfNotFound)
        {
            lock (lockObj)
            {
                // Called while the lock is already held; C# lock is re-entrant for the same
                // thread, so this does not deadlock.
                reloadConfiguration(null);
                
                // Logs in lazily when no session is active, including after a failed login during
                // reload.
                if (!session.IsActive)
                    session.Login(isLocalLogin, databaseServer, databaseName, xmlPADFile, userName, password);

                return session.ShowContactRecord(contactNumber, createIfNotFound);
            }
        }

        /// <summary>
        /// Does not reload configuration; it uses whatever settings were loaded last.
        /// </summary>
        protected override void onStoreCallInformation(CallInformation callInformation)
        {
            lock (lockObj)
            {
                if (!session.IsActive)
                    session.Login(isLocalLogin, databaseServer, databaseName, xmlPADFile, userName, password);

                session.StoreCallInformation(callInformation);
            }
        }

        /// <summary>
        /// state is unused; the parameter exists only to match WaitCallback for the thread pool.
        /// </summary>
        private void reloadConfiguration(object state)
        {
            lock (lockObj)
            {
                try
                {
                    bool localLogin = configurationManager.GetValue("SageAct Plug-in", "IsLocalLogin", "True") == "True";
                    string server = configurationManager.GetValue("SageAct Plug-in", "DatabaseServer", "");
                    string database = configurationManager.GetValue("SageAct Plug-in", "DatabaseName", "");
                    string padFile = configurationManager.GetValue("SageAct Plug-in", "XmlPADFile", "");
                    string user = configurationManager.GetValue("SageAct Plug-in", "UserName", "");
                    // The password is read with GetCryptedValue, unlike the other settings.
                    string pass = configurationManager.GetCryptedValue("SageAct Plug-in", "Password", "");

                    // The session is restarted only when some setting changed; with unchanged
                    // settings this reload leaves an active or inactive session as it is.
                    if ((isLocalLogin != localLogin) || (databaseServer != server) || (databaseName != database) || (xmlPADFile != padFile) || (userName != user) || (password != pass))
                    {
                        isLocalLogin = localLogin;
                        databaseServer = server;
                        databaseName = database;
                        xmlPADFile = padFile;
                        userName = user;
                        password = pass;

                        if (session.IsActive)
                            session.Logout();
                        // The fields are already updated, so if Login throws, a later reload with
                        // the same values sees no change and does not log in again; the next call
                        // to onShowContact or onStoreCallInformation retries instead.
                        session.Login(isLocalLogin, databaseServer, databaseName, xmlPADFile, userName, password);
                    }
                }
                catch (Exception error)
                {
                    // Errors are logged and not rethrown, so neither the thread pool item nor
                    // onShowContact fails here.
                    LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Error loading configuration: " + ErrorHelper.GetErrorDescription(error));
                }
            }
        }

    }
}
