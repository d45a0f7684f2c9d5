/*
 * Fills the predicted value, lower limit of normal (LlnValue) and z-score of a ParameterSpiro in
 * place, choosing a formula from Patient.Gender and PatientAge. Forced measures are computed here
 * for ages 3 up to but not including 96, using the natural log of height and of age plus the base
 * members NEUTRALMSPLINE and NEUTRALSSPLINE. Slow volumes are computed for ages 5 to 80, using log
 * height, age taken linearly, and MSPLINE. Outside those bands, and at every age for several
 * measures, the same parameter object is passed to SecondaryPredictedProvider to fill instead.
 * This class's own code writes only into the passed parameter, so a caller must set MeasuredValue
 * before the call to get a z-score.
 */
using BradeRio;
using TordaTix.Base;

namespace TordaTix;

/// <summary>
/// The age-banded overrides follow one pattern per gender: a low band and a high band go to the
/// secondary provider, and a middle band is computed here. A negative age, an age above 99, or a
/// gender other than Male or Female matches no branch, so the parameter keeps whatever values it
/// already had.
/// </summary>
internal class GLI_Race_Neutral : BaseGLIPredicted
{
    /// <summary>
    /// The secondary provider is the fallback for every age band and measure that this class does
    /// not compute itself. If it is null, the ?. calls below do nothing, and those cases leave the
    /// parameter unchanged.
    /// </summary>
    internal GLI_Race_Neutral(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient,
        predictedReferenceDate, secondaryPredictedProvider)
    {
    }

