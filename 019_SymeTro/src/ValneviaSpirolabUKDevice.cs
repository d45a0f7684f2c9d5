using BradeRio;

namespace SymeTro
{
    /// <summary>
    /// Spirolab UK: record layout of the Spirolab family.
    /// </summary>
    internal class ValneviaSpirolabUKDevice : ValneviaSpirolabFamily
    {
        public ValneviaSpirolabUKDevice(DeviceInfo currDevice, CommunicationType communicationType)
            : base(currDevice, communicationType)
        {
        }
    }
}
