using System;
using System.Collections.Generic;
using Act.Framework;
using Act.Framework.Lookups;
using CRMPluginUtils;

namespace SageActPlugin
{
    /// <summary>
    /// This class is used to lookup contact or company information.
    /// </summary>
    public abstract class AbsLookupInfo
    {
        /// <summary>
        /// Kept unshortened so that the returned ContactInfo carries the full number, not the
        /// trimmed match.
        /// </summary>
        protected string contactNumber;
        private string match;

        /// <summary>
        /// Initializes a new instance of the AbsLookupInfo class.
        /// </summary>
        /// <param name="contactNumber"></param>
        public AbsLookupInfo(string contactNumber)
        {
            this.contactNumber = contactNumber;

            int maxCompareLength = GeneralConfiguration.MaxCompareLength;
            // Keeps only the last MaxCompareLength digits so that stored numbers with a different
            // prefix still match; for example, with a limit of 9, "0044201234567" becomes
            // "201234567". Shorter numbers are used whole.
            match = contactNumber.Length > maxCompareLength ? contactNumber.Substring(contactNumber.Length - maxCompareLength) : contactNumber;
        }

        /// <summary>
        /// Lookup a contact or a company.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <returns>Returns a ContactInfo class.</returns>
        public ContactInfo Lookup(ActFramework actFramework)
        {
            List<CriteriaColumn> criteriaColumnList = getCriteriaColumns(actFramework);

            var criteriaList = new List<Criteria>(criteriaColumnList.Count);
            var operatorEnum = OperatorEnum.ENDS_WITH;
            // Every column but the last is joined to the next with OR, so a match in any of them
            // finds the record, and each compares the same trailing digits with ENDS_WITH.
            for (int i = 0; i < criteriaColumnList.Count - 1; i++) criteriaList.Add(new Criteria(LogicalOperator.OR, 0, 0, criteriaColumnList[i], operatorEnum, match));
            // The last column goes in as FIRST, as it has no next criterion to join. An empty
            // column list would make this index -1 and throw.
            criteriaList.Add(new Criteria(LogicalOperator.FIRST, 0, 0, criteriaColumnList[criteriaColumnList.Count - 1], operatorEnum, match));

            return lookup(actFramework, criteriaList);
        }

        /// <summary>
        /// Get the criteria columns for the contact lookup.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <returns>Returns a list of criteria columns.</returns>
        protected abstract List<CriteriaColumn> getCriteriaColumns(ActFramework actFramework);

        /// <summary>
        /// Lookup a contact or a company.
        /// </summary>
        /// <param name="actFramework"></param>
        /// <param name="criteriaList"></param>
        /// <returns>Returns a ContactInfo record.</returns>
        protected abstract ContactInfo lookup(ActFramework actFramework, List<Criteria> criteriaList);
    }
}
