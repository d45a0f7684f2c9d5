/*
 * Exercises the spirometry interpretation pipeline from start to finish. Each test builds a
 * session for one fixed patient, appends FVC trials with chosen FVC and FEV1 through AddTrial, and
 * runs CalculateSessionInterpretation through Interpret. It then checks acceptability, quality
 * grades, repeatability, best values, interpretation and bronchodilator response on
 * SpirometryDetails. AddTrial reads the session's current trial count, so the order in which
 * trials are added sets their times and small per-trial offsets. The last two tests run the same
 * work through VeldaTiaService over an archive, one of them alongside an oximetry session.
 */
using BradeRio;
using VeldaTia;
using VeldaTia.Oximetry;
using VeldaTia.Spirometry;
using VeldaTia.Spirometry.Extensions;
using Xunit;

namespace DrataRa.Tests;

public class VeldaTiaTests
{
    /// <summary>
    /// Fixed reference instant: the patient is born exactly 50 years before it and every trial time
    /// is an offset from it, so age and trial times never depend on the clock.
    /// </summary>
    static readonly DateTime Day = new(2026, 5, 4, 10, 0, 0);

    // VEXT, PEF time, no cough, FET, end flow and plateau flags set: an acceptable blow (ATS/ERS 2005 quality index)
    const int GoodBlow = 128 | 64 | 32 | 16 | 8 | 2048;

    /// <summary>
    /// Creates an empty session for a 50-year-old male, 175 cm and 75 kg, dated Day. Every
    /// spirometry test uses this patient, and AddTrial supplies predicted values as constants.
    /// </summary>
    static SessionSpiro Session()
    {
        var patient = new Patient { DateOfBirth = Day.AddYears(-50), Gender = GenderCode.Male, Height = 175, Weight = 75 };
        return new SessionSpiro(patient, Day);
    }

    /// <summary>
    /// Appends one FVC trial with fixed predicted values (FVC 4.50, FEV1 3.60, FEV1/FVC 80), so
    /// percent of predicted follows from the inputs: FVC 3.00 gives 67 %. FEV1/FVC is fev1/fvc*100
    /// rounded to two places, e.g. 3.60/4.50 gives 80. The trial count on entry (0 for the first)
    /// adds one minute per earlier trial to the time. It also lowers PEF by 0.1 and FEF25-75 by
    /// 0.05 per earlier trial, so the first trial has the largest of both. Z-scores stay 0 unless a
    /// test passes them.
    /// </summary>
    static TrialSpiro AddTrial(SessionSpiro session, double fvc, double fev1, int quality = GoodBlow,
        PrePostTrialCode prePost = PrePostTrialCode.Pre, double fef2575 = 3.5, double fev1FvcZ = 0, double fvcZ = 0, double fev1Z = 0)
    {
        // Builds one parameter from its measured, predicted and z-score values; z defaults to 0.
        ParameterSpiro P(ParameterCode code, double value, double predicted, double z = 0) =>
            new(code, value) { PredictedValue = predicted, zScoreValue = z };
        var trial = new TrialSpiro
        {
            Session = session, TrialType = TrialTypeCode.FVC, PrePostTrial = prePost, QualityIndex = quality,
            DateAndTime = Day.AddMinutes(session.Trials.Count),
        };
        trial.Parameters = new List<Parameter>
        {
            P(ParameterCode.FVC, fvc, 4.50, fvcZ), P(ParameterCode.FEV1, fev1, 3.60, fev1Z),
            P(ParameterCode.FEV1FVC, Math.Round(fev1 / fvc * 100, 2), 80, fev1FvcZ),
            P(ParameterCode.PEF, 9.0 - session.Trials.Count * 0.1, 9.5), P(ParameterCode.FEF2575, fef2575 - session.Trials.Count * 0.05, 3.5),
            P(ParameterCode.FEV3, fvc - 0.2, 4.3), P(ParameterCode.FET, 8, 0),
        };
        // Added only after the count was read above, so that count equals this trial's index in
        // the list.
        session.Trials.Add(trial);
        return trial;
    }

    /// <summary>
    /// Uses ERS/ECCS predicted values, the given grade version and ATS standard, the 2005 automatic
    /// interpretation and acceptable-first best selection, then interprets the session without
    /// forcing a best trial.
    /// </summary>
    static SessionSpiro Interpret(SessionSpiro session, QualityControlGradeVersion version = QualityControlGradeVersion.ATS_ERS_2005,
        AtsStandard standard = AtsStandard.ATS_2015)
    {
        var config = new VeldaTiaConfiguration(PredictedValuesProvider.ERS_ECCS, null, version,
            AutomaticInterpretationVersion.ATS_ERS_2005, BestSelectionCriteria.AcceptableFirst, false) { AtsStandard = standard };
        return session.CalculateSessionInterpretation(false, config, new ForcedBestTrialConfiguration());
    }

