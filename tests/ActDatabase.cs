using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Tests
{
    /// <summary>
    /// A small database file for the Act! stand-in: one contact and one company, whose fax has the
    /// contact's business number.
    /// </summary>
    static class ActDatabase
    {
        public static readonly Guid Contact = new Guid("11111111-1111-1111-1111-111111111111");
        public static readonly Guid Company = new Guid("22222222-2222-2222-2222-222222222222");
        public static readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ActDatabase.xml");

        public static string Write()
        {
            // The company's FAX_PHONE repeats the contact's BUSINESS_PHONE, so the number
            // 0201234567 matches one record of each kind.
            new XElement("Database",
                new XElement("Contact", new XAttribute("ID", Contact), new XAttribute("MOBILE_PHONE", "00447700900123"), new XAttribute("BUSINESS_PHONE", "0201234567")),
                new XElement("Company", new XAttribute("ID", Company), new XAttribute("BUSINESS_PHONE", "0209876543"), new XAttribute("FAX_PHONE", "0201234567"))).Save(Path);
            return Path;
        }

        public static XElement[] Records(string kind)
        {
            // Each call reloads the file; a kind with no elements gives an empty array.
            return XDocument.Load(Path).Root.Elements(kind).ToArray();
        }
    }
}
