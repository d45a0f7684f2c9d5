/*
 * Maps a trial type to the device capability needed to run it live and to the session type it
 * belongs to. Only FVC, VC, MVV and Oximetry are mapped. Any other code throws ArgumentException,
 * so callers must pass one of these four.
 */
using System;

namespace BradeRio
{
    public static class TrialTypeExtension
    {
        /// <summary>
        /// Each of the four supported trial types has its own real-time capability.
        /// </summary>
        public static DeviceCapability GetRealTimeTestCapability(this TrialTypeCode trialType)
        {
            switch (trialType)
            {
                case TrialTypeCode.FVC:
                    return DeviceCapability.RealTimeFvcTest;
                case TrialTypeCode.VC:
                    return DeviceCapability.RealTimeVcTest;
                case TrialTypeCode.MVV:
                    return DeviceCapability.RealTimeMvvTest;
                case TrialTypeCode.Oximetry:
                    return DeviceCapability.RealTimeOximetryTest;
                default:
                    throw new ArgumentException("Wrong parameters for GetRealTimeTestCapability extension");
            }
        }

        /// <summary>
        /// FVC, VC and MVV all map to a spirometry session, and Oximetry maps to an oximetry
        /// session.
        /// </summary>
        public static SessionType GetSessionType(this TrialTypeCode trialType)
        {
            switch (trialType)
            {
                case TrialTypeCode.FVC:
                case TrialTypeCode.VC:
                case TrialTypeCode.MVV: return SessionType.Spirometry;
                case TrialTypeCode.Oximetry: return SessionType.Oximetry;
                default:
                    throw new ArgumentException("Wrong parameters for GetSessionType extension");
            }
        }
    }
}
