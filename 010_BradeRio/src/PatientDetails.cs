/*
 * Builds a flattened snapshot of a patient's body measurements, smoking history, notes and
 * descriptive lists, copied from a Patient through the second constructor. Risk factors, groups
 * and symptoms are each stored as one string of descriptions joined with the separator, and the
 * list properties split them back on every read. BMI is computed from the stored height and weight
 * each time it is read, not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio;

public class PatientDetails : BaseModel
{
    internal const string Separator = "###";

    public PatientDetails()
    {
    }

    public PatientDetails(Patient patient)
    {
        // A null patient is rejected before any property is copied.
        if (patient == null) throw new ArgumentException("Patient can't be null");
        Weight = patient.Weight;
        Height = patient.Height;
        SmokingStatus = patient.SmokingStatus;
        CigarettesPerDay = patient.CigarettesPerDay;
        SmokerYears = patient.SmokerYears;
        SmokerMonths = patient.SmokerMonths;
        PacketYears = patient.PacketYears;
        // Descriptions are joined in the order the patient returns them, e.g. "A" and "B" become
        // "A###B"; no descriptions give an empty string.
        RiskFactors = string.Join(Separator, patient.GetRiskFactors().Select(rf => rf.Description));
        Groups = string.Join(Separator, patient.GetGroups().Select(g => g.Description));
        Symptoms = string.Join(Separator, patient.GetSymptoms().Select(s => s.Description));
        AdditionalNotes = patient.AdditionalNotes;
    }

    public string RiskFactors { get; set; }
    public string Groups { get; set; }
    public string Symptoms { get; set; }
    public PatientPosition Position { get; set; }
    public SmokingStatus SmokingStatus { get; set; }
    public int CigarettesPerDay { get; set; }
    public int SmokerYears { get; set; }
    public int SmokerMonths { get; set; }
    public double? PacketYears { get; set; }
    public double Height { get; set; }
    public double Weight { get; set; }
    public string AdditionalNotes { get; set; }
    public double Bmi => Utils.GetPatientBmi(Height, Weight);
    /// <summary>
    /// A null string yields null rather than an empty sequence, while RemoveEmptyEntries turns an
    /// empty string into an empty array.
    /// </summary>
    public IEnumerable<string> RiskFactorsList => RiskFactors?.Split(Separator, StringSplitOptions.RemoveEmptyEntries);

    public IEnumerable<string> GroupList => Groups?.Split(Separator, StringSplitOptions.RemoveEmptyEntries);

    public IEnumerable<string> SymptomsList => Symptoms?.Split(Separator, StringSplitOptions.RemoveEmptyEntries);
}
