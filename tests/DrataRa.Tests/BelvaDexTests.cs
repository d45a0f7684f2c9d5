/*
 * Runs the oximetry analyses on synthetic TrialOxi curves with one point per second and checks the
 * parameters each analysis writes onto the trial. Curve builds the trial from a list of SpO2
 * bytes, and SleepCurve, GenericCurve and WalkCurve shape those bytes into dips, plateaus and
 * phases. Value then reads one result by its code. Sleep, Holter, heart-rate, generic and
 * six-minute-walk analyses are fed these trials, sometimes the same trial in turn, and each
 * expected number is worked out by hand from the curve shape.
 */
using BelvaDex;
using BradeRio;
using Xunit;

namespace DrataRa.Tests;

public class BelvaDexTests
{
    /// <summary>
    /// Fixed start time for every curve, so artifact and phase windows can be written as T0 plus a
    /// number of seconds that matches the point index when the step is 1.
    /// </summary>
    static readonly DateTime T0 = new(2026, 3, 1, 22, 0, 0);

    /// <summary>
    /// Every byte becomes one CurvePointOxi at T0 + i*step seconds, all with the same pulse hr. An
    /// empty list gives a trial with no points, which the empty-curve test depends on.
    /// </summary>
    static TrialOxi Curve(IList<byte> spo2, short hr = 70, byte step = 1)
    {
        var trial = new TrialOxi { TrialType = TrialTypeCode.Oximetry, TimeStep_sec = step, DateAndTime = T0 };
        // The cast makes Select yield base CurvePoint items, so ToList builds a list of the base
        // point type rather than a list of CurvePointOxi.
        trial.CurvePoints = spo2.Select((s, i) => (CurvePoint)new CurvePointOxi(T0.AddSeconds(i * step), s, hr)).ToList();
        return trial;
    }

    /// <summary>
    /// Single throws if the code is absent or appears twice, so every assert also checks that the
    /// analysis wrote that parameter exactly once.
    /// </summary>
    static double Value(TrialOxi trial, ParameterCode code) => trial.Parameters.Single(p => p.Code == code).MeasuredValue;

    // One hour at 96%, with dips 96 -> 88 (8 s down, 88 held 10 s, 8 s up) starting at the given seconds.
    static List<byte> SleepCurve(params int[] dipStarts)
    {
        // 3600 points at one second each make the one hour that turns an event count straight into
        // an hourly index.
        var spo2 = Enumerable.Repeat((byte)96, 3600).ToList();
        // Each start s needs s + 26 inside the list, or the indexer throws.
        foreach (var s in dipStarts)
        {
            // Point k = 8 already reaches 88 and the hold rewrites 88 from k = 9. Values below 90
            // therefore run from k = 7 (89) to k = 19 (89), which is 13 points.
            for (int k = 0; k <= 8; k++) spo2[s + k] = (byte)(96 - k);
            for (int k = 9; k <= 18; k++) spo2[s + k] = 88;
            // At k = 26 the value is 88 + 8 = 96 again, so a dip covers points s to s + 26 and
            // lasts 26 s.
            for (int k = 19; k <= 26; k++) spo2[s + k] = (byte)(88 + (k - 18));
        }
        return spo2;
    }

    [Fact]
    public void SleepCurveWithFourDipsGivesFourEventsAnOdiOfFourAndT90()
    {
        // The dips start 800 s apart, far more than their 26 s length, so each one stands as a
        // separate event.
        var trial = Curve(SleepCurve(300, 1100, 1900, 2700));

        var sleep = new SleepOximetry().SleepOximetryAnalisys(trial);
        var generic = new ObreVan.GenericOximetry().GenericOximetryAnalysis(trial);

        Assert.Equal(4, Value(sleep, ParameterCode.OXI_SLEEP_NUMDESAT));
        Assert.Equal(4.0, Value(sleep, ParameterCode.OXI_SLEEP_ODI));            // 4 events in 3600 valid seconds
        Assert.Equal(88, Value(sleep, ParameterCode.OXI_SLEEP_MINSATUR));
        Assert.Equal(8, Value(sleep, ParameterCode.OXI_SLEEP_MAXDROP));          // 96 -> 88
        Assert.Equal(26, Value(sleep, ParameterCode.OXI_SLEEP_AVGDESATLEN));     // from the 96 before the dip to the 96 after it
        Assert.Equal(51, Value(generic, ParameterCode.OXI_GENERIC_T90));         // 13 points < 90 per dip: (52 - 1) s
        // Point 300 is the still-96 first point of a dip, and point 200 is plain baseline. The
        // analysis marks desaturation points on the trial's own curve, and a flagged run starts at
        // the point before the drop.
        Assert.Equal(1, trial.CurvePoints.Cast<CurvePointOxi>().ElementAt(300).DesaturationPoint);
        Assert.Equal(0, trial.CurvePoints.Cast<CurvePointOxi>().ElementAt(200).DesaturationPoint);
    }

