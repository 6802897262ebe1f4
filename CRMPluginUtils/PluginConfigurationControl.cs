using System;
using System.Drawing;
using System.Windows.Forms;

namespace CRMPluginUtils
{
    /// <summary>
    /// Base of a plug-in's page in the phone client's plug-in settings dialog.
    /// </summary>
    public abstract class PluginConfigurationControl : UserControl
    {
        private bool notificationsEnabled = true;

        /// <summary>
        /// Raised when the user changes a setting, so the dialog can enable its buttons.
        /// </summary>
        public event EventHandler ControlChanged;

        public abstract Image GetPluginIcon();

        public abstract string GetPluginName();

        public abstract void LoadConfiguration();

        public abstract void Save();

        protected void notifyControlChanged()
        {
            if (notificationsEnabled)
                ControlChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void disableNotifications()
        {
            notificationsEnabled = false;
        }

        protected void enableNotifications()
        {
            notificationsEnabled = true;
        }
    }
}
