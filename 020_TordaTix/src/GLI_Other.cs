/*
 * Computes reference values for spirometry parameters by filling the ParameterSpiro passed to each
 * override with PredictedValue, LlnValue and, when MeasuredValue is positive, zScoreValue.
 * Coefficients are chosen by Patient.Gender and an age band. Inside a parameter's band the values
 * come from exponential equations in Log(Patient.Height) and either Log(PatientAge) or PatientAge,
 * with the inherited MSPLINE, LSPLINE and SSPLINE terms added in. Outside the band, and at every
 * age for PEF, PIF, MVV, PEF60, PIF60 and FET, the same-named method of SecondaryPredictedProvider
 * runs instead. ELA builds an equation string from a measured FEV1 and height, has
 * Calculate.CalculateELAGLI evaluate it, and clamps the result between the patient's age and 95.
 */
using TordaTix.Base;
using BradeRio;
using System.Globalization;

using static System.Math;

namespace TordaTix
{
    /// <summary>
    /// Patient, PatientAge, SecondaryPredictedProvider, MSPLINE, LSPLINE and SSPLINE are not
    /// declared here and are inherited. Each override writes its results straight into the
    /// ParameterSpiro it receives and returns nothing. Several overrides copy another's
    /// coefficients exactly rather than calling it, so an edit to one equation does not reach its
    /// copies: FEV6, FIVC and FEV3 (scaled) copy FVC; FIV1 copies FEV1; FEV1_FEV6, FIV1_FIVC and
    /// FEV1_VC copy FEV1_FVC; IVC and VC copy EVC.
    /// </summary>
    internal class GLI_Other : BaseGLIPredicted
    {
        #region "Costruttori"
        /// <summary>
        /// Passes all three arguments unchanged to the base constructor and adds no state of its
        /// own. Every delegating call below uses the null-conditional operator on
        /// SecondaryPredictedProvider. If a null provider reaches the base, those branches
        /// therefore set nothing and leave pParameter as it was.
        /// </summary>
        internal GLI_Other(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider)
        { }
        #endregion

        #region "Metodi"
        /// <summary>
        /// Method to compute FVC parameter
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {

            // The switch has no default case, so a GenderCode other than Male or Female leaves
            // pParameter unchanged. Inside each case three disjoint age tests pick at most one
            // path: below 3 delegates, 3 up to but not including 96 computes locally, and 96
            // through 99 delegates. An age below 0 or above 99 matches none of them. For example,
            // 2.9 delegates, 95.5 computes, 96 delegates and 100 does nothing.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:

                    // The tests are separate ifs rather than else-ifs, but their ranges do not
                    // overlap, so the secondary provider's results are never overwritten by a
                    // later branch in the same call.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        // The provider fills the same ParameterSpiro with its own values. When it
                        // is null, nothing is written, and any PredictedValue, LlnValue or
                        // zScoreValue from an earlier use of this object stays in place.
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    // Local band. PredictedValue is 2.7183 raised to a linear expression in
                    // Log(Height) and Log(age) plus MSPLINE; Log is the natural logarithm, so
                    // Height must be above 0. At height 175, age 40 and MSPLINE 0, the exponent is
                    // about 1.474 and the prediction about 4.37. LlnValue solves the zScore
                    // formula ((Measured/Predicted)^L − 1)/(L·S) for z = −1.645. Here L = 0.9481 +
                    // LSPLINE and S is the second 2.7183 power. With LSPLINE and SSPLINE at 0, S ≈
                    // 0.125 and LLN ≈ 3.48.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -11.2281 + 2.4135 * Log(Patient.Height) + 0.0865 * Log(PatientAge) - 0.0825 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.9481 + LSPLINE) * Pow(2.7183, -2.2963 + 0.0718 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.9481 + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -11.2281 + 2.4135 * Log(Patient.Height) + 0.0865 * Log(PatientAge) - 0.0825 + MSPLINE), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * Pow(2.7183, -2.2963 + 0.0718 * Log(PatientAge) - 0.0503 + SSPLINE));
                    }
                    // Ages 96 through 99 inclusive go back to the secondary provider. Together
                    // with the first test, this confines the local equations to 3 ≤ age < 96.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:

                    // The female case uses the same three age bands as the male case; only the
                    // coefficients inside the local branch differ.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    // The predicted exponent uses −10.403, 2.2633, 0.0234 and −0.0833, and L is
                    // 0.8236 + LSPLINE. The zScore line recomputes the predicted expression inline
                    // instead of reading PredictedValue, so a coefficient change must be made in
                    // both places. When MeasuredValue is zero or negative, zScoreValue keeps
                    // whatever it held before.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -10.403 + 2.2633 * Log(Patient.Height) + 0.0234 * Log(PatientAge) - 0.0833 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.8236 + LSPLINE) * Pow(2.7183, -2.3549 + 0.1017 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.8236 + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, -10.403 + 2.2633 * Log(Patient.Height) + 0.0234 * Log(PatientAge) - 0.0833 + MSPLINE)), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * Pow(2.7183, -2.3549 + 0.1017 * Log(PatientAge) - 0.0503 + SSPLINE));
                    }
                    // Upper delegation band for females, identical in bounds to the male one.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEV1 parameter
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {

            // Uses the same gender switch and 3/96/99 age bands as FVC, with FEV1 coefficients.
            // FIV1 repeats these coefficients, so changes here must be mirrored there.
            switch (Patient.Gender)
            {

                // M
                case GenderCode.Male:
                    // Young ages below 3 are handed to the secondary provider, as in FVC.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    // For males, L itself depends on age: 0.8866 + 0.085·Log(age) + LSPLINE. At
                    // age 40 that is about 0.8866 + 0.3136 = 1.200 before LSPLINE. This
                    // age-dependent L appears three times: as the multiplier and divisor in the
                    // LLN, and as the exponent and denominator in the zScore. All occurrences must
                    // stay equal for the LLN to remain the z = −1.645 point.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-10.342 + (2.2196 * Log(Patient.Height)) + (0.0574 * Log(PatientAge)) - 0.0708) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.8866 + 0.085 * Log(PatientAge) + LSPLINE) * Pow(2.718, -2.3268 + 0.0798 * Log(PatientAge) + 0.0114 + SSPLINE)) / (0.8866 + 0.085 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, -10.342 + 2.2196 * Log(Patient.Height) + 0.0574 * Log(PatientAge) - 0.0708 + MSPLINE)), 0.8866 + 0.085 * Log(PatientAge) + LSPLINE) - 1) / ((0.8866 + 0.085 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.3268 + 0.0798 * Log(PatientAge) + 0.0114 + SSPLINE));
                    }
                    // Males aged 96 to 99 delegate.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    // The female FEV1 uses the same band split as the male FEV1.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    // The female Log(age) coefficient is negative (−0.027), so at fixed height the
                    // predicted exponent falls as age rises. L is the constant 1.154 + LSPLINE,
                    // and the S exponent adds +0.0114 rather than subtracting a constant.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-9.6987 + (2.1211 * Log(Patient.Height)) + (-0.027 * Log(PatientAge)) - 0.0708) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (1.154 + LSPLINE) * Pow(2.7183, -2.3765 + 0.0972 * Log(PatientAge) + 0.0114 + SSPLINE)) / (1.154 + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, -9.6987 + 2.1211 * Log(Patient.Height) + -0.027 * Log(PatientAge) - 0.0708 + MSPLINE)), 1.154 + LSPLINE) - 1) / ((1.154 + LSPLINE) * Pow(2.7183, -2.3765 + 0.0972 * Log(PatientAge) + 0.0114 + SSPLINE));
                    }
                    // Females aged 96 to 99 delegate.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute PEF parameter
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {

            // No local equation exists for this parameter. Both gender cases delegate at every
            // age, and any other gender value writes nothing.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PEF(pParameter);
                    break;

                // F
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEF75 parameter
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {

            // FEF75 narrows the local band: ages 3 up to but not including 91 compute locally, and
            // 91 through 99 delegate. This is the same split that FEF2575 uses.
            switch (Patient.Gender)
            {

                // M
                case GenderCode.Male:
                    // Males younger than 3 delegate.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    // For males, both L and S vary with age. L = 0.6289 − 0.1342·Log(age) +
                    // LSPLINE shrinks as age rises: about 0.134 at age 40 and about 0.025 at age
                    // 90, before LSPLINE. The LLN divides by L, so near the top of the band small
                    // changes in LSPLINE move LlnValue strongly. The LLN also needs 1 − 1.645·L·S
                    // above 0; otherwise Log returns −∞ or NaN.
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-9.1978 + (2.1023 * Log(Patient.Height)) + (-0.3656 * Log(PatientAge)) - 0.0272) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.6289 - 0.1342 * Log(PatientAge) + LSPLINE) * Pow(2.7183, (-1.5769 + 0.1959 * Log(PatientAge) - 0.0381 + SSPLINE)))) / (0.6289 - 0.1342 * Log(PatientAge) + LSPLINE)));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, -9.1978 + 2.1023 * Log(Patient.Height) + -0.3656 * Log(PatientAge) - 0.0272 + MSPLINE)), 0.6289 - 0.1342 * Log(PatientAge) + LSPLINE) - 1) / ((0.6289 - 0.1342 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -1.5769 + 0.1959 * Log(PatientAge) - 0.0381 + SSPLINE));
                    }
                    // Males from 91 to 99 delegate. This band is wider than the 96–99 band used by
                    // FVC and FEV1.
                    if (this.PatientAge >= 91 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    // Females younger than 3 delegate.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    // The female S exponent is 4.1543 − 1.8154·Log(age) − 0.0381 + SSPLINE, which
                    // changes steeply with age. It is about 2.12 at age 3 and about −2.58 at age
                    // 40 before SSPLINE, so S is large at young ages and falls quickly. L = 0.7088
                    // − 0.1462·Log(age) + LSPLINE is about 0.548 at age 3.
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, ((-8.2711 + (2.0092 * Log(Patient.Height)) + (-0.5252 * Log(PatientAge)) - 0.0272) + MSPLINE));
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.7088 - 0.1462 * Log(PatientAge) + LSPLINE) * Pow(2.7183, (4.1543 - 1.8154 * Log(PatientAge)) - 0.0381 + SSPLINE))) / (0.7088 - 0.1462 * Log(PatientAge) + LSPLINE)));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -8.2711 + 2.0092 * Log(Patient.Height) - 0.5252 * Log(PatientAge) - 0.0272 + MSPLINE), 0.7088 - 0.1462 * Log(PatientAge) + LSPLINE) - 1) / ((0.7088 - 0.1462 * Log(PatientAge) + LSPLINE) * Pow(2.7183, 4.1543 - 1.8154 * Log(PatientAge) - 0.0381 + SSPLINE));
                    }
                    // Females from 91 to 99 delegate.
                    if (this.PatientAge >= 91 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEF25 parameter
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {

            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    break;
                // F
                case GenderCode.Female:
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEF50 parameter
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {

            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    break;
                // F
                case GenderCode.Female:
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEF2575 parameter
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {

            // FEF2575 uses the same 3/91/99 banding as FEF75, with its own coefficients.
            switch (Patient.Gender)
            {

                // M
                case GenderCode.Male:

                    // Males younger than 3 delegate.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    // For males, L is the constant 0.4986 + LSPLINE. Example at height 175, age 40
                    // and splines 0: the exponent is −6.9189 + 8.726 − 0.526 − 0.0531 ≈ 1.228, so
                    // PredictedValue ≈ 3.41. The S exponent's constant +0.0057 and the −0.0531
                    // offset recur in the zScore line and must match there.
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-6.9189 + (1.6895 * Log(Patient.Height)) + (-0.1425 * Log(PatientAge)) - 0.0531) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.4986 + LSPLINE) * Pow(2.7183, (-2.1034 + 0.2463 * Log(PatientAge) + 0.0057 + SSPLINE))) / (0.4986 + LSPLINE))));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-6.9189 + (1.6895 * Log(Patient.Height)) + (-0.1425 * Log(PatientAge)) - 0.0531) + MSPLINE), 0.4986 + LSPLINE) - 1) / ((0.4986 + LSPLINE) * Pow(2.7183, (-2.1034 + 0.2463 * Log(PatientAge) + 0.0057 + SSPLINE)));
                    }
                    // Males from 91 to 99 delegate.
                    if (this.PatientAge >= 91 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    // Females younger than 3 delegate.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    // For females, L falls with age: 1.2172 − 0.1781·Log(age) + LSPLINE, about
                    // 0.560 at age 40 before LSPLINE. The negative Log(age) coefficient −0.2618
                    // lowers the predicted value as age rises at fixed height.
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -5.1682 + 1.4066 * Log(Patient.Height) - 0.2618 * Log(PatientAge) - 0.0531 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (1.2172 - 0.1781 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.2968 + 0.2847 * Log(PatientAge) + 0.0057 + SSPLINE)) / (1.2172 - 0.1781 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-5.1682 + 1.4066 * Log(Patient.Height) - 0.2618 * Log(PatientAge) - 0.0531 + MSPLINE)), 1.2172 - 0.1781 * Log(PatientAge) + LSPLINE) - 1) / ((1.2172 - 0.1781 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.2968 + 0.2847 * Log(PatientAge) + 0.0057 + SSPLINE));
                    }
                    // Females from 91 to 99 delegate.
                    if (this.PatientAge >= 91 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FET parameter
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {

            // Delegates unconditionally, with no gender or age test. Even a gender outside Male
            // and Female reaches the secondary provider here, unlike every switch-based method in
            // this class.
            this.SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Method to compute FEV1_FVC parameter
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {

            // Ratio parameter: the predicted exponential is multiplied by 100, so PredictedValue
            // is on a ×100 scale. Because the LLN starts from Log(PredictedValue), LlnValue
            // carries the same scale. FEV1_FEV6, FIV1_FIVC and FEV1_VC repeat these equations.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    // Males younger than 3 delegate.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    // For males, the height and age coefficients are both negative, so the ratio
                    // falls as either rises. At height 175, age 40 and splines 0, the exponent is
                    // 0.7403 − 0.8238 − 0.1350 + 0.0106 ≈ −0.208, giving about 0.812 and a
                    // PredictedValue of about 81.2. L = 4.7101 − 0.6774·Log(age) + LSPLINE is
                    // about 2.21 at age 40.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE)) / (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) / 100, 4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE));
                    }
                    // Males from 96 to 99 delegate.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    // Females younger than 3 delegate.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    // For females, L = 7.032 − 1.197·Log(age) + LSPLINE, about 2.62 at age 40
                    // before LSPLINE. The zScore divides MeasuredValue by the predicted expression
                    // times 100, so a MeasuredValue on the ×100 scale gives a ratio near 1.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, ((Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE)) / (7.032 - 1.197 * Log(PatientAge) + LSPLINE)))));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100), 7.032 - 1.197 * Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, (-3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE)));
                    }
                    // Females from 96 to 99 delegate.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEV6 parameter
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {

            // Uses exactly FVC's coefficients and its 3/96/99 bands for both genders. The
            // equations are copied, not shared, so an FVC change does not reach this method.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    // The male block is identical to the male FVC block, including the 0.9481 +
                    // LSPLINE exponent in the LLN and zScore.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -11.2281 + 2.4135 * Log(Patient.Height) + 0.0865 * Log(PatientAge) - 0.0825 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.9481 + LSPLINE) * Pow(2.7183, -2.2963 + 0.0718 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.9481 + LSPLINE))));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -11.2281 + 2.4135 * Log(Patient.Height) + 0.0865 * Log(PatientAge) - 0.0825 + MSPLINE), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * Pow(2.7183, -2.2963 + 0.0718 * Log(PatientAge) - 0.0503 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    // The female block is identical to the female FVC block.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -10.403 + 2.2633 * Log(Patient.Height) + 0.0234 * Log(PatientAge) - 0.0833 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.8236 + LSPLINE) * Pow(2.7183, -2.3549 + 0.1017 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.8236 + LSPLINE))));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -10.403 + 2.2633 * Log(Patient.Height) + 0.0234 * Log(PatientAge) - 0.0833 + MSPLINE), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * Pow(2.7183, -2.3549 + 0.1017 * Log(PatientAge) - 0.0503 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEV3 parameter
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {

            // FEV3 takes FVC's predicted expression and scales it by 95/100. Because LlnValue is
            // derived from the already scaled PredictedValue, it is scaled too: Log(0.95·P) =
            // Log(P) + Log(0.95). In the local band zScoreValue is set to 0 whatever MeasuredValue
            // holds.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    {
                        // Males younger than 3 delegate.
                        if (this.PatientAge >= 0 && this.PatientAge < 3)
                        {
                            this.SecondaryPredictedProvider?.FEV3(pParameter);
                        }
                        // Example: the male FVC prediction of about 4.37 at height 175 and age 40
                        // (splines 0) becomes about 4.15 here. The LLN still uses FVC's L and S
                        // terms.
                        if (this.PatientAge >= 3 && this.PatientAge < 96)
                        {
                            // PREDICTED 
                            pParameter.PredictedValue = Pow(2.7183, -11.2281 + 2.4135 * Log(Patient.Height) + 0.0865 * Log(PatientAge) - 0.0825 + MSPLINE) * 95 / 100;
                            // LLN 
                            pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.9481 + LSPLINE) * Pow(2.7183, -2.2963 + 0.0718 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.9481 + LSPLINE));
                            // zScore
                            pParameter.zScoreValue = 0;

                        }
                        // Males from 96 to 99 delegate.
                        if (this.PatientAge >= 96 && this.PatientAge <= 99)
                        {
                            this.SecondaryPredictedProvider?.FEV3(pParameter);
                        }
                    }
                    break;

                // F
                case GenderCode.Female:
                    // Females younger than 3 delegate.
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    // Applies the same 95/100 scaling to the female FVC expression. The LLN uses L
                    // = 0.8236 + LSPLINE, and zScoreValue is again set to 0.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -10.403 + 2.2633 * Log(Patient.Height) + 0.0234 * Log(PatientAge) - 0.0833 + MSPLINE) * 95 / 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.8236 + LSPLINE) * Pow(2.7183, -2.3549 + 0.1017 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.8236 + LSPLINE));
                        // zScore
                        pParameter.zScoreValue = 0;
                    }
                    // Females from 96 to 99 delegate.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEV1_FEV6 parameter
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {

            // Repeats FEV1_FVC's ratio equations, ×100 scaling and 3/96/99 bands for both genders
            // unchanged.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE)) / (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) / 100, 4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE)) / (7.032 - 1.197 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100), 7.032 - 1.197 * Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FIVC parameter
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {

            // FIVC copies FVC's equations and bands for both genders.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -11.2281 + 2.4135 * Log(Patient.Height) + 0.0865 * Log(PatientAge) - 0.0825 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.9481 + LSPLINE) * Pow(2.7183, -2.2963 + 0.0718 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.9481 + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -11.2281 + 2.4135 * Log(Patient.Height) + 0.0865 * Log(PatientAge) - 0.0825 + MSPLINE), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * Pow(2.7183, -2.2963 + 0.0718 * Log(PatientAge) - 0.0503 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -10.403 + 2.2633 * Log(Patient.Height) + 0.0234 * Log(PatientAge) - 0.0833 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.8236 + LSPLINE) * Pow(2.7183, -2.3549 + 0.1017 * Log(PatientAge) - 0.0503 + SSPLINE)) / (0.8236 + LSPLINE))));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -10.403 + 2.2633 * Log(Patient.Height) + 0.0234 * Log(PatientAge) - 0.0833 + MSPLINE), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * Pow(2.7183, -2.3549 + 0.1017 * Log(PatientAge) - 0.0503 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FIV1 parameter
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {

            // FIV1 copies FEV1's predicted coefficients and age-dependent male L for the 3/96/99
            // bands.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -10.342 + 2.2196 * Log(Patient.Height) + 0.0574 * Log(PatientAge) - 0.0708 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.8866 + 0.085 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.3268 + 0.0798 * Log(PatientAge) + 0.0114 + SSPLINE)) / (0.8866 + 0.085 * Log(PatientAge) + LSPLINE))));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -10.342 + 2.2196 * Log(Patient.Height) + 0.0574 * Log(PatientAge) - 0.0708 + MSPLINE), 0.8866 + 0.085 * Log(PatientAge) + LSPLINE) - 1) / ((0.8866 + 0.085 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.3268 + 0.0798 * Log(PatientAge) + 0.0114 + SSPLINE));

                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, -9.6987 + 2.1211 * Log(Patient.Height) - 0.027 * Log(PatientAge) - 0.0708 + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (1.154 + LSPLINE) * Pow(2.7183, -2.3765 + 0.0972 * Log(PatientAge) + 0.0114 + SSPLINE)) / (1.154 + LSPLINE))));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, -9.6987 + 2.1211 * Log(Patient.Height) - 0.027 * Log(PatientAge) - 0.0708 + MSPLINE), 1.154 + LSPLINE) - 1) / ((1.154 + LSPLINE) * Pow(2.7183, -2.3765 + 0.0972 * Log(PatientAge) + 0.0114 + SSPLINE));

                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FIV1_FIVC parameter
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {

            // FIV1_FIVC repeats the FEV1_FVC ratio equations with the same ×100 scale.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE)) / (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) / 100, 4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE)) / (7.032 - 1.197 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100), 7.032 - 1.197 * Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute PIF parameter
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {

            // Both genders delegate at every age; no local equation exists for this parameter.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PIF(pParameter);
                    break;

                // F
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }

        }

        /// <summary>
        /// Method to compute FEV1_VC parameter
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {

            // FEV1_VC reuses the FEV1_FVC ratio equations and bands.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE)) / (4.7101 - 0.6774 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, 0.7403 - 0.1595 * Log(Patient.Height) - 0.0366 * Log(PatientAge) + 0.0106 + MSPLINE) / 100, 4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -2.9595 + 0.1156 * Log(PatientAge) - 0.086 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100;
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE)) / (7.032 - 1.197 * Log(PatientAge) + LSPLINE));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / (Pow(2.7183, 0.5506 - 0.1078 * Log(Patient.Height) - 0.0544 * Log(PatientAge) + 0.0106 + MSPLINE) * 100), 7.032 - 1.197 * Log(PatientAge) + LSPLINE) - 1) / ((7.032 - 1.197 * Log(PatientAge) + LSPLINE) * Pow(2.7183, -3.2395 + 0.185 * Log(PatientAge) - 0.086 + SSPLINE));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute FEV3_FVC parameter
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {

            // No equation is used here. In the local band, PredictedValue becomes the return of
            // VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection, LlnValue is a fixed 95, and
            // zScoreValue is not written.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = 95;
                        // The 95 is stored before this call because the correction receives
                        // pParameter itself. The call's return then replaces PredictedValue, so
                        // the fixed 95 remains only in LlnValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN 
                        pParameter.LlnValue = 95;
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3)
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = 95;
                        // Same ordering for females: 95 first, then the correction's return
                        // overwrites it.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN 
                        pParameter.LlnValue = 95;
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    break;
            }


        }

        /// <summary>
        /// Method to compute EVC parameter
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {

            // EVC uses a different banding from the flow-volume parameters. It computes locally
            // for 5 ≤ age ≤ 80, with 80 included, and delegates below 5 and above 80 up to 99. The
            // predicted exponent is linear in PatientAge itself rather than Log(PatientAge). L is
            // a plain constant, and neither LSPLINE nor SSPLINE appears, though MSPLINE is still
            // added.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    // The male LLN constant 1.4165095 is 1.645 × 0.8611 folded into one number, so
                    // the expression is still the z = −1.645 solution with L = 0.8611. At age 40
                    // the S exponent is about −2.099, S ≈ 0.1225, and 1 − 1.4165·0.1225 ≈ 0.826, a
                    // factor that lowers the LLN exponent by about 0.22.
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-10.134371 + 2.30798 * Log(Patient.Height) - 0.003532 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.4165094999999999 * Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-10.134371 + 2.30798 * Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE)), 0.8611) - 1) / (0.8611 * Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));

                    }
                    // The test is strictly above 80, so age 80 stays local and 80.5 delegates.
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    // The female LLN writes 1.645 × 1.038 unfolded. The female IVC and VC branches
                    // use the folded constant 1.70751, which is the same product, so the three
                    // agree numerically.
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 

                        pParameter.PredictedValue = Pow(2.7183, (-9.2306 + 2.116822 * Log(Patient.Height) - 0.005517 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.645 * (1.038 * Pow(2.7183, -2.22026 + 0.002956 * PatientAge))) / 1.038);
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-9.2306 + 2.116822 * Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE)), 1.038) - 1) / (1.038 * Pow(2.718, -2.22026 + 0.002956 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to compute IVC parameter
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {

            // IVC copies EVC's equations and 5/80/99 banding for both genders.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-10.134371 + 2.30798 * Log(Patient.Height) - 0.003532 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.4165094999999999 * Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-10.134371 + 2.30798 * Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE)), 0.8611) - 1) / (0.8611 * Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 

                        pParameter.PredictedValue = Pow(2.7183, (-9.2306 + 2.116822 * Log(Patient.Height) - 0.005517 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.70751 * Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-9.2306 + 2.116822 * Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE)), 1.038) - 1) / (1.038 * Pow(2.718, -2.22026 + 0.002956 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    break;
            }
        }


        /// <summary>
        /// Method to compute IC parameter
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {

            // IC has its own coefficients but keeps the 5/80/99 bands and constant L.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    // Unlike EVC, the male predicted exponent has a positive age slope
                    // (+0.001265·age). At height 175, age 40 and MSPLINE 0, the exponent is about
                    // 1.234, so PredictedValue ≈ 3.43. L is 1.146 in the LLN and zScore.
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-10.121688 + 2.188801 * Log(Patient.Height) + 0.001265 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (1.146 * Pow(2.7183, -1.856546 + 0.002008 * PatientAge))) / 1.146)));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-10.121688 + 2.188801 * Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE)), 1.146) - 1) / (1.146 * Pow(2.718, -1.856546 + 0.002008 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    // The female L is 0.9726. The tiny negative age slope (−0.0002484) makes the
                    // predicted value almost independent of age.
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-9.4438787 + 2.0312769 * Log(Patient.Height) + -0.0002484 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, (Log(pParameter.PredictedValue) + (Log(1 - 1.645 * (0.9726 * Pow(2.7183, -1.775276 + 0.002673 * PatientAge))) / 0.9726)));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-9.4438787 + 2.0312769 * Log(Patient.Height) + -0.0002484 * PatientAge + MSPLINE)), 0.9726) - 1) / (0.9726 * Pow(2.718, -1.775276 + 0.002673 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    break;
            }
        }


        /// <summary>
        /// Method to compute VC parameter
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {

            // VC copies EVC's equations and banding; the female LLN uses the folded 1.70751 form.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-10.134371 + 2.30798 * Log(Patient.Height) - 0.003532 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.4165094999999999 * Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-10.134371 + 2.30798 * Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE)), 0.8611) - 1) / (0.8611 * Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 

                        pParameter.PredictedValue = Pow(2.7183, (-9.2306 + 2.116822 * Log(Patient.Height) - 0.005517 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, Log(pParameter.PredictedValue) + Log(1 - 1.70751 * Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-9.2306 + 2.116822 * Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE)), 1.038) - 1) / (1.038 * Pow(2.718, -2.22026 + 0.002956 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }
                    break;
            }
        }


        /// <summary>
        /// Method to compute ERV parameter
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {

            // ERV has constant L values (0.5517 male, 0.5326 female). Its S grows with age because
            // both S exponents have a positive age slope, so the LLN sits further below the
            // prediction as age rises.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.ERV(pParameter);
                    }
                    // Example for a male at height 175, age 40 and splines 0: the exponent is
                    // about 0.384, so PredictedValue ≈ 1.47. The S exponent is about −0.941, so S
                    // ≈ 0.390 and 1 − 1.645·0.5517·0.390 ≈ 0.646.
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-17.32865 + 3.478116 * Log(Patient.Height) - 0.006288 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, ((Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.5517 * Pow(2.7183, -1.307616 + 0.009177 * PatientAge))) / 0.5517)));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-17.32865 + 3.478116 * Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE)), 0.5517) - 1) / (0.5517 * Pow(2.718, -1.307616 + 0.009177 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.ERV(pParameter);
                    }
                    break;

                // F
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 5)
                    {
                        this.SecondaryPredictedProvider?.ERV(pParameter);
                    }
                    // The female ERV age slope in S (0.01409) is steeper than the male one, so the
                    // gap between prediction and LLN widens faster with age.
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // PREDICTED 
                        pParameter.PredictedValue = Pow(2.7183, (-14.145513 + 2.871446 * Log(Patient.Height) - 0.009573 * PatientAge) + MSPLINE);
                        // LLN 
                        pParameter.LlnValue = Pow(2.7183, ((Log(pParameter.PredictedValue) + Log(1 - 1.645 * (0.5326 * Pow(2.7183, -1.54992 + 0.01409 * PatientAge))) / 0.5326)));
                        // zScore
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Pow(pParameter.MeasuredValue / Pow(2.7183, (-14.145513 + 2.871446 * Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE)), 0.5326) - 1) / (0.5326 * Pow(2.718, -1.54992 + 0.01409 * PatientAge));

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99)
                    {
                        this.SecondaryPredictedProvider?.ERV(pParameter);
                    }
                    break;
            }
        }


        /// <summary>
        /// Method to compute MVV parameter
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {

            // Both genders delegate at every age; no local equation exists for this parameter.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.MVV(pParameter);
                    break;

                // F
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Method to compute PEF60 parameter
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {

            // Both genders delegate at every age.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PEF60(pParameter);
                    break;

                // F
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Method to compute PIF60 parameter
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {

            // Both genders delegate at every age.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    break;

                // F
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Method to compute ELA parameter
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {

            // Equation stays empty unless one of the age-checked branches below fills it.
            // Calculate.CalculateELAGLI is called only inside those branches, after the string has
            // been built.
            string Equation = "";

            // Only Male and Female build an equation. Any other gender skips straight to the
            // clamping and PredictedValue steps, which then work on whatever MeasuredValue already
            // held.
            switch (Patient.Gender)
            {
                // M
                case GenderCode.Male:
                    // The (int) cast truncates before the range test, so 95.9 passes as 95 and
                    // 24.9 fails as 24. Outside 25–95, MeasuredValue is not recomputed.
                    if ((int)this.PatientAge >= 25 && (int)this.PatientAge <= 95)
                    {
                        // The string rearranges the male FEV1 prediction around its Log(age) term.
                        // It starts from Log(fev1MeasuredValue), adds 10.342 and 0.0708, subtracts
                        // 2.2196·Log(Height) and a fifth-degree polynomial in ageVALUE/100, then
                        // divides by 0.0574. Numbers are formatted with InvariantCulture, so the
                        // decimal separator is a period under any thread culture. ageVALUE is left
                        // as a name for CalculateELAGLI to resolve.
                        Equation = "(" + Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 10.342  +0.0708 - 2.2196 * " + Log(Patient.Height).ToString(CultureInfo.InvariantCulture) + " - " +
                                   "(0.3901 - 1.0579 * (ageVALUE / 100) + 1.4743 * (ageVALUE / 100)* (ageVALUE / 100)- 2.1007 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) - 0.1215 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) + 0.8873 * " +
                                   "(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)))" +
                                   "/ 0.0574";

                        // Math.Round with 0 digits rounds halves to even, so 42.5 becomes 42 and
                        // 43.5 becomes 44.
                        pParameter.MeasuredValue = Round(Calculate.CalculateELAGLI(Equation), 0);
                    }
                    break;

                // F
                case GenderCode.Female:
                    // The female branch uses the same truncated 25–95 age test as the male one.
                    if ((int)this.PatientAge >= 25 && (int)this.PatientAge <= 95)
                    {
                        // Uses the female FEV1 constants 9.6987, 0.0708 and 2.1211, divides by
                        // −0.0270, and has its own polynomial coefficients. The literals are
                        // concatenated without spaces in places, and "(ageVALUE" continues into "/
                        // 100)" in the next literal, so the pieces must be edited as one
                        // expression.
                        Equation = "(" + Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 9.6987 +0.0708 - 2.1211 *" + Log(Patient.Height).ToString(CultureInfo.InvariantCulture) + "- (0.05520 + 1.60290 * (ageVALUE / 100) - 6.48449 * (ageVALUE / 100)*(ageVALUE / 100) + 10.27228 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) - 9.86298 * (ageVALUE / 100)*(ageVALUE" +
                                    "/ 100)*(ageVALUE / 100)*(ageVALUE / 100) + 3.88024 *(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)))" +
                                    " / -0.0270";
                        // Rounded to a whole number, halves to even, as in the male branch.
                        pParameter.MeasuredValue = Round(Calculate.CalculateELAGLI(Equation), 0);
                    }
                    break;
            }

            // A zero MeasuredValue is left as is and not clamped. Any other value is clamped,
            // including one left over from before this call when no branch ran.
            if (pParameter.MeasuredValue != 0)
            {
                // Raises the estimate to at least the patient's age; for example, age 50 with a
                // result of 42 gives 50.
                pParameter.MeasuredValue = (pParameter.MeasuredValue < this.PatientAge) ? this.PatientAge : pParameter.MeasuredValue;
                // Applied after the lower bound, so the 95 cap wins. A result of 103 at age 50
                // gives 95, and a non-zero value for a patient older than 95 also ends at 95.
                pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95 : pParameter.MeasuredValue;
            }

            // Written on every call, whatever the gender or age band, truncated to whole years
            // (47.8 becomes 47). ELA does not touch LlnValue or zScoreValue.
            pParameter.PredictedValue = (int)this.PatientAge;

        }
        #endregion
    }
}
