/*
 * Checks predicted-value calculations for spirometry parameters across the reference-equation
 * providers. The tests cover predicted value, lower limit of normal and z-score for one parameter,
 * and whole parameter sets per patient. They also cover hand-over to a secondary provider outside
 * a table's age range, ethnic correction factors, standard grouping, and session-level calculation
 * including the ELA lung age. Patients share one birth date, and a wanted age becomes a test date
 * through AtAge. Single-parameter tests go through Predict, which fills a ParameterSpiro in place.
 * Session tests go through Session, which seeds the best values before CalculateSessionPredicted
 * or CalculateZScoreBest runs.
 */
using BradeRio;
using TordaTix.Extensions;
using TordaTix.Utilities;
using Xunit;

namespace DrataRa.Tests;

/// <summary>
/// TordaTix predicted values. Expected numbers are worked out by hand from the equations and
/// tables in 020_TordaTix (e = 2.7183 in the GLI files, 2.718 in the Wang files).
/// </summary>
public class TordaTixTests
{
    /// <summary>
    /// Shared birth date for the patients built here; age reaches the calculations only through the
    /// test date that AtAge derives from it.
    /// </summary>
    private static readonly DateTime Dob = new(1980, 1, 1);

    // (date - birth).TotalDays / 365.25 gives whole years exactly for these offsets
    private static DateTime AtAge(double years) => Dob.AddDays(years * 365.25);

    /// <summary>
    /// Builds a male patient of the given height and weight 75 born on Dob; ethnicity defaults to
    /// Caucasian, whose correction factor the ethnic test expects to be 1.0, so volumes come out
    /// uncorrected.
    /// </summary>
    private static Patient Man(double height, EthnicCode ethnic = EthnicCode.Caucasian) =>
        new(Dob, GenderCode.Male, height, 75, ethnic);

    /// <summary>
    /// Computes one parameter in place: GetPredictedValue fills PredictedValue, LlnValue and
    /// zScoreValue on the new ParameterSpiro from patient, provider and test date, and that object
    /// is returned for the asserts. Measured defaults to 0, which the tests treat as no
    /// measurement, and secondary is the provider expected to answer where the primary has no
    /// equation for the age.
    /// </summary>
    private static ParameterSpiro Predict(PredictedValuesProvider provider, Patient patient, double age, ParameterCode code,
        double measured = 0, PredictedValuesProvider? secondary = null)
    {
        var parameter = new ParameterSpiro(code) { MeasuredValue = measured };
        parameter.GetPredictedValue(patient, provider, AtAge(age), secondary);
        return parameter;
    }

    [Fact]
    public void GliRaceNeutral_PredictsFev1FvcSetFromNeutralSplines()
    {
        // man, 175 cm, 40 years: neutral M/S splines of age 40 (Calculate_Xpline.NeutralMsplineTable and .NeutralSsplineTable)
        var values = Man(175).GetPredictedValues(PredictedValuesProvider.GLI_Race_Neutral, null, AtAge(40),
            ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC);

        Assert.Equal(4.698651, values[ParameterCode.FVC], 5);
        Assert.Equal(3.83549, values[ParameterCode.FEV1], 5);
        Assert.Equal(81.50247, values[ParameterCode.FEV1FVC], 4);
    }

    [Fact]
    public void GliRaceNeutral_LlnAndZScore()
    {
        var fev1 = Predict(PredictedValuesProvider.GLI_Race_Neutral, Man(175), 40, ParameterCode.FEV1, measured: 3.5);
        var ratio = Predict(PredictedValuesProvider.GLI_Race_Neutral, Man(175), 40, ParameterCode.FEV1FVC);

        // Measured 3.5 against the predicted 3.83549 of the set test gives the negative z-score;
        // the ratio still receives an LLN although it has no measured value.
        Assert.Equal(2.93886, fev1.LlnValue, 4);
        Assert.Equal(-0.62700, fev1.zScoreValue, 4);
        Assert.Equal(71.02147, ratio.LlnValue, 4);
        Assert.Equal(0, ratio.zScoreValue); // no measured value, no z-score
    }

