using System;
using System.Text;

namespace CRMPluginUtils
{
    /// <summary>
    /// Describes exceptions for the logs.
    /// </summary>
    public static class ErrorHelper
    {
        /// <summary>
        /// Returns the type and message of the exception and of each of its inner exceptions.
        /// </summary>
        public static string GetErrorDescription(Exception exception)
        {
            StringBuilder description = new StringBuilder();
            for (Exception ex = exception; ex != null; ex = ex.InnerException)
            {
                if (description.Length > 0)
                    description.Append(" ---> ");
                description.Append(ex.GetType().FullName + ": " + ex.Message);
            }
            return description.ToString();
        }
    }
}
