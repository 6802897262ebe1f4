using System.Collections.Generic;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Lookups;
using CRMPluginUtils;

namespace SageActPlugin
{
    /// <summary>
    /// This class is used to lookup contact information.
    /// </summary>
    public class ContactLookupInfo : AbsLookupInfo
    {
        /// <summary>
        /// Initializes a new instance of the ContactLookupInfo class.
        /// </summary>
        /// <param name="contactNumber"></param>
        public ContactLookupInfo(string contactNumber)
            : base(contactNumber)
        {
        }

        /// <summary>
        /// Get the criteria columns for the contact lookup.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <returns>Returns a list of criteria columns.</returns>
        protected override List<CriteriaColumn> getCriteriaColumns(ActFramework actFramework)
        {
            var criteriaColumnList = new List<CriteriaColumn>();
            // All six contact phone fields are searched, so a match in any of them finds the
            // contact.
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "MOBILE_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "ALTERNATE_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "HOME_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "FAX_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "PAGER_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_CONTACT", "BUSINESS_PHONE", true));

            return criteriaColumnList;
        }

        /// <summary>
        /// Lookup a contact.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <param name="criteriaList"></param>
        /// <returns>Returns a ContactInfo record.</returns>
        protected override ContactInfo lookup(ActFramework actFramework, List<Criteria> criteriaList)
        {
            // This replaces the current contact lookup; the two true flags are passed on to the
            // Act! framework as given.
            ContactLookup contactLookup = actFramework.Lookups.LookupContactsReplace(criteriaList.ToArray(), true, true);
            ContactList tmpContactList = contactLookup.GetContacts(null);
            // Only the first match is used when several contacts end with the same digits.
            if (tmpContactList.Count > 0)
            {
                Contact c = tmpContactList[0];
                return new ContactInfo(c.ID.ToString(), contactNumber, ContactTypes.Contact);
            }

            // Null lets ContactFinder go on to the company lookup if one is set.
            return null;
        }
    }
}
