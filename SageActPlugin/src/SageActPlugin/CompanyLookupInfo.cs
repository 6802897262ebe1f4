using System.Collections.Generic;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Lookups;
using CRMPluginUtils;

namespace SageActPlugin
{
    /// <summary>
    /// This class is used to lookup company information.
    /// </summary>
    public class CompanyLookupInfo : AbsLookupInfo
    {
        /// <summary>
        /// Initializes a new instance of the CompanyLookupInfo class.
        /// </summary>
        /// <param name="contactNumber"></param>
        public CompanyLookupInfo(string contactNumber)
            : base(contactNumber)
        {
        }

        /// <summary>
        /// Get the criteria columns for the company lookup.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <returns>Returns a list of criteria columns.</returns>
        protected override List<CriteriaColumn> getCriteriaColumns(ActFramework actFramework)
        {
            var criteriaColumnList = new List<CriteriaColumn>();
            // Fax, business and toll-free phones are the only company columns searched.
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_COMPANY", "FAX_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_COMPANY", "BUSINESS_PHONE", true));
            criteriaColumnList.Add(actFramework.Lookups.GetCriteriaColumn("TBL_COMPANY", "TOLL-FREE_PHONE", true));

            return criteriaColumnList;
        }

        /// <summary>
        /// Lookup a company.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <param name="criteriaList"></param>
        /// <returns>Returns a ContactInfo record.</returns>
        protected override ContactInfo lookup(ActFramework actFramework, List<Criteria> criteriaList)
        {
            // This replaces any earlier company lookup in the framework with these criteria.
            CompanyLookup companyLookup = actFramework.Lookups.LookupCompaniesReplace(criteriaList.ToArray());
            // Several companies can share the trailing digits; only the first one returned is
            // used.
            CompanyList tmpCompanyList = companyLookup.GetCompanies(null);
            if (tmpCompanyList.Count > 0)
            {
                Company c = tmpCompanyList[0];
                return new ContactInfo(c.ID.ToString(), contactNumber, ContactTypes.Company);
            }

            // Null tells the caller that nothing matched, so it may try the next lookup in order.
            return null;
        }
    }
}
