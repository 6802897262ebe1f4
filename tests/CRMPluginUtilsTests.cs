/*
 * Tests the shared settings helpers and the call-notification base class. ConfigurationManager is
 * checked in two ways: values written through one instance must be read by another instance and by
 * GeneralConfiguration, and a value protected for the current user must be decoded.
 * AbsCallNotifier is driven through a MyPhone. A test subclass records what the base hands on for
 * showing and storing, and a failing show is expected to be logged rather than thrown back into
 * the phone's event.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using CRMPluginUtils;
using MyPhonePlugins;
using Xunit;

namespace Tests
{
    public class ConfigurationManagerTests
    {
        [Fact]
        public void ValuesRoundTripAndAreSeenByOtherInstances()
        {
            ConfigurationManager writer = Settings.Reset();
            ConfigurationManager reader = new ConfigurationManager("3CXCRMUser.ini");
            // The assertion proves the key is absent after Settings.Reset, so the given default
            // comes back.
            Assert.Equal("none", reader.GetValue("General", "MaxCompareLength", "none"));

            // The key is written in two sections and twice in one. The third write must replace 7
            // with 8 in General without touching the 5 in Other.
            writer.SetValue("General", "MaxCompareLength", "7");
            writer.SetValue("Other", "MaxCompareLength", "5");
            writer.SetValue("General", "MaxCompareLength", "8");

            Assert.Equal("8", reader.GetValue("General", "MaxCompareLength", "none"));
            Assert.Equal("5", reader.GetValue("Other", "MaxCompareLength", "none"));
            // GeneralConfiguration reads the same stored value and returns it as the int 8.
            Assert.Equal(8, GeneralConfiguration.MaxCompareLength);
        }

        [Fact]
        public void CryptedValueIsReadForTheCurrentUser()
        {
            ConfigurationManager configurationManager = Settings.Reset();
            Assert.Equal("default", configurationManager.GetCryptedValue("SageAct Plug-in", "Password", "default"));

            // The text is protected with DPAPI for the current user and stored as Base64, so
            // GetCryptedValue must undo both steps.
            byte[] crypted = ProtectedData.Protect(Encoding.UTF8.GetBytes("secret"), null, DataProtectionScope.CurrentUser);
            configurationManager.SetValue("SageAct Plug-in", "Password", Convert.ToBase64String(crypted));

            Assert.Equal("secret", configurationManager.GetCryptedValue("SageAct Plug-in", "Password", "default"));
        }
    }

    public class AbsCallNotifierTests
    {
        /// <summary>
        /// Records what the base class hands on, as the phone plug-ins would act on it.
        /// </summary>
        class Notifier : AbsCallNotifier
        {
            public List<string> Shown = new List<string>();
            public List<CallInformation> Stored = new List<CallInformation>();
            public bool Fail;

            public Notifier(MyPhone phone) : base("Notifier.log", phone)
            {
                // onCallStatusChanged comes from the base class, so the subclass hooks the base's
                // handling onto the phone itself.
                phone.OnCallStatusChanged += onCallStatusChanged;
            }

            protected override ContactInfo onShowContact(string contactNumber, bool createIfNotFound)
            {
                // The exception carries an inner one, so the log can be checked for both.
                if (Fail) throw new InvalidOperationException("CRM down", new TimeoutException("no answer"));
                Shown.Add(contactNumber + " " + createIfNotFound);
                return null;
            }

            protected override void onStoreCallInformation(CallInformation callInformation)
            {
                Stored.Add(callInformation);
            }
        }

        [Fact]
        public void CallsAreShownAndStoredWithTheirType()
        {
            // With this setting on, each shown incoming call is expected to carry True.
            Settings.Reset().SetValue("General", "CreateContactIfNotFound", "True");
            MyPhone phone = new MyPhone();
            Notifier notifier = new Notifier(phone);

            DateTime before = DateTime.Now;
            int answered = phone.Ring("111");
            phone.Answer(answered);
            phone.HangUp(answered);
            int missed = phone.Ring("222");
            phone.HangUp(missed);
            // An outgoing call starts through the notifier, and it is stored but not shown, so
            // Shown holds only the two incoming numbers.
            CallStatus outgoing = notifier.MakeCall(new ContactInfo("id", "333", ContactTypes.Contact));
            phone.HangUp(outgoing.CallID);

            Assert.Equal(new[] { "111 True", "222 True" }, notifier.Shown);
            Assert.Equal(new[] { "111 Incoming", "222 MissedCall", "333 Outgoing" },
                notifier.Stored.ConvertAll(c => c.ContactNumber + " " + c.CallType));
            Assert.All(notifier.Stored, c => Assert.True(before <= c.Start && c.Start <= c.End && c.End <= DateTime.Now));
        }

        [Fact]
        public void ErrorsAreLoggedAndDoNotReachThePhone()
        {
            Settings.Reset();
            Settings.DeleteLog("Notifier.log");
            MyPhone phone = new MyPhone();
            Notifier notifier = new Notifier(phone) { Fail = true };

            int call = phone.Ring("111");
            phone.HangUp(call);

            // The failure is logged with its inner exception, and the hang-up is still stored.
            Assert.Contains("System.InvalidOperationException: CRM down ---> System.TimeoutException: no answer", Settings.ReadLog("Notifier.log"));
            Assert.Single(notifier.Stored);
        }
    }
}
