/*
 * View model for a new-patient popup that keeps the birth date as separate day, month and year
 * parts, weight and height in either metric or feet-and-inches form, and gender and ethnicity
 * choices. Every change to weight, height, feet or inches recomputes BMI through the base class's
 * SetBmi. Confirm runs SavePatient, which converts sizes to metric, rebuilds the birth date from
 * its parts, validates, saves a new Patient with a log entry and stores its ID, then closes the
 * popup only on success.
 */
using System;
using BradeRio;
using SyviVia.Enums;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Properties;
using DrataRa.Views;

namespace DrataRa.ViewModels.PatientList
{
    public class NewPatientUpsertViewModel : PatientUpsertViewModel
    {
        private string dayOfBirth = "01";
        private string monthOfBirth = "01";
        private int yearOfBirth = 2000;
        private DateTime dateOfBirth;
        private double _weight;
        private double inches;
        private double _height;
        private double feets;
        private EnumObject<GenderCode> gender;
        private EnumObject<EthnicCode> ethnicity;

        public NewPatientUpsertViewModel(IPatientUnitOfWork patientUnitOfWork, IGroupUnitOfWork groupsUnitOfWork, ISymptomUnitOfWork symptomUnitOfWork, IRiskFactorsUnitOfWork riskFactorUnitOfWork, IValneviaMessageBox valneviaMessageBox) : base(patientUnitOfWork, groupsUnitOfWork, symptomUnitOfWork, riskFactorUnitOfWork, valneviaMessageBox, true)
        {
            // Under ATS 2021 with the GLI race-neutral provider, ethnicity is preset to the first
            // entry of EthnicCodes.
            if (_atsStandard == AtsStandard.ATS_2021 && _primaryPredictedProvider == PredictedValuesProvider.GLI_Race_Neutral)
            {
                Ethnicity = EthnicCodes.First();
            }
        }

        public string DayOfBirth
        {
            get => dayOfBirth;
            set
            {
                if (dayOfBirth != value)
                {
                    ChangeProperty(ref dayOfBirth, value);
                }
            }
        }

        public string MonthOfBirth
        {
            get => monthOfBirth;
            set
            {
                if (monthOfBirth != value)
                {
                    ChangeProperty(ref monthOfBirth, value);
                }
            }
        }

        public int YearOfBirth
        {
            get => yearOfBirth;
            set
            {
                if (yearOfBirth != value)
                {
                    ChangeProperty(ref yearOfBirth, value);
                }
            }
        }

        public DateTime DateOfBirth
        {
            get => dateOfBirth;
            set
            {
                if (dateOfBirth != value)
                {
                    // The day and month parts are kept zero-padded, so 7 March 2000 yields "07",
                    // "03" and 2000.
                    ChangeProperty(ref dateOfBirth, value);
                    DayOfBirth = value.Day.ToString("00");
                    MonthOfBirth = value.Month.ToString("00");
                    YearOfBirth = value.Year;
                }
            }
        }

        public double Weight
        {
            get => _weight;
            set
            {
                if (_weight != value)
                {
                    // Math.Floor keeps one decimal by rounding down, so 72.38 becomes 72.3, while
                    // -1.25 becomes -1.3, not -1.2.
                    value = Math.Floor(value * 10) / 10;
                    ChangeProperty(ref _weight, value);
                    // SetBmi reads the properties after ChangeProperty, so it sees the truncated
                    // new value.
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public double Inches
        {
            get => inches;
            set
            {
                if (inches != value)
                {
                    ChangeProperty(ref inches, value);
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public double Height
        {
            get => _height;
            set
            {
                if (_height != value)
                {
                    value = Math.Floor(value * 10) / 10;
                    ChangeProperty(ref _height, value);
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public double Feet
        {
            get => feets;
            set
            {
                if (feets != value)
                {
                    ChangeProperty(ref feets, value);
                    SetBmi(Height, Weight, Feet, Inches);
                }
            }
        }

        public EnumObject<GenderCode> Gender
        {
            get => gender;
            set
            {
                if (gender != value)
                {
                    ChangeProperty(ref gender, value);
                }
            }
        }

        public EnumObject<EthnicCode> Ethnicity
        {
            get => ethnicity;
            set
            {
                if (ethnicity != value)
                {
                    // The warning is shown only outside the ATS 2021 and GLI race-neutral setup,
                    // and the NotSpecified choice is still stored afterwards.
                    if (_atsStandard != AtsStandard.ATS_2021 && _primaryPredictedProvider != PredictedValuesProvider.GLI_Race_Neutral && value.EnumElement == EthnicCode.NotSpecified)
                    {
                        _valneviaMessageBox.ShowModal(AppResources2.YouDidNotSpecifyEthnicGroup);
                    }
                    ChangeProperty(ref ethnicity, value);
                }
            }
        }

        /// <summary>
        /// Each read of the property builds a new command instance.
        /// </summary>
        public SimpleCommand ConfirmCommand => new SimpleCommand(Confirm);

        public SimpleCommand CancelCommand => new SimpleCommand(() => { ClosePopup(false); });

        /// <summary>
        /// Runs as async void from the command, so any exception escaping SavePatient is not
        /// returned to a caller.
        /// </summary>
        private async void Confirm()
        {
            if (await SavePatient())
            {
                // The popup is closed with true only when the save succeeded; a failed save leaves
                // it open.
                ClosePopup(true);
            }

            // The shared instance is cleared whether or not the save succeeded.
            TestListUserControl.Instance = null;
        }

        private async Task<bool> SavePatient()
        {
            (double, double) newVal = ConvertToMetricUnit(Height, Weight, Feet, Inches);

            // ConvertToMetricUnit returns height first and weight second.
            double heightCm = newVal.Item1;

            double weightKg = newVal.Item2;

            if (DateOfBirth.Date >= DateTime.MinValue)
            {
                try
                {
                    // A part that fails to parse becomes 0, which makes the DateTime constructor
                    // throw.
                    int.TryParse(DayOfBirth, out int day);
                    int.TryParse(MonthOfBirth, out int month);
                    // Assigning through the setter also rewrites the day and month parts in their
                    // padded form.
                    DateOfBirth = new DateTime(YearOfBirth, month, day);
                }
                catch
                {
                    // Invalid dates such as day 31 in month 02 land here; the field is set
                    // directly, so the day, month and year parts keep what the user typed.
                    dateOfBirth = DateTime.MinValue;
                }
            }

            // Nothing is saved unless CheckPatientData accepts the birth date, gender and
            // ethnicity.
            if (CheckPatientData(DateOfBirth, Gender, Ethnicity))
            {
                Patient patient = new Patient();
                GetPropertiesValue(patient, Gender, Ethnicity, DateOfBirth, weightKg, heightCm);
                // The log description gets the Weight and Height as entered, not the metric values
                // stored on the patient.
                string description = CreateLogDescription(Gender, Ethnicity, DateOfBirth, Weight, Height);
                var actionResult = await _patientUnitOfWork.SavePatient(patient, true, LogAction.AddPatient, description);
                if (!actionResult.IsSuccessful)
                {
                    return false;
                }

                // The new entity ID from the save result is kept in the inherited ID.
                ID = actionResult.EntityId;
                return true;
            }

            return false;
        }
    }
}
