/*
 * Computes reference values for spirometry parameters from the patient's gender, height and age.
 * Results are written onto the ParameterSpiro passed in: PredictedValue, LlnValue and, when a
 * positive measured value is present, zScoreValue. Each override switches on gender with an age
 * guard. Inside the band it evaluates a closed-form expression, passes the result through
 * VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection, and scales the lower limit by the same
 * ratio. Outside the band, or for parameters with no formula here, it hands the same object to
 * SecondaryPredictedProvider or RefToERS_Knudson. No fields of this class are written; each method
 * reads Patient and PatientAge and puts its results only on the object it receives.
 */
using System;
using BradeRio;


namespace TordaTix
{
    /// <summary>
    /// Provider whose overrides each fill one parameter. A patient outside a method's band goes to
    /// another provider. A gender value matching neither Male nor Female hits no case, so
    /// pParameter is left untouched.
    /// </summary>
    internal class Ceca_1971 : BasePredicted
    {
        /// <summary>
        /// The nullable secondary provider given here becomes SecondaryPredictedProvider. Every
        /// call to it uses ?., so a null value makes out-of-range patients get no values at all
        /// rather than an exception. The last base argument is fixed to true for every instance.
        /// </summary>
        public Ceca_1971(Patient patient, DateTime? predictedReferenceDate, BasePredicted? secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }

        /// <summary>
        /// Fills the FVC values for ages 18 to 86 inclusive. The male and female branches differ
        /// only in the divisors on the height-cubed term and in the z-score constants.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // With (Height / 100)^3 = 5.359 and age 45, the age term is (45 − 25)^2 / 10000 ×
                // 0.75 = 0.03, so the uncorrected prediction is 5.359 × (1.03 − 0.03) = 5.359. The
                // bracket stays positive across the band: at age 86 it is 1.03 − 0.279 = 0.751.
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75);
                    // The value before correction is kept because the next line replaces
                    // PredictedValue. The ratio of new to old is what carries the same correction
                    // over to the lower limit. The uncorrected value is already on pParameter when
                    // the correction call receives the object.
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The ratio is 1 when the correction returns the value unchanged. If the
                    // uncorrected prediction is 0, the double division gives NaN or infinity, and
                    // that flows into LlnValue.
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    // The same bracket and the same ratio are used here, so LlnValue always equals
                    // PredictedValue / 1.2. In the example that is 5.359 / 1.2 = 4.466 before
                    // correction.
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.2 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * ethnicCorrectionFactor;

                    // A measured value of 0 or less counts as absent, and zScoreValue is left as
                    // it was. The constants put the score at 0 at PredictedValue and at −1.645 at
                    // LlnValue: (P/1.2 − P) × 1.645 × 1.2 / (0.2 P) = −1.645. For example,
                    // measured 4.5 against 5.359 gives −0.859 × 1.974 / 1.072 ≈ −1.58.
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.200 / (pParameter.PredictedValue * 0.200);
                    
                    break;

                // Reached for males outside 18–86. The guarded case must come before this
                // unguarded one. In the reverse order the compiler rejects the guarded label as
                // subsumed.
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FVC(pParameter);
                    break;

                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:

