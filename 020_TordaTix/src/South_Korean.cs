/*
 * Computes predicted spirometry reference values for adults from sex, age, height and, for some
 * indices, weight, using one fixed equation per index and sex inside an inclusive age window that
 * is usually 18 to 69. Each override writes into the ParameterSpiro it receives. The raw equation
 * result goes into PredictedValue and is then replaced by the return value of
 * VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection. That corrected value then drives LlnValue
 * and, when a positive measurement exists, zScoreValue. Patients outside the window, and indices
 * with no local equation, are handed to the secondary provider given to the constructor, and
 * nothing is written when that provider is null. ELA works the other way round, turning a measured
 * FEV1 into an age.
 */
namespace TordaTix
{
    using System;

    using BradeRio;

    /// <summary>
    /// ValneVia predicted implementation of South Korean procedures
    /// </summary>
    internal class South_Korean : BasePredicted
    {
        /// <summary>
        /// Passes the patient, the optional reference date and the secondary provider straight to
        /// BasePredicted, with a fixed true as the last argument. The secondary provider may be
        /// null: every delegation below goes through the null-conditional operator. With no
        /// secondary provider, a patient outside a window, or an index without local equations,
        /// leaves the ParameterSpiro exactly as it was.
        /// </summary>
        public South_Korean(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2)
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Only Male and Female have cases and there is no default, so any other GenderCode
            // value writes nothing to pParameter and does not reach the secondary provider either.
            // The same holds for every gender switch in this class; only the clamping and the
            // final age assignment in ELA run regardless of gender.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    // Both bounds are inclusive: ages 18 and 69 use the local equation, while 17
                    // and 70 go to the else branch and are delegated.
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // This is the only in-range branch in the class that calls the secondary
                        // provider before its own equation. The lines that follow reassign
                        // PredictedValue and LlnValue, and zScoreValue when the measurement is
                        // positive. Only what the secondary call wrote and this branch does not
                        // reassign survives, for example a z-score when MeasuredValue is zero.
                        base.SecondaryPredictedProvider?.FVC(pParameter);
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -4.8434
                            - (0.00008633 * Math.Pow(PatientAge, 2))
                            + (0.05292 * Patient.Height)
                            + (0.01095 * Patient.Weight);
                        // Worked example for age 40, height 175 and weight 70: 0.00008633 × 1600 =
                        // 0.1381, 0.05292 × 175 = 9.261 and 0.01095 × 70 = 0.7665, giving -4.8434
                        // - 0.1381 + 9.261 + 0.7665 ≈ 5.046 before correction. The correction
                        // receives the whole parameter after the raw value is stored in it. Its
                        // return value replaces PredictedValue, so the LLN and z-score lines after
                        // this one use the corrected figure.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.835;

