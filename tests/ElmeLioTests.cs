using System;
using System.ServiceModel;
using Act.UI;
using CRMPluginUtils;
using ElmeLio;
using Xunit;

namespace Tests
{
    /// <summary>
    /// ElmeLio loaded by the Act! stand-in, and called as the phone side calls it.
    /// </summary>
    public class ElmeLioTests : IDisposable
    {
        private readonly ActApplication app = new ActApplication();
        private readonly ConfigurationManager settings = Settings.Reset();

        public ElmeLioTests()
        {
            Settings.InstallPhone();
            new SageActRemotePlugin().OnLoad(app);
        }

        public void Dispose()
        {
            // Logging off closes the plug-in's service address, so the next test can open it
            // again.
            app.LogOff();
        }

        public static ISageActServiceProvider Channel()
        {
            // The address must match the one the plug-in opens, which is keyed by the process
            // owner's id.
            return new ChannelFactory<ISageActServiceProvider>(new NetNamedPipeBinding(),
                new EndpointAddress("net.pipe://localhost/SageActServiceProvider_" + OwnerFinder.GetCurrentProcessOwnerId())).CreateChannel();
        }

        [Fact]
        public void LogonOpensTheServiceAndLogoffClosesIt()
        {
            // A dummy path is set first, so the assertion below shows that logon sets StartupPath
            // to the base directory.
            LocalizedResourceManager.StartupPath = "/nowhere";

            app.LogOn(ActDatabase.Write(), "user", "");
            Assert.Equal("True", settings.GetValue("SageAct Plug-in", "IsRemotePluginRunning", ""));
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory, LocalizedResourceManager.StartupPath);
            Channel().ShowContactRecord(ActDatabase.Contact.ToString());

            app.LogOff();
            Assert.Equal("False", settings.GetValue("SageAct Plug-in", "IsRemotePluginRunning", ""));
            // After logoff the address is no longer open, so the channel raises
            // EndpointNotFoundException.
            Assert.Throws<EndpointNotFoundException>(() => Channel().ShowContactRecord(ActDatabase.Contact.ToString()));
        }

        [Fact]
        public void NothingListensBeforeLogon()
        {
            Assert.Throws<EndpointNotFoundException>(() => Channel().ShowContactRecord(ActDatabase.Contact.ToString()));
            // Without logon the flag was never written, so the empty default comes back.
            Assert.Equal("", settings.GetValue("SageAct Plug-in", "IsRemotePluginRunning", ""));
        }

        [Fact]
        public void ShowContactRecordShowsTheContact()
        {
            app.LogOn(ActDatabase.Write(), "user", "");

            Channel().ShowContactRecord(ActDatabase.Contact.ToString());
            Assert.Equal(ActDatabase.Contact, app.UIContactManager.CurrentContact.ID);

            // A company id passed as a contact id comes back through the channel as a
            // FaultException with this message.
            FaultException fault = Assert.Throws<FaultException>(() => Channel().ShowContactRecord(ActDatabase.Company.ToString()));
            Assert.Equal("No contact has the requested id.", fault.Message);
        }

        [Fact]
        public void ShowCompanyRecordShowsTheCompany()
        {
            app.LogOn(ActDatabase.Write(), "user", "");

            Channel().ShowCompanyRecord(ActDatabase.Company.ToString());
            Assert.Equal(ActDatabase.Company, app.UICompanyManager.CurrentCompany.ID);

            FaultException fault = Assert.Throws<FaultException>(() => Channel().ShowCompanyRecord(ActDatabase.Contact.ToString()));
            Assert.Equal("No company has the requested id.", fault.Message);
        }
    }
}
