/*
 * Snaps an age to neighbouring points of a quarter-year grid from 3 to 95, which CalculateLspline
 * uses as interpolation bounds, and scans ages 25 to 100 for the one whose natural log best
 * matches an evaluated formula.
 */
using System;
using System.Data;


namespace TordaTix
{
    internal partial class Calculate_Xpline
    {


        // מציאת הגילים שקרובים לערך המבוקש
        private double FindPatientAgeValueMIN(double age)
        {
            // Returns the first grid point strictly above age, so 40.1 and 40 both give 40.25; any
            // age of 95 or more gives 0.
            for (double i = 3; i <= 95; i = i + 0.25)
            {
                if (i > age)
                    return i;
            }
            return 0;
        }
        private double FindPatientAgeValueMAX(double age)
        {
            double newAge = 0;
            // Keeps the last grid point strictly below age: 40.1 gives 40, and 3 or less gives 0.
            for (double i = 3; i <= 95; i = i + 0.25)
            {
                if (i < age)
                    newAge = i;
            }
            return newAge;
        }

        internal double CalculateELAGLI(string formula)
        {
            DataTable dt = new DataTable();
            string actualFormula = "";
            double difference = 0;
            double minValue = 1000000;
            double minValueAge = 0;
            // Each candidate is substituted, evaluated with DataTable.Compute and compared with
            // ln(age); the strict test keeps the earliest age on ties.
            for (double age = 25; age <= 100; age = age + 0.1)
            {
                actualFormula = "";
                actualFormula = formula.Replace("ageVALUE", Convert.ToString(age));
                actualFormula = actualFormula.Replace(",", ".");
                difference = Math.Abs(Math.Log(age) - Convert.ToDouble(dt.Compute(actualFormula, string.Empty)));
                if (difference < minValue)
                {
                    minValue = difference;
                    minValueAge = age;
                }
            }
            return minValueAge;
        }

    }
}
