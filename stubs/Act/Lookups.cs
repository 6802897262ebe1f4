// Stand-in for the Act! framework's lookups and histories, on the XML database that the
// stand-in's framework opens.
using System;
using System.Xml.Linq;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Shared.Collections;

namespace Act.Framework.Lookups
{
    public enum LogicalOperator { FIRST, OR }

    public enum OperatorEnum { ENDS_WITH }

    /// <summary>
    /// A column of a table, such as BUSINESS_PHONE of TBL_CONTACT.
    /// </summary>
    public class CriteriaColumn
    {
        internal CriteriaColumn(string column)
        {
            Column = column;
        }

        internal string Column { get; private set; }
    }

    /// <summary>
    /// Compares one column with a value. Its logical operator joins it to the next criterion.
    /// </summary>
    public class Criteria
    {
        private readonly CriteriaColumn column;
        private readonly object value;

        /// <param name="leftParen">Opening parentheses; the stand-in only joins criteria in order.</param>
        /// <param name="rightParen">Closing parentheses; the stand-in only joins criteria in order.</param>
        public Criteria(LogicalOperator logicalOperator, int leftParen, int rightParen, CriteriaColumn column, OperatorEnum operatorEnum, object value)
        {
            LogicalOperator = logicalOperator;
            this.column = column;
            this.value = value;
        }

        internal LogicalOperator LogicalOperator { get; private set; }

        /// <summary>
        /// ENDS_WITH, the one operator there is, compares the field's text.
        /// </summary>
        internal bool IsMetBy(XElement record)
        {
            return ((string)record.Attribute(column.Column) ?? "").EndsWith(value.ToString());
        }

        /// <summary>
        /// Whether the record meets the criteria, each joined to the next one by its operator: OR
        /// means either, any other means both. The last one's operator joins nothing.
        /// </summary>
        internal static bool AreMetBy(Criteria[] criteria, XElement record)
        {
            bool isMet = criteria[0].IsMetBy(record);
            for (int i = 1; i < criteria.Length; i++)
            {
                if (criteria[i - 1].LogicalOperator == LogicalOperator.OR)
                    isMet = isMet || criteria[i].IsMetBy(record);
                else
                    isMet = isMet && criteria[i].IsMetBy(record);
            }
            return isMet;
        }
    }

    public class ContactLookup
    {
        private readonly Database database;
        private readonly Criteria[] criteria;

        internal ContactLookup(Database database, Criteria[] criteria)
        {
            this.database = database;
            this.criteria = criteria;
        }

        public ContactList GetContacts(SortCriteria[] sortCriteria)
        {
            return new ContactList(ContactManager.Find(database, e => Criteria.AreMetBy(criteria, e)));
        }
    }

    public class CompanyLookup
    {
        private readonly Database database;
        private readonly Criteria[] criteria;

        internal CompanyLookup(Database database, Criteria[] criteria)
        {
            this.database = database;
            this.criteria = criteria;
        }

        public CompanyList GetCompanies(SortCriteria[] sortCriteria)
        {
            return new CompanyList(CompanyManager.Find(database, e => Criteria.AreMetBy(criteria, e)));
        }
    }

    public class LookupManager
    {
        private readonly ActFramework actFramework;

        internal LookupManager(ActFramework actFramework)
        {
            this.actFramework = actFramework;
        }

        /// <param name="useColumnName">Whether columnName names a column; the stand-in knows no other names.</param>
        public CriteriaColumn GetCriteriaColumn(string tableName, string columnName, bool useColumnName)
        {
            return new CriteriaColumn(columnName);
        }

        /// <param name="firstFlag">Passed on as given; the stand-in has no use for it.</param>
        /// <param name="secondFlag">Passed on as given; the stand-in has no use for it.</param>
        public ContactLookup LookupContactsReplace(Criteria[] criteria, bool firstFlag, bool secondFlag)
        {
            return new ContactLookup(actFramework.Database, criteria);
        }

        public CompanyLookup LookupCompaniesReplace(Criteria[] criteria)
        {
            return new CompanyLookup(actFramework.Database, criteria);
        }
    }
}

namespace Act.Framework.Histories
{
    public enum SystemHistoryType { Call, IncomingCall }

    public class HistoryType
    {
        public HistoryType(SystemHistoryType systemHistoryType)
        {
            SystemHistoryType = systemHistoryType;
        }

        internal SystemHistoryType SystemHistoryType { get; private set; }
    }

    public class HistoryManager
    {
        /// <summary>
        /// Adds a history to the contact and saves the contact.
        /// </summary>
        public void CreateHistory(Contact contact, Guid activityId, HistoryType historyType, bool isPrivate, DateTime startTime, DateTime endTime, string regarding, string details)
        {
            contact.Record.Add(new XElement("History",
                new XAttribute("Type", historyType.SystemHistoryType),
                new XAttribute("Start", startTime),
                new XAttribute("End", endTime),
                new XAttribute("Regarding", regarding),
                new XAttribute("Details", details)));
            contact.Update();
        }
    }
}
