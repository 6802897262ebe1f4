/*
 * Exposes the plug-in's images as bitmaps read from streams embedded in the assembly; each
 * property read builds a new Bitmap.
 */
using System.Drawing;

namespace MicrosoftOutlookPlugin.Properties
{
    /// <summary>
    /// The plug-in's images, embedded from the Resources folder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Refresh
        {
            get { return load("Refresh.png"); }
        }

        internal static Bitmap Information
        {
            get { return load("Information.png"); }
        }

        internal static Bitmap MoveUp
        {
            get { return load("MoveUp.png"); }
        }

        internal static Bitmap MoveDown
        {
            get { return load("MoveDown.png"); }
        }

        internal static Bitmap OutlookPlugin
        {
            get { return load("OutlookPlugin.png"); }
        }

        private static Bitmap load(string name)
        {
            // GetManifestResourceStream returns null for a name that matches no embedded resource
            // exactly, and the Bitmap constructor then throws.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(name));
        }
    }
}
