using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using CRMPluginUtils;
using Microsoft.Win32;
using MicrosoftOutlookPlugin;
using MyPhonePlugins;
using OutlookAddin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Outlook add-in stand-in, started on a data file with three contact folders.
    /// </summary>
    public abstract class WithOutlookAddin : IDisposable
    {
        protected readonly OutlookAddin.OutlookAddin addin;

        protected WithOutlookAddin()
        {
            // Each test writes the same temp file, which is only sound because test
            // parallelization is turned off.
            string dataFile = Path.Combine(Path.GetTempPath(), "OutlookData.xml");
            new XElement("Outlook",
                new XElement("ContactFolder", new XAttribute("Path", "Mailbox/Contacts"), new XAttribute("EntryId", "E1"), new XAttribute("StoreId", "S1"),
                    new XElement("Contact", new XAttribute("Name", "Ann Smith"), new XAttribute("Phone", "0201234567"))),
                new XElement("ContactFolder", new XAttribute("Path", "Mailbox/Clients"), new XAttribute("EntryId", "E2"), new XAttribute("StoreId", "S1")),
                new XElement("ContactFolder", new XAttribute("Path", "Archive/Contacts"), new XAttribute("EntryId", "E3"), new XAttribute("StoreId", "S2"))).Save(dataFile);
            // Constructing the add-in opens its service address, and a second add-in opened before
            // Stop would find that address in use.
            addin = new OutlookAddin.OutlookAddin(dataFile);
        }

        public void Dispose()
        {
            // Stop frees the address for the next test's add-in. A second Stop, as in the incoming
            // call test, is harmless because closing a host that is not open does nothing.
            addin.Stop();
        }
    }

    /// <summary>
    /// The plug-in, loaded once for the process as the phone client loads it.
    /// </summary>
    public class LoadedOutlookPlugin
    {
        public readonly MyPhone Phone = new MyPhone();

        public LoadedOutlookPlugin()
        {
            // Settings are reset only here, so later tests in the class keep whatever the loader
            // and earlier tests stored.
            Settings.Reset();
            Settings.InstallPhone();
            // Loader is handed the phone that the tests drive, so events raised on Phone reach the
            // plug-in.
            OutlookPlugin.Loader(Phone);
        }
    }

    public class OutlookPluginTests : WithOutlookAddin, IClassFixture<LoadedOutlookPlugin>
    {
        private readonly MyPhone phone;
        private readonly ConfigurationManager settings = new ConfigurationManager("3CXCRMUser.ini");

        public OutlookPluginTests(LoadedOutlookPlugin plugin)
        {
            phone = plugin.Phone;
        }

        [Fact]
        public void LoaderLoadsOnePluginAndRegistersTheAddin()
        {
            MyPhone otherPhone = new MyPhone();
            // A second Loader call must not load another plug-in: a ring on the other phone must
            // not reach the add-in, even when LastShown is still null.
            OutlookPlugin.Loader(otherPhone);
            otherPhone.Ring("0399999999");
            Assert.DoesNotContain("0399999999", OutlookAddin.OutlookAddin.LastShown ?? "");

            Assert.Equal("True", settings.GetValue("Microsoft Outlook Plugin", "IsRunning", ""));
            RegistryKey addinKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Office\Outlook\Addins\SOLLAVEX.MicrosoftOutlookAddin");
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BRIVOLIAOutlookAddin", "BRIVOLIAOutlookAddin.vsto") + "|vstolocal", addinKey.GetValue("Manifest"));
            Assert.Equal(3, addinKey.GetValue("LoadBehavior"));

            Settings.DeleteLog("MicrosoftOutlookPlugin.log");
            // The plug-in is expected to log the phone's status change.
            phone.SetStatus(MyPhoneStatus.LoggedOut);
            Assert.Contains("Phone status changed: LoggedOut", Settings.ReadLog("MicrosoftOutlookPlugin.log"));
        }

        [Fact]
        public void IncomingCallShowsTheCallersContact()
        {
            // With this setting True, the unknown number is passed with createIfNotFound set,
            // which the add-in reports as a contact that would be created.
            settings.SetValue("General", "CreateContactIfNotFound", "True");
            phone.Ring("0201234567");
            Assert.Equal("Outlook: showing Ann Smith in Mailbox/Contacts for 0201234567", OutlookAddin.OutlookAddin.LastShown);
            phone.Ring("0300000000");
            Assert.Equal("Outlook: no contact has 0300000000; one would be created", OutlookAddin.OutlookAddin.LastShown);

            // Once the add-in has stopped, the ring cannot reach it. The plug-in must log the
            // localized not-running message instead of throwing back into the phone.
            addin.Stop();
            Settings.DeleteLog("MicrosoftOutlookPlugin.log");
            phone.Ring("0201234567");
            Assert.Contains(LocalizedResourceManager.GetString("DotNetScript", "OutlookPlugin.Error.OutlookAddinIsNotRunning"), Settings.ReadLog("MicrosoftOutlookPlugin.log"));
        }

        [Fact]
        public void EndedCallIsStored()
        {
            DateTime before = DateTime.Now;
            int call = phone.Ring("0201234567");
            phone.Answer(call);
            phone.HangUp(call);

            CallInformation stored = OutlookAddin.OutlookAddin.LastStoredCall;
            Assert.Equal("0201234567", stored.ContactNumber);
            Assert.Equal(CallTypes.Incoming, stored.CallType);
            // Start must lie between the test's start and End, and End must be no later than now.
            Assert.InRange(stored.Start, before, stored.End);
            Assert.InRange(stored.End, stored.Start, DateTime.Now);
        }

        [Fact]
        public void OutlookRequestDialsThroughThePhone()
        {
            CallStatus dialed = null;
            // The handler catches the status that the phone raises when the add-in's request
            // reaches it through the plug-in.
            CallInfoHandler handler = (sender, callInfo) => dialed = callInfo;
            phone.OnCallStatusChanged += handler;
            addin.RequestCall("0209876543");
            phone.OnCallStatusChanged -= handler;

            Assert.Equal("0209876543", dialed.OtherPartyNumber);
            Assert.Equal(CallState.Dialing, dialed.State);
            // The call is hung up because the other tests share this phone.
            phone.HangUp(dialed.CallID);
        }
    }

    public class OutlookPluginConfigurationControlTests : WithOutlookAddin
    {
        [Fact]
        public void ControlListsMovesAndSavesTheFolders()
        {
            ConfigurationManager settings = Settings.Reset();
            settings.SetValue("Microsoft Outlook Add-in", "IsRunning", "True");
            // Only Archive/Contacts is enabled, so the control is expected to list it first and
            // checked, with the rest following in the data file's order.
            settings.SetValue("Microsoft Outlook Plugin", "IsEveryContactFolderEnabled", "False");
            settings.SetValue("Microsoft Outlook Plugin", "EnabledContactFolderCount", "1");
            settings.SetValue("Microsoft Outlook Plugin", "EnabledContactFolder_0", "Archive/Contacts");
            using (Form form = new Form())
            {
                OutlookPluginConfigurationControl control = new OutlookPluginConfigurationControl();
                form.Controls.Add(control);
                form.Show();
                CheckedListBox list = (CheckedListBox)control.Controls["contactFolderListBox"];
                Assert.Equal(new[] { "Archive/Contacts", "Mailbox/Contacts", "Mailbox/Clients" }, list.Items.Cast<string>());
                Assert.Equal(new[] { "Archive/Contacts" }, list.CheckedItems.Cast<string>());

                ((Button)control.Controls["moveDownButton"]).PerformClick();
                // Move down shifted the selected Archive/Contacts from 0 to 1. Checking
                // Mailbox/Clients at 2 and moving it up puts it at 1, and the check follows the
                // item, which gives the asserted order and checked list.
                list.SetItemChecked(2, true);
                list.SelectedIndex = 2;
                ((Button)control.Controls["moveUpButton"]).PerformClick();
                Assert.Equal(new[] { "Mailbox/Contacts", "Mailbox/Clients", "Archive/Contacts" }, list.Items.Cast<string>());
                Assert.Equal(new[] { "Mailbox/Clients", "Archive/Contacts" }, list.CheckedItems.Cast<string>());

                ((CheckBox)control.Controls["chkShowFolderSelectionDialog"]).Checked = true;
                // Save writes the checkbox to the add-in's section and the checked folders, in
                // list order, to the enabled count and folder list that OutlookHelper reads back.
                control.Save();
                Assert.Equal("True", settings.GetValue("Microsoft Outlook Add-in", "ShowFolderSelectionDialog", ""));
                Assert.Equal("2", settings.GetValue("Microsoft Outlook Plugin", "EnabledContactFolderCount", ""));
                Assert.Equal(new[] { "Mailbox/Clients", "Archive/Contacts" }, OutlookHelper.GetEnabledContactFolderList().Select(f => f.Path));

                Assert.Equal("Microsoft Outlook", control.GetPluginName());
                Assert.NotNull(control.GetPluginIcon());
            }
        }
    }
}
