using System;
using Act.Framework;
using CRMPluginUtils;

namespace SageActPlugin
{
    /// <summary>
    /// This class is used to find contact or company information.
    /// </summary>
    public class ContactFinder
    {
        private ActFramework actFramework;
        /// <summary>
        /// Reads the same user ini file as the plug-in, so order changes apply on the next call
        /// without a restart.
        /// </summary>
        private ConfigurationManager configurationManager = new ConfigurationManager("3CXCRMUser.ini");
        private string contactNumber = string.Empty;

        /// <summary>
        /// Initializes a new instance of the ContactFinder class.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <param name="contactNumber"></param>
        public ContactFinder(ActFramework actFramework, string contactNumber)
        {
            this.actFramework = actFramework;
            this.contactNumber = contactNumber;
        }

        /// <summary>
        /// Get the contact or company information.
        /// </summary>
        /// <returns>Returns a ContactInfo class.</returns>
        public ContactInfo GetContactInformation()
        {
            // Get number of lookup order
            int lookupContactsOrder = Convert.ToInt32(configurationManager.GetValue("SageAct Plug-in", "LookupContactsOrder", "0"));
            // A setting of 0 or 1 gives a lookup's place in the order, and any other value turns
            // it off. By default contacts are searched first and companies never.
            int lookupCompaniesOrder = Convert.ToInt32(configurationManager.GetValue("SageAct Plug-in", "LookupCompaniesOrder", "-1"));

            // First lookup
            ContactInfo contactInfo = lookupInOrder(0, lookupContactsOrder, lookupCompaniesOrder);

            // Second lookup
            if (contactInfo == null) contactInfo = lookupInOrder(1, lookupContactsOrder, lookupCompaniesOrder);

            return contactInfo;
        }

        /// <summary>
        /// Look into the database with the lookup info class.
        /// </summary>
        /// <param name="lookupInfo"></param>
        /// <returns>Returns a ContactInfo class.</returns>
        private ContactInfo lookup(AbsLookupInfo lookupInfo)
        {
            LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Start looking for contact information...");
            ContactInfo contactInfo = lookupInfo.Lookup(actFramework);
            // Records whether anything was found and whether it was a contact or a company, but
            // not its ID.
            LogHelper.Log(Environment.SpecialFolder.ApplicationData, "SageAct.log", "Contact lookup result: " + ((contactInfo == null) ? "contact not found" : ((contactInfo.Type == ContactTypes.Contact) ? "contact found" : "company found")));

            return contactInfo;
        }

        /// <summary>
        /// Lookup the contact with the specified lookup order.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="lookupContactsOrder"></param>
        /// <param name="lookupCompaniesOrder"></param>
        /// <returns></returns>
        private ContactInfo lookupInOrder(int index, int lookupContactsOrder, int lookupCompaniesOrder)
        {
            // When both settings hold the same index, only contacts are searched at that place.
            if (lookupContactsOrder == index)
            {
                return lookup(new ContactLookupInfo(contactNumber));
            }
            else if (lookupCompaniesOrder == index)
            {
                return lookup(new CompanyLookupInfo(contactNumber));
            }
            else
            {
                // No lookup is set for this place, so the result counts as not found.
                return null;
            }
        }
    }
}
