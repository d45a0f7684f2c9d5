using static TordaTix.DBConnect;

namespace TordaTix;

internal partial class Calculate_Xpline
{
	internal double CalculateSspline(ref BradeRio.ParameterSpiro LocalParameter)
	{
		if (PatientAge > 95) PatientAge = 95;

		int parameterCode = (int)LocalParameter.Code;
		int splineRow = 0;

		switch (parameterCode)
		{
			case 1:
				splineRow = 1;
				break;
			case 12:
				splineRow = 1;
				break;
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
				splineRow = 1;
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
		}

		// if the age is an integer then there is no need for an interpolation
		if (PatientAge == (int)PatientAge)
		{
			return FindParameterSsplineValue(splineRow, PatientAge, ((int)Patient.Gender));
		}
		else
		{
			double maxAge = PatientAge + 0.25;
			double minAge = PatientAge - 0.25;

			if (EvaluateInterpolation(FindPatientAgeValueMAX(maxAge), FindPatientAgeValueMIN(minAge)))
			{
				// Location and sspline for MAX value of known type and gender
				double MaxS = FindPatientAgeValueMAX(maxAge);
				double MaxVal = FindParameterSsplineValue(splineRow, MaxS, ((int)Patient.Gender));

				// Location and sspline for MIN value of known type and gender
				double MinS = FindPatientAgeValueMIN(minAge);
				double MinVal = FindParameterSsplineValue(splineRow, MinS, ((int)Patient.Gender));

				// return the interpolated value
				return MinVal + ((MaxVal - MinVal) / (MaxS - MinS) * (PatientAge - MinS));
			}
			else // interpolation could not be calculated from the input or data existing in the database
			{
				// return the sspline value for the parameter of known type and gender for the exact patient age
				return FindParameterSsplineValue(splineRow, PatientAge, ((int)Patient.Gender));
			}
		}
	}

	internal double CalculateNeutralSspline(ref BradeRio.ParameterSpiro LocalParameter)
	{
		// if age > 95 then set patient age to 95
		if (PatientAge > 95) PatientAge = 95;

		int parameterCode = (int)LocalParameter.Code;
		int splineRow = 0;

		switch (parameterCode)
		{
			case 1:
				splineRow = 1;
				break;
			case 12:
				splineRow = 1;
				break;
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
				splineRow = 1;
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
		}

		// if the age is an integer then there is no need for an interpolation
		if (PatientAge == (int)PatientAge)
		{
			return FindParameterNeutralSsplineValue(splineRow, PatientAge, ((int)Patient.Gender));
		}
		else
		{
			double maxAge = PatientAge + 0.25;
			double minAge = PatientAge - 0.25;

			if (EvaluateInterpolation(FindPatientAgeValueMAX(maxAge), FindPatientAgeValueMIN(minAge)))
			{
				// Location and sspline for MAX value of known type and gender
				double MaxS = FindPatientAgeValueMAX(maxAge);
				double MaxVal = FindParameterSsplineValue(splineRow, MaxS, ((int)Patient.Gender));

				// Location and sspline for MIN value of known type and gender (Neutral sspline)
				double MinS = FindPatientAgeValueMIN(minAge);
				double MinVal = FindParameterNeutralSsplineValue(splineRow, MinS, ((int)Patient.Gender));
				double MinSsplineVal = FindParameterSsplineValue(splineRow, MinS, ((int)Patient.Gender));

				// return the interpolated value
				return MinVal + ((MaxVal - MinSsplineVal) / (MaxS - MinS) * (PatientAge - MinS));
			}
			else // interpolation could not be calculated from the input or data existing in the database
			{
				// return the sspline value for the parameter of known type and gender for the exact patient age
				return FindParameterNeutralSsplineValue(splineRow, PatientAge, ((int)Patient.Gender));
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
