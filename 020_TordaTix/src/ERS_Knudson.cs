/*
 * Computes reference values for a fixed set of measurement parameters from the patient's height,
 * age and gender, writing them into the ParameterSpiro object each method receives. Each parameter
 * method first derives a working age, then branches on gender. Within ages 18 to 69 it applies a
 * linear equation, passes the result through VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection,
 * and then derives the lower limit and z-score from a fixed spread for that equation. Outside that
 * range, or for parameters with no equation here, it hands the same object to
 * SecondaryPredictedProvider, so that another provider can fill the gap. ELA works the other way:
 * it solves the FEV1 equation for an age.
 */
using System;
using BradeRio;
using ParameterSpiro = BradeRio.ParameterSpiro;

namespace TordaTix
{
    /// <summary>
    /// One provider in a chain of BasePredicted providers. Each override either fills pParameter in
    /// place or forwards it unchanged to SecondaryPredictedProvider. Because every result is
    /// written into the argument, nothing is returned, and a caller reads PredictedValue, LlnValue
    /// and zScoreValue back from the same object.
    /// </summary>
    internal class ERS_Knudson : BasePredicted
    {
        /// <summary>
        /// Forwards all four arguments unchanged to the base constructor. The secondary provider
        /// supplied here is what every out-of-range or unsupported case later falls back to, and it
        /// may be null.
        /// </summary>
        internal ERS_Knudson(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider,
            bool shouldInitializeErsKnudson = true) : base(patient, predictedReferenceDate, secondaryPredictedProvider, shouldInitializeErsKnudson)
        {
        }


