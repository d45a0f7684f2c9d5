/*
 * Abstract base of a patient's test session. The constructor sets SessionType from the runtime
 * type, and the patient constructor copies the patient's id alongside the reference. Trials is
 * never null, because assigning null stores an empty list. AddTrial links the trial back to this
 * session. The GetUndeletedTrials overloads return new filtered lists, so changing them leaves
 * Trials unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio.Models.Base;

namespace BradeRio;

/// <summary>
/// A test session of a patient: the base of <see cref="SessionSpiro" /> and <see cref="SessionOxi" />
/// </summary>
[Serializable]
public abstract class Session : BaseInteroperableModel
{
    private List<Trial> _trials = new List<Trial>();

    protected Session()
    {
        // The runtime type is already known in a base constructor: SessionOxi gets Oximetry, and
        // every other subclass gets Spirometry.
        SessionType = this is SessionOxi ? SessionType.Oximetry : SessionType.Spirometry;
    }

    protected Session(Patient patient, DateTime date) : this()
    {
        Patient = patient;
        // A null patient leaves PatientId null.
        PatientId = patient?.Id;
        DateAndTime = date;
    }

    public int? PatientId { get; set; }
    public virtual Patient Patient { get; set; }

    public int? PatientDetailsId { get; set; }
    public virtual PatientDetails PatientDetails { get; set; }

    public DateTime DateAndTime { get; set; }
    public SessionType SessionType { get; set; }
    public SessionStatus Status { get; set; }

    public string Technician { get; set; }
    public string TechnicianComment { get; set; }
    public string Doctor { get; set; }
    public string MedicalReport { get; set; }
    public string TestConditions { get; set; }
    public double BarometricPressureMmhg { get; set; }

    public int? DoctorSignatureId { get; set; }
    public virtual Signature DoctorSignature { get; set; }

    public int? TechnicianSignatureId { get; set; }
    public virtual Signature TechnicianSignature { get; set; }

    public virtual List<Trial> Trials
    {
        get => _trials;
        set => _trials = value ?? new List<Trial>();
    }

    public void AddTrial(Trial trial)
    {
        // The back-reference is set before adding; there is no duplicate check, so adding the same
        // trial twice lists it twice.
        trial.Session = this;
        Trials.Add(trial);
    }

    public List<Trial> GetUndeletedTrials()
    {
        return Trials.Where(t => !t.Deleted).ToList();
    }

    public IReadOnlyCollection<T> GetUndeletedTrials<T>() where T : Trial
    {
        // Only trials of runtime type T or a subtype of it are kept, and deleted ones are dropped.
        return Trials.OfType<T>().Where(t => !t.Deleted).ToList();
    }
}
