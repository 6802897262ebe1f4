// A short host example: it does the part of the phone client, Act! and Outlook that the three
// plug-ins need, on the stand-ins in stubs/, and reads one command a line from standard input.
//   Host.exe DATABASE OUTLOOKDATA
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Act.UI;
using CRMPluginUtils;
using Microsoft.Win32;
using MyPhonePlugins;

namespace Host
{
    /// <summary>
    /// Acts as the phone client, the CRM host and the add-in in one process, run by commands read a
    /// line at a time from standard input; args[0] names the database file and args[1] is passed to
    /// the add-in.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms expects a single-threaded apartment on the thread that shows the settings
        /// dialog.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // The database path is made absolute before it goes into the settings file and the
            // logon, so both name the same file.
            string database = Path.GetFullPath(args[0]);
            MyPhone phone = new MyPhone();
            ActApplication app = new ActApplication();

            // What the phone client's installer writes, and its CRM settings for the SageAct plug-in.
            RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32)
                .CreateSubKey(@"SOFTWARE\BRIVOLIA\BRIVOLIAPhone for Windows").SetValue("Path", folder);
            // Local login with the database as its XML PAD file, so the plug-in's session takes
            // the file-based logon.
            ConfigurationManager settings = new ConfigurationManager("3CXCRMUser.ini");
            settings.SetValue("SageAct Plug-in", "IsLocalLogin", "True");
            settings.SetValue("SageAct Plug-in", "XmlPADFile", database);

            // Act! loads its plug-in, and the user logs on.
            foreach (Type type in Assembly.LoadFrom(Path.Combine(folder, "ElmeLio.dll")).GetTypes().Where(t => typeof(IPlugin).IsAssignableFrom(t)))
                ((IPlugin)Activator.CreateInstance(type)).OnLoad(app);
            // The host signs in only after every plug-in's OnLoad has run.
            app.LogOn(database, Environment.UserName, "");

            OutlookAddin.OutlookAddin addin = new OutlookAddin.OutlookAddin(Path.GetFullPath(args[1]));

            // The phone client loads its plug-ins.
            List<Type> types = Directory.GetFiles(folder, "*Plugin.dll").SelectMany(file => Assembly.LoadFrom(file).GetTypes()).ToList();
            // Each public static method marked as an initializer, on any type marked as a loader,
            // is called with the shared phone.
            foreach (Type type in types.Where(t => t.IsDefined(typeof(CRMPluginLoaderAttribute), false)))
                foreach (MethodInfo loader in type.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.IsDefined(typeof(CRMPluginInitializerAttribute), false)))
                    loader.Invoke(null, new object[] { phone });

            Console.WriteLine("Commands: ring NUMBER, answer ID, hangup ID, dial NUMBER, status STATUS, settings, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // The line is split at the first space only, so "ring 555 123" gives the argument
                // "555 123".
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                // A command that matches no case is ignored.
                switch (words[0])
                {
                    // Ring returns the call id that answer and hangup then take.
                    case "ring": Console.WriteLine("Call id: " + phone.Ring(words[1])); break;
                    case "answer": phone.Answer(int.Parse(words[1])); break;
                    case "hangup": phone.HangUp(int.Parse(words[1])); break;
                    case "dial": addin.RequestCall(words[1]); break;
                    // The text must match a MyPhoneStatus member name exactly, since Enum.Parse
                    // here is case-sensitive.
                    case "status": phone.SetStatus((MyPhoneStatus)Enum.Parse(typeof(MyPhoneStatus), words[1])); break;
                    case "settings":
                        // Each settings command builds a fresh control for every plug-in settings
                        // type and shows them one after another.
                        foreach (Type type in types.Where(t => t.IsSubclassOf(typeof(PluginConfigurationControl))))
                            showSettings((PluginConfigurationControl)Activator.CreateInstance(type));
                        break;
                    // Only quit logs off and stops the add-in; end of input leaves the loop
                    // without doing either.
                    case "quit":
                        app.LogOff();
                        addin.Stop();
                        return;
                }
            }
        }

        /// <summary>
        /// The phone client's plug-in settings dialog: OK saves the plug-in's settings.
        /// </summary>
        private static void showSettings(PluginConfigurationControl control)
        {
            using (Form dialog = new Form { Text = control.GetPluginName() })
            {
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                control.Dock = DockStyle.Fill;
                dialog.Controls.Add(control);
                dialog.Controls.Add(ok);
                dialog.AcceptButton = ok;
                // The dialog is sized to hold the control with the OK button docked under it.
                dialog.ClientSize = new System.Drawing.Size(control.Width, control.Height + ok.Height);
                // Only OK saves; closing the dialog any other way drops the edits.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    control.Save();
                    Console.WriteLine("Settings saved.");
                }
            }
        }
    }
}
