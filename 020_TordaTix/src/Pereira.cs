/*
 * Fills in reference values for one spirometric parameter at a time. Each override sets
 * PredictedValue on the ParameterSpiro it receives. It usually also sets LlnValue, and sets
 * zScoreValue when a positive measurement is present. The equation is chosen first by
 * Patient.Gender and then by PatientAge band. Within a band the path is always the same: compute a
 * raw prediction from height, age and sometimes weight, replace it with the result of
 * VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection, derive the LLN from that corrected value,
 * then scale the measured-minus-predicted gap so a measurement lying exactly on the LLN scores
 * −1.645. Ages outside a method's bands, and parameters with no equation here, are handed
 * untouched to SecondaryPredictedProvider, and when that is null the parameter keeps whatever it
 * held. Patient, PatientAge and SecondaryPredictedProvider come from BasePredicted and are only
 * read, so the only state written is the parameter object passed in.
 */
using System;
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Every override returns nothing and writes its results into the ParameterSpiro argument, so
    /// callers read PredictedValue, LlnValue and zScoreValue back from that same object after the
    /// call; several volume and ratio methods reuse the FVC, FEV1 or FEV1/FVC equations unchanged,
    /// and ELA inverts the adult FEV1 equations.
    /// </summary>
    class Pereira : BasePredicted
    {
        /// <summary>
        /// Forwards the patient, the optional reference date and the fallback provider to
        /// BasePredicted together with a fixed true flag and sets nothing itself, so every band
        /// test below relies on the PatientAge the base class exposes; a null
        /// secondaryPredictedProvider is tolerated by the ?. calls, but patients outside the
        /// covered bands then receive no values at all.
        /// </summary>
        public Pereira(BradeRio.Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) :
            base(patient, predictedReferenceDate, secondaryPredictedProvider, true) { }

        /// <summary>
        /// Per sex there are three covered bands: ages 6–14, a young band (males to 24, females to
        /// 19) and an adult band (males to 86, females to 85), with power-law fits for most young
        /// bands, a linear fit for girls 6–14, and adult linear fits whose LLN is a fixed offset
        /// instead of a percentage. Ages up to 5 and above the adult limit go to
        /// SecondaryPredictedProvider, and a Gender value other than Male or Female matches no
        /// case, leaving pParameter unchanged.
        /// </summary>
        internal override void FVC(BradeRio.ParameterSpiro pParameter)
        {
            // Sex picks the equation family first; the age bands are then tested inside each case,
            // so adding a band means editing both cases.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // The else-if chain runs in rising upper limits, so each band in effect begins
                    // just above the previous limit: a boy aged 10 fails this test and is caught
                    // by the ≤14 branch.
                    if (PatientAge <= 5)
                    {
                        // Below the covered range the whole computation is delegated, including
                        // LLN and z-score; with no secondary provider the parameter keeps its
                        // previous values.
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Math.Pow(2.7183, a·ln H + c) is, apart from 2.7183 being a rounding of
                        // Math.E, H^a·e^c, so this prediction grows as a power of height alone.
                        // Height 140: ln 140 ≈ 4.9416, ×2.7093 ≈ 13.3884, minus 12.6205 ≈ 0.7679,
                        // and e^0.7679 ≈ 2.155.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205);
                        // The corrected value overwrites the raw prediction before the LLN line
                        // reads it, so LLN and z-score both follow the correction; swapping these
                        // two lines would leave the LLN based on the uncorrected value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Proportional LLN at 79 % of the corrected prediction: 2.155 gives about
                        // 1.702.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.79;


                        // A zero or negative MeasuredValue means no z-score is written, and any
                        // zScoreValue already on the object is left as it was rather than cleared.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor pred·0.21 is exactly the predicted-minus-LLN gap, so a
                            // measurement equal to the LLN maps to −1.645. Predicted 2.155,
                            // measured 1.70: (1.70 − 2.155)·1.645 / (2.155·0.21) ≈ −0.7485 /
                            // 0.4526 ≈ −1.654.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.79));
                        }

                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Adds log-age and log-weight terms, so the result behaves like
                        // H^1.31·A^0.317·W^0.3529 times a constant; a weight of 0 makes Math.Log
                        // return −Infinity and drives the prediction to 0, and a negative weight
                        // gives NaN.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 81 % of the corrected prediction, so the z divisor below is
                        // pred·0.19.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Same −1.645-at-LLN scaling as the band above, with the gap now 19 %
                            // of the prediction.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.81));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Adult males: linear in height and age. Height 175, age 40: −3.18 +
                        // 9.0475 − 0.828 = 5.0395.
                        pParameter.PredictedValue = -3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The adult LLN is a fixed offset, so it sits 0.9 below the prediction at
                        // every height and age; 5.0395 gives 4.1395.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // With a constant gap the z-score depends only on the difference:
                            // measured 4.5 against 5.0395 gives −0.5395·1.645 / 0.9 ≈ −0.986.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.9;
                        }
                    }
                    else
                    {
                        // Males above 86 fall through every band and are delegated.
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;

                // Female bands are not the male ones: the young band stops at 19 and the adult
                // band at 85.
                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Girls 6–14 use a linear fit in height, age and weight rather than a
                        // power law. Height 140, age 10, weight 35: −2.2197 + 3.3838 + 0.561 +
                        // 0.35 = 2.0751.
                        pParameter.PredictedValue = -2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed-offset LLN in this band, 1.5981 for the example; the z divisor
                        // below is the same 0.477.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.477;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.477;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        // Power law in height, age and weight for ages 15–19; a non-positive age
                        // or weight breaks the logarithm in the same way as for the males' young
                        // band.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // (1 − 0.13) is 87 % of the prediction, and the z divisor below is the
                        // matching pred·0.13.
                        pParameter.LlnValue = pParameter.PredictedValue * (1 - 0.13);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }

                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult female linear fit. Height 165, age 40: −2.848 + 7.2765 − 0.756 =
                        // 3.6725.
                        pParameter.PredictedValue = -2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN 0.64 below the prediction, 3.0325 for the example; the z-score
                        // divides by the same constant.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.64;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.64;
                        }
                    }
                    else
                    {
                        // Women above 85 are delegated.
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;
            }

        }

        /// <summary>
        /// Same band layout and flow as FVC with FEV1 coefficients. The adult linear fits here are
        /// the equations ELA solves backwards for age, so their coefficients also appear in ELA and
        /// must change together with them for lung age to agree with predicted FEV1.
        /// </summary>
        internal override void FEV1(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Height-only power law for boys 6–14. Height 140: 4.9416·2.5431 ≈ 12.567,
                        // minus 11.8832 ≈ 0.684, giving about 1.982.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.5431 - 11.8832);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 80 %, about 1.585 for the example; the z divisor below is
                        // pred·0.2.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.8;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.8));
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Males 15–24: height, age and weight powers like the FVC equation for
                        // this band, with smaller exponents.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.2158 + Math.Log(PatientAge) * 0.19 + Math.Log(Patient.Weight) * 0.3077 - 6.683);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 82 % of the prediction; the z divisor below is pred·0.18.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.82;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.82));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Adult male FEV1. Height 175, age 40: −0.789 + 5.915 − 1.008 = 4.118.
                        pParameter.PredictedValue = -0.789 + 0.0338 * Patient.Height - 0.0252 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Constant 0.76 offset, so 4.118 gives an LLN of 3.358.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.76;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Measured 3.5: (3.5 − 4.118)·1.645 / 0.76 ≈ −1.338.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.76;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Girls 6–14 linear fit with weight. The FVC example inputs (140, 10, 35)
                        // give −2.124 + 3.2704 + 0.499 + 0.28 = 1.9254.
                        pParameter.PredictedValue = -2.124 + (Patient.Height * 0.02336) + (PatientAge * 0.0499) + (Patient.Weight * 0.008);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN 0.429 below the prediction; the z-score divides by the same 0.429.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.429;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.429;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        // Girls 15–19: power law in height, age and weight with FEV1 exponents.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.9293 + Math.Log(PatientAge) * 0.2255 + Math.Log(Patient.Weight) * 0.1105 - 9.81);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 87 %, matched by the pred·0.13 divisor below.
                        pParameter.LlnValue = pParameter.PredictedValue * (1 - 0.13);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult female FEV1. Height 165, age 40: −1.353 + 5.181 − 0.812 = 3.016;
                        // ELA inverts this same line for women.
                        pParameter.PredictedValue = -1.353 + 0.0314 * Patient.Height - 0.0203 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed 0.61 offset, equal to the z divisor below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.61;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.61;
                        }
                    }
                    else
                    {
                        // Women above 85 are delegated.
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Covers adults only: men over 24 up to 86 and women over 19 up to 85. Every child and
        /// young patient, and anyone older, goes to SecondaryPredictedProvider.
        /// </summary>
        internal override void PEF(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Unlike FVC and FEV1 there is no child band here, so the first test already
                    // sends all males up to 24 to the fallback.
                    if (PatientAge <= 24)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Roughly H^0.83·A^−0.114·e^−1.432: rises with height, falls slowly with
                        // age. Height 175, age 40: 0.83·5.1648 − 0.114·3.6889 − 1.432 ≈ 2.4343,
                        // giving about 11.41.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 0.83 - Math.Log(PatientAge) * 0.114 - 1.432);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 76 % of the corrected prediction; the z divisor below is the
                        // matching 24 %.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.76;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Measured 9 against 11.41: (9 − 11.41)·1.645 / (11.41·0.24) ≈ −1.448.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.24);
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    // Girls and women up to 19 are delegated.
                    if (PatientAge <= 19)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Steeper height exponent and lower intercept than the male equation.
                        // Height 165, age 40: 1.442·5.1059 − 0.125·3.6889 − 4.863 ≈ 2.0387, giving
                        // about 7.68.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.442 - Math.Log(PatientAge) * 0.125 - 4.863);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Same 76/24 split between LLN and z divisor as the male band.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.76;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.24);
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
        /// FEF75 for adults only: men 25–86 from age alone, women 20–85 from height and age; all
        /// other ages are delegated.
        /// </summary>
        internal override void FEF75(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Age-only power law e^4.462·A^−1.071, so height has no effect for men.
                        // Age 40: 4.462 − 1.071·3.6889 ≈ 0.5112, giving about 1.667.
                        pParameter.PredictedValue = Math.Pow(2.7183, 4.462 - Math.Log(PatientAge) * 1.071);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 60 %, about 1.000 for the example, with a 40 % z divisor.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.6;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.6));
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Women: height and age powers. Height 165, age 40: 1.097·5.1059 −
                        // 0.952·3.6889 − 1.922 ≈ 0.1674, giving about 1.182.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.097 - Math.Log(PatientAge) * 0.952 - 1.922);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 53 %, about 0.627 for the example; the z divisor below is
                        // pred·0.47.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.53;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.53));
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
        /// FEF25–75 uses the usual child, young and adult bands. The adult male equation uses age
        /// only, and the males' 15–24 equation uses height and weight but not age.
        /// </summary>
        internal override void FEF2575(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Height-only power law for boys 6–14, with LLN at 78 % and a 22 %
                        // divisor.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.8309 - 8.5219);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.78;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.78));
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Males 15–24: height and weight powers with no age term; LLN at 68 %.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 0.7513 + Math.Log(Patient.Weight) * 0.3303 - 3.653);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.68;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.68));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Age-only for adult men. Age 40: 3.93 − 0.687·3.6889 ≈ 1.3957, giving
                        // about 4.038, with an LLN of about 2.382 at 59 %.
                        pParameter.PredictedValue = Math.Pow(2.7183, 3.93 - Math.Log(PatientAge) * 0.687);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.59;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.59));
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Girls 6–14 and 15–19 share this power law in height and age; only their
                        // LLN percentages differ, 74 % here and 91 % in the next band.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.0561 + (Math.Log(PatientAge) * 0.2791) - 9.9287);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.74;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // pred·0.26 is the gap to the 74 % LLN, so the LLN again maps to
                            // −1.645.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.26);
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        // Same prediction as the band above but with a 91 % LLN. The divisor
                        // shrinks from pred·0.26 to pred·0.09, so the same shortfall gives a
                        // z-score about 2.9 times larger.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.0561 + (Math.Log(PatientAge) * 0.2791) - 9.9287);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.91;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.91));
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult women: height and age powers. Height 165, age 40: 0.998·5.1059 −
                        // 0.588·3.6889 − 1.852 ≈ 1.0747, giving about 2.929.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 0.998 - Math.Log(PatientAge) * 0.588 - 1.852);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 57 %, about 1.670 for the example.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.57;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.57));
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
        /// There is no equation for FET here: every patient is delegated regardless of sex or age,
        /// and with no secondary provider nothing is set.
        /// </summary>
        internal override void FET(BradeRio.ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Ratio parameter. The child and young bands use a fixed prediction and a fixed LLN, while
        /// adults use a linear fit in height and age with a fixed offset. In the fixed bands the z
        /// divisor equals the gap between the two constants, e.g. 93 − 83 = 10.
        /// </summary>
        internal override void FEV1_FVC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // A fixed prediction still goes through the correction call, so that step
                        // applies to the ratios as well.
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The LLN is a constant, not derived from the corrected prediction, so a
                        // correction that moves PredictedValue leaves the LLN at 83 and the z
                        // divisor at 10.
                        pParameter.LlnValue = 83;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 10;
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Males 15–24: fixed 94 with LLN 82, a gap of 12.
                        pParameter.PredictedValue = 94;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 82;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 12;
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // The adult male ratio falls with both height and age. Height 175, age 40:
                        // 120.3 − 30.625 − 7.88 = 81.795.
                        pParameter.PredictedValue = 120.3 - 0.175 * Patient.Height - 0.197 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Constant 7.6 offset, 74.195 for the example.
                        pParameter.LlnValue = pParameter.PredictedValue - 7.6;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Measured 70: (70 − 81.795)·1.645 / 7.6 ≈ −2.553.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 7.6;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Girls 6–14: fixed 93 with LLN 81, a gap of 12.
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 12;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        // Girls 15–19: fixed 97 with LLN 88, a gap of 9.
                        pParameter.PredictedValue = 97;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 88;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 9;
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult women. Height 165, age 40: 111.5 − 23.1 − 6.32 = 82.08, with an
                        // LLN of 73.58.
                        pParameter.PredictedValue = 111.5 - 0.14 * Patient.Height - 0.158 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.5;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 8.5;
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
        /// Coefficients, bands, LLN rules and z scaling are identical to FVC band for band, which
        /// is what makes predicted FEV6 and FVC equal for the same patient; VC, EVC, IVC and FIVC
        /// repeat the same set.
        /// </summary>
        internal override void FEV6(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 140 gives the same 2.155 prediction and 1.702 LLN as FVC.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.79;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.79));
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.81));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        pParameter.PredictedValue = -3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Adult offset 0.9, as in FVC.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.9;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = -2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.477;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.477;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // (1 − 0.13) equals the 0.87 written in VC, IVC, EVC and FIVC for this
                        // band.
                        pParameter.LlnValue = pParameter.PredictedValue * (1 - 0.13);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }

                    }
                    else
                    if (PatientAge <= 85)
                    {
                        pParameter.PredictedValue = -2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.64;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.64;
                        }
                    }
                    else
                    {
                        // Women above 85 are delegated.
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEV3 takes each FVC equation and multiplies it by 0.95. An LLN offset is multiplied by
        /// 0.95 too; an LLN factor applies to the prediction, which already carries the 0.95.
        /// </summary>
        internal override void FEV3(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Boys 6–14: FVC power law times 0.95; the height-140 value 2.155 becomes
                        // about 2.047.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN is 0.8 of the already scaled prediction, about 1.638 for the
                        // example.
                        pParameter.LlnValue = pParameter.PredictedValue * (1 - 0.2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor pred·(1 − 0.8) is exactly the gap to that LLN, so a
                            // measurement on the LLN still scores −1.645.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.8));
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Males 15–24: the FVC power law in height, age and weight, times 0.95.
                        pParameter.PredictedValue = (Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487)) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN is 0.81 of the scaled prediction, and the divisor below is the
                        // matching 0.19.
                        pParameter.LlnValue = (pParameter.PredictedValue * (1 - 0.19));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.81));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Adult men: the adult FVC line times 0.95. This band ends at 86, as in
                        // FVC, so men above 86 are delegated. Height 175, age 40:
                        // 5.0395·0.95 ≈ 4.7875.
                        pParameter.PredictedValue = (-3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Offset 0.9·0.95 = 0.855 below the scaled prediction; 4.7875 gives
                        // 3.9325.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9 * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Divides by the same 0.855 offset.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (0.9 * 0.95);
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Girls 6–14: linear FVC fit times 0.95; the example 2.0751 becomes about
                        // 1.9713.
                        pParameter.PredictedValue = (-2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01)) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Offset 0.477·0.95 = 0.45315.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.477 * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Multiplying by 100 and dividing by 45.315 equals dividing by
                            // 0.45315, the LLN offset above, so the usual −1.645 at the LLN holds.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 100) / 45.315;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        // Girls 15–19: FVC power law times 0.95.
                        pParameter.PredictedValue = (Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562)) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN is 0.87 of the scaled prediction; the divisor below uses 1 − 0.87.
                        pParameter.LlnValue = (pParameter.PredictedValue * (1 - 0.13));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.87));
                        }

                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult women: FVC line times 0.95; 3.6725 becomes about 3.4889.
                        pParameter.PredictedValue = (-2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Offset 0.64·0.95 = 0.608, giving about 2.8809 for the example.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.64 * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The ×100 in numerator and denominator cancel, leaving a division by
                            // 0.608.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 100) / (0.64 * 0.95 * 100);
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
        /// The predicted ratio is built from the FEV1 and FVC equations of the same band. Each part
        /// is rounded to two decimals before dividing and scaling by 100. No LLN or z-score is set,
        /// so those fields keep their earlier values. Unlike every other method, boys up to 5 get a
        /// computed value here instead of delegation.
        /// </summary>
        internal override void FEV1_FEV6(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        // Boys up to 5: ratio of two linear height-and-age fits that appear
                        // nowhere else in this class. Applying ×100 to the numerator before
                        // dividing gives the same result as scaling afterwards.
                        pParameter.PredictedValue = (Math.Round((-2.19 + 0.0414 * Patient.Height - 0.0244 * PatientAge), 2) * 100) / (Math.Round((-4.65 + 0.06 * Patient.Height - 0.0214 * PatientAge), 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Ratio of the boys' 6–14 FEV1 and FVC power laws. Height 140: 1.982 and
                        // 2.155 round to 1.98 and 2.16, giving 1.98 / 2.16 ·100 ≈ 91.67.
                        pParameter.PredictedValue = (Math.Round(Math.Pow(2.7183, Math.Log(Patient.Height) * 2.5431 - 11.8832), 2) / Math.Round(Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205), 2)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Males 15–24: the rounded FEV1 power law over the rounded FVC power law,
                        // both in height, age and weight.
                        pParameter.PredictedValue = (Math.Round(Math.Pow(2.7183, Math.Log(Patient.Height) * 1.2158 + Math.Log(PatientAge) * 0.19 + Math.Log(Patient.Weight) * 0.3077 - 6.683), 2) / (Math.Round(Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487), 2))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Height 175, age 40: 4.118 rounds to 4.12 and 5.0395 to 5.04, giving 4.12
                        // / 5.04 ·100 ≈ 81.75.
                        pParameter.PredictedValue = (Math.Round(-0.789 + 0.0338 * Patient.Height - 0.0252 * PatientAge, 2) / Math.Round(-3.18 + (0.0517 * Patient.Height) - 0.0207 * PatientAge, 2)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        // Girls up to 5 are delegated, unlike boys of the same age.
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Girls 6–14. Height 140, age 10, weight 35: 1.9254 and 2.0751 round to
                        // 1.93 and 2.08, giving about 92.79.
                        pParameter.PredictedValue = (Math.Round(-2.124 + (Patient.Height * 0.02336) + (PatientAge * 0.0499) + (Patient.Weight * 0.008), 2) / Math.Round(-2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01), 2)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        // Girls 15–19: rounded FEV1 over rounded FVC power laws in height, age and
                        // weight.
                        pParameter.PredictedValue = (Math.Round(Math.Pow(2.7183, Math.Log(Patient.Height) * 1.9293 + Math.Log(PatientAge) * 0.2255 + Math.Log(Patient.Weight) * 0.1105 - 9.81), 2) / Math.Round(Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562), 2)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult women. Height 165, age 40: 3.016 rounds to 3.02 and 3.6725 to
                        // 3.67, giving about 82.29.
                        pParameter.PredictedValue = (Math.Round(-1.353 + 0.0314 * Patient.Height - 0.0203 * PatientAge, 2) / Math.Round(-2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge, 2)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// There is no FEF25 equation: both sexes are delegated at every age, and other Gender
        /// values get nothing.
        /// </summary>
        internal override void FEF25(BradeRio.ParameterSpiro pParameter)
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
        /// Covered only from 25 through 86 in both sexes, with one inclusive range test per sex.
        /// Younger and older patients therefore share the single else branch and are delegated.
        /// </summary>
        internal override void FEF50(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((PatientAge >= 25 && PatientAge <= 86))
                    {
                        // Age-only power law for men. Age 40: 3.552 − 0.529·3.6889 ≈ 1.6006,
                        // giving about 4.956.
                        pParameter.PredictedValue = Math.Pow(2.7183, 3.552 - Math.Log(PatientAge) * 0.529);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 60 %, with a 40 % z divisor.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.6;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.6));
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEF50(pParameter);
                    }
                    // return ends the method at the same point break would, because nothing
                    // follows the switch.
                    return;

                case GenderCode.Female:
                    // The female range also runs to 86, one year beyond the female bands in most
                    // other methods.
                    if ((PatientAge >= 25 && PatientAge <= 86))
                    {
                        // Women: height and age powers. Height 165, age 40: 0.839·5.1059 −
                        // 0.44·3.6889 − 1.369 ≈ 1.2918, giving about 3.639.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 0.839 - Math.Log(PatientAge) * 0.44 - 1.369);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 56 %, about 2.038 for the example; the divisor below is
                        // pred·0.44.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.56;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.56));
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
        /// Bands, equations, LLNs and z scaling are the same as FVC, so FIVC and FVC predictions
        /// match for any patient.
        /// </summary>
        internal override void FIVC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Proportional 79 % LLN, as in the FVC band for boys 6–14.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.79;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.79));
                        }

                    }
                    else
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.81));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        pParameter.PredictedValue = -3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Adult male offset 0.9; height 175, age 40 again gives 5.0395 and 4.1395.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.9;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = -2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.477;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.477;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.87 equals the (1 − 0.13) that FVC writes for this band.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.87;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        pParameter.PredictedValue = -2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.64;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.64;
                        }
                    }
                    else
                    {
                        // Women above 85 are delegated.
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Bands, equations, LLNs and z scaling are the same as FEV1.
        /// </summary>
        internal override void FIV1(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Boys' FEV1 power law; height 140 again gives about 1.982.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.5431 - 11.8832);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.8;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.8));
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.2158 + Math.Log(PatientAge) * 0.19 + Math.Log(Patient.Weight) * 0.3077 - 6.683);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.82;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.82));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Adult male FEV1 line; height 175, age 40 gives 4.118, LLN 3.358.
                        pParameter.PredictedValue = -0.789 + 0.0338 * Patient.Height - 0.0252 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.76;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.76;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = -2.124 + (Patient.Height * 0.02336) + (PatientAge * 0.0499) + (Patient.Weight * 0.008);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed 0.429 offset, as in FEV1 for girls 6–14.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.429;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.429;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.9293 + Math.Log(PatientAge) * 0.2255 + Math.Log(Patient.Weight) * 0.1105 - 9.81);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.87;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        pParameter.PredictedValue = -1.353 + 0.0314 * Patient.Height - 0.0203 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed 0.61 offset, as in the adult female FEV1 band.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.61;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.61;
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
        /// Same fixed child values and the same adult linear ratio fits as FEV1_FVC.
        /// </summary>
        internal override void FIV1_FIVC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed LLN that the correction does not touch; the divisor 10 is 93 − 83.
                        pParameter.LlnValue = 83;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 10;
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = 94;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 82;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 12;
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Adult men: height 175, age 40 again yields 81.795 with an LLN of 74.195.
                        pParameter.PredictedValue = 120.3 - 0.175 * Patient.Height - 0.197 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 7.6;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 7.6;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 12;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = 97;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 88;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 9;
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult women: the same line as FEV1_FVC, with the same 8.5 offset and
                        // divisor.
                        pParameter.PredictedValue = 111.5 - 0.14 * Patient.Height - 0.158 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.5;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 8.5;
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
        /// Uses the PEF equations and bands for men. Women keep the PEF prediction but take a 75 %
        /// LLN with a 25 % divisor instead of PEF's 76/24 split.
        /// </summary>
        internal override void PIF(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 0.83 - Math.Log(PatientAge) * 0.114 - 1.432);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Male LLN at 76 %, as in PEF.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.76;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.24);
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.442 - Math.Log(PatientAge) * 0.125 - 4.863);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Women's LLN at 75 %, so the z divisor below is pred·0.25; the
                        // height-165, age-40 prediction of about 7.68 gives about 5.76.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.75;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.25);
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
        /// Copies FEV1_FVC's fixed child values and its adult linear fits.
        /// </summary>
        internal override void FEV1_VC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed LLN 83 with divisor 10, independent of the corrected prediction.
                        pParameter.LlnValue = 83;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 10;
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = 94;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 82;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 12;
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Height 180, age 60: 120.3 − 31.5 − 11.82 = 76.98, with an LLN of 69.38.
                        pParameter.PredictedValue = 120.3 - 0.175 * Patient.Height - 0.197 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 7.6;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 7.6;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 12;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = 97;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 88;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 9;
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Height 160, age 60: 111.5 − 22.4 − 9.48 = 79.62, with an LLN of 71.12.
                        pParameter.PredictedValue = 111.5 - 0.14 * Patient.Height - 0.158 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.5;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 8.5;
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
        /// For both sexes, ages 6 through 86 get a fixed prediction of 95, which is 100 × the 0.95
        /// factor FEV3 applies to the FVC prediction. The value is passed through the correction,
        /// and no LLN or z-score is set.
        /// </summary>
        internal override void FEV3_FVC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // There is no band split between children and adults here: one constant
                        // covers everything from 6 to 86.
                        pParameter.PredictedValue = 95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Women also run to 86 here, not 85.
                        pParameter.PredictedValue = 95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Bands, equations, LLNs and z scaling are the same as FVC.
        /// </summary>
        internal override void EVC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 79 % LLN with the matching 21 % divisor.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.79;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.79));
                        }
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.81));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Height 180, age 60: −3.18 + 9.306 − 1.242 = 4.884, with an LLN of 3.984.
                        pParameter.PredictedValue = -3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.9;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = -2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.477;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.477;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 87 % LLN, matched by the pred·0.13 divisor below.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.87;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        pParameter.PredictedValue = -2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.64;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.64;
                        }
                    }
                    else
                    {
                        // Women above 85 are delegated.
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Bands, equations, LLNs and z scaling are the same as FVC.
        /// </summary>
        internal override void IVC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.79;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.79));
                        }

                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Males 15–24 power law in height, age and weight; a zero weight drives
                        // the prediction to 0 as in FVC.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.81));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        pParameter.PredictedValue = -3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed 0.9 offset.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.9;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = -2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.477;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.477;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.87;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Height 160, age 60: −2.848 + 7.056 − 1.134 = 3.074, with an LLN of
                        // 2.434.
                        pParameter.PredictedValue = -2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.64;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.64;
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
        /// Sets only PredictedValue, with no LLN or z-score. Most bands take the FVC equation for
        /// the same band and add a height- and age-dependent term. Boys up to 5 use a quadratic in
        /// height on its own, and girls up to 5 are delegated.
        /// </summary>
        internal override void IC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        // Collects to a quadratic in height with no age or weight term: constants
                        // −3.3756 − 9.3716 − 1.0519 = −13.7991, linear coefficient 0.0409 +
                        // 0.14152 + 0.0127 = 0.19512, and −0.000602·H².
                        pParameter.PredictedValue = -3.3756 + 0.0409 * Patient.Height - 9.3716 + 0.14152 * Patient.Height - 0.000602 * Math.Pow(Patient.Height, 2) - 1.0519 + 0.0127 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 11)
                    {
                        // Boys 6–11: the FVC power law minus (H^3.298 / 7974482 − H^3.099 /
                        // 6172840).
                        pParameter.PredictedValue = Math.Pow(2.7183, (Math.Log(Patient.Height) * 2.7093 - 12.6205)) - (Math.Pow(Patient.Height, 3.298) / 7974482 - Math.Pow(Patient.Height, 3.099) / 6172840);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Boys above 11 up to 14: the FVC power law plus 2.45 − 0.0256·H +
                        // 0.0117·A. The same added term is used in the next two male bands.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 24)
                    {
                        // Males 15–24: the FVC power law in height, age and weight plus the same
                        // added term.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Adult men: the FVC line plus the added term. Height 175, age 40: 5.0395
                        // + 2.45 − 4.48 + 0.468 = 3.4775.
                        pParameter.PredictedValue = (-3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        SecondaryPredictedProvider?.IC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.IC(pParameter);
                    }
                    else
                    if (PatientAge <= 10)
                    {
                        // Girls 6–10: the FVC linear fit plus 1.373 − 0.01494·H. Height 140, age
                        // 10, weight 35: 2.0751 + 1.373 − 2.0916 = 1.3565.
                        pParameter.PredictedValue = (-2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01)) + 1.373 - 0.01494 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        // Girls above 10 up to 14 switch to 0.761 − 0.01632·H + 0.017·A, which is
                        // also used for both older female bands.
                        pParameter.PredictedValue = (-2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01)) + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        // Girls 15–19: the FVC power law plus the same added term.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562) + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult women. Height 165, age 40: 3.6725 + 0.761 − 2.6928 + 0.68 =
                        // 2.4207.
                        pParameter.PredictedValue = (-2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge) + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        SecondaryPredictedProvider?.IC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Bands, equations, LLNs and z scaling are the same as FVC.
        /// </summary>
        internal override void VC(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 2.7093 - 12.6205);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 79 % LLN for boys 6–14.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.79;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.79));
                        }

                    }
                    else
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.31 + Math.Log(PatientAge) * 0.317 + Math.Log(Patient.Weight) * 0.3529 - 7.6487);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.81;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.81));
                        }
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // Adult male line; height 175, age 40 gives 5.0395.
                        pParameter.PredictedValue = -3.18 + 0.0517 * Patient.Height - 0.0207 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.9;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 5)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }
                    else
                    if (PatientAge <= 14)
                    {
                        pParameter.PredictedValue = -2.2197 + (Patient.Height * 0.02417) + (PatientAge * 0.0561) + (Patient.Weight * 0.01);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.477;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.477;
                        }
                    }
                    else
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.7374 + Math.Log(PatientAge) * 0.2823 + Math.Log(Patient.Weight) * 0.1491 - 9.0562);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 87 % LLN for girls 15–19.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.87;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.13);
                        }
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Adult female line; height 165, age 40 gives 3.6725 with an LLN of
                        // 3.0325.
                        pParameter.PredictedValue = -2.848 + 0.0441 * Patient.Height - 0.0189 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.64;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 0.64;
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
        /// There is no ERV equation: both sexes are delegated at every age.
        /// </summary>
        internal override void ERV(BradeRio.ParameterSpiro pParameter)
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

        /// <summary>
        /// Adults only, with range tests like FEF50: men 25–86 and women 25–85. Everyone else is
        /// delegated. Both adult equations are linear, with a fixed LLN offset.
        /// </summary>
        internal override void MVV(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((PatientAge >= 25 && PatientAge <= 86))
                    {
                        // Height 175, age 40: −164.6 − 42.4 + 376.25 = 169.25.
                        pParameter.PredictedValue = (-164.6 + (-1.06 * PatientAge) + 2.15 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Fixed offset of 39, 130.25 for the example; the z divisor below is the
                        // same 39.
                        pParameter.LlnValue = (pParameter.PredictedValue - 39);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Measured 150: (150 − 169.25)·1.645 / 39 ≈ −0.812.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 39.0;
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.MVV(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if ((PatientAge >= 25 && PatientAge <= 85))
                    {
                        // Height 165, age 40: 344.85 − 37.6 − 162.9 = 144.35, with an LLN of
                        // 104.35.
                        pParameter.PredictedValue = (2.09 * Patient.Height - 0.94 * PatientAge - 162.9);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 40;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Divides by the same 40 used for the LLN offset.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / 40;
                        }

                    }
                    else
                    {
                        SecondaryPredictedProvider?.MVV(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses the PEF equations multiplied by 60, with proportional LLNs. The male bands keep
        /// PEF's 76/24 split, while the female band uses 75/25 as PIF does.
        /// </summary>
        internal override void PEF60(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // The height-175, age-40 PEF of about 11.41 becomes about 684.4.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 0.83 - Math.Log(PatientAge) * 0.114 - 1.432) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 76 % of the scaled value, about 520.2 for the example.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.76;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.24);
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // Height 165, age 40: the female PEF of about 7.68 becomes about 460.8.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.442 - Math.Log(PatientAge) * 0.125 - 4.863) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LLN at 75 %, so the divisor below is pred·0.25.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.75;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.25);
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
        /// Same as PEF60, except that women up to 24, not 19, are delegated.
        /// </summary>
        internal override void PIF60(BradeRio.ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    }
                    else
                    if (PatientAge <= 86)
                    {
                        // The male PEF power law times 60, as in PEF60.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 0.83 - Math.Log(PatientAge) * 0.114 - 1.432) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.76;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.24);
                        }
                    }
                    else
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    // The female fallback band reaches 24 here, so women aged 20–24 are delegated.
                    if (PatientAge <= 24)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    }
                    else
                    if (PatientAge <= 85)
                    {
                        // The female PEF power law times 60, with LLN at 75 %.
                        pParameter.PredictedValue = Math.Pow(2.7183, Math.Log(Patient.Height) * 1.442 - Math.Log(PatientAge) * 0.125 - 4.863) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue * 0.75;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * 0.25);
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
        /// Writes the estimated lung age into pParameter.MeasuredValue and the patient's actual age
        /// into PredictedValue. For men 25–86 and women 20–69, the corrected FEV1 is put into the
        /// adult FEV1 equation a + b·H − c·A and solved for A. Other patients get the secondary
        /// provider's estimate, which is then clamped the same way.
        /// </summary>
        internal override void ELA(BradeRio.ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((PatientAge >= 25 && PatientAge <= 86))
                    {
                        // Solving −0.789 + 0.0338·H − 0.0252·A = F for A gives (−F − 0.789 +
                        // 0.0338·H) / 0.0252. Height 175, corrected FEV1 3.5: (−3.5 − 0.789 +
                        // 5.915) / 0.0252 = 1.626 / 0.0252 ≈ 64.5, rounded to 65. Math.Round's
                        // default sends exact .5 to the even neighbour.
                        pParameter.MeasuredValue = Math.Round(((-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - 0.789 + 0.0338 * Patient.Height) / 0.0252), 0);
                    }
                    else
                    {
                        // Whatever the secondary provider writes into MeasuredValue is clamped
                        // below. If the provider is null, the incoming MeasuredValue is clamped
                        // instead.
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }
                    break;

                case GenderCode.Female:
                    // The female range is narrower (20–69) than the female adult bands of the
                    // other methods, so women above 69 go to the secondary provider.
                    if ((PatientAge >= 20 && PatientAge <= 69))
                    {
                        // The same inversion of the adult female FEV1 line. Height 165, corrected
                        // FEV1 2.5: (−2.5 − 1.353 + 5.181) / 0.0203 = 1.328 / 0.0203 ≈ 65.4,
                        // rounded to 65.
                        pParameter.MeasuredValue = Math.Round(((-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - 1.353 + 0.0314 * Patient.Height) / 0.0203), 0);
                    }
                    else
                    {
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }
                    break;
            }

            // Zero counts as no estimate and is skipped, so a result that rounds to 0 is not
            // raised to the patient's age. Any other value, including a negative one, is clamped
            // to [PatientAge, 95]: a computed 30 for a 40-year-old becomes 40, and 110 becomes 95.
            if (pParameter.MeasuredValue != 0)
            {
                // The lower bound is applied first, so for a patient older than 95 the upper bound
                // wins and the result is 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }

            // Set on every path, including when MeasuredValue stayed 0 or a Gender value matched
            // neither case.
            pParameter.PredictedValue = PatientAge;
        }

    }
}