    [Fact]
    public void DropsSmallerThanFourPercentAreNoDesaturations()
    {
        var spo2 = Enumerable.Repeat((byte)96, 3600).ToList();
        // A 20 s plateau at 94 is only 2 below the 96 baseline, so it must not count as an event.
        for (int k = 0; k < 20; k++) spo2[500 + k] = 94;

        var sleep = new SleepOximetry().SleepOximetryAnalisys(Curve(spo2));

        Assert.Equal(0, Value(sleep, ParameterCode.OXI_SLEEP_NUMDESAT));
        Assert.Equal(0, Value(sleep, ParameterCode.OXI_SLEEP_ODI));
    }

    [Fact]
    public void SteadyHeartRateHasNoHeartRateVariations()
    {
        // Only SpO2 varies here, and Curve gives every point the same pulse of 70, so the dip
        // alone must raise no heart-rate event.
        var hr = new SleepHr().SleepHrAnalisys(Curve(SleepCurve(300)));

        Assert.Equal(0, Value(hr, ParameterCode.OXI_SLEEP_HR_VAR_NUM));
        Assert.Equal(0, Value(hr, ParameterCode.OXI_SLEEP_HR_INDEX));
    }

    [Fact]
    public void HeartRateRisesOfTenBeatsAreCountedPerHour()
    {
        var trial = Curve(Enumerable.Repeat((byte)96, 3600).ToList(), hr: 60);
        var points = trial.CurvePoints.Cast<CurvePointOxi>().ToList();
        foreach (var s in new[] { 600, 2000 })
        {
            // 60 -> 80 bpm in 10 s, 80 held 10 s, back to 60 in 10 s
            for (int k = 0; k <= 30; k++) points[s + k].HeartRate = (short)(k <= 10 ? 60 + 2 * k : k <= 20 ? 80 : 80 - 2 * (k - 20));
        }

        var hr = new SleepHr().SleepHrAnalisys(trial);

        Assert.Equal(2, Value(hr, ParameterCode.OXI_SLEEP_HR_VAR_NUM));
        Assert.Equal(2, Value(hr, ParameterCode.OXI_SLEEP_HR_INDEX));   // 2 rises in 3600 s with a pulse
    }

    [Fact]
    public void HolterRunCountsDesaturationsInWholePercent()
    {
        // The Holter analysis reports under the same OXI_SLEEP codes as the sleep analysis. Its
        // longest desaturation equals the 26 s of each identical dip.
        var holter = new HolterOximetry().HolterOximetryAnalisys(Curve(SleepCurve(600, 2000)));

        Assert.Equal(2, Value(holter, ParameterCode.OXI_SLEEP_NUMDESAT));
        Assert.Equal(88, Value(holter, ParameterCode.OXI_SLEEP_MINSATUR));
        Assert.Equal(8, Value(holter, ParameterCode.OXI_SLEEP_MAXDROP));
        Assert.Equal(26, Value(holter, ParameterCode.OXI_SLEEP_MAXDESATLEN));
    }

    /// <summary>
    /// Points 0-199 are at 97 and points 200-299 are at 88, so every point under 90 is also the
    /// minimum.
    /// </summary>
    static TrialOxi GenericCurve()
    {
        // 200 s at 97 %, then 100 s at 88 %, pulse 70
        return Curve(Enumerable.Repeat((byte)97, 200).Concat(Enumerable.Repeat((byte)88, 100)).ToList());
    }

