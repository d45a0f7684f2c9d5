/*
 * Extends the common test contract with pre and post PEFR, FEV1 and FVC readings plus
 * O2Saturation, all kept as strings.
 */
namespace ELLERA
{
    using System.Runtime.InteropServices;
    
    [ComVisible(true)]
    public interface ISpiro : ITest
    {
        string PEFR { get; set; }
        string FEV1 { get; set; }
        string FVC { get; set; }
        string PEFRPost { get; set; }
        string FEV1Post { get; set; }
        string FVCPost { get; set; }
        string O2Saturation { get; set; }
    }
}