    #region Forced Spirometry
    /// <summary>
    /// Male and female each have their own intercept, height and age coefficients, spread term and
    /// power. Within a gender, the result depends only on height, age and the two base spline
    /// members.
    /// </summary>
    internal override void FVC(ParameterSpiro pParameter)
    {
        // A Gender value other than Male or Female matches no case, so nothing is written and no
        // fallback is called. The same holds for every gender switch below.
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                // Ages below 3 are not computed here. When SecondaryPredictedProvider is null,
                // this call does nothing and the parameter keeps its previous values.
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FVC(pParameter);

                // The three ifs test disjoint ranges (below 3, 3 up to 96, 96 to 99), so at most
                // one of them writes the parameter on a given call.
                if (PatientAge >= 3 && PatientAge < 96)
                {
                    // PredictedValue is 2.7183 raised to a sum that is linear in
                    // Math.Log(Patient.Height), Math.Log(PatientAge) and NEUTRALMSPLINE. A height
                    // of 0 makes Math.Log return negative infinity, which gives a PredictedValue
                    // of 0. A negative height gives NaN.
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.629131 + 2.727421 * Math.Log(Patient.Height) + 0.009174 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    // This reads the PredictedValue just written, so it must stay after that line.
                    // The inner power is the spread term S, built from log age and NEUTRALSSPLINE,
                    // and the result is about PredictedValue × (1 − 1.537417·S)^(1/0.9346). For S
                    // = 0.1: 1 − 0.1537 = 0.8463, its log is −0.1669, and dividing by 0.9346 gives
                    // −0.1786, so LlnValue ≈ 0.836 × PredictedValue. If 1.537417·S reaches 1,
                    // Math.Log gives negative infinity and LlnValue becomes 0; above 1 it gives
                    // NaN.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.537417 * Math.Pow(2.7183, (-2.195595 + 0.068466 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.9346);

                    // The z-score is written only for a positive measurement; with MeasuredValue 0
                    // or below, the earlier zScoreValue stays as it was. It raises
                    // measured/predicted to 0.9346, subtracts 1 and divides by 0.9346·S. A
                    // measurement equal to the prediction gives exactly 0. A ratio of 0.8 with S =
                    // 0.1 gives (0.8118 − 1) / 0.09346 ≈ −2.01. S is written out again here, so
                    // any change to it must be repeated in both places.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 0.9346) - 1) / (0.9346 * Math.Pow(2.7183, (-2.195595 + 0.068466 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                // Together with the two branches above, this covers ages from 0 through 99 without
                // overlap.
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FVC(pParameter);
                break;
            // Same band structure as Male. Here the log-age term is subtracted, and the power used
            // for LlnValue and the z-score is 0.899.
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.055901 + 2.621579 * Math.Log(Patient.Height) - 0.035975 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    // Same shape as the male LlnValue, with factor 1.478855, power 0.899 and a
                    // steeper log-age slope inside S. That S expression is repeated in the z-score
                    // below and must match it.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.478855 * Math.Pow(2.7183, (-2.310148 + 0.120428 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.899);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 0.899) - 1) / (0.899 * Math.Pow(2.7183, (-2.310148 + 0.120428 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FVC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Same banding and order of steps as FVC, with its own coefficients. FIV1 repeats these
    /// formulas as a separate copy, so a coefficient change here does not carry over there.
    /// </summary>
    internal override void FEV1(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV1(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    // Unlike the male FVC formula, the male log-age term is subtracted here, so
                    // with height and spline unchanged the prediction falls slightly as age rises.
                    pParameter.PredictedValue = Math.Pow(2.7183, -11.399108 + 2.462664 * Math.Log(Patient.Height) - 0.011394 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    // The power 1.22703 is above 1. For S = 0.1 the factor is (1 −
                    // 0.2018)^(1/1.22703): the log is −0.2254, dividing gives −0.1837, so LlnValue
                    // ≈ 0.832 × PredictedValue.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log((1 - (2.01846435 * Math.Pow(2.7183, -2.256278 + 0.080729 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 1.22703);

                    // The same power 1.22703 and the same S expression as in LlnValue appear here,
                    // so all three copies must change together.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 1.22703) - 1) / (1.22703 * Math.Pow(2.7183, (-2.256278 + 0.080729 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV1(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    // The female set uses a larger negative log-age coefficient than the male one.
                    pParameter.PredictedValue = Math.Pow(2.7183, -10.901689 + 2.385928 * Math.Log(Patient.Height) - 0.076386 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    // The female factor 1.9968326 and power 1.21388 are used together, both here
                    // and in the z-score below.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log((1 - (1.9968326 * Math.Pow(2.7183, -2.364047 + 0.129402 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 1.21388);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 1.21388) - 1) / (1.21388 * Math.Pow(2.7183, (-2.364047 + 0.129402 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1(pParameter);
                break;
        }
    }

    /// <summary>
    /// Nothing is computed here for either gender: both cases pass the parameter to the secondary
    /// provider unchanged.
    /// </summary>
    internal override void PEF(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                this.SecondaryPredictedProvider?.PEF(pParameter);
                break;
            case GenderCode.Female:
                this.SecondaryPredictedProvider?.PEF(pParameter);
                break;
        }
    }

    /// <summary>
    /// Delegated for both genders at every age, in the same way as PEF.
    /// </summary>
    internal override void FEF75(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                this.SecondaryPredictedProvider?.FEF75(pParameter);
                break;
            case GenderCode.Female:
                this.SecondaryPredictedProvider?.FEF75(pParameter);
                break;
        }
    }

    /// <summary>
    /// Delegated for both genders at every age, in the same way as PEF.
    /// </summary>
    internal override void FEF2575(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                this.SecondaryPredictedProvider?.FEF2575(pParameter);
                break;
            case GenderCode.Female:
                this.SecondaryPredictedProvider?.FEF2575(pParameter);
                break;
        }
    }

    /// <summary>
    /// Unlike the gender-switched delegations, this forwards for every Gender value, including
    /// values other than Male and Female.
    /// </summary>
    internal override void FET(ParameterSpiro pParameter)
    {
        this.SecondaryPredictedProvider?.FET(pParameter);
    }

    /// <summary>
    /// Predicts a ratio rather than a volume. The result is multiplied by 100, and the power
    /// applied to measured/predicted is itself a function of log age instead of a constant.
    /// </summary>
    internal override void FEV1_FVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    // Height has a negative coefficient, so a taller patient gets a lower
                    // predicted ratio for the same age and spline. The ×100 puts the prediction on
                    // a percent scale. The z-score divides MeasuredValue by this value, so the
                    // measurement must be on that same scale for the ratio to mean anything.
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (1.022608 - 0.218592 * Math.Log(Patient.Height) - 0.027584 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    // The power L = 3.8243 − 0.3328·ln(age) appears twice here: multiplied with
                    // 1.645 and S inside the log, and as the divisor. At age 20, ln 20 ≈ 2.996, so
                    // L ≈ 2.827. At age 3, L ≈ 3.459, and at age 95 it is about 2.309. L stays
                    // positive across the computed band, so the division never reaches zero.
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE))) / (3.8243 - 0.3328 * Math.Log(PatientAge))));

                    // Uses the same age-dependent L as the exponent and inside the denominator.
                    // Every copy of the L and S expressions in this branch must stay identical to
                    // the ones in LlnValue.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (3.8243 - 0.3328 * Math.Log(PatientAge))) - 1) / ((3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                break;
            // Female branch. It has the same structure as the male one, with a different
            // age-dependent power.
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (0.9189568 - 0.1840671 * Math.Log(Patient.Height) - 0.0461306 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    // The female power L = 6.649 − 0.992·ln(age) falls faster with age: about
                    // 3.677 at age 20 and about 2.132 at age 95. It is still positive throughout
                    // the computed band.
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.645 * (6.649 - 0.992 * Math.Log(PatientAge))
                        * (Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE))))) / (6.649 - 0.992 * Math.Log(PatientAge))));

                    // The female L appears twice in the z-score as well, and must match the
                    // expression used in LlnValue.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (6.649 - 0.992 * Math.Log(PatientAge))) - 1) / ((6.649 - 0.992 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Uses exactly the FVC coefficients for each gender. For the same patient and measurement,
    /// FEV6 and FVC therefore get the same predicted value, LlnValue and z-score.
    /// </summary>
    internal override void FEV6(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV6(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.629131 + 2.727421 * Math.Log(Patient.Height) + 0.009174 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.537417 * Math.Pow(2.7183, (-2.195595 + 0.068466 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.9346);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 0.9346) - 1) / (0.9346 * Math.Pow(2.7183, (-2.195595 + 0.068466 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV6(pParameter);
                break;

            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV6(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.055901 + 2.621579 * Math.Log(Patient.Height) - 0.035975 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.478855 * Math.Pow(2.7183, (-2.310148 + 0.120428 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.899);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 0.899) - 1) / (0.899 * Math.Pow(2.7183, (-2.310148 + 0.120428 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV6(pParameter);
                break;
        }
    }

    /// <summary>
    /// The prediction is the FVC prediction for the same gender multiplied by 0.95.
    /// </summary>
    internal override void FEV3(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV3(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.629131 + 2.727421 * Math.Log(Patient.Height) + 0.009174 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE) * 0.95;
                    // LlnValue is built from the already scaled prediction, using the FVC spread
                    // and power. It therefore comes out at 0.95 times the FVC LlnValue.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.537417 * Math.Pow(2.7183, (-2.195595 + 0.068466 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.9346);

                    // In this band the z-score is set to 0 regardless of MeasuredValue. The other
                    // computed measures instead skip the z-score when there is no positive
                    // measurement.
                    pParameter.zScoreValue = 0;
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV3(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV3(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    // The female FEV3 prediction is likewise the female FVC prediction scaled by
                    // 0.95.
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.055901 + 2.621579 * Math.Log(Patient.Height) - 0.035975 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE) * 0.95;
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.478855 * Math.Pow(2.7183, (-2.310148 + 0.120428 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.899);

                    pParameter.zScoreValue = 0;
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV3(pParameter);
                break;
        }
    }

    /// <summary>
    /// Same ratio formulas and bands as FEV1_FVC for each gender, on the same ×100 scale.
    /// </summary>
    internal override void FEV1_FEV6(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (1.022608 - 0.218592 * Math.Log(Patient.Height) - 0.027584 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE))) / (3.8243 - 0.3328 * Math.Log(PatientAge))));

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (3.8243 - 0.3328 * Math.Log(PatientAge))) - 1) / ((3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (0.9189568 - 0.1840671 * Math.Log(Patient.Height) - 0.0461306 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.645 * (
                                                            6.649 - 0.992 * Math.Log(PatientAge)) *
                                                        (Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE))))) / (6.649 - 0.992 * Math.Log(PatientAge))));
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (6.649 - 0.992 * Math.Log(PatientAge))) - 1) / ((6.649 - 0.992 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                break;
        }
    }

    internal override void FEF25(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                break;
            case GenderCode.Female:
                break;
        }
    }

    internal override void FEF50(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                break;
            case GenderCode.Female:
                break;
        }
    }
    #endregion

    #region Slow Spirometry
    /// <summary>
    /// Copies the FVC formulas for both genders, including the age bands and the fallback calls.
    /// </summary>
    internal override void FIVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FIVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.629131 + 2.727421 * Math.Log(Patient.Height) + 0.009174 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.537417 * Math.Pow(2.7183, (-2.195595 + 0.068466 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.9346);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 0.9346) - 1) / (0.9346 * Math.Pow(2.7183, (-2.195595 + 0.068466 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FIVC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FIVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -12.055901 + 2.621579 * Math.Log(Patient.Height) - 0.035975 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.478855 * Math.Pow(2.7183, (-2.310148 + 0.120428 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 0.899);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 0.899) - 1) / (0.899 * Math.Pow(2.7183, (-2.310148 + 0.120428 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FIVC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Copies the FEV1 formulas for both genders, including the age bands and the fallback calls.
    /// </summary>
    internal override void FIV1(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FIV1(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -11.399108 + 2.462664 * Math.Log(Patient.Height) - 0.011394 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log((1 - (2.01846435 * Math.Pow(2.7183, -2.256278 + 0.080729 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 1.22703);


                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 1.22703) - 1) / (1.22703 * Math.Pow(2.7183, (-2.256278 + 0.080729 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FIV1(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FIV1(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -10.901689 + 2.385928 * Math.Log(Patient.Height) - 0.076386 * Math.Log(PatientAge) +
                                                 NEUTRALMSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log((1 - (1.9968326 * Math.Pow(2.7183, -2.364047 + 0.129402 * Math.Log(PatientAge) + NEUTRALSSPLINE)))) / 1.21388);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), 1.21388) - 1) / (1.21388 * Math.Pow(2.7183, (-2.364047 + 0.129402 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FIV1(pParameter);
                break;
        }
    }

    /// <summary>
    /// Computes with the FEV1_FVC formulas for both genders, on the ×100 scale.
    /// </summary>
    internal override void FIV1_FIVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                // Outside ages 3 to 95, the fallback call goes to the secondary provider's
                // FEV1_FVC, so the value filled in is that provider's FEV1/FVC result.
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (1.022608 - 0.218592 * Math.Log(Patient.Height) - 0.027584 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE))) / (3.8243 - 0.3328 * Math.Log(PatientAge))));

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (3.8243 - 0.3328 * Math.Log(PatientAge))) - 1) / ((3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (0.9189568 - 0.1840671 * Math.Log(Patient.Height) - 0.0461306 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.645 * (
                                                            6.649 - 0.992 * Math.Log(PatientAge)) *
                                                        (Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE))))) / (6.649 - 0.992 * Math.Log(PatientAge))));

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (6.649 - 0.992 * Math.Log(PatientAge))) - 1) / ((6.649 - 0.992 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Delegated for both genders at every age; no formula is applied here.
    /// </summary>
    internal override void PIF(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                this.SecondaryPredictedProvider?.PIF(pParameter);
                break;
            case GenderCode.Female:
                this.SecondaryPredictedProvider?.PIF(pParameter);
                break;
        }
    }

    /// <summary>
    /// Same ratio formulas, bands and ×100 scale as FEV1_FVC.
    /// </summary>
    internal override void FEV1_VC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV1_VC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (1.022608 - 0.218592 * Math.Log(Patient.Height) - 0.027584 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE))) / (3.8243 - 0.3328 * Math.Log(PatientAge))));

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (3.8243 - 0.3328 * Math.Log(PatientAge))) - 1) / ((3.8243 - 0.3328 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-2.882024 + 0.068889 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV1_VC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue =
                        Math.Pow(2.7183, (0.9189568 - 0.1840671 * Math.Log(Patient.Height) - 0.0461306 * Math.Log(PatientAge) + NEUTRALMSPLINE)) * 100;
                    pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - (1.645 * (
                                                            6.649 - 0.992 * Math.Log(PatientAge)) *
                                                        (Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE))))) / (6.649 - 0.992 * Math.Log(PatientAge))));

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / pParameter.PredictedValue), (6.649 - 0.992 * Math.Log(PatientAge))) - 1) / ((6.649 - 0.992 * Math.Log(PatientAge)) * Math.Pow(2.7183, (-3.171582 + 0.144358 * Math.Log(PatientAge) + NEUTRALSSPLINE)));
                }
                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Ages outside the computed band go to the secondary provider. Inside it, no formula is used
    /// at all.
    /// </summary>
    internal override void FEV3_FVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 3)
                    this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    // PredictedValue and LlnValue are both the constant 95, whatever the height,
                    // age or spline. The z-score is neither computed nor reset, so any earlier
                    // zScoreValue stays.
                    pParameter.PredictedValue = 95;
                    pParameter.LlnValue = 95;
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge >= 0 && PatientAge < 3)
                    this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);

                if (PatientAge >= 3 && PatientAge < 96)
                {
                    pParameter.PredictedValue = 95;
                    pParameter.LlnValue = 95;
                }

                if (PatientAge >= 96 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Slow volumes use a different scheme from the forced measures. The computed band is ages 5
    /// through 80 inclusive, age enters linearly instead of through Math.Log, the spline term is
    /// MSPLINE, and the spread term has no spline.
    /// </summary>
    internal override void EVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                // Ages below 5 go to the secondary provider.
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.EVC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    // Because age is linear, each extra year multiplies PredictedValue by a fixed
                    // factor. With −0.003532 that factor is about 0.9965 per year, all else equal.
                    pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);
                    // Here S = 2.7183^(−2.1367411 + 0.0009367·age). At age 40 the exponent is
                    // −2.0993, so S ≈ 0.1226. The log argument is then 1 − 1.4165·0.1226 ≈ 0.8264,
                    // its log divided by 0.8611 is −0.2215, and LlnValue ≈ 0.801 × PredictedValue.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, (-2.1367411 + 0.0009367 * PatientAge))) / 0.8611);

                    // The predicted term is computed again inline instead of being read from
                    // PredictedValue, so it must stay in step with the formula above. At age 40,
                    // with S ≈ 0.1226, a measured/predicted ratio of 0.9 gives (0.9133 − 1) /
                    // (0.8611·0.1226) ≈ −0.82.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE))), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, (-2.1367411 + 0.0009367 * PatientAge)));
                }
                // Ages above 80 up to 99 go to the secondary provider. Above 99, nothing is
                // written.
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.EVC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.EVC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    // The female age slope of −0.005517 is steeper than the male one, so the
                    // female prediction falls faster per year.
                    pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, (-2.22026 + 0.002956 * PatientAge))) / 1.038);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE))), 1.038) - 1) / (1.038 * Math.Pow(2.718, (-2.22026 + 0.002956 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.EVC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Uses the same formulas and bands as EVC and VC for each gender, so all three give identical
    /// results for the same input.
    /// </summary>
    internal override void IVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.IVC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, (-2.1367411 + 0.0009367 * PatientAge))) / 0.8611);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE))), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, (-2.1367411 + 0.0009367 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.IVC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.IVC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, (-2.22026 + 0.002956 * PatientAge))) / 1.038);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE))), 1.038) - 1) / (1.038 * Math.Pow(2.718, (-2.22026 + 0.002956 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.IVC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Has its own coefficients. Age enters with a small positive slope for males and a small
    /// negative slope for females.
    /// </summary>
    internal override void IC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.IC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE);
                    // The factor inside the log is written as 1.645 × power × S, and the log is
                    // then divided by the power. At age 40, S ≈ 0.1693, so the argument is 1 −
                    // 1.645·1.146·0.1693 ≈ 0.681, giving LlnValue ≈ 0.715 × PredictedValue.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.146 * Math.Pow(2.7183, (-1.856546 + 0.002008 * PatientAge)))) / 1.146);

                    // The prediction is computed again inline, and the power 1.146 appears in
                    // three places that must match the LlnValue line.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE))), 1.146) - 1) / (1.146 * Math.Pow(2.718, (-1.856546 + 0.002008 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.IC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.IC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE);
                    // Same construction as the male IC LlnValue, with the power 0.9726 used both
                    // inside the factor and as the divisor.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9726 * Math.Pow(2.7183, (-1.775276 + 0.002673 * PatientAge)))) / 0.9726);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE))), 0.9726) - 1) / (0.9726 * Math.Pow(2.718, (-1.775276 + 0.002673 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.IC(pParameter);
                break;
        }
    }

    /// <summary>
    /// Identical to EVC and IVC for each gender, age band and fallback.
    /// </summary>
    internal override void VC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.VC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, (-2.1367411 + 0.0009367 * PatientAge))) / 0.8611);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE))), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, (-2.1367411 + 0.0009367 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.VC(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.VC(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, (-2.22026 + 0.002956 * PatientAge))) / 1.038);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE))), 1.038) - 1) / (1.038 * Math.Pow(2.718, (-2.22026 + 0.002956 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.VC(pParameter);
                break;
        }
    }

    /// <summary>
    /// The height coefficient here (3.478116 for males) is the largest among the slow volumes in
    /// this class. Since the prediction is about height raised to that coefficient, a patient 10%
    /// taller gets about 1.1^3.478 ≈ 1.39 times the prediction, all else equal.
    /// </summary>
    internal override void ERV(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.ERV(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE);
                    // The small power 0.5517 makes the log term much larger when divided. At age
                    // 40, S ≈ 0.3904, the argument is 1 − 1.645·0.5517·0.3904 ≈ 0.646, and
                    // LlnValue ≈ 0.45 × PredictedValue. The argument stays positive through age
                    // 80, because S only grows large enough to reach zero at ages well past this
                    // band.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5517 * Math.Pow(2.7183, (-1.307616 + 0.009177 * PatientAge)))) / 0.5517);

                    // As with the other slow volumes, the predicted term is recomputed inline, and
                    // the power 0.5517 must match the one used in LlnValue.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE))), 0.5517) - 1) / (0.5517 * Math.Pow(2.718, (-1.307616 + 0.009177 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.ERV(pParameter);
                break;
            case GenderCode.Female:
                if (PatientAge is >= 0 and < 5)
                    this.SecondaryPredictedProvider?.ERV(pParameter);

                if (PatientAge is >= 5 and <= 80)
                {
                    pParameter.PredictedValue = Math.Pow(2.7183, -14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE);
                    // The female factor 1.645·0.5326 ≈ 0.876 is larger relative to S than the male
                    // one, but the log argument still stays positive up to age 80.
                    pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5326 * Math.Pow(2.7183, (-1.54992 + 0.01409 * PatientAge)))) / 0.5326);

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (Math.Pow(2.7183, -14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE))), 0.5326) - 1) / (0.5326 * Math.Pow(2.718, (-1.54992 + 0.01409 * PatientAge)));
                }
                if (PatientAge > 80 && PatientAge <= 99)
                    this.SecondaryPredictedProvider?.ERV(pParameter);
                break;
        }
    }

    /// <summary>
    /// Delegated for both genders at every age; no formula is applied here.
    /// </summary>
    internal override void MVV(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                this.SecondaryPredictedProvider?.MVV(pParameter);
                break;
            case GenderCode.Female:
                this.SecondaryPredictedProvider?.MVV(pParameter);
                break;
        }
    }

    /// <summary>
    /// Delegated for both genders at every age; no formula is applied here.
    /// </summary>
    internal override void PEF60(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                this.SecondaryPredictedProvider?.PEF60(pParameter);
                break;
            case GenderCode.Female:
                this.SecondaryPredictedProvider?.PEF60(pParameter);
                break;
        }
    }

    /// <summary>
    /// Delegated for both genders at every age; no formula is applied here.
    /// </summary>
    internal override void PIF60(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                this.SecondaryPredictedProvider?.PIF60(pParameter);
                break;
            case GenderCode.Female:
                this.SecondaryPredictedProvider?.PIF60(pParameter);
                break;
        }
    }
    #endregion
}
