/*
 * Pairs an imported Patient with an optional session date and time and with import notes. Patient
 * and date are get-only; the notes stay settable. The two-argument constructor keeps the default
 * empty ImportProcedureNotes, and the three-argument one replaces it with the given instance.
 */
using BradeRio;
using ZalvaZa.Models;
using System;

namespace ZalvaZa.Services;

public class XProtocolPatient
{
    public XProtocolPatient(Patient patient, DateTime? sessionDateAndTime)
    {
        Patient = patient;
        SessionDateAndTime = sessionDateAndTime;
    }

    public XProtocolPatient(Patient patient, DateTime? sessionDateAndTime, ImportProcedureNotes importProcedureNotes)
        : this(patient, sessionDateAndTime)
    {
        ImportProcedureNotes = importProcedureNotes;
    }

    public Patient Patient { get; }
    public DateTime? SessionDateAndTime { get; }

    public ImportProcedureNotes ImportProcedureNotes { get; set; } = new ImportProcedureNotes();
}