    /// <summary>
    /// Three good blows with FVC 4.50, 4.42 and 4.40. Lowering the second and third FEV1 widens the
    /// FEV1 spread: 3.42 and 3.40 leave the two largest FEV1 values 0.18 L apart.
    /// </summary>
    static SessionSpiro GoodSession(double fev1Second = 3.55, double fev1Third = 3.50)
    {
        var session = Session();
        AddTrial(session, 4.50, 3.60);
        AddTrial(session, 4.42, fev1Second);
        AddTrial(session, 4.40, fev1Third);
        return session;
    }

    [Fact]
    public void ThreeGoodTrialsAreAcceptableRepeatableGradedAAndGiveTheBestValues()
    {
        // Default FEV1 values are 3.60, 3.55 and 3.50, so the two best differ by 0.05 L.
        var session = Interpret(GoodSession());
        var d = session.SpirometryDetails;

        Assert.All(session.SpiroTrials, t => Assert.True(t.IsAcceptable));
        Assert.All(session.SpiroTrials, t => Assert.Equal(new[] { QualityMessage.GoodBlow }, t.QualityMessages));
        Assert.Equal(QualityControlGradeCode.A, d.ATS2005QualityControlGradePRE);   // best two FEV1 0.05 L apart, FEF25-75 0.05 L apart
        Assert.True(d.FvcPreRepeatability);                                          // 4.50 - 4.42 <= 0.15
        Assert.True(d.Fev1PreRepeatability);
        // Ranks follow insertion order here, matching the steadily falling FVC and FEV1 of the
        // three trials.
        Assert.Equal(new[] { 0, 1, 2 }, session.SpiroTrials.Select(t => t.BestOrder));
        Assert.Equal(4.50, d.GetBestAndPredictedValue(ParameterCode.FVC));
        Assert.Equal(3.60, d.GetBestAndPredictedValue(ParameterCode.FEV1));
        Assert.Equal(80, d.GetBestAndPredictedValue(ParameterCode.FEV1FVC));
        // 3.60 - 3.55 = 0.05, compared to six decimal places so floating-point rounding does not
        // fail the test.
        Assert.Equal(0.05, d.VariabilityFev1, 6);
    }

    [Fact]
    public void PoorTrialsAreUnacceptableNotRepeatableAndGradedF()
    {
        var session = Session();
        // Quality index 0 sets none of the flags that make up GoodBlow, so every blow fails
        // acceptability.
        AddTrial(session, 4.50, 3.60, quality: 0);
        AddTrial(session, 4.00, 3.20, quality: 0);
        AddTrial(session, 3.80, 3.00, quality: 0);

        Interpret(session);
        var d = session.SpirometryDetails;

        Assert.All(session.SpiroTrials, t => Assert.False(t.IsAcceptable));
        Assert.All(session.SpiroTrials, t => Assert.Equal(AcceptabilityStatus.NotAcceptable, t.TrialAcceptability));
        Assert.Contains(QualityMessage.RepeatTestAndStartFaster, session.SpiroTrials.First().QualityMessages);
        Assert.Contains(QualityMessage.ExhaleForALongerTime, session.SpiroTrials.First().QualityMessages);
        Assert.Equal(QualityControlGradeCode.F, d.ATS2005QualityControlGradePRE);
        Assert.False(d.FvcPreRepeatability);                                         // 4.50 - 4.00 > 0.15
        Assert.False(d.Fev1PreRepeatability);
        Assert.Equal(4.50, d.GetBestAndPredictedValue(ParameterCode.FVC));           // best of all when none is acceptable
    }

    [Fact]
    public void PoorTrialGivesItsManeuverErrors()
    {
        var session = Session();
        AddTrial(session, 4.50, 3.60, quality: 0);
        AddTrial(session, 4.00, 3.20, quality: 0);
        Interpret(session);

        // The expected list ends with a repeatability error, consistent with the 0.40 L FEV1 gap
        // between the two trials; the other errors match the empty quality index.
        var errors = session.SpiroTrials.First().GetFvcManeuverErrors();

        Assert.Equal(new[]
        {
            FvcManeuverError.VariableEffortOverTime, FvcManeuverError.ExpirationNotForcedEnough, FvcManeuverError.CoughDuringForcedExpiration,
            FvcManeuverError.ForcedExpirationNotProlongedEnough, FvcManeuverError.UnacceptableRepeatabilityOfTheSpirometryTests,
        }, errors);
    }

