/*
 * Fills the PredictedValue, LlnValue and zScoreValue of a spirometry parameter from sex-specific
 * reference equations, through overrides of BaseGLIPredicted, one per spirometry parameter. Each
 * override switches on Patient.Gender and then tests PatientAge. Inside an equation's age band it
 * builds a median M, a power L and a spread S from Height, age and the inherited MSPLINE, LSPLINE
 * and SSPLINE terms. Where the code writes out an age band outside that range, it hands the same
 * object to SecondaryPredictedProvider, and the ?. skips that call when the provider is null.
 * Results are written into the ParameterSpiro passed in, so any field that no branch writes keeps
 * its earlier value. ELA instead builds a text equation for Calculate.CalculateELAGLI and clamps
 * its result between the patient's age and 95.
 */
using BradeRio;
using TordaTix.Base;

namespace TordaTix
{
    /// <summary>
    /// Provides predictive values for lung function parameters specific to Caucasians.
    /// </summary>
    internal class GLI_Caucasian : BaseGLIPredicted
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GLI_Caucasian"/> class with the specified patient information, predicted reference date, and secondary predicted provider.
        /// </summary>
        /// <param name="patient">The patient whose data is being evaluated. This parameter cannot be null.</param>
        /// <param name="predictedReferenceDate">The date used for reference in predictions. This parameter can be null.</param>
        /// <param name="secondaryPredictedProvider">An additional predicted provider that may contribute to the analysis. This parameter can be null.</param>
        internal GLI_Caucasian(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider) { }

