/*
 * Computes reference ("predicted") spirometry values for one patient, with a lower limit
 * (LlnValue) and a z-score where the formulas provide them, by overriding one BasePredicted method
 * per parameter. Each method writes into the ParameterSpiro it receives rather than returning a
 * value. The method picks a formula by Patient.Gender and an age band, reading Height and age from
 * the Patient held by the base class. Most methods cover one adult band per gender (male 25–82,
 * female 20–83) and pass the same ParameterSpiro to the same-named method of
 * SecondaryPredictedProvider when the age falls outside it. The others (FEF25, IC, ERV, MVV) span
 * child to elderly bands through VALNEVIA_ATS_EtnhicCorrection, and ELA turns a measured FEV1 back
 * into an age.
 */
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Prediction set whose methods all mutate the passed ParameterSpiro in place. Any field a
    /// branch does not assign keeps the value it had on entry, so callers should not assume
    /// LlnValue or zScoreValue were refreshed unless the chosen branch sets them.
    /// </summary>
    internal class Prata_Brasil_Negros : BasePredicted
    {
        /// <summary>
        /// All arguments go straight to BasePredicted, which exposes them as Patient, PatientAge
        /// and SecondaryPredictedProvider. secondaryPredictedProvider may be null; every fallback
        /// call below uses ?., so a null provider means out-of-range ages leave pParameter
        /// untouched.
        /// </summary>
        internal Prata_Brasil_Negros(Patient patient, DateTime? predictedReferenceDate, BasePredicted? secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }

        /// <summary>
        /// FVC uses a linear model in height and age, with a fixed spread per gender. LlnValue is
        /// predicted minus that spread, and the z-score is scaled so a measurement exactly at
        /// LlnValue yields -1.645.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Only Male and Female have cases and there is no default, so any other GenderCode
            // value falls through and writes nothing, not even through the secondary provider.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // Inclusive bounds: a male aged 25 or 82 is handled here; 24 or 83 goes to
                        // the secondary provider.
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Example: height 175, age 40 gives -2.931 + 8.4 - 0.76 = 4.709.
                            pParameter.PredictedValue = -2.931 + 0.048 * Patient.Height - 0.019 * (PatientAge + 0);
                            // With the example above, LlnValue = 4.709 - 0.780 = 3.929.
                            pParameter.LlnValue = pParameter.PredictedValue - 0.780;
                            // The z-score is only written for a positive measurement; zero or
                            // negative leaves zScoreValue as it was. Example: measured 4.2 against
                            // predicted 4.709 gives (-0.509 / 0.780) * 1.645 ≈ -1.07, and measured
                            // 3.929 (the LLN) gives exactly -1.645.
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.780 * 1.645;

                            return;
                        }

                        // Out-of-band ages delegate the whole computation to the secondary
                        // provider's FVC. Its result, including whether LlnValue and zScoreValue
                        // are set, depends on that provider.
                        SecondaryPredictedProvider?.FVC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        // The female band is wider than the male one (20–83 versus 25–82). The
                        // same bounds recur in every single-band method below.
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            // Example: height 160, age 50 gives -1.83 + 5.6 - 0.65 = 3.12, and
                            // then LlnValue = 3.12 - 0.660 = 2.46.
                            pParameter.PredictedValue = -1.83 + 0.035 * Patient.Height - 0.013 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.660;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.660 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FVC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// Same shape as FVC: linear prediction, LLN one fixed spread below, z-score scaled by
        /// 1.645 so the LLN maps to -1.645. Out-of-band ages go to the secondary provider.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // The age term here reads Patient.Age, whereas most formulas in this
                            // class use PatientAge. The band check still uses PatientAge. Example:
                            // height 175, age 40 gives -0.989 + 5.775 - 0.96 = 3.826 and an LLN of
                            // 3.066. ELA inverts this equation.
                            pParameter.PredictedValue = -0.989 + 0.033 * Patient.Height - 0.024 * Patient.Age;
                            pParameter.LlnValue = pParameter.PredictedValue - 0.76;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.76 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            // Example: height 160, age 50 gives -0.69 + 4.0 - 0.85 = 2.46, and
                            // then LlnValue = 1.91.
                            pParameter.PredictedValue = -0.69 + 0.025 * Patient.Height - 0.017 * Patient.Age;
                            pParameter.LlnValue = pParameter.PredictedValue - 0.55;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.55 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// Peak-flow prediction with the same linear-minus-spread pattern. PIF repeats these
        /// coefficients, and PEF60 scales them by 60.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Example: height 175, age 40 gives 1.903 + 10.325 - 1.92 = 10.308,
                            // with LlnValue 10.308 - 2.670 = 7.638.
                            pParameter.PredictedValue = 1.903 + 0.059 * Patient.Height - 0.048 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 2.670;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.670 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PEF(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            // The female formula has no height term, so only age changes the
                            // result. Example: age 50 gives 8.134 - 1.45 = 6.684, with LlnValue
                            // 4.914.
                            pParameter.PredictedValue = 8.134 - 0.029 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 1.77;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.770 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PEF(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FEF75 predicts with a power law in age and no height term, written as 2.7183 raised to
        /// (slope * ln(age) + intercept). The LLN is a fixed fraction of the prediction rather than
        /// a fixed offset.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Math.Log is the natural logarithm, and the band check keeps age at
                            // 25 or above, so the log is never taken of zero. Example: age 40
                            // gives ln 40 ≈ 3.689, exponent ≈ 0.349, prediction ≈ 1.418.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.955 * Math.Log(PatientAge + 0) + 3.872));
                            // LLN is 57 % of predicted (≈ 0.808 in the example). The z divisor
                            // uses the remaining 43 % of predicted, so a measurement at the LLN
                            // again yields -1.645.
                            pParameter.LlnValue = pParameter.PredictedValue * 0.57;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (pParameter.PredictedValue * 0.43) * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEF75(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            // Female variant: exponent -1.01 * ln(age) + 3.805, LLN at 54 % of
                            // predicted, and a divisor of 46 % of predicted.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.01 * Math.Log(PatientAge + 0) + 3.805));
                            pParameter.LlnValue = pParameter.PredictedValue * 0.54;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                                         (pParameter.PredictedValue * 0.46) * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEF75(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// Same power-law-in-age form as FEF75, with its own coefficients and LLN fractions (62 %
        /// male, 63 % female). Out-of-band ages go to the secondary provider.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Example: age 40 gives an exponent of -0.670 * 3.689 + 3.735 ≈ 1.263,
                            // so the prediction is ≈ 3.537 and the LLN (× 0.62) is ≈ 2.193.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.670 * Math.Log(PatientAge + 0) + 3.735));
                            pParameter.LlnValue = pParameter.PredictedValue * 0.62;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (pParameter.PredictedValue * 0.38) * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEF2575(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.625 * Math.Log(PatientAge + 0) + 3.320));
                            pParameter.LlnValue = pParameter.PredictedValue * 0.63;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (pParameter.PredictedValue * 0.37) * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEF2575(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FET writes a constant predicted value of 6 for every gender and age. It never consults
        /// the secondary provider and leaves LlnValue and zScoreValue unchanged.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            pParameter.PredictedValue = 6;
        }

        /// <summary>
        /// Predicted ratio as a percentage-scale number that falls with height and age, with LLN a
        /// fixed 8.7 (male) or 7.8 (female) below it. FEV1_FEV6, FIV1_FIVC and FEV1_VC repeat these
        /// coefficients.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Example: height 175, age 40 gives 112 - 23.45 - 7.56 = 80.99, and
                            // then LlnValue = 72.29.
                            pParameter.PredictedValue = 112 - 0.134 * Patient.Height - 0.189 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 8.700;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 8.7 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            // Female example: height 160, age 50 gives 103.2 - 11.84 - 10 = 81.36,
                            // and then LlnValue = 73.56.
                            pParameter.PredictedValue = 103.2 - 0.074 * Patient.Height - 0.2 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 7.8;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.8 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FEV6 reuses the FVC coefficients, spreads and age bands exactly, so for the same patient
        /// both give identical predicted, LLN and z values.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = -2.931 + 0.048 * Patient.Height - 0.019 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.780;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.780 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV6(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = -1.83 + 0.035 * Patient.Height - 0.013 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.660;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.660 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV6(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FEV3 is the FVC prediction scaled by 0.95. The spread is scaled the same way: 0.741 =
        /// 0.780 × 0.95 for males and 0.627 = 0.660 × 0.95 for females.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Example: height 175, age 40 gives 4.709 × 0.95 ≈ 4.474, and then
                            // LlnValue ≈ 3.733.
                            pParameter.PredictedValue = (-2.931 + 0.048 * Patient.Height - 0.019 * (PatientAge + 0)) * 0.95; // 0.95
                            pParameter.LlnValue = pParameter.PredictedValue - 0.741;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.741 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV3(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = (-1.83 + 0.035 * Patient.Height - 0.013 * (PatientAge + 0)) * 0.95; // 0.95
                            pParameter.LlnValue = pParameter.PredictedValue - 0.627;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.627 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV3(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FEV1_FEV6 uses the same coefficients and spreads as FEV1_FVC, so both ratios get the
        /// same prediction for a given patient.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = 112 - 0.134 * Patient.Height - 0.189 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 8.700;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 8.7 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = 103.2 - 0.074 * Patient.Height - 0.2 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 7.8;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.8 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FEF25 has no secondary-provider fallback. It covers ages 0 to 99 in four bands per
        /// gender, each applying the ethnic correction. The bands are separate ifs with
        /// non-overlapping ranges, so at most one runs; ages above 99 leave pParameter unchanged.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // The youngest male band uses height alone and only sets PredictedValue;
                        // LlnValue and zScoreValue keep their incoming values.
                        if (PatientAge >= 0 && PatientAge < 12)
                        {
                            pParameter.PredictedValue = -6.822 + 0.07811 * Patient.Height;
                            // PredictedValue must hold the raw estimate before pParameter is
                            // handed to EthnicGroupCorrection, because its return value replaces
                            // PredictedValue. Anything derived afterwards uses the corrected
                            // figure.
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 12 && PatientAge < 25)
                        {
                            // Example before correction: height 170, age 18 gives -7.054 + 11.9 +
                            // 2.646 = 7.492.
                            pParameter.PredictedValue = -7.054 + 0.07 * Patient.Height + 0.147 * (PatientAge + 0);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            // Here LLN subtracts 1.645 × the spread and the z-score divides by the
                            // spread alone. This differs from the single-band methods, but still
                            // puts a measurement at the LLN at -1.645.
                            pParameter.LlnValue = pParameter.PredictedValue - (1.530 * 1.645);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.530;
                        }

                        // For males, the 25–69 and 70–99 bands use the same coefficients (0.0880
                        // equals 0.088), so the split only changes which branch runs.
                        if (PatientAge >= 25 && PatientAge < 70)
                        {
                            pParameter.PredictedValue = -5.618 + 0.0880 * Patient.Height - 0.035 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = pParameter.PredictedValue - (2.012 * 1.645);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.012;
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -5.618 + 0.088 * Patient.Height - 0.035 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = pParameter.PredictedValue - (2.012 * 1.645);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.012;
                        }

                        break;
                    }

                case GenderCode.Female:
                    {
                        // For females, the under-11 and 11–19 bands share one formula, as do the
                        // 20–69 and 70–99 bands. The spread is 1.290 for girls and 1.530 from age
                        // 20.
                        if (PatientAge >= 0 && PatientAge < 11)
                        {
                            pParameter.PredictedValue = -3.365 + 0.0440 * Patient.Height + 0.144 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = pParameter.PredictedValue - (1.290 * 1.645);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.290;
                        }

                        if (PatientAge >= 11 && PatientAge < 20)
                        {
                            pParameter.PredictedValue = -3.365 + 0.0440 * Patient.Height + 0.144 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = pParameter.PredictedValue - (1.290 * 1.645);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.290;
                        }

                        if (PatientAge >= 20 && PatientAge < 70)
                        {
                            pParameter.PredictedValue = -0.132 + 0.0430 * Patient.Height - 0.025 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = pParameter.PredictedValue - (1.530 * 1.645);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.530;
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -0.132 + 0.0430 * Patient.Height - 0.025 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = pParameter.PredictedValue - (1.530 * 1.645);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.530;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Same power-law-in-age form as FEF75, with LLN at 62 % (male) or 61 % (female) of
        /// predicted. Out-of-band ages go to the secondary provider.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Example: age 40 gives an exponent of -0.517 × 3.689 + 3.383 ≈ 1.476,
                            // so the prediction is ≈ 4.375 and the LLN ≈ 2.712.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.517 * Math.Log(PatientAge + 0) + 3.383));
                            pParameter.LlnValue = pParameter.PredictedValue * 0.62;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (pParameter.PredictedValue * 0.38) * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEF50(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.436 * Math.Log(PatientAge + 0) + 2.862));
                            pParameter.LlnValue = pParameter.PredictedValue * 0.61;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                                         (pParameter.PredictedValue * 0.39) * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEF50(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FIVC reuses the FVC coefficients, spreads and age bands, so its results match FVC for
        /// the same patient.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = -2.931 + 0.048 * Patient.Height - 0.019 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.780;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.780 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FIVC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = -1.83 + 0.035 * Patient.Height - 0.013 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.660;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.660 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FIVC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FIV1 reuses the FEV1 coefficients, including the Patient.Age age term, along with the
        /// same spreads and bands.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = -0.989 + 0.033 * Patient.Height - 0.024 * Patient.Age;
                            pParameter.LlnValue = pParameter.PredictedValue - 0.76;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.76 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FIV1(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = -0.69 + 0.025 * Patient.Height - 0.017 * Patient.Age;
                            pParameter.LlnValue = pParameter.PredictedValue - 0.55;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.55 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FIV1(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FIV1_FIVC reuses the FEV1_FVC ratio coefficients and spreads.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = 112 - 0.134 * Patient.Height - 0.189 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 8.700;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 8.7 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = 103.2 - 0.074 * Patient.Height - 0.2 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 7.8;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.8 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// PIF reuses the PEF coefficients. The female branch likewise depends on age only.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = 1.903 + 0.059 * Patient.Height - 0.048 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 2.670;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.670 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PIF(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = 8.134 - 0.029 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 1.77;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.770 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PIF(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FEV1_VC reuses the FEV1_FVC ratio coefficients and spreads.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = 112 - 0.134 * Patient.Height - 0.189 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 8.700;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 8.7 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = 103.2 - 0.074 * Patient.Height - 0.2 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 7.8;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.8 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// FEV3_FVC writes a fixed predicted ratio of 95 within the adult bands and sets no LLN or
        /// z-score. Out-of-band ages defer to the secondary provider.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = 95;
                            return;
                        }

                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = 95;
                            return;
                        }

                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// EVC reuses the FVC coefficients, spreads and bands.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = -2.931 + 0.048 * Patient.Height - 0.019 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.780;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.780 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.EVC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = -1.83 + 0.035 * Patient.Height - 0.013 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.660;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.660 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.EVC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// IVC reuses the FVC coefficients, spreads and bands.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = -2.931 + 0.048 * Patient.Height - 0.019 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.780;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.780 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.IVC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = -1.83 + 0.035 * Patient.Height - 0.013 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.660;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.660 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.IVC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// IC only sets PredictedValue, through the ethnic correction, in four bands per gender
        /// covering ages 0–99. There is no LLN, no z-score and no secondary fallback; ages outside
        /// 0–99 leave pParameter unchanged.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 12)
                        {
                            // The male under-12 formula subtracts exactly the expression ERV uses
                            // for males under 12, i.e. IC = (-3.3756 + 0.0409 × height) minus that
                            // ERV estimate.
                            pParameter.PredictedValue = -3.3756 + 0.0409 * Patient.Height -
                                                        (Math.Pow(Patient.Height, 3.298) / 7974482 -
                                                         Math.Pow(Patient.Height, 3.099) / 6172840);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 12 && PatientAge < 25)
                        {
                            // For males aged 12 and over, IC is a plain linear formula with no ERV
                            // term. The 25–69 and 70–99 bands share coefficients.
                            pParameter.PredictedValue = -4.4365 + 0.0334 * Patient.Height + 0.0856 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 25 && PatientAge < 70)
                        {
                            pParameter.PredictedValue = -6.3318 + 0.0588 * Patient.Height - 0.0181 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -6.3318 + 0.0588 * Patient.Height - 0.0181 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        break;
                    }

                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 11)
                        {
                            // The trailing terms + 1.373 - 0.01494 × height are the negation of
                            // ERV's female under-11 formula, so this equals (-3.7486 + 0.043 ×
                            // height) minus that ERV estimate.
                            pParameter.PredictedValue = -3.7486 + 0.043 * Patient.Height + 1.373 - 0.01494 * Patient.Height;
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 11 && PatientAge < 20)
                        {
                            // The added + 0.761 - 0.01632 × height + 0.017 × age is the negation
                            // of ERV's female formula for ages 11–99. This band and the next two
                            // therefore each subtract that ERV estimate from their own linear
                            // term.
                            pParameter.PredictedValue = -4.447 + 0.0416 * Patient.Height + 0.0699 * (PatientAge + 0) +
                                                        0.761 - 0.01632 * Patient.Height + 0.017 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 20 && PatientAge < 70)
                        {
                            pParameter.PredictedValue = -3.1947 + 0.0444 * Patient.Height - 0.0169 * (PatientAge + 0) +
                                                        0.761 - 0.01632 * Patient.Height + 0.017 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -0.1889 + 0.0313 * Patient.Height - 0.0296 * (PatientAge + 0) +
                                                        0.761 - 0.01632 * Patient.Height + 0.017 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// VC reuses the FVC coefficients, spreads and bands.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue = -2.931 + 0.048 * Patient.Height - 0.019 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.780;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.780 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.VC(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = -1.83 + 0.035 * Patient.Height - 0.013 * (PatientAge + 0);
                            pParameter.LlnValue = pParameter.PredictedValue - 0.660;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.660 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.VC(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// ERV sets PredictedValue only, ethnically corrected, across ages 0–99. It has no LLN, no
        /// z-score and no secondary fallback. IC's child and female formulas subtract these same
        /// expressions.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 12)
                        {
                            // The male under-12 estimate is a difference of two powers of height
                            // with fixed divisors; IC's male under-12 branch subtracts this exact
                            // expression.
                            pParameter.PredictedValue = Math.Pow(Patient.Height, 3.298) / 7974482 -
                                                        Math.Pow(Patient.Height, 3.099) / 6172840;
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 12 && PatientAge < 25)
                        {
                            // For males, the 12–24, 25–69 and 70–99 bands share one linear
                            // formula, so the band split has no effect on the value.
                            pParameter.PredictedValue = -2.45 + 0.0256 * Patient.Height - 0.0117 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 25 && PatientAge < 70)
                        {
                            pParameter.PredictedValue = -2.45 + 0.0256 * Patient.Height - 0.0117 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -2.45 + 0.0256 * Patient.Height - 0.0117 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        break;
                    }

                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 11)
                        {
                            // The girl under-11 formula depends on height alone. From age 11 up,
                            // one formula is used with an age term, repeated for the 11–19, 20–69
                            // and 70–99 bands.
                            pParameter.PredictedValue = -1.373 + 0.01494 * Patient.Height;
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 11 && PatientAge < 20)
                        {
                            pParameter.PredictedValue = -0.761 + 0.01632 * Patient.Height - 0.017 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 20 && PatientAge < 70)
                        {
                            pParameter.PredictedValue = -0.761 + 0.01632 * Patient.Height - 0.017 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -0.761 + 0.01632 * Patient.Height - 0.017 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// MVV predicts from height (under 25 for males, under 20 for females) or from height and
        /// age (older bands), always through the ethnic correction. It covers ages 0–99 with no
        /// secondary fallback.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 12)
                        {
                            // Example before correction: height 150 gives 1.50 × 150 - 134 = 91.
                            pParameter.PredictedValue = 1.50 * Patient.Height - 134;
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            // Every male branch overwrites LlnValue and zScoreValue with 0 after
                            // the correction.
                            pParameter.LlnValue = 0;
                            pParameter.zScoreValue = 0;
                        }

                        if (PatientAge >= 12 && PatientAge < 25)
                        {
                            pParameter.PredictedValue = 1.50 * Patient.Height - 134;
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = 0;
                            pParameter.zScoreValue = 0;
                        }

                        if (PatientAge >= 25 && PatientAge < 70)
                        {
                            // Example before correction: height 175, age 40 gives -37.948 +
                            // 208.705 - 32.648 ≈ 138.11.
                            pParameter.PredictedValue = -37.948 + 1.1926 * Patient.Height - 0.81621 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = 0;
                            pParameter.zScoreValue = 0;
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -37.948 + 1.1926 * Patient.Height - 0.81621 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = 0;
                            pParameter.zScoreValue = 0;
                        }

                        break;
                    }

                case GenderCode.Female:
                    {
                        // Female branches set only PredictedValue; LlnValue and zScoreValue keep
                        // whatever they held on entry.
                        if (PatientAge >= 0 && PatientAge < 11)
                        {
                            pParameter.PredictedValue = 1.5 * Patient.Height - 134;
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 11 && PatientAge < 20)
                        {
                            pParameter.PredictedValue = 1.5 * Patient.Height - 134;
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 20 && PatientAge < 70)
                        {
                            // Female adult example before correction: height 160, age 50 gives
                            // -4.869 + 134.70 - 34.25 ≈ 95.58.
                            pParameter.PredictedValue = -4.869 + 0.84188 * Patient.Height - 0.68503 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        if (PatientAge >= 70 && PatientAge <= 99)
                        {
                            pParameter.PredictedValue = -4.869 + 0.84188 * Patient.Height - 0.68503 * (PatientAge + 0);
                            pParameter.PredictedValue =
                                VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// PEF60 is the PEF prediction multiplied by 60, with the spread scaled the same way: 160.2
        /// = 2.670 × 60 and 106.2 = 1.77 × 60. z-scores therefore match PEF for a measurement in
        /// the scaled unit.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // Example: height 175, age 40 gives 10.308 × 60 = 618.48, and then
                            // LlnValue = 458.28.
                            pParameter.PredictedValue =
                                (1.903 + 0.059 * Patient.Height - 0.048 * (PatientAge + 0)) * 60;
                            pParameter.LlnValue = pParameter.PredictedValue - 160.2;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                                         160.2 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PEF60(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = (8.134 - 0.029 * (PatientAge + 0)) * 60;
                            pParameter.LlnValue = pParameter.PredictedValue - 106.2;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                                         106.2 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PEF60(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// PIF60 repeats PEF60 exactly, which in turn is PIF's prediction scaled by 60.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            pParameter.PredictedValue =
                                (1.903 + 0.059 * Patient.Height - 0.048 * (PatientAge + 0)) * 60;
                            pParameter.LlnValue = pParameter.PredictedValue - 160.2;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                                         160.2 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PIF60(pParameter);
                        return;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            pParameter.PredictedValue = (8.134 - 0.029 * (PatientAge + 0)) * 60;
                            pParameter.LlnValue = pParameter.PredictedValue - 106.2;
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                                         106.2 * 1.645;

                            return;
                        }

                        SecondaryPredictedProvider?.PIF60(pParameter);
                        return;
                    }
            }
        }

        /// <summary>
        /// ELA solves a FEV1 prediction equation for age. It feeds the ethnically corrected
        /// fev1MeasuredValue in and writes the resulting age, rounded and clamped, into
        /// MeasuredValue, then sets PredictedValue to PatientAge. If no band matches, MeasuredValue
        /// keeps its incoming value and only the clamp and the PredictedValue write apply. The
        /// bands do not overlap, so at most one assignment runs.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            #region GET BEST EVC
            /* pParameter =>  Get Best EVC with non-value in pParameter (MeasuredValue)*/
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // For males 12–24 the age coefficient in the inverted equation is
                        // positive, so the expression divides without the leading minus used for
                        // adult bands. Math.Round with 0 digits rounds midpoints to the nearest
                        // even whole number.
                        if (PatientAge >= 12 && PatientAge < 25)
                        {
                            pParameter.MeasuredValue = Math.Round((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.1181 - 0.0519 * Patient.Height) / 0.0636, 0);
                        }

                        if (PatientAge >= 25 && PatientAge <= 82)
                        {
                            // This inverts this class's male FEV1 equation. Example: height 175
                            // and a corrected FEV1 of 3.826 give -(3.826 + 0.989 - 5.775) / 0.024
                            // = 40.
                            pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.989 - 0.033 * Patient.Height) / 0.024, 0);
                        }

                        if (PatientAge > 82 && PatientAge <= 99)
                        {
                            // Males over 82 use a separate inverted equation, covering up to 99 so
                            // the age range continues past the adult band.
                            pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.5147 - 0.0665 * Patient.Height) / 0.0292, 0);
                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 11 && PatientAge < 20)
                        {
                            // Girls 11–19 use a positive-slope inversion, as in the male
                            // adolescent band.
                            pParameter.MeasuredValue = Math.Round((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 3.7622 - 0.0351 * Patient.Height) / 0.0694, 0);
                        }

                        if (PatientAge >= 20 && PatientAge <= 83)
                        {
                            // This inverts this class's female FEV1 equation. Example: height 160
                            // and a corrected FEV1 of 2.46 give -(2.46 + 0.69 - 4.0) / 0.017 = 50.
                            pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.69 - 0.025 * Patient.Height) / 0.017, 0);
                        }

                        if (PatientAge > 83 && PatientAge <= 99)
                        {
                            // Females over 83 use their own inverted equation, up to age 99.
                            pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - 2.654 - 0.0143 * Patient.Height) / 0.0397, 0);
                        }

                        break;
                    }
            }

            /* Check if BestEVC result is Less than Predicted Age OR Greater than 95 years*/
            if (pParameter.MeasuredValue != 0)
            {
                // A computed age below the patient's own age is raised to PatientAge, and anything
                // above 95 is capped at 95. Example: male height 175 with corrected FEV1 4.2 gives
                // -(4.2 + 0.989 - 5.775) / 0.024 ≈ 24.4, which rounds to 24 and is then lifted to
                // 40 for a 40-year-old. A result of exactly 0 skips both clamps.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // The cap is applied after the lift, so when PatientAge exceeds 95 the final value
                // is 95, even though that is below the patient's age.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            #endregion

            /*pParamater =>  Predicted Value */
            pParameter.PredictedValue = PatientAge + 0;
        }
    }
}