    [Theory]
    [InlineData(QualityControlGradeVersion.ATS_2017)]
    [InlineData(QualityControlGradeVersion.ATS_2019)]
    [InlineData(QualityControlGradeVersion.ATS_2021)]
    public void EachGradeVersionGradesFev1SpreadOf180mlAsC(QualityControlGradeVersion version)
    {
        // FEV1 3.42 and 3.40 against 3.60 puts the gap at 0.18 L, while FVC 4.50 and 4.42 stay
        // 0.08 L apart, hence FVC grade A.
        var session = Interpret(GoodSession(3.42, 3.40), version);

        Assert.Equal(QualityControlGradeCode.C, session.SpirometryDetails.Fev1QualityControlGrade);  // 0.15 < 3.60 - 3.42 <= 0.20
        Assert.Equal(QualityControlGradeCode.A, session.SpirometryDetails.FvcQualityControlGrade);
        // ATS_2021 is expected to be reported as ATS_2019; the other versions are reported as
        // themselves.
        Assert.Equal(version == QualityControlGradeVersion.ATS_2021 ? QualityControlGradeVersion.ATS_2019 : version,
            session.SpirometryDetails.QualityControlGradeVersion);
    }

    [Fact]
    public void Ats2005GradesFev1SpreadOf180mlAsC()
    {
        // The same 0.18 L FEV1 gap, graded under the default 2005 version.
        var session = Interpret(GoodSession(3.42, 3.40));

        Assert.Equal(QualityControlGradeCode.C, session.SpirometryDetails.ATS2005QualityControlGradePRE);
    }

    [Theory]
    [InlineData(4.50, 3.60, Interpretation.NormalSpirometry)]                                   // FEV1/FVC 80 %, FVC 100 % pred
    [InlineData(4.50, 2.40, Interpretation.ModerateObstruction)]                                // FEV1/FVC 53 %, FEV1 67 % pred
    [InlineData(3.00, 2.70, Interpretation.ModerateRestriction)]                                // FEV1/FVC 90 %, FVC 67 % pred
    [InlineData(3.30, 2.10, Interpretation.ObstructionAndPossibleRestrictionModeratelySevere)]  // FEV1/FVC 64 %, FVC 73 %, FEV1 58 % pred
    public void PreInterpretationFromPercentOfPredicted(double fvc, double fev1, Interpretation expected)
    {
        var session = Session();
        AddTrial(session, fvc, fev1);
        // The second trial is 0.05 L lower in both FVC and FEV1, within the 0.15 L repeatability
        // spread, so the first trial's percent of predicted decides.
        AddTrial(session, fvc - 0.05, fev1 - 0.05);

        Interpret(session);

        Assert.Equal(expected, session.SpirometryDetails.InterpretationPre);
    }

    [Theory]
    [InlineData(-1.0, -0.5, -0.5, Interpretation.NormalSpirometry)]
    [InlineData(-2.0, -0.5, -1.0, Interpretation.PossibleObstruction)]
    [InlineData(-2.0, -0.5, -3.0, Interpretation.ModerateLungFunctionImpairment)]
    [InlineData(-2.0, -2.0, -4.5, Interpretation.SevereLungFunctionImpairmentAndPossibleRestriction)]
    [InlineData(-1.0, -2.0, -1.8, Interpretation.PossibleRestriction)]
    public void Ats2021InterpretationFromZScoresAgainstLowerLimit(double fev1FvcZ, double fvcZ, double fev1Z, Interpretation expected)
    {
        var session = Session();
        // Both trials carry identical z-scores, so the result does not depend on which one is
        // chosen as best.
        AddTrial(session, 4.50, 3.60, fev1FvcZ: fev1FvcZ, fvcZ: fvcZ, fev1Z: fev1Z);
        AddTrial(session, 4.45, 3.55, fev1FvcZ: fev1FvcZ, fvcZ: fvcZ, fev1Z: fev1Z);

        Interpret(session, standard: AtsStandard.ATS_2021);

        Assert.Equal(expected, session.SpirometryDetails.InterpretationPre);
    }