    [Fact]
    public void GenericRunGivesMinMaxMeanBaselineAndTimesBelowThresholds()
    {
        var trial = new ObreVan.GenericOximetry().GenericOximetryAnalysis(GenericCurve());

        Assert.Equal(88, Value(trial, ParameterCode.OXI_GENERIC_SPO2MIN));
        Assert.Equal(97, Value(trial, ParameterCode.OXI_GENERIC_SPO2MAX));
        Assert.Equal(94, Value(trial, ParameterCode.OXI_GENERIC_SPO2AVG));       // (200*97 + 100*88) / 300
        Assert.Equal(97, Value(trial, ParameterCode.OXI_GENERIC_BASE));          // mean of the first 180 s
        // As in the first test, the expected time below 90 is the count of such points minus one
        // second: 100 - 1 = 99.
        Assert.Equal(99, Value(trial, ParameterCode.OXI_GENERIC_T90));
        // 88 is not below 88, so no point counts toward T88.
        Assert.Equal(0, Value(trial, ParameterCode.OXI_GENERIC_T88));
        Assert.Equal(1, Value(trial, ParameterCode.OXI_GENERIC_LOWSPO2EVENTS));  // one stretch below 89 % longer than 20 s
        // This matches one 12-second change of 9 (97 to 88) averaged over 24 comparisons.
        Assert.Equal(9 / 24.0, Value(trial, ParameterCode.OXI_GENERIC_DELTAINDEX), 6);
        Assert.Equal(70, Value(trial, ParameterCode.OXI_GENERIC_HRAVG));
        // Duration is the last timestamp minus the first: 300 points at 1 s span 299 s.
        Assert.Equal(TimeSpan.FromSeconds(299), trial.Duration);
    }

    [Fact]
    public void GenericRunLeavesArtifactPointsOut()
    {
        var trial = GenericCurve();
        // The window 200-299 covers every 88 point, including the last one at 299. A minimum of 97
        // therefore shows that the end time is treated as inside the artifact.
        trial.Artifacts = new List<TrialOxiArtifact> { new() { StartTime = T0.AddSeconds(200), EndTime = T0.AddSeconds(299) } };

        // The return value is ignored because the analysis writes its parameters onto the trial it
        // is given.
        new ObreVan.GenericOximetry().GenericOximetryAnalysis(trial);

        Assert.Equal(97, Value(trial, ParameterCode.OXI_GENERIC_SPO2MIN));
        Assert.Equal(0, Value(trial, ParameterCode.OXI_GENERIC_T90));
    }

    [Fact]
    public void SpotRunTakesAnalysisTimeFromBaselinePoints()
    {
        var trial = GenericCurve();
        trial.TrialSubType = TrialSubTypeCode.OxiSpot;
        // Only the first 120 points are Baseline. For a spot run the expected analysis time is
        // their span, 120 points minus one second.
        foreach (var p in trial.CurvePoints.Cast<CurvePointOxi>().Take(120)) p.PhaseType = PhaseType.Baseline;

        new ObreVan.GenericOximetry().GenericOximetryAnalysis(trial);

        Assert.Equal(TimeSpan.FromSeconds(119), trial.AnalysisTime);
    }

    [Fact]
    public void EmptyCurveGivesZeroResults()
    {
        // Curves with no points must give zeros rather than throw from a minimum or average taken
        // over nothing.
        var generic = new ObreVan.GenericOximetry().GenericOximetryAnalysis(Curve(new List<byte>()));
        var sleep = new SleepOximetry().SleepOximetryAnalisys(Curve(new List<byte>()));

        Assert.Equal(0, Value(generic, ParameterCode.OXI_GENERIC_SPO2MIN));
        Assert.Equal(0, Value(generic, ParameterCode.OXI_GENERIC_HRAVG));
        Assert.Equal(0, Value(sleep, ParameterCode.OXI_SLEEP_ODI));
        Assert.Equal(0, Value(sleep, ParameterCode.OXI_SLEEP_NOD89EVENTS));
    }

