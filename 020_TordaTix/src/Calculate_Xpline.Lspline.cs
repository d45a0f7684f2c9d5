/*
 * Gives a parameter's value at the patient's age. The parameter code picks a spline row,
 * whole-number ages are looked up directly, and fractional ages are interpolated linearly between
 * neighbouring quarter-year grid points found by the age search helpers.
 */
using BradeRio;
using System;
using static TordaTix.DBConnect;

namespace TordaTix
{
    internal partial class Calculate_Xpline
    {
        internal double CalculateLspline(ref ParameterSpiro LocalParameter)
        {
            // Writes the shared field, so an age above 95 stays clamped after this call returns.
            if (PatientAge > 95)
            {
                PatientAge = 95;
            }

            int splineRow = 0;
            // Codes not listed keep row 0; note that code 4 maps to row 5 and code 5 to row 4.
            switch ((int)LocalParameter.Code)
            {
                case 1:
                case 12:
                case 23:
                case 26:
                case 24:
                case 17:
                case 11:
                case 22:
                case 25:
                    splineRow = 1;
                    break;
                case 2:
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
                case 19:
                case 21:
                case 13:
                    splineRow = 3;
                    break;
            }

            int wholeNumberPatientAge;

            // Succeeds only when the age prints as an integer, e.g. 40 but not 40.1.
            if (int.TryParse(Convert.ToString(PatientAge), out wholeNumberPatientAge))
            {
                return FindParameterLsplineValue(splineRow, PatientAge, Convert.ToInt32(Patient.Gender));
            }
            else
            {
                double dblAgeMax = PatientAge + 0.25;
                double dblAgeMin = PatientAge - 0.25;

                // For 40.1 the upper bound is 40.25 (last point below 40.35) and the lower is 40
                // (first point above 39.85), so the result is value(40) plus the slope over 0.25
                // times 0.1.
                if (EvaluateInterpolation(FindPatientAgeValueMAX(dblAgeMax), FindPatientAgeValueMIN(dblAgeMin)))
                {
                    return FindParameterLsplineValue(splineRow, FindPatientAgeValueMIN(dblAgeMin), Convert.ToInt32(Patient.Gender)) + ((FindParameterLsplineValue(splineRow, FindPatientAgeValueMAX(dblAgeMax), Convert.ToInt32(Patient.Gender)) - FindParameterLsplineValue(splineRow, FindPatientAgeValueMIN(dblAgeMin), Convert.ToInt32(Patient.Gender))) / (FindPatientAgeValueMAX(dblAgeMax) - FindPatientAgeValueMIN(dblAgeMin))) * (PatientAge - FindPatientAgeValueMIN(dblAgeMin));
                }
                else
                {
                    return FindParameterLsplineValue(splineRow, PatientAge, Convert.ToInt32(Patient.Gender));
                }
            }
        }
    }
}