    [Fact]
    public void Knudson_PredictsAdultFev1FvcSetWithLlnAndZScore()
    {
        // With H = 175 and A = 40 the FVC line gives −8.7818 + 14.77 − 1.192 = 4.7962; the FEV1
        // and ratio lines below trace the same way.
        var values = Man(175).GetPredictedValues(PredictedValuesProvider.Knudson_Knudson, null, AtAge(40),
            ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC);
        // The expected LLN and z-score fit a spread of 0.64: (4.16 − 4.7962) / 0.64 = −0.99406 and
        // 4.7962 − 1.645 × 0.64 = 3.7434.
        var fvc = Predict(PredictedValuesProvider.Knudson_Knudson, Man(175), 40, ParameterCode.FVC, measured: 4.16);

        Assert.Equal(4.7962, values[ParameterCode.FVC], 6);     // -8.7818 + 0.0844 H - 0.0298 A
        Assert.Equal(3.9548, values[ParameterCode.FEV1], 6);    // -6.5147 + 0.0665 H - 0.0292 A
        Assert.Equal(82.7765, values[ParameterCode.FEV1FVC], 6); // 108.806 - 0.1201 H - 0.1253 A
        Assert.Equal(3.7434, fvc.LlnValue, 6);
        Assert.Equal(-0.99406, fvc.zScoreValue, 4);
    }

    [Fact]
    public void NhanesWang_AfricanAmericanBoy_ReadsWangTable()
    {
        // NHANES III with an African American patient goes to the African American class; age 10 uses Wang alpha/beta
        var values = Man(140, EthnicCode.AfricanAmerican).GetPredictedValues(PredictedValuesProvider.NHANESIII, null, AtAge(10),
            ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC);
        // Height enters the equations in metres, so 140 cm gives ln 1.40 ≈ 0.33647 and FVC =
        // 2.718^(−0.110 + 0.81325) ≈ 2.0202.
        var fvc = Predict(PredictedValuesProvider.NHANESIII, Man(140, EthnicCode.AfricanAmerican), 10, ParameterCode.FVC);

        Assert.Equal(2.02017, values[ParameterCode.FVC], 4);    // 2.718^(-0.110 + 2.417 ln 1.40)
        Assert.Equal(1.74238, values[ParameterCode.FEV1], 4);   // 2.718^(-0.157 + 2.117 ln 1.40)
        Assert.Equal(86.1625, values[ParameterCode.FEV1FVC], 3); // 2.718^(-0.047 - 0.303 ln 1.40) * 100
        Assert.Equal(1.81882, fvc.LlnValue, 4);
    }

    [Theory]
    [InlineData(2, 0.3054)]  // under 3: GLI hands over to the secondary (Knudson boy: -3.3756 + 0.0409 H)
    [InlineData(97, 0.0)]    // 96 and over: secondary only, none given here
    public void GliRaceNeutral_OutsideAgeRange_UsesSecondaryProvider(double age, double expected)
    {
        // Only the age-2 case gets a secondary, which at 90 cm answers −3.3756 + 3.681 = 0.3054;
        // at 97 with no secondary the expected predicted value is 0, not an exception.
        PredictedValuesProvider? secondary = age < 3 ? PredictedValuesProvider.Knudson_Knudson : null;
        var fvc = Predict(PredictedValuesProvider.GLI_Race_Neutral, Man(90), age, ParameterCode.FVC, secondary: secondary);

        Assert.Equal(expected, fvc.PredictedValue, 6);
    }

