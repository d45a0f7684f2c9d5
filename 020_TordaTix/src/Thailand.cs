/*
 * Fills a ParameterSpiro with a predicted value, a lower limit of normal and, when a measurement
 * is present, a z-score. Each value comes from an age-and-height polynomial chosen by parameter
 * and by gender code. Every override reads the inherited Patient, PatientAge,
 * SecondaryPredictedProvider and ethnic-correction members, and the code here assigns only to
 * fields of the pParameter it is given, so MeasuredValue has to be set before the call for a
 * z-score to appear. Ages and parameters without a local equation are handed to the secondary
 * provider, which fills the same object. ELA runs the FEV1 equations backwards to turn a measured
 * FEV1 into an age.
 */
using System;
using BradeRio;



namespace TordaTix
{
    /// <summary>
    /// Reference-equation provider on top of BasePredicted. Many overrides share one of four
    /// equation sets: the FVC-type volumes, the FEV1-type volumes, the FEV1/FVC-type ratios and the
    /// PEF-type flows. Changing a coefficient in one method therefore leaves its twins on the old
    /// value.
    /// </summary>
    internal class Thailand : BasePredicted
    {
        /// <summary>
        /// Adds no state of its own. All three arguments go straight to the BasePredicted
        /// constructor with a fixed true as the fourth, and the inherited members that the
        /// overrides read are whatever that base sets up.
        /// </summary>
        public Thailand(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }
        
