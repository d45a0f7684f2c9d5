/*
 * Turns a patient record into display strings for a patient header: a capitalized full name,
 * whole-year age, height and weight in metric or imperial units according to CultureConfiguration,
 * and gender and smoking-status text. Both constructors feed InitializeValues, which also
 * subscribes the instance to PatientInfoUpdated. On that event OnEventChanged refreshes only
 * weight and height, and OnViewUnloaded removes the subscription.
 */
using SymeTro.Utility;
using System;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper;
using DrataRa.Helpers;
using DrataRa.Properties;
using DrataRa.Services;

namespace DrataRa.ViewModels.Elements;

public class PatientInfoViewModel : DesertViewModel
{
	public PatientInfoViewModel(Patient patient)
	{
		InitializeValues(patient.FirstName, patient.LastName, patient.Age, patient.Height, patient.Weight, patient.Gender, patient.SmokingStatus, patient.CigarettesPerDay, patient.Id, patient.DateOfBirth, patient.Code, patient.SmokerYears, patient.SmokerMonths, patient.PacketYears, patient.NextSessionScheduledAt, patient.Company);
	}

	/// <summary>
	/// Session-time view: age is computed at sessionDate, and height, weight, smoking status and
	/// cigarettes per day come from patientDetails, while every other value still comes from
	/// patient.
	/// </summary>
	public PatientInfoViewModel(Patient patient, PatientDetails patientDetails, DateTime sessionDate)
	{
		InitializeValues(patient.FirstName, patient.LastName, patient.CalculateAge(sessionDate), patientDetails.Height, patientDetails.Weight, patient.Gender, patientDetails.SmokingStatus, patientDetails.CigarettesPerDay, patient.Id, patient.DateOfBirth, patient.Code, patient.SmokerYears, patient.SmokerMonths, patient.PacketYears, patient.NextSessionScheduledAt, patient.Company);
	}

	private void InitializeValues(string firstName, string lastName, double age, double heightCm, double weightKg, GenderCode gender, SmokingStatus smokingStatus, int cigarettesPerDay, int id, DateTime dateOfBirth, string code, int smokerYears, int smokerMonths, double? packetYears, DateTime? nextSessionScheduledAt, string company)
	{
		// Each space-separated word of the last name, then of the first name, is passed through
		// Capitalize and followed by a space, and the final Trim drops the trailing space, so the
		// last-name words come before the first-name words.
		CompleteName = string.Empty;
		lastName.Split(' ').ForEach(delegate(string name)
		{
			CompleteName = CompleteName + name.Capitalize() + " ";
		});
		firstName.Split(' ').ForEach(delegate(string name)
		{
			CompleteName = CompleteName + name.Capitalize() + " ";
		});
		CompleteName = CompleteName.Trim();
		// Unlike CompleteName, this keeps the names exactly as they were passed in, with no
		// capitalization.
		CompleteNameAsInDatabase = lastName + " " + firstName;
		Company = company;
		// The cast truncates rather than rounds, so an age of 42.9 is shown as "42".
		YearsOld = ((int)age).ToString();
		if (CultureConfiguration.IsMetric)
		{
			// Rounded to one decimal, so 172.46 becomes 172.5 followed by the centimetre
			// abbreviation.
			HeightCm = Math.Round(heightCm, 1) + " " + AppResources.Centimeters_short;
		}
		else
		{
			// Element 0 of the converted length is shown as feet and element 1 as inches.
			int feet = MeasurementUnitConverter.MetricToImperial_Length(heightCm)[0];
			int inches = MeasurementUnitConverter.MetricToImperial_Length(heightCm)[1];
			HeightCm = $"{feet} {AppResources.Feet_Short} {inches} {AppResources.Inches_Short}";
		}
		if (CultureConfiguration.IsMetric)
		{
			WeightKg = Math.Round(weightKg, 1) + " " + AppResources.Kilos_short;
		}
		else
		{
			WeightKg = Math.Round(MeasurementUnitConverter.KgtoPound(weightKg), 1) + " " + AppResources.Pound_Short;
		}
		Gender = gender.ToCustomString();
		SmokingStatus = smokingStatus.ToCustomString();
		// Only smokers and former smokers get " PA " plus pack-years. A stored packetYears value
		// is used when present; otherwise the figure is computed from cigarettes per day and the
		// smoking years and months.
		if (smokingStatus == BradeRio.SmokingStatus.Smoker || smokingStatus == BradeRio.SmokingStatus.Former_Smoker)
		{
			SmokingStatus = SmokingStatus + " PA " + (packetYears.HasValue ? packetYears.ToString() : PatientService.PackYearToStr(cigarettesPerDay, smokerYears, smokerMonths));
		}
		Id = id;
		DateOfBirth = dateOfBirth;
		Code = code;
		NameIntitials = PatientService.GetInitials(lastName, firstName);
		NextSessionScheduledAt = nextSessionScheduledAt;
		HasNextSessionScheduled = nextSessionScheduledAt.HasValue;
		// The subscription stays active until OnViewUnloaded removes it.
		AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PatientInfoUpdated, this);
	}

	/// <summary>
	/// These are plain auto-properties that raise no change notification, so after construction a
	/// bound view only sees the two values that OnEventChanged re-announces.
	/// </summary>
	public int Id { get; set; }

	public string CompleteName { get; set; }

	public string CompleteNameAsInDatabase { get; set; }

	public string YearsOld { get; set; }

	public string HeightCm { get; set; }

	public string WeightKg { get; set; }

	public string Gender { get; set; }

	public string SmokingStatus { get; set; }

	public DateTime DateOfBirth { get; set; }

	public string Code { get; set; }

	public string NameIntitials { get; set; }

	public DateTime? NextSessionScheduledAt { get; set; }

	public bool HasNextSessionScheduled { get; set; }

	public string Company { get; set; }

	public override void OnViewUnloaded()
	{
		AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.PatientInfoUpdated, this);
	}

	/// <summary>
	/// Rebuilds weight and height from SelectedPatientUtility.CurrentSelectedPatient, not from the
	/// values passed at construction, using the same unit rules as InitializeValues. The explicit
	/// NotifyPropertyChanged calls are needed because these properties do not raise notification
	/// themselves.
	/// </summary>
	public override void OnEventChanged(DesertEvent appEvent, object parameter)
	{
		base.OnEventChanged(appEvent, parameter);
		if (appEvent == DesertEvent.PatientInfoUpdated)
		{
			if (CultureConfiguration.IsMetric)
			{
				WeightKg = Math.Round(SelectedPatientUtility.CurrentSelectedPatient.Weight, 1) + " " + AppResources.Kilos_short;
			}
			else
			{
				WeightKg = Math.Round(MeasurementUnitConverter.KgtoPound(SelectedPatientUtility.CurrentSelectedPatient.Weight), 1) + " " + AppResources.Pound_Short;
			}
			if (CultureConfiguration.IsMetric)
			{
				HeightCm = Math.Round(SelectedPatientUtility.CurrentSelectedPatient.Height, 1) + " " + AppResources.Centimeters_short;
			}
			else
			{
				int feet = MeasurementUnitConverter.MetricToImperial_Length(SelectedPatientUtility.CurrentSelectedPatient.Height)[0];
				int inches = MeasurementUnitConverter.MetricToImperial_Length(SelectedPatientUtility.CurrentSelectedPatient.Height)[1];
				HeightCm = $"{feet} {AppResources.Feet_Short} {inches} {AppResources.Inches_Short}";
			}
			NotifyPropertyChanged("WeightKg");
			NotifyPropertyChanged("HeightCm");
		}
	}
}
