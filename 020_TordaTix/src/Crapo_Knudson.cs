/*
 * Computes reference values for spirometry and lung-volume parameters from gender-specific linear
 * equations in Patient.Height and the whole-year PatientAge, and writes them into the
 * ParameterSpiro passed to each override. A computed branch first stores the raw equation result
 * as PredictedValue. It then replaces that value with the output of
 * VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection and, for most parameters, derives LlnValue
 * and zScoreValue from the corrected value. When the age falls outside the gender's window, or the
 * parameter has no equation here, the call is handed to SecondaryPredictedProvider with the same
 * arguments. ELA runs the other way: it turns a measured FEV1 into an age estimate rather than
 * predicting from age.
 */
using BradeRio;
using System;

namespace TordaTix
{
    /// <summary>
    /// https://erj.ersjournals.com/content/23/5/658
    /// </summary>
    internal class Crapo_Knudson : BasePredicted
    {
        /// <summary>
        /// Passes the patient, the reference date, the fallback provider and a fixed true flag to
        /// BasePredicted. SecondaryPredictedProvider is reached only through ?. below, so a null
        /// fallback makes every out-of-range or delegating branch return without touching
        /// pParameter.
        /// </summary>
        internal Crapo_Knudson(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        { }

        /// <summary>
        /// Male equations cover whole-year ages 25 to 69 and female equations 20 to 69, both
        /// inclusive. Any other age goes to the fallback provider's FVC, which fills the same
        /// ParameterSpiro instance.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // There is no default case, so a GenderCode other than Male or Female leaves
            // pParameter exactly as it arrived; the fallback provider is not consulted either.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // The (int) cast truncates before comparing, so an age of 69.9 counts as 69
                    // and stays in range, while 24.9 counts as 24 and falls back. The same
                    // truncated age is also used inside the equation.
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 175, age 40 gives -4.65 + 10.5 - 0.856 = 4.994.
                        pParameter.PredictedValue = -4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge; //PatientAge
                        // The raw value must be stored in pParameter before this call, because the
                        // correction receives the whole parameter object. Its return replaces
                        // PredictedValue, so the LLN and z-score below are based on the corrected
                        // figure.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 1.0528 equals 1.645 × 0.64, the divisor used for the z-score. A measured
                        // value on the LLN therefore has a z-score of exactly -1.645. Keep the two
                        // constants in step if either one changes.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0528;

                        // The z-score is computed only for a positive measurement. Zero or
                        // negative leaves any earlier zScoreValue in place rather than clearing
                        // it. With the 4.994 example, a measured 4.5 gives (4.5 - 4.994) / 0.64 ≈
                        // -0.77, if the correction leaves the prediction unchanged.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.64;
                    }
                    else
                        SecondaryPredictedProvider?.FVC(pParameter);
                    break;
                case GenderCode.Female:
                    // The female window starts five years earlier than the male one; ages 20 to 24
                    // are computed here but delegated in the male branch.
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 165, age 40 gives -3.59 + 8.1015 - 0.864 =
                        // 3.6475.
                        pParameter.PredictedValue = -3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 0.64155 equals 1.645 × 0.39, matching the z-score divisor below. The
                        // long decimal is just floating-point noise in that product.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6415500000000001; //From Spirogrande software from MasterScreen

                        // The 0.39 divisor and the 0.64155 LLN offset form a pair. Changing one
                        // without the other breaks the rule that the LLN sits at z = -1.645.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.39;
                    }
                    else
                        SecondaryPredictedProvider?.FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Structured like FVC: predicted value, correction, LLN, then z-score. The age windows are
        /// the same, and out-of-range ages go to the fallback's FEV1.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 175, age 40 gives -2.19 + 7.245 - 0.976 = 4.079.
                        // FEV1_FEV6 reuses these coefficients, and ELA inverts them, so a change
                        // here must be mirrored there.
                        pParameter.PredictedValue = -2.19 + 0.0414 * Patient.Height - 0.0244 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 0.80605 is 1.645 × 0.49, the z-score divisor used just below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.80605; //From Spirogrande software from MasterScreen

