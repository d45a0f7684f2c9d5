/*
 * Turns the curve points of an oximetry session into bar chart data. For the SpO2 and heart rate
 * charts, samples are counted into fixed value bins, and each bin count is then turned into its
 * percentage of all binned samples. The sleep desaturation chart instead measures runs of
 * consecutive desaturation points in seconds and returns how many runs fall into each duration
 * bin, as plain counts. Every method reads sessionOxi.TrialOxi.CurvePoints, and the results are
 * lazy iterators that do no work until they are enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace RenraLio.Extension;

/// <summary>
/// <see cref="SessionOxi"/> extension methods.
/// </summary>
internal static class SessionOxiExtension
{
    /// <summary>
    /// Gets the saturation percentages for bar chart generation.
    /// </summary>
    /// <param name="sessionOxi"><see cref="SessionOxi"/> instance.</param>
    /// <returns>Percentages for <see cref="BarChartType.OXY_SPO2"/> chart.</returns>
    internal static IEnumerable<double> GetSpO2BarChartPercentages(this SessionOxi sessionOxi)
        => GetPercentagesOfTotal(GetSpO2BarChartComponents(sessionOxi));

    /// <summary>
    /// Gets the BPM percentages for bar chart generation.
    /// </summary>
    /// <param name="sessionOxi"><see cref="SessionOxi"/> instance.</param>
    /// <returns>Percentages for <see cref="BarChartType.OXY_BPM"/> chart.</returns>
    internal static IEnumerable<double> GetBpmBarChartPercentages(this SessionOxi sessionOxi)
        => GetPercentagesOfTotal(GetBpmBarChartComponents(sessionOxi));

    /// <summary>
    /// Returns the six duration counts as unscaled doubles. The collection spread runs the
    /// component iterator only once.
    /// </summary>
    internal static IEnumerable<double> GetSleepDesatBarChartPercentages(this SessionOxi sessionOxi) => GetTotal([.. GetSleepDesatBarChartComponents(sessionOxi)]);

    private static IEnumerable<int> GetSpO2BarChartComponents(this SessionOxi sessionOxi)
    {
        // Cast is lazy and throws when enumerated if an element is not a CurvePointOxi. Each Count
        // below walks the source again.
        var curvePoints = sessionOxi.TrialOxi.CurvePoints.Cast<CurvePointOxi>();

        // Values of 0 or below fall into no bin, so they are left out of both the counts and the
        // total used for the percentages.
        yield return curvePoints.Count(p => p.SpO2 is < 70 and > 0);
        yield return curvePoints.Count(p => p.SpO2 is >= 70 and <= 74);
        yield return curvePoints.Count(p => p.SpO2 is >= 75 and <= 79);
        yield return curvePoints.Count(p => p.SpO2 is >= 80 and <= 84);
        yield return curvePoints.Count(p => p.SpO2 is >= 85 and <= 89);
        yield return curvePoints.Count(p => p.SpO2 is >= 90 and <= 94);
        // Values above 100 fall into no bin either.
        yield return curvePoints.Count(p => p.SpO2 is >= 95 and <= 100);
    }

    // Counts the desaturation events grouped by duration in seconds (events shorter than 10 s are ignored).
    private static IEnumerable<int> GetSleepDesatBarChartComponents(this SessionOxi sessionOxi)
    {
        var curvePoints = sessionOxi.TrialOxi.CurvePoints.Cast<CurvePointOxi>();
        // Each sample adds this many seconds to the current run. For example, with a 2 s step, 7
        // desaturated points followed by a 0 give a counter of 14, which lands in the 10–19 bin.
        int sec = sessionOxi.TrialOxi.TimeStep_sec;
        int counter = 0;
        int numDesat10 = 0;
        int numDesat20 = 0;
        int numDesat30 = 0;
        int numDesat40 = 0;
        int numDesat50 = 0;
        int numDesat60 = 0;

        foreach (var curvePoint in curvePoints)
        {
            // A zero closes the current run and any non-zero value extends it. Runs shorter than
            // 10 s match no branch and are simply reset.
            if (curvePoint.DesaturationPoint == 0)
            {
                if (counter is >= 10 and <= 19)
                    numDesat10++;
                else if (counter is >= 20 and <= 29)
                    numDesat20++;
                else if (counter is >= 30 and <= 39)
                    numDesat30++;
                else if (counter is >= 40 and <= 49)
                    numDesat40++;
                else if (counter is >= 50 and <= 59)
                    numDesat50++;
                else if (counter >= 60)
                    numDesat60++;

                counter = 0;
            }
            else
                counter += sec;
        }

        // Closes a run that is still open when the curve ends, so a trailing desaturation event is
        // still counted.
        if (counter is >= 10 and <= 19)
            numDesat10++;
        else if (counter is >= 20 and <= 29)
            numDesat20++;
        else if (counter is >= 30 and <= 39)
            numDesat30++;
        else if (counter is >= 40 and <= 49)
            numDesat40++;
        else if (counter is >= 50 and <= 59)
            numDesat50++;
        else if (counter >= 60)
            numDesat60++;

        // The yield order fixes the bar order: 10–19, 20–29, 30–39, 40–49, 50–59 and 60 s or more.
        yield return numDesat10;
        yield return numDesat20;
        yield return numDesat30;
        yield return numDesat40;
        yield return numDesat50;
        yield return numDesat60;
    }

    private static IEnumerable<int> GetBpmBarChartComponents(this SessionOxi sessionOxi)
    {
        var curvePoints = sessionOxi.TrialOxi.CurvePoints.Cast<CurvePointOxi>();

        // Heart rates of 0 or below are excluded, and the last of the 14 bins is open-ended at
        // 150.
        yield return curvePoints.Count(p => p.HeartRate is < 30 and > 0);
        yield return curvePoints.Count(p => p.HeartRate is >= 30 and <= 39);
        yield return curvePoints.Count(p => p.HeartRate is >= 40 and <= 49);
        yield return curvePoints.Count(p => p.HeartRate is >= 50 and <= 59);
        yield return curvePoints.Count(p => p.HeartRate is >= 60 and <= 69);
        yield return curvePoints.Count(p => p.HeartRate is >= 70 and <= 79);
        yield return curvePoints.Count(p => p.HeartRate is >= 80 and <= 89);
        yield return curvePoints.Count(p => p.HeartRate is >= 90 and <= 99);
        yield return curvePoints.Count(p => p.HeartRate is >= 100 and <= 109);
        yield return curvePoints.Count(p => p.HeartRate is >= 110 and <= 119);
        yield return curvePoints.Count(p => p.HeartRate is >= 120 and <= 129);
        yield return curvePoints.Count(p => p.HeartRate is >= 130 and <= 139);
        yield return curvePoints.Count(p => p.HeartRate is >= 140 and <= 149);
        yield return curvePoints.Count(p => p.HeartRate >= 150);
    }

    private static IEnumerable<double> GetPercentagesOfTotal(IEnumerable<int> values)
    {
        // The values are enumerated twice, once for Sum and once in the loop, so the component
        // iterator recounts the curve points.
        int valuesSum = values.Sum();

        foreach (int value in values)
        {
            // Counts [1, 3] give 25 and 75. When every count is 0, 0/0 is NaN and is returned as
            // 0.
            double percentage = (value / (double)valuesSum) * 100;

            if (double.IsNaN(percentage))
                yield return default;
            else
                yield return percentage;
        }
    }
    /// <summary>
    /// Yields each count widened to double, lazily and in the same order.
    /// </summary>
    private static IEnumerable<double> GetTotal(IEnumerable<int> values)
    {
        foreach (int value in values)
        {
            yield return value;
        }
    }
}
