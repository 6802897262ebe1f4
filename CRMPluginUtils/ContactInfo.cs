using System;

namespace CRMPluginUtils
{
    public enum ContactTypes { Contact, Company }

    /// <summary>
    /// A contact or company record found for a phone number.
    /// </summary>
    [Serializable]
    public class ContactInfo
    {
        public ContactInfo(string id, string contactNumber, ContactTypes type)
        {
            Id = id;
            ContactNumber = contactNumber;
            Type = type;
        }

        public string Id { get; private set; }
        public string ContactNumber { get; private set; }
        public ContactTypes Type { get; private set; }
    }
}
