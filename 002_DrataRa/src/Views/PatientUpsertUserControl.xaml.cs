/*
 * Builds the new-or-edit patient form and validates its fields when the view model raises
 * OnCheckValidationError. The view model is chosen by whether a patient id is given. Validation
 * appends localized messages to the list the view model passes in, reading the text boxes of the
 * nested general-info control directly. Height and weight are checked in metric or imperial form
 * according to CultureConfiguration.IsMetric, and imperial input is converted before the same
 * range checks. Two scroll handlers react to the risk-and-symptom panel opening or the smoking
 * status changing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Input;
using DrataRa.Helpers;
using DrataRa.Properties;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Views;

/// <summary>
///     Interaction logic for PatientUpsertUserControl.xaml
/// </summary>
public partial class PatientUpsertUserControl
{
    private PatientUpsertViewModel ViewModel;

    /// <summary>
    /// An id of 0 means a new patient. Any other id loads that patient through Initialize before
    /// the view model becomes the DataContext. The work-list flag is passed on only for new
    /// patients.
    /// </summary>
    public PatientUpsertUserControl(int patientId = 0, bool isCalledFromWorkListManager = false)
    {
        InitializeComponent();

        if (patientId == 0)
        {
            ViewModel = DrataRaDependencyInjector.Instance.Resolve<NewPatientUpsertViewModel>();
            ViewModel.IsCalledFromWorkListManager = isCalledFromWorkListManager;
            txtHeader.Text = AppResources.NewPatient;
        }
        else
        {
            ViewModel = DrataRaDependencyInjector.Instance.Resolve<EditPatientUpsertViewModel>();
            (ViewModel as EditPatientUpsertViewModel).Initialize(patientId);
            (ViewModel as EditPatientUpsertViewModel).OnCheckValidationError += CheckValidationErrors;
            txtHeader.Text = AppResources.EditPatient;
        }

        DataContext = ViewModel;

        ViewModel.OnCheckValidationError += CheckValidationErrors;

        GenericListViewUserControl.DataContext = ViewModel.GenericListViewModel;

        patientGeneralInfo.OnSmokerStatusChanged += PatientGeneralInfo_OnSmokerStatusChanged;

        generalScrollViewer.ScrollToTop();
    }

    /// <summary>
    /// Scrolls to the bottom only while the risk panel is collapsed; when it is open, the scroll
    /// position is left alone.
    /// </summary>
    void PatientGeneralInfo_OnSmokerStatusChanged()
    {
        if (localPatientRiskAndFactorUserControl.Visibility != System.Windows.Visibility.Visible)
        {
            generalScrollViewer.ScrollToBottom();
        }
    }

    /// <summary>
    /// Toggles the risk-and-symptom panel and scrolls to the bottom only when the panel has just
    /// been opened.
    /// </summary>
    private void accordionRiskAndSymptom_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        localPatientRiskAndFactorUserControl.Visibility = localPatientRiskAndFactorUserControl.Visibility == System.Windows.Visibility.Visible ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;

        if (localPatientRiskAndFactorUserControl.Visibility == System.Windows.Visibility.Visible)
        {
            generalScrollViewer.ScrollToBottom();
        }
    }

    /// <summary>
    /// Appends one message per failed check and returns nothing. The checks run independently,
    /// except that the smoking-years checks need a valid birth date.
    /// </summary>
    void CheckValidationErrors(List<string> errorList)
    {
        if (errorList == null) errorList = new List<string>();

        bool isMetric = CultureConfiguration.IsMetric;

        PatientGeneralInfoUserControl patientUpsert = this.patientGeneralInfo;

        //null and whitespaces validation
        if (string.IsNullOrEmpty(patientUpsert.txtFirstName.Text) || Validation.GetHasError(patientUpsert.txtFirstName))
            errorList.Add(AppResources.FirstNameMissing);

        if (string.IsNullOrEmpty(patientUpsert.txtLastName.Text) || Validation.GetHasError(patientUpsert.txtLastName))
            errorList.Add(AppResources.LastNameMissing);

        if (isMetric)
        {
            double antrWeightValue = MeasurementUnitConverter.GetStringToDouble(patientUpsert.txtWeight.Text.Trim(), 0);
            double antrHeightValue = MeasurementUnitConverter.GetStringToDouble(patientUpsert.txtHeightMetric.Text.Trim(), 0);

            // Height is missing when it has a binding error, is empty, or is exactly 0; otherwise
            // the parsed value must lie in 25 to 250.
            if (Validation.GetHasError(patientUpsert.txtHeightMetric) || string.IsNullOrEmpty(patientUpsert.txtHeightMetric.Text) || patientUpsert.txtHeightMetric.Text.Trim() == "0")
                errorList.Add(AppResources.HeightMissing);
            else if (!CorrectAntropometricValue(antrHeightValue, 25, 250))
                errorList.Add(AppResources.HeightOutOfRange);

            // Weight counts as missing only on a binding error or a literal 0; other text goes to
            // the 1 to 450 range check.
            if (Validation.GetHasError(patientUpsert.txtWeight) || patientUpsert.txtWeight.Text.Trim() == "0")
                errorList.Add(AppResources.PatientWeightMissing);
            else if (!CorrectAntropometricValue(antrWeightValue, 1, 450))
                errorList.Add(AppResources.WeightOutOfRange);
        }
        else
        {
            double antrWeightValue = GetWeightInKg(patientUpsert.txtWeight.Text.Trim());
            // Height is rebuilt from feet and inches and rounded before the same 25 to 250 check
            // used for metric input.
            double antrHeightValue = GetHeightInCm(patientUpsert.txtFoot.Text.Trim(), patientUpsert.txtInches.Text);

            // Feet must be present and non-zero, but inches may be 0; either box empty or in error
            // gives the same missing-height message.
            if (Validation.GetHasError(patientUpsert.txtFoot) || string.IsNullOrEmpty(patientUpsert.txtFoot.Text) || patientUpsert.txtFoot.Text.Trim() == "0")
                errorList.Add(AppResources.HeightMissing);
            else if (Validation.GetHasError(patientUpsert.txtInches) || string.IsNullOrEmpty(patientUpsert.txtInches.Text))
                errorList.Add(AppResources.HeightMissing);
            else if (!CorrectAntropometricValue(antrHeightValue, 25, 250))
                errorList.Add(AppResources.HeightOutOfRange);

            if (Validation.GetHasError(patientUpsert.txtWeight) || patientUpsert.txtWeight.Text.Trim() == "0")
                errorList.Add(AppResources.PatientWeightMissing);
            else if (!CorrectAntropometricValue(antrWeightValue, 1, 450))
                errorList.Add(AppResources.WeightOutOfRange);
        }

        //format errors
        if (Validation.GetHasError(patientUpsert.txtPhone))
            errorList.Add(AppResources.WrongPhoneFormat);

        if (Validation.GetHasError(patientUpsert.txtEmail))
            errorList.Add(AppResources.WrongEmailFormat);

        //birthday check:
        bool birthDateIncorrect = false;
        // A part that fails to parse is left at 0, and a year of 0 then also fails the range check
        // below.
        if (int.TryParse(patientUpsert.txtBirthDay.Text, out int day) == false)
            birthDateIncorrect = true;
        if (int.TryParse(patientUpsert.txtBirthMonth.Text, out int month) == false)
            birthDateIncorrect = true;
        if (int.TryParse(patientUpsert.txtBirthYear.Text, out int year) == false)
            birthDateIncorrect = true;

        // Accepted birth years run from 1900 up to the year before the current one, so a birth in
        // the current year is rejected.
        if (year < 1900 ||
            year >= DateTime.Now.Year)
            birthDateIncorrect = true;

        // Constructing the date rejects impossible combinations, such as day 31 in month 4, that
        // separate parsing would accept.
        try
        {
            new DateTime(year, month, day);
        }
        catch (Exception)
        {
            birthDateIncorrect = true;
        }

        if (birthDateIncorrect)
        {
            errorList.Add(AppResources.BirthDateValid);
        }

        //smoker birth year validation
        if (birthDateIncorrect == false)
        {
            if (!int.TryParse(patientUpsert.txtYearsOfSmoking.Text, out int smokingYears))
            {
                errorList.Add(AppResources4.YearsSmokingNull);
            }

            // A failed parse leaves 0 here, so unparseable text produces only the missing message
            // above and never the age error.
            int.TryParse(patientUpsert.txtYearsOfSmoking.Text, out int yearsSmokingInt);

            // Age is a difference of calendar years only, so a birth year 40 years back counts as
            // 40 regardless of birthday, and 41 smoking years would be flagged.
            int patientAge = DateTime.Now.Year - year;

            if (yearsSmokingInt > patientAge)
            {
                errorList.Add(AppResources3.SmokingYearsGraterThenAge);
            }
        }

        // Commas become dots and parsing uses the invariant culture, so both 1,5 and 1.5 read as
        // 1.5.
        if (!double.TryParse(patientUpsert.txtPackYear.Text.Replace(',', '.'), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double packYear))
        {
            errorList.Add(AppResources4.PackYearsNull);
        }

        if (!int.TryParse(patientUpsert.txtSmokingMonths.Text, out int smokingMonths))
        {
            errorList.Add(AppResources4.MonthsSmokingNull);
        }

        if (!int.TryParse(patientUpsert.txtCigaretsPerDay.Text, out int cigaretsPerDay))
        {
            errorList.Add(AppResources4.CigaretsPerDayNull);
        }
    }

    /// <summary>
    /// Both limits are inclusive: with 25 to 250, a value of 250 passes and 250.5 fails.
    /// </summary>
    private bool CorrectAntropometricValue(double value, int min_limit, int max_limit)
    {
        return min_limit <= value && value <= max_limit;
    }

    private double GetWeightInKg(string pound)
    {
        return MeasurementUnitConverter.PoundtoKg(MeasurementUnitConverter.GetStringToDouble(pound, 0));
    }

    /// <summary>
    /// Unparseable feet or inches count as 0, and the converted length is rounded to the nearest
    /// whole number.
    /// </summary>
    private double GetHeightInCm(string feet, string inches)
    {
        int.TryParse(feet, out int feetValue);
        int.TryParse(inches, out int inchesValue);

        return (int)Math.Round(MeasurementUnitConverter.ImperialToMetric_Length(feetValue, inchesValue));
    }
}
