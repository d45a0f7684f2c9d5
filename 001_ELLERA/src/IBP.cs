/*
 * Extends the common test contract with sitting, standing and lying pressure readings, plus a
 * pulse and its type.
 */
namespace ELLERA
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IBP : ITest
    {
        IBloodPressure Sitting { get; set; }

        IBloodPressure Standing { get; set; }

        IBloodPressure Lying { get; set; }

        string Pulse { get; set; }

        PulseType PulseType { get; set; }
    }
}
