/*
 * Fills in the predicted value, lower limit of normal (LLN) and z-score for each spirometry
 * parameter of one patient, writing them onto the ParameterSpiro passed to each override. For the
 * age bands its equations cover, most methods choose coefficients by Patient.Gender and use a
 * lambda-mu-sigma form: a median M, a shape L and a spread S, each an expression in log height and
 * log or linear age plus the base's MSPLINE, LSPLINE and SSPLINE terms. Ages outside those bands,
 * and several parameters that have no equation here, are handed to SecondaryPredictedProvider,
 * which may be null; the code checks for null before each hand-off. PatientAge, Patient.Height and
 * the spline terms are read here but never set. ELA works differently: it builds an equation
 * string from a measured FEV1, passes it to Calculate.CalculateELAGLI, then rounds and clamps the
 * result.
 */
using System;
using System.Globalization;
using BradeRio;
using TordaTix.Base;

namespace TordaTix
{
    /// <summary>
    /// Provider derived from BaseGLIPredicted whose overrides write PredictedValue, LlnValue and
    /// zScoreValue onto the parameter they receive, or forward that parameter to the secondary
    /// provider. Each override touches only the one parameter it is given, so callers can invoke
    /// them in any order.
    /// </summary>
    internal class GLI_South_East_Asia : BaseGLIPredicted
    {
        /// <summary>
        /// The secondary provider is stored by the base and used as a fallback for ages outside
        /// each equation's band. It may be null, in which case those ages leave the parameter
        /// unchanged.
        /// </summary>
        internal GLI_South_East_Asia(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider)
        {
        }

        #region Spirometry Predicted

        /// <summary>
        /// The three age tests in each gender case are separate if statements rather than else-if.
        /// Their ranges (0 to under 3, 3 to under 96, 96 to 99) do not overlap, so at most one runs
        /// for a given age. A negative age or an age above 99 matches none of them and nothing is
        /// written.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {

            // The switch has no default, so a GenderCode other than Male or Female leaves
            // pParameter untouched and is not forwarded.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Ages under 3 are delegated whole. Whatever the secondary provider writes is
                    // final, because the in-house band below does not match these ages.
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FVC(pParameter);

                    // From 3 up to but not including 96, the male FVC equation is used. The lower
                    // bound also keeps Math.Log(PatientAge) finite and positive.
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Median M = 2.7183^(a + b·ln height + c·ln age + constant + MSPLINE),
                        // using 2.7183 as the base of the power. Patient.Height must be positive:
                        // Math.Log returns -Infinity for 0 and NaN for negatives, and that carries
                        // into every value written here.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.1177 + MSPLINE));

