/*
 * Fills spirometry reference values for one patient: each override receives a ParameterSpiro and
 * writes a predicted value into it and, for most single indices, a lower limit of normal (LLN) and
 * a z-score, choosing the equation by gender and age band. Children mostly get power-of-height
 * equations and adults from 19 to 69 get linear height-and-age equations. All indices but ELA hand
 * ages 70 to 99 to the secondary provider supplied at construction. In each equation branch the
 * raw prediction is stored in PredictedValue and then replaced by the result of
 * VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection. Ratio indices rebuild their numerator and
 * denominator from the single-index equations, and ELA solves the adult FEV1 equation for age to
 * turn a measured FEV1 into a lung age. A gender other than Male or Female matches no case, so
 * pParameter stays untouched except in FET and ELA.
 */
namespace TordaTix
{
    using BradeRio;
    using System;

    /// <summary>
    /// Each override writes into the ParameterSpiro it is given instead of returning a value, and
    /// the caller reads PredictedValue, LlnValue and zScoreValue afterwards. A field that the
    /// chosen branch does not assign keeps whatever it held before the call. A parameter object
    /// reused across calls can therefore carry an LLN or z-score from an earlier computation into a
    /// branch that sets only PredictedValue.
    /// </summary>
    internal class Barcellona_Zapletal : BasePredicted
    {
        /// <summary>
        /// Forwards every argument to BasePredicted and passes shouldInitializeErsKnudson as true.
        /// The class keeps no state of its own; every calculation reads Patient, PatientAge and
        /// SecondaryPredictedProvider back through the base.
        /// </summary>
        internal Barcellona_Zapletal(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, shouldInitializeErsKnudson: true)
        {
        }