                        // A MeasuredValue of zero or below counts as no measurement. zScoreValue
                        // is then not touched, while PredictedValue and LlnValue are still set.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The LLN is 83.5% of predicted, and this formula scales the deviation
                            // so that a measurement exactly at the LLN gives -1.645: (0.835P - P)
                            // × 1.645 / (0.165P) = -1.645. With an unchanged prediction of 5.046
                            // the LLN is 4.213, and a measured 4.5 gives (4.5 - 5.046) × 1.645 /
                            // (5.046 × 0.165) ≈ -1.08. A measurement equal to the prediction gives
                            // 0.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.835));
                        }
                    }
                    else
                    {
                        // Ages outside 18 to 69 are delegated entirely. Whatever the secondary
                        // provider writes is kept, and no local correction or LLN is applied on
                        // top.
                        base.SecondaryPredictedProvider?.FVC(pParameter);
                    }

                    break;
                // The female branch has no preliminary call to the secondary provider and goes
                // straight to the local equation when the age fits.
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -3.0006
                            - (0.0001273 * Math.Pow(PatientAge, 2))
                            + (0.03951 * Patient.Height)
                            + (0.006892 * Patient.Weight);
                        // Worked example for age 40, height 160 and weight 55: -3.0006 - 0.2037 +
                        // 6.3216 + 0.3791 ≈ 3.496 before correction. If the correction leaves it
                        // unchanged, the LLN set next is 3.496 × 0.816 ≈ 2.853.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.816;

                        // As for men, a non-positive measurement leaves zScoreValue alone.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The same ratio form as the male branch, but with 0.816. A
                            // measurement at 81.6% of predicted gives exactly -1.645, because
                            // 1.645 / (1 - 0.816) turns the 18.4% shortfall into 1.645 units.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.816));
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated to the secondary provider
                        // unchanged.
                        base.SecondaryPredictedProvider?.FVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1)
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            // Same structure as FVC, but the equation uses only age squared and height, with no
            // weight term. Neither sex calls the secondary provider inside the window.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.PredictedValue = -3.4132
                            - (0.0002484d * Math.Pow(PatientAge, 2))
                            + (0.04578 * Patient.Height);
                        // Worked example for a man aged 40 and 175 tall: -3.4132 - 0.0002484 ×
                        // 1600 + 0.04578 × 175 = -3.4132 - 0.3974 + 8.0115 ≈ 4.201 before
                        // correction. An unchanged prediction then gives an LLN of 4.201 × 0.823 ≈
                        // 3.457.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.823;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 82.3% of predicted gives -1.645. With the
                            // prediction 4.201, a measured 3.8 gives (3.8 - 4.201) × 1.645 /
                            // (4.201 × 0.177) ≈ -0.89.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.823));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 get whatever the secondary provider writes for
                        // FEV1.
                        base.SecondaryPredictedProvider?.FEV1(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.PredictedValue = -2.4114
                            - (0.000192 * Math.Pow(PatientAge, 2))
                            + (0.03558 * Patient.Height);
                        // Worked example for a woman aged 40 and 160 tall: -2.4114 - 0.000192 ×
                        // 1600 + 0.03558 × 160 = -2.4114 - 0.3072 + 5.6928 ≈ 2.974 before
                        // correction. The LLN would then be 2.974 × 0.804 ≈ 2.391.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.804;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // With the ratio 0.804, a measurement at 80.4% of predicted maps to
                            // exactly -1.645, and one equal to the prediction maps to 0.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.804));
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEV1.
                        base.SecondaryPredictedProvider?.FEV1(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// PredictedValueValue = 0.15+0.0614*Height-(0.043*Age)
        ///  https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            // PEF uses linear equations in height and age. Unlike the volume indices, its LLN is a
            // fixed offset below predicted and its z-score divides by a fixed spread, so the gap
            // between prediction and limit does not grow with the prediction.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.PredictedValue = 0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge;
                        // Worked example for a man aged 40 and 175 tall: 0.15 + 0.0614 × 175 -
                        // 0.043 × 40 = 0.15 + 10.745 - 1.72 = 9.175 before correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - 1.99045;

                        // Non-positive measurements leave zScoreValue as it was; the LLN above is
                        // set regardless.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The LLN offset 1.99045 equals 1.645 × 1.21, so a measurement exactly
                            // at the LLN gives -1.99045 / 1.21 = -1.645. With the prediction 9.175
                            // the LLN is 7.185, and a measured 8.0 gives (8.0 - 9.175) / 1.21 ≈
                            // -0.97.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.21;
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for PEF.
                        base.SecondaryPredictedProvider?.PEF(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.PredictedValue = -1.11 + 0.055 * Patient.Height - 0.03 * PatientAge;
                        // Worked example for a woman aged 40 and 160 tall: -1.11 + 0.055 × 160 -
                        // 0.03 × 40 = -1.11 + 8.8 - 1.2 = 6.49 before correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - (0.45*3.29);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The LLN offset 0.45 × 3.29 = 1.4805 equals 1.645 × 0.9, matching
                            // this divisor, so a measurement at the LLN again gives -1.645. With
                            // the prediction 6.49 the LLN is 5.0095.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9;
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for PEF.
                        base.SecondaryPredictedProvider?.PEF(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// MALE
        /// PredictedValue = -1.34 + (0.0261 * Height) - (0.026 * Age)(r2 = 0.04)
        ///  https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2)
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            // Both sexes use the additive pattern: LLN = predicted - 1.645 × spread, and z-score =
            // deviation ÷ the same spread. The windows differ: men from 18, women from 20.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Inclusive 18 to 69 for men.
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2)*/
                        pParameter.PredictedValue = -1.34 + (0.0261 * Patient.Height) - (0.026 * PatientAge);
                        // Worked example for a man aged 40 and 175 tall: -1.34 + 0.0261 × 175 -
                        // 0.026 × 40 = -1.34 + 4.5675 - 1.04 = 2.1875. The LLN is then 2.1875 -
                        // 1.2831 ≈ 0.904.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2)*/
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 0.78);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Dividing by the same 0.78 used for the LLN keeps a measurement at
                            // the LLN at exactly -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.78;
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FEF75.
                        base.SecondaryPredictedProvider?.FEF75(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    // The female window starts at 20. A woman aged 18 or 19 therefore goes to the
                    // secondary provider for this index while still getting local FVC and FEV1
                    // values.
                    if (PatientAge >= 20 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2)*/
                        pParameter.PredictedValue = 1.11 + (0.0105 * Patient.Height) - (0.025 * PatientAge);
                        // Worked example for a woman aged 40 and 160 tall: 1.11 + 0.0105 × 160 -
                        // 0.025 × 40 = 1.11 + 1.68 - 1.0 = 1.79. The LLN is then 1.79 - 1.645 ×
                        // 0.69 ≈ 0.655.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2)*/
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 0.69);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.69;
                        }
                    }
                    else
                    {
                        // Women under 20 or over 69 are delegated for FEF75.
                        base.SecondaryPredictedProvider?.FEF75(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        ///    MALE
        ///    PredictedValue = 2.70 + 0.0194 * Height - 0.043 * Age
        ///    FEMALE
        ///    PredictedValue = 2.92 + 0.0125 * Height - 0.034 * Age
        ///  https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            // The windows are swapped compared with several other indices here: men start at 25,
            // women at 18.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    // A man aged 18 to 24 falls to the secondary provider for this index, though
                    // most male indices in this class are computed locally from 18.
                    if (PatientAge >= 25 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.PredictedValue = 2.7 + 0.0194 * Patient.Height - 0.043 * PatientAge;
                        // Worked example for a man aged 40 and 175 tall: 2.7 + 0.0194 × 175 -
                        // 0.043 × 40 = 2.7 + 3.395 - 1.72 = 4.375. The LLN is then 4.375 - 1.645 ×
                        // 1.04 ≈ 2.664.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 1.04);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor 1.04 matches the spread used in the LLN, keeping the LLN
                            // at a z-score of -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.04;
                        }
                    }
                    else
                    {
                        // Men under 25 or over 69 are delegated for FEF25-75.
                        base.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.PredictedValue = 2.92 + 0.0125 * Patient.Height - 0.034 * PatientAge;
                        // Worked example for a woman aged 40 and 160 tall: 2.92 + 0.0125 × 160 -
                        // 0.034 × 40 = 2.92 + 2.0 - 1.36 = 3.56. The LLN is then 3.56 - 1.645 ×
                        // 0.85 ≈ 2.162.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 0.85);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.85;
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEF25-75.
                        base.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// FET has no local equation and always delegates, whatever the age or gender. With a null
        /// secondary provider it writes nothing.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            base.SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Uses a linear equation in age and height with no weight, giving values around 80 for
        /// middle-aged adults. The LLN and z-score use the same ratio form as FVC, with 0.911 for
        /// men and 0.899 for women.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Inclusive 18 to 69 for men.
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 119.9004
                            - 0.3902 * PatientAge
                            - 0.1268 * Patient.Height;
                        // Worked example for a man aged 40 and 175 tall: 119.9004 - 0.3902 × 40 -
                        // 0.1268 × 175 = 119.9004 - 15.608 - 22.19 ≈ 82.10 before correction. An
                        // unchanged prediction gives an LLN of 82.10 × 0.911 ≈ 74.80.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // Because the LLN is 91.1% of predicted, the z-score below reaches exactly
                        // -1.645 for a measurement at that level.
                        pParameter.LlnValue = pParameter.PredictedValue * 0.911;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // With the prediction 82.10, a measured 70 gives (70 - 82.10) × 1.645
                            // / (82.10 × 0.089) ≈ -2.72.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.911));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for the FEV1/FVC ratio.
                        base.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    // The female window starts at 20 here. The FIV1_FIVC and FEV1_VC overrides,
                    // which use the same female equation, start at 18.
                    if (PatientAge >= 20 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 97.8567
                            - 0.28 * PatientAge
                            - 0.01564 * Patient.Height;
                        // Worked example for a woman aged 40 and 160 tall: 97.8567 - 0.28 × 40 -
                        // 0.01564 × 160 = 97.8567 - 11.2 - 2.5024 ≈ 84.15. The LLN is then 84.15 ×
                        // 0.899 ≈ 75.65.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.899;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // With the ratio 0.899, a measurement at 89.9% of predicted gives
                            // -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.899));
                        }
                    }
                    else
                    {
                        // Women under 20 or over 69 are delegated for the FEV1/FVC ratio.
                        base.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1)
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            // Only PredictedValue is set for FEV6. LlnValue and zScoreValue are never written
            // here, so whatever they held before the call remains.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // The male window starts at 25, so men aged 18 to 24 are delegated for FEV6.
                    if (PatientAge >= 25 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = -4.4244
                            - (0.0001367 * Math.Pow(PatientAge, 2))
                            + (0.05156 * Patient.Height)
                            + (0.008246 * Patient.Weight);
                        // Worked example for a man aged 40, 175 tall and weighing 70: -4.4244 -
                        // 0.0001367 × 1600 + 0.05156 × 175 + 0.008246 × 70 = -4.4244 - 0.2187 +
                        // 9.023 + 0.5772 ≈ 4.957 before correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Men under 25 or over 69 are delegated for FEV6.
                        base.SecondaryPredictedProvider?.FEV6(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    // Inclusive 18 to 69 for women.
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = -3.1433
                            - (0.0001442 * Math.Pow(PatientAge, 2))
                            + (0.04018 * Patient.Height)
                            + (0.007077 * Patient.Weight);
                        // Worked example for a woman aged 40, 160 tall and weighing 55: -3.1433 -
                        // 0.2307 + 6.4288 + 0.3892 ≈ 3.444 before correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEV6.
                        base.SecondaryPredictedProvider?.FEV6(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1)
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            // Reuses each sex's FVC equation scaled by 0.95, and keeps FVC's LLN ratios of 0.835
            // and 0.816. Its limits and z-scores therefore follow the scaled prediction, and a
            // change to the FVC coefficients has to be repeated here.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = (-4.8434
                           - (0.00008633 * Math.Pow(PatientAge, 2))
                           + (0.05292 * Patient.Height)
                           + (0.01095 * Patient.Weight)) * 0.95;
                        // With the FVC example figure of 5.046, the raw FEV3 is 5.046 × 0.95 ≈
                        // 4.794. An unchanged prediction gives an LLN of 4.794 × 0.835 ≈ 4.003.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.835;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 83.5% of the scaled prediction gives -1.645, as in
                            // FVC.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.835));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FEV3.
                        base.SecondaryPredictedProvider?.FEV3(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = (-3.0006
                           - (0.0001273 * Math.Pow(PatientAge, 2))
                           + (0.03951 * Patient.Height)
                           + (0.006892 * Patient.Weight)) * 0.95;
                        // With the female FVC example of 3.496, the raw FEV3 is 3.496 × 0.95 ≈
                        // 3.322, and the LLN is 3.322 × 0.816 ≈ 2.710.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.816;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Same ratio form with 0.816 as the female FVC branch.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.816)); 
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEV3.
                        base.SecondaryPredictedProvider?.FEV3(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Kor_air_met
        /// https://www.air.go.kr/download/ggs2016_lblvc1fev1fev6.jsp
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            // Computes the same-sex FEV1 equation times 100 divided by the same-sex FEV6 equation,
            // both written out inline rather than taken from the FEV1 and FEV6 overrides. No LLN
            // or z-score is written.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Both sexes use 18 to 69 here, so a man aged 18 to 24 gets this ratio locally
                    // even though FEV6 alone is delegated for him.
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblvc1fev1fev6.jsp 2018.11.05*/
                        pParameter.PredictedValue = ((-3.4132
                            - (0.0002484 * Math.Pow(PatientAge, 2))
                            + (0.04578 * Patient.Height)) * 100) /
                            (-4.4244
                            - (0.0001367 * Math.Pow(PatientAge, 2))
                            + (0.05156 * Patient.Height)
                            + (0.008246 * Patient.Weight));
                        // Worked example for a man aged 40, 175 tall and weighing 70: the
                        // numerator is (-3.4132 - 0.3974 + 8.0115) × 100 ≈ 420.09 and the
                        // denominator ≈ 4.957, so the ratio ≈ 84.74 before correction. The
                        // numerator has no weight term, so weight moves only the denominator; a
                        // heavier patient gets a lower ratio.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FEV1/FEV6.
                        base.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblvc1fev1fev6.jsp 2018.11.05*/
                        pParameter.PredictedValue = ((-2.4114
                            - (0.000192 * Math.Pow(PatientAge, 2))
                            + (0.03558 * Patient.Height)) * 100) /
                            (-3.1433
                            - (0.0001442 * Math.Pow(PatientAge, 2))
                            + (0.04018 * Patient.Height)
                            + (0.007077 * Patient.Weight));
                        // Worked example for a woman aged 40, 160 tall and weighing 55: the
                        // numerator is 2.974 × 100 ≈ 297.42 and the denominator ≈ 3.444, giving ≈
                        // 86.36 before correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEV1/FEV6.
                        base.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        ///    MALE
        ///    PredictedValue = -0.47 + 0.0546 * Height - 0.029 * Age
        ///    
        ///    FEMALE
        ///    PredictedValue = 1.6 + 0.0322 * Height - 0.025 * Age
        ///  https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            // Additive pattern with spreads 1.71 for men and 1.35 for women. Each LLN is predicted
            // - 1.645 × spread, and each z-score divides the deviation by that same spread.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -0.47 + (0.0546 * Patient.Height) - (0.029 * PatientAge);
                        // Worked example for a man aged 40 and 175 tall: -0.47 + 0.0546 × 175 -
                        // 0.029 × 40 = -0.47 + 9.555 - 1.16 = 7.925. The LLN is then 7.925 - 2.813
                        // ≈ 5.112.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 1.71);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at the LLN gives -2.81295 / 1.71 = -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.71;
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FEF25.
                        base.SecondaryPredictedProvider?.FEF25(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 1.6 + (0.0322 * Patient.Height) - (0.025 * PatientAge);
                        // Worked example for a woman aged 40 and 160 tall: 1.6 + 0.0322 × 160 -
                        // 0.025 × 40 = 1.6 + 5.152 - 1.0 = 5.752. The LLN is then 5.752 - 2.221 ≈
                        // 3.531.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 1.35);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor 1.35 matches the LLN spread, so the LLN maps to -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.35;
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEF25.
                        base.SecondaryPredictedProvider?.FEF25(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        ///    MALE
        ///    PredictedValue = -0.35 + 0.0379 * Height - 0.031 * Age
        ///    
        ///    FEMALE
        ///    PredictedValue = 1.16 + 0.0245 * Height - 0.025 * Age
        ///  https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            // Additive pattern with spreads 1.32 for men and 1.1 for women, both in an 18 to 69
            // window.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -0.35 + (0.0379 * Patient.Height) - (0.031 * PatientAge);
                        // Worked example for a man aged 40 and 175 tall: -0.35 + 0.0379 × 175 -
                        // 0.031 × 40 = -0.35 + 6.6325 - 1.24 = 5.0425. The LLN is then 5.0425 -
                        // 2.1714 ≈ 2.871.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 1.32);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor 1.32 equals the LLN spread, keeping the LLN at -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.32;
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FEF50.
                        base.SecondaryPredictedProvider?.FEF50(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 1.16 + (0.0245 * Patient.Height) - (0.025 * PatientAge);
                        // Worked example for a woman aged 40 and 160 tall: 1.16 + 0.0245 × 160 -
                        // 0.025 × 40 = 1.16 + 3.92 - 1.0 = 4.08. The LLN is then 4.08 - 1.8095 ≈
                        // 2.271.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue - (1.645 * 1.1);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor 1.1 equals the LLN spread, so the LLN maps to -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.1;
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEF50.
                        base.SecondaryPredictedProvider?.FEF50(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2)
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            // Uses exactly the FVC equations, ratios and 18 to 69 windows of each sex. Unlike FVC,
            // it never calls the secondary provider for an in-range man.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2)  2018.11.05*/

                        pParameter.PredictedValue = -4.8434
                            - (0.00008633 * Math.Pow(PatientAge, 2))
                            + (0.05292 * Patient.Height)
                            + (0.01095 * Patient.Weight);
                        // For the example man aged 40, 175 tall and weighing 70, this gives the
                        // same ≈ 5.046 before correction as FVC.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2)  2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.835;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Same ratio form as FVC with 0.835: a measurement at 83.5% of
                            // predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.835));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FIVC.
                        base.SecondaryPredictedProvider?.FIVC(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -3.0006
                            - (0.0001273 * Math.Pow(PatientAge, 2))
                            + (0.03951 * Patient.Height)
                            + (0.006892 * Patient.Weight);
                        // Same female equation as FVC: ≈ 3.496 for a woman aged 40, 160 tall and
                        // weighing 55.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.816;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Ratio form with 0.816, as in female FVC.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.816));
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FIVC.
                        base.SecondaryPredictedProvider?.FIVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1)
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            // Repeats the FEV1 equations and LLN ratios of each sex. The female window here starts
            // at 20, whereas FEV1's starts at 18.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.PredictedValue = -3.4132
                            - (0.0002484 * Math.Pow(PatientAge, 2))
                            + (0.04578 * Patient.Height);
                        // Same male result as FEV1: ≈ 4.201 for a man aged 40 and 175 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.823;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 82.3% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.823));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FIV1.
                        base.SecondaryPredictedProvider?.FIV1(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    // Women aged 18 or 19 are delegated here, though FEV1 computes them locally.
                    if (PatientAge >= 20 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.PredictedValue = -2.4114
                            - (0.000192 * Math.Pow(PatientAge, 2))
                            + (0.03558 * Patient.Height);
                        // Same female equation as FEV1: ≈ 2.974 for a woman aged 40 and 160 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.804;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 80.4% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.804));
                        }
                    }
                    else
                    {
                        // Women under 20 or over 69 are delegated for FIV1.
                        base.SecondaryPredictedProvider?.FIV1(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1)
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            // Repeats the FEV1_FVC equations and ratios (0.911 and 0.899), but both sexes start at
            // 18 here.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 119.9004
                            - (0.3902 * PatientAge)
                            - (0.1268 * Patient.Height);
                        // Gives ≈ 82.10 before correction for a man aged 40 and 175 tall, as in
                        // FEV1_FVC.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue * 0.911;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 91.1% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.911));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FIV1/FIVC.
                        base.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 97.8567
                            - (0.28 * PatientAge)
                            - (0.01564 * Patient.Height);
                        // Gives ≈ 84.15 for a woman aged 40 and 160 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.899;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 89.9% of predicted gives -1.645.
                            pParameter.zScoreValue
                                    = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.899));
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FIV1/FIVC.
                        base.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            // Reuses the PEF equations, offsets and spreads of each sex, so for the same patient
            // PIF and PEF get identical predictions, limits and z-scores.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.PredictedValue = 0.15
                            + (0.0614 * Patient.Height)
                            - (0.043 * PatientAge);
                        // Gives ≈ 9.175 before correction for a man aged 40 and 175 tall, as in
                        // PEF.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - 1.99045;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 1.99045 / 1.21 = 1.645, so the LLN maps to -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.21;
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for PIF.
                        base.SecondaryPredictedProvider?.PIF(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.PredictedValue = -1.11
                            + (0.055 * Patient.Height)                         - (0.03 * PatientAge);
                        // Gives 6.49 before correction for a woman aged 40 and 160 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - 1.4805;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9; // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for PIF.
                        base.SecondaryPredictedProvider?.PIF(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1)
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            // Same equations, ratios and 18 to 69 windows as FIV1_FIVC, so the two indices get
            // identical results for a given patient.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 119.9004
                            - (0.3902 * PatientAge)
                            - (0.1268 * Patient.Height);
                        // ≈ 82.10 before correction for a man aged 40 and 175 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1)   2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.911;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 91.1% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.911));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FEV1/VC.
                        base.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.PredictedValue = 97.8567
                            - (0.28 * PatientAge)
                            - (0.01564 * Patient.Height);
                        // ≈ 84.15 before correction for a woman aged 40 and 160 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2 + Table 1) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.899;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 89.9% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.899));
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEV1/VC.
                        base.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        ///     MALE
        ///    No data
        ///    
        ///    FEMALE
        ///    No data
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            // No equation is used. Inside the window the prediction starts from the constant 95,
            // whatever the age, height or weight, and no LLN or z-score is written.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // The constant is stored before the correction so the correction receives
                        // it in pParameter. The corrected return value is what remains.
                        pParameter.PredictedValue = 95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for FEV3/FVC.
                        base.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // Same constant 95 for women, with no sex difference.
                        pParameter.PredictedValue = 95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for FEV3/FVC.
                        base.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2)
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            // Uses the FVC equations and ratios of each sex, with 18 to 69 windows for both.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -4.8434
                            - (0.00008633 * Math.Pow(PatientAge, 2))
                            + (0.05292 * Patient.Height)
                            + (0.01095 * Patient.Weight);
                        // ≈ 5.046 before correction for a man aged 40, 175 tall and weighing 70.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.835;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 83.5% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.835));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for EVC.
                        base.SecondaryPredictedProvider?.EVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -3.0006
                            - (0.0001273 * Math.Pow(PatientAge, 2))
                            + (0.03951 * Patient.Height)
                            + (0.006892 * Patient.Weight);
                        // ≈ 3.496 before correction for a woman aged 40, 160 tall and weighing 55.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.816;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 81.6% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.816));
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for EVC.
                        base.SecondaryPredictedProvider?.EVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            // Another copy of the FVC equations, ratios and 18 to 69 windows. A change to the FVC
            // coefficients must be mirrored in each of these copies to keep the indices
            // consistent.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -4.8434
                            - (0.00008633 * Math.Pow(PatientAge, 2))
                            + (0.05292 * Patient.Height)
                            + (0.01095 * Patient.Weight);
                        // ≈ 5.046 before correction for the example man.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.835;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 83.5% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.835));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for IVC.
                        base.SecondaryPredictedProvider?.IVC(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -3.0006
                            - (0.0001273 * Math.Pow(PatientAge, 2))
                            + (0.03951 * Patient.Height)
                            + (0.006892 * Patient.Weight);
                        // ≈ 3.496 before correction for the example woman.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.816;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 81.6% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.816));
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for IVC.
                        base.SecondaryPredictedProvider?.IVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblif3.jsp (Table 3)
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            // Each equation is a linear height-and-age term minus exactly the terms of the
            // same-sex ERV equation below. Changing ERV's coefficients without changing these
            // would make IC and ERV disagree. Only PredictedValue is written.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Men use 18 to 69, while the female window starts at 20.
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblif3.jsp (Table 3) 2018.11.05*/
                        pParameter.PredictedValue = -4.65
                            + (0.061 * Patient.Height)
                            - (0.028 * PatientAge)
                            - 0.14
                            - (0.01028 * Patient.Height)
                            + (0.013 * PatientAge);
                        // Worked example for a man aged 40 and 175 tall: -4.65 + 10.675 - 1.12 =
                        // 4.905, minus the ERV terms 0.14 + 1.799 - 0.52 = 1.419, gives ≈ 3.486
                        // before correction. The correction is applied once to the whole
                        // difference, not to the two parts separately.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for IC.
                        base.SecondaryPredictedProvider?.IC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 20 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblif3.jsp (Table 3) 2018.11.05*/
                        pParameter.PredictedValue = -3.28
                            + (0.0466 * Patient.Height)
                            - (0.026 * PatientAge)
                            - 1.0
                            - (0.00428 * Patient.Height)
                            + (0.015 * PatientAge);
                        // Worked example for a woman aged 40 and 160 tall: -3.28 + 7.456 - 1.04 =
                        // 3.136, minus the ERV terms 1.0 + 0.6848 - 0.6 = 1.0848, gives ≈ 2.051
                        // before correction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Women under 20 or over 69 are delegated for IC, though ERV computes them
                        // locally from 18.
                        base.SecondaryPredictedProvider?.IC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2)
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            // Same equations and ratios as FVC. Here the female window starts at 20, whereas FVC's
            // starts at 18.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -4.8434
                            - (0.00008633 * Math.Pow(PatientAge, 2))
                            + (0.05292 * Patient.Height)
                            + (0.01095 * Patient.Weight);
                        // ≈ 5.046 before correction for the example man.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.835;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 83.5% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.835));
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for VC.
                        base.SecondaryPredictedProvider?.VC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    // Women aged 18 or 19 are delegated for VC even though FVC and EVC compute
                    // them locally.
                    if (PatientAge >= 20 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.PredictedValue = -3.0006
                            - (0.0001273 * Math.Pow(PatientAge, 2))
                            + (0.03951 * Patient.Height)
                            + (0.006892 * Patient.Weight);
                        // ≈ 3.496 before correction for the example woman.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        /*https://www.air.go.kr/download/ggs2016_lblfvc1.jsp (Table 2) 2018.11.05*/
                        pParameter.LlnValue = pParameter.PredictedValue * 0.816;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement at 81.6% of predicted gives -1.645.
                            pParameter.zScoreValue =
                                ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645) / (pParameter.PredictedValue * (1 - 0.816));
                        }
                    }
                    else
                    {
                        // Women under 20 or over 69 are delegated for VC.
                        base.SecondaryPredictedProvider?.VC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// https://www.air.go.kr/download/ggs2016_lblif3.jsp (Table 3)
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            // Writes only PredictedValue. The terms are the ones IC subtracts, so the two
            // overrides move together only if both are edited.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblif3.jsp (Table 3) 2018.11.05*/
                        pParameter.PredictedValue = 0.14
                            + (0.01028 * Patient.Height)
                            - (0.013 * PatientAge);
                        // ≈ 1.419 before correction for a man aged 40 and 175 tall: 0.14 + 1.799 -
                        // 0.52.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for ERV.
                        base.SecondaryPredictedProvider?.ERV(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        /*https://www.air.go.kr/download/ggs2016_lblif3.jsp (Table 3) 2018.11.05*/
                        pParameter.PredictedValue = 1.0
                            + (0.00428 * Patient.Height)
                            - (0.015 * PatientAge);
                        // ≈ 1.085 before correction for a woman aged 40 and 160 tall: 1.0 + 0.6848
                        // - 0.6.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for ERV.
                        base.SecondaryPredictedProvider?.ERV(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        ///    Maximum Ventilation Volume is the measured volume of air ventilated in one minute during forced breathing at maximum rate.
        ///    MALE
        ///    No data
        ///    
        ///    FEMALE
        ///    No data
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            // No local equation exists for either sex. Male and Female are always delegated, and
            // any other gender writes nothing.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    // Delegated regardless of age.
                    base.SecondaryPredictedProvider?.MVV(pParameter);
                    break;
                case GenderCode.Female:

                    // Delegated regardless of age.
                    base.SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PredictedValue = (0.15 + 0.0614 * Height - 0.043 * Age) * 60
        /// PEF expressed in L/min   https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            // Scales the PEF equations by 60. The LLN offset and the z-score spread are scaled by
            // the same 60, so z-scores match those of PEF for the same flow.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.PredictedValue = (0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge) * 60;
                        // Worked example for a man aged 40 and 175 tall: 9.175 × 60 = 550.5 before
                        // correction. The LLN is then 550.5 - 119.427 ≈ 431.07.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - (1.99045 * 60);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measured 480, which is PEF's 8.0 times 60, gives (480 - 550.5) /
                            // 72.6 ≈ -0.97, the same z-score as in PEF.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.21 * 60);
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for PEF60.
                        base.SecondaryPredictedProvider?.PEF60(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1)
                        pParameter.PredictedValue = (-1.11 + 0.055 * Patient.Height                        - 0.03 * PatientAge) * 60;
                        // Worked example for a woman aged 40 and 160 tall: 6.49 × 60 = 389.4
                        // before correction. The LLN is then 389.4 - 88.83 ≈ 300.57.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - (1.4805 * 60);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The spread 0.9 × 60 = 54 matches the LLN offset 1.4805 × 60 = 88.83,
                            // so the LLN maps to -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.9 * 60); // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for PEF60.
                        base.SecondaryPredictedProvider?.PEF60(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// PIF expressed in L/min  https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            // Mirrors PEF60. The male branch writes its scaled constants as literals: 119.427 is
            // 1.99045 × 60 and 72.6 is 1.21 × 60. Both sexes therefore give the same numbers as
            // PEF60.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.PredictedValue = (0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge) * 60;
                        // ≈ 550.5 before correction for a man aged 40 and 175 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - 119.427;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 119.427 / 72.6 = 1.645, so the LLN maps to -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 72.6;
                        }
                    }
                    else
                    {
                        // Men outside 18 to 69 are delegated for PIF60.
                        base.SecondaryPredictedProvider?.PIF60(pParameter);
                    }

                    break;
                case GenderCode.Female:

                    if (PatientAge >= 18 && PatientAge <= 69)
                    {
                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.PredictedValue = (-1.11 + 0.055 * Patient.Height - 0.03 * PatientAge) * 60;
                        // ≈ 389.4 before correction for a woman aged 40 and 160 tall.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // https://www.air.go.kr/download/ggs2016_lblfeftifpif.jsp (Table 1) 2018.11.05
                        pParameter.LlnValue = pParameter.PredictedValue - (1.4805 * 60);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 88.83 / 54 = 1.645, so the LLN maps to -1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.9 * 60);
                        }
                    }
                    else
                    {
                        // Women outside 18 to 69 are delegated for PIF60.
                        base.SecondaryPredictedProvider?.PIF60(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Inverts the same-sex FEV1 equation to find the age at which the corrected measured FEV1
        /// would be the prediction, and stores that age in MeasuredValue. Both sexes use a 25 to 69
        /// window. After the switch, any nonzero result is clamped, and PredictedValue becomes the
        /// patient's own age.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 25 && PatientAge <= 69)
                    {
                        // Solves FEV1 = -3.4132 - 0.0002484 × A² + 0.04578 × H for A, using the
                        // value returned by ethnicGroupCorrectionELA in place of FEV1. Example for
                        // height 175 with a corrected FEV1 of 3.0: (8.0115 - 3.0 - 3.4132) /
                        // 0.0002484 ≈ 6434, and its square root ≈ 80.2 rounds to 80. Math.Round
                        // with zero digits rounds midpoints to even, so 80.5 becomes 80.
                        pParameter.MeasuredValue = Math.Round(Math.Sqrt(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - (0.04578 * Patient.Height) + 3.4132) / (0.0002484)), 0);
                    }
                    else
                    {
                        // Men under 25 or over 69 get whatever the secondary provider writes,
                        // which is then clamped below like a local result.
                        base.SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 25 && PatientAge <= 69)
                    {
                        // Same inversion with the female FEV1 coefficients. Example for height 160
                        // with a corrected FEV1 of 2.5: (5.6928 - 2.5 - 2.4114) / 0.000192 ≈ 4070,
                        // and its square root ≈ 63.8 rounds to 64.
                        pParameter.MeasuredValue = Math.Round(Math.Sqrt(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - (0.03558 * Patient.Height) + 2.4114) / (0.000192)), 0);
                    }
                    else
                    {
                        // Women under 25 or over 69 are delegated, and the result is clamped
                        // below.
                        base.SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }

                    break;
            }

            // Runs for every gender and both branches, so it also clamps a MeasuredValue the
            // switch never wrote. Zero is left untouched. Math.Sqrt returns NaN for a negative
            // argument, which happens when the corrected FEV1 exceeds the equation's value at age
            // zero for that height. Every comparison with NaN is false, so NaN passes both clamps
            // unchanged.
            if (pParameter.MeasuredValue != 0)
            {
                // The lung age is never reported below the real age: a patient aged 50 with a
                // computed 40 gets 50.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // This cap runs after the floor, so it wins. A computed 102 becomes 95, and for a
                // patient older than 95 the floor's value is cut back to 95 as well.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }

            // Set after the switch, so PredictedValue is the patient's age in every case,
            // replacing anything the secondary provider stored there.
            pParameter.PredictedValue = PatientAge;
        }
    }
}