                        // LLN = exp(ln M + ln(1 − 1.645·L·S)/L), with L = 0.9481 + LSPLINE and S =
                        // 2.7183^(−2.2963 + 0.0718·ln age + 0.0325 + SSPLINE). Substituting this
                        // LLN into the z-score formula below gives a z-score of about −1.645. If
                        // 1.645·L·S reaches 1 or more, Math.Log returns -Infinity or NaN, so the
                        // LLN becomes 0 or NaN.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) *
                            Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(PatientAge) + 0.0325 + SSPLINE))) / (0.9481 + LSPLINE)));

                        // z = ((measured / M)^L − 1) / (L·S). M is recomputed inline with the same
                        // expression as PredictedValue, so a measurement equal to PredictedValue
                        // gives 1^L − 1 = 0, hence z = 0. Example: with L = 1, S = 0.1 and a
                        // measurement of 0.9·M, z = (0.9 − 1)/0.1 = −1. A zero or negative
                        // measurement skips this line and keeps whatever zScoreValue held before.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (
                            Math.Pow(
                            2.7183, (-11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.1177 + MSPLINE))),
                            (0.9481 + LSPLINE)) - 1) / ((0.9481 + LSPLINE) * Math.Pow(
                                2.7183, (-2.2963 + 0.0718 * Math.Log(PatientAge) + 0.0325 + SSPLINE)));

                    }

                    // Ages 96 through 99 are forwarded. The upper limit of 99 is inclusive here,
                    // unlike the exclusive 96 of the band above.
                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FVC(pParameter);
                    // Without this break C# would refuse to compile the fall-through into the
                    // Female case.
                    break;
                // Same three-band structure as the male case. The female FVC equation keeps L
                // constant across ages apart from LSPLINE (0.8236 + LSPLINE), while S still grows
                // with ln age.
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Female median for FVC. The coefficients differ from the male case but
                        // have the same layout, so the same height and age preconditions apply.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.1516 + MSPLINE));

                        // Same LLN construction as the male case, with the female L and S. LLN
                        // stays below M whenever 1.645·L·S lies between 0 and 1.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) *
                            Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(PatientAge) + 0.0459 + SSPLINE))) / (0.8236 + LSPLINE)));

                        // Female z-score. The grouping of parentheses differs from the male line
                        // but computes the same ((x/M)^L − 1)/(L·S) form.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow((pParameter.MeasuredValue / (
                            Math.Pow(
                            2.7183, (-10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.1516 + MSPLINE)))),
                            (0.8236 + LSPLINE)) - 1) / ((0.8236 + LSPLINE) * Math.Pow(
                                2.7183, (-2.3549 + 0.1017 * Math.Log(PatientAge) + 0.0459 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV1 follows the FVC pattern and age bands, but its male L also depends on age: L =
        /// 0.8866 + 0.085·ln age + LSPLINE. For example, at age 20, ln 20 ≈ 2.996, so L ≈ 0.8866 +
        /// 0.2546 = 1.1412 plus LSPLINE.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Male FEV1 median, with a smaller height exponent (2.2196) than FVC's
                        // 2.4135. The age term adds 0.0574·ln age before MSPLINE.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0881 + MSPLINE));

                        // The age-dependent L appears both inside the log term and as the divisor,
                        // so both must be changed together if the coefficients are edited.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.718, (-2.3268 + 0.0798 * Math.Log(PatientAge) + 0.0327 + SSPLINE))) / (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)));

                        // The z-score repeats the median and the age-dependent L verbatim. Editing
                        // the predicted line alone would make z disagree with PredictedValue.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0881 + MSPLINE))),
                            (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-2.3268 + 0.0798 * Math.Log(PatientAge) + 0.0327 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1(pParameter);

                    // The female FEV1 band is the same 3 to under 96, but the female L here is
                    // constant apart from LSPLINE (1.154 + LSPLINE).
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The female FEV1 median has a negative log-age coefficient (−0.027), so
                        // with height and splines fixed the median falls slowly as age rises.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.1208 + MSPLINE));

                        // Female FEV1 LLN, with S = 2.7183^(−2.3765 + 0.0972·ln age + 0.0733 +
                        // SSPLINE).
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.154 + LSPLINE)
                            * Math.Pow(2.7183, (-2.3765 + 0.0972 * Math.Log(PatientAge) + 0.0733 + SSPLINE))) / (1.154 + LSPLINE)));

                        // The female FEV1 z-score uses the same median and constant L as the two
                        // lines above.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.1208 + MSPLINE))),
                            (1.154 + LSPLINE)) - 1) / ((1.154 + LSPLINE) * Math.Pow(
                                2.7183, (-2.3765 + 0.0972 * Math.Log(PatientAge) + 0.0733 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PEF has no equation here. Both gender cases forward to the secondary provider, and any
        /// other gender value forwards nothing.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PEF(pParameter);
                    break;
                case GenderCode.Female:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PEF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEF75 uses a narrower band than the volume equations: 3 to under 91 is computed here,
        /// while under 3 and 91 through 99 are forwarded.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF75(pParameter);

                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        // The male FEF75 median has a negative log-age coefficient (−0.3656) and a
                        // positive constant (+0.1364) before MSPLINE.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-9.1978 + 2.1023 * Math.Log(Patient.Height) - 0.3656 * Math.Log(PatientAge) + 0.1364 + MSPLINE));

                        // Here L = 0.6289 − 0.1342·ln age + LSPLINE, which shrinks with age. At
                        // age 20 it is about 0.6289 − 0.4021 = 0.2268 plus LSPLINE. Because L is
                        // also the divisor, small L values magnify the log term.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-1.5769 + 0.1959 * Math.Log(PatientAge) + 0.1205 + SSPLINE))) / (0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE)));

                        // The z-score divides by L·S, with the same decreasing L, so the z-score
                        // for a given ratio of measured to median is larger at older ages.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-9.1978 + 2.1023 * Math.Log(Patient.Height) - 0.3656 * Math.Log(PatientAge) + 0.1364 + MSPLINE))),
                            (0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-1.5769 + 0.1959 * Math.Log(PatientAge) + 0.1205 + SSPLINE)));
                    }


                    if (PatientAge >= 91 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF75(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF75(pParameter);

                    // Female FEF75 uses the same age band as the male case, with its own
                    // coefficients.
                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-8.2711 + 2.0092 * Math.Log(Patient.Height) - 0.5252 * Math.Log(PatientAge) + 0.07044 + MSPLINE));

                        // The female S exponent has a large positive constant and a steep negative
                        // slope: 4.1543 − 1.8154·ln age − 0.03669 + SSPLINE. At age 10 this is
                        // about −0.0625 (S ≈ 0.94 times the spline factor); at age 40 it is about
                        // −2.579 (S ≈ 0.076 times the spline factor).
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE) *
                            Math.Pow(2.7183, (4.1543 - 1.8154 * Math.Log(PatientAge) - 0.03669 + SSPLINE))) / (0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE)));

                        // The female FEF75 z-score uses the same age-dependent L and steep S as
                        // the LLN line above.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-8.2711 + 2.0092 * Math.Log(Patient.Height) - 0.5252 * Math.Log(PatientAge) + 0.07044 + MSPLINE))),
                            (0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (4.1543 - 1.8154 * Math.Log(PatientAge) - 0.03669 + SSPLINE)));
                    }


                    if (PatientAge >= 91 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEF2575 uses the FEF75 age bands (computed from 3 to under 91, forwarded outside) with
        /// its own coefficients.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF2575(pParameter);

                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-6.9189 + 1.6895 * Math.Log(Patient.Height) - 0.1425 * Math.Log(PatientAge) - 0.009388 + MSPLINE));

                        // The male FEF2575 L is constant apart from LSPLINE (0.4986 + LSPLINE). S
                        // has a negative constant (−2.1034 − 0.1039) and rises with ln age.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.4986 + LSPLINE)
                            * Math.Pow(2.7183, (-2.1034 + 0.2463 * Math.Log(PatientAge) - 0.1039 + SSPLINE))) / (0.4986 + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-6.9189 + 1.6895 * Math.Log(Patient.Height) - 0.1425 * Math.Log(PatientAge) - 0.009388 + MSPLINE))),
                            (0.4986 + LSPLINE)) - 1) / ((0.4986 + LSPLINE) * Math.Pow(
                                2.7183, (-2.1034 + 0.2463 * Math.Log(PatientAge) - 0.1039 + SSPLINE)));
                    }


                    if (PatientAge >= 91 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF2575(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF2575(pParameter);

                    // The female FEF2575 L is age-dependent: 1.2172 − 0.1781·ln age + LSPLINE. At
                    // age 30 (ln ≈ 3.401) this is about 0.6115 plus LSPLINE.
                    if (PatientAge >= 3 && PatientAge < 91)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-5.1682 + 1.4066 * Math.Log(Patient.Height) - 0.2618 * Math.Log(PatientAge) - 0.03976 + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE) *
                            Math.Pow(2.7183, (-2.2968 + 0.2847 * Math.Log(PatientAge) - 0.04731 + SSPLINE))) / (1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE)));

                        // The female FEF2575 z-score repeats the age-dependent L in both exponent
                        // and divisor.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-5.1682 + 1.4066 * Math.Log(Patient.Height) - 0.2618 * Math.Log(PatientAge) - 0.03976 + MSPLINE))),
                            (1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-2.2968 + 0.2847 * Math.Log(PatientAge) - 0.04731 + SSPLINE)));
                    }

                    if (PatientAge >= 91 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEF2575(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FET is forwarded for every patient, with no gender or age test. A null secondary
        /// provider leaves the parameter unchanged.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FET(pParameter);
        }

        /// <summary>
        /// The FEV1/FVC ratio shares the 3-to-under-96 band with the volume equations. Its results
        /// are in percent, not as a fraction.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The ratio median M is a fraction below 1 for typical inputs. Multiplying
                        // by 100 stores it as a percentage; for example, M = 0.8 is stored as 80.
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE)) * 100;

                        // Since ln(PredictedValue) already contains the factor of 100, the LLN
                        // also comes out in percent. Here L = 4.7101 − 0.6774·ln age + LSPLINE is
                        // large and falls with age.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)));

                        // MeasuredValue is treated as a percentage: measured / M / 100 converts it
                        // back to a ratio to M. For example, with M = 0.8 and a measurement of 72,
                        // this gives 72 / 0.8 / 100 = 0.9, so z = (0.9^L − 1)/(L·S).
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE))) / 100),
                            (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) /
                            ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE)));
                    }


                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Female ratio median, also scaled to percent. The constant 0.028543
                        // before MSPLINE is specific to this equation.
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100;

                        // Female ratio LLN, with L = 7.032 − 1.197·ln age + LSPLINE. At age 40 (ln
                        // ≈ 3.689) this is about 2.616 plus LSPLINE.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE))) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)));

                        // measured / (M·100) equals the male form measured / M / 100, so both
                        // genders compare the same quotient.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100)),
                            (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)) - 1) /
                            ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV6 reuses the FVC coefficients, bands and L and S for both genders, so its predicted
        /// value, LLN and z-score follow the FVC equations.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV6(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The male median is the same expression as male FVC.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.1177 + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE)
                            * Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(PatientAge) + 0.0325 + SSPLINE))) / (0.9481 + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.1177 + MSPLINE))),
                            (0.9481 + LSPLINE)) - 1) / ((0.9481 + LSPLINE) * Math.Pow(
                                2.7183, (-2.2963 + 0.0718 * Math.Log(PatientAge) + 0.0325 + SSPLINE)));
                    }


                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV6(pParameter);

                    // The female FEV6 band and coefficients match female FVC.
                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.1516 + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(
                            2.7183, (-2.3549 + 0.1017 * Math.Log(PatientAge) + 0.0459 + SSPLINE))) / (0.8236 + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.1516 + MSPLINE))),
                            (0.8236 + LSPLINE)) - 1) / ((0.8236 + LSPLINE) * Math.Pow(
                                2.7183, (-2.3549 + 0.1017 * Math.Log(PatientAge) + 0.0459 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV6(pParameter);
                    break;
            }
        }


        /// <summary>
        /// FEV3 scales the FVC-equation median to 95%. For example, an FVC median of 4.0 gives a
        /// predicted FEV3 of 3.8.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The factor 95 / 100 is applied after Math.Pow, so it scales M itself,
                        // not its exponent.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.1177 + MSPLINE)) * 95 / 100;

                        // The LLN uses the FVC L and S around the already scaled median, so it is
                        // 95% of what the FVC LLN would be.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) *
                            Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(PatientAge) + 0.0325 + SSPLINE))) / (0.9481 + LSPLINE)));

                        // No z-score is computed for FEV3. zScoreValue is overwritten with 0 even
                        // when a measurement is present, unlike the other equations, which leave
                        // it alone for non-positive measurements.
                        pParameter.zScoreValue = 0;
                    }


                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The female FEV3 median is the female FVC median scaled the same way.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.1516 + MSPLINE)) * 95 / 100;

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE)
                            * Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(PatientAge) + 0.0459 + SSPLINE))) / (0.8236 + LSPLINE)));

                        // The female case also stores 0 as the z-score regardless of
                        // MeasuredValue.
                        pParameter.zScoreValue = 0;
                    }


                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV1/FEV6 reuses the FEV1/FVC ratio coefficients, percent scaling and age bands for both
        /// genders.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FEV6(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE)) * 100;

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)));

                        // Same percent-to-ratio conversion as FEV1_FVC: measured / M / 100.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE))) / 100),
                            (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE)));
                    }


                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FEV6(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100;

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE))) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)));

                        // The female form measured / (M·100) gives the same quotient as the male
                        // form.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100)),
                            (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)) - 1) /
                            ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FEV6(pParameter);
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

        /// <summary>
        /// FIVC reuses the FVC coefficients and age bands, so an inspiratory capacity gets the same
        /// median, LLN and z-score as FVC for the same patient inputs.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {

            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.1177 + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) *
                            Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(PatientAge) + 0.0325 + SSPLINE))) / (0.9481 + LSPLINE)));

                        // The z-score follows the FVC form, including the guard that skips
                        // non-positive measurements.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (
                            Math.Pow(
                            2.7183, (-11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.1177 + MSPLINE))),
                            (0.9481 + LSPLINE)) - 1) / ((0.9481 + LSPLINE) * Math.Pow(
                                2.7183, (-2.2963 + 0.0718 * Math.Log(PatientAge) + 0.0325 + SSPLINE)));

                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.1516 + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) *
                            Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(PatientAge) + 0.0459 + SSPLINE))) / (0.8236 + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (
                            Math.Pow(
                            2.7183, (-10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.1516 + MSPLINE))),
                            (0.8236 + LSPLINE)) - 1) / ((0.8236 + LSPLINE) * Math.Pow(
                                2.7183, (-2.3549 + 0.1017 * Math.Log(PatientAge) + 0.0459 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIV1 reuses the FEV1 coefficients and bands, including the age-dependent male L of
        /// 0.8866 + 0.085·ln age + LSPLINE.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIV1(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0881 + MSPLINE));

                        // Male FIV1 LLN: the age-dependent L appears both inside the log and as
                        // the divisor.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-2.3268 + 0.0798 * Math.Log(PatientAge) + 0.0327 + SSPLINE))) / (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0881 + MSPLINE))),
                            (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-2.3268 + 0.0798 * Math.Log(PatientAge) + 0.0327 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIV1(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIV1(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // The female FIV1 median matches the female FEV1 median.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.1208 + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.154 + LSPLINE)
                            * Math.Pow(2.7183, (-2.3765 + 0.0972 * Math.Log(PatientAge) + 0.0733 + SSPLINE))) / (1.154 + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.1208 + MSPLINE))),
                            (1.154 + LSPLINE)) - 1) / ((1.154 + LSPLINE) * Math.Pow(
                                2.7183, (-2.3765 + 0.0972 * Math.Log(PatientAge) + 0.0733 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FIV1(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIV1/FIVC uses the FEV1/FVC ratio coefficients and percent scaling for ages 3 to under
        /// 96.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE)) * 100;

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)));

                        // As in the other ratio methods, MeasuredValue is read as a percentage and
                        // divided by 100·M.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE))) / 100),
                            (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) /
                            ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE)));
                    }


                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100;

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE))) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100)),
                            (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)) - 1) /
                            ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PIF has no equation here. Both gender cases forward to the secondary provider.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PIF(pParameter);
                    break;
                case GenderCode.Female:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PIF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV1/VC reuses the FEV1/FVC ratio coefficients, bands and percent scaling for both
        /// genders.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_VC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE)) * 100;

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)));

                        // Same percent-to-ratio conversion as the other ratio methods before the L
                        // power is applied.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0283 + MSPLINE))) / 100),
                            (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) /
                            ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-2.9595 + 0.1156 * Math.Log(PatientAge) - 0.1414 + SSPLINE)));
                    }


                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_VC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_VC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(
                         2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100;

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)
                            * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE))) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(
                            (pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (0.5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.028543 + MSPLINE)) * 100)),
                            (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)) - 1) /
                            ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(
                                2.7183, (-3.2395 + 0.185 * Math.Log(PatientAge) - 0.15209 + SSPLINE)));
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV1_VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV3/FVC is not modelled by an equation. For ages 3 to under 96, a fixed 95 is stored as
        /// predicted and as LLN, and no z-score is written.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3_FVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Storing 95 first means the ethnic correction call on the next line
                        // receives pParameter with PredictedValue already set to 95.
                        pParameter.PredictedValue = 95;
                        // VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection receives the
                        // parameter and the patient, and its return value replaces the predicted
                        // value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // The LLN is set to a fixed 95 after the correction and is not passed
                        // through it, so it can differ from the corrected predicted value.
                        pParameter.LlnValue = 95;
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 3)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3_FVC(pParameter);

                    if (PatientAge >= 3 && PatientAge < 96)
                    {
                        // Female handling is identical to male: fixed 95, then the correction
                        // result.
                        pParameter.PredictedValue = 95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // As in the male case, the fixed LLN of 95 is stored after the correction
                        // call and is not passed through it.
                        pParameter.LlnValue = 95;
                    }

                    if (PatientAge >= 96 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.FEV3_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// EVC uses a different equation family from the log-age equations above. Its band is 5
        /// through 80 inclusive; ages under 5 and 81 through 99 are forwarded. Age enters linearly,
        /// and only MSPLINE is added; LSPLINE and SSPLINE are not used.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.EVC(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Median M = 2.7183^(−10.134371 + 2.30798·ln height − 0.003532·age +
                        // MSPLINE). With height and MSPLINE fixed, M shrinks slightly with each
                        // year of age.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE));

                        // L is fixed at 0.8611, and 1.4165095 is 1.645 × 0.8611 folded into one
                        // constant. S = 2.7183^(−2.1367411 + 0.0009367·age). At age 40, S ≈
                        // e^−2.0993 ≈ 0.1225, so the log term is ln(1 − 0.1735)/0.8611 ≈ −0.2215
                        // and the LLN ≈ 0.80·M.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611));

                        // z = ((x/M)^0.8611 − 1)/(0.8611·S), with the same M and S as the two
                        // lines above. Non-positive measurements leave zScoreValue as it was.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE))), 0.8611) - 1) / (
                            0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                    }

                    // The fallback starts above 80, because 80 itself is inside the computed band.
                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.EVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.EVC(pParameter);

                    // The female EVC band is also 5 through 80 inclusive.
                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE));

                        // The female L is fixed at 1.038, and 1.70751 is 1.645 × 1.038.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038));

                        // The female EVC z-score uses L = 1.038 with the same linear-age M as the
                        // predicted line.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE))), 1.038) - 1) / (
                            1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.EVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// IVC uses exactly the EVC coefficients, bands and fixed L values for both genders.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IVC(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611));

                        // The IVC z-score is the same expression as in EVC.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE))), 0.8611) - 1) / (
                            0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IVC(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE))), 1.038) - 1) / (
                            1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// IC uses the linear-age family with fixed L (1.146 male, 0.9726 female). Here the
        /// 1.645·L·S product is written out rather than folded into one constant.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IC(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE));

                        // LLN = exp(ln M + ln(1 − 1.645·1.146·S)/1.146), where S =
                        // 2.7183^(−1.856546 + 0.002008·age).
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.146 * Math.Pow(2.7183, -1.856546 + 0.002008 * PatientAge))) / 1.146));

                        // The male IC z-score uses L = 1.146 and the same S exponent as the LLN
                        // line.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE))), 1.146) - 1) / (
                            1.146 * Math.Pow(2.718, -1.856546 + 0.002008 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IC(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // The female IC median has an almost flat age slope (−0.0002484 per year).
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE));

                        // Female IC LLN, with L = 0.9726 and S = 2.7183^(−1.775276 +
                        // 0.002673·age).
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9726 * Math.Pow(2.7183, -1.775276 + 0.002673 * PatientAge))) / 0.9726));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE))), 0.9726) - 1) / (
                            0.9726 * Math.Pow(2.718, -1.775276 + 0.002673 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.IC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// VC uses exactly the EVC and IVC coefficients, bands and fixed L values for both genders.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.VC(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE));

                        // Same folded constant as EVC: 1.4165095 = 1.645 × 0.8611.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165094999999999 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE))), 0.8611) - 1) / (
                            0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.VC(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.VC(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE));

                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE))), 1.038) - 1) / (
                            1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// ERV uses the linear-age family with small fixed L values (0.5517 male, 0.5326 female)
        /// and an S that grows noticeably with age, so its LLN sits far below the median.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.ERV(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // The male ERV median has a large height exponent (3.478116) and a large
                        // negative constant (−17.32865).
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE));

                        // Example at age 50: S ≈ e^(−1.307616 + 0.45885) ≈ 0.428. Then
                        // 1.645·0.5517·0.428 ≈ 0.388, and ln(0.612)/0.5517 ≈ −0.891, so the LLN ≈
                        // 0.41·M.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5517 * Math.Pow(2.7183, -1.307616 + 0.009177 * PatientAge))) / 0.5517));

                        // The male ERV z-score divides by 0.5517·S, with S growing with age as in
                        // the LLN line.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE))), 0.5517) - 1) / (
                            0.5517 * Math.Pow(2.718, -1.307616 + 0.009177 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.ERV(pParameter);
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 5)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.ERV(pParameter);

                    if (PatientAge >= 5 && PatientAge <= 80)
                    {
                        // Female ERV median, with height exponent 2.871446 and slope −0.009573 per
                        // year of age.
                        pParameter.PredictedValue = Math.Pow(
                            2.7183, (-14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE));

                        // Female ERV LLN, with L = 0.5326 and S = 2.7183^(−1.54992 + 0.01409·age).
                        // At age 80, S ≈ 0.655 and 1.645·L·S ≈ 0.574, so the log argument stays
                        // positive.
                        pParameter.LlnValue = Math.Pow(
                            2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5326 * Math.Pow(2.7183, -1.54992 + 0.01409 * PatientAge))) / 0.5326));

                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(
                                2.7183, (-14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE))), 0.5326) - 1) / (
                            0.5326 * Math.Pow(2.718, -1.54992 + 0.01409 * PatientAge));
                    }

                    if (PatientAge > 80 && PatientAge <= 99)
                        if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.ERV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// MVV has no equation here and is forwarded for both genders.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.MVV(pParameter);
                    break;
                case GenderCode.Female:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PEF60 is forwarded for both genders.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PEF60(pParameter);
                    break;
                case GenderCode.Female:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PEF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PIF60 is forwarded for both genders.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PIF60(pParameter);
                    break;
                case GenderCode.Female:
                    if (SecondaryPredictedProvider != null) SecondaryPredictedProvider.PIF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Estimates a whole-number age from the measured FEV1 passed in, for genders Male and
        /// Female with ages 25 through 95. The estimate is stored in MeasuredValue and the
        /// patient's whole age in PredictedValue, so the two can be compared.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // The equation stays empty outside the age window and for other genders. In those
            // cases it is never passed to the calculator and MeasuredValue is not assigned by the
            // switch.
            var equation = "";
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Age is truncated to an int before the test, so any age from 25 up to just
                    // under 96 qualifies. For example, 95.9 becomes 95 and passes.
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 95)
                    {
                        // The numbers are formatted with InvariantCulture so the text always uses
                        // '.' as the decimal separator whatever the machine's culture.
                        // ln(fev1MeasuredValue) is embedded directly, so a zero or negative FEV1
                        // puts a non-finite value into the text. The literal ageVALUE is left in
                        // the string for Calculate.CalculateELAGLI. The constants 10.342 and
                        // 2.2196 and the divisor 0.0574 are those of the male FEV1 median above.
                        equation = "(" + Math.Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 10.342  - 2.2196 * " + Math.Log(Patient.Height).ToString(CultureInfo.InvariantCulture) +
                " - (0.3901 - 1.0579 * (ageVALUE / 100) + 1.4743 * (ageVALUE / 100)* (ageVALUE / 100)- 2.1007 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)" +
                " - 0.1215 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) + 0.8873 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)))/ 0.0574";


                        // Math.Round with 0 digits uses round-half-to-even, so 42.5 becomes 42 and
                        // 43.5 becomes 44.
                        pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(equation), 0);
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 95)
                    {
                        // The female string uses the female FEV1 constants 9.6987 and 2.1211 with
                        // a negative divisor (−0.0270), which matches the female FEV1 log-age
                        // coefficient. The polynomial in ageVALUE/100 is different from the male
                        // one.
                        equation = "(" + Math.Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 9.6987 - 2.1211 *" + Math.Log(Patient.Height).ToString(CultureInfo.InvariantCulture) +
                    "- (0.05520 + 1.60290 * (ageVALUE / 100) - 6.48449 * (ageVALUE / 100)*(ageVALUE / 100)" +
                    " + 10.27228 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) - 9.86298 * (ageVALUE / 100)*(ageVALUE/ 100)*(ageVALUE / 100)*(ageVALUE / 100)" +
                    " + 3.88024 *(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100))) / -0.0270";


                        // Same rounding as the male case: half-to-even, to a whole number.
                        pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(equation), 0);
                    }
                    break;
            }


            // Zero is treated as "no estimate" and skips the clamp. The clamp runs after the
            // switch for any gender and age, on whatever MeasuredValue holds at that point.
            if (pParameter.MeasuredValue != 0)
            {
                // The estimate is never allowed below the actual age. For example, 40 for a
                // 52-year-old becomes 52, while 60 stays 60.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // The estimate is capped at 95, matching the top of the age window. For example,
                // 103 becomes 95. Because this step runs second, a patient older than 95 ends up
                // with 95 even after the step above.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }

            // Written on every call, including when no estimate was made. The value is the
            // truncated age, so 52.7 is stored as 52.
            pParameter.PredictedValue = (int)PatientAge;
        }

        #endregion
    }
}
