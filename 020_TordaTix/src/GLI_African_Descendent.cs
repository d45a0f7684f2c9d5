/*
 * Fills reference values for one patient's spirometry and lung-volume parameters by writing
 * PredictedValue, LlnValue and zScoreValue on the ParameterSpiro passed in. Most methods switch on
 * gender and then on PatientAge. Inside an age band they evaluate LMS equations (median M, power
 * L, spread S) on ln(height) and age, plus the inherited MSPLINE, LSPLINE and SSPLINE terms. Below
 * the band, or above it up to 99, they forward the same call to SecondaryPredictedProvider when
 * one exists. Several parameters always forward. ELA runs the FEV1 equation backwards and stores a
 * rounded, clamped value in MeasuredValue.
 */
using BradeRio;
using TordaTix.Base;
using System;
using System.Globalization;

namespace TordaTix
{
    /// <summary>
    /// Represents a prediction provider based on the GLI_African_Descendent reference population.
    /// </summary>
    internal class GLI_African_Descendent : BaseGLIPredicted
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GLI_African_Descendent"/> class with the specified parameters.
        /// </summary>
        /// <param name="patient">Patient data used to calculate the predicted values.</param>
        /// <param name="predictedReferenceDate">Reference date for prediction calculations.</param>
        /// <param name="secondaryPredictedProvider">A secondary provider to be used for additional calculations.</param>
        internal GLI_African_Descendent(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider)
        {
        }

        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African descendent reference population for FVC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FVC.</param>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Only Male and Female have cases. Any other GenderCode value leaves pParameter
            // exactly as it came in, and the secondary provider is not called.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    // Ages below 3 fall outside this equation's band, so the whole parameter goes
                    // to the secondary provider. With no secondary provider, the parameter keeps
                    // whatever values it already had. The three age checks cover disjoint ranges
                    // (0 to under 3, 3 to under 96, 96 to 99), so at most one of them acts per
                    // call, and ages below 0 or above 99 match none.
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FVC(pParameter);


