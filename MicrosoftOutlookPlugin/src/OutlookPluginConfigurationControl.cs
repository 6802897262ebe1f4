using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.ServiceModel;

using CRMPluginUtils;
using MicrosoftOutlookServiceProvider;

namespace MicrosoftOutlookPlugin
{
    /// <summary>
    /// Provides a custom configuration control for the BRIVOLIA Outlook Plugin.
    /// </summary>
    public partial class OutlookPluginConfigurationControl : PluginConfigurationControl
    {
        /// <summary>
        /// This reads the same per-user ini file as OutlookHelper and OutlookPlugin, so settings
        /// saved here are what GetEnabledContactFolderList reads.
        /// </summary>
        private ConfigurationManager configurationManager = new ConfigurationManager("3CXCRMUser.ini");

        /// <summary>
        /// Initializes the control, its labels and its initial values.
        /// </summary>
        public OutlookPluginConfigurationControl()
        {
            InitializeComponent();
            loadLabelsFromResources();
            loadInitialValues();
        }

        #region Preferences UI Updates
        /// <summary>
        /// Loads all parameters used to pre-load the plugin user interface.
        /// </summary>
        private void loadLabelsFromResources()
        {
            lblFolderListExplanation.Text = LocalizedResourceManager.GetString("DotNetScript", "OutlookPluginConfigurationControl.lblFolderListExplanation.Text");
            chkShowFolderSelectionDialog.Text = LocalizedResourceManager.GetString("DotNetScript", "OutlookPluginConfigurationControl.chkShowFolderSelectionDialog.Text");
            toolTipProvider.SetToolTip(infoPictureShowFolderSelection, LocalizedResourceManager.GetString("DotNetScript", "OutlookPluginConfigurationControl.chkShowFolderSelectionDialog.InfoText"));
            //The image must be placed to the right of the checkbox text:
            this.infoPictureShowFolderSelection.Location = new Point(6 + this.chkShowFolderSelectionDialog.Location.X + this.chkShowFolderSelectionDialog.Width, this.infoPictureShowFolderSelection.Location.Y);
        }

        /// <summary>
        /// Load all initial field values directly from the client configuration, with the purpose
        /// of setting up the user interface.
        /// </summary>
        private void loadInitialValues()
        {
            try
            {
                //The notifications are disabled to prevent executing the event handlers of the controls
                //below during the initialization, since there is no reason to rewrite their values back
                //to the parameters object again:
                disableNotifications();
                // Any stored value other than exactly "True" leaves the box unchecked, including a
                // missing key.
                chkShowFolderSelectionDialog.Checked = configurationManager.GetValue("Microsoft Outlook Add-in", "ShowFolderSelectionDialog", "False") == "True";
            }
            finally
            {
                enableNotifications();
            }
        }
        #endregion

        #region Implementation of abstract PluginConfigurationControl methods

        /// <summary>
        /// Gets a customized <see cref="Image"/> icon to be displayed on the BRIVOLIA Plugin Settings dialog box on corresponding list item.
        /// </summary>
        /// <returns>An object of type <see cref="Image"/>.</returns>
        public override System.Drawing.Image GetPluginIcon()
        {
            return MicrosoftOutlookPlugin.Properties.Resources.OutlookPlugin;
        }

        /// <summary>
        /// Gets the plug-in name as specified in the plug-in installation file.
        /// </summary>
        /// <returns>A string with the plug-in name.</returns>
        public override string GetPluginName()
        {
            return "Microsoft Outlook";
        }

        /// <summary>
        /// Loads the plug-in settings.
        /// </summary>
        public override void LoadConfiguration()
        {
            loadInitialValues();
        }

        /// <summary>
        /// Persist the plug-in settings.
        /// </summary>
        public override void Save()
        {
            // The show-folder-selection flag is stored under the add-in section, where the add-in
            // side reads it, not under the plugin section.
            configurationManager.SetValue("Microsoft Outlook Add-in", "ShowFolderSelectionDialog", chkShowFolderSelectionDialog.Checked ? "True" : "False");
            int enabledContactFolderCount = 0;
            // Checked items are written in list order with consecutive indexes from 0, so the
            // order shown becomes the lookup order. For example, checked items at positions 1 and
            // 3 are saved as EnabledContactFolder_0 and EnabledContactFolder_1.
            for (int index = 0; index < contactFolderListBox.Items.Count; index++)
            {
                if (contactFolderListBox.GetItemChecked(index))
                {
                    // Each item is stored as its path text, which GetEnabledContactFolderList
                    // later matches against ContactFolder.Path.
                    configurationManager.SetValue("Microsoft Outlook Plugin", "EnabledContactFolder_" + enabledContactFolderCount.ToString(), contactFolderListBox.Items[index].ToString());
                    enabledContactFolderCount++;
                }
            }
            // Once saved, only the explicitly checked folders count, even if all of them are
            // checked.
            configurationManager.SetValue("Microsoft Outlook Plugin", "IsEveryContactFolderEnabled", "False");
            // The count written here equals the number of keys written above, since both count the
            // checked items.
            configurationManager.SetValue("Microsoft Outlook Plugin", "EnabledContactFolderCount", contactFolderListBox.CheckedItems.Count.ToString());
        }
        #endregion

        #region Controls events handlers
        /// <summary>
        /// This event handler is called when the control is loaded, to retrieve the list of contact folders.
        /// </summary>
        /// <param name="sender">The object from which the event was sourced.</param>
        /// <param name="e">Provides data related to the currently triggered <see cref="System.Windows.Forms.UserControl.Load"/> event.</param>
        private void OutlookPluginConfigurationControl_Load(object sender, EventArgs e)
        {
            // The folder list is loaded by simulating the refresh button, so errors appear through
            // the same message box.
            refreshButton.PerformClick();
        }

