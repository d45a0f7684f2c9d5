/*
 * Computes reference values for spirometry and lung-volume parameters from GLI-style equations
 * chosen by sex and age. Each method writes PredictedValue, LlnValue and, where a positive
 * measurement exists, zScoreValue into the ParameterSpiro it receives. Most methods switch on
 * Patient.Gender and then test PatientAge against disjoint bands: inside the middle band they
 * evaluate an LMS-form equation with the base-class MSPLINE, LSPLINE and SSPLINE terms, and in the
 * outer bands they pass the same ParameterSpiro to SecondaryPredictedProvider, if one was given,
 * which writes its results in place. Patient, PatientAge and the spline terms come from
 * Base.BaseGLIPredicted and are only read here. ELA works the other way, turning a measured FEV1
 * into an age estimate.
 */
using System;
using System.Globalization;
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Holds no fields of its own; every value it reads (Patient, PatientAge, the spline terms,
    /// SecondaryPredictedProvider) is reached through base-class members.
    /// </summary>
    internal class GLI_North_East_Asia : Base.BaseGLIPredicted
    {


        /// <summary>
        /// Passes all three arguments straight to the base constructor and adds nothing.
        /// secondaryPredictedProvider may be null, and every delegation below checks for that
        /// before calling it; when it is null, the parameter is left untouched.
        /// </summary>
        internal GLI_North_East_Asia(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) :
            base(patient, predictedReferenceDate, secondaryPredictedProvider)
        { }


        /// <summary>
        /// FVC  = (e^ -11.2281 + 2.4135 * LnH + 0.0865 * LnA - 0.0405)
        /// MFVC = FVC * (e^ (LnA -2.2963 + 0.0718 * LnA - 0.46 ))((0.9481- 1) * FVC
        /// FVClln=((FVC * (e ^ (LnA - 2.2963 + 0.0718 * LnA - 0.46))) ) ^ ((0.9481 - 1) - (1.645x(0.9481) * (e ^ (LnA - 2.2963 + 0.0718 * LnA - 0.46 )))(0.9481) / (0.9481)
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Sex selects the coefficient set. A gender that is neither Male nor Female falls to
            // the default branch, so none of PredictedValue, LlnValue or zScoreValue is written
            // and the caller keeps whatever values the parameter already had.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // The three age tests are separate ifs rather than else-ifs, but the bands
                        // [0,3), [3,96) and [96,99] do not overlap, so at most one runs. An age
                        // below 0 or above 99 matches none of them and leaves the parameter as it
                        // was.
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            // The same ParameterSpiro instance is forwarded, so the secondary
                            // provider's FVC writes its own predicted, LLN and z values into it.
                            // When no secondary provider was supplied, a patient under 3 gets no
                            // FVC reference values at all.
                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FVC(pParameter);

                            #endregion

                        }                         


                        // Only this band uses the equations below. Worked example: a male with
                        // Patient.Height 175 and PatientAge 40, with MSPLINE, LSPLINE and SSPLINE
                        // taken as 0, gives ln 175 ≈ 5.1648 and ln 40 ≈ 3.6889. The next three
                        // lines turn these into a predicted value near 4.55, an LLN near 3.93 and,
                        // for a measured 4.0, a z-score near -1.47.
                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // Math.Pow with base 2.7183 serves as an exponential using an
                            // approximation of e. For the example the exponent is -11.2281 +
                            // 2.4135·5.1648 + 0.0865·3.6889 - 0.0405 ≈ 1.516, giving about 4.55.
                            pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.0405 + MSPLINE);
                            // Written as exp(ln M + ln(1 - 1.645·L·S) / L), which equals M·(1 -
                            // 1.645·L·S)^(1/L), the point at z = -1.645 on the same curve.
                            // Example: S = e^(-2.2963 + 0.0718·3.6889 - 0.46) ≈ 0.0828, so 1 -
                            // 1.645·0.9481·0.0828 ≈ 0.871. Its log, -0.138, divided by 0.9481
                            // gives -0.146, and 4.55·e^-0.146 ≈ 3.93. This line reads
                            // PredictedValue back, so it must stay after the line above. If
                            // 1.645·L·S reaches 1, Math.Log yields -Infinity (LLN becomes 0), and
                            // beyond 1 it yields NaN.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) - 0.46 + SSPLINE)) / (0.9481 + LSPLINE));

                            // zScoreValue is set only for a positive measurement; zero or a
                            // negative value leaves any earlier z-score in place while predicted
                            // and LLN are still refreshed. M is recomputed inline rather than read
                            // from PredictedValue, so an edit to the predicted equation has to be
                            // repeated in the z-score line. Example: 4.0 / 4.55 ≈ 0.879; raised to
                            // 0.9481 it is ≈ 0.885; minus 1 gives -0.115; divided by 0.9481·0.0828
                            // ≈ 0.0785, that is about -1.47.
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.9481, M = e^ -11.2281 + 2.4135xln(H) + 0.0865xln(A) - 0.0405, S = e^ -2.2963 + 0.0718xln(A) - 0.46)
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.0405 + MSPLINE), 0.9481 + LSPLINE)) - 1) / ((0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) - 0.46 + SSPLINE));
                        }


                        // Upper band for the oldest patients. Ages above 99 fall through every
                        // test and receive values neither from this provider nor from the
                        // secondary one.
                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FVC(pParameter);

                            #endregion

                        }
                    }
                    break;
                // Same band layout as the male branch with female coefficients; only the [3,96)
                // band differs.
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FVC(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // Female example with Height 160 and age 40, splines taken as 0:
                            // -10.403 + 2.2633·5.0752 + 0.0234·3.6889 - 0.0262 ≈ 1.144, so
                            // PredictedValue ≈ 3.14. The age coefficient is much smaller than the
                            // male one, so this term moves the female prediction less with age.
                            pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.0262 + MSPLINE);
                            // Same example: S = e^(-2.3549 + 0.1017·3.6889 - 0.1809) ≈ 0.115 and L
                            // = 0.8236, so 1 - 1.645·0.8236·0.115 ≈ 0.844. The log of that is
                            // -0.170, divided by 0.8236 it gives -0.206, and 3.14·e^-0.206 ≈ 2.55.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) - 0.1809 + SSPLINE)) / (0.8236 + LSPLINE));

                            // A measurement equal to the predicted value makes the ratio 1, so the
                            // numerator is 0 and z is 0 whatever L and S are. A measurement equal
                            // to LlnValue gives z ≈ -1.645, because both lines use the same L, S
                            // and M.
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.8236, M = e^  -10.403 + 2.2633xln(H) + 0.0234xln(A) - 0.0262, S = e^ -2.3549 + 0.1017xln(A) - 0.1809)
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.0262 + MSPLINE), 0.8236 + LSPLINE)) - 1) / ((0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) - 0.1809 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// FEV1 = (e^ -10.342 + 2.2196 * LnH + 0.0574 * LnA - 0.0351 + MSPLINE)
        /// MFEV1 = FEV1 * (e^(LnA - 2.3268 + 0.0798 * LnA - 0.3973 ))^((0.8866 + 0.085 * LnA + LSPLINE)-1)
        /// FEV1lln=((FEV1 * (e ^ (LnA - 2.3268 + 0.0798 * LnA - 0.3973))) ) ^ ((0.8866 + 0.085 * LnA + LSPLINE) - (1.645x(0.8866 + 0.085 * LnA + LSPLINE) * (e ^ (LnA - 2.3268 + 0.0798 * LnA - 0.3973 )))(0.8866 + 0.085 * LnA + LSPLINE)) / (0.8866 + 0.085 * LnA + LSPLINE)
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            // FEV1 uses the same sex switch and the same three age bands as FVC; only the
            // coefficients in the [3,96) band differ.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1(pParameter);

                            #endregion

                        }

                        // Worked numbers in the next lines use a male of Height 175 and age 40,
                        // with all spline terms at 0.
                        if (PatientAge >= 3 && PatientAge < 96)
                        {




                            // Exponent -10.342 + 2.2196·5.1648 + 0.0574·3.6889 - 0.0351 ≈ 1.298,
                            // so PredictedValue ≈ 3.66 for the example.
                            pParameter.PredictedValue = Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0351 + MSPLINE);
                            // Unlike FVC, the male FEV1 L depends on age: 0.8866 + 0.085·ln A,
                            // which is about 1.200 at 40 and about 0.980 at 3. The same
                            // age-dependent L appears in the divisor of the log term here and
                            // twice in the z-score below, and all copies have to change together.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7180, -2.3268 + 0.0798 * Math.Log(PatientAge) - 0.3973 + SSPLINE)) / (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE));
                            // Skipped when there is no positive measurement. The divisor L·S uses
                            // the age-dependent L, so the scale of the z-score also shifts with
                            // age.
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.8866 + 0.085 * LnA + LSPLINE, M = FEV1 predicted, S = e^ -2.3268 + 0.0798 *  LnA - 0.3973 
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0351 + MSPLINE), 0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.3268 + 0.0798 * Math.Log(PatientAge) - 0.3973 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1(pParameter);

                            #endregion

                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // Female example, Height 160 and age 40, splines 0: -9.6987 +
                            // 2.1211·5.0752 - 0.027·3.6889 - 0.0149 ≈ 0.952, giving about 2.59.
                            // The age term is negative here, so it lowers the prediction as age
                            // rises; in the male branch it raises it.
                            pParameter.PredictedValue = Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.0149 + MSPLINE);
                            // The female FEV1 L is the constant 1.154 plus LSPLINE, not
                            // age-dependent like the male one. At age 40, S = e^(-2.3765 +
                            // 0.0972·3.6889 - 0.0109) ≈ 0.1315, so 1 - 1.645·1.154·0.1315 ≈ 0.750
                            // and LLN ≈ 2.59·0.750^(1/1.154) ≈ 2.02.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) - 0.0109 + SSPLINE)) / (1.154 + LSPLINE));
                            // For a measured 2.3: 2.3 / 2.59 ≈ 0.888; to the power 1.154 it is ≈
                            // 0.872; minus 1 gives -0.128; divided by 1.154·0.1315 ≈ 0.152, that
                            // is about -0.84.
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 1.15400, M = FEV1 predicted, S = e^-2.3765 + 0.0972 *  LnA - 0.0109 
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.0149 + MSPLINE), 1.154 + LSPLINE)) - 1) / ((1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) - 0.0109 + SSPLINE));

                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1(pParameter);

                            #endregion

                        }


                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// PEF has no equations of its own here. For Male and Female, at any age, the work goes to
        /// SecondaryPredictedProvider. This switch has no default, so any other gender value is
        /// simply ignored, with the same outcome as the default branches elsewhere.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        #region Call Secondary Predicted Provider

                        // Without a secondary provider, PEF gets no reference values from this
                        // class.
                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PEF(pParameter);

                        #endregion
                    }
                    break;
                case GenderCode.Female:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PEF(pParameter);

                        #endregion
                    }
                    break;
            }

        }




        /// <summary>
        /// FLOW75 = Predicted FEF75 = e -9.1978 + 2.1023 × ln (height) − 0.3656 × ln (age)  + 0.1142
        /// MFEF75 = FEF75 × (e^(LnA −1.5769 +0.1959 *LnA − 0.2037)^((0.6289 − 0.1342 * ln(Age)) − 1)
        /// FEF75lln=((FEF75 * (e ^ (LnA − 1.5769 + 0.1959 * LnA − 0.2037))) ^ ((0.6289 − 0.1342 * ln(Age)) − (1.645x(0.6289 − 0.1342 * ln(Age))+ (LSPLINE)) * (e ^ (LnA − 1.5769 + 0.1959 * LnA − 0.2037 )))(0.6289 − 0.1342 * ln(Age)) / (0.6289 − 0.1342 * ln(Age))
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            // FEF75 ends its own-equation band at 91 rather than 96, so patients aged 91 to 99 are
            // sent to the secondary provider while FVC and FEV1 are still computed here up to 95.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF75(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 91)
                        {
                            // Male example, Height 175 and age 40, splines 0: -9.1978 +
                            // 2.1023·5.1648 - 0.3656·3.6889 + 0.1142 ≈ 0.426, so PredictedValue ≈
                            // 1.53. The large negative age coefficient makes this prediction fall
                            // noticeably with age.
                            pParameter.PredictedValue = Math.Pow(2.7183, -9.1978 + 2.1023 * Math.Log(Patient.Height) - 0.3656 * Math.Log(PatientAge) + 0.1142 + MSPLINE);
                            // L = 0.6289 - 0.1342·ln A shrinks with age: about 0.134 at 40 and
                            // about 0.024 just below 91. With LSPLINE at 0 it stays positive
                            // across the whole band, so the division by L does not meet zero here.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -1.5769 + 0.1959 * Math.Log(PatientAge) - 0.2037 + SSPLINE)) / (0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.6289 - 0.1342 * ln(Age), M = flow75 predicted, S = e^ -1.5769 + 0.1959 * LnA - 0.2037
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.1978 + 2.1023 * Math.Log(Patient.Height) - 0.3656 * Math.Log(PatientAge) + 0.1142 + MSPLINE), 0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.6289 - 0.1342 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -1.5769 + 0.1959 * Math.Log(PatientAge) - 0.2037 + SSPLINE));
                        }

                        // From 91 through 99 FEF75 comes entirely from the secondary provider.
                        if (PatientAge >= 91 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF75(pParameter);

                            #endregion

                        }

                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF75(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 91)
                        {
                            // Female example, Height 160 and age 40, splines 0: -8.2711 +
                            // 2.0092·5.0752 - 0.5252·3.6889 + 0.0496 ≈ 0.038, so PredictedValue ≈
                            // 1.04.
                            pParameter.PredictedValue = Math.Pow(2.7183, -8.2711 + 2.0092 * Math.Log(Patient.Height) - 0.5252 * Math.Log(PatientAge) + 0.0496 + MSPLINE);
                            // The female L is 0.7088 - 0.1462·ln A, about 0.170 at 40. S here is
                            // e^(4.1543 - 1.8154·ln A - 0.15147), whose exponent falls steeply
                            // with age: about -2.69 at 40, giving S ≈ 0.068.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, 4.1543 - 1.8154 * Math.Log(PatientAge) - 0.15147 + SSPLINE)) / (0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.7088 - 0.1462 * ln(Age), M = flow75 predicted, S = e^ 4.1543 - 1.8154 * LnA - 0.15147
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -8.2711 + 2.0092 * Math.Log(Patient.Height) - 0.5252 * Math.Log(PatientAge) + 0.0496 + MSPLINE), 0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.7088 - 0.1462 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, 4.1543 - 1.8154 * Math.Log(PatientAge) - 0.15147 + SSPLINE));
                        }

                        if (PatientAge >= 91 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF75(pParameter);

                            #endregion

                        }

                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// FEF2575 = Predicted FEF25-75% = e -6.9189 + (1.6895 × ln(height)) – (0.1425 × ln(age)) − 0.03274+ (MSPLINE)
        /// MFEF2575 = FEF2575 × (e^(LnA −2.1034 + (0.2463 *LnA) − 0.1413)^((0.4986) − 1)
        /// FEF2575lln=((FEF2575 * (e ^ (LnA − 2.1034 + (0.2463 * LnA) − 0.1413))) ^ ((0.4986) − (1.645x(0.4986)+ (LSPLINE)) * (e ^ (LnA − 2.1034 + (0.2463 * LnA) − 0.1413 )))(0.4986) / (0.4986)
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            // Same band layout as FEF75, with the own-equation band ending before 91.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF2575(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 91)
                        {
                            // Male example, Height 175 and age 40, splines 0: -6.9189 +
                            // 1.6895·5.1648 - 0.1425·3.6889 - 0.03274 ≈ 1.249, so PredictedValue ≈
                            // 3.49.
                            pParameter.PredictedValue = Math.Pow(2.7183, -6.9189 + 1.6895 * Math.Log(Patient.Height) - 0.1425 * Math.Log(PatientAge) - 0.03274 + MSPLINE);
                            // The male L is the constant 0.4986 plus LSPLINE. At age 40, S =
                            // e^(-2.1034 + 0.2463·3.6889 - 0.1413) ≈ 0.263, so 1 -
                            // 1.645·0.4986·0.263 ≈ 0.784 and LLN ≈ 3.49·0.784^(1/0.4986) ≈ 2.14.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.4986 + LSPLINE) * Math.Pow(2.7183, -2.1034 + 0.2463 * Math.Log(PatientAge) - 0.1413 + SSPLINE)) / (0.4986 + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.4986, M = FEF25'-75 predicted, S = e^ -2.1034 + (0.2463 * LnA)- 0.1413
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -6.9189 + 1.6895 * Math.Log(Patient.Height) - 0.1425 * Math.Log(PatientAge) - 0.03274 + MSPLINE), 0.4986 + LSPLINE)) - 1) / ((0.4986 + LSPLINE) * Math.Pow(2.7183, -2.1034 + 0.2463 * Math.Log(PatientAge) - 0.1413 + SSPLINE));
                        }

                        if (PatientAge >= 91 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF2575(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF2575(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 91)
                        {
                            // Female example, Height 160 and age 40: -5.1682 + 1.4066·5.0752 -
                            // 0.2618·3.6889 - 0.07988 ≈ 0.925, so PredictedValue ≈ 2.52.
                            pParameter.PredictedValue = Math.Pow(2.7183, -5.1682 + 1.4066 * Math.Log(Patient.Height) - 0.2618 * Math.Log(PatientAge) - 0.07988 + MSPLINE);
                            // Here L varies with age, 1.2172 - 0.1781·ln A, about 0.560 at 40,
                            // whereas the male branch keeps it constant. The same expression is
                            // repeated twice in the z-score line below.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.2968 + 0.2847 * Math.Log(PatientAge) - 0.01141 + SSPLINE)) / (1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 1.2172 - 0.1781 * LnA, M = FEF25'-75 predicted, S = e^ -2.2968 + (0.2847 * LnA)- 0.01141
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -5.1682 + 1.4066 * Math.Log(Patient.Height) - 0.2618 * Math.Log(PatientAge) - 0.07988 + MSPLINE), 1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((1.2172 - 0.1781 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.2968 + 0.2847 * Math.Log(PatientAge) - 0.01141 + SSPLINE));
                        }

                        if (PatientAge >= 91 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEF2575(pParameter);

                            #endregion

                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// FET is delegated unconditionally, with no sex switch and no age band, so the secondary
        /// provider alone decides its values. When that provider is null, FET gets nothing.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            #region Call Secondary Predicted Provider

            if (SecondaryPredictedProvider != null)
                SecondaryPredictedProvider.FET(pParameter);

            #endregion

        }




        /// <summary>
        /// FEV1p = FEV1/FVC.
        /// ((100 * (e^(0.7403 - 0.1595 * LnH – 0.0366 * LnA + 0.0055 + MSPLINE)))^(((4.7101 - 0.6774 * LnA)))-1 / ((4.7101 - 0.6774 * LnA))(e ^ ( LnA - 2.9595 + 0.1156 * LnA - 0.2227)
        /// O = FEV1p predicted
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            // This is a ratio parameter whose predicted value is produced as a percentage; the age
            // bands match those of FVC and FEV1.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // The exponential yields the ratio as a fraction, and * 100 turns it
                            // into a percentage. Male example, Height 175 and age 40, splines 0:
                            // 0.7403 - 0.1595·5.1648 - 0.0366·3.6889 + 0.0055 ≈ -0.213; e^-0.213 ≈
                            // 0.808, so PredictedValue ≈ 80.8.
                            pParameter.PredictedValue = Math.Pow(2.7183, .7403 - .1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) * 100;
                            // Because LLN = M·(1 - 1.645·L·S)^(1/L), starting from the
                            // percentage-scaled predicted value gives an LLN on the same
                            // percentage scale. L = 4.7101 - 0.6774·ln A is about 2.211 at 40, and
                            // S = e^(-2.9595 + 0.1156·3.6889 - 0.2227) ≈ 0.0636, giving an LLN of
                            // about 71.8.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));

                            // Dividing the measurement by the fractional M and then by 100 is the
                            // same as dividing by the percentage predicted. MeasuredValue
                            // therefore has to be on the percentage scale: a measured 80.8 gives a
                            // ratio of 1 and z = 0.
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 4.7101 - 0.6774 * LnA, M = FEV1p predicted, S = = e^ -2.9595 + 0.1156 * LnA - 0.2227
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, .7403 - .1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // Female example, Height 160 and age 40, splines 0: 0.5506 -
                            // 0.1078·5.0752 - 0.0544·3.6889 + 0.00882 ≈ -0.188, so PredictedValue
                            // ≈ 82.8.
                            pParameter.PredictedValue = Math.Pow(2.7183, .5506 - .1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100;
                            // L = 7.032 - 1.197·ln A is about 2.616 at 40 and about 1.58 at 95, so
                            // this power term weakens with age. S = e^(-3.2395 + 0.185·3.6889 -
                            // 0.16403) ≈ 0.066 at 40.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) - 0.16403 + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));

                            // Here M is multiplied by 100 inside parentheses before dividing,
                            // which gives the same ratio as the two successive divisions in the
                            // male branch. Example: a measured 75 gives 75 / 82.8 ≈ 0.906; to the
                            // power 2.616 it is ≈ 0.771; minus 1 gives -0.229; divided by
                            // 2.616·0.066 ≈ 0.172, that is about -1.33.
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 7.0320 - 1.1970 * LnA, M = FEV1p predicted, S = = e^ -3.2395 + 0.1850 * LnA - 0.16403
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, .5506 - .1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100), 7.0320 - 1.1970 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((7.0320 - 1.1970 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.1850 * Math.Log(PatientAge) - 0.16403 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// FEV6 = FVC equation
        /// LLN = (e^ { LnY + ln(1 – (1.645 * (SCEAT+LSPLINE) * (e(Ln(Ap) – 2.2963 + (0.0718 * Ln((Ap))) – 0.46))))/(SCEAT+LSPLINE))
        /// Y = e^ (-11.2281 + (2.4135 * LnH) + (0.0865 * LnA) – 0.0405 + MSPLINE))
        /// Ap = patient age
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            // FEV6 reuses the FVC coefficients unchanged for both sexes, so for the same patient
            // FEV6 and FVC get identical predicted and LLN values, and identical z-scores when the
            // measurements are equal.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV6(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // A male of Height 175 and age 40 therefore gets the same ≈ 4.55
                            // predicted FEV6 as FVC; keeping the two equal means editing both
                            // methods together.
                            pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.0405 + MSPLINE);
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) - 0.46 + SSPLINE)) / (0.9481 + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.9481, M = FEV6 predicted, S = e^ -2.2963 + 0.0718 * LnA - 0.460
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.0405 + MSPLINE), 0.9481 + LSPLINE)) - 1) / ((0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) - 0.46 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV6(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV6(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.0262 + MSPLINE);
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) - 0.1809 + SSPLINE)) / (0.8236 + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.8236, M = FEV6 predicted, S = e^-2.3549 + 0.1017 * LnA - 0.1809
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.0262 + MSPLINE), 0.8236 + LSPLINE)) - 1) / ((0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) - 0.1809 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV6(pParameter);

                            #endregion

                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Predicted = 95% of FVC predicted
        /// LLN = 95% of FVC lower limit.
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            // FEV3 is derived from the FVC equations: its predicted value is 95% of the FVC
            // prediction, and no z-score is computed from the measurement.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // * 95 / 100 is evaluated left to right on a double, so the FVC value
                            // is scaled by 0.95. The male example's 4.55 becomes about 4.33.
                            pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.0405 + MSPLINE) * 95 / 100;
                            // The LLN formula scales linearly with the value it starts from, so
                            // this LLN is 0.95 times the FVC LLN, about 3.74 in the example.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) - 0.46 + SSPLINE)) / (0.9481 + LSPLINE));
                            // zScoreValue is set to 0 in this band even when a measurement exists,
                            // overwriting any earlier value.
                            pParameter.zScoreValue = 0;
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3(pParameter);

                            #endregion

                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // The female coefficients match the female FVC ones. For Height 160
                            // and age 40, the predicted value is 0.95·3.14 ≈ 2.98 and the LLN is
                            // 0.95·2.55 ≈ 2.43.
                            pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.0262 + MSPLINE) * 95 / 100;
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) - 0.1809 + SSPLINE)) / (0.8236 + LSPLINE));
                            pParameter.zScoreValue = 0;
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3(pParameter);

                            #endregion

                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// FEV1pFEV6 = FEV1/FEV6.
        /// O = e^(0.55060 - 0.1078 * LnH - 0.0544 * LnA + 0.00882) - (7.032 - 1.197 * LnA + LSPLINE) - 1(7.032 - 1.197 * LnA + LSPLINE) (e ^ (LnA - 3.2395 + 0.185 * LnA - 0.16403)) 
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            // Predicted, LLN and z-score for this ratio use exactly the FEV1_FVC coefficients, so
            // the same percentage scale applies; a male of Height 175 and age 40 is again
            // predicted ≈ 80.8.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FEV6(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, .7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) * 100;
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = (4.7101 - 0.6774 * LnA), M = FEV1pFEV6 predicted, S = e^(-2.9595 + 0.1156 * LnA - 0.2227)
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, .7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FEV6(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FEV6(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, .5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100;
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) - 0.16403 + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 7.0320 - 1.1970 * LnA, M = FEV1pFEV6 predicted, S = ((e^(-3.2395 + 0.185 * LnA - 0.16403)
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, .5506 - 0.1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100), 7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) - 0.16403 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_FEV6(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// No equations and no delegation: every branch is empty, so FEF25 values are never written
        /// by this provider, not even through the secondary one.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
      
                    }
                    break;
                case GenderCode.Female:
                    {

                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Empty like FEF25, so FEF50 is left exactly as the caller passed it.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {

                    }
                    break;
                case GenderCode.Female:
                    {

                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// FIVC = e(-11.2281 + 2.4135 * LnH + 0.0865 * LnA - 0.0405 + MSPLINE)
        /// LLN = FIVC = FVC * (e((SSPLINE) * z / (SCALE)))
        /// O = LLN = e^(LnO + ln(1 – (1.645 * (SCALE+LSPLINE) * Y)))/(SCALE+LSPLINE))
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            // FIVC reuses the FVC coefficients for both sexes, within the same [3,96) band.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.0405 + MSPLINE);
                            // The extra parentheses around the log term do not change the
                            // evaluation, because division already binds before addition; the
                            // result equals the FVC LLN.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + (Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) - 0.46 + SSPLINE)) / (0.9481 + LSPLINE)));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.9481, M = FIVC predicted, S = e^-2.2963 + 0.0718 * LnA - 0.460
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -11.2281 + 2.4135 * Math.Log(Patient.Height) + 0.0865 * Math.Log(PatientAge) - 0.0405 + MSPLINE), 0.9481 + LSPLINE)) - 1) / ((0.9481 + LSPLINE) * Math.Pow(2.7183, -2.2963 + 0.0718 * Math.Log(PatientAge) - 0.46 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.0262 + MSPLINE);
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) - 0.1809 + SSPLINE)) / (0.8236 + LSPLINE));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.8236, M = FIVC predicted, S = e^-2.3549 + 0.1017 * LnA - 0.1809
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.403 + 2.2633 * Math.Log(Patient.Height) + 0.0234 * Math.Log(PatientAge) - 0.0262 + MSPLINE), 0.8236 + LSPLINE)) - 1) / ((0.8236 + LSPLINE) * Math.Pow(2.7183, -2.3549 + 0.1017 * Math.Log(PatientAge) - 0.1809 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// FIV1 = e^(-10.342 + 2.2196 * LnH + 0.0574 * LnA + MSPLINE - 0.0351)
        /// LLN = ( (SVCALD * (e (SSPLINE  LnA - 2.3268 + 0.0798 * LnA - 0.3973)) ) ^ ( 0.8866 + 0.085 * LnA + LSPLINE - 1.645 * (0.8866 + 0.085 * LnA + LSPLINE) * (e (LnA - 2.3268 + 0.0798 * LnA -0.3973 )))  (0.8866 + 0.085 * LnA + LSPLINE ) / (0.8866 + 0.085 * LnA + LSPLINE)
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            // FIV1 reuses the FEV1 coefficients, including the age-dependent male L, with the
            // usual three age bands.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0351 + MSPLINE);
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.3268 + 0.0798 * Math.Log(PatientAge) - 0.3973 + SSPLINE)) / (0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 0.8866 + 0.085 * LnA + LSPLINE, M = FIV1 predicted, S = e^(-2.3268  + 0.0798 * LnA - 0.3973)
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.342 + 2.2196 * Math.Log(Patient.Height) + 0.0574 * Math.Log(PatientAge) - 0.0351 + MSPLINE), 0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((0.8866 + 0.085 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.3268 + 0.0798 * Math.Log(PatientAge) - 0.3973 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.0149 + MSPLINE);
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) - 0.0109 + SSPLINE)) / (1.154 + LSPLINE));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 1.15400, M = FIV1 predicted, S = e^-2.3765 + 0.0972 * LnA - 0.0109
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.6987 + 2.1211 * Math.Log(Patient.Height) - 0.027 * Math.Log(PatientAge) - 0.0149 + MSPLINE), 1.154 + LSPLINE)) - 1) / ((1.154 + LSPLINE) * Math.Pow(2.7183, -2.3765 + 0.0972 * Math.Log(PatientAge) - 0.0109 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// FEV1pFIVC = FIV1/FIVC
        /// O = 100 * EXP(G49) – (4.7101-0.6774 * LN(Z52)) – 1)/(4.7101-0.6774 * LN(Z49)) * EXP(-2.9595 + 0.1156 * LN(T49) – 0.2227)
        /// G49 = 0.7403 - 0.15950 * G47-0.03660 * LN(D49) + 0.0055 + MSPLINE
        /// T49=Patient Age
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            // Uses the FEV1_FVC ratio coefficients on the percentage scale, so MeasuredValue has
            // to be a percentage for the z-score to centre on PredictedValue.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1_FIVC(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, .7403 - .1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) * 100;
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 4.7101 - 0.6774 * LnA, M = FIV1pFIVC predicted, S = e^-2.9595 + 0.1156 * LnA - 0.2227
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, .7403 - .1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE));

                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1_FIVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1_FIVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, .5506 - .1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100;
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) - 0.16403 + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));

                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = 7.0320 - 1.1970 * LnA, M = FIV1pFIVC predicted, S = ((e^(-3.2395 + 0.185 * LnA - 0.16403 )))
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, .5506 - .1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100), 7.0320 - 1.1970 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((7.0320 - 1.1970 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.1850 * Math.Log(PatientAge) - 0.16403 + SSPLINE));

                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FIV1_FIVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Pure delegation for Male and Female at every age; any other gender value reaches the
        /// empty default.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PIF(pParameter);

                        #endregion
                    }
                    break;
                case GenderCode.Female:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PIF(pParameter);

                        #endregion
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// FEV1pVC = FEV1/VC.
        /// O = e^(0.55060 - 0.1078 * LnH - 0.0544 * LnA + 0.00882 - (7.032 - 1.197 * LnA + LSPLINE - 1))/((7.032 - 1.197 * LnA + LSPLINE) * (e^ (LnA - 3.2395 + 0.185 * LnA - 0.16403)))
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            // Another ratio that copies the FEV1_FVC coefficients and scaling; a female of Height
            // 160 and age 40 is again predicted ≈ 82.8.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_VC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, .7403 - 0.1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) * 100;
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE)) / (4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = (4.7101 - 0.6774 * LnA), M = FEV1pVC predicted, S = e^(-2.9595 + 0.1156 * LnA - 0.2227)
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, .7403 - .1595 * Math.Log(Patient.Height) - 0.0366 * Math.Log(PatientAge) + 0.0055 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((4.7101 - 0.6774 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -2.9595 + 0.1156 * Math.Log(PatientAge) - 0.2227 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_VC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_VC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, .5506 - .1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100;
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) - 0.16403 + SSPLINE)) / (7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE));
                            if (pParameter.MeasuredValue > 0)
                                //zScore = ((z / M)^L -1) / (LxS) where L = (7.032 - 1.197 * LnA), M = FEV1pVC predicted, S = e^(-3.2395 + 0.185 * LnA - 0.16403)
                                pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, .5506 - .1078 * Math.Log(Patient.Height) - 0.0544 * Math.Log(PatientAge) + 0.00882 + MSPLINE) * 100), 7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE)) - 1) / ((7.032 - 1.197 * Math.Log(PatientAge) + LSPLINE) * Math.Pow(2.7183, -3.2395 + 0.185 * Math.Log(PatientAge) - 0.16403 + SSPLINE));
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV1_VC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// No equation here. Inside [3,96) the predicted ratio starts at a fixed 95 and is then
        /// replaced by the ethnic-correction result, while the LLN is fixed at 95; zScoreValue is
        /// never touched.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3_FVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // PredictedValue is set before the call so that the pParameter passed
                            // to EthnicGroupCorrection already carries 95. The next line then
                            // overwrites it with whatever that method returns.
                            pParameter.PredictedValue = 95;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            // LlnValue stays at 95 whatever correction is applied to
                            // PredictedValue.
                            pParameter.LlnValue = 95;
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3_FVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 3)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3_FVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 3 && PatientAge < 96)
                        {
                            // The female branch follows the same two-step order as the male one.
                            pParameter.PredictedValue = 95;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                            pParameter.LlnValue = 95;
                        }

                        if (PatientAge >= 96 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.FEV3_FVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Lung-volume parameters use different bands: [0,5) and (80,99] go to the secondary
        /// provider, and [5,80] inclusive is computed here. Age 80 uses these equations; 80.5 does
        /// not.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.EVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            //G1=0.8611
                            //F1=-10.134371
                            //G2=2.30798
                            //G3=-0.003532
                            //E4=-2.1367411
                            //F4=0.0009367
                            //z=measured

                            pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);

                            // Age enters linearly rather than through ln A, both in the M exponent
                            // and in S, and no LSPLINE or SSPLINE term is added; L is the constant
                            // 0.8611. Male example, Height 175, age 40, MSPLINE 0: M =
                            // e^(-10.134371 + 2.30798·5.1648 - 0.003532·40) ≈ e^1.645 ≈ 5.18, and
                            // S = e^(-2.1367411 + 0.0009367·40) ≈ 0.1226. Then 1 -
                            // 1.645·0.8611·0.1226 ≈ 0.826, so LLN ≈ 4.15.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * 0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);

                            // For a measured 4.5: 4.5 / 5.18 ≈ 0.869; to the power 0.8611 it is ≈
                            // 0.886; minus 1 gives -0.114; divided by 0.8611·0.1226 ≈ 0.106, that
                            // is about -1.08.
                            if (pParameter.MeasuredValue > 0)
                            {
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                            }

                            #endregion
                        }

                        // From just above 80 through 99, EVC is left to the secondary provider.
                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.EVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.EVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            //G49=1.038
                            //F45=-9.2306
                            //G45=2.116822
                            //H45=−0.005517
                            //E50=-2.22026
                            //F50=0.002956
                            //z=measured

                            pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);

                            // 1.70751 equals 1.645 × 1.038, so this is the same shape as the male
                            // LLN with L = 1.038 folded into the constant; dividing the log by
                            // 1.038 completes M·(1 - 1.645·L·S)^(1/L). Female example, Height 160,
                            // age 40, MSPLINE 0: M = e^(-9.2306 + 2.116822·5.0752 - 0.005517·40) ≈
                            // e^1.292 ≈ 3.64.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);

                            // Unbraced guard: only the assignment that follows is conditional.
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));


                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.EVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The equations, bands and coefficients are identical to EVC line for line, so EVC and IVC
        /// give the same reference values for the same patient.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            //G1=0.8611
                            //F1=-10.134371
                            //G2=2.30798
                            //G3=-0.003532
                            //E4=-2.1367411
                            //F4=0.0009367
                            //z=measured

                            pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);

                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * 0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);

                            if (pParameter.MeasuredValue > 0)
                            {
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                            }

                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IVC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            //G49=1.038
                            //F45=-9.2306
                            //G45=2.116822
                            //H45=−0.005517
                            //E50=-2.22026
                            //F50=0.002956
                            //z=measured

                            pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);

                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);

                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));


                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IVC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Inspiratory capacity has its own coefficients but uses the same [5,80] band and linear
        /// age terms as EVC.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            // Male example, Height 175, age 40, MSPLINE 0: -10.121688 +
                            // 2.188801·5.1648 + 0.001265·40 ≈ 1.234, so PredictedValue ≈ 3.43. The
                            // small positive age coefficient means age barely moves it.
                            pParameter.PredictedValue = Math.Pow(2.7183, -10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE);

                            // 1.645 multiplies the product L·S inside the inner parentheses, the
                            // same value as in the other LLN lines. With S = e^(-1.856546 +
                            // 0.002008·40) ≈ 0.169 and L = 1.146: 1 - 1.645·1.146·0.169 ≈ 0.681,
                            // giving LLN ≈ 3.43·0.681^(1/1.146) ≈ 2.46.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.146 * Math.Pow(2.7183, -1.856546 + 0.002008 * PatientAge))) / 1.146);


                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.121688 + 2.188801 * Math.Log(Patient.Height) + 0.001265 * PatientAge + MSPLINE), 1.146) - 1) / (1.146 * Math.Pow(2.718, -1.856546 + 0.002008 * PatientAge));

                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IC(pParameter);
                            #endregion

                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            // Female example, Height 160, age 40: -9.4438787 + 2.0312769·5.0752 -
                            // 0.0002484·40 ≈ 0.855, so PredictedValue ≈ 2.35. L is 0.9726 and S =
                            // e^(-1.775276 + 0.002673·A).
                            pParameter.PredictedValue = Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE);

                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9726 * Math.Pow(2.7183, -1.775276 + 0.002673 * PatientAge))) / 0.9726);

                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(Patient.Height) - 0.0002484 * PatientAge + MSPLINE), 0.97260) - 1) / (0.97260 * Math.Pow(2.718, -1.775276 + 0.002673 * PatientAge));
                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.IC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Vital capacity uses exactly the EVC coefficients in both branches, so VC, EVC and IVC
        /// share one reference curve here.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.VC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute Predicted Values

                            pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE);

                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * 0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge)) / 0.8611);

                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(Patient.Height) - 0.003532 * PatientAge + MSPLINE), 0.8611) - 1) / (0.8611 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * PatientAge));
                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.VC(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.VC(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute Predicted Values

                            pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE);

                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * PatientAge)) / 1.038);

                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(Patient.Height) - 0.005517 * PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * PatientAge));

                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.VC(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Expiratory reserve volume uses the same bands as EVC, with a much steeper height
        /// coefficient.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.ERV(pParameter);

                            #endregion

                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            // Male example, Height 175, age 40, MSPLINE 0: -17.32865 +
                            // 3.478116·5.1648 - 0.006288·40 ≈ 0.384, so PredictedValue ≈ 1.47.
                            // With a height power near 3.48, a patient 10% taller is predicted
                            // about 39% more.
                            pParameter.PredictedValue = Math.Pow(2.7183, -17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE);

                            // L is 0.5517, and S = e^(-1.307616 + 0.009177·A) grows with age, to
                            // about 0.390 at 40. Then 1 - 1.645·0.5517·0.390 ≈ 0.646 gives LLN ≈
                            // 1.47·0.646^(1/0.5517) ≈ 0.66.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5517 * Math.Pow(2.7183, -1.307616 + 0.009177 * PatientAge))) / 0.5517);

                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -17.32865 + 3.478116 * Math.Log(Patient.Height) - 0.006288 * PatientAge + MSPLINE), 0.5517) - 1) / (0.5517 * Math.Pow(2.718, -1.307616 + 0.009177 * PatientAge));
                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.ERV(pParameter);

                            #endregion
                        }
                    }
                    break;
                case GenderCode.Female:
                    {
                        if (PatientAge >= 0 && PatientAge < 5)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.ERV(pParameter);

                            #endregion
                        }

                        if (PatientAge >= 5 && PatientAge <= 80)
                        {
                            #region Compute predicted values

                            // Female example, Height 160, age 40: -14.145513 + 2.871446·5.0752 -
                            // 0.009573·40 ≈ 0.045, so PredictedValue ≈ 1.05.
                            pParameter.PredictedValue = Math.Pow(2.7183, -14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE);

                            // L is 0.5326. S = e^(-1.54992 + 0.01409·A) has the steepest age slope
                            // of the volume equations here, so the lower limit drops faster
                            // relative to the prediction as age rises.
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5326 * Math.Pow(2.7183, -1.54992 + 0.01409 * PatientAge))) / 0.5326);

                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -14.145513 + 2.871446 * Math.Log(Patient.Height) - 0.009573 * PatientAge + MSPLINE), 0.5326) - 1) / (0.5326 * Math.Pow(2.718, -1.54992 + 0.01409 * PatientAge));

                            #endregion
                        }

                        if (PatientAge > 80 && PatientAge <= 99)
                        {
                            #region Call Secondary Predicted Provider

                            if (SecondaryPredictedProvider != null)
                                SecondaryPredictedProvider.ERV(pParameter);

                            #endregion
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// MVV always comes from the secondary provider for Male or Female; this provider has no
        /// MVV equation.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.MVV(pParameter);

                        #endregion
                    }
                    break;
                case GenderCode.Female:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.MVV(pParameter);

                        #endregion
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Delegates for both sexes at any age. With no default branch, any other gender value does
        /// nothing.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PEF60(pParameter);

                        #endregion
                    }
                    break;
                case GenderCode.Female:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PEF60(pParameter);

                        #endregion
                    }
                    break;
            }
        }

        /// <summary>
        /// Same pure delegation as PEF60.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PIF60(pParameter);

                        #endregion
                    }
                    break;
                case GenderCode.Female:
                    {
                        #region Call Secondary Predicted Provider

                        if (SecondaryPredictedProvider != null)
                            SecondaryPredictedProvider.PIF60(pParameter);

                        #endregion
                    }
                    break;
            }
        }


        /// <summary>
        /// FEV1 LUNGAGE
        /// age = exp(log(measuredFEV1)+10.342 +0.0351  - 2.2196 * LnHeight - (0.3901 - 1.0579 * (agevalue / 100) + 1.4743 * (agevalue / 100)* (agevalue / 100)- 2.1007 * (agevalue / 100)*(agevalue / 100)*(agevalue / 100) - 0.1215 * (agevalue / 100)*(agevalue / 100)*(agevalue / 100)*(agevalue / 100) + 0.8873 * (agevalue / 100)*(agevalue / 100)*(agevalue / 100)*(agevalue / 100)*(agevalue / 100)))/ 0.0574
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Starts empty; it is filled, and the calculator called, only for Male or Female
            // patients whose truncated age is 25 to 95.
            string expression = "";

            // Solves the FEV1 prediction backwards: given a measured FEV1 and the patient's
            // height, the expression isolates ln(age) from the FEV1 equation. A polynomial in
            // ageVALUE/100 stands where MSPLINE sits in FEV1.
            switch (Patient.Gender)
            {
                case GenderCode.Male: 
                    // The cast truncates, so ages from 25.0 up to just under 96 qualify; 95.9
                    // passes because it casts to 95.
                    if ((int)PatientAge >= 25 && (int)PatientAge < 96)
                            {
                                // The numeric pieces are formatted with
                                // CultureInfo.InvariantCulture so the decimal separator is always
                                // '.', whatever the current culture; in a culture that writes 1,5
                                // the expression text would otherwise change. 10.342, 0.0351 and
                                // 2.2196, and the divisor 0.0574, are the male FEV1 coefficients
                                // moved to the other side of the equation. A measured FEV1 of zero
                                // or less makes Math.Log return -Infinity or NaN, and that text
                                // goes into the string.
                                expression = "(" + Math.Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 10.342 +0.0351  - 2.2196 * " + Math.Log(Patient.Height).ToString(CultureInfo.InvariantCulture) + " - (0.3901 - 1.0579 * " +
                                    "(ageVALUE / 100) + 1.4743 * (ageVALUE / 100)* (ageVALUE / 100)- 2.1007 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) - " +
                                    "0.1215 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) + 0.8873 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)))/ 0.0574";

                                // The string, still holding the ageVALUE placeholder, is evaluated
                                // by Calculate.CalculateELAGLI. Its result, rounded to a whole
                                // number, overwrites MeasuredValue, so the parameter's measured
                                // slot now holds an age rather than a volume.
                                pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(expression), 0);
                            }
                    break;
                case GenderCode.Female: 
                    if ((int)PatientAge >= 25 && (int)PatientAge < 96)
                            {
                                // Female version: the constants are the female FEV1 coefficients,
                                // and the divisor -0.0270 is that equation's negative age
                                // coefficient, so dividing by it flips the sign when isolating
                                // ln(age).
                                expression = "(" + Math.Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 9.6987 +0.0149 - 2.1211 *" + Math.Log(Patient.Height).ToString(CultureInfo.InvariantCulture) + "- (0.05520 + 1.60290 * " +
                                    "(ageVALUE / 100) - 6.48449 * (ageVALUE / 100)*(ageVALUE / 100) + 10.27228 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) - " +
                                    "9.86298 * (ageVALUE / 100)*(ageVALUE/ 100)*(ageVALUE / 100)*(ageVALUE / 100) + 3.88024 *" +
                                    "(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100))) / -0.0270";

                                // Same rounding and overwrite as the male branch.
                                pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(expression), 0);
                            }
                    break;
                default:
                    break;
            }


            
            // Zero is treated as no result, so the clamp is skipped when MeasuredValue is 0. The
            // clamp also runs when neither branch above assigned anything, acting then on whatever
            // MeasuredValue the caller passed in.
            if(pParameter.MeasuredValue != 0)
            {
               // The estimate is never reported below the real age: a computed 30 for a
               // 42-year-old becomes 42.
               pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
               // The cap at 95 is applied after the lower bound. A computed 110 becomes 95; for an
               // age of 95.5, the lower bound first gives 95.5 and this cap then returns 95.
               pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }

            // Set unconditionally, even when no estimate was computed, and truncated: an age of
            // 42.8 is stored as 42.
            pParameter.PredictedValue = (int)PatientAge;
        }

               
    }
}
