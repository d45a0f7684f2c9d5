/*
 * Pack-years are cigarettesPerDay / 20 times the years since startingSmokeDate, using 365.25-day
 * years and rounding to an int; 10 a day for 20 years gives 10.
 */
using System;

namespace BradeRio
{
    public static class PatientUtility
    {
        public static int GetSmokePackPerYears(int cigarettesPerDay, DateTime startingSmokeDate)
        {
            return (int)Math.Round((cigarettesPerDay / 20.0) * (DateTime.Now - startingSmokeDate).TotalDays / 365.25);
        }
    }
}
