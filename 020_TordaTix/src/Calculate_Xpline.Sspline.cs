using static TordaTix.DBConnect;

namespace TordaTix;

internal partial class Calculate_Xpline
{
	internal double CalculateSspline(ref BradeRio.ParameterSpiro LocalParameter)
	{
		if (PatientAge > 95) PatientAge = 95;

		int tmpSplineRow = (int)LocalParameter.Code;
		int _intSplineRow = 0;

		switch (tmpSplineRow)
		{
			case 1:
				_intSplineRow = 1;
				break;
			case 12:
				_intSplineRow = 1;
				break;
			case 23:
				_intSplineRow = 1;
				break;
			case 26:
				_intSplineRow = 1;
				break;
			case 24:
				_intSplineRow = 1;
				break;
			case 17:
				_intSplineRow = 1;
				break;
			case 11:
				_intSplineRow = 1;
				break;
			case 22:
				_intSplineRow = 1;
				break;
			case 25:
				_intSplineRow = 1;
				break;
			case 2:
				_intSplineRow = 2;
				break;
			case 18:
				_intSplineRow = 2;
				break;
			case 4:
				_intSplineRow = 5;
				break;
			case 5:
				_intSplineRow = 4;
				break;
			case 10:
				_intSplineRow = 3;
				break;
			case 19:
				_intSplineRow = 3;
				break;
			case 21:
				_intSplineRow = 3;
				break;
			case 13:
				_intSplineRow = 3;
				break;
		}

		// if the age is an integer then there is no need for an interpolation
		if (PatientAge == (int)PatientAge)
		{
			return FindParameterSsplineValue(_intSplineRow, PatientAge, ((int)Patient.Gender));
		}
		else
		{
			double maxAge = PatientAge + 0.25;
			double minAge = PatientAge - 0.25;

			if (EvaluateInterpolation(FindPatientAgeValueMAX(maxAge), FindPatientAgeValueMIN(minAge)))
			{
				// Location and sspline for MAX value of known type and gender
				double MaxS = FindPatientAgeValueMAX(maxAge);
				double MaxVal = FindParameterSsplineValue(_intSplineRow, MaxS, ((int)Patient.Gender));

				// Location and sspline for MIN value of known type and gender
				double MinS = FindPatientAgeValueMIN(minAge);
				double MinVal = FindParameterSsplineValue(_intSplineRow, MinS, ((int)Patient.Gender));

				// return the interpolated value
				return MinVal + ((MaxVal - MinVal) / (MaxS - MinS) * (PatientAge - MinS));
			}
			else // interpolation could not be calculated from the input or data existing in the database
			{
				// return the sspline value for the parameter of known type and gender for the exact patient age
				return FindParameterSsplineValue(_intSplineRow, PatientAge, ((int)Patient.Gender));
			}
		}
	}

	internal double CalculateNeutralSspline(ref BradeRio.ParameterSpiro LocalParameter)
	{
		// if age > 95 then set patient age to 95
		if (PatientAge > 95) PatientAge = 95;

		int tmpNeutralSplineRow = (int)LocalParameter.Code;
		int _intNeutralSplineRow = 0;

		switch (tmpNeutralSplineRow)
		{
			case 1:
				_intNeutralSplineRow = 1;
				break;
			case 12:
				_intNeutralSplineRow = 1;
				break;
			case 23:
				_intNeutralSplineRow = 1;
				break;
			case 26:
				_intNeutralSplineRow = 1;
				break;
			case 24:
				_intNeutralSplineRow = 1;
				break;
			case 17:
				_intNeutralSplineRow = 1;
				break;
			case 11:
				_intNeutralSplineRow = 1;
				break;
			case 22:
				_intNeutralSplineRow = 1;
				break;
			case 25:
				_intNeutralSplineRow = 1;
				break;
			case 2:
				_intNeutralSplineRow = 2;
				break;
			case 18:
				_intNeutralSplineRow = 2;
				break;
			case 4:
				_intNeutralSplineRow = 5;
				break;
			case 5:
				_intNeutralSplineRow = 4;
				break;
			case 10:
				_intNeutralSplineRow = 3;
				break;
			case 19:
				_intNeutralSplineRow = 3;
				break;
			case 21:
				_intNeutralSplineRow = 3;
				break;
			case 13:
				_intNeutralSplineRow = 3;
				break;
		}

		// if the age is an integer then there is no need for an interpolation
		if (PatientAge == (int)PatientAge)
		{
			return FindParameterNeutralSsplineValue(_intNeutralSplineRow, PatientAge, ((int)Patient.Gender));
		}
		else
		{
			double maxAge = PatientAge + 0.25;
			double minAge = PatientAge - 0.25;

			if (EvaluateInterpolation(FindPatientAgeValueMAX(maxAge), FindPatientAgeValueMIN(minAge)))
			{
				// Location and sspline for MAX value of known type and gender
				double MaxS = FindPatientAgeValueMAX(maxAge);
				double MaxVal = FindParameterSsplineValue(_intNeutralSplineRow, MaxS, ((int)Patient.Gender));

				// Location and sspline for MIN value of known type and gender (Neutral sspline)
				double MinS = FindPatientAgeValueMIN(minAge);
				double MinVal = FindParameterNeutralSsplineValue(_intNeutralSplineRow, MinS, ((int)Patient.Gender));
				double MinSsplineVal = FindParameterSsplineValue(_intNeutralSplineRow, MinS, ((int)Patient.Gender));

				// return the interpolated value
				return MinVal + ((MaxVal - MinSsplineVal) / (MaxS - MinS) * (PatientAge - MinS));
			}
			else // interpolation could not be calculated from the input or data existing in the database
			{
				// return the sspline value for the parameter of known type and gender for the exact patient age
				return FindParameterNeutralSsplineValue(_intNeutralSplineRow, PatientAge, ((int)Patient.Gender));
			}
		}
	}

	private bool EvaluateInterpolation(double Max, double Min)
	{
		// no interpolation
		if (Max - Min == 0) return false;

		// yes interpolation
		return true;
	}
}