    /// <summary>
    /// The walk phase is not given. The walk values the tests expect come from points 60-119,
    /// between the end of the baseline phase and the start of the recovery phase.
    /// </summary>
    static TrialOxi WalkCurve()
    {
        // baseline 0-59 s at 97 %, walk 60-89 s at 94 % and 90-119 s at 91 %, recovery 120-129 s at 93 % then 97 %
        var spo2 = new List<byte>();
        spo2.AddRange(Enumerable.Repeat((byte)97, 60));
        spo2.AddRange(Enumerable.Repeat((byte)94, 30));
        spo2.AddRange(Enumerable.Repeat((byte)91, 30));
        spo2.AddRange(Enumerable.Repeat((byte)93, 10));
        spo2.AddRange(Enumerable.Repeat((byte)97, 50));
        var trial = Curve(spo2, hr: 80);
        trial.TrialSubType = TrialSubTypeCode.Oxi6MWT;
        trial.Phases = new List<TrialOxiPhase>
        {
            new() { StartTime = T0, EndTime = T0.AddSeconds(60), OxiPhase = new OxiPhase { PhaseType = PhaseType.Baseline } },
            new() { StartTime = T0.AddSeconds(120), EndTime = T0.AddSeconds(180), OxiPhase = new OxiPhase { PhaseType = PhaseType.Recovery } },
        };
        return trial;
    }

    [Fact]
    public void WalkTestGivesMinimumSpO2AndRecoveryTime()
    {
        var trial = WalkCurve();

        // The last two arguments are height and weight, as the later test passes patient.Height
        // and patient.Weight in the same places.
        var result = new ObreVan.WalkTestAnalysis().Get6MwtParams(trial, trial.TimeStep_sec, 175, 70);

        Assert.Equal(97, Value(result, ParameterCode.OXI_6WT_BASELINE_SPO2AVG));
        Assert.Equal(91, Value(result, ParameterCode.OXI_6WT_WALK_SPO2MIN));
        // Worked: (30 * 94 + 30 * 91) / 60 = 92.5.
        Assert.Equal(92.5, Value(result, ParameterCode.OXI_6WT_WALK_SPO2AVG));
        Assert.Equal(94, Value(result, ParameterCode.OXI_WALK_SPO2_START));
        Assert.Equal(91, Value(result, ParameterCode.OXI_WALK_SPO2_END));
        // The threshold is 0.99 * 97 = 96.03. Recovery starts at point 120, points 120-129 at 93
        // stay below it, and point 130 at 97 is the first to reach it.
        Assert.Equal(10, Value(result, ParameterCode.OXI_6WT_POSTWALK_TIME));    // first point >= 99 % of baseline is the 11th of recovery
        Assert.Equal(59, Value(result, ParameterCode.OXI_6WT_T2_TIMESEC));       // all 60 walk points are 2 % below baseline
        Assert.Equal(29, Value(result, ParameterCode.OXI_6WT_T4_TIMESEC));       // the 30 points at 91 % are 4 % below
        Assert.Equal(59, Value(result, ParameterCode.OXI_6WT_WALK_TIME));
    }

    [Fact]
    public void WalkTestWithoutRecoveryBackToBaselineMarksRecoveryTimeMissing()
    {
        var trial = WalkCurve();
        // From point 130 on, the curve stays at 93, under 96.03, so recovery never reaches
        // baseline and -1 stands for that.
        foreach (var p in trial.CurvePoints.Cast<CurvePointOxi>().Skip(130)) p.SpO2 = 93;

        var result = new ObreVan.WalkTestAnalysis().Get6MwtParams(trial, trial.TimeStep_sec, 175, 70);

        Assert.Equal(-1, Value(result, ParameterCode.OXI_6WT_POSTWALK_TIME));
    }

    [Theory]
    [InlineData(GenderCode.Male, 1000, 660.8)]    // 160 cm * 1000 steps * 413 / 100000
    [InlineData(GenderCode.Female, 1000, 664)]    // 160 cm * 1000 steps * 415 / 100000
    public void DistanceFromStepsDependsOnGenderAndHeight(GenderCode gender, int steps, double expected)
    {
        // The patient carries only gender and height, which are enough here for the step-based
        // distance.
        var patient = new Patient { Gender = gender, Height = 160 };

        Assert.Equal(expected, ObreVan.WalkTestAnalysis.CalculateDistanceFromSteps(patient, steps), 6);
    }

