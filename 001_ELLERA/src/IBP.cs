namespace ELLERA
{
    using System.Runtime.InteropServices;
    using CalroFen.Data;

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
