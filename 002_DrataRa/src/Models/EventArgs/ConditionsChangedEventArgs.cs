/*
 * Immutable event data carrying new conditions text and its session id, which may be null.
 */
namespace DrataRa.Models.EventArgs;

public class ConditionsChangedEventArgs
{
    public ConditionsChangedEventArgs(int? sessionId, string conditions)
    {
        SessionId = sessionId;
        Conditions = conditions;
    }

    public int? SessionId { get; }

    public string Conditions { get; }
}
