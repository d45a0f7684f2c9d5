/*
 * Estimates a spline value for one spirometry parameter at the patient's age and gender. Each
 * method caps the age at 95 and maps the parameter's code to a spline row. When the age is whole,
 * the value for that row is read directly. Otherwise the code builds a bracket of 0.25 years on
 * each side of the age, asks whether to interpolate, and then either reads the value directly or
 * interpolates linearly between the two bracket ages.
 */
using System;
using BradeRio;
using static TordaTix.DBConnect;

namespace TordaTix;

internal partial class Calculate_Xpline
{
    /// <summary>
    /// The patient supplies the gender code used in every lookup, and the age is in years and may
    /// be fractional.
    /// </summary>
    internal Calculate_Xpline(Patient patient, double patientAge)
    {
        this.Patient = patient;
        this.PatientAge = patientAge;
    }

    private Patient Patient { get; set; }

    /// <summary>
    /// Either calculate method may overwrite this with 95, so later calls on the same instance see
    /// the capped age.
    /// </summary>
    private double PatientAge { get; set; } //Year

    /// <summary>
    /// Codes 23, 24 and 26 map to row 26 here, while the neutral variant below maps them to row 1.
    /// </summary>
    internal double CalculateMspline(ref ParameterSpiro localParameter)
    {

        // For example, an age of 97.4 becomes 95, which is whole, so it takes the direct lookup
        // below.
        if (this.PatientAge > 95)
        {
            this.PatientAge = 95;
        }
        // (parameter, ageValue, gender)

        int splineRow = 0;
        // Several codes share a row, and code 4 maps to row 5 while code 5 maps to row 4.
        switch ((int)localParameter.Code)
        {
            case 1:
                splineRow = 1;
                break;
            case 12:
                splineRow = 1;
                break;
            case 23:
                splineRow = 26;
                break;
            case 26:
                splineRow = 26;
                break;
            case 24:
                splineRow = 26;
                break;
            case 17:
                splineRow = 1;
                break;
            case 11:
                splineRow = 1;
                break;
            case 22:
                splineRow = 1;
                break;
            case 25:
                splineRow = 25;
                break;
            case 27:
                splineRow = 27;
                break;
            case 2:
                splineRow = 2;
                break;
            case 18:
                splineRow = 2;
                break;
            case 4:
                splineRow = 5;
                break;
            case 5:
                splineRow = 4;
                break;
            case 10:
                splineRow = 3;
                break;
            case 19:
                splineRow = 3;
                break;
            case 21:
                splineRow = 3;
                break;
            case 13:
                splineRow = 3;
                break;
            // These codes, and any code not listed, leave splineRow at 0 and still go through the
            // lookups with that row.
            case 38:
                break;
            case 3:
                break;
            case 6:
                break;
            case 7:
                break;
            case 8:
                break;
            case 9:
                break;
            case 14:
                break;
            case 15:
                break;
            case 16:
                break;
            case 20:
                break;
            default:
                break;
        }

        // definir se o ageValue é int
        if (int.TryParse(Convert.ToString(this.PatientAge), out int _))
        {
            // The age counts as whole when its string form parses as an int: 45.0 gives "45" and
            // takes this path, while 45.3 gives "45.3" and does not.
            return FindParameterMsplineValue(
                splineRow,
                this.PatientAge,
                (int)this.Patient.Gender);
        }

        // For an age of 45.3 this gives maxAge 45.55 and minAge 45.05, which the two Find calls
        // turn into the upper and lower ages of the bracket.
        double maxAge = this.PatientAge + 0.25;
        double minAge = this.PatientAge - 0.25;
        // When EvaluateInterpolation rejects the bracket, the value is read at the exact
        // fractional age instead.
        if (EvaluateInterpolation(
            FindPatientAgeValueMAX(maxAge),
            FindPatientAgeValueMIN(minAge)
            ) == false)
        {
            return FindParameterMsplineValue(
                splineRow,
            this.PatientAge,
                (int)this.Patient.Gender);
        }

        // This is linear interpolation, v(lo) + (v(hi) - v(lo)) / (hi - lo) * (age - lo), where lo
        // and hi are the bracket ages and v is the spline lookup; when the age equals lo, the
        // result is v(lo).
        return FindParameterMsplineValue(splineRow, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender) +
            ((FindParameterMsplineValue(splineRow, FindPatientAgeValueMAX(maxAge),
            (int)this.Patient.Gender) - FindParameterMsplineValue(splineRow, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender)) / (FindPatientAgeValueMAX(maxAge) - FindPatientAgeValueMIN(minAge)))
            * (this.PatientAge - FindPatientAgeValueMIN(minAge));

    }
    /// <summary>
    /// This follows the same steps as CalculateMspline but reads from
    /// FindParameterNeutralMsplineValue and uses its own code-to-row table.
    /// </summary>
    internal double CalculateNeutralMspline(ref ParameterSpiro localParameter)
    {
        // This applies the same cap at 95, and it also changes the stored age for later calls.
        if (this.PatientAge > 95)
        {
            this.PatientAge = 95;
        }
        // (parameter, ageValue, gender)

        int splineRow = 0;
        switch ((int)localParameter.Code)
        {
            case 1:
                splineRow = 1;
                break;
            case 12:
                splineRow = 1;
                break;
            // Unlike CalculateMspline, codes 23, 26 and 24 use row 1 here.
            case 23:
                splineRow = 1;
                break;
            case 26:
                splineRow = 1;
                break;
            case 24:
                splineRow = 1;
                break;
            case 17:
                splineRow = 1;
                break;
            case 11:
                splineRow = 1;
                break;
            case 22:
                splineRow = 1;
                break;
            case 25:
                splineRow = 25;
                break;
            case 27:
                splineRow = 27;
                break;
            case 2:
                splineRow = 2;
                break;
            case 18:
                splineRow = 2;
                break;
            case 4:
                splineRow = 5;
                break;
            case 5:
                splineRow = 4;
                break;
            case 10:
                splineRow = 3;
                break;
            case 19:
                splineRow = 3;
                break;
            case 21:
                splineRow = 3;
                break;
            case 13:
                splineRow = 3;
                break;
            // Code 38 gets row 1 here, whereas in CalculateMspline it falls through with row 0.
            case 38:
                splineRow = 1;
                break;
            case 3:
                break;
            case 6:
                break;
            case 7:
                break;
            case 8:
                break;
            case 9:
                break;
            case 14:
                break;
            case 15:
                break;
            case 16:
                break;
            case 20:
                break;
            default:
                break;
        }

        // definir se o ageValue é int
        if (int.TryParse(Convert.ToString(this.PatientAge), out int _))
        {
            // A whole age skips bracketing and is looked up directly.
            return FindParameterNeutralMsplineValue(
                splineRow,
                this.PatientAge,
                (int)this.Patient.Gender);
        }

        // The bracket is 0.25 years on each side of the age, as in CalculateMspline.
        double maxAge = this.PatientAge + 0.25;
        double minAge = this.PatientAge - 0.25;
        if (EvaluateInterpolation(
            FindPatientAgeValueMAX(maxAge),
            FindPatientAgeValueMIN(minAge)
            ) == false)
        {
            return FindParameterNeutralMsplineValue(
                splineRow,
            this.PatientAge,
                (int)this.Patient.Gender);
        }

        // This uses the same linear interpolation between the lower and upper bracket ages,
        // applied to the neutral spline values.
        return FindParameterNeutralMsplineValue(splineRow, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender) +
            ((FindParameterNeutralMsplineValue(splineRow, FindPatientAgeValueMAX(maxAge),
            (int)this.Patient.Gender) - FindParameterNeutralMsplineValue(splineRow, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender)) / (FindPatientAgeValueMAX(maxAge) - FindPatientAgeValueMIN(minAge)))
            * (this.PatientAge - FindPatientAgeValueMIN(minAge));
    }
}
