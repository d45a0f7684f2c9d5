/*
 * Names the kinds of result an operation can have, including a firmware-update case.
 */
namespace DrataRa.ViewModels
{
    public enum OutcomeType
    {
        CANCELLED,
        SUCCESS,
        FAILURE,
        ATTENTION,
        FIRMWARE_UPDATE
    }
}
