/*
 * Names filters for FVC and VC pre and post tests and for oximetry.
 */
namespace SyviVia.Enums
{
    public enum FilterName
    {
        FVCPre = 0,
        FVCPost = 1,
        VCPre = 2,
        VCPost = 3,
        Oximetry = 4
    }
}
