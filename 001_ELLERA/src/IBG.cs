namespace ELLERA
{
    using System.Runtime.InteropServices;
    using CalroFen.Data;

    [ComVisible(true)]
    public interface IBG : ITest
    {
        BslType BslType { get; set; }

        string Bsl { get; set; }
    }
}
