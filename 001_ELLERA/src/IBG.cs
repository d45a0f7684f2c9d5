/*
 * Extends the common test contract with a Bsl reading and its BslType.
 */
namespace ELLERA
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IBG : ITest
    {
        BslType BslType { get; set; }

        string Bsl { get; set; }
    }
}
