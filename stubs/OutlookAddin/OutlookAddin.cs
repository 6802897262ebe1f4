// Stand-in for Outlook and its add-in, which can't be had here. It reads its contact folders and
// contacts from an XML data file:
//   <Outlook><ContactFolder Path="..." EntryId="..." StoreId="..."><Contact Name="..." Phone="..."/>...
// and serves IOutlookServiceProvider to the CRM Plug-in, writing to the console what Outlook would do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Xml.Linq;
using CRMPluginUtils;
using MicrosoftOutlookServiceProvider;

namespace OutlookAddin
{
    public class OutlookAddin
    {
        private static XElement data;
        private readonly ConfigurationManager configurationManager = new ConfigurationManager("3CXCRMUser.ini");
        private ServiceHost serviceHost;

        /// <summary>
        /// What ShowContactRecord wrote last.
        /// </summary>
        public static string LastShown { get; internal set; }

        /// <summary>
        /// The call StoreCallInformation got last.
        /// </summary>
        public static CallInformation LastStoredCall { get; internal set; }

        /// <summary>
        /// Starts the add-in on the data file: it marks itself running and opens its service.
        /// </summary>
        public OutlookAddin(string dataFile)
        {
            data = XElement.Load(dataFile);
            Uri address = new Uri("net.pipe://localhost/OutlookServiceProvider_" + OwnerFinder.GetCurrentProcessOwnerId());
            serviceHost = new ServiceHost(typeof(OutlookServiceProvider), address);
            serviceHost.AddServiceEndpoint(typeof(IOutlookServiceProvider), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), address);
            serviceHost.Open();
            configurationManager.SetValue("Microsoft Outlook Add-in", "IsRunning", "True");
        }

        /// <summary>
        /// The user clicks a contact's number: the add-in asks the phone to call it.
        /// </summary>
        public void RequestCall(string number)
        {
            Console.WriteLine("Outlook: asking the phone to call " + number);
            new ChannelFactory<IOutboundCallRequestServiceProvider>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None),
                new EndpointAddress("net.pipe://localhost/OutboundCallRequestServiceProvider_" + OwnerFinder.GetCurrentProcessOwnerId()))
                .CreateChannel().MakeCall(new ContactInfo(null, number, ContactTypes.Contact));
        }

        /// <summary>
        /// Outlook closes: the add-in closes its service and marks itself not running.
        /// </summary>
        public void Stop()
        {
            serviceHost.Close();
            configurationManager.SetValue("Microsoft Outlook Add-in", "IsRunning", "False");
        }

        internal static IEnumerable<XElement> Folders
        {
            get { return data.Elements("ContactFolder"); }
        }
    }

    /// <summary>
    /// Created by the service host for each request of the CRM Plug-in.
    /// </summary>
    public class OutlookServiceProvider : IOutlookServiceProvider
    {
        public void ShowContactRecord(string contactNumber, bool createIfNotFound)
        {
            List<string> contacts = OutlookAddin.Folders.SelectMany(f => f.Elements("Contact")
                .Where(c => (string)c.Attribute("Phone") == contactNumber)
                .Select(c => (string)c.Attribute("Name") + " in " + (string)f.Attribute("Path"))).ToList();
            OutlookAddin.LastShown = contacts.Count > 0
                ? "Outlook: showing " + string.Join(", ", contacts) + " for " + contactNumber
                : "Outlook: no contact has " + contactNumber + (createIfNotFound ? "; one would be created" : "; none is created");
            Console.WriteLine(OutlookAddin.LastShown);
        }

        public void StoreCallInformation(CallInformation callInformation)
        {
            OutlookAddin.LastStoredCall = callInformation;
            Console.WriteLine("Outlook: storing " + callInformation.CallType + " call " + callInformation.ContactNumber +
                " from " + callInformation.Start.ToString("HH:mm:ss") + " to " + callInformation.End.ToString("HH:mm:ss"));
        }

        public List<ContactFolder> GetContactFolderList()
        {
            return OutlookAddin.Folders.Select(f => new ContactFolder((string)f.Attribute("Path"), (string)f.Attribute("EntryId"), (string)f.Attribute("StoreId"))).ToList();
        }
    }
}