        /// <summary>
        /// Predicted FVC from age 10 upward, with ages 9 and under handed to the secondary
        /// provider.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Gender is compared as an int, so only codes 0 and 1 have equations; any other code
            // matches no case and leaves pParameter exactly as it came in.
            switch ((int) this.Patient.Gender)
            {
                case 0:
                    // The age is cast to int before every comparison and term; if PatientAge
                    // carries a fraction the cast drops it, so 9.8 still counts as 9 and is
                    // delegated.
                    if ((int) PatientAge <= 9)
                    {
                        // The secondary provider fills the same pParameter. If
                        // SecondaryPredictedProvider is null the ?. skips the call and the method
                        // returns having written nothing, and the early return keeps the local
                        // equation from overwriting the delegated result.
                        SecondaryPredictedProvider?.FVC(pParameter);
                        return;
                    }
                    // Quadratic in age with a squared-height term and an age-by-height term. For
                    // age 40 and Height 170 it gives -2.601 + 4.88 - 0.736 + 6.647 - 4.148 =
                    // 4.042.
                    pParameter.PredictedValue = -2.601 + 0.122 * (int) PatientAge - 0.00046 * Math.Pow((int) PatientAge, 2) + 0.00023 * Math.Pow(Patient.Height, 2) - 0.00061 * (int) PatientAge * Patient.Height;
                    // The raw value is stored first because the correction receives the whole
                    // pParameter along with the patient. Its return value replaces the prediction,
                    // and the LLN and z-score below both work from the corrected number.
                    pParameter.PredictedValue = this.VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    // The offset is 1.645 times the z-score divisor below (1.645 × 0.434 =
                    // 0.71393), so a measurement exactly at the lower limit scores -1.645.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.71393;
                    // A MeasuredValue of zero or below counts as absent: no z-score is written and
                    // any earlier zScoreValue stays, while the LLN above is set either way.
                    // Measured 3.5 against 4.042 gives -0.542 / 0.434 ≈ -1.25.
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.434;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FVC(pParameter);
                        return;
                    }
                    // Linear in height, unlike gender 0. For age 40 and Height 160 it gives -5.914
                    // + 3.52 - 0.48 + 8.96 - 3.2 = 2.886, and if the correction leaves that
                    // unchanged the LLN is 2.886 - 0.53298 = 2.353.
                    pParameter.PredictedValue = -5.914 + 0.088 * (int) this.PatientAge - 0.0003 * Math.Pow((int) PatientAge, 2) + 0.056 * Patient.Height - 0.0005 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = this.VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.53298;
                    // 0.53298 above is 1.645 × 0.324. Because the gender 1 spread is smaller than
                    // the gender 0 spread of 0.434, the same shortfall gives a larger negative
                    // z-score here.
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.324;
                    break;
            }
        }

        /// <summary>
        /// Predicted FEV1 with the same age-9 cutoff and delegation rule as FVC. ELA at the end of
        /// the class repeats these coefficients inline, so the two go out of step if only one place
        /// is edited.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                        return;
                    }
                    // For age 40 and Height 170 this gives -7.697 + 4.92 + 11.39 - 0.544 - 4.76 =
                    // 3.309. The LLN offset 0.610295 is 1.645 × 0.371.
                    pParameter.PredictedValue = -7.697 + 0.123 * (int) PatientAge + 0.067 * Patient.Height - 0.00034 * Math.Pow((int) PatientAge, 2) - 0.0007 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.610295;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.371;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                        return;
                    }
                    // Gender 1 adds a squared-height term. For age 40 and Height 160 it gives
                    // -10.603 + 3.4 - 0.304 + 19.2 - 5.632 - 3.584 = 2.477, and the LLN offset
                    // 0.452375 is 1.645 × 0.275.
                    pParameter.PredictedValue = -10.603 + 0.085 * (int) PatientAge - 0.00019 * Math.Pow((int) PatientAge, 2) + 0.12 * Patient.Height - 0.00022 * Math.Pow(Patient.Height, 2) - 0.00056 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = this.VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.452375;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.275;
                    break;
            }
        }

        /// <summary>
        /// Predicted peak flow. PIF reuses these two equations unchanged, and PEF60 and PIF60
        /// multiply them by 60.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                        return;
                    }
                    // For age 40 and Height 170 this gives -16.859 + 12.28 + 23.97 - 2.88 - 6.8 =
                    // 9.711. The LLN offset 2.538235 is 1.645 × 1.543.
                    pParameter.PredictedValue = -16.859 + 0.307 * (int) PatientAge + 0.141 * Patient.Height - 0.0018 * Math.Pow((int) PatientAge, 2) - 0.001 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 2.538235;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.543;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                        return;
                    }
                    // Squared height enters with a negative coefficient. For age 40 and Height 160
                    // this gives -31.355 + 6.48 - 1.344 + 62.56 - 25.344 - 4.608 = 6.389, and the
                    // offset 1.837465 is 1.645 × 1.117.
                    pParameter.PredictedValue = -31.355 + 0.162 * (int) PatientAge - 0.00084 * Math.Pow((int) PatientAge, 2) + 0.391 * Patient.Height - 0.00099 * Math.Pow(Patient.Height, 2) - 0.00072 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.837465;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.117;
                    break;
            }
        }

        /// <summary>
        /// No equation here: genders 0 and 1 both go to the secondary provider, and the return and
        /// break end the method the same way. Any other gender code, or a null secondary provider,
        /// leaves the parameter unchanged.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch ((int) this.Patient.Gender)
            {
                case 0:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    return;
                case 1:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// The age gate runs the other way from most methods here: ages 25 to 69 for gender 0 and
        /// 20 to 69 for gender 1 are delegated. Every age outside that band, including children of
        /// 9 and under, gets the local equation.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge >= 25 && (int) PatientAge <= 69)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                        return;
                    }
                    // No age-by-height term. For age 18 and Height 170 this gives -19.049 + 3.618
                    // + 35.19 - 0.136 - 11.271 ≈ 8.352, and the offset 1.45089 is 1.645 × 0.882.
                    // Age 24 is computed this way, age 25 is delegated and age 70 is computed
                    // again.
                    pParameter.PredictedValue = -19.049 + 0.201 * (int) PatientAge + 0.207 * Patient.Height - 0.00042 * Math.Pow((int) PatientAge, 2) - 0.00039 * Math.Pow(Patient.Height, 2);
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.45089;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.882;
                    break;
                case 1:
                    // The gender 1 band starts five years earlier, at 20, so a 22-year-old of
                    // gender 1 is delegated while the same age of gender 0 is computed locally.
                    if ((int) PatientAge >= 20 && (int) PatientAge <= 69)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -21.528 + 0.11 * (int) PatientAge - 0.00017 * Math.Pow((int) PatientAge, 2) + 0.272 * Patient.Height - 0.0007 * Math.Pow(Patient.Height, 2) - 0.00082 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // 1.0922800000000001 equals 1.09228 to within double rounding, which is 1.645
                    // × 0.664, the divisor on the z-score line.
                    pParameter.LlnValue = pParameter.PredictedValue - 1.0922800000000001;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.664;
                    break;
            }
        }

        /// <summary>
        /// Always delegated, without looking at gender or age. A null secondary provider leaves the
        /// parameter unchanged.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// These ratio equations are shared with FEV1_FEV6, FIV1_FIVC and FEV1_VC; among the four,
        /// only the gender 1 age gate differs.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                        return;
                    }
                    // The result lands on a scale near 100 rather than a 0 to 1 fraction. For age
                    // 40 and Height 170 it gives 19.362 + 19.6 + 140.93 - 66.47 - 27.88 = 85.542,
                    // and the offset 8.82378 (1.645 × 5.364) is in the same units.
                    pParameter.PredictedValue = 19.362 + 0.49 * (int) PatientAge + 0.829 * Patient.Height - 0.0023 * Math.Pow(Patient.Height, 2) - 0.0041 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.82378;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.364;
                    break;
                case 1:
                    // For gender 1, ages 20 to 69 are delegated, while children of 9 and under and
                    // adults of 70 and over use the local equation, unlike gender 0 in this same
                    // method.
                    if ((int) PatientAge >= 20 && (int) PatientAge <= 69)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                        return;
                    }
                    // For age 40 and Height 160 this gives 83.126 + 9.72 + 3.2 + 12.8 - 23.04 =
                    // 85.806. The LLN offset 8.20197 is 1.645 × 4.986.
                    pParameter.PredictedValue = 83.126 + 0.243 * (int) PatientAge + 0.002 * Math.Pow((int) PatientAge, 2) + 0.08 * Patient.Height - 0.0036 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.20197;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.986;
                    break;
            }
        }

        /// <summary>
        /// Every coefficient, offset and divisor here is the FVC set, so FEV6 and FVC come out
        /// identical for the same patient whenever the correction returns the same value for both.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch ((int) this.Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -2.601 + 0.122 * (int) PatientAge - 0.00046 * Math.Pow((int) PatientAge, 2) + 0.00023 * Math.Pow(Patient.Height, 2) - 0.00061 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.71393;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.434;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -5.914 + 0.088 * (int) PatientAge - 0.0003 * Math.Pow((int) PatientAge, 2) + 0.056 * Patient.Height - 0.0005 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.53298;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.324;
                    break;
            }
        }

        /// <summary>
        /// FEV3 is the FVC equation scaled by 0.95, with the z-score difference scaled back up by
        /// 1.05 before the division.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                        return;
                    }
                    // For age 40 and Height 170, 4.042 × 0.95 gives 3.8399 before the correction.
                    pParameter.PredictedValue = (-2.601 + 0.122 * (int) PatientAge - 0.00046 * Math.Pow((int) PatientAge, 2) + 0.00023 * Math.Pow(Patient.Height, 2) - 0.00061 * (int) PatientAge * Patient.Height) * 0.95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // 0.92045975 is 0.95 × 1.645 × 0.589. Gender 0 uses 0.589 here and on the
                    // z-score line, where FVC uses 0.434.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.9204597499999999;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / 0.589;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = (-5.914 + 0.088 * (int) PatientAge - 0.0003 * Math.Pow((int) PatientAge, 2) + 0.056 * Patient.Height - 0.0005 * (int) PatientAge * Patient.Height) * 0.95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // 0.506331 is 0.95 × 0.53298, the FVC offset scaled like the prediction, while
                    // the divisor stays at the FVC value 0.324.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.506331;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / 0.324;
                    break;
            }
        }

        /// <summary>
        /// Same ratio equations as FEV1_FVC, but both genders delegate only at 9 and under.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                        return;
                    }
                    // Identical to FEV1_FVC gender 0, including the 8.82378 offset and the 5.364
                    // spread.
                    pParameter.PredictedValue = 19.362 + 0.49 * (int) PatientAge + 0.829 * Patient.Height - 0.0023 * Math.Pow(Patient.Height, 2) - 0.0041 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.82378;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.364;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = 83.126 + 0.243 * (int) PatientAge + 0.002 * Math.Pow((int) PatientAge, 2) + 0.08 * Patient.Height - 0.0036 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.20197;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.986;
                    break;
            }
        }

        /// <summary>
        /// Delegation only, as in FEF75: nothing is computed locally for any age.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    return;
                case 1:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Delegation only; the parameter is untouched for other gender codes or a null secondary
        /// provider.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    return;
                case 1:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIVC reuses the FVC coefficients, offset and divisor unchanged for both genders.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -2.601 + 0.122 * (int) PatientAge - 0.00046 * Math.Pow((int) PatientAge, 2) + 0.00023 * Math.Pow(Patient.Height, 2) - 0.00061 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.71393;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.434;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -5.914 + 0.088 * (int) PatientAge - 0.0003 * Math.Pow((int) PatientAge, 2) + 0.056 * Patient.Height - 0.0005 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.53298;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.324;
                    break;
            }
        }

        /// <summary>
        /// FIV1 reuses the FEV1 coefficients and spreads unchanged. ELA does not call this method
        /// and works from its own inline copy of the FEV1 terms.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -7.697 + 0.123 * (int) PatientAge + 0.067 * Patient.Height - 0.00034 * Math.Pow((int) PatientAge, 2) - 0.0007 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.610295;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.371;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -10.603 + 0.085 * (int) PatientAge - 0.00019 * Math.Pow((int) PatientAge, 2) + 0.12 * Patient.Height - 0.00022 * Math.Pow(Patient.Height, 2) - 0.00056 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.452375;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.275;
                    break;
            }
        }

        /// <summary>
        /// Ratio equations as in FEV1_FVC, including the 20 to 69 delegation band for gender 1.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = 19.362 + 0.49 * (int) PatientAge + 0.829 * Patient.Height - 0.0023 * Math.Pow(Patient.Height, 2) - 0.0041 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.82378;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.364;
                    break;
                case 1:
                    if ((int) PatientAge >= 20 && (int) PatientAge <= 69)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = 83.126 + 0.243 * (int) PatientAge + 0.002 * Math.Pow((int) PatientAge, 2) + 0.08 * Patient.Height - 0.0036 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.20197;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.986;
                    break;
            }
        }

        /// <summary>
        /// PIF reuses the PEF equations and spreads unchanged, so for the same patient it predicts
        /// the same value as PEF whenever the correction returns the same value for both.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -16.859 + 0.307 * (int) PatientAge + 0.141 * Patient.Height - 0.0018 * Math.Pow((int) PatientAge, 2) - 0.001 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 2.538235;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.543;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -31.355 + 0.162 * (int) PatientAge - 0.00084 * Math.Pow((int) PatientAge, 2) + 0.391 * Patient.Height - 0.00099 * Math.Pow(Patient.Height, 2) - 0.00072 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 1.837465;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.117;
                    break;
            }
        }

        /// <summary>
        /// Ratio equations again; unlike FEV1_FVC, gender 1 delegates only at 9 and under.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = 19.362 + 0.49 * (int) PatientAge + 0.829 * Patient.Height - 0.0023 * Math.Pow(Patient.Height, 2) - 0.0041 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.82378;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.364;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = 83.126 + 0.243 * (int) PatientAge + 0.002 * Math.Pow((int) PatientAge, 2) + 0.08 * Patient.Height - 0.0036 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 8.20197;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.986;
                    break;
            }
        }

        /// <summary>
        /// Fixed prediction of 95.0 for both genders from age 10. No LLN or z-score is written, so
        /// those fields keep whatever they held before the call.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = 95.0;
                    // The constant still passes through the ethnic correction, so the stored
                    // prediction is whatever the correction returns for 95.0.
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = 95.0;
                    pParameter.PredictedValue = this.VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    break;
            }
        }

        /// <summary>
        /// EVC uses the FVC set unchanged, including the age-9 delegation.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -2.601 + 0.122 * (int) PatientAge - 0.00046 * Math.Pow((int) PatientAge, 2) + 0.00023 * Math.Pow(Patient.Height, 2) - 0.00061 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.71393;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.434;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -5.914 + 0.088 * (int) PatientAge - 0.0003 * Math.Pow((int) PatientAge, 2) + 0.056 * Patient.Height - 0.0005 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.53298;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.324;
                    break;
            }
        }

        /// <summary>
        /// IVC is another copy of the FVC set, with the same offsets and divisors.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -2.601 + 0.122 * (int) PatientAge - 0.00046 * Math.Pow((int) PatientAge, 2) + 0.00023 * Math.Pow(Patient.Height, 2) - 0.00061 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = this.VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.71393;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.434;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -5.914 + 0.088 * (int) PatientAge - 0.0003 * Math.Pow((int) PatientAge, 2) + 0.056 * Patient.Height - 0.0005 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.53298;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.324;
                    break;
            }
        }

        /// <summary>
        /// IC is always delegated for genders 0 and 1.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    SecondaryPredictedProvider?.IC(pParameter);
                    return;
                case 1:
                    SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// VC repeats the FVC equations, offsets and divisors exactly.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -2.601 + 0.122 * (int) PatientAge - 0.00046 * Math.Pow((int) PatientAge, 2) + 0.00023 * Math.Pow(Patient.Height, 2) - 0.00061 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.71393;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.434;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = -5.914 + 0.088 * (int) PatientAge - 0.0003 * Math.Pow((int) PatientAge, 2) + 0.056 * Patient.Height - 0.0005 * (int) PatientAge * Patient.Height;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.53298;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.324;
                    break;
            }
        }

        /// <summary>
        /// ERV is delegation only for both gender codes.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    return;
                case 1:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// MVV is delegation only; no local equation exists for any age.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    SecondaryPredictedProvider?.MVV(pParameter);
                    return;
                case 1:
                    SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Per-minute flow: the PEF result times 60, with the offset and divisor scaled the same
        /// way (2.538235 × 60 = 152.2941, 1.543 × 60 = 92.58). A measurement 60 times a PEF
        /// measurement therefore gets the same z-score as in PEF.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                        return;
                    }
                    // For age 40 and Height 170 this gives 9.711 × 60 = 582.66. The ×60 is applied
                    // before the correction, which therefore receives the per-minute value.
                    pParameter.PredictedValue = (-16.859 + 0.307 * (int) PatientAge + 0.141 * Patient.Height - 0.0018 * Math.Pow((int) PatientAge, 2) - 0.001 * (int) PatientAge * Patient.Height) * 60.0;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 152.2941;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 92.58;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = (-31.355 + 0.162 * (int) PatientAge - 0.00084 * Math.Pow((int) PatientAge, 2) + 0.391 * Patient.Height - 0.00099 * Math.Pow(Patient.Height, 2) - 0.00072 * (int) PatientAge * Patient.Height) * 60.0;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // 110.24789999999999 is 1.837465 × 60 = 110.2479 to within double rounding,
                    // and 67.02 is 1.117 × 60.
                    pParameter.LlnValue = pParameter.PredictedValue - 110.24789999999999;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 67.02;
                    break;
            }
        }

        /// <summary>
        /// Same equations, scaling and age gate as PEF60.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = (-16.859 + 0.307 * (int) PatientAge + 0.141 * Patient.Height - 0.0018 * Math.Pow((int) PatientAge, 2) - 0.001 * (int) PatientAge * Patient.Height) * 60.0;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 152.2941;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 92.58;
                    break;
                case 1:
                    if ((int) PatientAge <= 9)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                        return;
                    }
                    pParameter.PredictedValue = (-31.355 + 0.162 * (int) PatientAge - 0.00084 * Math.Pow((int) PatientAge, 2) + 0.391 * Patient.Height - 0.00099 * Math.Pow(Patient.Height, 2) - 0.00072 * (int) PatientAge * Patient.Height) * 60.0;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 110.24789999999999;
                    if (pParameter.MeasuredValue > 0.0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 67.02;
                    break;
            }
        }

        /// <summary>
        /// Solves the FEV1 equations for age at the patient's height, given a measured FEV1.
        /// MeasuredValue receives the solved and clamped age, and PredictedValue receives the
        /// patient's own age.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch ((int) Patient.Gender)
            {
                case 0:
                    // Only ages 25 and up are solved. Below that, or for a gender code other than
                    // 0 and 1, MeasuredValue keeps the value it arrived with and still goes
                    // through the clamp below.
                    if ((int) PatientAge >= 25)
                    {
                        // With a = -0.00034, b = 0.123 - 0.0007·Height and c = -7.697 +
                        // 0.067·Height - corrected FEV1, this is the root (-b - √(b² - 4ac)) / 2a,
                        // where -0.00136 is 4a and -0.00068 is 2a. The measured FEV1 goes through
                        // ethnicGroupCorrectionELA before it is subtracted, and Math.Round gives a
                        // whole number, rounding halves to even.
                        pParameter.MeasuredValue = Math.Round((-(0.123 - 0.0007 * Patient.Height) - Math.Sqrt(Math.Pow(0.123 - 0.0007 * Patient.Height, 2) - -0.00136 * (-7.697 + 0.067 * Patient.Height - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient)))) / -0.00068);
                        break;
                    }
                    break;
                case 1:
                    if ((int) PatientAge >= 25)
                    {
                        // Gender 1 root with a = -0.00019 (so 4a = -0.00076 and 2a = -0.00038), b
                        // = 0.085 - 0.00056·Height and c = -0.00022·Height² + 0.12·Height - 10.603
                        // - corrected FEV1. Unlike gender 0, this result is not rounded.
                        pParameter.MeasuredValue = (-(-0.00056 * Patient.Height + 0.085) - Math.Sqrt(Math.Pow(-0.00056 * Patient.Height + 0.085, 2) - -0.00076 * (-0.00022 * Math.Pow(Patient.Height, 2) + 0.12 * Patient.Height - 10.603 - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient)))) / -0.00038;
                        break;
                    }
                    break;
            }
            // Zero counts as no result and skips clamping. Any other value is raised to at least
            // the age and then capped at 95: 31.4 for a 40-year-old becomes 40, 102 becomes 95,
            // and an age above 95 also ends at 95. A negative b² - 4ac makes Math.Sqrt return NaN,
            // which passes both clamps unchanged because every comparison with NaN is false.
            if (pParameter.MeasuredValue != 0.0)
            {
                pParameter.MeasuredValue = pParameter.MeasuredValue < (int) PatientAge ? (int) PatientAge : pParameter.MeasuredValue;
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95.0 ? 95.0 : pParameter.MeasuredValue;
            }
            // Runs on every path, including those that solved nothing. If PatientAge carries a
            // fraction, the int cast drops it before it is stored.
            pParameter.PredictedValue = (double) (int) PatientAge;
        }
    }
}
