/*
 * These tests load the phone plug-in once per test class through a fixture that calls its Loader
 * with a fake phone. Each test then starts from an emptied ini file and log, registers the phone's
 * install key, and points the plug-in at a freshly written database. It also loads the remote
 * plug-in into an Act! application and logs on. Tests ring, answer and hang up on the phone,
 * change settings between calls, and check the log, the record the application shows and the
 * records written to the database. ContactFinderTests instead logs an ActFramework on directly and
 * checks which record ContactFinder returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Act.Framework;
using Act.UI;
using CRMPluginUtils;
using ElmeLio;
using MyPhonePlugins;
using SageActPlugin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The plug-in, loaded once for the process as the phone client loads it.
    /// </summary>
    public class LoadedSageActPlugin
    {
        /// <summary>
        /// Tests receive this same phone through their constructor, so their rings reach the
        /// plug-in that Loader attached to it.
        /// </summary>
        public readonly MyPhone Phone = new MyPhone();

        public LoadedSageActPlugin()
        {
            SageActPlugin.SageActPlugin.Loader(Phone);
        }
    }

    /// <summary>
    /// The phone plug-in beside ElmeLio, which Act! has loaded and logged on to the same database.
    /// </summary>
    public class SageActPluginTests : IClassFixture<LoadedSageActPlugin>, IDisposable
    {
        private readonly MyPhone phone;
        private readonly ActApplication app = new ActApplication();
        /// <summary>
        /// xUnit builds a new instance per test, and Reset deletes the ini file first, so each test
        /// starts with no settings.
        /// </summary>
        private readonly ConfigurationManager settings = Settings.Reset();

        public SageActPluginTests(LoadedSageActPlugin plugin)
        {
            phone = plugin.Phone;
            Settings.InstallPhone();
            Settings.DeleteLog("SageAct.log");
            // This must be set before OnLoad and LogOn. The first test later replaces it with a
            // missing path to force a configuration error.
            settings.SetValue("SageAct Plug-in", "XmlPADFile", ActDatabase.Write());
            new SageActRemotePlugin().OnLoad(app);
            app.LogOn(ActDatabase.Path, "user", "");
        }

        public void Dispose()
        {
            // Ends each test's logon, since xUnit disposes the instance after every test.
            app.LogOff();
        }

        /// <summary>
        /// Per EndedCallIsWrittenToTheContactsHistory, an answered call is recorded as "Call" and
        /// an unanswered one as "IncomingCall".
        /// </summary>
        private void call(string number, bool answer)
        {
            int callId = phone.Ring(number);
            if (answer) phone.Answer(callId);
            phone.HangUp(callId);
        }

        /// <summary>
        /// Reads the localized message, so the assertions follow the resource strings rather than
        /// fixed English text.
        /// </summary>
        private static string text(string key)
        {
            return LocalizedResourceManager.GetString("SageAct", key);
        }

        [Fact]
        public void LogsOnWithTheSettingsAndAgainWhenTheyChange()
        {
            phone.Ring("0201234567");
            Assert.Contains("contact found", Settings.ReadLog("SageAct.log"));

            // The changed path takes effect on the next ring, which must log a
            // FileNotFoundException and find no contact.
            settings.SetValue("SageAct Plug-in", "XmlPADFile", "/nowhere/ActDatabase.xml");
            Settings.DeleteLog("SageAct.log");
            phone.Ring("0201234567");
            Assert.Contains("Error loading configuration: System.IO.FileNotFoundException", Settings.ReadLog("SageAct.log"));
            Assert.DoesNotContain("contact found", Settings.ReadLog("SageAct.log"));

            settings.SetValue("SageAct Plug-in", "IsLocalLogin", "False");
            // The server is the database file's folder and the name is its file name.
            settings.SetValue("SageAct Plug-in", "DatabaseServer", Path.GetDirectoryName(ActDatabase.Path));
            settings.SetValue("SageAct Plug-in", "DatabaseName", Path.GetFileName(ActDatabase.Path));
            settings.SetValue("SageAct Plug-in", "UserName", "user");
            // The password is protected for the current user with no extra entropy, then
            // Base64-encoded into the setting.
            byte[] password = ProtectedData.Protect(Encoding.UTF8.GetBytes("secret"), null, DataProtectionScope.CurrentUser);
            settings.SetValue("SageAct Plug-in", "Password", Convert.ToBase64String(password));
            Settings.DeleteLog("SageAct.log");
            phone.Ring("0201234567");
            Assert.Contains("contact found", Settings.ReadLog("SageAct.log"));
            Assert.DoesNotContain("Error", Settings.ReadLog("SageAct.log"));
        }

        [Fact]
        public void IncomingCallShowsTheCallersContactOrCompany()
        {
            // The international number still matches because only trailing digits are compared,
            // here 201234567.
            phone.Ring("0044201234567");
            Assert.Equal(ActDatabase.Contact, app.UIContactManager.CurrentContact.ID);

            // Per ContactFinderTests, the lower order value is searched first, so companies now
            // win for a number that both share.
            settings.SetValue("SageAct Plug-in", "LookupContactsOrder", "1");
            settings.SetValue("SageAct Plug-in", "LookupCompaniesOrder", "0");
            phone.Ring("0209876543");
            Assert.Equal(ActDatabase.Company, app.UICompanyManager.CurrentCompany.ID);
        }

        [Fact]
        public void UnknownCallerIsCreatedOnlyWhenSet()
        {
            phone.Ring("0300000000");
            Assert.Contains(text("SageActSession.Error.ContactNotFound"), Settings.ReadLog("SageAct.log"));
            // A single contact record shows that nothing was created while the setting was off.
            Assert.Single(ActDatabase.Records("Contact"));

            settings.SetValue("General", "CreateContactIfNotFound", "True");
            phone.Ring("0300000000");
            // The created contact follows the one already present in the database, hence index 1.
            XElement created = ActDatabase.Records("Contact")[1];
            Assert.Equal("0300000000", (string)created.Attribute("BUSINESS_PHONE"));
            Assert.Equal(new Guid((string)created.Attribute("ID")), app.UIContactManager.CurrentContact.ID);
        }

        [Fact]
        public void NothingIsShownWhileActIsNotRunning()
        {
            settings.SetValue("SageAct Plug-in", "IsRemotePluginRunning", "False");
            phone.Ring("0201234567");
            Assert.Null(app.UIContactManager.CurrentContact);
            Assert.Contains(text("SageActSession.Error.SageActIsNotRunning"), Settings.ReadLog("SageAct.log"));
        }

        [Fact]
        public void EndedCallIsWrittenToTheContactsHistory()
        {
            call("0201234567", true);
            call("0201234567", false);
            Assert.Equal(new[] { "Call", "IncomingCall" }, ActDatabase.Records("Contact")[0].Elements("History").Select(h => (string)h.Attribute("Type")));

            settings.SetValue("SageAct Plug-in", "LookupContactsOrder", "1");
            settings.SetValue("SageAct Plug-in", "LookupCompaniesOrder", "0");
            call("0209876543", true);
            // Company lookups succeed, but history is written only for contacts; the failure is
            // logged and no History element is added.
            Assert.Contains("Call history for company can't be inserted", Settings.ReadLog("SageAct.log"));
            Assert.Empty(ActDatabase.Records("Company")[0].Elements("History"));
        }
    }

    public class ContactFinderTests
    {
        private readonly ActFramework actFramework = new ActFramework();
        private readonly ConfigurationManager settings = Settings.Reset();

        public ContactFinderTests()
        {
            // Logs on with the written file's path directly, without the XmlPADFile setting.
            actFramework.LogOn(ActDatabase.Write(), "user", "");
        }

        /// <summary>
        /// Row by row: 0/1 finds the contact and 1/0 the company for the shared number. A number
        /// held only by a company is found under 0/1, but not when the company order is -1.
        /// </summary>
        [Theory]
        [InlineData("0", "1", "0201234567", ContactTypes.Contact)]
        [InlineData("1", "0", "0201234567", ContactTypes.Company)]
        [InlineData("0", "1", "0209876543", ContactTypes.Company)]
        [InlineData("0", "-1", "0209876543", null)]
        public void LookupOrderDecidesWhatIsFound(string contactsOrder, string companiesOrder, string number, ContactTypes? found)
        {
            settings.SetValue("SageAct Plug-in", "LookupContactsOrder", contactsOrder);
            settings.SetValue("SageAct Plug-in", "LookupCompaniesOrder", companiesOrder);
            Assert.Equal(found, new ContactFinder(actFramework, number).GetContactInformation()?.Type);
        }

        /// <summary>
        /// The last MaxCompareLength digits are compared, so 9 matches the international number but
        /// 12 does not. The shorter "1234567" also matches at 9.
        /// </summary>
        [Theory]
        [InlineData("0044201234567", "9", true)]
        [InlineData("0044201234567", "12", false)]
        [InlineData("1234567", "9", true)]
        public void TrailingDigitsAreMatched(string number, string maxCompareLength, bool found)
        {
            settings.SetValue("General", "MaxCompareLength", maxCompareLength);
            Assert.Equal(found, new ContactFinder(actFramework, number).GetContactInformation() != null);
        }
    }
}