        /// <summary>
        /// Corrects the FVC (Forced Vital Capacity) factor with the specified parameter.
        /// </summary>
        /// <param name="pParameter">The parameter used to adjust the FVC factor. This parameter cannot be null.</param>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Only Male and Female have cases here. Any other Gender value matches no case and
            // leaves pParameter exactly as it came in, with no delegation.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Ages below 3 go to the secondary provider. Because of the ?., nothing at all
                    // is written when no secondary provider was given.
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FVC(pParameter);
                    // The three age tests are separate ifs, not else-ifs, but their ranges [0,3),
                    // [3,96) and [96,99] do not overlap, so at most one of them runs. A negative
                    // age, or one above 99, matches none, and the parameter is left untouched.
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // M = 2.7183^(−11.2281 + 2.4135·ln(Height) + 0.0865·ln(age) + MSPLINE).
                        // Example: Height 175, age 40 and MSPLINE 0 give −11.2281 + 12.4652 +
                        // 0.3191 = 1.5562, so PredictedValue ≈ 4.74. Math.Log returns negative
                        // infinity for a Height of 0 and NaN for a negative Height, and that value
                        // then flows into every result below.
                        pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) + MSPLINE);
                        // LLN = M·(1 − 1.645·L·S)^(1/L), written with logs, where L = 0.9481 +
                        // LSPLINE and S = 2.7183^(−2.2963 + 0.0718·ln(age) + SSPLINE). Continuing
                        // the example with LSPLINE and SSPLINE at 0: S ≈ 0.1311 and 1 −
                        // 1.645·0.9481·0.1311 ≈ 0.7955, so LLN ≈ 4.74·0.7955^(1/0.9481) ≈ 3.73.
                        // The line reads PredictedValue back, so it must stay after the line above
                        // it.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) + SSPLINE)) / (0.9481 + LSPLINE));
                        // z = ((measured/M)^L − 1)/(L·S), and M is recomputed inline rather than
                        // read from PredictedValue. With a measured 4.0 in the example:
                        // (0.8437^0.9481 − 1)/(0.9481·0.1311) ≈ −1.20. A measurement of 0 or less
                        // skips this, and zScoreValue keeps whatever it held because nothing
                        // resets it.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) + MSPLINE), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) + SSPLINE));
                    }
                    // Ages 96 to 99 inclusive go back to the secondary provider. This band meets
                    // the one above at 96, with no gap and no overlap.
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FVC(pParameter);
                    break;
                // The female case has the same band layout as the male one. Only the coefficients
                // differ.
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Female median. For Height 165, age 40 and MSPLINE 0 the exponent is
                        // −10.403 + 2.2633·5.1059 + 0.0234·3.6889 ≈ 1.2396, so PredictedValue ≈
                        // 3.45.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) + MSPLINE);
                        // Here L is the constant 0.8236 plus LSPLINE, and S uses −2.3549 +
                        // 0.1017·ln(age) plus SSPLINE. The LLN has the same shape as in the male
                        // branch.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) + SSPLINE)) / (0.8236 + LSPLINE));
                        // As in the male branch, a measurement of 0 or less leaves zScoreValue
                        // unchanged.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) + MSPLINE), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the FEV1 factor in the spirometry parameters based on the specific conditions of the test.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the FEV1 factor to be adjusted.</param>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            // FEV1 follows the FVC pattern: the secondary provider below 3 and from 96 to 99, and
            // its own equations in [3,96).
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Male FEV1 median, with its own intercept and height and age
                        // coefficients. MSPLINE is added to the exponent exactly as in FVC.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) + MSPLINE);
                        // Unlike male FVC, L here depends on age: L = 0.8866 + 0.085·ln(age) +
                        // LSPLINE, so at age 40 the fixed part is 0.8866 + 0.3136 ≈ 1.200. The LLN
                        // is still M·(1 − 1.645·L·S)^(1/L).
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.718, -2.3268 + 0.0798 * Math.Log(PatientAge) + SSPLINE)) / (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE));
                        // The age-dependent L appears both as the exponent and inside the divisor
                        // L·S, and it is written out again in the LLN line. Any change to L has to
                        // be made in every copy on both lines.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) + MSPLINE), 0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) - 1) / ((0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.3268 + 0.0798 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Female FEV1 has a negative age term, −0.027·ln(age), so at a fixed
                        // height the median falls slowly as age rises.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) + MSPLINE);
                        // Female FEV1 uses a constant L of 1.154 plus LSPLINE, unlike the
                        // age-dependent L of the male branch.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) + SSPLINE)) / (1.154 + LSPLINE));
                        // Only a positive measurement gets a z-score, and the same L of 1.154 +
                        // LSPLINE is used in the power and in the divisor.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) + MSPLINE), 1.154 + LSPLINE) - 1) / ((1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the PEF (Peak Expiratory Flow) based on the specified parameter and gender.
        /// </summary>
        /// <param name="pParameter">The parameter containing spiro-related measurements.</param>
        internal override void PEF(ParameterSpiro pParameter)
        {
            // PEF has no equation here. Both genders hand the parameter to the secondary provider
            // at every age, and without a secondary provider nothing is written.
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
        /// Corrects the FEF75 parameter in the spirometry measurements.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter to be adjusted.</param>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            // FEF75 uses a narrower middle band, [3,91), and the secondary provider covers 91 to
            // 99.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    // This band ends at 91, not at 96 as for the volume parameters.
                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        // Male FEF75 median. The age term −0.3656·ln(age) is negative, so at a
                        // fixed height the median drops as age grows.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.1978 + 2.1023 * Math.Log(Patient.Height) - 0.3656 * Math.Log(PatientAge) + MSPLINE);
                        // L = 0.6289 − 0.1342·ln(age) + LSPLINE shrinks with age. At age 90 its
                        // fixed part is 0.6289 − 0.1342·4.4998 ≈ 0.025, so LSPLINE makes up most
                        // of L, and the log term is divided by that small L.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -1.5769 + 0.1959 * Math.Log(PatientAge) + SSPLINE)) / (0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.1978 + 2.1023 * Math.Log(Patient.Height) - 0.3656 * Math.Log(PatientAge) + MSPLINE), 0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE) - 1) / ((0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -1.5769 + 0.1959 * Math.Log(PatientAge) + SSPLINE));
                    }
                    // Ages 91 to 99 inclusive go to the secondary provider, as in FEF2575.
                    if (PatientAge >= 91 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        // Female FEF75 median, with a steeper negative age term, −0.5252·ln(age).
                        pParameter.PredictedValue = Math.Pow(2.7183, -8.2711 + 2.0092 * Math.Log(Patient.Height) - 0.5252 * Math.Log(PatientAge) + MSPLINE);
                        // Here S = 2.7183^(4.1543 − 1.8154·ln(age) + SSPLINE), which has a
                        // positive intercept and a large negative age slope, so S falls quickly as
                        // age rises. At age 10 its fixed part is 2.7183^(4.1543 − 4.1801) ≈ 0.975.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, 4.1543 - 1.8154 * Math.Log(PatientAge) + SSPLINE)) / (0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE));
                        // Female z-score, using the age-dependent L = 0.7088 − 0.1462·ln(age) +
                        // LSPLINE in both the power and the divisor.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -8.2711 + 2.0092 * Math.Log(Patient.Height) - 0.5252 * Math.Log(PatientAge) + MSPLINE), 0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE) - 1) / ((0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, 4.1543 - 1.8154 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 91 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the FEF2575 factor in the spirometry parameters based on the specified conditions.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the FEF2575 factor to be adjusted.</param>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            // FEF25–75 uses the same band edges as FEF75: the secondary provider below 3 and from
            // 91 to 99, and its own equations in [3,91).
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        // Male FEF25–75 median. Its height coefficient, 1.6895, is smaller than
                        // the coefficients in the volume equations above.
                        pParameter.PredictedValue = Math.Pow(2.7183, -6.9189 + 1.6895 * Math.Log(Patient.Height) - 0.1425 * Math.Log(PatientAge) + MSPLINE);
                        // L is the constant 0.4986 plus LSPLINE, and S grows with age through
                        // 0.2463·ln(age).
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.4986 + LSPLINE) * Math.Pow(2.7183, -2.1034 + 0.2463 * Math.Log(PatientAge) + SSPLINE)) / (0.4986 + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -6.9189 + 1.6895 * Math.Log(Patient.Height) - 0.1425 * Math.Log(PatientAge) + MSPLINE), 0.4986 + LSPLINE) - 1) / ((0.4986 + LSPLINE) * Math.Pow(2.7183, -2.1034 + 0.2463 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 91 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -5.1682 + 1.4066 * Math.Log(Patient.Height) - 0.2618 * Math.Log(PatientAge) + MSPLINE);
                        // The female L depends on age: 1.2172 − 0.1781·ln(age) + LSPLINE, which is
                        // about 0.56 plus LSPLINE at age 40.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.2968 + 0.2847 * Math.Log(PatientAge) + SSPLINE)) / (1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE));
                        // Positive measurements only. The age-dependent female L is repeated in
                        // the exponent and in the divisor.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -5.1682 + 1.4066 * Math.Log(Patient.Height) - 0.2618 * Math.Log(PatientAge) + MSPLINE), 1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE) - 1) / ((1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.2968 + 0.2847 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 91 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Provides functionality to correct FET values based on the specified parameter.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter used to adjust the FET values. This parameter cannot be null.</param>
        internal override void FET(ParameterSpiro pParameter) => SecondaryPredictedProvider?.FET(pParameter);
        /// <summary>
        /// Corrects the FEV1/FVC ratio based on the provided spirometry parameter.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the necessary data for the correction.</param>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            // The FEV1/FVC ratio comes out in percent, because the median is scaled by 100. The
            // band layout is the same as for FVC.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The exponent gives a fraction, and the × 100 turns it into a percent.
                        // Example: Height 175, age 40 and MSPLINE 0 give 0.7403 − 0.8238 − 0.1350
                        // = −0.2185, so PredictedValue ≈ 80.4.
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) * 100;
                        // The LLN is built from the already scaled PredictedValue, so it is also
                        // in percent. The LLN formula is linear in M, so scaling M first gives the
                        // same result as scaling afterwards. L = 4.7101 − 0.6774·ln(age) +
                        // LSPLINE, about 2.21 plus LSPLINE at age 40.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));
                        // MeasuredValue is divided by the unscaled median and then by 100, which
                        // equals dividing by the percent median. A measured ratio is therefore
                        // expected in percent: 75 against 80.4 gives a ratio of about 0.933 before
                        // the power.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Female ratio median in percent. Both ln(Height) and ln(age) have
                        // negative coefficients, so each of them lowers it.
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));
                        // The female z-score divides by (M·100) in one step, while the male branch
                        // divides by M and then by 100. Both give the same ratio.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100), 7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the FEV6 (Forced Expiratory Volume in 6 seconds) value based on the provided spirometry parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameters used to adjust the FEV6 value. This parameter cannot be null.</param>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            // FEV6 reuses the FVC coefficients and age bands exactly, so for the same patient its
            // predicted value, LLN and z-score formula match FVC's.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Same median as male FVC: about 4.74 for Height 175, age 40 and MSPLINE
                        // 0.
                        pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) + SSPLINE)) / (0.9481 + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) + MSPLINE), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Same median as female FVC: about 3.45 for Height 165, age 40 and MSPLINE
                        // 0.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) + SSPLINE)) / (0.8236 + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) + MSPLINE), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the FEV3 value in the spirometry measurements for the specified gender.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the FEV3 value to be adjusted.</param>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            // FEV3 takes the FVC equations and scales the median to 95 percent. It never derives a
            // z-score from MeasuredValue.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // PredictedValue is 95 percent of the FVC median: 4.74 × 95 / 100 ≈ 4.50
                        // in the male FVC example.
                        pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) + MSPLINE) * 95 / 100;
                        // The LLN uses FVC's L and S on the scaled median, and the LLN formula is
                        // linear in M, so it is also 95 percent of the FVC LLN: about 3.54 in the
                        // same example.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) + SSPLINE)) / (0.9481 + LSPLINE));
                        // zScoreValue is forced to 0 whenever this band runs, whatever
                        // MeasuredValue holds.
                        pParameter.zScoreValue = 0;
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The female median is also scaled to 95 percent, and the female LLN and
                        // the zero z-score follow the male pattern.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) + MSPLINE) * 95 / 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) + SSPLINE)) / (0.8236 + LSPLINE));
                        pParameter.zScoreValue = 0;
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the FEV1/FEV6 ratio based on the provided spirometry parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameters used to adjust the FEV1/FEV6 ratio. This parameter cannot be null.</param>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            // FEV1/FEV6 uses the FEV1/FVC equations and bands unchanged, so both ratios get
            // identical predicted values, LLNs and z-score formulas.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Percent scale, as in FEV1_FVC: about 80.4 for the male example.
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100), 7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Leaves the FEF25 parameter unchanged; no reference equation is applied.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter for FEF25.</param>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            // Both cases are empty. No field is written for either gender, and no secondary
            // provider is consulted.
            switch (Patient.Gender)
            {
                case GenderCode.Male: break;
                case GenderCode.Female: break;
            }
        }
        /// <summary>
        /// Leaves the FEF50 parameter unchanged; no reference equation is applied.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter for FEF50.</param>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            // As with FEF25, neither gender gets a value and nothing is delegated.
            switch (Patient.Gender)
            {
                case GenderCode.Male: break;
                case GenderCode.Female: break;
            }
        }
        /// <summary>
        /// Corrects the FIVC (Forced Inspiratory Vital Capacity) parameter based on the provided spirometry parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameters used to determine the measured FIVC and related values. This parameter cannot be null.</param>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            // FIVC reuses the FVC equations and age bands for both genders.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) + SSPLINE)) / (0.9481 + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) + MSPLINE), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) + SSPLINE)) / (0.8236 + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) + MSPLINE), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the FIV1 factor in the spirometry parameters based on the specified patient age and gender.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the FIV1 factor to be adjusted.</param>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            // FIV1 reuses the FEV1 equations and bands, including the age-dependent male L.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) + MSPLINE);
                        // Male L = 0.8866 + 0.085·ln(age) + LSPLINE, the same as in male FEV1.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.3268 + 0.0798 * Math.Log(PatientAge) + SSPLINE)) / (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) + MSPLINE), 0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) - 1) / ((0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.3268 + 0.0798 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) + SSPLINE)) / (1.154 + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) + MSPLINE), 1.154 + LSPLINE) - 1) / ((1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the FIV1/FIVC ratio based on the provided spirometry parameter and gender-specific equations.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the FIV1/FIVC ratio to be adjusted. This parameter cannot be null.</param>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            // This ratio uses the FEV1/FVC percent equations. Outside the middle band it calls the
            // secondary provider's FEV1_FVC, not an FIV1_FIVC method.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Ages below 3 are delegated to FEV1_FVC on the secondary provider.
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    // The female band includes 96 (<=). At exactly 96 this block runs, and then
                    // the delegation at the bottom also runs, so any values the secondary provider
                    // writes replace these.
                    if (PatientAge >= 3 && PatientAge <= 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100), 7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the PIF (Peak Inspiratory Flow) based on the specified parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing measurement data.</param>
        internal override void PIF(ParameterSpiro pParameter)
        {
            // PIF, like PEF, delegates for both genders at every age.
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
        /// Corrects the FEV1/VC ratio based on the provided spirometry parameter.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the FEV1/VC ratio to be adjusted.</param>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            // FEV1/VC uses the FEV1/FVC percent equations and bands unchanged.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // About 80.4 for Height 175, age 40 and MSPLINE 0, the same as FEV1_FVC.
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, 0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + MSPLINE) * 100), 7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) + SSPLINE));
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Sets the FEV3/FVC ratio based on the provided spirometry parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameters used for the correction calculations. This parameter cannot be null.</param>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            // FEV3/FVC has no equation. In the middle band it only sets fixed numbers, and
            // zScoreValue is never touched.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The same 95 is written as both the predicted value and the lower limit,
                        // so LLN equals PredictedValue for every patient in [3,96).
                        pParameter.PredictedValue = 95;
                        pParameter.LlnValue = 95;
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = 95;
                        pParameter.LlnValue = 95;
                    }
                    if (PatientAge >= 96 && PatientAge <= 99)
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the EVC (Expiratory Vital Capacity) based on the specified parameter.
        /// </summary>
        /// <param name="pParameter">The parameter containing the EVC to be corrected.</param>
        internal override void EVC(ParameterSpiro pParameter)
        {
            // EVC uses a different family of equations. It delegates in [0,5) and (80,99], its
            // middle band [5,80] includes 80, age enters linearly rather than through ln(age), and
            // LSPLINE and SSPLINE are not used. MSPLINE is still added to the median.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Ages below 5 go to the secondary provider, not ages below 3 as for FVC.
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.EVC(pParameter);
                    // The upper edge is inclusive: age 80 is computed here, and the delegation
                    // below starts strictly above 80.
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Median with a linear age term. For Height 175, age 40 and MSPLINE 0 the
                        // exponent is −10.134371 + 11.92026 − 0.14128 ≈ 1.6446, so PredictedValue
                        // ≈ 5.18.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);
                        // L is fixed at 0.8611 and S = 2.7183^(−2.1367411 + 0.0009367·age). The
                        // factor 1.4165094999999999 equals 1.645 × 0.8611, so this is the same
                        // M·(1 − 1.645·L·S)^(1/L) form with 1.645·L multiplied out.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);
                        // The z-score divides by 0.8611·S using the same S. Only positive
                        // measurements get a z-score.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                    }
                    // Ages strictly above 80, up to 99, go to the secondary provider.
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.EVC(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Female median, also linear in age: −0.005517 per year in the exponent.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);
                        // 1.70751 equals 1.645 × 1.038, the constant female L, multiplied out as
                        // in the male branch.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the IVC (Inspiratory Vital Capacity) based on the specified parameters.
        /// </summary>
        /// <param name="pParameter">The parameter containing the necessary data for the correction.</param>
        internal override void IVC(ParameterSpiro pParameter)
        {
            // IVC repeats the EVC equations and bands for both genders, so a change to one of EVC,
            // IVC or VC needs the same change in the other two.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.IVC(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Identical to the male EVC median: about 5.18 for Height 175, age 40 and
                        // MSPLINE 0.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.IVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.IVC(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.IVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the IC (Inspiratory Capacity) based on the provided spirometry parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the necessary data for the correction.</param>
        internal override void IC(ParameterSpiro pParameter)
        {
            // IC keeps the EVC band layout but has its own coefficients. Its LLN writes
            // 1.645·(L·S) out in full instead of multiplying 1.645·L out.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.IC(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Male IC median, with a small positive age term, +0.001265·age. For
                        // Height 175, age 40 and MSPLINE 0: −10.121688 + 11.30472 + 0.0506 ≈
                        // 1.2336, so PredictedValue ≈ 3.43.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE);
                        // L = 1.146 and S = 2.7183^(−1.856546 + 0.002008·age). The log term is
                        // divided by the same 1.146.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.146 * Math.Pow(2.7183, -1.856546 + 0.002008 * PatientAge))) / 1.146);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE), 1.146) - 1) / (1.146 * Math.Pow(2.718, -1.856546 + 0.002008 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.IC(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Female IC median. The age coefficient −0.0002484 is negative and very
                        // small, so at a fixed height the median barely changes with age.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE);
                        // L = 0.9726 and S = 2.7183^(−1.775276 + 0.002673·age), in the same LLN
                        // form as the male branch.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9726 * Math.Pow(2.7183, -1.775276 + 0.002673 * PatientAge))) / 0.9726);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE), 0.9726) - 1) / (0.9726 * Math.Pow(2.718, -1.775276 + 0.002673 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the VC (Vital Capacity) based on the provided spirometry parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameters used for the correction. This parameter cannot be null.</param>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.VC(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.VC(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the ERV (Expiratory Reserve Volume) based on the provided spirometry parameters.
        /// </summary>
        /// <param name="pParameter">The spirometry parameters used for the correction. This parameter cannot be null.</param>
        internal override void ERV(ParameterSpiro pParameter)
        {
            // ERV keeps the EVC band layout and has its own coefficients.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.ERV(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // At a fixed age this median varies roughly as Height^3.478116, since
                        // Pow(2.7183, b·ln(Height)) is close to Height^b. That is a stronger
                        // height dependence than any other equation in this class.
                        pParameter.PredictedValue = Math.Pow(2.7183, -17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE);
                        // L = 0.5517 and S = 2.7183^(−1.307616 + 0.009177·age). S rises with age,
                        // so the gap between the median and the LLN widens for older patients.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5517 * Math.Pow(2.7183, -1.307616 + 0.009177 * PatientAge))) / 0.5517);
                        // Only a positive measurement gets a z-score, which divides by 0.5517·S.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE), 0.5517) - 1) / (0.5517 * Math.Pow(2.718, -1.307616 + 0.009177 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.ERV(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        SecondaryPredictedProvider?.ERV(pParameter);
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Female ERV median, with height exponent 2.871446 and age term
                        // −0.009573·age.
                        pParameter.PredictedValue = Math.Pow(2.7183, -14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE);
                        // L = 0.5326 and S = 2.7183^(−1.54992 + 0.01409·age). S grows faster with
                        // age than in the male branch.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5326 * Math.Pow(2.7183, -1.54992 + 0.01409 * PatientAge))) / 0.5326);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE), 0.5326) - 1) / (0.5326 * Math.Pow(2.718, -1.54992 + 0.01409 * PatientAge));
                    }
                    if (PatientAge > 80 && PatientAge <= 99)
                        SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Corrects the MVV (Maximum Voluntary Ventilation) based on the specified parameter.
        /// </summary>
        /// <param name="pParameter">The parameter containing the MVV value to be corrected.</param>
        internal override void MVV(ParameterSpiro pParameter)
        {
            // MVV has no equation here and delegates for both genders at every age.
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
        /// Corrects the PEF60 parameter based on the gender of the patient.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter containing the PEF60 value to be corrected.</param>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            // PEF60 delegates for both genders, so it is only filled when a secondary provider
            // exists.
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
        /// Corrects the PIF60 parameter in the spirometry measurements based on the specified gender.
        /// </summary>
        /// <param name="pParameter">The spirometry parameter to be adjusted.</param>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            // PIF60 delegates for both genders, in the same way as PEF60.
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
        /// <summary>
        /// Calculates the estimated lung age from the measured FEV1 value.
        /// </summary>
        /// <param name="pParameter">The parameter containing spirometry data.</param>
        /// <param name="fev1MeasuredValue">The measured value of Forced Expiratory Volume in one second (FEV1).</param>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Both equation strings start empty, and only the one for the patient's gender is
            // filled in.
            var equationMale = string.Empty;
            var equationFemale = string.Empty;
            // Any Gender other than Male or Female skips straight to the clamp below.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Age is truncated to an integer first, so 24.9 fails and 95.9 passes the
                    // [25,96) test. Outside that range MeasuredValue is not written here and keeps
                    // its incoming value, which still goes through the clamp below.
                    if ((int)PatientAge >= 25 && (int)PatientAge < 96)
                    {
                        // The text rearranges the male FEV1 median: ln(FEV1) + 10.342 −
                        // 2.2196·ln(Height) minus a fifth-degree polynomial in ageVALUE/100, all
                        // divided by 0.0574, the male FEV1 ln(age) coefficient. The two logs are
                        // computed now and turned into text by concatenation, while ageVALUE stays
                        // as a literal token. An FEV1 of 0 makes Math.Log return negative
                        // infinity, and a negative FEV1 gives NaN.
                        equationMale = "(" + Math.Log(fev1MeasuredValue) + " + 10.342  - 2.2196 * " + Math.Log(Patient.Height) 
                                       + " - (0.3901 - 1.0579 * (ageVALUE / 100) + 1.4743 * (ageVALUE / 100)* (ageVALUE / 100)" 
                                       + "- 2.1007 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) " 
                                       + "- 0.1215 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)"
                                       + " + 0.8873 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)))"
                                       + "/ 0.0574";
                        // The evaluator's result is rounded to a whole number by Math.Round, which
                        // rounds halves to even by default. No try/catch surrounds the male call,
                        // so an exception thrown here leaves this method.
                        pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(equationMale), 0);
                    }
                    break;
                case GenderCode.Female:
                    // Same truncated [25,96) test as the male branch. The try/catch below is the
                    // single statement controlled by this if.
                    if ((int)PatientAge >= 25 && (int)PatientAge < 96)
                        try
                        {
                            // Female rearrangement: the female FEV1 intercept and height
                            // coefficient, a fifth-degree polynomial in ageVALUE/100, and division
                            // by −0.0270, the negative female FEV1 ln(age) coefficient.
                            equationFemale = "(" + Math.Log(fev1MeasuredValue) + " + 9.6987 - 2.1211 *" + Math.Log(Patient.Height)
                                           + "- (0.05520 + 1.60290 * (ageVALUE / 100) - 6.48449 * (ageVALUE / 100)*(ageVALUE / 100) "
                                           + "+ 10.27228 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) - 9.86298 * (ageVALUE / 100)*(ageVALUE/ 100)*(ageVALUE / 100)*(ageVALUE / 100) "
                                           + "+ 3.88024 *(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100))) "
                                           + "/ -0.0270";
                            // Rounded to a whole number in the same way as the male result.
                            pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(equationFemale), 0);
                        }
                        catch (Exception)
                        {
                            // Any exception from building or evaluating the female equation sets
                            // MeasuredValue to NaN instead of propagating.
                            pParameter.MeasuredValue = double.NaN;
                        }
                    break;
            }
            // Zero is skipped, so a zero result, or an incoming zero that no branch replaced,
            // stays 0. NaN is not equal to 0 and does enter, but both comparisons below are false
            // for NaN, so it passes through unchanged.
            if (pParameter.MeasuredValue != 0)
            {
                // Raises the estimate to at least the patient's age: age 40 with a result of 33
                // gives 40. This floor uses the untruncated PatientAge, so age 40.6 with a result
                // of 38 gives 40.6.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // Caps the estimate at 95: a result of 102 becomes 95. When PatientAge is above
                // 95, the step above lifts the value past 95 and this step brings it back to 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // PredictedValue is the truncated age, set on every path, even when no gender branch
            // ran: age 40.7 gives 40.
            pParameter.PredictedValue = (int)PatientAge;
        }
    }
}
