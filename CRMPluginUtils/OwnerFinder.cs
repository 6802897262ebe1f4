using System;

namespace CRMPluginUtils
{
    /// <summary>
    /// Finds the owner of the current process, whose id ends the pipe names.
    /// </summary>
    public static class OwnerFinder
    {
        /// <summary>
        /// Returns the user name of the current process's owner.
        /// </summary>
        public static string GetCurrentProcessOwnerId()
        {
            return Environment.UserName;
        }
    }
}