        /// <summary>
        /// This event handler is called when the user changes the show folder selection dialog checkbox state.
        /// </summary>
        /// <param name="sender">The object from which the event was sourced.</param>
        /// <param name="e">Provides data related to the currently triggered <see cref="System.Windows.Forms.CheckBox.CheckedChanged"/> event.</param>
        private void chkShowFolderSelectionDialog_CheckedChanged(object sender, EventArgs e)
        {
            notifyControlChanged();
        }

        /// <summary>
        /// This event handler is called to update UI controls for moving up or down the selected contact folder.
        /// </summary>
        /// <param name="sender">The object from which the event was sourced.</param>
        /// <param name="e">Provides data related to the currently triggered <see cref="System.Windows.Forms.ListBox.SelectedIndexChanged"/> event.</param>
        private void contactFolderListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 with no selection, which disables both buttons.
            moveUpButton.Enabled = contactFolderListBox.SelectedIndex > 0;
            // Moving down is allowed only when the selection is not the last item.
            moveDownButton.Enabled = contactFolderListBox.SelectedIndex >= 0 && contactFolderListBox.SelectedIndex < contactFolderListBox.Items.Count - 1;
            notifyControlChanged();
        }

        /// <summary>
        /// This event handler is called to perform upwards move of the selected contact folder on the list box.
        /// </summary>
        /// <param name="sender">The object from which the event was sourced.</param>
        /// <param name="e">Provides data related to the currently triggered <see cref="System.Windows.Forms.Control.Click"/> event.</param>
        private void moveUpButton_Click(object sender, EventArgs e)
        {
            int index = contactFolderListBox.SelectedIndex;
            // Items are stored as path strings, so the string can be removed and reinserted
            // without losing data.
            String item = contactFolderListBox.Items[index].ToString();
            // The checked state is read before removal, because RemoveAt discards it and Insert
            // adds the item unchecked.
            bool check = contactFolderListBox.GetItemChecked(index);
            contactFolderListBox.Items.RemoveAt(index);
            contactFolderListBox.Items.Insert(index - 1, item);
            contactFolderListBox.SetItemChecked(index - 1, check);
            // Selection is restored to the moved item, which raises SelectedIndexChanged and
            // updates the move buttons for its new position.
            contactFolderListBox.SelectedIndex = index - 1;
            notifyControlChanged();
        }

        /// <summary>
        /// This event handler is called to perform downwards move of the selected contact folder on the list box.
        /// </summary>
        /// <param name="sender">The object from which the event was sourced.</param>
        /// <param name="e">Provides data related to the currently triggered <see cref="System.Windows.Forms.Control.Click"/> event.</param>
        private void moveDownButton_Click(object sender, EventArgs e)
        {
            int index = contactFolderListBox.SelectedIndex;
            String item = contactFolderListBox.Items[index].ToString();
            bool check = contactFolderListBox.GetItemChecked(index);
            contactFolderListBox.Items.RemoveAt(index);
            contactFolderListBox.Items.Insert(index + 1, item);
            contactFolderListBox.SetItemChecked(index + 1, check);
            contactFolderListBox.SelectedIndex = index + 1;
            notifyControlChanged();
        }

        /// <summary>
        /// This event handler is called to perform RPC operations to update the static
        /// list of contact folders from the RPC server.
        /// </summary>
        /// <param name="sender">The object from which the event was sourced.</param>
        /// <param name="e">Provides data related to the currently triggered <see cref="System.Windows.Forms.Control.Click"/> event.</param>
        private void refreshButton_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // The add-in running flag is checked first, so a closed Outlook shows the
                // localized message instead of a pipe error.
                if (configurationManager.GetValue("Microsoft Outlook Add-in", "IsRunning", "False") != "True")
                {
                    throw new ApplicationException(LocalizedResourceManager.GetString("DotNetScript", "OutlookPluginConfigurationControl.MessageBox.Error.OutlookAddinIsNotRunning"));
                }
                IOutlookServiceProvider serviceProvider = OutlookHelper.GetServiceProvider();
                // The cache is refreshed before the enabled list is built, because
                // GetEnabledContactFolderList resolves stored paths against this cache.
                OutlookHelper.RefreshContactFolderList(serviceProvider);
                List<ContactFolder> contactFolderList = OutlookHelper.GetContactFolderList();
                List<ContactFolder> enabledContactFolderList = OutlookHelper.GetEnabledContactFolderList();
                contactFolderListBox.Items.Clear();
                //enabledContactFolderList are first loaded since the user may have stablished a explicit lookup sequence order which must be maintained:
                foreach (ContactFolder folder in enabledContactFolderList)
                {
                    contactFolderListBox.Items.Add(folder.Path, true);
                }
                //All remaining contactFolderList items are now loaded as disabled:
                foreach (ContactFolder folder in contactFolderList)
                {
                    // Contains compares references. It works here because the enabled list holds
                    // the same cached instances as contactFolderList.
                    if (!enabledContactFolderList.Contains(folder))
                    {
                        contactFolderListBox.Items.Add(folder.Path, false);
                    }
                }
                if (contactFolderListBox.Items.Count > 0)
                {
                    // Selecting the first item raises SelectedIndexChanged, which sets the move
                    // button states.
                    contactFolderListBox.SelectedIndex = 0;
                }
                notifyControlChanged();
            }
            catch (Exception ex)
            {
                // Any failure, including a remote error or a bad count value, leaves the list box
                // unchanged and shows the message with the exception text.
                MessageBox.Show(string.Format(LocalizedResourceManager.GetString("DotNetScript", "OutlookPluginConfigurationControl.MessageBox.Error.GettingContactFolderList"), ex.Message), "BRIVOLIA Outlook Plug-in", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }
        #endregion
    }
}
