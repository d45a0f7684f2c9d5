/*
 * Defines the user roles and resolves a localized display name for each one.
 */
using SyviVia.Properties;

namespace SyviVia.Enums
{
    public enum UserType
    {
        User = 1,
        Admin = 2,
        Kinesiologist = 3
    }

    // Permits getting internationalization for the enums
    public static class UserTypeExtensions
    {
        public static string ToCustomString(this UserType userType)
        {
            // For example, Admin is looked up under the resource key UserType_Admin.
            return EnumsResources.ResourceManager.GetString($"UserType_{userType.ToString()}");
        }
    }
}