    [Theory]
    [InlineData(ParameterCode.EVC, GenderCode.Male, 4, 105)]
    [InlineData(ParameterCode.VC, GenderCode.Female, 90, 160)]
    [InlineData(ParameterCode.IVC, GenderCode.Male, 90, 170)]
    [InlineData(ParameterCode.IC, GenderCode.Female, 4, 105)]
    public void GliRaceNeutral_VolumesOutside5To80_UseSecondaryProvider(ParameterCode code, GenderCode gender, double age, double height)
    {
        // the EVC/IVC/IC/VC/ERV equations hold from 5 to 80, as in the other GLI tables
        var patient = new Patient(Dob, gender, height, 60, EthnicCode.Caucasian);
        // The Knudson_Knudson value is computed first and must be non-zero, so the equality below
        // cannot pass with both sides at 0.
        double knudson = Predict(PredictedValuesProvider.Knudson_Knudson, patient, age, code).PredictedValue;

        Assert.NotEqual(0, knudson);
        Assert.Equal(knudson, Predict(PredictedValuesProvider.GLI_Race_Neutral, patient, age, code, secondary: PredictedValuesProvider.Knudson_Knudson).PredictedValue, 6);
    }

    [Theory]
    [InlineData(ParameterCode.IVC, 3.3062)]  // Knudson man 70-99: -8.7818 + 0.0844 H - 0.0298 A
    [InlineData(ParameterCode.FEV3, 2.98825)] // Knudson man 70-99: -0.031 A + 0.06299 H - 5.245
    public void Chile2014_ManOver84_UsesSecondaryProvider(ParameterCode code, double expected)
    {
        // the men's equations hold from 19 to 84, as for FVC; at 90 the secondary answers
        var value = Predict(PredictedValuesProvider.Chile_2014, Man(175), 90, code, secondary: PredictedValuesProvider.Knudson_Knudson);

        // At A = 90 the secondary gives IVC −8.7818 + 14.77 − 2.682 = 3.3062 and FEV3 −2.79 +
        // 11.02325 − 5.245 = 2.98825.
        Assert.Equal(expected, value.PredictedValue, 6);
    }

    [Fact]
    public void GliCaucasian_GirlUnderFiveIc_UsesSecondaryProvider()
    {
        // Knudson girl under 11: -3.7486 + 0.043 H + 1.373 - 0.01494 H at 100 cm
        var girl = new Patient(Dob, GenderCode.Female, 100, 16, EthnicCode.Caucasian);

        // At 100 cm the secondary's line gives −3.7486 + 4.3 + 1.373 − 1.494 = 0.4304; the primary
        // is the general GLI provider, not an ethnic table.
        var ic = Predict(PredictedValuesProvider.GLI, girl, 4, ParameterCode.IC, secondary: PredictedValuesProvider.Knudson_Knudson);

        Assert.Equal(0.4304, ic.PredictedValue, 6);
    }

    [Theory]
    [InlineData(ParameterCode.FEV1FVC)]
    [InlineData(ParameterCode.FEV1FEV6)]
    [InlineData(ParameterCode.FIV1FIVC)]
    [InlineData(ParameterCode.FEV1VC)]
    public void GliSouthEastAsia_GirlRatioFromThree(ParameterCode code)
    {
        // same girls' ratio equation as GLI Other from age 3, with the offset 0.028543 in place of 0.0106
        var girl = new Patient(Dob, GenderCode.Female, 125, 25, EthnicCode.SouthEastAsian);
        // The GLI_Other value must be non-zero so the scaled comparison is not met by two zeros;
        // the factor 2.7183^0.017943 carries the offset difference through the exponential.
        double other = Predict(PredictedValuesProvider.GLI_Other, girl, 8, code).PredictedValue;

        Assert.NotEqual(0, other);
        Assert.Equal(other * Math.Pow(2.7183, 0.028543 - 0.0106), Predict(PredictedValuesProvider.GLI_SouthEastAsia, girl, 8, code).PredictedValue, 6);
    }

    [Fact]
    public void Knudson_AgeOver99_GivesNoPrediction()
    {
        // At age 100 the expected predicted value is 0, with no exception.
        Assert.Equal(0, Predict(PredictedValuesProvider.Knudson_Knudson, Man(175), 100, ParameterCode.FVC).PredictedValue);
    }

