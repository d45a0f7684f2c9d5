using System;
using BradeRio;
using static TordaTix.DBConnect;

namespace TordaTix;

internal partial class Calculate_Xpline
{
    internal Calculate_Xpline(Patient patient, double patientAge)
    {
        this.Patient = patient;
        this.PatientAge = patientAge;
    }

    private Patient Patient { get; set; }

    private double PatientAge { get; set; } //Year

    internal double CalculateMspline(ref ParameterSpiro localParameter)
    {

        if (this.PatientAge > 95)
        {
            this.PatientAge = 95;
        }
        // (parameter, ageValue, gender)

        int calcValue = 0;
        switch ((int)localParameter.Code)
        {
            case 1:
                calcValue = 1;
                break;
            case 12:
                calcValue = 1;
                break;
            case 23:
                calcValue = 26;
                break;
            case 26:
                calcValue = 26;
                break;
            case 24:
                calcValue = 26;
                break;
            case 17:
                calcValue = 1;
                break;
            case 11:
                calcValue = 1;
                break;
            case 22:
                calcValue = 1;
                break;
            case 25:
                calcValue = 25;
                break;
            case 27:
                calcValue = 27;
                break;
            case 2:
                calcValue = 2;
                break;
            case 18:
                calcValue = 2;
                break;
            case 4:
                calcValue = 5;
                break;
            case 5:
                calcValue = 4;
                break;
            case 10:
                calcValue = 3;
                break;
            case 19:
                calcValue = 3;
                break;
            case 21:
                calcValue = 3;
                break;
            case 13:
                calcValue = 3;
                break;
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
            return FindParameterMsplineValue(
                calcValue,
                this.PatientAge,
                (int)this.Patient.Gender);
        }

        double maxAge = this.PatientAge + 0.25;
        double minAge = this.PatientAge - 0.25;
        if (EvaluateInterpolation(
            FindPatientAgeValueMAX(maxAge),
            FindPatientAgeValueMIN(minAge)
            ) == false)
        {
            return FindParameterMsplineValue(
                calcValue,
            this.PatientAge,
                (int)this.Patient.Gender);
        }

        return FindParameterMsplineValue(calcValue, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender) +
            ((FindParameterMsplineValue(calcValue, FindPatientAgeValueMAX(maxAge),
            (int)this.Patient.Gender) - FindParameterMsplineValue(calcValue, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender)) / (FindPatientAgeValueMAX(maxAge) - FindPatientAgeValueMIN(minAge)))
            * (this.PatientAge - FindPatientAgeValueMIN(minAge));

    }
    internal double CalculateNeutralMspline(ref ParameterSpiro localParameter)
    {
        if (this.PatientAge > 95)
        {
            this.PatientAge = 95;
        }
        // (parameter, ageValue, gender)

        int calcValue = 0;
        switch ((int)localParameter.Code)
        {
            case 1:
                calcValue = 1;
                break;
            case 12:
                calcValue = 1;
                break;
            case 23:
                calcValue = 1;
                break;
            case 26:
                calcValue = 1;
                break;
            case 24:
                calcValue = 1;
                break;
            case 17:
                calcValue = 1;
                break;
            case 11:
                calcValue = 1;
                break;
            case 22:
                calcValue = 1;
                break;
            case 25:
                calcValue = 25;
                break;
            case 27:
                calcValue = 27;
                break;
            case 2:
                calcValue = 2;
                break;
            case 18:
                calcValue = 2;
                break;
            case 4:
                calcValue = 5;
                break;
            case 5:
                calcValue = 4;
                break;
            case 10:
                calcValue = 3;
                break;
            case 19:
                calcValue = 3;
                break;
            case 21:
                calcValue = 3;
                break;
            case 13:
                calcValue = 3;
                break;
            case 38:
                calcValue = 1;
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
            return FindParameterNeutralMsplineValue(
                calcValue,
                this.PatientAge,
                (int)this.Patient.Gender);
        }

        double maxAge = this.PatientAge + 0.25;
        double minAge = this.PatientAge - 0.25;
        if (EvaluateInterpolation(
            FindPatientAgeValueMAX(maxAge),
            FindPatientAgeValueMIN(minAge)
            ) == false)
        {
            return FindParameterNeutralMsplineValue(
                calcValue,
            this.PatientAge,
                (int)this.Patient.Gender);
        }

        return FindParameterNeutralMsplineValue(calcValue, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender) +
            ((FindParameterNeutralMsplineValue(calcValue, FindPatientAgeValueMAX(maxAge),
            (int)this.Patient.Gender) - FindParameterNeutralMsplineValue(calcValue, FindPatientAgeValueMIN(minAge),
            (int)this.Patient.Gender)) / (FindPatientAgeValueMAX(maxAge) - FindPatientAgeValueMIN(minAge)))
            * (this.PatientAge - FindPatientAgeValueMIN(minAge));
    }
}