        /// <summary>
        /// FVC by gender and age band. The three age tests are separate ifs, not an else-if chain,
        /// so the code relies on the bands [0,19), [19,70) and [70,99] never overlapping. An age of
        /// 100 or more, a negative age, or a gender outside Male and Female matches no branch and
        /// leaves pParameter as it was.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Gender is switched on as an int and compared with GenderCode values cast the same
            // way. There is no default case, so any other code falls straight out of the switch.
            switch ((int)base.Patient.Gender)
            {                
                case (int)GenderCode.Male:
                    // Age is compared as (int)PatientAge throughout the class. If PatientAge
                    // carries a fraction, the cast drops it, so 18.9 still falls in this under-19
                    // band.
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19) 
                    { 
                    //FVC (log) = -2.9236 + 2.936 x Log10 Height
                       pParameter.PredictedValue = Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                       // The line above evaluates 10^(−2.9236 + 2.936·log10 Height): the natural
                       // log times 1/ln 10 is log10. It then divides by 1000, which for Height 150
                       // gives about 2.92, on the same scale as the adult result. The raw value is
                       // stored first so that pParameter carries it into EthnicGroupCorrection,
                       // and the returned value replaces it.
                       pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                       // LLN repeats the raw formula with 0.0624 taken off the exponent, which
                       // equals the raw prediction times 10^−0.0624 ≈ 0.866; for Height 150 that
                       // is about 2.53. It is rebuilt from the formula rather than read from
                       // PredictedValue, so it does not pass through the ethnic correction.
                       pParameter.LlnValue = Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0624) / 1000.0;
                        // A z-score is written only for a positive measurement. With MeasuredValue
                        // 0 or below, zScoreValue keeps its earlier value.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Treats the log-scale gap as 1.645 standard deviations. The divisor
                            // P·(1 − 10^−0.0624) ≈ 0.134·P is the distance from P down to P·0.866,
                            // so a measurement at P·0.866 scores exactly −1.645. Example: P = 2.92
                            // and a measured 2.5 give (−0.42 × 1.645) / 0.391 ≈ −1.77. A
                            // PredictedValue of 0 makes the divisor 0, and the double result
                            // becomes infinite or NaN rather than throwing.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0624)));
                        }
                    }
                    // Adult band, ages 19 to 69 inclusive. Height 175 and age 40 give −6.055 +
                    // 11.865 − 0.588 = 5.222 before correction.
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70) 
                    { 
                        //FVC = -6.055 + 0.0678 x Height - 0.0147 x Age
                        pParameter.PredictedValue = -6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge;
                        // In the adult branches the correction runs before LLN and z-score, so
                        // both are derived from the corrected PredictedValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.87185 is 1.645 × 0.53, and 0.53 is the divisor used for the z-score
                        // below, so LLN sits 1.645 standard deviations under the prediction. The
                        // 5.222 example gives 4.350.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.87185;                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            // With a standard deviation of 0.53, a measured 4.5 against 5.222
                            // gives (4.5 − 5.222) / 0.53 ≈ −1.36. A measurement exactly at LLN
                            // scores −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.53;
                        }
                    }
                    // Ages 70 to 99 are handed to the secondary provider with the same pParameter,
                    // which it fills in place. When no secondary provider was given, the
                    // null-conditional call does nothing and pParameter keeps its previous
                    // contents.
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    // Female children get their own coefficients: 10^(−2.704 + 2.8181·log10
                    // Height) / 1000 gives about 2.68 for Height 150.
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FVC (log) = -2.704 + 2.8181 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The female child LLN factor is 10^−0.0894 ≈ 0.814 of the raw prediction,
                        // so the Height 150 example gives about 2.18.
                        pParameter.LlnValue = Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0894) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Same 1.645 scheme as the male child z-score, with the offset 0.0894,
                            // so the divisor is P·(1 − 0.814) ≈ 0.186·P.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0894)));
                        }
                    }
                    // Height 165 and age 40 give −2.825 + 7.491 − 0.844 = 3.822 before correction.
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FVC = -2.825 + 0.0454 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.662935 is 1.645 × 0.403, tying LLN to the z-score divisor below. The
                        // 3.822 example gives 3.159.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.662935;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.403;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEV1 has the same layout as FVC: a power law of height for children, a linear
        /// height-and-age equation for adults, and delegation from 70. The same coefficients are
        /// written out again, separately, in FIV1 and in the numerators of FEV1_FEV6 and FEV1_VC,
        /// so editing them here leaves those places unchanged.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV1 (log) = -2.8652 + 2.8729 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.8652 + 2.8729 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The LLN factor is 10^−0.076 ≈ 0.840. Height 150 gives a raw prediction
                        // near 2.44 and an LLN near 2.04.
                        pParameter.LlnValue = Math.Pow(10.0, -2.8652 + 2.8729 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.076) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 0.840 of the corrected prediction scores −1.645
                            // here.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.076)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV1 = -3.837 + 0.0499 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -3.837 + 0.0499 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 175 and age 40 give −3.837 + 8.7325 − 0.844 = 4.0515. Subtracting
                        // 0.7238, which is 1.645 × 0.44, puts LLN at 3.328.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7238;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.44;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV1 (log) = -2.6056 + 2.7413 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.6056 + 2.7413 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Female child: Height 150 gives about 2.29 raw, and the factor 10^−0.0966
                        // ≈ 0.801 puts LLN near 1.83.
                        pParameter.LlnValue = Math.Pow(10.0, -2.6056 + 2.7413 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0966) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0966)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV1 = -1.232 + 0.0317 x Height - 0.025 x Age
                        pParameter.PredictedValue = -1.232 + 0.0317 * base.Patient.Height - 0.025 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.505015 is 1.645 × 0.307. Height 165 and age 40 give −1.232 + 5.2305 −
                        // 1.0 = 2.9985 and an LLN of 2.4935.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.505015;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.307;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// In PEF the child branches do not divide by 1000, unlike the volume indices. The power
        /// law alone already gives a value on the adult scale: Height 150 gives about 5.30, against
        /// 9.93 for an adult male of Height 175 and age 40.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // PEF (log) = -4.3722 + 2.3422 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The LLN factor is 10^−0.1434 ≈ 0.719, so Height 150 gives an LLN of
                        // about 3.81.
                        pParameter.LlnValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        // PEF = -5.773 + 0.0945 x Height - 0.0209 x Age
                        pParameter.PredictedValue = -5.773 + 0.0945 * base.Patient.Height - 0.0209 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 2.41815 is 1.645 × 1.47. Height 175 and age 40 give 9.9285 and an LLN of
                        // 7.510.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.41815;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement 1.47 below the prediction scores −1; at LLN it scores
                            // −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.47;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    // Female children get the male child equation, limits and LLN factor
                    // unchanged; only the adult female branch differs.
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // PEF (log) = -4.3722 + 2.3422 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //PEF (l/s) = 0.35 + 0.0448 x Height - 0.0304 x Age
                        pParameter.PredictedValue = 0.35 + 0.0448 * base.Patient.Height - 0.0304 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.7108 is 1.645 × 1.04. Height 165 and age 40 give 0.35 + 7.392 − 1.216
                        // = 6.526 and an LLN of 4.815.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7108;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.04;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF75 uses one child equation for both genders and separate adult equations, with the
        /// same LLN and z-score scheme as FVC.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //"FEF75 (log) = -4.5808 + 2.2116 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.5808 + 2.2116 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 150 gives about 1.705 raw, and the factor 10^−0.1748 ≈ 0.669 puts
                        // LLN near 1.14.
                        pParameter.LlnValue = Math.Pow(10.0, -4.5808 + 2.2116 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1748);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1748)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //"FEF75 = -1.34 + 0.0261 x Height - 0.026 x Age
                        pParameter.PredictedValue = -1.34 + 0.0261 * base.Patient.Height - 0.026 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.2831 is 1.645 × 0.78, written with its floating-point tail. Height 175
                        // and age 40 give −1.34 + 4.5675 − 1.04 = 2.1875 and an LLN of 0.904.
                        // Short, older patients can get an LLN below zero: Height 160 and age 69
                        // give 1.042 and −0.241.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.2831000000000001;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.78;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    // Same coefficients and LLN factor as the male child branch.
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //"FEF75 (log) = -4.5808 + 2.2116 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.5808 + 2.2116 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -4.5808 + 2.2116 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1748);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1748)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEF75 = 1.11 + 0.0105 x Height - 0.025 x Age
                        pParameter.PredictedValue = 1.11 + 0.0105 * base.Patient.Height - 0.025 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.13505 is 1.645 × 0.69. Height 165 and age 40 give 1.11 + 1.7325 − 1.0
                        // = 1.8425 and an LLN of 0.707.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.13505;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.69;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF2575 also shares one child equation between the genders, and the male adult branch
        /// uses a standard deviation of exactly 1.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //"FEF25_75 (log) = -4.6651 + 2.3588 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.6651 + 2.3588 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 150 gives about 2.94, and with 10^−0.1492 ≈ 0.709 the LLN is
                        // about 2.08.
                        pParameter.LlnValue = Math.Pow(10.0, -4.6651 + 2.3588 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1492);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1492)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEF25_75 = -1.157 + 0.0392 x Height - 0.043 x Age
                        pParameter.PredictedValue = -1.157 + 0.0392 * base.Patient.Height - 0.043 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The standard deviation here is 1.00, so LLN is exactly 1.645 below the
                        // prediction and the z-score below is the plain difference. Height 175 and
                        // age 40 give −1.157 + 6.86 − 1.72 = 3.983 and an LLN of 2.338.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.645;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.00;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //"FEF25_75 (log) = -4.6651 + 2.3588 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.6651 + 2.3588 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -4.6651 + 2.3588 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1492);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1492)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEF25_75 = 1.1055 + 0.023 x Height - 0.0456 x Age
                        pParameter.PredictedValue = 1.1055 + 0.023 * base.Patient.Height - 0.0456 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.1186 is 1.645 × 0.68. Height 165 and age 40 give 1.1055 + 3.795 −
                        // 1.824 = 3.0765 and an LLN of 1.958.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1186;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.68;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FET has no equation here. It is taken whole from the secondary provider for every gender
        /// and age, and with no secondary provider pParameter is left as it was.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            this.SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// FEV1_FVC is predicted directly as a percentage rather than divided out of the FEV1 and
        /// FVC equations. Only the adult bands write an LLN and a z-score.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //(FEV1/FVC) % = 90.6043 - 0.04104 x Height
                        pParameter.PredictedValue = 90.6043 - 0.04104 * base.Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //(FEV1/FVC) % = 85.58 - 0.1902 x Age
                        pParameter.PredictedValue = 85.58 - 0.1902 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 8.8172 is 1.645 × 5.36. Age 40 gives 85.58 − 7.608 = 77.97 and an LLN of
                        // 69.16; height plays no part in the male adult ratio.
                        pParameter.LlnValue = pParameter.PredictedValue - 8.817200000000001;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.36;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //(FEV1/FVC) % = 90.6043 - 0.04104 x Height
                        pParameter.PredictedValue = 90.6043 - 0.04104 * base.Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The break leaves the switch straight after the female child branch. The
                        // later range tests could not match an age under 19 anyway, so the result
                        // is the same as falling through them.
                        break;
                    }
                    // The female adult ratio uses weight instead of height: age 40 and weight 60
                    // give 94.88 − 8.96 − 6.756 = 79.16. A weight of 0 drops that term entirely.
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //(FEV1/FVC) % = 94.88 - 0.224 x Age - 0.1126 x Weight
                        pParameter.PredictedValue = 94.88 - 0.224 * (int)PatientAge - 0.1126 * base.Patient.Weight;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 8.73495 is 1.645 × 5.31, so the example gives an LLN of 70.43.
                        pParameter.LlnValue = pParameter.PredictedValue - 8.73495;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.31;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEV6 repeats the FVC coefficients, LLN factors and standard deviations in every band.
        /// The two methods are separate copies, so editing one leaves the other alone.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV6 (log) = -2.9236 + 2.936 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0624) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0624)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV6 = -6.055 + 0.0678 x Height - 0.0147 x Age
                        pParameter.PredictedValue = -6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.87185;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.53;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV6 (log) = -2.704 + 2.8181 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0894) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0894)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV6 = -2.825 + 0.0454 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.662935;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.403;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;
            }
        }


        /// <summary>
        /// FEV3 is the one index whose child branches are linear in both age and height. Its child
        /// LLN and z-score therefore use a fixed standard deviation instead of the log-ratio
        /// scheme.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    // Age 12 and Height 150 give 0.792 + 7.7955 − 5.531 = 3.0565 before
                    // correction.
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //"FEV3 = 0.066 x Age + 0.05197 x Height - 5.531
                        pParameter.PredictedValue = 0.066 * (int)PatientAge + 0.05197 * base.Patient.Height - 5.531;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.968905 is 1.645 × 0.589, so the example gives an LLN of 2.088.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9689049999999999;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.589;
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV3 = 0.0535 x Height - 0.0271 x Age - 3.512
                        pParameter.PredictedValue = 0.0535 * base.Patient.Height - 0.0271 * (int)PatientAge - 3.512;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.965615 is 1.645 × 0.587. Height 175 and age 40 give 9.3625 − 1.084 −
                        // 3.512 = 4.7665 and an LLN of 3.801.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.965615;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.587; }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    // Age 12 and Height 150 give 1.032 + 4.95 − 3.417 = 2.565. The LLN offset
                    // 0.83895 is 1.645 × 0.51, giving 1.726.
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //"FEV3 = 0.086 x Age + 0.033 x Height - 3.417
                        pParameter.PredictedValue = 0.086 * (int)PatientAge + 0.033 * base.Patient.Height - 3.417;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.83895;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.51;
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV3 = 0.0442 x Height - 0.0257 x Age - 2.745
                        pParameter.PredictedValue = 0.0442 * base.Patient.Height - 0.0257 * (int)PatientAge - 2.745;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.5922 is 1.645 × 0.36. Height 165 and age 40 give 7.293 − 1.028 − 2.745
                        // = 3.52 and an LLN of 2.928.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5922;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.36;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEV1_FEV6 divides the FEV1 prediction by the FEV6 prediction, each rounded to two
        /// decimals before the division and multiplied by 100. The rounding uses Math.Round's
        /// default to-even midpoint rule. No band here writes an LLN or a z-score.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV1/FEV6 (%) = 100 x (Exp(-2.8652 + 2.8729 x ln(Height)) / 1000) / (Exp(-2.9236 + 2.936 x ln(Height))/ 1000)
                        pParameter.PredictedValue = Math.Round(Math.Pow(10.0, -2.8652 + 2.8729 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2) * 100 / Math.Round(Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2);
                        // Height 150 gives 2.44 × 100 / 2.92 ≈ 83.56 percent. The uncorrected
                        // parts are combined first, and only the finished ratio goes through the
                        // ethnic correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV1/FEV6 (%) = (-3.837 + 0.0499 x Height - 0.0211 x Age) / (-6.055 + 0.0678 x Height - 0.0147 x Age)
                        pParameter.PredictedValue = Math.Round(-3.837 + 0.0499 * base.Patient.Height - 0.0211 * (int)PatientAge, 2) * 100 / Math.Round(-6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge, 2);
                        // Height 175 and age 40 give 4.05 × 100 / 5.22 ≈ 77.59. If the denominator
                        // rounds to 0, the double division yields infinity or NaN instead of an
                        // exception.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV1/FEV6 (%) = 100 x (Exp(-2.6056 + 2.7413 x log(Height)) / 1000) / (Exp(-2.704 + 2.8181 x log(Height))/ 1000)
                        pParameter.PredictedValue = Math.Round(Math.Pow(10.0, -2.6056 + 2.7413 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2) * 100 / Math.Round(Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2);
                        // Female child: Height 150 gives 2.29 × 100 / 2.68 ≈ 85.45.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV1/FEV6 (%) = (-1.232 + 0.0317 x Height - 0.025 x Age) / (-2.825 + 0.0454 x Height - 0.0211 x Age)
                        pParameter.PredictedValue = Math.Round(-1.232 + 0.0317 * base.Patient.Height - 0.025 * (int)PatientAge, 2) * 100 / Math.Round(-2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge, 2);
                        // Height 165 and age 40 give 3.00 × 100 / 3.82 ≈ 78.53, since 2.9985
                        // rounds up to 3.00.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF25 follows the FEF75 pattern: one child equation for both genders and gender-specific
        /// adult equations.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEF25 (log) = -4.0164 + 2.1541 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.0164 + 2.1541 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 150 gives about 4.69, and the LLN factor 10^−0.1408 ≈ 0.723
                        // brings it to about 3.39.
                        pParameter.LlnValue = Math.Pow(10.0, -4.0164 + 2.1541 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1408);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1408)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEF25 = -0.47 + 0.0546 x Height - 0.029 x Age
                        pParameter.PredictedValue = -0.47 + 0.0546 * base.Patient.Height - 0.029 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 2.81295 is 1.645 × 1.71. Height 175 and age 40 give −0.47 + 9.555 − 1.16
                        // = 7.925 and an LLN of 5.112.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.81295;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.71;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEF25(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEF25 (log) = -4.0164 + 2.1541 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.0164 + 2.1541 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -4.0164 + 2.1541 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1408);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1408)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEF25 = 1.6 + 0.0322 x Height - 0.025 x Age
                        pParameter.PredictedValue = 1.6 + 0.0322 * base.Patient.Height - 0.025 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 2.22075 is 1.645 × 1.35, written with its floating-point tail. Height
                        // 165 and age 40 give 1.6 + 5.313 − 1.0 = 5.913 and an LLN of 3.692.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.2207500000000002;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.35;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEF25(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF50 likewise shares its child equation between the genders.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEF50 (log) = -4.2168 + 2.1771 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.2168 + 2.1771 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 150 gives about 3.32, and with 10^−0.1378 ≈ 0.728 the LLN is
                        // about 2.42.
                        pParameter.LlnValue = Math.Pow(10.0, -4.2168 + 2.1771 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1378);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1378)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEF50 = -2.4 + 0.0517 x Height - 0.0397 x Age
                        pParameter.PredictedValue = -2.4 + 0.0517 * base.Patient.Height - 0.0397 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 2.1385 is 1.645 × 1.3. Height 175 and age 40 give −2.4 + 9.0475 − 1.588
                        // = 5.0595 and an LLN of 2.921.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.1385;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.3;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEF50(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEF50 (log) = -4.2168 + 2.1771 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.2168 + 2.1771 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -4.2168 + 2.1771 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1378);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1378)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70) 
                    { 
                        //FEF50 = 1.615 + 0.0242 x Height - 0.0418 x Age
                        pParameter.PredictedValue = 1.615 + 0.0242 * base.Patient.Height - 0.0418 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.521625 is 1.645 × 0.925. Height 165 and age 40 give 1.615 + 3.993 −
                        // 1.672 = 3.936 and an LLN of 2.414.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.521625;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.925;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) 
                    { 
                        base.SecondaryPredictedProvider?.FEF50(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FIVC repeats the FVC equations, LLN factors and standard deviations band for band, as an
        /// independent copy.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        { 
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // FIVC (log) = -2.9236 + 2.936 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0624) / 1000.0;
                        // Same z-score rule as the other child branches, compressed onto one line.
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0624))); }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FIVC = -6.055 + 0.0678 x Height - 0.0147 x Age
                        pParameter.PredictedValue = -6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.87185;                        
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.53; }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.FIVC(pParameter); }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FIVC (log) = -2.704 + 2.8181 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0894) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0894)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FIVC = -2.825 + 0.0454 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.662935;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.403; }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) 
                    { 
                        base.SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FIV1 repeats the FEV1 equations, LLN factors and standard deviations band for band.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FIV1 (log) = -2.8652 + 2.8729 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.8652 + 2.8729 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.8652 + 2.8729 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.076) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.076)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FIV1 = -3.837 + 0.0499 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -3.837 + 0.0499 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7238;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.44;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FIV1 (log) = -2.6056 + 2.7413 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.6056 + 2.7413 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.6056 + 2.7413 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0966) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0966)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FIV1 = -1.232 + 0.0317 x Height - 0.025 x Age
                        pParameter.PredictedValue = -1.232 + 0.0317 * base.Patient.Height - 0.025 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.505015;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.307;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.FIV1(pParameter); }
                    break;
            }
        }

        /// <summary>
        /// FIV1_FIVC repeats the FEV1_FVC equations. Here the female child branch has no break,
        /// which changes nothing, since the later bands cannot match under 19.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FIV1/FIVC (%) = 90.6043 - 0.04104 x Height
                        pParameter.PredictedValue = 90.6043 - 0.04104 * base.Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FIV1/FIVC (%) = 85.58 - 0.1902 x Age
                        pParameter.PredictedValue = 85.58 - 0.1902 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.817200000000001;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.36;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FIV1/FIVC (%) = 90.6043 - 0.04104 x Height
                        pParameter.PredictedValue = 90.6043 - 0.04104 * base.Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    // The same weight-based female equation and the same 8.73495 offset as in
                    // FEV1_FVC.
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FIV1/FIVC (%) = 94.88 - 0.224 x Age - 0.1126 x Weight
                        pParameter.PredictedValue = 94.88 - 0.224 * (int)PatientAge - 0.1126 * base.Patient.Weight;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.73495;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.31;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.FIV1_FIVC(pParameter); }
                    break;
            }
        }

        /// <summary>
        /// PIF repeats the PEF equations, including the child equation shared by both genders.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //PIF (log) = -4.3722 + 2.3422 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //PIF = -5.773 + 0.0945 x Height - 0.0209 x Age
                        pParameter.PredictedValue = -5.773 + 0.0945 * base.Patient.Height - 0.0209 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.41815;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.47;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.PIF(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //PIF (log) = -4.3722 + 2.3422 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //PIF (l/s) = 0.35 + 0.0448 x Height - 0.0304 x Age
                        pParameter.PredictedValue = 0.35 + 0.0448 * base.Patient.Height - 0.0304 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7108;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.04;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.PIF(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEV1_VC builds its child prediction as a ratio of the FEV1 and VC child equations. Its
        /// adult prediction uses the direct percentage equations of FEV1_FVC.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEF1/VC (%) = 100 x (Exp(-2.8652 + 2.8729 x ln(Height)) / 1000) / (Exp(-2.5768 + 2.7799 x ln(Height)) / 1000)
                        pParameter.PredictedValue = 100.0 * Math.Round(Math.Pow(10.0, -2.8652 + 2.8729 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2) / Math.Round(Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2);
                        // Both parts are rounded to two decimals before dividing. Height 150 gives
                        // 100 × 2.44 / 2.97 ≈ 82.15 percent.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV1/VC (%) = 85.58 - 0.1902 x Age
                        pParameter.PredictedValue = 85.58 - 0.1902 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Same age-only equation, offset and standard deviation as the male adult
                        // FEV1_FVC branch, so both ratios give the same prediction for the same
                        // patient.
                        pParameter.LlnValue = pParameter.PredictedValue - 8.817200000000001;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.36;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) 
                    { 
                        base.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV1/VC (%) = 100 x (Exp(-2.6056 + 2.7413 x ln(Height)) / 1000) / (Exp(-2.297 + 2.6361 x ln(Height)) / 1000)
                        pParameter.PredictedValue = 100.0 * Math.Round(Math.Pow(10.0, -2.6056 + 2.7413 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2) / Math.Round(Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0, 2);
                        // Female child: Height 150 gives 100 × 2.29 / 2.75 ≈ 83.27.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV1/VC (%) = 94.88 - 0.224 x Age - 0.1126 x Weight
                        pParameter.PredictedValue = 94.88 - 0.224 * (int)PatientAge - 0.1126 * base.Patient.Weight;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Same weight-based equation and 8.73495 offset as the female adult
                        // FEV1_FVC branch.
                        pParameter.LlnValue = pParameter.PredictedValue - 8.73495;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.31;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) 
                    { 
                        base.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEV3_FVC divides the FEV3 prediction by the FVC prediction and multiplies by 100,
        /// without rounding either part, unlike FEV1_FEV6. The bands computed here write no LLN or
        /// z-score.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV3/FVC (%) = 100 x (0.066 x Age + 0.05197 x Height - 5.531) / (Exp(-2.9236 + 2.936 x ln(Height)) / 1000)
                        pParameter.PredictedValue = (0.066 * (int)PatientAge + 0.05197 * base.Patient.Height - 5.531) / (Math.Pow(10.0, -2.9236 + 2.936 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0) * 100.0;
                        // The numerator is the linear child FEV3 equation and the denominator the
                        // log-scale child FVC equation divided by 1000. Only the finished
                        // percentage is corrected.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV3/FVC (%) = ((0.0535 x Height - 0.0271 x Age - 3.512) / (-6.055 + 0.0678 x Height - 0.0147 x Age)) * 100
                        pParameter.PredictedValue = (0.0535 * base.Patient.Height - 0.0271 * (int)PatientAge - 3.512) / (-6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge) * 100.0;
                        // Height 175 and age 40 give 4.7665 / 5.222 × 100 ≈ 91.28.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //FEV3/FVC (%) = 100 x (0.086 x Age + 0.033 x Height - 3.417) / (Exp(-2.704 + 2.8181 x ln(Height)) / 1000)
                        pParameter.PredictedValue = (0.086 * (int)PatientAge + 0.033 * base.Patient.Height - 3.417) / (Math.Pow(10.0, -2.704 + 2.8181 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0) * 100.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //FEV3/FVC (%) = ((0.0442 x Height - 0.0257 x Age - 2.745) / (-2.825 + 0.0454 x Height - 0.0211 x Age)) * 100
                        pParameter.PredictedValue = (0.0442 * base.Patient.Height - 0.0257 * (int)PatientAge - 2.745) / (-2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge) * 100.0;
                        // Height 165 and age 40 give 3.52 / 3.822 × 100 ≈ 92.10.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) 
                    { 
                        base.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// EVC mixes two sources: the child branches use the VC coefficients (−2.5768 and 2.7799),
        /// while the adult branches use the FVC linear equation, offset and standard deviation.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //EVC (log) = -2.5768 + 2.7799 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 150 gives about 2.97 raw, and the factor 10^−0.0588 ≈ 0.873 puts
                        // LLN near 2.59.
                        pParameter.LlnValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0588) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0588)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //VC = -6.055 + 0.0678 x Height - 0.0147 x Age
                        pParameter.PredictedValue = -6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Identical to the FVC adult branch: 5.222 predicted and 4.350 LLN for
                        // Height 175 and age 40.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.87185;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.53;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //EVC (log) = -2.297 + 2.6361 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Female child: Height 150 gives about 2.75, and the factor 10^−0.083 ≈
                        // 0.826 puts LLN near 2.27.
                        pParameter.LlnValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.083) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.083)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //VC = -2.825 + 0.0454 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.662935;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.403;
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.EVC(pParameter); }
                    break;
            }
        }

        /// <summary>
        /// IVC is a copy of EVC in every band.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //IVC (log) = -2.5768 + 2.7799 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0588) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0588)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //IVC = -6.055 + 0.0678 x Height - 0.0147 x Age
                        pParameter.PredictedValue = -6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.87185;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.53; }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) 
                    { 
                        base.SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //IVC (log) = -2.297 + 2.6361 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.083) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.083)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //IVC = -2.825 + 0.0454 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.662935;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.403; }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.IVC(pParameter); }
                    break;
            }
        }

        /// <summary>
        /// IC uses its own age cut points: males switch at 12/13 and 18/19, females at 10/11 and
        /// 18/19. No band in this method writes an LLN or a z-score.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // IC (log) = -2.5768 + 2.7799 x Log10 Height - (Exp(-8.956 + 3.298 x ln(Height)) - Exp(-8.772 + 3.099 x ln(Height))) / 1000
                        pParameter.PredictedValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0 - (Math.Pow(base.Patient.Height, 3.298) / 7974482.0 - Math.Pow(base.Patient.Height, 3.099) / 6172840.0);
                        // The child value is the VC child prediction minus a difference of two
                        // height powers, Height^3.298 / 7974482 − Height^3.099 / 6172840. Height
                        // 140 gives about 2.450 − (1.500 − 0.725) ≈ 1.67 before correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge > 12 && (int)PatientAge <= 18)
                    {
                        //IC (l) = 1/1000 x [Exp (-2.5768 + 2.7799 x ln Height)] - [-2.45 + 0.0256 x Height - 0.0117 x Age]
                        pParameter.PredictedValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0 - (-2.45 + 0.0256 * base.Patient.Height - 0.0117 * (int)PatientAge);
                        // From 13 to 18 the subtracted term is a linear height-and-age expression.
                        // Age 15 and Height 170 give 4.204 − 1.7265 ≈ 2.48.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge > 18 && (int)PatientAge < 70)
                    {
                        //IC (l) = -6.055 + 0.0678 x Height - 0.0147 x Age - 0.14 - 0.01028 x Height + 0.013 x Age
                        pParameter.PredictedValue = -6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge - 0.14 - 0.01028 * base.Patient.Height + 0.013 * (int)PatientAge;
                        // Adult IC is the FVC adult equation minus the ERV adult equation, written
                        // out inline. Height 175 and age 40 give 5.222 − 1.419 = 3.803. Changing
                        // the ERV method's coefficients does not change this line.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 10)
                    {
                        //IC (l) = 1/1000 x [Exp (-2.297 + 2.6361 x ln Height)] - (-1.373 + 0.01494 x Height)
                        pParameter.PredictedValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0 - (-1.373 + 0.01494 * base.Patient.Height);
                        // For females up to age 10 the VC child prediction loses −1.373 +
                        // 0.01494·Height. Height 130 gives 1.886 − 0.569 ≈ 1.32.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge > 10 && (int)PatientAge < 19)
                    {
                        //IC (l) = 1/1000 x [Exp (-2.297 + 2.6361 x ln Height)] - (-0.761 + 0.01632 x Height - 0.017 x Age)
                        pParameter.PredictedValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0 - (-0.761 + 0.01632 * base.Patient.Height - 0.017 * (int)PatientAge);
                        // For females 11 to 18 an age term is added to the subtracted expression.
                        // Age 15 and Height 160 give 2.541 − 1.5962 ≈ 0.94.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //IC (l) = -2.825 + 0.0454 x Height - 0.0211 x Age - 1 - 0.00428 x Height + 0.015 x Age
                        pParameter.PredictedValue = -2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge - 1 - 0.00428 * base.Patient.Height + 0.015 * (int)PatientAge;
                        // Female adult IC is likewise FVC minus ERV: Height 165 and age 40 give
                        // 3.822 − 1.106 ≈ 2.716.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// VC matches EVC band for band: VC child coefficients and the FVC adult equation.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // VC (log) = -2.5768 + 2.7799 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.5768 + 2.7799 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.0588) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.0588)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        // VC = -6.055 + 0.0678 x Height - 0.0147 x Age
                        pParameter.PredictedValue = -6.055 + 0.0678 * base.Patient.Height - 0.0147 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.87185;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.53; }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.VC(pParameter); }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // VC (log) = -2.297 + 2.6361 x Log10 Height
                        pParameter.PredictedValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height)) / 1000.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = Math.Pow(10.0, -2.297 + 2.6361 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.083) / 1000.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.083)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //VC = -2.825 + 0.0454 x Height - 0.0211 x Age
                        pParameter.PredictedValue = -2.825 + 0.0454 * base.Patient.Height - 0.0211 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.662935;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.403; }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) 
                    { 
                        base.SecondaryPredictedProvider?.VC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// ERV has only an adult equation, and its else branch sends every other age to the
        /// secondary provider, including children, ages 100 and up, and negative ages. No LLN or
        /// z-score is written here.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //ERV (l) = 0.14 + 0.01028 x Height - 0.013 x Age
                        pParameter.PredictedValue = 0.14 + 0.01028 * base.Patient.Height - 0.013 * (int)PatientAge;
                        // Height 175 and age 40 give 0.14 + 1.799 − 0.52 = 1.419 before
                        // correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else { base.SecondaryPredictedProvider?.ERV(pParameter); }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //ERV (l) = 1 + 0.00428 x Height - 0.015 x Age
                        pParameter.PredictedValue = 1 + 0.00428 * base.Patient.Height - 0.015 * (int)PatientAge;
                        // Height 165 and age 40 give 1 + 0.706 − 0.6 = 1.106.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else { base.SecondaryPredictedProvider?.ERV(pParameter); }
                    break;
            }
        }

        /// <summary>
        /// MVV is an if / else-if / else chain, so exactly one branch runs per gender. Ages below 0
        /// or from 70 upward all fall through to the secondary provider, and no LLN or z-score is
        /// written.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //MVV(l/min) = 1.5 x Height - 134
                        pParameter.PredictedValue = 1.5 * base.Patient.Height - 134;
                        // The child equation ignores age and gender. Height 150 gives 225 − 134 =
                        // 91, and the result turns negative below Height 89.33.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //MVV(l/min) = -37.948 + 1.1926 x Height - 0.81621 x Age
                        pParameter.PredictedValue = -37.948 + 1.1926 * base.Patient.Height - 0.81621 * (int)PatientAge;
                        // Height 175 and age 40 give −37.948 + 208.705 − 32.648 ≈ 138.11.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        base.SecondaryPredictedProvider?.MVV(pParameter);
                    }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        //MVV(l/min) = 1.5 x Height - 134
                        pParameter.PredictedValue = 1.5 * base.Patient.Height - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //MVV(l/min) = -4.869 + 0.84188 x Height - 0.68503 x Age
                        pParameter.PredictedValue = -4.869 + 0.84188 * base.Patient.Height - 0.68503 * (int)PatientAge;
                        // Height 165 and age 40 give −4.869 + 138.910 − 27.401 ≈ 106.64.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        base.SecondaryPredictedProvider?.MVV(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// PEF60 is the PEF calculation scaled by 60 in every computed band. The prediction is
        /// scaled before the ethnic correction, so the correction receives the scaled value.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // PEF (l/h) = 60 x Exp(-4.3722 + 2.3422 x Log10 Height)
                        pParameter.PredictedValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The child LLN factor 10^−0.1434 is a ratio, so only the level is scaled.
                        // Height 150 gives about 318.2 predicted and 228.7 LLN.
                        pParameter.LlnValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The log-scale z-score is unchanged by the scaling, because the 60
                            // cancels between the difference and P.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //PEF (l/h) = -5.773 + 0.0945 x Height - 0.0209 x Age
                        pParameter.PredictedValue = (-5.773 + 0.0945 * base.Patient.Height - 0.0209 * (int)PatientAge) * 60.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The adult LLN offset and standard deviation are both multiplied by 60,
                        // giving 145.089 and 88.2, so a measurement at LLN still scores −1.645.
                        // Height 175 and age 40 give 595.71 predicted and 450.62 LLN.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.41815 * 60.0;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.47 * 60.0); }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.PEF60(pParameter); }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // PEF (l/h) = 60 x Exp(-4.3722 + 2.3422 x Log10 Height)
                        pParameter.PredictedValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //PEF (l/h) = (0.35 + 0.0448 x Height - 0.0304 x Age) x 60
                        pParameter.PredictedValue = (0.35 + 0.0448 * base.Patient.Height - 0.0304 * (int)PatientAge) * 60.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Height 165 and age 40 give 6.526 × 60 = 391.56 predicted and 391.56 −
                        // 102.648 = 288.91 LLN.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7108 * 60.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.04 * 60.0);
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        base.SecondaryPredictedProvider?.PEF60(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// PIF60 is a copy of PEF60 band for band.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch ((int)base.Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // PIF (l/h) = 60 x Exp(-4.3722 + 2.3422 x Log10 Height)
                        pParameter.PredictedValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //PIF (l/h) = -5.773 + 0.0945 x Height - 0.0209 x Age
                        pParameter.PredictedValue = (-5.773 + 0.0945 * base.Patient.Height - 0.0209 * (int)PatientAge) * 60.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.41815 * 60.0;
                        if (pParameter.MeasuredValue > 0) { pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.47 * 60.0); }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.PIF60(pParameter); }
                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 0 && (int)PatientAge < 19)
                    {
                        // PIF (l/h) = (-4.3722 + 2.3422 x Log10 Height) x 60
                        pParameter.PredictedValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 60.0 * Math.Pow(10.0, -4.3722 + 2.3422 * (1.0 / Math.Log(10)) * Math.Log(base.Patient.Height) - 0.1434);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 / ((pParameter.PredictedValue) * (1 - Math.Pow(10, -0.1434)));
                        }
                    }
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //PIF (l/h) = (0.35 + 0.0448 x Height - 0.0304 x Age) x 60
                        pParameter.PredictedValue = (0.35 + 0.0448 * base.Patient.Height - 0.0304 * (int)PatientAge) * 60.0;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7108 * 60.0;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.04 * 60.0);
                        }
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99) { base.SecondaryPredictedProvider?.PIF60(pParameter); }
                    break;
            }
        }

        /// <summary>
        /// Estimates a lung age. The measured FEV1 first passes through ethnicGroupCorrectionELA,
        /// and a linear FEV1 equation of the form c + k·Height − s·Age is then solved for Age. The
        /// estimate goes into MeasuredValue and the patient's own age into PredictedValue, so they
        /// can be shown like any other measured/predicted pair.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // A gender outside Male and Female skips the switch but still reaches the shared clamp
            // and the PredictedValue assignment at the end. Ages under 19 likewise compute nothing
            // in the switch.
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        //"ela = R ( -(etnhicGroupCorrection(fev1) + m) ÷ q ); 0 )
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 3.837 - 0.0499 * Patient.Height) / 0.0211, 0);
                        // Raises the estimate to at least the patient's age. A corrected FEV1 of
                        // 4.5 in the example gives 18.74, which rounds to 19, and a 40-year-old
                        // sees it raised to 40.
                        pParameter.MeasuredValue = (pParameter.MeasuredValue < (int)PatientAge)? (int)PatientAge: pParameter.MeasuredValue;
                        // Caps the estimate at 95.
                        pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95: pParameter.MeasuredValue;
                        
                    }
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        // "ela = R ( -(etnhicGroupCorrection(fev1) + m) ÷ q ); 0 )
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.5147 - 0.0665 * Patient.Height) / 0.0292, 0);
                        pParameter.MeasuredValue = (pParameter.MeasuredValue < (int)PatientAge) ? (int)PatientAge : pParameter.MeasuredValue;
                        pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95 : pParameter.MeasuredValue;
                    }
                break;
                case (int)GenderCode.Female:
                    // The female branches only compute the estimate and leave all clamping to the
                    // shared block after the switch. Height 165 and a corrected FEV1 of 2.5 give
                    // −(2.5 + 1.232 − 5.2305) / 0.025 = 59.94, rounded to 60.
                    if ((int)PatientAge >= 19 && (int)PatientAge < 70)
                    {
                        // "ela = R ( -(etnhicGroupCorrection(fev1) + m) ÷ q ); 0 )
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 1.232 - 0.0317 * Patient.Height) / 0.025, 0);
                    }
                    // For females 70 to 99 the estimate is (2.654 + 0.0143·Height − corrected
                    // FEV1) / 0.0397, rounded to whole years.
                    if ((int)PatientAge >= 70 && (int)PatientAge <= 99)
                    {
                        // "ela = R ( -(etnhicGroupCorrection(fev1) + m) ÷ q ); 0 )
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - 2.654 - 0.0143 * Patient.Height) / 0.0397, 0);
                    }
                break;
            }
            // Runs the [age, 95] clamp again for both genders unless the value is exactly 0. For
            // males aged 19 to 99 it repeats the earlier clamp without further change. An age
            // under 19 reaches here without the switch writing MeasuredValue, so any non-zero
            // value left from before is clamped as well.
            if (pParameter.MeasuredValue != 0)
            {
                pParameter.MeasuredValue = (pParameter.MeasuredValue < (int)PatientAge) ? (int)PatientAge : pParameter.MeasuredValue;
                pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95 : pParameter.MeasuredValue;
            }
            // PredictedValue is set to the integer age on every path, with no ethnic correction.
            pParameter.PredictedValue = (int)PatientAge;
        }
    }
}
