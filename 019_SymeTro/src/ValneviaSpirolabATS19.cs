using BradeRio;

namespace SymeTro
{
    /// <summary>
    /// Spirolab III with graphic firmware (ATS 2019): record layout of the Spirolab Plus.
    /// </summary>
    internal class ValneviaSpirolabATS19 : VALNEVIASpirolabPlus
    {
        public ValneviaSpirolabATS19(DeviceInfo currDevice, CommunicationType communicationType)
            : base(currDevice, communicationType)
        {
        }
    }
}
