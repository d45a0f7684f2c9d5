/*
 * Computes a predicted value, a lower limit of normal (LLN) and a z-score for each spirometry
 * measure, and writes all three onto the ParameterSpiro passed in. Each method switches on sex and
 * then on PatientAge. It picks either a closed equation in age and height², or, for children, an
 * exponential whose coefficients come from Wang_table for that measure, patient and age. Every
 * predicted value is stored raw and then replaced by the result of
 * VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection, and the LLN and z-score are computed after
 * that replacement. Measures with no equation here go to the secondary provider given at
 * construction. ELA inverts the adult FEV1 equation to turn a measured FEV1 into an age.
 */
using System;
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Derives from BasePredicted, which supplies Patient, PatientAge and
    /// SecondaryPredictedProvider. Every override changes its argument in place and returns
    /// nothing, so callers read results off the ParameterSpiro afterwards. Several measures share
    /// one equation set: VC, EVC, IVC and FIVC use the FVC equations, FIV1 uses FEV1, PIF uses PEF,
    /// and FEV1_VC and FIV1_FIVC use FEV1_FVC. A coefficient change in one must be copied into its
    /// twins.
    /// </summary>
    internal class Nhanes_III_Wang_African_American : BasePredicted
    {
        #region Initialization
        /// <summary>
        /// Passes the patient, reference date and fallback provider to the base constructor along
        /// with a fixed true flag. The fallback may be null; the forwarding methods below then
        /// write nothing.
        /// </summary>
        internal Nhanes_III_Wang_African_American(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        { }
        #endregion Initialization

        #region Predicted values
        /// <summary>
        /// In every equation band the LLN differs from the predicted equation only in the height²
        /// coefficient. Predicted minus LLN is therefore (coefficient gap)·H², and the z-score
        /// divisor (gap / 1.645)·H² is the SD that puts the LLN at z = −1.645. Example, male aged
        /// 40, height 175: predicted ≈ −0.8801 + 0.00016643·30625 ≈ 4.217; LLN ≈ −0.8801 + 4.1864 ≈
        /// 3.306; SD ≈ 0.00002973·30625 / 1.645 ≈ 0.5535; and 4.217 − 3.306 ≈ 1.645·0.5535.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Only Male and Female are handled. Any other gender value leaves the parameter
            // exactly as it arrived, including values from an earlier call.
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    // The male bands are: under 6; 6 to 18 inclusive; above 18 and below 20; then
                    // everything else. The under-6 band and the 18–20 band share one
                    // quadratic-in-age equation, so an age of 19 uses the young-child formula
                    // rather than the table lookup.
                    if (PatientAge < 6)
                    {
                        // Age enters both linearly and squared, while height enters only as
                        // height². That is why the LLN can be built by swapping just the height²
                        // coefficient.
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        // The raw value is written to the parameter first, so the correction call
                        // receives it on pParameter. Its return value then replaces the predicted
                        // value, and the z-score below uses the corrected figure.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // The LLN is recomputed from the uncorrected equation with the lower
                        // height² coefficient (0.0001367). It does not pass through the ethnic
                        // correction step.
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        // A z-score is produced only for a positive measurement. With a zero or
                        // negative MeasuredValue, zScoreValue keeps whatever it held before the
                        // call.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Children use a log-linear model: value = 2.718^(ALFA +
                        // BETA·ln(height/100)), with ALFA and BETA read from Wang_table for this
                        // measure, patient and age. Height must be positive: Math.Log of zero
                        // gives negative infinity, and of a negative number gives NaN.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // Here the LLN is a fixed offset taken off the corrected predicted value.
                        // 0.201348 = 1.645 × 0.1224, the same SD used as the z-score divisor
                        // below, so the LLN sits at z = −1.645.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.201348;
                        // In this band the divisor 0.1224 is a constant SD in the measure's own
                        // units; it does not depend on height or age.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1224;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        // Same equation as the under-6 branch. This band exists only for males and
                        // covers ages strictly between 18 and 20, before the adult equation takes
                        // over.
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Adult male equation, reached at age 20 and over: linear in age, with no
                        // age² term. Example at 40 years and 175 cm: −0.1517 − 0.7284 + 5.0969 ≈
                        // 4.217 before correction.
                        pParameter.PredictedValue = -0.1517 - 0.01821 * PatientAge + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.1517 - 0.01821 * PatientAge + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                // The female bands are under 6, 6 to 18 inclusive, and above 18. There is no
                // separate 18–20 band, so the adult equation starts just past 18.
                case GenderCode.Female:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        // The divisor 0.000027 is the gap 0.00013606 − 0.00010916 = 0.0000269,
                        // rounded. It is the same SD-from-LLN construction as the other bands.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000027 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // 0.207928 = 1.645 × 0.1264, the female child SD used in the z-score just
                        // below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.20792800000000003;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1264;
                    }
                    else
                    {
                        // The adult female equation is quadratic in age, and the negative age²
                        // term makes the decline steepen with each year. Example at age 50 and
                        // height 165: −0.3039 + 0.268 − 0.6625 + 0.00013606·27225 ≈ −0.6984 +
                        // 3.7042 ≈ 3.006.
                        pParameter.PredictedValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013606 - 0.00010916) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Same band layout as FVC, with FEV1 coefficients. Example, adult male aged 40 and 175 cm
        /// tall: 0.3411 − 0.9236 + 0.00013194·30625 ≈ −0.5825 + 4.0407 ≈ 3.458, with LLN ≈ −0.5825
        /// + 3.2343 ≈ 2.652.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge < 6)
                    {
                        // Young-male FEV1 equation: quadratic in age plus height². The LLN below
                        // swaps 0.00013194 for 0.00010561, and the z-score divisor is built from
                        // that gap.
                        pParameter.PredictedValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00013194 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00010561 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013194 - 0.00010561) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Same table-driven exponential as FVC. Wang_table receives pParameter and
                        // so returns coefficients for the measure being computed.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // 0.205954 = 1.645 × 0.1252, the male child FEV1 SD used just below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.205954;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1252;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        // Repeats the under-6 equation for the 18–20 male band.
                        pParameter.PredictedValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00013194 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00010561 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013194 - 0.00010561) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // ELA inverts exactly this adult male expression (0.3411, 0.02309,
                        // 0.00013194) to turn a measured FEV1 into an age, so the two must change
                        // together.
                        pParameter.PredictedValue = 0.3411 - 0.02309 * PatientAge + 0.00013194 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 0.3411 - 0.02309 * PatientAge + 0.00010561 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013194 - 0.00010561) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:

                    if (PatientAge < 6)
                    {
                        // Female under-6 FEV1 has no age² term. Its z-score divisor uses the gap
                        // 0.00010846 − 0.00008546, the same gap as the adult female band.
                        pParameter.PredictedValue = -0.963 + 0.05799 * PatientAge + 0.00010846 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.963 + 0.05799 * PatientAge + 0.00008546 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00010846 - 0.00008546) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Girls 6 to 18 use the table exponential, with the female SD 0.1288
                        // below.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // 0.211876 = 1.645 × 0.1288.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.211876;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1288;
                    }
                    else
                    {
                        // Adult female FEV1 is quadratic in age (−0.01283·age − 0.000097·age²).
                        // ELA solves this same quadratic for age, so its constants must stay in
                        // step with these.
                        pParameter.PredictedValue = 0.3433 - 0.01283 * PatientAge - 0.000097 * Math.Pow(PatientAge, 2) + 0.00010846 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 0.3433 - 0.01283 * PatientAge - 0.000097 * Math.Pow(PatientAge, 2) + 0.00008546 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00010846 - 0.00008546) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Peak flow uses only two bands per sex, with different cut-offs: males switch to the
        /// adult equation at 20, females at 18. No table lookup is used at any age.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge < 20)
                    {
                        // Child male peak flow is quadratic in age. The age terms are identical in
                        // predicted and LLN, so only the height² coefficient (0.00027333 against
                        // 0.00018938) separates them.
                        pParameter.PredictedValue = -0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00027333 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00018938 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00027333 - 0.00018938) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Adult male peak flow example, 40 years and 175 cm: 2.2257 − 1.6328 +
                        // 0.00027333·30625 ≈ 0.5929 + 8.3707 ≈ 8.964.
                        pParameter.PredictedValue = 2.2257 - 0.04082 * PatientAge + 0.00027333 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 2.2257 - 0.04082 * PatientAge + 0.00018938 * Math.Pow(Patient.Height, 2);
                        // 0.000084 is the gap 0.00027333 − 0.00018938 = 0.00008395, rounded, so
                        // this divisor nearly equals the child band's.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000084 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:
                    // The test is strict < 18, so an 18-year-old female already gets the adult
                    // equation.
                    if (PatientAge < 18)
                    {
                        // Girls' peak flow is linear in age. The LLN swaps 0.00019746 for
                        // 0.0001216, and the z-score divisor is built from that gap.
                        pParameter.PredictedValue = -1.2398 + 0.16375 * PatientAge + 0.00019746 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -1.2398 + 0.16375 * PatientAge + 0.0001216 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Example at age 30 and height 165: 1.3597 + 1.0374 − 0.7623 +
                        // 0.00019746·27225 ≈ 1.6348 + 5.3758 ≈ 7.011.
                        pParameter.PredictedValue = 1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.00019746 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.0001216 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// There is no equation here: both sexes forward to the secondary provider, which writes
        /// into pParameter itself. With a null provider the ?. call is skipped and the parameter
        /// comes back unchanged.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        SecondaryPredictedProvider?.FEF75(pParameter);
                        break;
                    }
                case GenderCode.Female:
                    {
                        SecondaryPredictedProvider?.FEF75(pParameter);
                        break;
                    }
            }
        }

        /// <summary>
        /// Mid-expiratory flow moves the child table band to 8–18 inclusive, so children under 8
        /// use the closed equations. The child LLN offsets are 0.41125 = 1.645 × 0.25 for males and
        /// 0.211876 = 1.645 × 0.1288 for females.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Males under 8 and males strictly between 18 and 20 share the linear young
                    // equation below.
                    if (PatientAge < 8)
                    {
                        // The LLN keeps the age terms and drops the height² coefficient from
                        // 0.00010461 to 0.00004819. That gap divided by 1.645 and multiplied by H²
                        // is the SD.
                        pParameter.PredictedValue = -1.1627 + 0.12314 * PatientAge + 0.00010461 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -1.1627 + 0.12314 * PatientAge + 0.00004819 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00010461 - 0.00004819) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 8 && PatientAge <= 18)
                    {
                        // Boys 8 to 18 use the table exponential. Its LLN is a fixed 0.41125 below
                        // the corrected predicted value.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // 0.41125 = 1.645 × 0.25, matching the 0.25 divisor below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.41125;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.25;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        // Repeats the under-8 equation for males strictly between 18 and 20.
                        pParameter.PredictedValue = -1.1627 + 0.12314 * PatientAge + 0.00010461 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -1.1627 + 0.12314 * PatientAge + 0.00004819 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00010461 - 0.00004819) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Adult male example, 40 years and 175 cm: 2.1477 − 1.6952 + 3.2037 ≈
                        // 3.656, LLN ≈ 0.4525 + 1.4758 ≈ 1.928, SD ≈ 0.00005642·30625 / 1.645 ≈
                        // 1.050.
                        pParameter.PredictedValue = 2.1477 - 0.04238 * PatientAge + 0.00010461 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 2.1477 - 0.04238 * PatientAge + 0.00004819 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00010461 - 0.00004819) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge < 8)
                    {
                        // Girls under 8 use a quadratic in age. Its height² gap, 0.00008572 −
                        // 0.0000338, is the same one used in the adult female band.
                        pParameter.PredictedValue = -2.5379 + 0.43755 * PatientAge - 0.012154 * Math.Pow(PatientAge, 2) + 0.00008572 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -2.5379 + 0.43755 * PatientAge - 0.012154 * Math.Pow(PatientAge, 2) + 0.0000338 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00008572 - 0.0000338) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 8 && PatientAge <= 18)
                    {
                        // Girls 8 to 18 use the table exponential, with the same offset and SD as
                        // female child FEV1.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.211876;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1288;
                    }
                    else
                    {
                        // Adult female equation, linear in age, used for every age above 18.
                        pParameter.PredictedValue = 2.0828 - 0.03793 * PatientAge + 0.00008572 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 2.0828 - 0.03793 * PatientAge + 0.0000338 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00008572 - 0.0000338) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Forced expiratory time has no sex split here and goes straight to the secondary
        /// provider. Nothing is written when that provider is null.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// The ratio is carried in percent: the child table result is multiplied by 100, and the
        /// adult lines give percent directly. There is no under-6 band, so every age outside 6–18,
        /// younger or older, uses the adult line.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // The inclusive 6–18 test sends all other ages, including under-6 children, to
                    // the adult line in the else branch.
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Multiplying by 100 turns the table's fraction into percent before the
                        // correction sees it.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // 11.186 = 1.645 × 6.8, the SD 0.068 expressed in percentage points.
                        pParameter.LlnValue = pParameter.PredictedValue - 11.186000000000002;
                        // Dividing by 0.068 and then by 100 is the same as dividing by 6.8
                        // percentage points, the SD that built the LLN offset above.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.068 / 100; //gli zscore sono in % non devo calcolare il ratio.
                    }
                    else
                    {
                        // Example at age 40: 89.239 − 7.312 = 81.927%, with LLN 78.822 − 7.312 =
                        // 71.51%.
                        pParameter.PredictedValue = 89.239 - 0.1828 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 78.822 - 0.1828 * PatientAge;
                        // 6.332522796… = (89.239 − 78.822) / 1.645 = 10.417 / 1.645, so the LLN
                        // lands at z = −1.645.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.332522796352583;
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Same percent scaling as the male branch, with female table coefficients.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // 10.199 = 1.645 × 6.2, matching the 0.062 divisor below once scaled to
                        // percent.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.199;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.062 / 100;
                    }
                    else
                    {
                        // Example at age 50: 91.655 − 10.195 = 81.46%, with LLN 80.978 − 10.195 =
                        // 70.783%.
                        pParameter.PredictedValue = 91.655 - 0.2039 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 80.978 - 0.2039 * PatientAge;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4905775075987835;
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses the same four male and three female age bands as FVC, with its own equation
        /// coefficients. The child table branch reuses FVC's offsets and SDs (0.1224 male, 0.1264
        /// female).
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.5525 - 0.14107 * PatientAge + 0.007241 * Math.Pow(PatientAge, 2) + 0.00016429 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.5525 - 0.14107 * PatientAge + 0.007241 * Math.Pow(PatientAge, 2) + 0.00013499 * Math.Pow(Patient.Height, 2);
                        // 0.00002931 is the gap 0.00016429 − 0.00013499 written out, so this
                        // divisor matches the other male bands.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00002931 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Table lookup for ages 6 to 18. Passing pParameter lets Wang_table pick
                        // FEV6 coefficients.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.201348;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1224;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        // Repeats the under-6 equation for males strictly between 18 and 20.
                        pParameter.PredictedValue = -0.5525 - 0.14107 * PatientAge + 0.007241 * Math.Pow(PatientAge, 2) + 0.00016429 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.5525 - 0.14107 * PatientAge + 0.007241 * Math.Pow(PatientAge, 2) + 0.00013499 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016429 - 0.00013499) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Adult male example, 40 years and 175 cm: −0.0547 − 0.8456 + 5.0314 ≈
                        // 4.131, with LLN ≈ −0.9003 + 4.1341 ≈ 3.234.
                        pParameter.PredictedValue = -0.0547 - 0.02114 * PatientAge + 0.00016429 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.0547 - 0.02114 * PatientAge + 0.00013499 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016429 - 0.00013499) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge < 6)
                    {
                        // Girls under 6: quadratic in age. The LLN swaps 0.00013497 for
                        // 0.00010848, and that gap sets the SD.
                        pParameter.PredictedValue = -0.637 - 0.04243 * PatientAge + 0.003508 * Math.Pow(PatientAge, 2) + 0.00013497 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.637 - 0.04243 * PatientAge + 0.003508 * Math.Pow(PatientAge, 2) + 0.00010848 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013497 - 0.00010848) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.20792800000000003;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1264;
                    }
                    else
                    {
                        // The adult female equation has a negative age² term, as in female FVC.
                        pParameter.PredictedValue = -0.1981 + 0.00047 * PatientAge - 0.00023 * Math.Pow(PatientAge, 2) + 0.00013497 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.1981 + 0.00047 * PatientAge - 0.00023 * Math.Pow(PatientAge, 2) + 0.00010848 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013497 - 0.00010848) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Predicted FEV3 and its LLN are the FVC equations scaled by 0.95. In the equation bands,
        /// the z-score multiplies measured minus predicted by 1.05 before dividing by the unscaled
        /// FVC SD. The child table band uses the FVC child SD and offset without that factor.
        /// Example, adult male 40 years and 175 cm: FVC 4.217 gives FEV3 ≈ 4.006, and LLN 3.306 ×
        /// 0.95 ≈ 3.141.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge < 6)
                    {
                        // The 0.95 scale is applied before the ethnic correction, so the
                        // correction sees the already reduced value.
                        pParameter.PredictedValue = (-0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2)) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2)) * 0.95;
                        // The 1.05 factor applies to the measured-minus-predicted gap. The SD in
                        // the divisor is the FVC one, built from 0.00016643 − 0.0001367.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) *  1.05 / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Table exponential scaled by 0.95, then corrected.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        // The offset is the unscaled FVC child offset, taken from the corrected,
                        // scaled predicted value.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.201348;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1224;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2)) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2)) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) *  1.05 / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        pParameter.PredictedValue = (-0.1517 - 0.01821 * PatientAge + 0.00016643 * Math.Pow(Patient.Height, 2)) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-0.1517 - 0.01821 * PatientAge + 0.0001367 * Math.Pow(Patient.Height, 2)) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05  / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge < 6)
                    {
                        // Female FEV3 under 6 is the female FVC equation times 0.95, and its
                        // z-score divisor uses 0.000027 as in FVC.
                        pParameter.PredictedValue = (-0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2))* 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2)) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (0.000027 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100))* 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.20792800000000003;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1264;
                    }
                    else
                    {
                        // Adult female FEV3: the female FVC quadratic scaled by 0.95. For example,
                        // 3.006 at age 50 and 165 cm becomes ≈ 2.856.
                        pParameter.PredictedValue = (-0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2))* 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2)) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / ((0.00013606 - 0.00010916) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Same layout as FEV1_FVC: a percent ratio, with a child table branch for ages 6–18 that
        /// uses the same 11.186/6.8 (male) and 10.199/6.2 (female) constants, and adult lines for
        /// all other ages.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // The table result is multiplied by 100, so predicted and LLN are in
                        // percent.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.186000000000002;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.068 / 100; 
                    }
                    else
                    {
                        // Example at age 40: 88.841 − 5.22 = 83.621%, with LLN 78.979 − 5.22 =
                        // 73.759%.
                        pParameter.PredictedValue = 88.841 - 0.1305 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 78.979 - 0.1305 * PatientAge;
                        // 5.995136… = (88.841 − 78.979) / 1.645 = 9.862 / 1.645.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.995136778115501;
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.199;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /  0.062 / 100;
                    }
                    else
                    {
                        // Example at age 50: 91.229 − 7.79 = 83.439%, with LLN 81.396 − 7.79 =
                        // 73.606%.
                        pParameter.PredictedValue = 91.229 - 0.1558 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 81.396 - 0.1558 * PatientAge;
                        // 5.977507… = (91.229 − 81.396) / 1.645 = 9.833 / 1.645.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.977507598784195;
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwarded to the secondary provider for both sexes. With no provider, nothing is
        /// written.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        SecondaryPredictedProvider?.FEF25(pParameter);
                        break;
                    }
                case GenderCode.Female:
                    {
                        SecondaryPredictedProvider?.FEF25(pParameter);
                        break;
                    }
            }
        }

        /// <summary>
        /// Forwarded to the secondary provider for both sexes. With no provider, nothing is
        /// written.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {

            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        SecondaryPredictedProvider?.FEF50(pParameter);
                        break;
                    }
                case GenderCode.Female:
                    {
                        SecondaryPredictedProvider?.FEF50(pParameter);
                        break;
                    }
            }
        }

        /// <summary>
        /// Inspiratory vital capacity reuses the FVC bands, equations and constants unchanged.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Wang_table receives pParameter, so the coefficients it returns follow
                        // the measure asked for, even though the formula text matches FVC.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.201348;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1224;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.1517 - 0.01821 * PatientAge + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.1517 - 0.01821 * PatientAge + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:

                    // Same female under-6 equation and 0.000027 divisor as FVC.
                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000027 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.20792800000000003;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1264;
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013606 - 0.00010916) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Inspired one-second volume reuses the FEV1 equations and constants exactly, band for
        /// band.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00013194 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00010561 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013194 - 0.00010561) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.205954;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1252;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00013194 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.7048 - 0.05711 * PatientAge + 0.004316 * Math.Pow(PatientAge, 2) + 0.00010561 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013194 - 0.00010561) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Adult male branch, identical to FEV1: 3.458 at 40 years and 175 cm
                        // before correction.
                        pParameter.PredictedValue = 0.3411 - 0.02309 * PatientAge + 0.00013194 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 0.3411 - 0.02309 * PatientAge + 0.00010561 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013194 - 0.00010561) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge < 6)
                    {
                        // Same female under-6 equation and divisor as FEV1.
                        pParameter.PredictedValue = -0.963 + 0.05799 * PatientAge + 0.00010846 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.963 + 0.05799 * PatientAge + 0.00008546 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00010846 - 0.00008546) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.211876;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1288;
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.3433 - 0.01283 * PatientAge - 0.000097 * Math.Pow(PatientAge, 2) + 0.00010846 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 0.3433 - 0.01283 * PatientAge - 0.000097 * Math.Pow(PatientAge, 2) + 0.00008546 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00010846 - 0.00008546) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Reuses the FEV1_FVC percent equations and constants line for line.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.186000000000002;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.068 / 100;
                    }
                    else
                    {
                        pParameter.PredictedValue = 89.239 - 0.1828 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 78.822 - 0.1828 * PatientAge;
                        // The divisor is (89.239 − 78.822) / 1.645, as for FEV1_FVC.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.332522796352583;
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.199;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.062 / 100;
                    }
                    else
                    {
                        pParameter.PredictedValue = 91.655 - 0.2039 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 80.978 - 0.2039 * PatientAge;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4905775075987835;
                    }
                    break;
            }
        }

        /// <summary>
        /// Peak inspiratory flow reuses the PEF equations and cut-offs (male 20, female 18).
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00027333 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00018938 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00027333 - 0.00018938) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        pParameter.PredictedValue = 2.2257 - 0.04082 * PatientAge + 0.00027333 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 2.2257 - 0.04082 * PatientAge + 0.00018938 * Math.Pow(Patient.Height, 2);
                        // The divisor is the rounded 0.00008395 coefficient gap, as in PEF.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000084 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge < 18)
                    {
                        pParameter.PredictedValue = -1.2398 + 0.16375 * PatientAge + 0.00019746 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -1.2398 + 0.16375 * PatientAge + 0.0001216 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        pParameter.PredictedValue = 1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.00019746 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.0001216 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Reuses the FEV1_FVC percent equations and constants: child table times 100 for ages
        /// 6–18, adult lines otherwise.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        // Child ratio in percent. The LLN offset 11.186 below is 1.645 × 6.8.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge)* Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.186000000000002;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.068 / 100;
                    }
                    else
                    {
                        pParameter.PredictedValue = 89.239 - 0.1828 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 78.822 - 0.1828 * PatientAge;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.332522796352583;
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.199;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.062 / 100;
                    }
                    else
                    {
                        pParameter.PredictedValue = 91.655 - 0.2039 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = 80.978 - 0.2039 * PatientAge;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4905775075987835;
                    }
                    break;
            }
        }

        /// <summary>
        /// Fixed ratio: predicted and LLN are both 95 whatever the age or height. No z-score is
        /// written, so zScoreValue keeps its earlier value. Only the predicted value goes through
        /// the ethnic correction; the LLN stays 95.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    pParameter.PredictedValue = 95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    pParameter.LlnValue = 95;
                    break;

                case GenderCode.Female:
                    pParameter.PredictedValue = 95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    pParameter.LlnValue = 95;
                    break;
            }
        }

        /// <summary>
        /// Reuses the FVC bands, equations and constants unchanged for both sexes.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.201348;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1224;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Adult male equation, identical to FVC: 4.217 at 40 years and 175 cm
                        // before correction.
                        pParameter.PredictedValue = -0.1517 - 0.01821 * PatientAge + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.1517 - 0.01821 * PatientAge + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000027 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.20792800000000003;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1264;
                    }
                    else
                    {
                        // Adult female equation, identical to FVC: 3.006 at 50 years and 165 cm
                        // before correction.
                        pParameter.PredictedValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013606 - 0.00010916) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Reuses the FVC bands, equations and constants unchanged for both sexes.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.201348;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1224;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Same adult male equation and SD as FVC.
                        pParameter.PredictedValue = -0.1517 - 0.01821 * PatientAge + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.1517 - 0.01821 * PatientAge + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000027 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.20792800000000003;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1264;
                    }
                    else
                    {
                        // Same adult female equation and SD as FVC.
                        pParameter.PredictedValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013606 - 0.00010916) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Inspiratory capacity starts from the FVC predicted value (equation or child table) and
        /// adds a height/age adjustment that depends on the band. Males up to 11 and females up to
        /// 10 use one adjustment, older ages another. Only PredictedValue is set; LlnValue and
        /// zScoreValue are not touched.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge < 6)
                    {
                        // Males under 6 subtract H^3.298 / 7974482 − H^3.099 / 6172840 from the
                        // FVC value. The 6–11 band uses the same term.
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2) - (Math.Pow(Patient.Height, 3.298) / 7974482 - Math.Pow(Patient.Height, 3.099) / 6172840);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    else if (PatientAge >= 6 && PatientAge <= 11)
                    {
                        // Table exponential for ages 6 to 11, minus the same height-power term as
                        // the under-6 band.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) - (Math.Pow(Patient.Height, 3.298) / 7974482 - Math.Pow(Patient.Height, 3.099) / 6172840);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    else if (PatientAge > 11 && PatientAge <= 18)
                    {
                        // Above 11 and up to 18, the adjustment becomes linear: + 2.45 −
                        // 0.0256·height + 0.0117·age.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        // The 18–20 band combines the young FVC equation with the linear
                        // adjustment.
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    else
                    {
                        // Adult example, 40 years and 175 cm: 4.217 + 2.45 − 4.48 + 0.468 ≈ 2.655
                        // before correction.
                        pParameter.PredictedValue = -0.1517 - 0.01821 * PatientAge + 0.00016643 * Math.Pow(Patient.Height, 2) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    break;

                case GenderCode.Female:

                    if (PatientAge < 6)
                    {
                        // Female adjustment up to age 10: 1.373 − 0.01494·height, added to the FVC
                        // value.
                        pParameter.PredictedValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2) + 1.373 - 0.01494 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    else if (PatientAge >= 6 && PatientAge <= 10)
                    {
                        // Ages 6 to 10 inclusive: table exponential plus the same linear height
                        // adjustment.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) + 1.373 - 0.01494 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    else if (PatientAge > 10 && PatientAge <= 18)
                    {
                        // Above 10, the female adjustment switches to 0.761 − 0.01632·height +
                        // 0.017·age.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    else
                    {
                        // Adult example, 50 years and 165 cm: 3.006 + 0.761 − 2.6928 + 0.85 ≈
                        // 1.924 before correction.
                        pParameter.PredictedValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2) + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// Reuses the FVC bands, equations and constants unchanged for both sexes.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.201348;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1224;
                    }
                    else if (18 < PatientAge && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.4971 - 0.15497 * PatientAge + 0.007701 * Math.Pow(PatientAge, 2) + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        // Adult male VC matches FVC: 4.217 predicted and 3.306 LLN at 40 years and
                        // 175 cm.
                        pParameter.PredictedValue = -0.1517 - 0.01821 * PatientAge + 0.00016643 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.1517 - 0.01821 * PatientAge + 0.0001367 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00016643 - 0.0001367) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:

                    if (PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.6166 - 0.04687 * PatientAge + 0.003602 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000027 / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else if (PatientAge >= 6 && PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.20792800000000003;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1264;
                    }
                    else
                    {
                        // Adult female VC matches FVC: about 3.006 at 50 years and 165 cm.
                        pParameter.PredictedValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00013606 * Math.Pow(Patient.Height, 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = -0.3039 + 0.00536 * PatientAge - 0.000265 * Math.Pow(PatientAge, 2) + 0.00010916 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00013606 - 0.00010916) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwarded to the secondary provider for both sexes. A null provider leaves the parameter
        /// unchanged.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        SecondaryPredictedProvider?.ERV(pParameter);
                        break;
                    }
                case GenderCode.Female:
                    {
                        SecondaryPredictedProvider?.ERV(pParameter);
                        break;
                    }
            }
        }

        /// <summary>
        /// Forwarded to the secondary provider for both sexes. A null provider leaves the parameter
        /// unchanged.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        SecondaryPredictedProvider?.MVV(pParameter);
                        break;
                    }
                case GenderCode.Female:
                    {
                        SecondaryPredictedProvider?.MVV(pParameter);
                        break;
                    }
            }
        }

        /// <summary>
        /// Per-minute peak flow: the PEF equations times 60. The z-score divides the gap by 60
        /// first, bringing it back to per-second units before dividing by the per-second SD.
        /// Example, adult male 40 years and 175 cm: 8.964 × 60 ≈ 537.8 before correction.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge < 20)
                    {
                        // The 60 multiplies the whole per-second expression, so predicted and LLN
                        // stay 60 times their PEF counterparts.
                        pParameter.PredictedValue = (-0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00027333 * Math.Pow(Patient.Height, 2)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00018938 * Math.Pow(Patient.Height, 2)) * 60;
                        // (M − P) / 60 / SD equals (M/60 − P/60) / SD, the per-second z-score.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / ((0.00027333 - 0.00018938) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        pParameter.PredictedValue = (2.2257 - 0.04082 * PatientAge + 0.00027333 * Math.Pow(Patient.Height, 2)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (2.2257 - 0.04082 * PatientAge + 0.00018938 * Math.Pow(Patient.Height, 2)) * 60;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / ((0.00027333 - 0.00018938) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge < 18)
                    {
                        // Girls under 18: the PEF equation times 60.
                        pParameter.PredictedValue = (-1.2398 + 0.16375 * PatientAge + 0.00019746 * Math.Pow(Patient.Height, 2)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-1.2398 + 0.16375 * PatientAge + 0.0001216 * Math.Pow(Patient.Height, 2)) * 60;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    else
                    {
                        pParameter.PredictedValue = (1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.00019746 * Math.Pow(Patient.Height, 2)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.0001216 * Math.Pow(Patient.Height, 2)) * 60;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2));
                    }
                    break;
            }
        }

        /// <summary>
        /// Per-minute version of PIF. Here the 60 sits inside the SD instead of dividing the gap,
        /// which gives the same z-score as dividing the gap by 60.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00027333 * Math.Pow(Patient.Height, 2))*60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-0.2684 - 0.28016 * PatientAge + 0.018202 * Math.Pow(PatientAge, 2) + 0.00018938 * Math.Pow(Patient.Height, 2))*60;
                        // The SD built from the height² gap is multiplied by 60 to match the
                        // per-minute units of the gap.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00027333 - 0.00018938) / 1.645 * Math.Pow(Patient.Height, 2) * 60);
                    }
                    else
                    {
                        pParameter.PredictedValue = (2.2257 - 0.04082 * PatientAge + 0.00027333 * Math.Pow(Patient.Height, 2))*60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (2.2257 - 0.04082 * PatientAge + 0.00018938 * Math.Pow(Patient.Height, 2))*60;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00027333 - 0.00018938) / 1.645 * Math.Pow(Patient.Height, 2) * 60);
                    }
                    break;

                case GenderCode.Female:
                    if (PatientAge < 18)
                    {
                        pParameter.PredictedValue = (-1.2398 + 0.16375 * PatientAge + 0.00019746 * Math.Pow(Patient.Height, 2))*60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (-1.2398 + 0.16375 * PatientAge + 0.0001216 * Math.Pow(Patient.Height, 2))*60;
                        // The female divisor uses the female gap 0.00019746 − 0.0001216, scaled by
                        // 60.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2) * 60);
                    }
                    else
                    {
                        pParameter.PredictedValue = (1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.00019746 * Math.Pow(Patient.Height, 2))*60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, this.Patient);
                        pParameter.LlnValue = (1.3597 + 0.03458 * PatientAge - 0.000847 * Math.Pow(PatientAge, 2) + 0.0001216 * Math.Pow(Patient.Height, 2))*60;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / ((0.00019746 - 0.0001216) / 1.645 * Math.Pow(Patient.Height, 2) * 60);
                    }
                    break;
            }
        }

        /// <summary>
        /// Estimates lung age by solving the adult FEV1 equation for age, using a measured FEV1
        /// passed through ethnicGroupCorrectionELA. The estimate goes into MeasuredValue and the
        /// patient's real age into PredictedValue. Only patients aged 25 or more get a computed
        /// value.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Genders other than Male and Female compute nothing; the clamp and the age assignment
            // below still run.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Male: FEV1 = 0.3411 − 0.02309·age + 0.00013194·H², so age = (0.00013194·H² +
                    // 0.3411 − FEV1) / 0.02309. Example, 175 cm with corrected FEV1 3.0: (4.0407 +
                    // 0.3411 − 3.0) / 0.02309 ≈ 59.84, rounded to 60.
                    if (PatientAge >= 25)
                    {
                        // Math.Round with no mode rounds halves to the nearest even whole number,
                        // so 59.5 and 60.5 both give 60.
                        pParameter.MeasuredValue = Math.Round((0.00013194 * Math.Pow(Patient.Height, 2) + 0.3411 - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient)) / 0.02309);
                    }
                    break;

                case GenderCode.Female:
                    // Female FEV1 is quadratic in age, so the quadratic formula is used with a =
                    // −0.000097, b = −0.01283 and c = 0.3433 + 0.00010846·H² − FEV1. The −4ac term
                    // becomes the + 0.000388·c inside the root, and 2a is the −0.000194 divisor.
                    // The minus root is taken because its negative numerator divided by the
                    // negative 2a gives a positive age.
                    if (PatientAge >= 25)
                    {
                        // Example, 165 cm with corrected FEV1 2.5: c ≈ 0.7961, root ≈
                        // sqrt(0.0001646 + 0.0003089) ≈ 0.02176, age ≈ (0.01283 − 0.02176) /
                        // −0.000194 ≈ 46. Feeding 46 back into the FEV1 equation gives ≈ 2.50.
                        pParameter.MeasuredValue = Math.Round((0.01283 - Math.Sqrt(Math.Pow(0.01283, 2) - -0.000388 * (-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, this.Patient) + 0.3433 + 0.00010846 * Math.Pow(Patient.Height, 2)))) / -0.000194);
                    }
                    break;
            }

            // Zero is treated as no estimate and skipped. Under 25 the switch writes nothing, so
            // this clamp acts on whatever MeasuredValue the parameter already held.
            if (pParameter.MeasuredValue != 0 )
            {
                // Lung age is never reported below the real age and, on the next line, never above
                // 95. For example, a 50-year-old whose FEV1 inverts to 42 is shown as 50. Raising
                // first and capping second means a patient older than 95 is shown as 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge? PatientAge : pParameter.MeasuredValue;
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // Always set, even when no lung age was computed, so the real age is there to compare
            // against.
            pParameter.PredictedValue = PatientAge;
        }
        #endregion Predicted values
    }
}
