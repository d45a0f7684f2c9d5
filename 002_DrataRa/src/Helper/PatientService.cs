/*
 * Static patient helpers that compute smoking exposure in pack-years, format it as text, and build
 * upper-case initials from the last and first names.
 */
namespace DrataRa.Helper
{
    class PatientService
    {
        public static double PackYear(int cigarettesPerDay, int smokerYears, int smokerMonths)
        {
            // Cigarettes per day are turned into packs of 20 and multiplied by the years, with
            // months added as a fraction, all in float arithmetic. For example, 10 a day for 5
            // years 6 months gives 0.5 × 5.5 = 2.75.
            return cigarettesPerDay / 20f * (smokerYears + smokerMonths / 12f);
        }

        public static string PackYearToStr(int cigarettesPerDay, int smokerYears, int smokerMonths)
        {
            // The format "00.##" pads the value to two integer digits and keeps at most two
            // decimals, so 2.75 becomes "02.75".
            return PackYear(cigarettesPerDay, smokerYears, smokerMonths).ToString("00.##");
        }

        public static string GetInitials(string lastName, string firstName)
        {
            var initials = string.Empty;

            if (!string.IsNullOrEmpty(lastName) && lastName.Trim().Length > 0)
            {
                initials += lastName.Trim()[..1].ToUpper();
            }
            if (!string.IsNullOrEmpty(firstName) && firstName.Trim().Length > 0)
            {
                initials += firstName.Trim()[..1].ToUpper();
            }

            return initials;
        }
    }
}
