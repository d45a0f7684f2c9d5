/*
 * Defines the SMART on FHIR scopes a caller can request and maps each one to the scope token sent
 * to the server; SmartAuthenticator joins the mapped tokens with spaces.
 */
namespace LandaBex.Enums
{
    public enum SmartScope
    {
        LAUNCH,
        LAUNCH_PATIENT,
        PROFILE,
        OPEN_ID,
        ONLINE_ACCESS,
        USER_ANY,
        PATIENT_READ,
        OBSERVATION_READ
    }

    internal static class SmartScopeExtension
    {
        /// <summary>
        /// A value outside the listed cases, such as a cast integer, gives null, which string.Join
        /// writes as an empty piece between spaces.
        /// </summary>
        internal static string? ToScopeString(this SmartScope scope)
        {
            switch (scope)
            {
                case SmartScope.LAUNCH: return "launch";
                case SmartScope.LAUNCH_PATIENT: return "launch/patient";
                case SmartScope.PROFILE: return "profile";
                case SmartScope.ONLINE_ACCESS: return "online_access";
                case SmartScope.OPEN_ID: return "openid";
                case SmartScope.USER_ANY: return "user/*.*";
                case SmartScope.PATIENT_READ: return "user/Patient.read";
                case SmartScope.OBSERVATION_READ: return "user/Observation.read";
                default: return null;
            }
        }
    }
}