    /// <summary>
    /// Two pre trials give best FEV1 2.40, which is 67 % of the 3.60 predicted with a 53 % ratio to
    /// FVC 4.50. Two post trials follow, the first with FEV1 postFev1 and the second 0.05 L lower,
    /// so the best post FEV1 is postFev1.
    /// </summary>
    static SessionSpiro PrePostSession(double postFev1)
    {
        var session = Session();
        AddTrial(session, 4.50, 2.40);
        AddTrial(session, 4.45, 2.35);
        AddTrial(session, 4.55, postFev1, prePost: PrePostTrialCode.Post);
        AddTrial(session, 4.50, postFev1 - 0.05, prePost: PrePostTrialCode.Post);
        return session;
    }

    [Theory]
    [InlineData(2.90, AtsStandard.ATS_2015, BronchoDilatationResult.Reversible)]     // +0.5 L, +21 %, post FEV1 81 % pred
    [InlineData(2.55, AtsStandard.ATS_2015, BronchoDilatationResult.NoSignificant)]  // +0.15 L
    [InlineData(2.80, AtsStandard.ATS_2015, BronchoDilatationResult.NonReversible)]  // +0.4 L, +17 %, post FEV1 78 % pred
    [InlineData(2.80, AtsStandard.ATS_2019, BronchoDilatationResult.NonReversible)]  // +11 % of predicted
    [InlineData(2.70, AtsStandard.ATS_2019, BronchoDilatationResult.NoSignificant)]  // +8 % of predicted
    public void BronchodilatorResponseFromPreAndPostBestFev1(double postFev1, AtsStandard standard, BronchoDilatationResult expected)
    {
        // The response is measured from the best pre FEV1 of 2.40; e.g. post 2.70 adds 0.30 L.
        var session = Interpret(PrePostSession(postFev1), standard: standard);

        Assert.Equal(expected, session.SpirometryDetails.BronchoDilatationAnalysis);
        Assert.Equal(postFev1, session.SpirometryDetails.GetBestPostValue(ParameterCode.FEV1));
    }

    [Fact]
    public void PostInterpretationGradesObstructionFromPostFev1()
    {
        var session = Interpret(PrePostSession(2.90));  // pre FEV1 67 % pred, post FEV1 81 % pred

        Assert.Equal(Interpretation.ModerateObstruction, session.SpirometryDetails.InterpretationPre);
        Assert.Equal(Interpretation.MildObstruction, session.SpirometryDetails.InterpretationPostBd);
    }

    [Fact]
    public void ServiceInterpretsEverySessionOfAnArchive()
    {
        var archive = new Archive();
        var spiro = GoodSession();
        var oxi = new SessionOxi(spiro.Patient, Day);
        var trial = new TrialOxi { Session = oxi, TrialType = TrialTypeCode.Oximetry, TimeStep_sec = 1 };
        // 240 one-second samples all carrying the same two values, so the average SpO2 must come
        // out as exactly 95.
        trial.CurvePoints = Enumerable.Range(0, 240).Select(i => (CurvePoint)new CurvePointOxi(Day.AddSeconds(i), 95, 72)).ToList();
        oxi.Trials.Add(trial);
        archive.Sessions.Add(spiro);
        archive.Sessions.Add(oxi);
        var config = VeldaTiaConfiguration.GenerateDefault();

        // Blocks on the returned task so the assertions run only after both sessions are
        // interpreted.
        new VeldaTiaService(archive, null, null, config).GetSessionsInterpretationAsync(false).GetAwaiter().GetResult();

        Assert.Equal(Interpretation.NormalSpirometry, spiro.SpirometryDetails.InterpretationPre);
        Assert.Equal(95, trial.Parameters.Single(p => p.Code == ParameterCode.OXI_GENERIC_SPO2AVG).MeasuredValue);
    }

    [Fact]
    public void AsyncServiceReportsCompletion()
    {
        var archive = new Archive();
        archive.Sessions.Add(GoodSession());
        ArchiveInterpretedArgs done = null;
        var previous = SynchronizationContext.Current;
        // A plain context is installed for the duration of the call and the previous one is
        // restored in finally, so later tests see the context they started with.
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            new VeldaTiaService(archive, null, (s, e) => done = e, VeldaTiaConfiguration.GenerateDefault())
                .GetSessionsInterpretationAsync(false).GetAwaiter().GetResult();
        }
        finally { SynchronizationContext.SetSynchronizationContext(previous); }

        // done stays null if the callback never ran, and the null-conditional then yields null,
        // failing the comparison with 1.
        Assert.Equal(1, done?.NumOfRecords);
    }
}
