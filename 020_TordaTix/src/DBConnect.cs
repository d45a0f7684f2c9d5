using System.Globalization;

namespace TordaTix;

/// <summary>
/// GLI-2012 spline tables (Mspline, Sspline, Lspline by parameter row, gender and age in steps of 0.25 year),
/// read once from the spline table file; a row the table does not hold reads 0, as the neutral tables do.
/// File lines: kind (M, S or L);parameter row;gender (0 male, 1 female);age;value
/// </summary>
internal static class DBConnect
{
    private static readonly string SplineTablePath = Path.Combine(AppContext.BaseDirectory, "GLI2012Splines.csv");

    private static Dictionary<(char, int, int), SortedList<double, double>> _tables;

    internal static double FindParameterMsplineValue(int idparameter, double PatientAge, int gender) => FindSplineValue('M', idparameter, PatientAge, gender);

    internal static double FindParameterSsplineValue(int idparameter, double PatientAge, int gender) => FindSplineValue('S', idparameter, PatientAge, gender);

    internal static double FindParameterLsplineValue(int idparameter, double PatientAge, int gender) => FindSplineValue('L', idparameter, PatientAge, gender);

    private static double FindSplineValue(char kind, int idparameter, double age, int gender)
    {
        if (!Tables.TryGetValue((kind, idparameter, gender), out var rows))
            return 0;

        // the row whose age band [age, age + 0.25) holds the patient age
        double value = 0;
        foreach (var row in rows)
        {
            if (row.Key > age) break;
            value = age < row.Key + 0.25 ? row.Value : 0;
        }
        return value;
    }

    private static Dictionary<(char, int, int), SortedList<double, double>> Tables
    {
        get
        {
            if (_tables != null) return _tables;

            var tables = new Dictionary<(char, int, int), SortedList<double, double>>();
            if (File.Exists(SplineTablePath))
            {
                foreach (var line in File.ReadLines(SplineTablePath))
                {
                    var cells = line.Split(';');
                    if (cells.Length < 5 || !double.TryParse(cells[3], NumberStyles.Float, CultureInfo.InvariantCulture, out double age))
                        continue;

                    var key = (char.ToUpperInvariant(cells[0].Trim()[0]), int.Parse(cells[1]), int.Parse(cells[2]));
                    if (!tables.TryGetValue(key, out var rows))
                        tables[key] = rows = new SortedList<double, double>();
                    rows[age] = double.Parse(cells[4], CultureInfo.InvariantCulture);
                }
            }
            return _tables = tables;
        }
    }
}
