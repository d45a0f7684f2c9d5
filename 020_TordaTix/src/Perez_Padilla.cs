/*
 * Works out adult predicted values, LlnValue and z-scores for spirometry parameters from the
 * patient's age and height, with separate linear equations for male and female patients. Each
 * override fills in the ParameterSpiro it receives rather than returning a value. For patients
 * whose age casts to 39 or less, and for some parameters at every age, the work is handed to
 * SecondaryPredictedProvider with the same parameter object. On this class's own path, a raw
 * linear prediction is passed through VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection,
 * LlnValue is the corrected value minus a fixed offset, and a z-score is set only for a positive
 * MeasuredValue. ELA runs the FEV1 equation backwards to turn a measured FEV1 into an age and
 * clamps the result. A Gender other than Male or Female leaves the parameter untouched in every
 * switch, so only FET and the tail of ELA still act for it.
 */
using BradeRio;
using System;

namespace TordaTix
{
    /// <summary>
    /// A BasePredicted whose overrides each write into one ParameterSpiro in place. Patient,
    /// PatientAge and SecondaryPredictedProvider come from the base class. Every delegating call
    /// uses the null-conditional operator, so with no secondary provider those branches return with
    /// the parameter exactly as it arrived: no predicted value, LlnValue or z-score is written.
    /// </summary>
    internal class Perez_Padilla : BasePredicted
    {
        /// <summary>
        /// Adds no state of its own. It forwards its three arguments plus a literal true to the
        /// BasePredicted constructor, and every method below reads Patient, PatientAge and
        /// SecondaryPredictedProvider from the base.
        /// </summary>
        public Perez_Padilla(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
      : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }

        /// <summary>
        /// Sets the FVC prediction for patients aged 40 and over and passes younger patients to the
        /// secondary provider. The same male and female coefficients, LlnValue offsets and z-score
        /// divisors are reused unchanged by FIVC, EVC, IVC and VC. FEV3 reuses them scaled by 0.95.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Only the Male and Female cases exist. Any other GenderCode matches nothing and the
            // method leaves pParameter as it was.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // The comparison uses the (int) cast of PatientAge, so the split is on whole
                    // numbers. A value that casts to 39 goes to the secondary provider, and one
                    // that casts to 40 uses the equation below.
                    if ((int)PatientAge <= 39)
                    {
                        // The secondary provider receives the same pParameter object, so whatever
                        // it writes is the final result for this patient. Nothing here adjusts it
                        // afterwards.
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    else
                    {
                        // The prediction falls with age and rises with height. Worked example: a
                        // 50-year-old male of height 175 gives -5.1859524 - 0.02488509*50 +
                        // 0.06450317*175 = -5.1859524 - 1.2442545 + 11.28805475 ≈ 4.858.
                        pParameter.PredictedValue = -5.1859524 - 0.02488509 * (int)PatientAge + 0.06450317 * Patient.Height;
                        // The raw equation result is stored first and then replaced by the
                        // corrector's return value. Any use the corrector makes of
                        // pParameter.PredictedValue therefore sees the uncorrected figure.
                        // Swapping these two lines would feed it a stale value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter,Patient);
                        // LlnValue is derived from the corrected prediction, so it must come after
                        // the correction step. The offset is fixed and does not vary with age or
                        // height. With the example above and no change from the correction, 4.858
                        // - 1.1515 ≈ 3.706.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1515;
                        // A zero or negative MeasuredValue skips the z-score entirely, so
                        // zScoreValue keeps whatever it held before this call.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Worked example: a measured 4.2 against a predicted 4.858 gives (4.2
                            // - 4.858) / 0.7 ≈ -0.94. A measurement below prediction always yields
                            // a negative score.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    else
                    {
                        // The female equation uses smaller age and height coefficients than the
                        // male one. A 60-year-old female of height 160 gives -1.6469408 -
                        // 1.3947966 + 6.1353664 ≈ 3.094 before correction.
                        pParameter.PredictedValue = -1.6469408 - 0.02324661 * (int)PatientAge + 0.03834604 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The female offset (0.77315) and the z-score divisor below (0.47) are
                        // both smaller than the male ones. For the same distance from prediction,
                        // a female patient therefore gets a larger z-score.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.77315;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.47;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Sets the FEV1 prediction with the same structure as FVC: delegate when the age casts to
        /// 39 or less, otherwise compute, correct, offset and score. FIV1 repeats these exact
        /// coefficients. ELA inverts the same two equations to estimate an age.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    else
                    {
                        // Worked example: a 50-year-old male of height 175 gives -2.0483434 -
                        // 1.458365 + 7.20364925 ≈ 3.697. If the correction leaves that unchanged,
                        // LlnValue becomes 3.697 - 0.8554 ≈ 2.841.
                        pParameter.PredictedValue = -2.0483434 - 0.0291673 * (int)PatientAge + 0.04116371 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8554;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // For example, a measured 3.2 against 3.697 gives (3.2 - 3.697) / 0.52
                            // ≈ -0.96.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.52;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    else
                    {
                        // This female FEV1 equation is the one ELA's female branch solves for age,
                        // so changing a coefficient here without changing ELA would make the two
                        // disagree.
                        pParameter.PredictedValue = -0.513699779 - 0.02398873 * (int)PatientAge + 0.02699089 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6251;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.38;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Sets the PEF prediction for patients aged 40 and over. PIF reuses these coefficients as
        /// they are, and PEF60 and PIF60 reuse them multiplied by 60.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    else
                    {
                        // Unlike the other male equations in this class, the age term is added, so
                        // the male PEF prediction rises with age. A 50-year-old male of height 175
                        // gives 2.4914045 + 3.5929975 + 2.46946175 ≈ 8.554.
                        pParameter.PredictedValue = 2.4914045 + 0.07185995 * (int)PatientAge + 0.01411121 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The male offset (2.74715) and divisor (1.67) are the ones that PEF60
                        // multiplies by 60.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.74715;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.67;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    else
                    {
                        // The female age coefficient is subtracted, the opposite sign to the male
                        // PEF equation. A 60-year-old female of height 160 gives 0.65195532 -
                        // 3.2160648 + 9.0450576 ≈ 6.481.
                        pParameter.PredictedValue = 0.65195532 - 0.05360108 * (int)PatientAge + 0.05653161 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.8424000000000003;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.12;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Has no equation of its own: both Male and Female go to the secondary provider at every
        /// age. Other gender codes fall through and nothing is set.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF75(pParameter);

                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Sets the FEF2575 prediction for patients aged 40 and over. The two genders use
        /// differently shaped equations here.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    else
                    {
                        // The male equation has no height term, so every male of the same age gets
                        // the same raw prediction. At age 50 it is 3.573076 - 2.5942165 ≈ 0.979.
                        pParameter.PredictedValue = 3.573076 - 0.05188433 * (int)PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.6779;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.02;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    else
                    {
                        // The female equation does include height. A 60-year-old female of height
                        // 160 gives 2.217574 - 2.1715584 + 2.2409248 ≈ 2.287.
                        pParameter.PredictedValue = 2.217574 - 0.03619264 * (int)PatientAge + 0.01400578 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.35628;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.82;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Delegates with no gender switch, so unlike the other delegating methods it forwards for
        /// every Gender value, including codes other than Male and Female.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Sets the FEV1_FVC prediction for patients aged 40 and over. FIV1_FIVC and FEV1_VC repeat
        /// these coefficients, offsets and divisors exactly.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    else
                    {
                        // Both the age and the height terms are subtracted, so taller and older
                        // patients get a lower prediction. A 50-year-old male of height 175 gives
                        // 119.14759 - 12.7839665 - 29.93245675 ≈ 76.43.
                        pParameter.PredictedValue = 119.14759 - 0.25567933 * (int)PatientAge - 0.17104261 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The offset is on the same scale as the prediction: 76.43 - 9.98515 ≈
                        // 66.45 in the example, if the correction leaves the value unchanged.
                        pParameter.LlnValue = pParameter.PredictedValue - 9.98515;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.07;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    else
                    {
                        // A 60-year-old female of height 160 gives 105.70909 - 13.1788464 -
                        // 16.3030512 ≈ 76.23 before correction.
                        pParameter.PredictedValue = 105.70909 - 0.21964744 * (int)PatientAge - 0.10189407 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.7583;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.54;
                        }
                    }
                    break;
            }
           
        }

        /// <summary>
        /// Sets the FEV6 prediction for patients aged 40 and over with its own coefficients; no
        /// other method here shares them.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    else
                    {
                        // Worked example: a 50-year-old male of height 175 gives -4.3228 -
                        // 1.4035905 + 10.384605 ≈ 4.658. LlnValue is then about 4.658 - 1.03635 ≈
                        // 3.622 if the correction leaves the value unchanged.
                        pParameter.PredictedValue = -4.3228 - 0.02807181 * (int)PatientAge + 0.0593406 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.03635;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.63;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    else
                    {
                        // A 60-year-old female of height 160 gives -1.3272314 - 1.4709114 +
                        // 5.7706976 ≈ 2.973 before correction.
                        pParameter.PredictedValue = -1.3272314 - 0.02451519 * (int)PatientAge + 0.03606686 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7238;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.44;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Derives FEV3 from the FVC equation rather than from equations of its own. The raw FVC
        /// prediction is multiplied by 0.95, the LlnValue offsets are 0.95 times FVC's (1.1515*0.95
        /// = 1.093925, 0.77315*0.95 = 0.7344925), and the z-score difference is multiplied by 1.05
        /// before dividing by FVC's divisor.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    else
                    {
                        // The bracket is the male FVC equation. For a 50-year-old male of height
                        // 175 it gives 4.8578 * 0.95 ≈ 4.615 before correction.
                        pParameter.PredictedValue = (-5.1859524 - 0.02488509 * (int)PatientAge + 0.06450317 * Patient.Height) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0939249999999998;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The multiplication happens before the division. A measured 4.2
                            // against 4.615 gives -0.415 * 1.05 / 0.7 ≈ -0.62.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / 0.7;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    else
                    {
                        // The bracket is the female FVC equation, scaled the same way as the male
                        // branch.
                        pParameter.PredictedValue = (-1.6469408 - 0.02324661 * (int)PatientAge + 0.03834604 * Patient.Height) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7344925;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Uses the female FVC divisor 0.47 together with the same 1.05 factor
                            // as the male branch.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / 0.47;
                        }
                    }
                    break;
            }
        }



        /// <summary>
        /// Sets the FEV1_FEV6 prediction for patients aged 40 and over. As with FEV1_FVC, both age
        /// and height lower the prediction.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    else
                    {
                        // Worked example: a 50-year-old male of height 175 gives 111.92545 -
                        // 9.4286015 - 11.01590525 ≈ 91.48, and LlnValue is about 91.48 - 8.0605 ≈
                        // 83.42 if the correction leaves the value unchanged.
                        pParameter.PredictedValue = 111.92545 - (0.18857203 * (int)PatientAge) - (0.06294803 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.060500000000001;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.9;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    else
                    {
                        // A 60-year-old female of height 160 gives 102.19303 - 10.1732616 -
                        // 12.8216176 ≈ 79.20 before correction.
                        pParameter.PredictedValue = 102.19303 - (0.16955436 * (int)PatientAge) - (0.08013511 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.43885;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.13;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// Always delegates for Male and Female at any age. Another gender code sets nothing.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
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
        /// Same pattern as FEF25: this class has no FEF50 equation, so the secondary provider's
        /// result, if any, is the only one.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }

        /// <summary>
        /// A copy of FVC: identical coefficients, offsets and divisors for both genders. A change
        /// to one needs matching changes to FVC, EVC, IVC and VC to keep them equal.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -5.1859524 - 0.02488509 * (int)PatientAge + 0.06450317 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1515;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -1.6469408 - 0.02324661 * (int)PatientAge + 0.03834604 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.77315;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.47;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// A copy of FEV1 with the same coefficients, offsets and divisors, so a male aged 50 of
        /// height 175 again gets about 3.697 before correction.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -2.0483434 - 0.0291673 * (int)PatientAge + 0.04116371 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8554;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.52;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.513699779 - 0.02398873 * (int)PatientAge + 0.02699089 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6251;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.38;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// A copy of FEV1_FVC, keeping the same subtracted age and height terms, offsets and
        /// divisors.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = 119.14759 - 0.25567933 * (int)PatientAge - 0.17104261 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 9.98515;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.07;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = 105.70909 - 0.21964744 * (int)PatientAge - 0.10189407 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.7583;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.54;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A copy of PEF: the male age term is still added and the female one subtracted, with the
        /// same offsets and divisors.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = 2.4914045 + 0.07185995 * (int)PatientAge + 0.01411121 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.74715;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.67;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.65195532 - 0.05360108 * (int)PatientAge + 0.05653161 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.8424000000000003;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.12;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A third copy of the FEV1_FVC equations, alongside FIV1_FIVC, with the same offsets and
        /// divisors.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = 119.14759 - 0.25567933 * (int)PatientAge - 0.17104261 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 9.98515;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.07;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = 105.70909 - 0.21964744 * (int)PatientAge - 0.10189407 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.7583;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.54;
                        }
                    }
                    break;
            }

        }

        /// <summary>
        /// For patients aged 40 and over the prediction is a constant 95 for both genders, with no
        /// age or height term. LlnValue and zScoreValue are never written on this path, so they
        /// keep whatever values pParameter already held.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    else
                    {
                        // The constant still goes through the same correction step as the fitted
                        // equations, so the stored value can differ from 95.
                        pParameter.PredictedValue = 95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = 95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// Another copy of FVC's male and female equations, offsets and divisors under a different
        /// parameter name.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -5.1859524 - 0.02488509 * (int)PatientAge + 0.06450317 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1515;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -1.6469408 - 0.02324661 * (int)PatientAge + 0.03834604 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.77315;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.47;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same equations as FVC and EVC. A 60-year-old female of height 160 again predicts about
        /// 3.094 before correction.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -5.1859524 - 0.02488509 * (int)PatientAge + 0.06450317 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1515;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -1.6469408 - 0.02324661 * (int)PatientAge + 0.03834604 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.77315;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.47;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Delegates for both genders at every age; no IC equation is defined here.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.IC(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same equations as FVC, EVC and IVC, delegating at 39 or under exactly as they do.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -5.1859524 - 0.02488509 * (int)PatientAge + 0.06450317 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1515;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = -1.6469408 - 0.02324661 * (int)PatientAge + 0.03834604 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.77315;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.47;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Both genders delegate at any age, so ERV comes entirely from the secondary provider.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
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
        /// Both genders delegate at any age, so MVV is never computed by this class.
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
        /// Multiplies the PEF equation by 60. The LlnValue offsets and z-score divisors are
        /// likewise the PEF ones times 60, so the z-score comes out the same as PEF's would for a
        /// measurement 60 times larger.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    }
                    else
                    {
                        // Worked example: a 50-year-old male of height 175 gives 8.55386 * 60 ≈
                        // 513.23 before correction.
                        pParameter.PredictedValue = (2.4914045 + 0.07185995 * (int)PatientAge + 0.01411121 * Patient.Height) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 164.829 equals 60 * 2.74715, the male PEF offset, so the gap between
                        // prediction and LlnValue scales with the prediction.
                        pParameter.LlnValue = pParameter.PredictedValue - 164.829;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // This divisor equals 60 * 1.67 as held in a double. A measured 450
                            // against 513.23 gives about -63.23 / 100.2 ≈ -0.63.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 100.19999999999999;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.65195532 - 0.05360108 * (int)PatientAge + 0.05653161 * Patient.Height) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Equals 60 * 1.8424, the female PEF offset; the divisor below is 60 *
                        // 1.12.
                        pParameter.LlnValue = pParameter.PredictedValue - 110.54400000000001;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 67.2;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// A copy of PEF60, with the same factor of 60, offsets and divisors.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = (2.4914045 + 0.07185995 * (int)PatientAge + 0.01411121 * Patient.Height) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 164.829;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 100.19999999999999;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if ((int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.65195532 - 0.05360108 * (int)PatientAge + 0.05653161 * Patient.Height) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 110.54400000000001;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 67.2;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Estimates an age from a measured FEV1 by solving this class's FEV1 equation for age. The
        /// result goes into pParameter.MeasuredValue, and the patient's own age is stored as
        /// PredictedValue. The age bands that delegate differ from every other method: only ages 25
        /// to 39 for males and 20 to 39 for females go to the secondary provider. Younger patients
        /// use the equation here as well.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Both bounds must hold to delegate. A male whose age casts to 22 or 45 is
                    // computed below, not by the secondary provider.
                    if ((int)PatientAge >= 25 && (int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }
                    else
                    {
                        // Rearranges FEV1 = -2.0483434 - 0.0291673*age + 0.04116371*H to age =
                        // (-2.0483434 + 0.04116371*H - FEV1) / 0.0291673, with the
                        // ethnic-corrected measured FEV1 in place of FEV1. Math.Round(x, 0) rounds
                        // halves to the nearest even number. Example: height 175 and a corrected
                        // FEV1 of 3.0 give (5.1553 - 3.0) / 0.0291673 ≈ 73.89, stored as 74.
                        pParameter.MeasuredValue = Math.Round((-2.0483434 + 0.04116371 * Patient.Height - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient)) / 0.0291673, 0);
                    }

                    break;
                case GenderCode.Female:
                    // The female delegating band starts at 20 rather than 25, so a female aged 22
                    // delegates while a male aged 22 is computed here.
                    if ((int)PatientAge >= 20 && (int)PatientAge <= 39)
                    {
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }
                    else
                    {
                        // Inverts the female FEV1 equation. Height 160 and a corrected FEV1 of 2.0
                        // give (-0.5137 + 4.31854 - 2.0) / 0.02398873 ≈ 75.2, stored as 75.
                        pParameter.MeasuredValue =  Math.Round((-0.513699779 + 0.02699089 * Patient.Height - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient)) / 0.02398873, 0);
                    }

                    break;
            }

            // A MeasuredValue of exactly 0 skips the clamping, so a zero left by the secondary
            // provider, or an equation result that rounds to zero, stays zero. A higher FEV1 than
            // predicted can make the inverted age negative, and a negative value is still clamped.
            if (pParameter.MeasuredValue != 0)
            {
                // An estimated age is never reported as younger than the patient's own age. A
                // result of 35 for a patient aged 60 becomes 60.
                pParameter.MeasuredValue = pParameter.MeasuredValue < (int)PatientAge ? (int)PatientAge : pParameter.MeasuredValue;
                // Applied after the age floor, so it always wins: a patient aged 97 is first
                // raised to 97 and then capped to 95, and an estimate of 120 also becomes 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // Runs for every gender and age band, overwriting any PredictedValue the secondary
            // provider wrote. Callers always see the patient's own age here beside the estimated
            // age in MeasuredValue.
            pParameter.PredictedValue = (int)PatientAge;
        }

    }
}