    [Fact]
    public void HeartRateRiseUnderAnArtefactIsLeftOut()
    {
        var trial = Curve(Enumerable.Repeat((byte)96, 3600).ToList(), hr: 60);
        var points = trial.CurvePoints.Cast<CurvePointOxi>().ToList();
        foreach (var s in new[] { 600, 2000 })
        {
            // The same 20-beat rises as in the earlier test, at 600 and 2000. The first artifact
            // window below covers the whole rise at 2000.
            for (int k = 0; k <= 30; k++) points[s + k].HeartRate = (short)(k <= 10 ? 60 + 2 * k : k <= 20 ? 80 : 80 - 2 * (k - 20));
        }
        // a rise of 8 beats, counted only from a false low of 50 bpm before it
        for (int k = 0; k < 5; k++) points[2990 + k].HeartRate = 50;
        // Traced: 60 rises to 68 at k = 4, holds to k = 8, and falls back to 60 at k = 12. That is
        // 8 beats above 60, or 18 above the false 50 that the second artifact window removes.
        for (int k = 0; k <= 12; k++) points[3000 + k].HeartRate = (short)(k <= 4 ? 60 + 2 * k : k <= 8 ? 68 : 68 - 2 * (k - 8));
        trial.Artifacts = new List<TrialOxiArtifact>
        {
            new() { StartTime = T0.AddSeconds(2000), EndTime = T0.AddSeconds(2030) },
            new() { StartTime = T0.AddSeconds(2990), EndTime = T0.AddSeconds(2994) }
        };

        var hr = new SleepHr().SleepHrAnalisys(trial);

        // Only the rise at 600 is left once both artifact windows are taken out.
        Assert.Equal(1, Value(hr, ParameterCode.OXI_SLEEP_HR_VAR_NUM));
    }

    [Fact]
    public void WalkTestPredictedDistanceIsCutToWholeMetres()
    {
        var trial = WalkCurve();
        var patient = new Patient { Gender = GenderCode.Male, Height = 175, Weight = 70, DateOfBirth = new DateTime(1975, 6, 1) };
        var analysis = new ObreVan.WalkTestAnalysis();

        // as the results view runs it: the predicted distance first, then the walk-test parameters
        analysis.WalkTestPredictedDistanceMeters(patient, trial.DateAndTime, 500);
        var result = analysis.Get6MwtParams(trial, trial.TimeStep_sec, patient.Height, patient.Weight);

        // 641.55 is expected as 641, so the value is cut rather than rounded.
        Assert.Equal(641, Value(result, ParameterCode.OXI_6WT_DISTANCE_PREDICTED));   // (757 * 175 - 502 * 50 - 176 * 70 - 30900) / 100 = 641.55
    }

    [Fact]
    public void WalkTestPredictedDistanceInFeetConvertsThePredictionAsItsLln()
    {
        var trial = WalkCurve();
        var patient = new Patient { Gender = GenderCode.Male, Height = 175, Weight = 70, DateOfBirth = new DateTime(1975, 6, 1) };
        var analysis = new ObreVan.WalkTestAnalysis();

        // This call takes no trial time, unlike the metre version.
        analysis.WalkTestPredictedDistanceFeet(patient, 500);
        var result = analysis.Get6MwtParams(trial, trial.TimeStep_sec, patient.Height, patient.Weight);

        // both values go through the same conversion, 153 apart before it
        Assert.Equal(Math.Round(153 * 0.3048), Value(result, ParameterCode.OXI_6WT_DISTANCE_PREDICTED) - Value(result, ParameterCode.OXI_6WT_DISTANCE_PREDICTED_LLN));
    }

