/*
 * Immutable event data carrying notes text and its session id, which may be null.
 */
using System;

namespace DrataRa.Models.EventArgs;

public class NotesChangedEventArgs
{
    public NotesChangedEventArgs(int? sessionId, string notes)
    {
        SessionId = sessionId;
        Notes = notes;
    }

    public int? SessionId { get; }

    public string Notes { get; }
}
