/*
 * Lists the outcomes of checking a computer: accepted, blacklisted, or too many installations.
 */
namespace DrataRa.Interfaces.UnitsOfWork.Net.Enum
{
    public enum IsPcAcceptableResult
    {
        PcAccepted,
        PcInBlackList,
        TooManyInstallations
    }
}
