using BradeRio;

namespace SymeTro
{
    /// <summary>
    /// Spirolab III (ATS 2019) family: record layout of the Spirolab Plus.
    /// </summary>
    internal class ValneviaAts2019DeviceFamily : VALNEVIASpirolabPlus
    {
        public ValneviaAts2019DeviceFamily(DeviceInfo currDevice, CommunicationType communicationType)
            : base(currDevice, communicationType)
        {
        }
    }
}
