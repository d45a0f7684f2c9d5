/*
 * Returns the localized display text for a paper size, read from the resource key PaperSize_ plus
 * its name.
 */
using SyviVia.Enums;
using SyviVia.Properties;
using BradeRio;
using System.Text;

namespace SyviVia.Extensions
{
    public static class PaperSizeExtension
    {
        public static string ToCustomString(this PaperSize paperSize)
        {
            return EnumsResources.ResourceManager.GetString($"PaperSize_{paperSize.ToString()}");
        }
    }
}