    [Fact]
    public void Ela_WithoutMeasuredFev1_Throws()
    {
        // ELA is requested on its own, with no measured FEV1 given to the patient call, and
        // ArgumentException is expected.
        Assert.Throws<ArgumentException>(() =>
            Man(175).GetPredictedValues(PredictedValuesProvider.Knudson_Knudson, ParameterCode.ELA));
    }

    [Theory]
    [InlineData(EthnicCode.Caucasian, 1.0)]
    [InlineData(EthnicCode.Japanese, 0.89)]
    [InlineData(EthnicCode.KOREAN, 0.9)]
    [InlineData(EthnicCode.SouthEastAsian, 0.87)]
    [InlineData(EthnicCode.OTHER_HISPANIC, 0.85)]
    [InlineData(EthnicCode.MULTIRACIAL, 0.88)]
    public void EthnicGroupCorrection_FactorOnFvc(EthnicCode ethnic, double factor)
    {
        // Caucasian maps to 1.0, meaning no correction; the Japanese 0.89 is the factor seen
        // applied in the next test.
        Assert.Equal(factor, EthnicityUtilities.GetEthnicGroupCorrection(ethnic), 6);
    }

    [Fact]
    public void Knudson_JapanesePatient_VolumesCorrectedRatioNot()
    {
        var values = Man(175, EthnicCode.Japanese).GetPredictedValues(PredictedValuesProvider.Knudson_Knudson, null, AtAge(40),
            ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC);

        // 4.7962 × 0.89 = 4.268618 and 3.9548 × 0.89 = 3.519772, while the FEV1/FVC percentage
        // keeps the uncorrected 82.7765.
        Assert.Equal(4.268618, values[ParameterCode.FVC], 6);
        Assert.Equal(3.519772, values[ParameterCode.FEV1], 6);
        Assert.Equal(82.7765, values[ParameterCode.FEV1FVC], 6);
    }

    [Theory]
    [InlineData(PredictedValuesProvider.NHANESIII_Asian, PredictedProviderStandard.NHANESIII_Standard)]
    [InlineData(PredictedValuesProvider.GLI_Race_Neutral, PredictedProviderStandard.GLI_Standard)]
    [InlineData(PredictedValuesProvider.Knudson_Knudson, PredictedProviderStandard.ERS_Standard)]
    public void GetPredictedProviderStandard_GroupsStandards(PredictedValuesProvider provider, PredictedProviderStandard standard)
    {
        Assert.Equal(standard, provider.GetPredictedProviderStandard());
    }

    /// <summary>
    /// Builds a session at the given age whose best values hold the very ParameterSpiro objects
    /// passed in, so tests read results from their own references after the calculation.
    /// BestPostValues is set to an empty list, so no post values take part.
    /// </summary>
    private static SessionSpiro Session(Patient patient, double age, params ParameterSpiro[] best)
    {
        var session = new SessionSpiro(patient, AtAge(age));
        session.SpirometryDetails.BestAndPredictedValues = best.ToList();
        session.SpirometryDetails.BestPostValues = new List<ParameterSpiro>();
        return session;
    }

    public static TheoryData<PredictedValuesProvider> Standards()
    {
        var data = new TheoryData<PredictedValuesProvider>();
        // Integer values 1 through 31 are cast straight to the enum, so a provider value above 31
        // is not covered by the theory.
        for (int i = 1; i <= 31; i++) data.Add((PredictedValuesProvider)i);
        return data;
    }

    [Theory]
    [MemberData(nameof(Standards))]
    public void CalculateSessionPredicted_EveryStandardReachesItsClass(PredictedValuesProvider provider)
    {
        var session = Session(Man(175), 40, new ParameterSpiro(ParameterCode.FVC), new ParameterSpiro(ParameterCode.FEV1));

        // No secondary provider is given; the assertion only checks that the session records the
        // requested provider as primary.
        session.CalculateSessionPredicted(provider, null, false);

        Assert.Equal(provider, session.SpirometryDetails.PrimaryPredictedProvider);
    }

