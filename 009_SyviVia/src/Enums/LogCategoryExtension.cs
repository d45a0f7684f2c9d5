/*
 * Turns an optional log action into its localized message text, returning an empty string when no
 * action is set.
 */
using SyviVia.Properties;
using System.Text;

namespace SyviVia.Enums
{
    public static class LogCategoryExtension
    {
        public static string GetLogMessage(this LogAction? action)
        {
            if (!action.HasValue)
                return string.Empty;

            return LogActionResources.ResourceManager.GetString(action.ToString());
        }
    }
}