                        // With the 4.079 example and a measured 3.5, the z-score is (3.5 - 4.079)
                        // / 0.49 ≈ -1.18, if the correction leaves the prediction unchanged.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.49;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 165, age 40 gives -1.578 + 5.643 - 1.02 = 3.045.
                        // FEV1_FEV6 and ELA reuse these female coefficients.
                        pParameter.PredictedValue = -1.578 + 0.0342 * Patient.Height - 0.0255 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        //Value from Spirogrande software from MasterScreen
                        pParameter.LlnValue = pParameter.PredictedValue - 0.54285;

                        // 0.33 pairs with the 0.54285 LLN offset above (1.645 × 0.33).
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.33;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
            }

        }

        /// <summary>
        /// No equation is computed here. For Male and Female the call passes straight to the
        /// fallback provider; other gender codes do nothing.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// The male branch adds a body-size term that depends on Patient.Weight. The female branch
        /// uses age alone, so height and weight play no part in the female FEF75 prediction.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male: //LGH data
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // The bracketed expression has the Du Bois body-surface-area form,
                        // 0.007184 × W^0.425 × H^0.725, written as 71.84 × … / 10000. It is scaled
                        // by 0.613 and added to the age term.
                        pParameter.PredictedValue = 1.61 - 0.024 * (int)PatientAge +
                              0.613 * (71.84 * Math.Pow(Patient.Weight, 0.425) * Math.Pow(Patient.Height, 0.725) / 10000); //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 1.16795 is 1.645 × 0.71, the z-score divisor two lines down.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.16795; //From Spirogrande software from MasterScreen

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.71;
                    }
                    else
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
                case GenderCode.Female: //ERECO data
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Worked example: age 40 gives 2.59 - 0.92 = 1.67 for any height or
                        // weight.
                        pParameter.PredictedValue = 2.59 - 0.023 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.9541 is 1.645 × 0.58, tied to the z-score divisor that follows.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9541;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.58;
                    }
                    else
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same flow and age windows as FVC, with its own height and age coefficients.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 175, age 40 gives 2.133 + 3.57 - 1.52 = 4.183.
                        pParameter.PredictedValue = 2.133 + 0.0204 * Patient.Height - 0.038 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.5792 is 1.645 × 0.96, matching the z-score divisor.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.5792;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.96;
                    }
                    else
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 165, age 40 gives 2.683 + 2.541 - 1.84 = 3.384.
                        // The LLN offset 1.29955 is 1.645 × 0.79.
                        pParameter.PredictedValue = 2.683 + 0.0154 * Patient.Height - 0.046 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.29955;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.79;
                    }
                    else
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Unlike the other delegating methods, this one does not switch on gender. It forwards for
        /// every GenderCode, including values outside Male and Female.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// The prediction is on a percentage scale, so the LLN offset and z-score divisor are in
        /// percentage points rather than volume.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 175, age 40 gives 110.49 - 22.75 - 6.08 = 81.66.
                        // The prediction falls as height rises.
                        pParameter.PredictedValue = 110.49 - 0.13 * Patient.Height - 0.152 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //Value from Spirogrande software from MasterScreen

                        pParameter.LlnValue = pParameter.PredictedValue - 7.8631;

                        // 4.78 pairs with the 7.8631 LLN offset above (1.645 × 4.78). A measured
                        // 75 against 81.66 gives (75 - 81.66) / 4.78 ≈ -1.39.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.78;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 165, age 40 gives 126.58 - 33.33 - 10.08 = 83.17.
                        pParameter.PredictedValue = 126.58 - 0.202 * Patient.Height - 0.252 * (int)PatientAge; //PatientAge
                        //Value from Spirogrande software from MasterScreen
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 8.7185 is 1.645 × 5.3, the female z-score divisor.
                        pParameter.LlnValue = pParameter.PredictedValue - 8.7185;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.3;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Uses the same coefficients, LLN offsets and z-score divisors as FVC, so for an in-range
        /// patient FEV6 and FVC predictions are identical. The two methods are separate copies, so
        /// an edit to one does not carry over to the other.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //LLN value from Spirogrande software from MasterScreen

                        pParameter.LlnValue = pParameter.PredictedValue - 1.0528;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.64;
                    }
                    else
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - 0.6415500000000001;//From Spirogrande software from MasterScreen

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.39;
                    }
                    else
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Always delegated for Male and Female; nothing is computed in this class.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Builds a percentage from the FEV1 and FVC equations, each rounded to two decimals before
        /// dividing. Only PredictedValue is set: no LLN or z-score is written here, so whatever the
        /// caller had there remains.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 175, age 40 gives FEV1 4.079 → 4.08 and FVC 4.994
                        // → 4.99, so 4.08 × 100 / 4.99 ≈ 81.76. Math.Round without a mode uses
                        // round-half-to-even.
                        pParameter.PredictedValue = Math.Round(-2.19 + 0.0414 * Patient.Height - 0.0244 * (int)PatientAge, 2) * 100 / Math.Round(-4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Female example: height 165, age 40 gives 3.045 → 3.05 (half-to-even
                        // would keep 3.04 only for an exact binary midpoint) over 3.6475 → 3.65,
                        // about 83.5%.
                        pParameter.PredictedValue = Math.Round(-1.578 + 0.0342 * Patient.Height - 0.0255 * (int)PatientAge, 2) * 100 / Math.Round(-3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Delegates for Male and Female only; other gender codes leave pParameter untouched.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }

        /// <summary>
        /// As with FEF75, the male equation includes height and the Du Bois-form body-surface term,
        /// while the female equation depends on age alone.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male: //LGH data
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // The height term is negative here, while body size enters positively
                        // through the 2.35 × surface-area term; both use the same Patient.Height.
                        pParameter.PredictedValue = 9.45 - 0.042 * Patient.Height - 0.038 * (int)PatientAge +
                              2.35 * (71.84 * Math.Pow(Patient.Weight, 0.425) * Math.Pow(Patient.Height, 0.725) / 10000); //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        //LLN value from Spirogrande software from MasterScreen
                        pParameter.LlnValue = pParameter.PredictedValue - 2.2043000000000004;

                        // 1.34 pairs with the 2.2043 LLN offset above (1.645 × 1.34).
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.34;
                    }
                    else
                        SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
                case GenderCode.Female: //ERECO data
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Worked example: age 40 gives 5.37 - 1.16 = 4.21, independent of height
                        // and weight.
                        pParameter.PredictedValue = 5.37 - 0.029 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.8095 is 1.645 × 1.1, the z-score divisor used next.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.8095;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.1;
                    }
                    else
                        SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }

        /// <summary>
        /// A separate copy of the FVC equations, LLN offsets and z-score divisors, applied to the
        /// inspiratory capacity value.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - 1.0528;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.64;
                    }
                    else
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - 0.6415500000000001; //From Spirogrande software from MasterScreen

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.39;
                    }
                    else
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// A separate copy of the FEV1 equations and constants; out-of-range ages go to the
        /// fallback's FIV1 rather than FEV1.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -2.19 + 0.0414 * Patient.Height - 0.0244 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.80605; //From Spirogrande software from MasterScreen

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.49;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -1.578 + 0.0342 * Patient.Height - 0.0255 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - 0.54285; //From Spirogrande software from MasterScreen

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.33;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
            }

        }

        /// <summary>
        /// Reuses the FEV1_FVC percentage equations and constants unchanged.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 110.49 - 0.13 * Patient.Height - 0.152 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //Value from Spirogrande software from MasterScreen

                        pParameter.LlnValue = pParameter.PredictedValue - 7.8631;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.78;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 126.58 - 0.202 * Patient.Height - 0.252 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //Value from Spirogrande software from MasterScreen
                        pParameter.LlnValue = pParameter.PredictedValue - 8.7185;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.3;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Forwarded to the fallback provider for Male and Female; no equation here.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same percentage equations, LLN offsets and z-score divisors as FEV1_FVC. Only the
        /// fallback call differs.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 110.49 - 0.13 * Patient.Height - 0.152 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //Value from Spirogrande software from MasterScreen

                        pParameter.LlnValue = pParameter.PredictedValue - 7.8631;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.78;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 126.58 - 0.202 * Patient.Height - 0.252 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //Value from Spirogrande software from MasterScreen
                        pParameter.LlnValue = pParameter.PredictedValue - 8.7185;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.3;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Forwarded for Male and Female only.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
            }
        }

        #region Lung volumes
        /// <summary>
        /// Repeats the FVC equations, LLN offsets and z-score divisors for this lung-volume
        /// parameter.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0528;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.64;
                    }
                    else
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //From Spirogrande software from MasterScreen
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6415500000000001;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.39;
                    }
                    else
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Again the FVC equations and constants. The fallback target is the provider's IVC.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0528;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.64;
                    }
                    else
                        SecondaryPredictedProvider?.IVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //From Spirogrande software from MasterScreen
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6415500000000001;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.39;
                    }
                    else
                        SecondaryPredictedProvider?.IVC(pParameter);

                    break;
            }
        }

        /// <summary>
        /// Sums the FVC equation with a second linear term, so only PredictedValue is set; LLN and
        /// z-score are not touched.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // Folded together, the male form is -2.2 + 0.0344 × height - 0.0097 × age.
                        // Height 175, age 40 gives -2.2 + 6.02 - 0.388 = 3.432.
                        pParameter.PredictedValue = -4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge + 2.45 - 0.0256 * Patient.Height + 0.0117 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Folded together, the female form is -2.829 + 0.03278 × height - 0.0046 ×
                        // age. Height 165, age 40 gives -2.829 + 5.4087 - 0.184 = 2.3957.
                        pParameter.PredictedValue = -3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge + 0.761 - 0.01632 * Patient.Height + 0.017 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Uses the FVC equations and constants for VC; out-of-range ages go to the fallback's VC.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -4.65 + 0.06 * Patient.Height - 0.0214 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //From Spirogrande software from MasterScreen

                        pParameter.LlnValue = pParameter.PredictedValue - 1.0528;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.64;
                    }
                    else
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        pParameter.PredictedValue = -3.59 + 0.0491 * Patient.Height - 0.0216 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        //From Spirogrande software from MasterScreen

                        pParameter.LlnValue = pParameter.PredictedValue - 0.6415500000000001;

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.39;
                    }
                    else
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Forwarded to the fallback for Male and Female; no equation here.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }
        #endregion
        #region Endurance
        /// <summary>
        /// Only PredictedValue is produced. There is no LLN offset or z-score divisor for this
        /// parameter in this class.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 175, age 40 gives -21.4 + 234.5 - 50.4 = 162.7.
                        pParameter.PredictedValue = -21.4 + 1.34 * Patient.Height - 1.26 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.MVV(pParameter);

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                    {
                        // Worked example: height 165, age 40 gives -5.5 + 133.155 - 22.8 =
                        // 104.855.
                        pParameter.PredictedValue = -5.5 + 0.807 * Patient.Height - 0.57 * (int)PatientAge; //PatientAge
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Forwarded for Male and Female only.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Forwarded for Male and Female only.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Solves the FEV1 equation for age. From FEV1 = a + b × height - c × age, it takes age =
        /// -(FEV1 - a - b × height) / c, using the ethnically adjusted measured FEV1. The result
        /// goes into MeasuredValue, and PredictedValue is set to the patient's own age so the two
        /// can be compared. The patient's age only selects the equation and clamps the result.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Worked example: height 175 and an adjusted FEV1 of 3.5 give -(3.5 + 2.19 -
                    // 7.245) / 0.0244 = 1.555 / 0.0244 ≈ 63.7, rounded to 64.
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 69)
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) 
                            + 2.19 - 0.0414 * Patient.Height) / 0.0244, 0); //PatientAge
                    else
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;
                case GenderCode.Female:
                    // Same inversion with the female FEV1 coefficients. Height 165 and an adjusted
                    // FEV1 of 3.0 give -(3.0 + 1.578 - 5.643) / 0.0255 = 1.065 / 0.0255 ≈ 41.8,
                    // rounded to 42.
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 69)
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) 
                            + 1.578 - 0.0342 * Patient.Height) / 0.0255, 0); //PatientAge
                    else
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;
            }

            // A zero MeasuredValue, whether left as it arrived or produced by the equation, skips
            // the clamping, so it stays 0 instead of being raised to the patient's age.
            if (pParameter.MeasuredValue != 0)
            {
                // The estimate is never reported below the patient's truncated age. For a
                // 40-year-old, an estimate of 2 from a high FEV1 becomes 40.
                pParameter.MeasuredValue = pParameter.MeasuredValue < (int)PatientAge ? (int)PatientAge : pParameter.MeasuredValue;
                // The estimate is then capped at 95, so an estimate of 120 is reported as 95. The
                // floor is applied first, so a patient truncated to over 95 also ends at 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue; //>95 years old EMAS reports 95
            }

            // Set after the branches, so it is written even when the fallback provider handled the
            // estimate or when the gender matched no case.
            pParameter.PredictedValue = (int)PatientAge;
        }
    }
}
