// Stand-in for the Act! framework, which can't be had here: a database in an XML file, where each
// contact and company is an element with its ID and its columns as attributes. The file is read on
// every query and written on every update, so frameworks logged on to the same file share it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Histories;
using Act.Framework.Lookups;

namespace Act.Shared.Collections
{
    /// <summary>
    /// A sort order for a list of records; the callers pass none.
    /// </summary>
    public class SortCriteria { }
}

namespace Act.Framework
{
    public class ActFramework
    {
        private Database database;

        public ActFramework()
        {
            Contacts = new ContactManager(this);
            Companies = new CompanyManager(this);
            Lookups = new LookupManager(this);
            Histories = new HistoryManager();
        }

        public ContactManager Contacts { get; private set; }
        public CompanyManager Companies { get; private set; }
        public LookupManager Lookups { get; private set; }
        public HistoryManager Histories { get; private set; }

        /// <summary>
        /// Opens the database file that xmlPADFile names. Sign-in is not rebuilt, so the user and
        /// password are not checked.
        /// </summary>
        public void LogOn(string xmlPADFile, string userName, string password)
        {
            database = new Database(xmlPADFile);
        }

        /// <summary>
        /// Opens the database file named databaseName in the folder databaseServer.
        /// </summary>
        public void LogOn(string userName, string password, string databaseServer, string databaseName)
        {
            database = new Database(Path.Combine(databaseServer, databaseName));
        }

        public void LogOff()
        {
            database = null;
        }

        internal Database Database
        {
            get
            {
                if (database == null)
                    throw new InvalidOperationException("The framework is not logged on to a database.");
                return database;
            }
        }
    }

    /// <summary>
    /// The XML file that holds the records.
    /// </summary>
    internal class Database
    {
        private readonly string path;

        public Database(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("The database " + path + " does not exist.", path);
            this.path = path;
        }

        /// <summary>
        /// Returns the records of one kind (Contact or Company) as they are in the file now.
        /// </summary>
        public List<XElement> Records(string kind)
        {
            lock (this)
                return XDocument.Load(path).Root.Elements(kind).ToList();
        }

        /// <summary>
        /// Writes the record to the file, in place of the one with the same ID.
        /// </summary>
        public void Save(XElement record)
        {
            lock (this)
            {
                XDocument document = XDocument.Load(path);
                XElement stored = document.Root.Elements(record.Name).FirstOrDefault(e => (string)e.Attribute("ID") == (string)record.Attribute("ID"));
                if (stored != null)
                    stored.ReplaceWith(new XElement(record));
                else
                    document.Root.Add(new XElement(record));
                document.Save(path);
            }
        }
    }
}

namespace Act.Framework.Entities
{
    /// <summary>
    /// A record of the database.
    /// </summary>
    public abstract class Entity
    {
        internal Entity(XElement record, Database database)
        {
            Record = record;
            Database = database;
        }

        internal XElement Record { get; private set; }
        internal Database Database { get; private set; }

        public Guid ID
        {
            get { return new Guid((string)Record.Attribute("ID")); }
        }
    }

    public class EntityList<T> where T : Entity
    {
        private readonly List<T> entities;

        internal EntityList(List<T> entities)
        {
            this.entities = entities;
        }

        public int Count
        {
            get { return entities.Count; }
        }

        public T this[int index]
        {
            get { return entities[index]; }
        }
    }
}

namespace Act.Framework.MutableEntities
{
    using Act.Framework.Entities;

    /// <summary>
    /// A record that can be saved.
    /// </summary>
    public abstract class MutableEntity : Entity
    {
        internal MutableEntity(XElement record, Database database) : base(record, database) { }

        /// <summary>
        /// Saves the record to the database file.
        /// </summary>
        public void Update()
        {
            Database.Save(Record);
        }
    }
}