    [Theory]
    [InlineData(PredictedValuesProvider.GLI, EthnicCode.AfricanAmerican, PredictedValuesProvider.GLI_AfricanDescendent)]
    [InlineData(PredictedValuesProvider.GLI, EthnicCode.NorthEastAsian, PredictedValuesProvider.GLI_NorthEastAsia)]
    [InlineData(PredictedValuesProvider.GLI, EthnicCode.Hispanic, PredictedValuesProvider.GLI_Other)]
    [InlineData(PredictedValuesProvider.NHANESIII, EthnicCode.MexicanAmerican, PredictedValuesProvider.NHANESIII_MexicanAmerican)]
    [InlineData(PredictedValuesProvider.NHANESIII, EthnicCode.NotSpecified, PredictedValuesProvider.NHANESIII_Others)]
    public void CalculateSessionPredicted_PicksEthnicTable(PredictedValuesProvider provider, EthnicCode ethnic, PredictedValuesProvider expected)
    {
        var session = Session(Man(175, ethnic), 40, new ParameterSpiro(ParameterCode.FEV1));

        // For the general GLI and NHANESIII providers the patient's ethnicity picks the concrete
        // table the session stores as primary; Hispanic and NotSpecified land in the Other and
        // Others tables. The secondary is stored as given.
        session.CalculateSessionPredicted(provider, PredictedValuesProvider.Knudson_Knudson, false);

        Assert.Equal(expected, session.SpirometryDetails.PrimaryPredictedProvider);
        Assert.Equal(PredictedValuesProvider.Knudson_Knudson, session.SpirometryDetails.SecondaryPredictedProvider);
    }

    [Fact]
    public void CalculateSessionPredicted_FillsBestValues()
    {
        var fev1 = new ParameterSpiro(ParameterCode.FEV1) { MeasuredValue = 3.5 };
        var session = Session(Man(175), 40, fev1);

        session.CalculateSessionPredicted(PredictedValuesProvider.GLI_Race_Neutral, null, false);

        // The session path must reproduce the direct GLI_Race_Neutral FEV1 results of the earlier
        // tests, written onto the object passed in.
        Assert.Equal(3.83549, fev1.PredictedValue, 4);
        Assert.Equal(-0.62700, fev1.zScoreValue, 4);
    }

    [Fact]
    public void CalculateZScoreBest_EvaluatesFormulaOnMeasuredValue()
    {
        // The formula refers to the measured value as MD: (3 − 4) / 0.5 = −2.
        var withFormula = new ParameterSpiro(ParameterCode.FVC) { MeasuredValue = 3, zScoreFormula = "(MD - 4) / 0.5" };
        // No MeasuredValue is set here, and the preset zScoreValue of 7 is expected to survive the
        // pass.
        var unmeasured = new ParameterSpiro(ParameterCode.FEV1) { zScoreFormula = "(MD - 4) / 0.5", zScoreValue = 7 };
        var session = Session(Man(175), 40, withFormula, unmeasured);

        session.CalculateZScoreBest();

        Assert.Equal(-2, withFormula.zScoreValue, 6);
        Assert.Equal(7, unmeasured.zScoreValue);
    }

    [Fact]
    public void UnknownProvider_GivesNoPredictionInsteadOfThrowing()
    {
        var session = Session(Man(175), 40, new ParameterSpiro(ParameterCode.FEV1) { MeasuredValue = 3.5 });

        session.CalculateSessionPredicted(PredictedValuesProvider.UNKNOWN, PredictedValuesProvider.Knudson_Knudson, false);

        // Both the parameter-code extension and the session path are checked: UNKNOWN yields 0
        // instead of throwing.
        Assert.Equal(0, ParameterCode.FVC.GetPredictedValue(Man(175), PredictedValuesProvider.UNKNOWN));
        Assert.Equal(0, session.SpirometryDetails.BestAndPredictedValues[0].PredictedValue);
    }

