// Stand-in for the Act! desktop program, which can't be had here: the application that loads
// plug-ins, raises the logon events, and "opens" a record by writing it to the console.
using System;
using System.Linq;
using System.Xml.Linq;
using Act.Framework;
using Act.Framework.Companies;
using Act.Framework.Contacts;

namespace Act.UI
{
    /// <summary>
    /// A plug-in that the application loads.
    /// </summary>
    public interface IPlugin
    {
        void OnLoad(ActApplication actApp);
        void OnUnLoad();
    }

    public class ActApplication
    {
        public ActApplication()
        {
            ActFramework = new ActFramework();
            UIContactManager = new UIContactManager();
            UICompanyManager = new UICompanyManager();
        }

        public ActFramework ActFramework { get; private set; }
        public UIContactManager UIContactManager { get; private set; }
        public UICompanyManager UICompanyManager { get; private set; }

        public event EventHandler AfterLogon;
        public event EventHandler BeforeLogoff;

        /// <summary>
        /// Runs the method as the application's UI thread would, one call at a time.
        /// </summary>
        public object Invoke(Delegate method, params object[] args)
        {
            lock (this)
                return method.DynamicInvoke(args);
        }

        /// <summary>
        /// The user logs on to the database file: the framework is logged on, then AfterLogon is
        /// raised.
        /// </summary>
        public void LogOn(string xmlPADFile, string userName, string password)
        {
            ActFramework.LogOn(xmlPADFile, userName, password);
            AfterLogon?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The user logs off: BeforeLogoff is raised, then the framework is logged off.
        /// </summary>
        public void LogOff()
        {
            BeforeLogoff?.Invoke(this, EventArgs.Empty);
            ActFramework.LogOff();
        }

        /// <summary>
        /// Writes the record's ID and phone fields to the console, as the record Act! would open.
        /// </summary>
        internal static void Show(string kind, XElement record)
        {
            Console.WriteLine("Act!: showing " + kind + " " + (string)record.Attribute("ID") + string.Concat(
                record.Attributes().Where(a => a.Name.LocalName.EndsWith("_PHONE")).Select(a => " " + a.Name + "=" + a.Value)));
        }
    }

    public class UIContactManager
    {
        /// <summary>
        /// The contact shown last.
        /// </summary>
        public Contact CurrentContact { get; private set; }

        public void ShowContact(Contact contact)
        {
            ActApplication.Show("contact", contact.Record);
            CurrentContact = contact;
        }
    }

    public class UICompanyManager
    {
        /// <summary>
        /// The company shown last.
        /// </summary>
        public Company CurrentCompany { get; private set; }

        public void ShowCompany(Company company)
        {
            ActApplication.Show("company", company.Record);
            CurrentCompany = company;
        }
    }
}
