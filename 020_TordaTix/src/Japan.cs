/*
 * Computes spirometry reference values from a patient's gender, age and height, and writes the
 * predicted value, lower limit (LlnValue) and z-score into the ParameterSpiro each override is
 * handed. Each override picks an equation by gender and age band, mostly 18 and under versus 19 to
 * 99, and hands the age bands it has no equation for to the secondary provider given at
 * construction; when that provider is null, nothing is written. Ratio parameters round two volume
 * equations to two decimals and divide them, and some flow parameters pass their predicted value
 * through the shared ethnic-correction helper before LLN and z-score are taken from it. ELA runs
 * the adult FEV1 equation backwards to turn a measured FEV1 into an age. Patient, PatientAge and
 * SecondaryPredictedProvider are read from the base class, and results go only into the parameter
 * argument.
 */
using System;
using BradeRio;

namespace TordaTix;

using BradeRio;

/// <summary>
/// Overrides the per-parameter hooks of BasePredicted. In each branch, the fields of the argument
/// that the branch does not assign keep the values they had on entry, so a caller reusing a
/// ParameterSpiro can see stale LLN or z-score values after a ratio or child branch.
/// </summary>
internal class Japan : BasePredicted
{
    /// <summary>
    /// All three arguments go to the base unchanged, with shouldInitializeErsKnudson set to true.
    /// The secondary provider passed here is the one every undelegated age band below falls back
    /// to.
    /// </summary>
    public Japan(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
        : base(patient,predictedReferenceDate, secondaryPredictedProvider, shouldInitializeErsKnudson: true)
    {
    }

    /// <summary>
    /// Male under-19 uses a quadratic in age and in Height/100, adults 19 to 99 use a linear
    /// equation in unscaled Height and age, and older ages are delegated. LLN is the predicted
    /// value minus a fixed offset, and the z-score divides the residual by a fixed spread.
    /// </summary>
    internal override void FVC(ParameterSpiro pParameter)
    {
        // Only Male and Female are handled. Any other gender value matches no case, so the
        // parameter is left exactly as passed in and the secondary provider is not consulted; the
        // same holds for every switch on Patient.Gender below.
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                // The test has no lower bound, so an age of zero or below also takes this child
                // equation rather than the secondary provider.
                if (PatientAge <= 18)
                {
                    // The 0.0 term adds nothing, which leaves 2.108 − 0.1262·age + 0.00819·age² −
                    // 3.118·h + 2.553·h² with h = Height/100. Example: age 10 and Height 140 give
                    // h = 1.4 and 2.108 − 1.262 + 0.819 − 4.3652 + 5.00388 = 2.30368.
                    pParameter.PredictedValue = (2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0)); // ok
                    // The offset equals 1.645 × 0.331, the divisor the z-score uses below, so the
                    // LLN sits exactly where that z-score would be −1.645. For the 2.30368
                    // example, LLN is 1.759185.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.5444950000000001;
                    // The z-score is written only for a positive measured value. At 0 or below,
                    // zScoreValue keeps whatever it held on entry, while the predicted value and
                    // LLN are still refreshed.
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.331;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // The adult equation uses Height unscaled, unlike the child branch. Example:
                    // male, age 40, Height 170 gives −1.785 + 7.14 − 0.96 = 4.395, and LLN is
                    // 4.395 − 0.942585 = 3.452415. A measured 4.0 gives z = (4.0 − 4.395) / 0.573
                    // ≈ −0.689.
                    pParameter.PredictedValue = (-1.785 + 0.042 * Patient.Height - 0.024 * PatientAge); // ok
                    // 0.942585 is 1.645 × 0.573, which ties the LLN to the same spread as the
                    // z-score.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9425849999999999;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.573;
                    }
                }
                else
                {
                    // Ages above 99, and any age the two ranges above do not match, are delegated.
                    // With no secondary provider, nothing is written.
                    SecondaryPredictedProvider?.FVC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // The female child equation has no linear age term; the "− 0" stands in its
                    // place. Example: age 10, Height 140 gives 1.142 + 0.168 − 3.3236 + 4.14736 =
                    // 2.13376.
                    pParameter.PredictedValue = 1.142 - 0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    // 0.47376 is 1.645 × 0.288, the divisor used two lines below.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.47375999999999996;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.288;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 160 gives 4.96 − 0.76 − 1.105 = 3.095, and
                    // LLN is 3.095 − 0.625212 = 2.469788.
                    pParameter.PredictedValue = 0.031 * Patient.Height - 0.019 * PatientAge - 1.105; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.625212;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.378;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FVC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Same layout as FVC, with FEV1 coefficients. These literals appear again in FIV1 and in the
    /// FEV1 numerators of the ratio methods below. They are repeated there rather than shared, so a
    /// change here does not reach those methods.
    /// </summary>
    internal override void FEV1(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    // Example: male, age 10, Height 140 gives 3.347 − 1.174 + 0.79 − 6.7634 +
                    // 5.83492 = 2.03452. The LLN offset on the next line is 1.645 × 0.293.
                    pParameter.PredictedValue = 3.347 - 0.1174 * PatientAge + 0.0079 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 4.831 * (Patient.Height / 100.0) + 2.977 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.481985;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.293;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives 6.12 − 1.12 − 1.178 = 3.822, so LLN
                    // is 3.822 − 0.77315 = 3.04885. 0.77315 is 1.645 × 0.47.
                    pParameter.PredictedValue = 0.036 * Patient.Height - 0.028 * PatientAge - 1.178; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.77315;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.47;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Example: female, age 10, Height 140 gives 1.842 + 0.161 − 4.6956 + 4.61972 =
                    // 1.92712. The LLN offset is 1.645 × 0.251.
                    pParameter.PredictedValue = 1.842 - 0.0 + 0.00161 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.354 * (Patient.Height / 100.0) + 2.357 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.412895;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.251;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 160 gives 3.52 − 0.88 − 0.005 = 2.635, and
                    // LLN is 2.635 − 0.52101 = 2.11399.
                    pParameter.PredictedValue = 0.022 * Patient.Height - 0.022 * PatientAge - 0.005; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.52101;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.315;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// In every equation branch, the raw predicted value is replaced by what
    /// VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection returns, and LLN and z-score are then
    /// taken from that returned value, not from the raw equation.
    /// </summary>
    internal override void PEF(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    // The male child PEF equation has an age × Height/100 cross term in place of
                    // the height terms, whose coefficients are zero. Example: age 10, Height 140
                    // gives 3.987 − 9.408 + 1.313 + 8.1354 = 4.0274 before correction.
                    pParameter.PredictedValue = 3.987 - 0.9408 * PatientAge + 0.01313 * Math.Pow(PatientAge, 2.0) + 0.5811 * PatientAge * (Patient.Height / 100.0) + 0.0 * (Patient.Height / 100.0) + 0.0 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    // The helper receives pParameter after PredictedValue holds the raw equation
                    // result, and its return value overwrites it. Swapping this line with the one
                    // above would hand the helper the previous predicted value, and LLN and
                    // z-score would follow that value.
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // 1.59894 is 1.645 × 0.972, the z-score divisor below, so the offset is
                    // applied to the corrected value.
                    pParameter.LlnValue = pParameter.PredictedValue - 1.59894;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.972;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives 0.15 + 10.438 − 1.72 = 8.868 before
                    // correction. The offset below is 1.645 × 1.21.
                    pParameter.PredictedValue = 0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.99045;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.21;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PEF(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Example: female, age 10, Height 140 gives 4.545 + 0.429 − 10.2802 + 9.08852
                    // = 3.78232 before correction. The offset 1.46405 is 1.645 × 0.89.
                    pParameter.PredictedValue = 4.545 - 0.0 + 0.00429 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 7.343 * (Patient.Height / 100.0) + 4.637 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.46405;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.89;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 160 gives −1.11 + 8.8 − 1.2 = 6.49 before
                    // correction. The offset 1.4805 is 1.645 × 0.9.
                    pParameter.PredictedValue = -1.11 + 0.055 * Patient.Height - 0.03 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.4805000000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PEF(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Unlike PEF and FEF2575, no ethnic correction is applied here, so LLN and z-score come
    /// straight from the equation. In each branch, the offset is 1.645 times that branch's z-score
    /// divisor.
    /// </summary>
    internal override void FEF75(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    // The male child equation has a negative age² term and a cross term. Example:
                    // age 10, Height 140 gives 4.709 − 4.459 − 1.33 + 7.8302 − 5.4432 = 1.307.
                    pParameter.PredictedValue = 4.709 - 0.4459 * PatientAge - 0.0133 * Math.Pow(PatientAge, 2.0) + 0.5593 * PatientAge * (Patient.Height / 100.0) - 3.888 * (Patient.Height / 100.0) + 0.0 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.81921;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.498;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives −0.073 + 3.57 − 1.24 = 2.257, and
                    // LLN is 2.257 − 1.16795 = 1.08905.
                    pParameter.PredictedValue = -0.073 + 0.021 * Patient.Height - 0.031 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 1.16795;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.71;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF75(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Example: female, age 10, Height 140 gives 3.076 + 0.133 − 7.014 + 5.20576 =
                    // 1.40076. The offset 0.725445 is 1.645 × 0.441.
                    pParameter.PredictedValue = 3.076 - 0.0 + 0.00133 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 5.01 * (Patient.Height / 100.0) + 2.656 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.725445;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.441;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Height has a small weight and the constant is added last. Example: female,
                    // age 40, Height 160 gives 0.48 − 1.0 + 2.155 = 1.635, and LLN is 0.85527.
                    pParameter.PredictedValue = 0.003 * Patient.Height - 0.025 * PatientAge + 2.155; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.7797299999999999;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.474;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF75(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// The ethnic correction is applied in all four equation branches, between setting the raw
    /// value and deriving the LLN, as in PEF.
    /// </summary>
    internal override void FEF2575(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    // The male child equation has no age² term. Example: age 10, Height 140 gives
                    // 3.166 − 6.008 + 6.6416 − 1.3398 = 2.4598 before correction. The offset below
                    // is 1.645 × 0.689.
                    pParameter.PredictedValue = 3.166 - 0.6008 * PatientAge + 0.0 * Math.Pow(PatientAge, 2.0) + 0.4744 * PatientAge * (Patient.Height / 100.0) - 0.957 * (Patient.Height / 100.0) + 0.0 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.133405;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.689;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives 2.7 + 3.298 − 1.72 = 4.278 before
                    // correction. 1.7108 is 1.645 × 1.04.
                    pParameter.PredictedValue = 2.7 + 0.0194 * Patient.Height - 0.043 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.7108;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.04;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Example: female, age 10, Height 140 gives 4.148 + 0.269 − 9.0832 + 7.12656 =
                    // 2.46036 before correction. 0.90804 is 1.645 × 0.552.
                    pParameter.PredictedValue = 4.148 - 0.0 + 0.00269 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 6.488 * (Patient.Height / 100.0) + 3.636 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9080400000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.552;
                    }
                }
                else if (PatientAge is >= 12 and <= 99)
                {
                    // The guard above starts at 12, but the child branch already takes every age
                    // up to 18, so only ages 19 to 99 arrive here. Example: age 40, Height 160
                    // gives 2.92 + 2.0 − 1.36 = 3.56 before correction.
                    pParameter.PredictedValue = 2.92 + 0.0125 * Patient.Height - 0.034 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.39825;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.85;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// FET is delegated for every gender and age. A null secondary provider leaves the parameter
    /// unchanged.
    /// </summary>
    internal override void FET(ParameterSpiro pParameter)
    {
        SecondaryPredictedProvider?.FET(pParameter);
    }

    /// <summary>
    /// Children get a ratio of two rounded child equations with no LLN or z-score. Adults get a
    /// direct linear equation with its own LLN offset and spread.
    /// </summary>
    internal override void FEV1_FVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    // The child FEV1 and FVC equations are each rounded to two decimals, and then
                    // FEV1·100/FVC is taken. Example: male, age 10, Height 140 gives FEV1 2.03452
                    // → 2.03 and FVC 2.30368 → 2.30, so 203 / 2.30 ≈ 88.26. A rounded FVC of 0
                    // would give an infinity or NaN in double arithmetic.
                    pParameter.PredictedValue = Math.Round(3.347 - 0.1174 * PatientAge + 0.0079 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 4.831 * (Patient.Height / 100.0) + 2.977 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives 89.313 + 4.76 − 7.6 = 86.473. LLN is
                    // 86.473 − 10.111815 = 76.361185, where the offset is 1.645 × 6.147.
                    pParameter.PredictedValue = 89.313 + 0.028 * Patient.Height - 0.19 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 10.111815;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.147;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Female child ratio. FEV1 1.92712 rounds to 1.93 and FVC 2.13376 rounds to
                    // 2.13 at age 10, Height 140, giving 193 / 2.13 ≈ 90.61. LlnValue and
                    // zScoreValue are not written in this branch.
                    pParameter.PredictedValue = Math.Round(1.842 - 0.0 + 0.00161 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.354 * (Patient.Height / 100.0) + 2.357 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Height enters with a negative weight. Example: female, age 40, Height 160
                    // gives −14.4 − 9.96 + 111.052 = 86.692, and LLN is 74.384586.
                    pParameter.PredictedValue = -0.09 * Patient.Height - 0.249 * PatientAge + 111.052; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 12.307414;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.441;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Every branch repeats the FVC equations, offsets and divisors literally, so FEV6 and FVC
    /// predictions match for the same patient until one copy is edited.
    /// </summary>
    internal override void FEV6(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.5444950000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.331;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = -1.785 + 0.042 * Patient.Height - 0.024 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9425849999999999;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.573;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV6(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.47375999999999996;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.288;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = 0.031 * Patient.Height - 0.019 * PatientAge - 1.105; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.625212;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.378;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV6(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// The predicted value is 0.95 × the FVC equation. The LLN offsets are 0.95 × the FVC offsets.
    /// The adult branches round the FVC equation to two decimals before scaling, while the child
    /// branches do not.
    /// </summary>
    internal override void FEV3(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    // Example: male, age 10, Height 140 gives 2.30368 × 0.95 = 2.188496.
                    // 0.51727025 is 0.95 × 0.544495, so the LLN is 1.67122575.
                    pParameter.PredictedValue = (2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0)) * 0.95; // ok
                    pParameter.LlnValue = -0.51727025 + pParameter.PredictedValue;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        // Multiplying by 100 and dividing by 31.445 is the same as dividing by
                        // 0.31445, which is 0.95 × 0.331. A residual of −0.1 gives z ≈ −0.318.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 100 / 31.445;
                    }
                }
                else if (PatientAge is >= 18 and <= 99)
                {
                    // The guard starts at 18, but age 18 is already taken by the child branch.
                    // Example: male, age 40, Height 172 gives 4.479 → 4.48 × 0.95 = 4.256, and LLN
                    // is 4.256 − 0.89545575 = 3.36054425.
                    pParameter.PredictedValue = Math.Round(-1.785 + 0.042 * Patient.Height - 0.024 * PatientAge, 2) * 0.95; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.8954557499999999;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        // The residual is scaled by 1.05 and divided by the adult FVC spread. A
                        // measured 4.0 against 4.256 gives −0.256 × 1.05 / 0.573 ≈ −0.469.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / 0.573;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV3(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Example: female, age 10, Height 140 gives 2.13376 × 0.95 = 2.027072. The LLN
                    // offset 0.450072 is 0.95 × 0.47376, and 27.36 below is 95 × 0.288.
                    pParameter.PredictedValue = (1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0)) * 0.95; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.4500719999999999;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 100 / 27.36;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 161 gives 3.126 → 3.13 × 0.95 = 2.9735, and
                    // LLN is 2.3795486. 35.91 below is 95 × 0.378, and 0.5939514 is 0.95 ×
                    // 0.625212.
                    pParameter.PredictedValue = Math.Round(0.031 * Patient.Height - 0.019 * PatientAge - 1.105, 2) * 0.95; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.5939513999999999;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 100 / 35.910000000000004;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV3(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// The ratio is built from rounded FEV1 and FVC equations in both the child and adult bands. No
    /// branch here writes LlnValue or zScoreValue. The child bands end at 11 for males and at 10
    /// for females, and the ages from there to 18 are delegated.
    /// </summary>
    internal override void FEV1_FEV6(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 11)
                {
                    pParameter.PredictedValue = Math.Round(3.347 - 0.1174 * PatientAge + 0.0079 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 4.831 * (Patient.Height / 100.0) + 2.977 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge <= 18)
                {
                    // Males aged 12 to 18 go to the secondary provider here, while FEV1_FVC covers
                    // them with the child ratio.
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 172 gives FEV1 3.894 → 3.89 and FVC 4.479 →
                    // 4.48, so 389 / 4.48 ≈ 86.83. The adult FVC equation serves as the FEV6
                    // denominator.
                    pParameter.PredictedValue = Math.Round(0.036 * Patient.Height - 0.028 * PatientAge - 1.178, 2) * 100 /
                                                Math.Round(-1.785 + 0.042 * Patient.Height - 0.024 * PatientAge, 2); // ok
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 10)
                {
                    // Female child ratio, identical to the FEV1_FVC child ratio, but applied only
                    // up to age 10.
                    pParameter.PredictedValue = Math.Round(1.842 - 0.0 + 0.00161 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.354 * (Patient.Height / 100.0) + 2.357 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge <= 18)
                {
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 161 gives FEV1 2.657 → 2.66 and FVC 3.126 →
                    // 3.13, so 266 / 3.13 ≈ 84.98.
                    pParameter.PredictedValue = Math.Round(0.022 * Patient.Height - 0.022 * PatientAge - 0.005, 2) * 100 /
                                                Math.Round(0.031 * Patient.Height - 0.019 * PatientAge - 1.105, 2); // ok
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Males have three bands (up to 11, 12 to 18, 19 to 99) and females have two. Every equation
    /// branch is ethnic-corrected, but only the adult branches set LLN and z-score. The child
    /// equations here use Height unscaled.
    /// </summary>
    internal override void FEF25(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 11)
                {
                    // Example: male, age 8, Height 130 gives −6.822 + 10.1543 = 3.3323 before
                    // correction. Age does not enter this band's equation.
                    pParameter.PredictedValue = -6.822 + 0.07811 * Patient.Height; // ok, from Japan
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else if (PatientAge <= 18)
                {
                    // Example: male, age 15, Height 165 gives −7.054 + 11.55 + 2.205 = 6.701
                    // before correction. Age adds to the value in this band.
                    pParameter.PredictedValue = -7.054 + 0.07 * Patient.Height + 0.147 * PatientAge; // ok, from Japan
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives −0.47 + 9.282 − 1.16 = 7.652 before
                    // correction. 2.81295 is 1.645 × 1.71.
                    pParameter.PredictedValue = -0.47 + 0.0546 * Patient.Height - 0.029 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 2.81295;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.71;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF25(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Example: female, age 12, Height 150 gives −3.365 + 6.6 + 1.728 = 4.963
                    // before correction. LlnValue and zScoreValue keep their entry values.
                    pParameter.PredictedValue = -3.365 + 0.044 * Patient.Height + 0.144 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 160 gives 1.6 + 5.152 − 1.0 = 5.752 before
                    // correction, and the LLN is 2.2329 below the corrected value.
                    pParameter.PredictedValue = 1.6 + 0.0322 * Patient.Height - 0.025 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 2.2329;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.35;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF25(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// No ethnic correction is applied here. The male child equation keeps only the linear age term
    /// and the age × Height/100 cross term.
    /// </summary>
    internal override void FEF50(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    // Example: male, age 10, Height 140 gives 2.043 − 4.953 + 5.6882 = 2.7782.
                    // 1.21401 is 1.645 × 0.738.
                    pParameter.PredictedValue = 2.043 - 0.4953 * PatientAge + 0.0 * Math.Pow(PatientAge, 2.0) + 0.4063 * PatientAge * (Patient.Height / 100.0) - 0.0 * (Patient.Height / 100.0) + 0.0 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 1.21401;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.738;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives −0.385 + 7.31 − 1.84 = 5.085, and
                    // LLN is 3.19983.
                    pParameter.PredictedValue = -0.385 + 0.043 * Patient.Height - 0.046 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 1.8851699999999998;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.146;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF50(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // Example: female, age 10, Height 140 gives 3.492 + 0.309 − 7.4718 + 6.40332 =
                    // 2.73252. 1.01332 is 1.645 × 0.616.
                    pParameter.PredictedValue = 3.492 - 0.0 + 0.00309 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 5.337 * (Patient.Height / 100.0) + 3.267 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 1.01332;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.616;
                    }
                }
                else if (PatientAge is >= 12 and <= 99)
                {
                    // As in FEF2575, the guard above starts at 12, but only ages 19 to 99 reach
                    // this branch. Example: age 40, Height 160 gives 2.24 − 1.52 + 3.15 = 3.87.
                    pParameter.PredictedValue = 0.014 * Patient.Height - 0.038 * PatientAge + 3.15; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 1.526642;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.923;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEF50(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Every branch repeats the FVC equations, offsets and divisors. The adult guard starts at 18,
    /// but 18 is taken by the child branch first.
    /// </summary>
    internal override void FIVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.5444950000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.331;
                    }
                }
                else if (PatientAge is >= 18 and <= 99)
                {
                    pParameter.PredictedValue = -1.785 + 0.042 * Patient.Height - 0.024 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9425849999999999;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.573;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FIVC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.47375999999999996;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.288;
                    }
                }
                else if (PatientAge is >= 18 and <= 99)
                {
                    pParameter.PredictedValue = 0.031 * Patient.Height - 0.019 * PatientAge - 1.105; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.625212;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.378;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FIVC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Every branch repeats the FEV1 equations, offsets and divisors, so FIV1 predictions equal
    /// FEV1 predictions for the same patient.
    /// </summary>
    internal override void FIV1(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 3.347 - 0.1174 * PatientAge + 0.0079 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 4.831 * (Patient.Height / 100.0) + 2.977 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.481985;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.293;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = 0.036 * Patient.Height - 0.028 * PatientAge - 1.178; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.77315;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.47;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FIV1(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 1.842 - 0.0 + 0.00161 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.354 * (Patient.Height / 100.0) + 2.357 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.412895;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.251;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = 0.022 * Patient.Height - 0.022 * PatientAge - 0.005; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.52101;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.315;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FIV1(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Repeats FEV1_FVC in every branch: a child ratio of the rounded FEV1 and FVC equations with
    /// no LLN or z-score, and the same adult linear equation with its offset and spread.
    /// </summary>
    internal override void FIV1_FIVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Round(3.347 - 0.1174 * PatientAge + 0.0079 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 4.831 * (Patient.Height / 100.0) + 2.977 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = 89.313 + 0.028 * Patient.Height - 0.19 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 10.111815;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.147;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Round(1.842 - 0.0 + 0.00161 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.354 * (Patient.Height / 100.0) + 2.357 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = -0.09 * Patient.Height - 0.249 * PatientAge + 111.052; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 12.307414;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.441;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Repeats PEF in every branch, including the ethnic correction placed between the raw equation
    /// and the LLN.
    /// </summary>
    internal override void PIF(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 3.987 - 0.9408 * PatientAge + 0.01313 * Math.Pow(PatientAge, 2.0) + 0.5811 * PatientAge * (Patient.Height / 100.0) + 0.0 * (Patient.Height / 100.0) + 0.0 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.59894;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.972;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = 0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.99045;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.21;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PIF(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 4.545 - 0.0 + 0.00429 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 7.343 * (Patient.Height / 100.0) + 4.637 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.46405;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.89;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = -1.11 + 0.055 * Patient.Height - 0.03 * PatientAge; // ok
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.4805000000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PIF(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// The child branches repeat the FEV1_FVC child ratio. The adults use their own equation, and
    /// its 0.0 height coefficient makes the male adult value depend on age alone.
    /// </summary>
    internal override void FEV1_VC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Round(3.347 - 0.1174 * PatientAge + 0.0079 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 4.831 * (Patient.Height / 100.0) + 2.977 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40 gives 93.216 − 8.6 = 84.616 for any Height. LLN is
                    // 74.34133, and 10.27467 is 1.645 × 6.246.
                    pParameter.PredictedValue = 93.216 + 0.0 * Patient.Height - 0.215 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 10.27467;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.246;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Round(1.842 - 0.0 + 0.00161 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.354 * (Patient.Height / 100.0) + 2.357 * Math.Pow(Patient.Height / 100.0, 2.0), 2) * 100 /
                                             Math.Round(1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0), 2); // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 160 gives 106.223 − 10.08 − 11.32 = 84.823,
                    // and LLN is 72.910892.
                    pParameter.PredictedValue = 106.223 - 0.063 * Patient.Height - 0.283 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 11.912108;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.202;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Both genders get a constant 95 for every age up to 99, including zero or negative ages. LLN
    /// and z-score are never set, and only ages above 99 are delegated.
    /// </summary>
    internal override void FEV3_FVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 99)
                {
                    pParameter.PredictedValue = 95d;
                }
                else
                {
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 99)
                {
                    pParameter.PredictedValue = 95d;
                }
                else
                {
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// The child branches repeat the FVC child equations and offsets. The adults use separate
    /// coefficients. IVC and VC below repeat this method branch for branch.
    /// </summary>
    internal override void EVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.5444950000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.331;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives −2.258 + 7.65 − 0.92 = 4.472. 0.9212
                    // is 1.645 × 0.56, so the LLN is 3.5508.
                    pParameter.PredictedValue = -2.258 + 0.045 * Patient.Height - 0.023 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9212000000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.56;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.EVC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.47375999999999996;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.288;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 160 gives 5.12 − 0.72 − 1.178 = 3.222, and
                    // LLN is 3.222 − 0.61198 = 2.61002.
                    pParameter.PredictedValue = 0.032 * Patient.Height - 0.018 * PatientAge - 1.178; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.61198;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.37;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.EVC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Identical to EVC in every branch, with the same equations, offsets and divisors.
    /// </summary>
    internal override void IVC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.5444950000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.331;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = -2.258 + 0.045 * Patient.Height - 0.023 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9212000000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.56;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.IVC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.47375999999999996;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.288;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = 0.032 * Patient.Height - 0.018 * PatientAge - 1.178; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.61198;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.37;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.IVC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// IC has no equation of its own. Male and Female both delegate, and any other gender leaves
    /// the parameter unchanged.
    /// </summary>
    internal override void IC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                SecondaryPredictedProvider?.IC(pParameter);

                break;

            case GenderCode.Female:

                SecondaryPredictedProvider?.IC(pParameter);

                break;
        }
    }

    /// <summary>
    /// Identical to EVC and IVC in every branch. An edit to the adult VC coefficients must be
    /// repeated in both to keep the three in step.
    /// </summary>
    internal override void VC(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 2.108 - 0.1262 * PatientAge + 0.00819 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 3.118 * (Patient.Height / 100.0) + 2.553 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.5444950000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.331;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = -2.258 + 0.045 * Patient.Height - 0.023 * PatientAge; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9212000000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.56;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.VC(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = 1.142 - 0.0 + 0.00168 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 2.374 * (Patient.Height / 100.0) + 2.116 * Math.Pow(Patient.Height / 100.0, 2.0); // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.47375999999999996;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.288;
                    }
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = 0.032 * Patient.Height - 0.018 * PatientAge - 1.178; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 0.61198;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.37;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.VC(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Only adults aged 19 to 99 get an equation, and all younger ages are delegated. No branch
    /// writes LlnValue.
    /// </summary>
    internal override void ERV(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge is >= 19 and <= 99)
                {
                    // Male adults get a predicted value only, so zScoreValue keeps its entry
                    // value. Example: age 40, Height 170 gives 0.14 + 1.7476 − 0.52 = 1.3676.
                    pParameter.PredictedValue = 0.140000 + 0.01028 * Patient.Height - 0.013 * PatientAge; // ok
                }
                else
                {
                    SecondaryPredictedProvider?.ERV(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge is >= 19 and <= 99)
                {
                    // Example: female, age 40, Height 160 gives 1.00 + 0.6848 − 0.6 = 1.0848. A
                    // measured 1.2 gives z = 0.1152 / 0.37 ≈ 0.311.
                    pParameter.PredictedValue = 1.00 + 0.00428 * Patient.Height - 0.015 * PatientAge; // ok
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.37;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.ERV(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// MVV always goes to the secondary provider for Male and Female, and does nothing for other
    /// genders.
    /// </summary>
    internal override void MVV(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:

                SecondaryPredictedProvider?.MVV(pParameter);

                break;

            case GenderCode.Female:

                SecondaryPredictedProvider?.MVV(pParameter);

                break;
        }
    }

    /// <summary>
    /// The PEF equations are scaled by 60, with no ethnic correction, so the result is not 60 × the
    /// PEF result whenever that correction changes the value. The child branches set only the
    /// predicted value.
    /// </summary>
    internal override void PEF60(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = (3.987 - 0.9408 * PatientAge + 0.01313 * Math.Pow(PatientAge, 2.0) + 0.5811 * PatientAge * (Patient.Height / 100.0) + 0.0 * (Patient.Height / 100.0) + 0.0 * Math.Pow(Patient.Height / 100.0, 2.0)) * 60; // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    // Example: male, age 40, Height 170 gives 8.868 × 60 = 532.08. The LLN offset
                    // is 1.99045 × 60 = 119.427, giving an LLN of 412.653.
                    pParameter.PredictedValue = (0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge) * 60; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 1.99045 * 60;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        // The spread is scaled by the same 60 as the predicted value, so z-scores
                        // stay on the scale PEF would give for the raw equation.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.21 * 60);
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PEF60(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    // The female child PEF quadratic is scaled by 60. Example: age 10, Height 140
                    // gives 3.78232 × 60 = 226.9392.
                    pParameter.PredictedValue = (4.545 - 0.0 + 0.00429 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 7.343 * (Patient.Height / 100.0) + 4.637 * Math.Pow(Patient.Height / 100.0, 2.0)) * 60; // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = (-1.11 + 0.055 * Patient.Height - 0.03 * PatientAge) * 60; // ok
                    // 88.83 is 1.4805 × 60, and the divisor 54 is 0.9 × 60. Example: age 40,
                    // Height 160 gives a predicted 389.4 and an LLN of 300.57.
                    pParameter.LlnValue = pParameter.PredictedValue - 88.83000000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 54;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PEF60(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Repeats PEF60 in every branch: PEF equations × 60, no ethnic correction, and LLN and z-score
    /// only for adults.
    /// </summary>
    internal override void PIF60(ParameterSpiro pParameter)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = (3.987 - 0.9408 * PatientAge + 0.01313 * Math.Pow(PatientAge, 2.0) + 0.5811 * PatientAge * (Patient.Height / 100.0) + 0.0 * (Patient.Height / 100.0) + 0.0 * Math.Pow(Patient.Height / 100.0, 2.0)) * 60; // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = (0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge) * 60; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 1.99045 * 60;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.21 * 60);
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PIF60(pParameter);
                }

                break;

            case GenderCode.Female:

                if (PatientAge <= 18)
                {
                    pParameter.PredictedValue = (4.545 - 0.0 + 0.00429 * Math.Pow(PatientAge, 2.0) + 0.0 * (Patient.Height / 100.0) - 7.343 * (Patient.Height / 100.0) + 4.637 * Math.Pow(Patient.Height / 100.0, 2.0)) * 60; // ok
                }
                else if (PatientAge is >= 19 and <= 99)
                {
                    pParameter.PredictedValue = (-1.11 + 0.055 * Patient.Height - 0.03 * PatientAge) * 60; // ok
                    pParameter.LlnValue = pParameter.PredictedValue - 88.83000000000001;
                    if (pParameter.MeasuredValue > 0.0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 54;
                    }
                }
                else
                {
                    SecondaryPredictedProvider?.PIF60(pParameter);
                }

                break;
        }
    }

    /// <summary>
    /// Turns a measured FEV1 into an age by solving the adult FEV1 equation for age, and stores
    /// that age in MeasuredValue and the patient's own age in PredictedValue. fev1MeasuredValue
    /// first passes through the ethnic-correction helper.
    /// </summary>
    internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
    {
        switch (Patient.Gender)
        {
            case GenderCode.Male:
                // Patients under 25 get no calculation, so MeasuredValue keeps whatever it held on
                // entry, and the clamping below then acts on that value.
                if (PatientAge >= 25)
                {
                    // Solving 0.036·Height − 0.028·age − 1.178 = FEV1 for age gives this
                    // expression, which Math.Round rounds to a whole number with ties going to
                    // even. Example: Height 170 and a corrected FEV1 of 3.0 give 1.942 / 0.028 ≈
                    // 69.36, so 69.
                    pParameter.MeasuredValue = Math.Round((-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.036 * Patient.Height - 1.178) / 0.028);
                }

                break;

            case GenderCode.Female:

                if (PatientAge >= 25)
                {
                    // Inverts the female adult FEV1 equation in the same way. Example: Height 160
                    // and a corrected FEV1 of 2.0 give (−2.0 + 3.52 − 0.005) / 0.022 ≈ 68.86, so
                    // 69.
                    pParameter.MeasuredValue = Math.Round((-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.022 * Patient.Height - 0.005) / 0.022);
                }

                break;
        }

        // A value of exactly 0 is left as 0 and skips both clamps.
        if (pParameter.MeasuredValue != 0.0)
        {
            // The computed age is raised to at least the patient's age. With a patient aged 40, a
            // computed 34 becomes 40 and a computed 69 stays 69.
            pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
            // The upper clamp runs after the lower one, so for a patient older than 95 the result
            // ends up as 95, below the patient's age. Example: a patient aged 97 first gets 97,
            // then 95.
            pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
        }

        // PredictedValue is always the patient's age, whatever the gender or age and whether or
        // not a measured age was computed.
        pParameter.PredictedValue = PatientAge;
    }
}
