using BradeRio;
using System;
using static TordaTix.DBConnect;

namespace TordaTix
{
    internal partial class Calculate_Xpline
    {
        internal double CalculateLspline(ref ParameterSpiro LocalParameter)
        {
            if (PatientAge > 95)
            {
                PatientAge = 95;
            }

            int _EvalAlgo = 0;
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
                    _EvalAlgo = 1;
                    break;
                case 2:
                case 18:
                    _EvalAlgo = 2;
                    break;
                case 4:
                    _EvalAlgo = 5;
                    break;
                case 5:
                    _EvalAlgo = 4;
                    break;
                case 10:
                case 19:
                case 21:
                case 13:
                    _EvalAlgo = 3;
                    break;
            }

            int wholeNumberPatentAge;

            if (int.TryParse(Convert.ToString(PatientAge), out wholeNumberPatentAge))
            {
                return FindParameterLsplineValue(_EvalAlgo, PatientAge, Convert.ToInt32(Patient.Gender));
            }
            else
            {
                double dblAgeMax = PatientAge + 0.25;
                double dblAgeMin = PatientAge - 0.25;

                if (EvaluateInterpolation(FindPatientAgeValueMAX(dblAgeMax), FindPatientAgeValueMIN(dblAgeMin)))
                {
                    return FindParameterLsplineValue(_EvalAlgo, FindPatientAgeValueMIN(dblAgeMin), Convert.ToInt32(Patient.Gender)) + ((FindParameterLsplineValue(_EvalAlgo, FindPatientAgeValueMAX(dblAgeMax), Convert.ToInt32(Patient.Gender)) - FindParameterLsplineValue(_EvalAlgo, FindPatientAgeValueMIN(dblAgeMin), Convert.ToInt32(Patient.Gender))) / (FindPatientAgeValueMAX(dblAgeMax) - FindPatientAgeValueMIN(dblAgeMin))) * (PatientAge - FindPatientAgeValueMIN(dblAgeMin));
                }
                else
                {
                    return FindParameterLsplineValue(_EvalAlgo, PatientAge, Convert.ToInt32(Patient.Gender));
                }
            }
        }
    }
}