    [Fact]
    public void HolterRunOfNineteenHoursIsAnalysedToTheEnd()
    {
        // 70000 s at 96 %, 34000 s of them at 88 %, a dip and a pulse rise after point 65535
        var spo2 = Enumerable.Repeat((byte)96, 70000).ToList();
        // Points 20000-53999 are 34000 points at 88, and the expected time below 89 is again the
        // count minus one: 33999.
        for (int k = 20000; k < 54000; k++) spo2[k] = 88;
        // The dip and pulse rise sit at 66000, past 65535, so a count that stopped there would
        // miss them.
        for (int k = 0; k <= 8; k++) spo2[66000 + k] = (byte)(96 - k);
        for (int k = 9; k <= 18; k++) spo2[66000 + k] = 88;
        for (int k = 19; k <= 26; k++) spo2[66000 + k] = (byte)(88 + (k - 18));
        var trial = Curve(spo2, hr: 60);
        var points = trial.CurvePoints.Cast<CurvePointOxi>().ToList();
        for (int k = 0; k <= 30; k++) points[66000 + k].HeartRate = (short)(k <= 10 ? 60 + 2 * k : k <= 20 ? 80 : 80 - 2 * (k - 20));

        // as the Holter results screen and the Holter report run it
        var holter = new HolterOximetry().HolterOximetryAnalisys(trial);
        var hr = new SleepHr().SleepHrAnalisys(trial);
        var report = new SleepOximetry().SleepOximetryAnalisys(trial);

        Assert.Equal(33999, Value(holter, ParameterCode.OXI_SLEEP_NOD89DURATION));
        // A count of 1 means the long 88 plateau is not counted as a desaturation, only the late
        // dip.
        Assert.Equal(1, Value(holter, ParameterCode.OXI_SLEEP_NUMDESAT));
        Assert.Equal(1, Value(hr, ParameterCode.OXI_SLEEP_HR_VAR_NUM));
        Assert.Equal(33999, Value(report, ParameterCode.OXI_SLEEP_NOD89DURATION));
        Assert.Equal(1, Value(report, ParameterCode.OXI_SLEEP_NUMDESAT));
    }

    [Fact]
    public void WalkTestDeltaIndexComparesEachPointWithTheOneTwelveSecondsBefore()
    {
        var trial = WalkCurve();

        var result = new ObreVan.WalkTestAnalysis().Get6MwtParams(trial, trial.TimeStep_sec, 175, 70);

        // The four differences are 0, 0, 3 and 0, and their mean is 3/4 = 0.75.
        Assert.Equal(0.75, Value(result, ParameterCode.OXI_6WT_WALK_DELTAINDEX), 6);   // 94-94, 94-94, 94-91, 91-91
    }

    [Fact]
    public void WalkTestMinimumSpO2IsKeptPastAnArtefact()
    {
        var trial = WalkCurve();
        // Point 140 lies in recovery after the 93 stretch at 120-129. The minimum found before the
        // artefact must survive it.
        trial.CurvePoints.Cast<CurvePointOxi>().ElementAt(140).ArtefactPoint = 1;

        var result = new ObreVan.WalkTestAnalysis().Get6MwtParams(trial, trial.TimeStep_sec, 175, 70);

        Assert.Equal(93, Value(result, ParameterCode.OXI_6WT_POSTWALK_SPO2MIN));
    }

    [Fact]
    public void GenericRunAtOneHundredPercentGivesMinimumOfOneHundred()
    {
        // With every point at 100, the minimum must come from the data, 100, and not fall back to
        // a lower value.
        var trial = new ObreVan.GenericOximetry().GenericOximetryAnalysis(Curve(Enumerable.Repeat((byte)100, 300).ToList()));

        Assert.Equal(100, Value(trial, ParameterCode.OXI_GENERIC_SPO2MIN));
    }

    [Fact]
    public void GenericRunShorterThanTwelveSecondsGivesDeltaIndexZero()
    {
        // Ten points do not fill a single 12-second comparison, so the index stays 0.
        var trial = new ObreVan.GenericOximetry().GenericOximetryAnalysis(Curve(Enumerable.Repeat((byte)97, 10).ToList()));

        Assert.Equal(0, Value(trial, ParameterCode.OXI_GENERIC_DELTAINDEX));
    }
}
