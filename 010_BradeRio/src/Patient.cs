/*
 * Holds a patient's identity, contact, body and smoking data as settable properties. The argument
 * constructor fills date of birth, gender, height, weight, ethnicity and optional names;
 * everything else keeps its default. Bmi and Age are not stored: they are recomputed on every
 * read, Bmi through Utils from Height and Weight, and Age from DateOfBirth and the current clock.
 * The related collections start as empty lists, so a new patient has no null collection until one
 * is assigned null.
 */
using System;
using System.Collections.Generic;
using BradeRio.Models.Base;

namespace BradeRio;

/// <summary>
/// A patient with demographics, anthropometrics and smoking history
/// </summary>
[Serializable]
public class Patient : BaseInteroperableModel
{
    public Patient()
    {
    }

    public Patient(DateTime dateOfBirth, GenderCode gender, double height, double weight, EthnicCode ethnicity, string firstName = null, string lastName = null)
    {
        DateOfBirth = dateOfBirth;
        Gender = gender;
        Height = height;
        Weight = weight;
        Ethnicity = ethnicity;
        FirstName = firstName;
        LastName = lastName;
    }

    public string Code { get; set; }
    public string CodIdFromDevice { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public DateTime DateOfBirth { get; set; }
    public GenderCode Gender { get; set; }
    public EthnicCode Ethnicity { get; set; }
    public double Height { get; set; }
    public double Weight { get; set; }
    public string BirthPlace { get; set; }
    public string Address { get; set; }
    public string EmailAddress { get; set; }
    public string PhoneNumber { get; set; }
    public string Company { get; set; }
    public string HealthCareProvider { get; set; }
    public string StudyID { get; set; }
    public string AdditionalNotes { get; set; }
    /// <summary>
    /// session id the EMR (Dortario) gave with the patient; not stored
    /// </summary>
    [System.ComponentModel.DataAnnotations.Schema.NotMapped]
    public string EMRSessionId { get; set; }
    public DateTime? NextSessionScheduledAt { get; set; }
    public OriginType OriginType { get; set; }
    public bool IsFakePatient { get; set; }

    public SmokingStatus SmokingStatus { get; set; }
    public SmokeType? SmokeType { get; set; }
    public DateTime? SmokingBeginDate { get; set; }
    public DateTime? SmokingEndDate { get; set; }
    public int CigarettesPerDay { get; set; }
    public int SmokerYears { get; set; }
    public int SmokerMonths { get; set; }
    public double? PacketYears { get; set; }

    public double Bmi => Utils.GetPatientBmi(Height, Weight);

    /// <summary>
    /// age in years today
    /// </summary>
    public double Age => CalculateAge(DateTime.Now);

    /// <summary>
    /// age in years, with decimals, at the given date
    /// </summary>
    public double CalculateAge(DateTime atDate)
    {
        // Dividing by 365.25 averages in leap days: 3653 days gives 3653 / 365.25 ≈ 10.0014 years.
        // A date before birth gives a negative age.
        return (atDate - DateOfBirth).TotalDays / 365.25;
    }

    /// <summary>
    /// These navigation lists are virtual so a lazy-loading proxy can override them.
    /// </summary>
    public virtual List<Session> Sessions { get; set; } = new List<Session>();
    public virtual List<PatientGroup> PatientGroup { get; set; } = new List<PatientGroup>();
    public virtual List<PatientRiskFactor> PatientRiskFactor { get; set; } = new List<PatientRiskFactor>();
    public virtual List<PatientSymptom> PatientSymptom { get; set; } = new List<PatientSymptom>();
    public virtual List<WorklistPatients> Worklists { get; set; } = new List<WorklistPatients>();
}
