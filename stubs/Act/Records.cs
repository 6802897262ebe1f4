// Stand-in for the Act! framework's contacts and companies: the records of the XML database that
// the stand-in's framework opens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Act.Framework.Entities;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Contacts
{
    public class Contact : MutableEntity
    {
        internal Contact(XElement record, Database database) : base(record, database) { }
    }

    public class ContactList : EntityList<Contact>
    {
        internal ContactList(List<Contact> contacts) : base(contacts) { }
    }

    /// <summary>
    /// Sets one column of a contact, named as "TBL_CONTACT.COLUMN".
    /// </summary>
    public class ContactFieldDescriptor
    {
        private readonly string column;

        internal ContactFieldDescriptor(string column)
        {
            this.column = column;
        }

        public void SetValue(Contact contact, object value)
        {
            contact.Record.SetAttributeValue(column, value);
        }
    }

    public class ContactManager
    {
        private readonly ActFramework actFramework;

        internal ContactManager(ActFramework actFramework)
        {
            this.actFramework = actFramework;
        }

        public ContactList GetContactsByID(SortCriteria[] sortCriteria, params Guid[] ids)
        {
            return new ContactList(Find(actFramework.Database, e => ids.Contains(new Guid((string)e.Attribute("ID")))));
        }

        /// <summary>
        /// Creates a contact with a new ID; it is in the database once it is updated.
        /// </summary>
        public Contact CreateContact()
        {
            return new Contact(new XElement("Contact", new XAttribute("ID", Guid.NewGuid())), actFramework.Database);
        }

        /// <param name="fieldName">The table and column, as "TBL_CONTACT.BUSINESS_PHONE".</param>
        /// <param name="useColumnName">Whether fieldName names a column; the stand-in knows no other names.</param>
        public ContactFieldDescriptor GetContactFieldDescriptor(string fieldName, bool useColumnName)
        {
            return new ContactFieldDescriptor(fieldName.Substring(fieldName.IndexOf('.') + 1));
        }

        internal static List<Contact> Find(Database database, Func<XElement, bool> predicate)
        {
            return database.Records("Contact").Where(predicate).Select(e => new Contact(e, database)).ToList();
        }
    }
}

namespace Act.Framework.Companies
{
    public class Company : MutableEntity
    {
        internal Company(XElement record, Database database) : base(record, database) { }
    }

    public class CompanyList : EntityList<Company>
    {
        internal CompanyList(List<Company> companies) : base(companies) { }
    }

    public class CompanyManager
    {
        private readonly ActFramework actFramework;

        internal CompanyManager(ActFramework actFramework)
        {
            this.actFramework = actFramework;
        }

        public CompanyList GetCompaniesByID(SortCriteria[] sortCriteria, params Guid[] ids)
        {
            return new CompanyList(Find(actFramework.Database, e => ids.Contains(new Guid((string)e.Attribute("ID")))));
        }

        internal static List<Company> Find(Database database, Func<XElement, bool> predicate)
        {
            return database.Records("Company").Where(predicate).Select(e => new Company(e, database)).ToList();
        }
    }
}