                    // This is the band the equations below cover. Starting at 3 also keeps
                    // Math.Log(PatientAge) finite. Height must be above zero: Math.Log returns
                    // negative infinity for 0 and NaN for a negative number, and either would
                    // carry through into every result.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // The median M is e raised to a linear combination of ln(height), ln(age),
                        // two constants and MSPLINE, with 2.7183 used for e. Working in logs makes
                        // the prediction a power law. For fixed age and spline, a 10% taller
                        // patient gets a prediction about 1.1^2.4135 ≈ 1.26 times larger.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-11.2281 + 2.4135 * Math.Log(this.Patient.Height) + 0.0865 * Math.Log(this.PatientAge) - 0.1684 + MSPLINE));
                        // LLN = M × (1 − 1.645·L·S)^(1/L), written in logs. Here L = 0.9481 +
                        // LSPLINE and S = e^(−2.2963 + 0.0718·ln age + 0.0794 + SSPLINE). The
                        // value 1.645 is the standard normal point leaving 5% in the lower tail.
                        // Worked case: if L were 1 and S were 0.1, LLN = M × 0.8355. If 1.645·L·S
                        // reaches 1, the inner log receives zero or a negative number, and
                        // LlnValue becomes 0 or NaN.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + (Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(this.PatientAge) + 0.0794 + SSPLINE))) / (0.9481 + LSPLINE)));
                        // The z-score is computed only for a positive measurement; zero or a
                        // negative value leaves zScoreValue as it was. It is ((measured / M)^L −
                        // 1) / (L·S), with M evaluated again inline rather than read from
                        // PredictedValue. A measurement equal to M gives 0, and one equal to the
                        // LLN above gives exactly −1.645, as long as both use the same L and S.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = ((Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-11.2281 + 2.4135 * Math.Log(this.Patient.Height) + 0.0865 * Math.Log(this.PatientAge) - 0.1684 + MSPLINE)), 0.9481 + LSPLINE)) - 1) / ((0.9481 + LSPLINE) * Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(this.PatientAge) + 0.0794 + SSPLINE)));
                    }

                    // The top band, 96 to 99 inclusive, is delegated like the under-3 band. Ages
                    // above 99 reach no branch, and the parameter is left unchanged.
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FVC(pParameter);

                    break;
                // The female branch mirrors the male one with its own coefficients: same age
                // bands, same delegation and same LMS formulas.
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FVC(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // This is the female median M. Its ln(age) coefficient of 0.0234 is far
                        // smaller than the male 0.0865, so at fixed height and spline, age moves
                        // the female prediction less.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-10.4030 + 2.2633 * Math.Log(this.Patient.Height) + 0.0234 * Math.Log(this.PatientAge) - 0.1555 + MSPLINE));
                        // Here L is 0.8236 + LSPLINE, and the S exponent is −2.3549 + 0.1017·ln
                        // age + 0.081 + SSPLINE. The structure matches the male LLN, so the same
                        // zero or NaN result follows when 1.645·L·S reaches 1.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + (Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(this.PatientAge) + 0.081 + SSPLINE))) / (0.8236 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-10.4030 + 2.2633 * Math.Log(this.Patient.Height) + 0.0234 * Math.Log(this.PatientAge) - 0.1555 + MSPLINE)), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(this.PatientAge) + 0.081 + SSPLINE)));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African descendent reference population for FEV1.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEV1.</param>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            // The layout is the same as FVC: a gender switch, then under-3 and 96–99 delegation
            // around an LMS calculation for ages 3 to under 96.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    // Outside its band this method forwards FEV1 itself, not FVC, so the secondary
                    // provider fills the same parameter kind.
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1(pParameter);
                    

                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // This is the FEV1 median M from ln(height) and ln(age). The same
                        // coefficients reappear in FIV1. ELA reuses −10.342, 0.1589, 2.2196 and
                        // 0.0574 to run this equation in reverse, so a change here needs matching
                        // changes there.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-10.342 + 2.2196 * Math.Log(this.Patient.Height) + 0.0574 * Math.Log(this.PatientAge) - 0.1589 + MSPLINE));
                        // Unlike FVC, L depends on age here: L = 0.8866 + 0.085·ln age + LSPLINE.
                        // At age 3, ln 3 ≈ 1.099 adds about 0.093; at age 60, ln 60 ≈ 4.094 adds
                        // about 0.348 (both before LSPLINE). This age-dependent L appears in three
                        // places in this line and must change together with the z-score below.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.718, (-2.3268 + 0.0798 * Math.Log(this.PatientAge) + 0.1096 + SSPLINE))) / (0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE)));
                        // The z-score uses the same age-dependent L in both the exponent and the
                        // divisor. It is skipped when MeasuredValue is zero or negative.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-10.342 + 2.2196 * Math.Log(this.Patient.Height) + 0.0574 * Math.Log(this.PatientAge) - 0.1589 + MSPLINE)), 0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-2.3268 + 0.0798 * Math.Log(this.PatientAge) + 0.1096 + SSPLINE)));
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // This is the female FEV1 median. Its ln(age) coefficient is negative
                        // (−0.0270), and ELA's female branch divides by exactly this value, so the
                        // two must stay equal.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-9.6987 + 2.1211 * Math.Log(this.Patient.Height) - 0.0270 * Math.Log(this.PatientAge) - 0.1484 + MSPLINE));
                        // The female L is constant apart from LSPLINE (1.1540 + LSPLINE), unlike
                        // the age-dependent male L.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.1540 + LSPLINE) * Math.Pow(2.7183, (-2.3765 + 0.0972 * Math.Log(this.PatientAge) + 0.1016 + SSPLINE))) / (1.1540 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-9.6987 + 2.1211 * Math.Log(this.Patient.Height) - 0.0270 * Math.Log(this.PatientAge) - 0.1484 + MSPLINE)), 1.1540 + LSPLINE) - 1) / ((1.1540 + LSPLINE) * Math.Pow(2.7183, (-2.3765 + 0.0972 * Math.Log(this.PatientAge) + 0.1016 + SSPLINE)));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted PEF (Peak Expiratory Flow) value for spirometry based on the African descendent reference population.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for PEF.</param>
        internal override void PEF(ParameterSpiro pParameter)
        {
            // This class has no PEF equations. For either gender the call goes straight to the
            // secondary provider, and the null-conditional call writes nothing when there is none.
            // Other GenderCode values skip even that call.
            switch (this.Patient.Gender)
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
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference for FEF75.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEF75.</param>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            // FEF75 has a narrower top band than FVC and FEV1. The equations run for ages 3 to
            // under 91, and 91 to 99 is delegated.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF75(pParameter);


                    // The upper limit here is 91, not 96, and it must match the 91 in the
                    // delegation test below so that no age is handled twice or dropped.
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // This is the male FEF75 median. Its ln(age) coefficient is negative
                        // (−0.3656), so predicted flow falls with age at fixed height and spline.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-9.1978 + 2.1023 * Math.Log(this.Patient.Height) - 0.3656 * Math.Log(this.PatientAge) - 0.2879 + MSPLINE));
                        // Here L = 0.6289 − 0.1342·ln age + LSPLINE, which falls with age. Before
                        // LSPLINE it crosses zero near ln age ≈ 4.686, about age 108, so inside
                        // the band it stays positive unless LSPLINE pulls it down. L is a divisor
                        // in both the LLN and the z-score, so an L close to zero makes them grow
                        // without bound.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.6289 - 0.1342 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-1.5769 + 0.1959 * Math.Log(this.PatientAge) + 0.1205 + SSPLINE))) / (0.6289 - 0.1342 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-9.1978 + 2.1023 * Math.Log(this.Patient.Height) - 0.3656 * Math.Log(this.PatientAge) - 0.2879 + MSPLINE)), 0.6289 - 0.1342 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((0.6289 - 0.1342 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-1.5769 + 0.1959 * Math.Log(this.PatientAge) + 0.1205 + SSPLINE)));
                    }

                    // Ages 91 to 99 inclusive go to the secondary provider.
                    if (this.PatientAge >= 91 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF75(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF75(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // This is the female FEF75 median, with ln(age) coefficient −0.5252.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-8.2711 + 2.0092 * Math.Log(this.Patient.Height) - 0.5252 * Math.Log(this.PatientAge) - 0.30044 + MSPLINE));
                        // The female S exponent has a shape unlike the others: 4.1543 − 1.8154·ln
                        // age + 0.13301 + SSPLINE, so S drops steeply with age. At age 3 the
                        // exponent is about 2.29, giving S ≈ 9.9 before SSPLINE. The LLN stays
                        // finite only while 1.645·L·S is below 1, so at young ages that rests on
                        // SSPLINE.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.7088 - 0.1462 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (4.1543 - 1.8154 * Math.Log(this.PatientAge) + 0.13301 + SSPLINE))) / (0.7088 - 0.1462 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-8.2711 + 2.0092 * Math.Log(this.Patient.Height) - 0.5252 * Math.Log(this.PatientAge) - 0.30044 + MSPLINE)), 0.7088 - 0.1462 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((0.7088 - 0.1462 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (4.1543 - 1.8154 * Math.Log(this.PatientAge) + 0.13301 + SSPLINE)));
                    }
                    if (this.PatientAge >= 91 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF75(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference for FEF25_75.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEF25_75.</param>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            // FEF25–75 uses the FEF75 bands: equations for 3 to under 91, and delegation below 3
            // and from 91 to 99.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF2575(pParameter);
                    

                    // This upper bound of 91 pairs with the 91 in the male delegation test further
                    // down.
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // This is the male median. The constants −6.9189 and −0.138385 are both
                        // added inside the exponent, alongside MSPLINE.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-6.9189 + 1.6895 * Math.Log(this.Patient.Height) - 0.1425 * Math.Log(this.PatientAge) - 0.138385 + MSPLINE));
                        // L is the constant 0.4986 + LSPLINE. A small L makes (1 −
                        // 1.645·L·S)^(1/L) shrink quickly: with L = 0.5 and S = 0.2, the LLN is M
                        // × 0.8355² ≈ 0.698 × M.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.4986 + LSPLINE) * Math.Pow(2.7183, (-2.1034 + 0.2463 * Math.Log(this.PatientAge) + 0.1625 + SSPLINE))) / (0.4986 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-6.9189 + 1.6895 * Math.Log(this.Patient.Height) - 0.1425 * Math.Log(this.PatientAge) - 0.138385 + MSPLINE)), 0.4986 + LSPLINE) - 1) / ((0.4986 + LSPLINE) * (Math.Pow(2.7183, (-2.1034 + 0.2463 * Math.Log(this.PatientAge) + 0.1625 + SSPLINE))));
                    }

                    if (this.PatientAge >= 91 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF2575(pParameter);

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF2575(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 91)
                    {
                        // This is the female median, with ln(age) coefficient −0.2618.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-5.1682 + 1.4066 * Math.Log(this.Patient.Height) - 0.2618 * Math.Log(this.PatientAge) - 0.12441 + MSPLINE));
                        // The female L = 1.2172 − 0.1781·ln age + LSPLINE varies with age, so it
                        // is repeated in the numerator and divisor of both the LLN and the
                        // z-score.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.2172 - 0.1781 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-2.2968 + 0.2847 * Math.Log(this.PatientAge) + 0.18694 + SSPLINE))) / (1.2172 - 0.1781 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-5.1682 + 1.4066 * Math.Log(this.Patient.Height) - 0.2618 * Math.Log(this.PatientAge) - 0.12441 + MSPLINE)), 1.2172 - 0.1781 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((1.2172 - 0.1781 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-2.2968 + 0.2847 * Math.Log(this.PatientAge) + 0.18694 + SSPLINE))));
                    }
                    if (this.PatientAge >= 91 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEF2575(pParameter);
                    break;

            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference for FET.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FET.</param>
        internal override void FET(ParameterSpiro pParameter)
        {

            // FET has no equations and no gender switch here. The call is forwarded for every
            // patient, and nothing happens when SecondaryPredictedProvider is null.
            this.SecondaryPredictedProvider?.FET(pParameter);

        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEV1_FVC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEV1_FVC.</param>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            // This is a ratio parameter. It follows the same LMS pattern, but results are
            // expressed as percentages.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    

                    // The band is 3 to under 96, as for FVC and FEV1, not the 91 limit used by the
                    // mid-flow parameters.
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // The median ratio M is computed as a fraction, then multiplied by 100 so
                        // it is stored as a percentage. Both ln(height) and ln(age) have negative
                        // coefficients, so the predicted ratio falls as either rises.
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE)) * 100;
                        // The LLN starts from ln(PredictedValue), which already includes the ×100,
                        // so the LLN is also a percentage. L = 4.7101 − 0.6774·ln age + LSPLINE is
                        // about 3.97 at age 3 and about 1.94 at age 60, before LSPLINE.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE)));
                        // MeasuredValue is read as a percentage: dividing by M and then by 100
                        // equals dividing by the percent median. Worked case: a measured 80 with M
                        // = 0.8 gives 80 / 0.8 / 100 = 1, so 1^L − 1 = 0 and z is 0.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))));
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // This is the female ratio median, also stored as a percentage through ×
                        // 100.
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100;
                        // The female L = 7.0320 − 1.1970·ln age + LSPLINE is about 5.72 at age 3
                        // and about 2.13 at age 60, before LSPLINE.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))) / (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE)));

                        // Here the percent median is written as M × 100 in the divisor, the same
                        // quantity the male branch gets by dividing twice. A measured 80 against M
                        // = 0.8 again gives a ratio of 1 and z = 0.
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100), 7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))));
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + (Math.Log(1 - 1.645 * (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))) / (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE)));
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100), 7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))));

                        }
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEV6.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEV6.</param>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            // FEV6 reuses the FVC coefficients unchanged for both genders, so a change to one set
            // affects whether the two still agree.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV6(pParameter);
                    

                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // This is identical to the male FVC median, so FEV6 and FVC predictions
                        // match for the same patient.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-11.2281 + 2.4135 * Math.Log(this.Patient.Height) + 0.0865 * Math.Log(this.PatientAge) - 0.1684 + MSPLINE));
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(this.PatientAge) + 0.0794 + SSPLINE))) / (0.9481 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-11.2281 + 2.4135 * Math.Log(this.Patient.Height) + 0.0865 * Math.Log(this.PatientAge) - 0.1684 + MSPLINE)), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * (Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(this.PatientAge) + 0.0794 + SSPLINE))));
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV6(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // This is identical to the female FVC median.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-10.4030 + 2.2633 * Math.Log(this.Patient.Height) + 0.0234 * Math.Log(this.PatientAge) - 0.1555 + MSPLINE));
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(this.PatientAge) + 0.081 + SSPLINE))) / (0.8236 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-10.4030 + 2.2633 * Math.Log(this.Patient.Height) + 0.0234 * Math.Log(this.PatientAge) - 0.1555 + MSPLINE)), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * (Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(this.PatientAge) + 0.081 + SSPLINE))));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV6(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEV3.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEV3.</param>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            // FEV3 is derived from the FVC equations rather than having its own, and it produces
            // no z-score.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3(pParameter);
                    
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // The predicted FEV3 is the FVC median scaled by 0.95; for example, an FVC
                        // median of 4.0 gives 3.8.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-11.2281 + 2.4135 * Math.Log(this.Patient.Height) + 0.0865 * Math.Log(this.PatientAge) - 0.1684 + MSPLINE)) * 0.95;
                        // Because ln(PredictedValue) already carries the 0.95 factor, this LLN
                        // equals the FVC LLN scaled by 0.95, using FVC's L and S.
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(this.PatientAge) + 0.0794 + SSPLINE))) / (0.9481 + LSPLINE)));
                        // zScoreValue is set to 0 whatever MeasuredValue holds, including a
                        // positive measurement.
                        pParameter.zScoreValue = 0;
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3(pParameter);
                    
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // The female FEV3 is 0.95 times the female FVC median, and its LLN uses
                        // the female FVC L and S.
                        pParameter.PredictedValue = Math.Pow(2.7183, (-10.4030 + 2.2633 * Math.Log(this.Patient.Height) + 0.0234 * Math.Log(this.PatientAge) - 0.1555 + MSPLINE)) * 0.95;
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(this.PatientAge) + 0.081 + SSPLINE))) / (0.8236 + LSPLINE)));
                        pParameter.zScoreValue = 0;
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEV1_FEV6.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEV1_FEV6.</param>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            // FEV1/FEV6 reuses the FEV1/FVC ratio coefficients and the percent scaling unchanged.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FEV6(pParameter);
                    

                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE)) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))));
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FEV6(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))) / (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100), 7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_FEV6(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEF25.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEF25.</param>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    break;
                case GenderCode.Female:
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEF50.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEF50.</param>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    break;
                case GenderCode.Female:
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FIVC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FIVC.</param>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            // FIVC mirrors FVC exactly, with the same bands and the same coefficients for each
            // gender.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIVC(pParameter);


                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (-11.2281 + 2.4135 * Math.Log(this.Patient.Height) + 0.0865 * Math.Log(this.PatientAge) - 0.1684 + MSPLINE));
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9481 + LSPLINE) * Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(this.PatientAge) + 0.0794 + SSPLINE))) / (0.9481 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-11.2281 + 2.4135 * Math.Log(this.Patient.Height) + 0.0865 * Math.Log(this.PatientAge) - 0.1684 + MSPLINE)), 0.9481 + LSPLINE) - 1) / ((0.9481 + LSPLINE) * (Math.Pow(2.7183, (-2.2963 + 0.0718 * Math.Log(this.PatientAge) + 0.0794 + SSPLINE))));
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIVC(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (-10.4030 + 2.2633 * Math.Log(this.Patient.Height) + 0.0234 * Math.Log(this.PatientAge) - 0.1555 + MSPLINE));
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8236 + LSPLINE) * Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(this.PatientAge) + 0.081 + SSPLINE))) / (0.8236 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-10.4030 + 2.2633 * Math.Log(this.Patient.Height) + 0.0234 * Math.Log(this.PatientAge) - 0.1555 + MSPLINE)), 0.8236 + LSPLINE) - 1) / ((0.8236 + LSPLINE) * (Math.Pow(2.7183, (-2.3549 + 0.1017 * Math.Log(this.PatientAge) + 0.081 + SSPLINE))));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FIV1.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FIV1.</param>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            // FIV1 mirrors FEV1 for both genders, including the age-dependent male L.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1(pParameter);


                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (-10.342 + 2.2196 * Math.Log(this.Patient.Height) + 0.0574 * Math.Log(this.PatientAge) - 0.1589 + MSPLINE));
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-2.3268 + 0.0798 * Math.Log(this.PatientAge) + 0.1096 + SSPLINE))) / (0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-10.342 + 2.2196 * Math.Log(this.Patient.Height) + 0.0574 * Math.Log(this.PatientAge) - 0.1589 + MSPLINE)), 0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((0.8866 + 0.085 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-2.3268 + 0.0798 * Math.Log(this.PatientAge) + 0.1096 + SSPLINE))));
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (-9.6987 + 2.1211 * Math.Log(this.Patient.Height) - 0.0270 * Math.Log(this.PatientAge) - 0.1484 + MSPLINE));
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.1540 + LSPLINE) * Math.Pow(2.7183, (-2.3765 + 0.0972 * Math.Log(this.PatientAge) + 0.1016 + SSPLINE))) / (1.1540 + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, (-9.6987 + 2.1211 * Math.Log(this.Patient.Height) - 0.0270 * Math.Log(this.PatientAge) - 0.1484 + MSPLINE)), 1.1540 + LSPLINE) - 1) / ((1.1540 + LSPLINE) * (Math.Pow(2.7183, (-2.3765 + 0.0972 * Math.Log(this.PatientAge) + 0.1016 + SSPLINE))));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FIV1_FIVC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FIV1_FIVC.</param>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            // FIV1/FIVC reuses the FEV1/FVC ratio equations and the percent scaling.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1_FIVC(pParameter);
                    

                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE)) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))));
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1_FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1_FIVC(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))) / (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100), 7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FIV1_FIVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted PIF value for spirometry based on the African Descendent reference.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for PIF.</param>
        internal override void PIF(ParameterSpiro pParameter)
        {
            // PIF is delegated for both genders, and without a secondary provider nothing is
            // written.
            switch (this.Patient.Gender)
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
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEV1_VC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEV1_VC.</param>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            // FEV1/VC also uses the FEV1/FVC ratio equations, with the same 3 to under 96 band.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_VC(pParameter);
                    
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE)) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))) / (4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, 0.7403 - 0.1595 * Math.Log(this.Patient.Height) - 0.0366 * Math.Log(this.PatientAge) + 0.0079 + MSPLINE) / 100, 4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((4.7101 - 0.6774 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-2.9595 + 0.1156 * Math.Log(this.PatientAge) - 0.0381 + SSPLINE))));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_VC(pParameter);

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_VC(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100;
                        pParameter.LlnValue = Math.Pow(2.7183, (Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))) / (7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE)));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / (Math.Pow(2.7183, (0.5506 - 0.1078 * Math.Log(this.Patient.Height) - 0.0544 * Math.Log(this.PatientAge) + 0.005486 + MSPLINE)) * 100), 7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) - 1) / ((7.0320 - 1.1970 * Math.Log(this.PatientAge) + LSPLINE) * (Math.Pow(2.7183, (-3.2395 + 0.185 * Math.Log(this.PatientAge) - 0.03072 + SSPLINE))));
                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV1_VC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African Descendent reference  for FEV3_FVC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for FEV3_FVC.</param>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            // FEV3/FVC has no equation. Inside the band it sets fixed figures, and outside it
            // delegates.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3_FVC(pParameter);
                    

                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // The fixed 95 is written into pParameter before the correction call, so
                        // EthnicGroupCorrection receives a parameter that already holds 95. Moving
                        // this line after the call would change what that call sees.
                        pParameter.PredictedValue = 95d;
                        // The value returned by
                        // VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection replaces the
                        // predicted value. This method never touches zScoreValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // LlnValue is fixed at 95.0 and does not follow the corrected predicted
                        // value.
                        pParameter.LlnValue = 95.0;
                    }

                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 3 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3_FVC(pParameter);
                    if (this.PatientAge >= 3 && this.PatientAge < 96)
                    {
                        // The female branch follows the same sequence: 95 first, then the
                        // correction, then a fixed LLN of 95.0.
                        pParameter.PredictedValue = 95d;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 95.0;

                    }
                    if (this.PatientAge >= 96 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.FEV3_FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African descendant reference for EVC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for EVC.</param>
        internal override void EVC(ParameterSpiro pParameter)
        {
            // EVC uses different bands from the forced-expiratory parameters: delegation under 5
            // and from over 80 to 99, with equations for 5 to 80 inclusive.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    // Ages under 5 are delegated here, not under 3 as in the forced-expiratory
                    // methods.
                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.EVC(pParameter);


                    // The band is inclusive at both ends; the > 80 test below picks up where this
                    // one stops.
                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // Age enters linearly here, not as ln(age). Each year multiplies the
                        // prediction by e^−0.003532 ≈ 0.9965, about 0.35% less per year at fixed
                        // height.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(this.Patient.Height) - 0.003532 * this.PatientAge + MSPLINE);
                        // L is the constant 0.8610990, and S = e^(−2.1367411 + 0.0009367·age). The
                        // 1.4165095 is 1.645 × 0.8610990 already multiplied out, so the inner term
                        // is 1.645·L·S as in the other methods. At age 40, S ≈ e^−2.0993 ≈ 0.1226.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165095 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * this.PatientAge)) / 0.8610990);
                        // The z-score uses the same constant L. Only MSPLINE enters these EVC
                        // equations, not LSPLINE or SSPLINE.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(this.Patient.Height) - 0.003532 * this.PatientAge + MSPLINE), 0.8610990) - 1) / (0.8610990 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * this.PatientAge));
                    }

                    // Ages strictly over 80 up to 99 are delegated; 80 itself stays in the
                    // equation band.
                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.EVC(pParameter);
                    break;
                case GenderCode.Female:

                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.EVC(pParameter);

                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // For female EVC, age costs −0.005517 per year, so the prediction is about
                        // 0.55% lower per year at fixed height.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(this.Patient.Height) - 0.005517 * this.PatientAge + MSPLINE);
                        // The 1.70751 equals 1.645 × 1.038, the female L, multiplied out in the
                        // same way as the male 1.4165095.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * this.PatientAge)) / 1.038);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(this.Patient.Height) - 0.005517 * this.PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * this.PatientAge));
                    }

                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.EVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African descendent reference for IVC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for IVC.</param>
        internal override void IVC(ParameterSpiro pParameter)
        {
            // IVC uses the EVC equations and age bands unchanged for both genders.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:

                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IVC(pParameter);


                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // This is identical to the male EVC median, so IVC and EVC predictions
                        // match.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(this.Patient.Height) - 0.003532 * this.PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165095 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * this.PatientAge)) / 0.8610990);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(this.Patient.Height) - 0.003532 * this.PatientAge + MSPLINE), 0.8610990) - 1) / (0.8610990 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * this.PatientAge));
                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IVC(pParameter);
                    break;
                case GenderCode.Female:

                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IVC(pParameter);

                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // This is identical to the female EVC median.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(this.Patient.Height) - 0.005517 * this.PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * this.PatientAge)) / 1.038);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(this.Patient.Height) - 0.005517 * this.PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * this.PatientAge));
                    }

                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African descendent reference for IC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for IC.</param>
        internal override void IC(ParameterSpiro pParameter)
        {
            // IC has its own coefficients but uses the EVC age bands (under 5, 5 to 80, over 80 to
            // 99).
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IC(pParameter);


                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // The male IC median combines ln(height) with a small positive age slope
                        // of 0.0012650 per year, so the prediction rises slightly with age.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.1216880 + 2.1888010 * Math.Log(this.Patient.Height) + 0.0012650 * this.PatientAge + MSPLINE);
                        // The constant L of 1.1460000 is written twice, once inside 1.645·(L·S)
                        // and once as the divisor. S = e^(−1.8565460 + 0.0020080·age).
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (1.1460000 * Math.Pow(2.7183, -1.8565460 + 0.0020080 * this.PatientAge))) / 1.1460000);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.1216880 + 2.1888010 * Math.Log(this.Patient.Height) + 0.0012650 * this.PatientAge + MSPLINE), 1.1460000) - 1) / (1.1460000 * Math.Pow(2.718, -1.8565460 + 0.0020080 * this.PatientAge));
                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IC(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IC(pParameter);

                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // This is the female IC median, with a slightly negative age slope of
                        // −0.0002484 per year.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(this.Patient.Height) - 0.0002484 * this.PatientAge + MSPLINE);
                        // The female L is 0.9726, and S = e^(−1.7752760 + 0.0026730·age).
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9726 * Math.Pow(2.7183, -1.7752760 + 0.0026730 * this.PatientAge))) / 0.9726);
                        if (pParameter.MeasuredValue > 0)
                            SecondaryPredictedProvider?.IC(pParameter);

                        if (this.PatientAge >= 5 && this.PatientAge <= 80)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(this.Patient.Height) - 0.0002484 * this.PatientAge + MSPLINE);
                            pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.9726 * Math.Pow(2.7183, -1.7752760 + 0.0026730 * this.PatientAge))) / 0.9726);
                            if (pParameter.MeasuredValue > 0)
                                pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.4438787 + 2.0312769 * Math.Log(this.Patient.Height) - 0.0002484 * this.PatientAge + MSPLINE), 0.9726) - 1) / (0.9726 * Math.Pow(2.718, -1.7752760 + 0.0026730 * this.PatientAge));
                        }

                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.IC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African descendent reference for VC.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for VC.</param>
        internal override void VC(ParameterSpiro pParameter)
        {
            // VC repeats the EVC and IVC equations and age bands exactly.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:

                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.VC(pParameter);


                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // This is the same male median as EVC and IVC.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(this.Patient.Height) - 0.003532 * this.PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.4165095 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * this.PatientAge)) / 0.8610990);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -10.134371 + 2.30798 * Math.Log(this.Patient.Height) - 0.003532 * this.PatientAge + MSPLINE), 0.8610990) - 1) / (0.8610990 * Math.Pow(2.7183, -2.1367411 + 0.0009367 * this.PatientAge));
                    }

                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.VC(pParameter);
                    break;
                case GenderCode.Female:

                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.VC(pParameter);

                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // This is the same female median as EVC and IVC.
                        pParameter.PredictedValue = Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(this.Patient.Height) - 0.005517 * this.PatientAge + MSPLINE);
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.70751 * Math.Pow(2.7183, -2.22026 + 0.002956 * this.PatientAge)) / 1.038);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -9.2306 + 2.116822 * Math.Log(this.Patient.Height) - 0.005517 * this.PatientAge + MSPLINE), 1.038) - 1) / (1.038 * Math.Pow(2.718, -2.22026 + 0.002956 * this.PatientAge));
                    }

                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.VC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted LLN (Lower Limit of Normal) value for spirometry based on the African descendent reference for ERV.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for ERV.</param>
        internal override void ERV(ParameterSpiro pParameter)
        {
            // ERV uses the EVC age bands with its own coefficients.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.ERV(pParameter);


                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // The male ERV median has a steep ln(height) exponent of 3.478116, so a
                        // 10% taller patient gets about 1.1^3.478 ≈ 1.39 times the prediction.
                        pParameter.PredictedValue = Math.Pow(2.7183, -17.328650 + 3.478116 * Math.Log(this.Patient.Height) - 0.006288 * this.PatientAge + MSPLINE);
                        // L is the small constant 0.5517000, and S = e^(−1.3076160 +
                        // 0.0091770·age) grows with age: about 0.28 at age 5 and 0.56 at age 80.
                        // At 80, 1 − 1.645·L·S is about 0.49, and raised to 1/L ≈ 1.81 it leaves
                        // the LLN at roughly 0.27 × M.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.645 * (0.5517000 * Math.Pow(2.7183, -1.3076160 + 0.0091770 * this.PatientAge))) / 0.5517000);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -17.328650 + 3.478116 * Math.Log(this.Patient.Height) - 0.006288 * this.PatientAge + MSPLINE), 0.5517000) - 1) / (0.5517000 * Math.Pow(2.718, -1.3076160 + 0.0091770 * this.PatientAge));
                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.ERV(pParameter);
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 5 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.ERV(pParameter);

                    if (this.PatientAge >= 5 && this.PatientAge <= 80)
                    {
                        // The female ERV median has an ln(height) exponent of 2.8714460 and loses
                        // 0.0095730 per year of age in the exponent.
                        pParameter.PredictedValue = Math.Pow(2.7183, -14.1455130 + 2.8714460 * Math.Log(this.Patient.Height) - 0.0095730 * this.PatientAge + MSPLINE);
                        // The female L is 0.5326000, and S = e^(−1.5499200 + 0.0140900·age). The
                        // factor 1.6450000 is the same 1.645 written with more digits.
                        pParameter.LlnValue = Math.Pow(2.7183, Math.Log(pParameter.PredictedValue) + Math.Log(1 - 1.6450000 * (0.5326000 * Math.Pow(2.7183, -1.5499200 + 0.0140900 * this.PatientAge))) / 0.5326000);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Pow(pParameter.MeasuredValue / Math.Pow(2.7183, -14.1455130 + 2.8714460 * Math.Log(this.Patient.Height) - 0.0095730 * this.PatientAge + MSPLINE), 0.5326000) - 1) / (0.5326000 * Math.Pow(2.718, -1.5499200 + 0.0140900 * this.PatientAge));
                    }
                    if (this.PatientAge > 80 && this.PatientAge <= 99 && this.SecondaryPredictedProvider != null)
                        this.SecondaryPredictedProvider.ERV(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted MVV value for spirometry based on the African Descendent reference.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for MVV.</param>
        internal override void MVV(ParameterSpiro pParameter)
        {
            // This class has no MVV equations. Both genders delegate, and a null secondary
            // provider leaves pParameter untouched.
            switch (this.Patient.Gender)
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
        /// Calculates the predicted PEF60 value for spirometry based on the African Descendent reference.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for PEF60.</param>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            // PEF60 is delegated unconditionally for both genders.
            switch (this.Patient.Gender)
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
        /// Calculates the predicted PIF60 value for spirometry based on the African Descendent reference.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for PIF60.</param>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            // PIF60 also always goes to the secondary provider.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Calculates the predicted ELA value for spirometry based on the African Descendent reference.
        /// </summary>
        /// <param name="pParameter">Spirometry data parameter for ELA.</param>
        /// <param name="fev1MeasuredValue">Forced Expiratory Volume in 1 second from patient</param>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // This stays empty unless a gender branch with a qualifying age fills it, and it is
            // only passed on inside those branches.
            var getExpression = "";
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:

                    // If PatientAge carries a fraction, the int cast truncates it, so 95.9 counts
                    // as 95 and qualifies while 24.9 counts as 24 and does not. Outside 25 to 95,
                    // no calculation runs and MeasuredValue keeps its incoming value.
                    if ((int)this.PatientAge >= 25 && (int)this.PatientAge < 96)
                    {
                        // This is the male FEV1 equation solved for the ln(age) term: ln FEV1 plus
                        // the two constants, minus 2.2196·ln height, minus a fifth-degree
                        // polynomial in ageVALUE/100 placed where FEV1 has MSPLINE, all divided by
                        // 0.0574. Numbers use the invariant culture, so the decimal separator is a
                        // point on any locale. ageVALUE stays as text and is not replaced here.
                        // fev1MeasuredValue must be positive for its log to be finite.
                        getExpression = "(" + Math.Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 10.342 + 0.1589 - 2.2196 * " + Math.Log(this.Patient.Height).ToString(CultureInfo.InvariantCulture) + " - (0.3901 - 1.0579 * (ageVALUE / 100) + 1.4743 * (ageVALUE / 100)* (ageVALUE / 100)- 2.1007 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) - 0.1215 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) + 0.8873 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)))/ 0.0574";

                        // The result of Calculate.CalculateELAGLI is rounded to a whole number
                        // with Math.Round's default round-half-to-even rule and becomes
                        // MeasuredValue, which is then clamped below.
                        pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(getExpression), 0);
                    }
                    break;
                case GenderCode.Female:
                    // The female band is the same 25 to 95 after truncation.
                    if ((int)this.PatientAge >= 25 && (int)this.PatientAge < 96)
                    {
                        // The female FEV1 equation is reversed the same way, with constants 9.6987
                        // and 0.1484 and ln height coefficient 2.1211. It divides by the negative
                        // ln(age) coefficient −0.0270, which flips the sign of the numerator. The
                        // polynomial in ageVALUE/100 again sits in the MSPLINE position.
                        getExpression = "(" + Math.Log(fev1MeasuredValue).ToString(CultureInfo.InvariantCulture) + " + 9.6987 + 0.1484 - 2.1211 *" + Math.Log(this.Patient.Height).ToString(CultureInfo.InvariantCulture) + "- (0.05520 + 1.60290 * (ageVALUE / 100) - 6.48449 * (ageVALUE / 100)*(ageVALUE / 100) + 10.27228 * (ageVALUE/ 100)*(ageVALUE / 100)*(ageVALUE / 100) - 9.86298 * (ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100) + 3.88024 *(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100)*(ageVALUE / 100))) / -0.0270";


                        pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(getExpression), 0);
                    }

                    break;

            }
            // Clamping applies to any nonzero MeasuredValue, including a value left from before
            // the call when no branch above ran.
            if (pParameter.MeasuredValue != 0)
            {
                // The lower bound is the patient's own age, so a computed 20 for a patient aged 40
                // becomes 40.
                pParameter.MeasuredValue = pParameter.MeasuredValue < this.PatientAge ? this.PatientAge : pParameter.MeasuredValue;
                // The cap of 95 runs after the age floor, so a patient aged 97 with a nonzero
                // value still ends at 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // PredictedValue always holds the age cast to int, even when no calculation ran.
            pParameter.PredictedValue = (int)this.PatientAge;
        }
    }
}
