/*
 * Event data for the end of an export: each constructor fills a different subset (phases alone,
 * phases with errors, or only a fatal exception), leaving the rest at defaults.
 */
using ZalvaZa.Services;
using System;
using System.Collections.Generic;

namespace DrataRa.Models.EventArgs;

public class ExportProcessEndEventArgs : System.EventArgs
{
    public Exception FatalError { get; set; }

    public List<MellaLoringException> Errors { get; set; }

    public ExecutionPhases ExportingPhases { get; set; }

    public ExportProcessEndEventArgs(ExecutionPhases phases)
    {
        ExportingPhases = phases;
    }

    public ExportProcessEndEventArgs(List<MellaLoringException> errors, ExecutionPhases phases)
    {
        Errors = errors;
        ExportingPhases = phases;
    }

    /// <summary>
    /// The fatal path sets neither phases nor the error list.
    /// </summary>
    public ExportProcessEndEventArgs(Exception fatal)
    {
        FatalError = fatal;
    }
}
