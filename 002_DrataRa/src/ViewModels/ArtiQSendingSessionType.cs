/*
 * Names what is sent to ArtiQ, with NotDefined as the zero default.
 */
namespace DrataRa.ViewModels
{
    public enum ArtiQSendingSessionType
    {
        NotDefined,
        Qcg,
        Interpretation,
        CompleteSession
    }
}