        /// <summary>
        /// Working age shared by all methods of this instance. Every method except FET, MVV and ELA
        /// overwrites it at its start before reading it, so no method depends on a value left
        /// behind by an earlier call.
        /// </summary>
        private double _age { get; set; } 
        /// <summary>
        /// Fills the FVC prediction, its lower limit and, when a measurement exists, its z-score.
        /// FEV6 and FIVC repeat these exact coefficients and spreads, so a change here has to be
        /// copied to both of them to keep them consistent.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Ages from 18 up to but not including 25 are evaluated as 25, and any other age is
            // truncated to a whole number. For example, 22.4 becomes 25, 45.8 becomes 45, and 17.9
            // becomes 17, which then fails the range test below and is passed to the secondary
            // provider.
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            // Only Male and Female are handled. Any other gender value matches no case, so
            // pParameter is left exactly as it came in and the secondary provider is not
            // consulted.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // After the age clamp, the working age is either below 18 or already 25 or
                    // more, so this test in effect checks for whole ages 18 through 69. A patient
                    // aged 69.9 still uses this equation, while a patient aged 70 goes to the
                    // secondary provider. If that provider is null, the null-conditional call does
                    // nothing.
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 175 and age 40: -4.34 + 0.0576 × 175 − 0.026
                        // × 40 = -4.34 + 10.08 − 1.04 = 4.70.
                        pParameter.PredictedValue = (-4.34 + (0.0576 * Patient.Height) - (0.026 * _age));
                        // The correction runs before the lower limit is computed, so the limit and
                        // z-score below are based on the corrected prediction rather than on the
                        // raw equation value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // The limit sits 1.645 spreads below the prediction, and the z-score below
                        // divides by that same spread of 0.61. A measurement exactly at the limit
                        // therefore scores -1.645. With a prediction of 4.70, the limit is 4.70 −
                        // 1.00345 = 3.69655.
                        pParameter.LlnValue = pParameter.PredictedValue - (0.61 * 1.645);
                        // A zero or negative measurement is treated as absent. In that case
                        // zScoreValue is not written and keeps whatever value it already held,
                        // while the prediction and limit are still set.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.61;
                    }
                    else
                        SecondaryPredictedProvider?.FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 165 and age 30: -2.89 + 7.3095 − 0.78 =
                        // 3.6395 before correction. The female spread of 0.43 drives both the
                        // limit and the z-score.
                        pParameter.PredictedValue = (-2.89 + (0.0443 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.43 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.43;
                    }
                    else
                        SecondaryPredictedProvider?.FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same flow as FVC, but with the FEV1 coefficients and spreads. FIV1 repeats these
        /// coefficients for both genders, and the male intercept, height and age terms are also the
        /// ones ELA inverts, so changing them changes the ages that ELA reports.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {

                        // Worked example with height 175 and age 40: -2.49 + 7.525 − 1.16 = 3.875.
                        // The limit is then 3.875 − 0.51 × 1.645 = 3.03605.
                        pParameter.PredictedValue = (-2.49 + (0.043 * Patient.Height) - (0.029 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (0.51 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.51;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-2.60 + (0.0395 * Patient.Height) - (0.025 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.38 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.38;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same flow as FVC, with the PEF coefficients and their larger spreads. PIF reuses these
        /// equations, and PEF60 and PIF60 scale them by 60, so the four methods share the same
        /// values.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 175 and age 40: 0.15 + 10.745 − 1.72 = 9.175.
                        // The limit is then 9.175 − 1.21 × 1.645 = 7.18455.
                        pParameter.PredictedValue = (0.15 + (0.0614 * Patient.Height) - (0.043 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (1.21 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.21;
                    }
                    else
                        SecondaryPredictedProvider?.PEF(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-1.11 + (0.055 * Patient.Height) - (0.03 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.90 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.90;
                    }
                    else
                        SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same flow as FVC, with the FEF75 coefficients. Unlike most equations here, the female
        /// one starts from a positive intercept and has a small height term.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-1.34 + (0.0261 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.78 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.78;
                    }
                    else
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 165 and age 30: 1.11 + 1.7325 − 0.75 =
                        // 2.0925.
                        pParameter.PredictedValue = (1.11 + (0.0105 * Patient.Height) - (0.025 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.69 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.69;
                    }
                    else
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same flow as FVC, with the FEF2575 coefficients and spreads.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 175 and age 40: 2.70 + 3.395 − 1.72 = 4.375.
                        // The limit is then 4.375 − 1.04 × 1.645 = 2.6642.
                        pParameter.PredictedValue = (2.70 + (0.0194 * Patient.Height) - (0.043 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (1.04 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.04;
                    }
                    else
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (2.92 + (0.0125 * Patient.Height) - (0.034 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.85 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.85;
                    }
                    else
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
            }
        }
        /// <summary>
        /// There is no equation for this parameter in this provider, so it always delegates,
        /// whatever the age or gender. With a null secondary provider, pParameter stays untouched.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }
        /// <summary>
        /// The prediction is a ratio that depends only on age and gender; height is not used. The
        /// same male and female equations appear in FIV1_FIVC and FEV1_VC.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example at age 40: 87.21 − 7.2 = 80.01. For a female aged 30, the
                        // other branch gives 89.10 − 5.7 = 83.4.
                        pParameter.PredictedValue = 87.21 - 0.18 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // With a prediction of 80.01, the limit is 80.01 − 7.17 × 1.645 =
                        // 68.21535. A measured 72.84 would then score (72.84 − 80.01) / 7.17 =
                        // -1.0.
                        pParameter.LlnValue = pParameter.PredictedValue - (7.17 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.17;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = 89.10 - 0.19 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (6.51 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.51;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Uses exactly the FVC coefficients and spreads for both genders, so for the same patient
        /// the FEV6 and FVC predictions are equal.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-4.3400 + (0.0576 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (0.61 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.61;
                    }
                    else
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-2.89 + (0.0443 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.43 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.43;
                    }
                    else
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Derives the prediction from the FVC equation: the result is rounded to two decimals and
        /// then scaled to 95 percent. The spreads are scaled the same way, so the limit and z-score
        /// stay consistent with the scaled prediction.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 175 and age 40: the FVC value of 4.70 rounds
                        // to 4.70, and 4.70 × 95 / 100 = 4.465. Rounding happens before scaling,
                        // so a raw value such as 4.7049 is first cut to 4.70.
                        pParameter.PredictedValue = Math.Round(-4.3400 + (0.0576 * Patient.Height) - (0.026 * _age), 2) * 95 / 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.5795 is the male FVC spread 0.61 multiplied by 0.95, matching the
                        // scaled prediction.
                        pParameter.LlnValue = pParameter.PredictedValue - (0.5795 * 1.645);
                        // Multiplying by 100 and dividing by 57.95 gives the same result as
                        // dividing by 0.5795, the spread used for the limit above.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 100 / 57.95;
                    }
                    else
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = Math.Round(-2.89 + (0.0443 * Patient.Height) - (0.026 * _age), 2) * 95 / 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 0.4085 is the female FVC spread 0.43 multiplied by 0.95. The z-score
                        // below divides by the same amount, written as 40.85 / 100.
                        pParameter.LlnValue = pParameter.PredictedValue - (0.4085 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 100 / 40.85;
                    }
                    else
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Predicts a percentage ratio by dividing two equations, each rounded to two decimals
        /// before the division. Only PredictedValue is written, so LlnValue and zScoreValue keep
        /// whatever they held before.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {

                        // Worked example with height 175 and age 40: the numerator is 3.9548,
                        // rounded to 3.95, and the denominator is 4.7962, rounded to 4.80. This
                        // gives 3.95 × 100 / 4.80 ≈ 82.29 before correction. This male numerator
                        // and denominator use coefficients that appear nowhere else in the class.
                        pParameter.PredictedValue =
                            Math.Round(-6.5147 + (0.0665 * Patient.Height) - (0.0292 * _age), 2) * 100 /
                            Math.Round(-8.7818 + (0.0844 * Patient.Height) - (0.0298 * _age), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // The female branch reuses the female FEV1 coefficients as the numerator
                        // and the female FVC coefficients as the denominator. Edits to those two
                        // methods should be mirrored here.
                        pParameter.PredictedValue =
                            Math.Round(-2.6000 + (0.0395 * Patient.Height) - (0.025 * _age), 2) * 100 /
                            Math.Round(-2.89 + (0.0443 * Patient.Height) - (0.026 * _age), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same flow as FVC, with the FEF25 coefficients. At 1.71 for males and 1.35 for females,
        /// these spreads are among the widest in the class, which places the limit far below the
        /// prediction.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 175 and age 40: -0.47 + 9.555 − 1.16 = 7.925.
                        // The limit is then 7.925 − 2.81295 = 5.11205.
                        pParameter.PredictedValue = (-0.47 + (0.0546 * Patient.Height) - (0.029 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (1.71 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.71;
                    }
                    else
                        SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (1.6 + (0.0322 * Patient.Height) - (0.025 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (1.35 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.35;
                    }
                    else
                        SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same flow as FVC, with the FEF50 coefficients and spreads.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-0.35 + (0.0379 * Patient.Height) - (0.031 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (1.32 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.32;
                    }
                    else
                        SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (1.16 + (0.0245 * Patient.Height) - (0.025 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (1.1 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.1;
                    }
                    else
                        SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Identical to FVC for both genders: same coefficients, same spreads and same fallback
        /// pattern.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-4.34 + (0.0576 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = (pParameter.PredictedValue - (0.6100 * 1.645));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.61;
                    }
                    else
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-2.89 + (0.0443 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = (pParameter.PredictedValue - (0.43 * 1.645));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.43;
                    }
                    else
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Identical to FEV1 in coefficients and spreads. The male branch's range test differs only
        /// in form, as explained below.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Although this test reads 25 instead of 18, the clamp above never leaves a
                    // working age between 18 and 24, so it accepts the same patients as the female
                    // branch.
                    if ((_age >= 25) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-2.49 + (0.043 * Patient.Height) - (0.029 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (pParameter.PredictedValue - (0.51 * 1.645));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.51;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-2.6 + (0.0395 * Patient.Height) - (0.025 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (0.38 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.38;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Uses the same age-only ratio equations and spreads as FEV1_FVC. For a male aged 40, it
        /// predicts 80.01 before correction.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = 87.21 - 0.18 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (7.17 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.17;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = 89.10 - 0.19 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (6.51 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.51;
                    }
                    else
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Reuses the PEF equations and, as the existing notes say, the PEF spreads as well, so for
        /// the same patient its prediction, limit and z-score match those of PEF.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (0.15 + (0.0614 * Patient.Height) - (0.043 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        //assumed same SD as PEF as the SD is are not available
                        //1.21 is PEF SD
                        pParameter.LlnValue = pParameter.PredictedValue - (1.21 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.21;
                    }
                    else
                        SecondaryPredictedProvider?.PIF(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-1.11 + (0.055 * Patient.Height) - (0.030 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        //assumed same SD as PEF as the SD is are not available
                        //0.90 is PEF SD
                        pParameter.LlnValue = pParameter.PredictedValue - (0.90 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.90;
                    }
                    else
                        SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }

        }
        /// <summary>
        /// A third copy of the FEV1_FVC age-only ratio equations, including its spreads of 7.17 and
        /// 6.51.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = 87.21 - 0.18 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (7.17 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.17;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = 89.10 - 0.19 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (6.51 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.51;
                    }
                    else
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Computes the prediction only from the rounded FVC-style expression and its 95 percent
        /// scaling; no limit or z-score is written. As with the other ratio methods, the result
        /// still passes through the ethnic correction.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = Math.Round(-4.34 + 0.0576 * Patient.Height - 0.026 * _age, 2) * 95 /
                                                    100 / Math.Round(-4.34 + 0.0576 * Patient.Height - 0.026 * _age, 2) *
                                                    100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = Math.Round(-2.89 + 0.0443 * Patient.Height - 0.026 * _age, 2) * 95 /
                            100 / Math.Round(-2.89 + 0.0443 * Patient.Height - 0.026 * _age, 2) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same flow as FVC, but with the coefficients shared by IVC and VC. These three methods
        /// give equal predictions, limits and z-scores for the same patient.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 175 and age 40: -4.65 + 10.675 − 1.12 =
                        // 4.905. The limit is then 4.905 − 0.56 × 1.645 = 3.9838.
                        pParameter.PredictedValue = (-4.6500 + (0.0610 * Patient.Height) - (0.028 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.560 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.56;
                    }
                    else
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-3.28 + (0.0466 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.42 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.42;
                    }
                    else
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Duplicates EVC exactly. The spreads 0.5600 and 0.56 are equal values written
        /// differently.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-4.65 + (0.0610 * Patient.Height) - (0.028 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.5600 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.56;
                    }
                    else
                        SecondaryPredictedProvider?.IVC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-3.28 + (0.0466 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.42 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.42;
                    }
                    else
                        SecondaryPredictedProvider?.IVC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Predicts the VC equation minus the ERV equation for the same gender, expanded into one
        /// expression. Changes to either of those equations need to be repeated here. Only
        /// PredictedValue is written.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Worked example with height 175 and age 40: VC gives 4.905, ERV gives 0.14 +
                    // 1.799 − 0.52 = 1.419, and the expanded expression yields 4.905 − 1.419 =
                    // 3.486.
                    if ((_age >= 18) && (_age <= 69))
                    {
                        //male
                        pParameter.PredictedValue = (-4.65) + (0.0610 * Patient.Height) - (0.028 * _age) - 0.14 -
                                                    (0.01028 * Patient.Height) + (0.013 * _age);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;
                case GenderCode.Female:
                    // Female version of the same subtraction: the female VC equation minus the
                    // female ERV equation, with intercept 1, height term 0.00428 and age term
                    // 0.015.
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-3.28) + (0.0466 * Patient.Height) - (0.026 * _age) - 1 -
                                                    (0.00428 * Patient.Height) + (0.015 * _age);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same coefficients and spreads as EVC and IVC, so for the same patient the three methods
        /// produce equal results.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-4.65 + (0.0610 * Patient.Height) - (0.028 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - (0.56 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.56;
                    }
                    else
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-3.28 + (0.0466 * Patient.Height) - (0.026 * _age));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (.42 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.42;
                    }
                    else
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// A small linear equation with no limit or z-score written; IC subtracts this same
        /// equation from VC. A short patient at an older age can make the result negative, and it
        /// is stored as computed.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Worked example for a male with height 175 and age 40: 0.14 + 1.799 − 0.52 =
                    // 1.419.
                    if ((_age >= 18) && (_age <= 69))
                    {
                        //male
                        pParameter.PredictedValue = 0.14 + 0.01028 * Patient.Height - 0.013 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.ERV(pParameter);
                    break;
                case GenderCode.Female:
                    // Worked example for a female with height 165 and age 30: 1 + 0.7062 − 0.45 =
                    // 1.2562.
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = 1 + 0.00428 * Patient.Height - 0.015 * _age;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                        SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Both genders only delegate; the age is not checked and no equation runs. Any other
        /// gender falls through the switch, and pParameter is then left untouched.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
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
        /// The PEF equations multiplied by 60. The spread is scaled by 60 as well, so the limit and
        /// z-score match the scaled prediction; z-scores come out the same as for PEF when the
        /// measurement is also scaled by 60.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        // Worked example with height 175 and age 40: PEF 9.175 × 60 = 550.5.
                        pParameter.PredictedValue = (0.15 + (0.0614 * Patient.Height) - (0.043 * _age)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // With a prediction of 550.5, the limit is 550.5 − 72.6 × 1.645 = 431.073,
                        // which is 60 times the PEF limit of 7.18455.
                        pParameter.LlnValue = pParameter.PredictedValue - (1.21 * 60 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.21 * 60);
                    }
                    else
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-1.11 + (0.055 * Patient.Height) - (0.03 * _age)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.9 * 60 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.9 * 60);
                    }
                    else
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Identical to PEF60 for both genders, just as PIF mirrors PEF.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            if (PatientAge >= 18 && PatientAge < 25)
            {
                _age = 25;
            }
            else
            {
                _age = (int)PatientAge;
            }
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (0.15 + (0.0614 * Patient.Height) - (0.043 * _age)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (1.21 * 60 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.21 * 60);
                    }
                    else
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
                case GenderCode.Female:
                    if ((_age >= 18) && (_age <= 69))
                    {
                        pParameter.PredictedValue = (-1.11 + (0.055 * Patient.Height) - (0.030 * _age)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        pParameter.LlnValue = pParameter.PredictedValue - (0.90 * 60 * 1.645);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.90 * 60);
                    }
                    else
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Inverts the FEV1 equation to find the age at which the predicted value would equal the
        /// corrected measurement, then stores that age as MeasuredValue and the patient's own age
        /// as PredictedValue. Unlike the other methods, it uses the truncated patient age directly,
        /// so ages 18 to 24 are not replaced by 25.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Solving -2.49 + 0.043 × height − 0.029 × age = value for age gives the
                    // expression below. Worked example with height 175 and a corrected value of
                    // 3.0: (3.0 + 2.49 − 7.525) / 0.029 = -70.17, which negates to 70.17 and
                    // rounds to 70. Math.Round sends exact halves to the even whole number.
                    if ((int)PatientAge >= 18 && (int)PatientAge <= 69)
                        pParameter.MeasuredValue =
                            (Math.Round(-((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) +
                                           2.49 - 0.043 * Patient.Height) / 0.029), 0));
                    else
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;
                case GenderCode.Female:
                    // The female branch inverts the female FEV1 equation, using intercept 2.6,
                    // height term 0.0395 and divisor 0.025.
                    if (((int)PatientAge >= 18) && (int)PatientAge <= 69)
                        pParameter.MeasuredValue =
                            (Math.Round(
                                -((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 2.6 -
                                   0.0395 * Patient.Height) / 0.025), 0));
                    else
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;
            }

            // The clamping runs after either branch, including after a secondary provider's
            // result. A value of exactly 0 skips it, so an unset result stays 0. Any other gender
            // leaves the incoming MeasuredValue, which is clamped here as well.
            if (pParameter.MeasuredValue != 0)
            {
                // The derived age is never reported as younger than the patient. A result of 32
                // for a 40-year-old becomes 40, and a negative result also becomes the patient
                // age.
                pParameter.MeasuredValue = (pParameter.MeasuredValue < (int)PatientAge ? (int)PatientAge : pParameter.MeasuredValue);
                // Caps the derived age at 95. This runs after the lower bound, so for patients
                // older than 95 the final value is 95.
                pParameter.MeasuredValue = (pParameter.MeasuredValue > 95 ? (95) : pParameter.MeasuredValue);
            }
            // Always written, even when the equation was skipped or delegated. The truncated age
            // means a 40.8-year-old gets a predicted value of 40, which the caller can compare
            // with the derived age.
            pParameter.PredictedValue = (int)PatientAge;
        }
    }
}