    [Theory]
    [InlineData(PredictedValuesProvider.ERS_ECCS, 1.21)]
    [InlineData(PredictedValuesProvider.Barcelona_Zapletal, 1.47)]
    [InlineData(PredictedValuesProvider.CECA1971, 1.21)]
    [InlineData(PredictedValuesProvider.Knudson_Knudson, 2.078)]
    public void Pef60_SpreadScaledToLitresPerMinute(PredictedValuesProvider provider, double sd)
    {
        // man, 175 cm, 40 years, measured 1 l/s (60 l/min) below the per-minute prediction
        double predicted = Predict(provider, Man(175), 40, ParameterCode.PEF_Lm).PredictedValue;
        // Measured is 60 l/min, i.e. 1 l/s, below the prediction, so z = −1 / sd with the spread
        // in l/s; for Knudson_Knudson −1 / 2.078 ≈ −0.48123.
        var pef60 = Predict(provider, Man(175), 40, ParameterCode.PEF_Lm, measured: predicted - 60);

        Assert.Equal(-1 / sd, pef60.zScoreValue, 6);
    }

    [Theory]
    [InlineData(PredictedValuesProvider.Hedenström_Solymar)]
    [InlineData(PredictedValuesProvider.CECA1971)]
    public void Ela_Fev1AbovePeak_GivesOwnAge(PredictedValuesProvider provider)
    {
        // man, 175 cm, 40 years: FEV1 4.6 l lies above the peak of both FEV1 equations (4.37 and 4.39 l)
        var ela = new ParameterSpiro(ParameterCode.ELA);
        var session = Session(Man(175), 40, ela);
        // The FEV1 of 4.6 reaches the session as a parameter of a Pre FVC trial with BestOrder 1,
        // next to its own ELA parameter; the ELA asserted on is the one in the best values.
        session.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.Pre, BestOrder = 1,
            Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.FEV1, 4.6), new ParameterSpiro(ParameterCode.ELA) } });

        session.CalculateSessionPredicted(provider, null, false);

        // No age solves the FEV1 equation for 4.6 l, and the lung age is expected to be the
        // patient's own age of 40.
        Assert.Equal(40, ela.MeasuredValue);
    }

    [Theory]
    [InlineData(PredictedValuesProvider.HCHS_SOL_Hispanic, 2.0975, 70.0)]   // -0.0214 (A - 45) - 0.0001 (A - 45)² + 2.695 at 160 cm
    [InlineData(PredictedValuesProvider.Perez_Padilla, 2.365518821, 60.0)] // -0.513699779 - 0.02398873 A + 0.02699089 H
    public void Ela_WomanSolvesTheFev1Equation(PredictedValuesProvider provider, double fev1, double lungAge)
    {
        // woman, 160 cm, 50 years: the FEV1 that her standard predicts at lungAge gives back lungAge
        var ela = new ParameterSpiro(ParameterCode.ELA);
        // For HCHS_SOL_Hispanic at A = 70, A − 45 = 25, so −0.535 − 0.0625 + 2.695 = 2.0975;
        // feeding that FEV1 back must return 70.
        var session = Session(new Patient(Dob, GenderCode.Female, 160, 60, EthnicCode.Caucasian), 50, ela);
        session.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.Pre, BestOrder = 1,
            Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.FEV1, fev1), new ParameterSpiro(ParameterCode.ELA) } });

        session.CalculateSessionPredicted(provider, null, false);

        // For Perez_Padilla: −0.513699779 − 1.4393238 + 4.3185424 = 2.365518821, so lung age 60
        // comes back, ten years above the session age of 50.
        Assert.Equal(lungAge, ela.MeasuredValue, 6);
    }

    /// <summary>
    /// Traced: 111.92545 − 9.4286015 − 10.7011651 = 91.7956834.
    /// </summary>
    [Fact]
    public void PerezPadilla_ManFev1Fev6_FallsWithHeight()
    {
        // 50 years, 170 cm: 111.92545 - 0.18857203 A - 0.06294803 H, below 100 % like the FEV1/FVC line
        Assert.Equal(91.7956834, Predict(PredictedValuesProvider.Perez_Padilla, Man(170), 50, ParameterCode.FEV1FEV6).PredictedValue, 6);
    }

    [Fact]
    public void PerezPadilla_Fev1VcUnder40_UsesSecondaryProvider()
    {
        // Knudson man 25-69: 108.806 - 0.1201 H - 0.1253 A
        var ratio = Predict(PredictedValuesProvider.Perez_Padilla, Man(175), 30, ParameterCode.FEV1VC, secondary: PredictedValuesProvider.Knudson_Knudson);

        // At A = 30: 108.806 − 21.0175 − 3.759 = 84.0295, the secondary's value, since the
        // Perez_Padilla FEV1/VC equation is not used below 40.
        Assert.Equal(84.0295, ratio.PredictedValue, 6);
    }

    [Fact]
    public void Forche_GirlPifUsesThePefEquation()
    {
        var girl = new Patient(Dob, GenderCode.Female, 140, 35, EthnicCode.Caucasian);

        Assert.Equal(Predict(PredictedValuesProvider.Forche2001, girl, 10, ParameterCode.PEF).PredictedValue,
            Predict(PredictedValuesProvider.Forche2001, girl, 10, ParameterCode.PIF).PredictedValue, 6);
    }

    [Fact]
    public void HongKong_BoyFev1Fev6_ZScoreUsesTheRatioSpread()
    {
        // 12 years, 150 cm: predicted 89.7703 %, spread 0.000214 H² as in the boys' other ratios
        var ratio = Predict(PredictedValuesProvider.HongKongThoracicSociety, Man(150), 12, ParameterCode.FEV1FEV6, measured: 80);

        // Spread 0.000214 × 150² = 4.815, so z = (80 − 89.7703) / 4.815 = −2.02914.
        Assert.Equal(-2.02914, ratio.zScoreValue, 4);
    }

    [Theory]
    [InlineData(PredictedValuesProvider.JapanRespiratotySociety, GenderCode.Male)]
    [InlineData(PredictedValuesProvider.NHANESIII_MexicanAmerican, GenderCode.Male)]
    [InlineData(PredictedValuesProvider.NHANESIII_MexicanAmerican, GenderCode.Female)]
    [InlineData(PredictedValuesProvider.NHANESIII_Others, GenderCode.Female)]
    [InlineData(PredictedValuesProvider.NHANESIII, GenderCode.Female)]
    public void PifPerMinute_IsPifTimes60WithItsZScore(PredictedValuesProvider provider, GenderCode gender)
    {
        var patient = new Patient(Dob, gender, 170, 70, EthnicCode.Caucasian);
        // The measured values are chosen so that 300 l/min equals 5 l/s × 60, which is why the two
        // z-scores must match.
        var perSecond = Predict(provider, patient, 40, ParameterCode.PIF, measured: 5);
        var perMinute = Predict(provider, patient, 40, ParameterCode.PIF_Lm, measured: 300);

        Assert.Equal(perSecond.PredictedValue * 60, perMinute.PredictedValue, 6);
        Assert.Equal(perSecond.LlnValue * 60, perMinute.LlnValue, 6);
        Assert.Equal(perSecond.zScoreValue, perMinute.zScoreValue, 6);
    }

    [Fact]
    public void SouthKorean_LungAgeSolvesTheFev1Equation()
    {
        // -3.4132 - 0.0002484 A² + 0.04578 H gives 3.9773 L at 175 cm and 50 years: that FEV1 is lung age 50
        var ela = new ParameterSpiro(ParameterCode.ELA);
        var session = Session(Man(175), 40, ela);
        session.AddTrial(new TrialSpiro { TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.Pre, BestOrder = 1,
            Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.FEV1, 3.9773), new ParameterSpiro(ParameterCode.ELA) } });

        session.CalculateSessionPredicted(PredictedValuesProvider.SouthKorean, null, false);

        // Solving −3.4132 − 0.0002484 A² + 8.0115 = 3.9773 gives A² = 2500, so A = 50 although the
        // session age is 40.
        Assert.Equal(50, ela.MeasuredValue);
    }
}