                    // The female prediction is the male expression divided by 1.1. The locals
                    // declared in the male section are reused without var, because switch-section
                    // locals share the switch block's scope. They are reassigned here before being
                    // read.
                    pParameter.PredictedValue = (Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75));
                    uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    
                    // LlnValue works out to PredictedValue × 1.1 / 1.33 ≈ 0.827 × PredictedValue.
                    // The correction ratio multiplies both values, so this proportion does not
                    // depend on it.
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.33 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * ethnicCorrectionFactor;
                    
                    // With 1.209 / 0.209 ≈ 5.785, the score at LlnValue is (0.827 − 1) × 1.645 ×
                    // 5.785 ≈ −1.645, matching the male branch.
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.209 / (pParameter.PredictedValue * 0.209);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV1 centres age at 22 rather than 25 and has no 0.75 weighting. Male and female
        /// predictions are identical; only the lower-limit divisor and the z-score constants differ
        /// by gender.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    // With (Height / 100)^3 = 5.359 and age 45, the bracket is 0.82 − 23^2 / 10000
                    // = 0.7671, giving 4.111 before correction. At age 86 the bracket is 0.82 −
                    // 0.4096 = 0.4104, still positive.
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000);
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    // LlnValue works out to PredictedValue / 1.23, so the example gives 4.111 /
                    // 1.23 = 3.342.
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.23 * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000) * ethnicCorrectionFactor;

                    // The factor 1.23 / 0.23 places LlnValue at z = −1.645: (1/1.23 − 1) × 1.23 /
                    // 0.23 = −1, times 1.645.
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.23 / (pParameter.PredictedValue * 0.23);
                    
                    break;

                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1(pParameter);
                    break;

                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    
                    // Unlike FVC, the female prediction has no 1.1 divisor. The gender difference
                    // lies only in the 1.37 divisor of the lower limit.
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000);
                    
                    uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    
                    // LlnValue = PredictedValue / 1.37. The z-score factor 1.370 / 0.370 again
                    // maps that limit to −1.645.
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.37 * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000) * ethnicCorrectionFactor;

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.370 / (pParameter.PredictedValue * 0.370);
                    
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PEF has no formula here. Ages 18–69 of either gender go to RefToERS_Knudson, and all
        /// other ages go to the secondary provider. If the chosen provider is null, nothing happens
        /// and pParameter keeps its incoming values.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.PEF(pParameter);
                    break;
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.PEF(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same routing as PEF: RefToERS_Knudson for ages 18–69, the secondary provider otherwise,
        /// and nothing written when that provider is null.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF75(pParameter);
                    break;
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF75(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Routes like PEF and FEF75. A gender value matching neither case writes nothing.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF2575(pParameter);
                    break;
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF2575(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FET is never computed here, whatever the gender or age. The whole call goes to the
        /// secondary provider, which may be null.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Ratios are percentages, not litres. The FEV1 and FVC predictions are each rounded to two
        /// decimals, divided, multiplied by 100 and then corrected. The lower limit sits a fixed 10
        /// points below, and the z-score uses a fixed spread of 6.07.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    // Math.Pow((PatientAge − 22.0) / 100, 2) equals (PatientAge − 22)^2 / 10000,
                    // so this is the FEV1 prediction over the FVC prediction. Example with (Height
                    // / 100)^3 = 5.359 and age 45: 4.111 rounds to 4.11 and 5.359 to 5.36, giving
                    // 4.11 / 5.36 × 100 = 76.68. Math.Round uses banker's rounding, so an exact
                    // midpoint goes to the even digit.
                    pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22.0) / 100, 2)), 2) / Math.Round((Math.Pow((Patient.Height / 100), 3) * (1.03 - Math.Pow((PatientAge - 25.0) / 100, 2) * 0.75)), 2)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The offset is taken from the corrected prediction, so 76.68 gives an
                    // LlnValue of 66.68. No ratio factor is needed because the limit is additive.
                    pParameter.LlnValue = pParameter.PredictedValue - 10;

                    // At LlnValue the score is −10 / 6.07 ≈ −1.647; at PredictedValue it is 0.
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;                    
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    // The female denominator carries the extra / 1.1 of the female FVC formula.
                    // For the example inputs it becomes 4.87, so the ratio is 4.11 / 4.87 × 100 ≈
                    // 84.39 instead of 76.68.
                    pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000), 2) /
                        Math.Round(Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75), 2)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10;

                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV6 uses the FVC formulas, divisors and z-score constants for both genders over ages
        /// 18–86. Before correction, its values match those of FVC for the same patient.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75));
                    
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.2 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * ethnicCorrectionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.200 / (pParameter.PredictedValue * 0.200);
                    
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:

                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75);
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.33 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.209 / (pParameter.PredictedValue * 0.209);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV3 is the FVC prediction scaled by 0.95, with a narrower age band of 18 to 69. The
        /// limit and z-score constants are the FVC ones, so LlnValue remains PredictedValue / 1.2
        /// for males and PredictedValue × 1.1 / 1.33 for females.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    // Example: (Height / 100)^3 = 5.359 and age 45 give 5.359 × 1.00 × 0.95 =
                    // 5.091 before correction.
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * (95.0 / 100);
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.20 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * (95.0 / 100) * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.200 / (pParameter.PredictedValue * 0.200);
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    // Math.Pow((PatientAge − 25.0) / 100, 2) is the same quantity as the
                    // (PatientAge − 25)^2 / 10000 of the male branch, so only the 1.1 divisor
                    // separates the genders.
                    pParameter.PredictedValue = (Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25.0) / 100, 2) * 0.75)) * 95.0 / 100;
                    uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.33 * (1.03 - Math.Pow((PatientAge - 25.0) / 100, 2) * 0.75) * (95.0 / 100) * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.209 / (pParameter.PredictedValue * 0.209);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV1_FEV6 repeats FEV1_FVC step for step. The denominator is the FVC-form prediction,
        /// which is also what FEV6 uses here. The percentage, the −10 limit and the 6.07 spread are
        /// the same.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000), 2) / Math.Round((Math.Pow((Patient.Height / 100), 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75)), 2)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10;
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;
                    
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000), 2) /
                                                Math.Round(Math.Pow(Patient.Height / 100, 3) / 1.1 *
                                                           (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75), 2)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Delegating only: RefToERS_Knudson covers ages 18–69 and the secondary provider covers
        /// everything else.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF25(pParameter);
                    break;
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF25(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }

        }

        /// <summary>
        /// Same delegation as FEF25. A null provider on the chosen path leaves pParameter
        /// unchanged.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF50(pParameter);
                    break;
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.FEF50(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIVC reuses the FVC prediction, lower-limit divisors and z-score constants for both
        /// genders over ages 18 to 86.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75);
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.2 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * ethnicCorrectionFactor;
                    
                    // 1.2000 / 0.200 is the same 1.2 / 0.2 used by FVC, so the score at LlnValue
                    // is still −1.645.
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.2000 / (pParameter.PredictedValue * 0.200);
                    
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75);
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.33 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.209 / (pParameter.PredictedValue * 0.209);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIV1 mirrors FEV1 exactly: the same prediction for both genders, limit divisors 1.23 and
        /// 1.37, and the matching z-score constants.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000);
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.23 * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000) * ethnicCorrectionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.230 / (pParameter.PredictedValue * 0.230);
                    
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000);
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.37 * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000) * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.37 / (pParameter.PredictedValue * 0.37);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Produces the same percentage as FEV1_FVC, with the FEV1-form prediction as numerator and
        /// the FVC-form prediction as denominator, each rounded to two decimals first.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                // The (x / 100)^2 form of the age terms gives the same numbers as the / 10000 form
                // in the female branch. The limit is again corrected prediction minus 10, and the
                // spread is 6.07.
                pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22.0) / 100, 2)), 2) / Math.Round((Math.Pow((Patient.Height / 100), 3) * (1.03 - Math.Pow((PatientAge - 25.0) / 100, 2) * 0.75)), 2)) * 100;
                pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                pParameter.LlnValue = pParameter.PredictedValue - 10;
                if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;
                break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000), 2) /
                                                Math.Round(Math.Pow(Patient.Height / 100, 3) / 1.1 *
                                                           (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75), 2)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10;
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;
                    break;

                case GenderCode.Female:
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PIF only delegates, routed by the 18–69 band like PEF.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.PIF(pParameter);
                    break;
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.PIF(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same percentage as FEV1_FVC, with the VC prediction as denominator. That prediction is
        /// identical to the FVC one here, so for equal inputs the result before correction equals
        /// FEV1_FVC's.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000), 2) / Math.Round((Math.Pow((Patient.Height / 100), 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75)), 2)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10;
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;
                
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Round(Math.Pow(Patient.Height / 100, 3) * (0.82 - Math.Pow((PatientAge - 22), 2) / 10000), 2) /
                                                Math.Round(Math.Pow(Patient.Height / 100, 3) / 1.1 *
                                                           (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75), 2)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10;
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = ((pParameter.MeasuredValue) - pParameter.PredictedValue) / 6.07;
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// The predicted ratio is a constant 95 for every height and every age from 18 to 69. This
        /// agrees with FEV3 being 0.95 of the FVC-form prediction; only the correction call can
        /// change it.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                // LlnValue and zScoreValue are not written in this branch, so they keep whatever
                // pParameter already held.
                pParameter.PredictedValue = 95;
                pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                pParameter.PredictedValue = 95;
                pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// EVC uses the FVC formulas and constants unchanged for both genders over ages 18–86.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75));
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.2 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * ethnicCorrectionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.200 / (pParameter.PredictedValue * 0.200);
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.EVC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75);
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.33 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * correctionFactor;
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.209 / (pParameter.PredictedValue * 0.209);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.EVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// IVC, like EVC and VC, takes the FVC formulas and constants unchanged.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75));
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.2 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * ethnicCorrectionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.200 / (pParameter.PredictedValue * 0.200);
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.IVC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75);
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.33 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.209 / (pParameter.PredictedValue * 0.209);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.IVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// IC is the FVC-form prediction minus a linear term in height and age, with separate
        /// coefficients for ages 18–69 and for ages above 69 up to 86. Only PredictedValue is
        /// written here.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    // Example for Height 175, age 45 and (Height / 100)^3 = 5.359: the subtracted
                    // term is 0.14 + 1.799 − 0.585 = 1.354, so the prediction before correction is
                    // 5.359 − 1.354 = 4.005.
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) - (0.14 + 0.01028 * Patient.Height - 0.013 * PatientAge);
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    break;
                
                // The > 69 guard starts right where the first band ends, so a fractional age
                // between 69 and 70 lands here with no gap. The same patient at age 75: 5.359 ×
                // (1.03 − 0.1875) = 4.515, minus (−2.45 + 4.48 − 0.8775) = 1.1525, gives 3.363.
                case GenderCode.Male when PatientAge > 69 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) - (-2.45 + 0.0256 * Patient.Height - 0.0117 * PatientAge);
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.IC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) - (1 + 0.00428 * Patient.Height - 0.015 * PatientAge);
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    break;
                
                // The female bands mirror the male ones. They start from the female FVC-form
                // value, the male expression / 1.1, and subtract their own linear terms.
                case GenderCode.Female when PatientAge > 69 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) - (-0.761 + 0.01632 * Patient.Height - 0.017 * PatientAge);
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// VC uses the FVC formulas and constants unchanged for both genders.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = (Math.Pow(Patient.Height / 100, 3) * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75));
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.2 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * ethnicCorrectionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.200 / (pParameter.PredictedValue * 0.200);
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.VC(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 86:
                    pParameter.PredictedValue = Math.Pow(Patient.Height / 100, 3) / 1.1 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75);
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    pParameter.LlnValue = Math.Pow(Patient.Height / 100, 3) / 1.33 * (1.03 - Math.Pow((PatientAge - 25), 2) / 10000 * 0.75) * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.645 * 1.209 / (pParameter.PredictedValue * 0.209);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// ERV only delegates, routed by the 18–69 band like PEF.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.ERV(pParameter);
                    break;
                case GenderCode.Male:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    RefToERS_Knudson?.ERV(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Both gender cases delegate unconditionally. The switch only filters out a gender value
        /// that is neither Male nor Female, which writes nothing.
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
        /// PEF60 is a linear function of height and age multiplied by 60, for ages 18–69. Unlike
        /// the volume methods, the z-score divides by a fixed spread, and the lower limit is a
        /// constant rather than a fraction of the prediction.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    // Example with Height 175 and age 45: 0.15 + 10.745 − 1.935 = 8.96, times 60 =
                    // 537.6 before correction.
                    pParameter.PredictedValue = (0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge) * 60;
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    // −1.99045 equals −1.210 × 1.645, using the same 1.210 as the z-score divisor.
                    // The value does not depend on height or age, only on the correction ratio.
                    pParameter.LlnValue = -1.99045 * ethnicCorrectionFactor;
                    
                    // The spread is 1.210 × 60 = 72.6, so a measured 465 against 537.6 scores
                    // −1.0.
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.210 * 60);
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
                
                case GenderCode.Female when PatientAge >= 18 && PatientAge <= 69:
                    // Female example with Height 165 and age 45: −1.11 + 9.075 − 1.35 = 6.615,
                    // times 60 = 396.9 before correction.
                    pParameter.PredictedValue = (-1.11 + 0.055 * Patient.Height - 0.03 * PatientAge) * 60;
                    
                    var uncorrectedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var correctionFactor = pParameter.PredictedValue / uncorrectedValue;
                    
                    // Built like the male limit, with 0.9 in place of 1.210. The z-score divisor
                    // below is 0.9 × 60 = 54.
                    pParameter.LlnValue = -0.9 * 1.645 * correctionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.9000 * 60);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PIF60 computes only for males aged 18–69, using the PEF60 male formula and constants.
        /// Every female goes to the secondary provider, whatever the age.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge >= 18 && PatientAge <= 69:
                    pParameter.PredictedValue = (0.15 + 0.0614 * Patient.Height - 0.043 * PatientAge) * 60;
                    var uncorrectedPredictedValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ethnicCorrectionFactor = pParameter.PredictedValue / uncorrectedPredictedValue;
                    
                    pParameter.LlnValue = -1.99045 * ethnicCorrectionFactor;
                    
                    if (pParameter.MeasuredValue > 0)
                    pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.210 * 60);
                    break;
                
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
                
                case GenderCode.Female:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// ELA overwrites MeasuredValue rather than PredictedValue. It solves the FEV1 prediction
        /// h3 × (0.82 − (a − 22)^2 / 10000) for the age a at which the given FEV1 would be
        /// predicted. It then bounds that age and stores the patient's own age, truncated, as
        /// PredictedValue.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter,double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male when PatientAge is >= 25 and <= 99:
                    // Multiplying by 100^3 and dividing by Height^3 is the same as dividing by
                    // (Height / 100)^3. Example: a corrected FEV1 of 3.0 with (Height / 100)^3 =
                    // 5.359 gives 0.82 − 0.560 = 0.260, then √0.260 = 0.510, and 22 + 51.0 rounds
                    // to 73. Math.Max keeps the root argument at 0 or above, so a large FEV1
                    // yields 22.
                    pParameter.MeasuredValue = Math.Round(22 + 100 * Math.Sqrt(Math.Max(0.0, 0.82 - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) * (Math.Pow(100, 3)) / Math.Pow(Patient.Height, 3))), 0);
                    break;

                case GenderCode.Male:
                    SecondaryPredictedProvider?.ELA(pParameter,fev1MeasuredValue);
                    break;

                // The female band, 20 to 69, is narrower than the male band of 25 to 99, although
                // the expression is identical. Other ages go to the secondary provider.
                case GenderCode.Female when PatientAge is >= 20 and <= 69:
                    pParameter.MeasuredValue = Math.Round(22 + 100 * Math.Sqrt(Math.Max(0.0, 0.82 - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) * (Math.Pow(100, 3)) / Math.Pow(Patient.Height, 3))), 0);
                    break;

                case GenderCode.Female:
                    SecondaryPredictedProvider?.ELA(pParameter,fev1MeasuredValue);
                    break;
            }
            // The bounds apply after every branch, including a value written by the secondary
            // provider or one left on pParameter from before the call. A MeasuredValue of exactly
            // 0 skips them.
            if (pParameter.MeasuredValue != 0)
            {
                // The lower bound comes first, so a patient older than 95 still ends at 95: for
                // age 97 the first step gives 97 and the second gives 95. In the 73 example, an
                // 80-year-old ends at 80.
                pParameter.MeasuredValue = pParameter.MeasuredValue < (int)PatientAge ? (int)PatientAge : pParameter.MeasuredValue;
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
                // The (int) cast truncates toward zero, so a PatientAge of 45.8 stores 45. This
                // line runs whichever branch was taken, even when no value was computed.
                pParameter.PredictedValue = (int)PatientAge;                
        }
    }
}
