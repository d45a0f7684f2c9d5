/*
 * Computes Knudson regression reference values for spirometry parameters and writes them into the
 * ParameterSpiro the caller passes in, overriding the per-parameter hooks of BasePredicted. Every
 * override switches on Patient.Gender and picks one age band: males under 12, 12 to under 25, 25
 * to under 70, 70 to 99; females under 11, 11 to under 20, 20 to under 70, 70 to 99. It then
 * evaluates a formula in Patient.Height and PatientAge, stores it in PredictedValue and passes the
 * parameter through VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection. Most bands then set
 * LlnValue to the corrected prediction minus 1.645 standard deviations and, for a positive
 * measurement, a z-score against that prediction, while ratio parameters, FET, IC, ERV and MVV
 * write fewer fields. ELA solves the FEV1 formulas for age to turn a measured FEV1 into a lung
 * age. The class holds no fields, so every call reads only the inherited patient data and the
 * parameter it receives, and the overrides can run in any order.
 */
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Class for Knudson researches
    /// </summary> 
    internal class Knudson : BasePredicted
    {
        /// <summary>
        /// Forwards the patient, the reference date, the secondary provider and a fixed true flag
        /// to BasePredicted and adds nothing of its own. Patient and PatientAge, which every
        /// override reads, are not declared in this class and so come from the base. Each override
        /// writes only to the ParameterSpiro it is handed, so one instance can fill many parameters
        /// in sequence.
        /// </summary>
        internal Knudson(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) 
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true) 
        { }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        /// 
        //tabela XV do Knudson
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Chooses the coefficient set by sex. A Gender value other than Male or Female matches
            // no case, and an age outside every band (negative, or above 99) matches no if below.
            // In both cases PredictedValue, LlnValue and zScoreValue stay exactly as the caller
            // left them, so a caller that reuses a ParameterSpiro can see stale numbers from an
            // earlier patient.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // The four male bands are half-open ranges that meet without gaps: under 12,
                    // 12 to under 25, 25 to under 70, and 70 to 99 inclusive. At most one of these
                    // separate if statements runs for a given age. They are not chained with else,
                    // so their order does not matter as long as the ranges stay disjoint; an
                    // overlap would let a later block overwrite an earlier one.
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Boys under 12 get a height-only line with no age term. Example: height
                        // 140 gives −3.3756 + 0.0409 × 140 = −3.3756 + 5.726 = 2.3504 before
                        // ethnic correction.
                        pParameter.PredictedValue = (-3.3756 + 0.0409 * Patient.Height);
                        // The raw regression value is stored first and the call's result then
                        // overwrites it, so the parameter handed to the correction holds the
                        // uncorrected prediction. LlnValue and zScoreValue on the next lines are
                        // derived from the corrected value. Moving this line after them would base
                        // both on the raw regression instead.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.580685 is exactly 1.645 × 0.353, and 0.353 is the standard deviation
                        // used as the z-score divisor below. 1.645 is the one-sided normal
                        // quantile for the 5th percentile, which matches the LLN = 0.05 note. With
                        // the 2.3504 example and no change from the correction, the LLN is 2.3504
                        // − 0.580685 ≈ 1.7697.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.580685;
                        // A measured value of zero or below counts as absent, so no z-score is
                        // written and zScoreValue keeps whatever it held before. LlnValue above is
                        // refreshed either way, because it depends only on the prediction.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Subtracts the corrected prediction from the measurement and divides
                            // by the band's standard deviation. Example: a measured 2.0 against a
                            // predicted 2.3504 gives (2.0 − 2.3504) / 0.353 ≈ −0.99, about one
                            // standard deviation below predicted. A value below −1.645 corresponds
                            // to a measurement under LlnValue.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                        }
                    }
                    // The boundary at 12 is exclusive for the child band and inclusive here, so a
                    // 12-year-old boy uses this adolescent formula with its positive age slope.
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Adolescent males gain volume with both height and age. Height 175, age
                        // 18: −6.8865 + 0.059 × 175 + 0.0739 × 18 = −6.8865 + 10.325 + 1.3302 =
                        // 4.7687.
                        pParameter.PredictedValue = (-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.774466 = 1.645 × 0.4708, and 0.4708 is the divisor of the z-score two
                        // lines down. With the 4.7687 example, the LLN is about 3.9942.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                        }
                    }
                    // From 25 the age slope turns negative, so the prediction falls with each year
                    // instead of rising.
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Adult males lose 0.0298 per year of age. Height 175, age 30: −8.7818 +
                        // 14.77 − 0.894 = 5.0942. The LLN below is 5.0942 − 1.0528 = 4.0414, where
                        // 1.0528 = 1.645 × 0.64.
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0528;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // With the adult example, a measured 4.5 gives z = (4.5 − 5.0942) /
                            // 0.64 ≈ −0.93, inside the normal range because 4.5 is above the LLN
                            // of 4.0414.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.64;
                        }
                    }
                    // The upper bound 99 is inclusive, so a 99-year-old is still covered, while
                    // 100 and over receive nothing from this method.
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // The prediction carries the adult male regression unchanged past 70. The
                        // offset 1.0501680 equals 1.645 × 0.6384, and 0.6384 is the z divisor two
                        // lines down. Height 175, age 75: −8.7818 + 14.77 − 2.235 = 3.7532.
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    break;
                // Female bands split at 11 and 20 instead of the male 12 and 25. The top band is
                // the same 70 to 99 range.
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.7486 + 0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Height 160, age 15: −4.447 + 6.656 + 1.0485 = 3.2575. The offset
                        // 0.8180585 on the next lines equals 1.645 × 0.4973, the z divisor, giving
                        // an LLN of about 2.4394.
                        pParameter.PredictedValue = (-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −3.1947 + 7.326 − 0.676 = 3.4553. The LLN is 3.4553
                        // − 0.7946995 ≈ 2.6606, where 0.7946995 = 1.645 × 0.4831. A measured 3.0
                        // gives z = (3.0 − 3.4553) / 0.4831 ≈ −0.94.
                        pParameter.PredictedValue = (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7946995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Women from 70 use a separate regression with a smaller height slope and
                        // a steeper age slope. Height 160, age 75: −0.1889 + 5.008 − 2.22 =
                        // 2.5991. The offset 0.9450525 = 1.645 × 0.5745 gives an LLN of about
                        // 1.654.
                        pParameter.PredictedValue = (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        //tabela XV do Knudson
        internal override void FEV1(ParameterSpiro pParameter)
        {
            // FEV1 follows the FVC layout with its own coefficients: sex switch, age band, raw
            // prediction, ethnic correction, LLN at 1.645 standard deviations below, and a z-score
            // only for a positive measurement. ELA further down solves these same formulas for
            // age. If a coefficient here changes and ELA is not changed with it, the lung age
            // stops matching the predicted FEV1.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = (-2.8142 + 0.0348 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4497430;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measured 1.8 gives (1.8 − 2.0578) / 0.2734 ≈ −0.94. It stays above
                            // −1.645 because 1.8 is above the LLN of 1.6081.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2734;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // ELA inverts exactly this formula for males 12 to under 25: age = (FEV1 +
                        // 6.1181 − 0.0519 × height) / 0.0636. Height 175, age 18: −6.1181 + 9.0825
                        // + 1.1448 = 4.1092.
                        pParameter.PredictedValue = (-6.1181 + 0.0519 * Patient.Height + 0.0636 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7333410;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4458;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −6.5147 + 11.6375 − 0.876 = 4.2468. The LLN is
                        // 4.2468 − 0.8621445 ≈ 3.3847, where 0.8621445 = 1.645 × 0.5241.
                        pParameter.PredictedValue = (-6.5147 + 0.0665 * Patient.Height - 0.0292 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8621445;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measured 3.5 gives (3.5 − 4.2468) / 0.5241 ≈ −1.42, within normal
                            // limits since 3.5 is above the 3.3847 LLN.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5241;
                        }
                    }
                    // Past 70, the adult male formula, offset and divisor all carry on unchanged.
                    // This is also why ELA uses a single inversion for both adult male bands.
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-6.5147 + 0.0665 * Patient.Height - 0.0292 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8621445;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5241;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Girls under 11: height 130 gives −2.7578 + 4.368 = 1.6102. The LLN
                        // offset 0.4436565 = 1.645 × 0.2697, giving about 1.1665.
                        pParameter.PredictedValue = (-2.7578 + 0.0336 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4436565;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2697;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Height 160, age 15: −3.7622 + 5.616 + 1.041 = 2.8948. ELA's female 11 to
                        // under 20 branch divides by this 0.0694 age slope.
                        pParameter.PredictedValue = (-3.7622 + 0.0351 * Patient.Height + 0.0694 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6946835;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4223;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −1.821 + 5.478 − 0.76 = 2.897. The LLN is 2.897 −
                        // 0.6420435 ≈ 2.2550, where 0.6420435 = 1.645 × 0.3903.
                        pParameter.PredictedValue = (-1.8210000 + 0.0332 * Patient.Height - 0.0190 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6420435;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3903;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // The 70–99 female formula has a positive intercept and a steep age slope
                        // of −0.0397 per year. Height 160, age 74: 2.654 + 2.288 − 2.9378 =
                        // 2.0042. Because this intercept is positive, ELA's female 70+ branch
                        // subtracts 2.654 instead of adding it.
                        pParameter.PredictedValue = (2.654000 + 0.0143 * Patient.Height - 0.0397 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6181910;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3758;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        //tabela VIII do Knudson
        internal override void PEF(ParameterSpiro pParameter)
        {
            // Peak expiratory flow. The male bands under 12 and 12 to under 25 share one formula
            // with a positive age slope, and the bands from 25 share another. Each pair of blocks
            // is therefore identical, and only the boundary at 25 changes the coefficients. PIF,
            // PEF60 and PIF60 below reuse these regressions.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140, age 10: −8.06 + 10.92 + 1.66 = 4.52. The LLN is 4.52 −
                        // 2.719185 ≈ 1.8008, where 2.719185 = 1.645 × 1.653.
                        pParameter.PredictedValue = (-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measured 3.5 gives (3.5 − 4.52) / 1.653 ≈ −0.62.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −5.993 + 16.45 − 1.05 = 9.407. The LLN is 9.407 −
                        // 3.41831 ≈ 5.9887, where 3.41831 = 1.645 × 2.078. A measured 8.0 gives
                        // (8.0 − 9.407) / 2.078 ≈ −0.68.
                        pParameter.PredictedValue = (-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                        }
                    }
                    break;
                // Females likewise share one formula below 20 and another from 20 through 99, each
                // repeated in two identical blocks.
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130, age 8: −3.916 + 6.37 + 1.256 = 3.71. The LLN is 3.71 −
                        // 2.202655 ≈ 1.5073, where 2.202655 = 1.645 × 1.339.
                        pParameter.PredictedValue = (-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −0.735 + 8.085 − 1.0 = 6.35. The LLN is 6.35 −
                        // 2.640225 ≈ 3.7098, where 2.640225 = 1.645 × 1.605.
                        pParameter.PredictedValue = (-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            // Forced flow at 75 %, with the same per-band steps as FVC. Two female bands depart
            // from the plain linear form: 11 to under 20 adds a squared-age term, and 70 to 99
            // drops height entirely.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140: −1.0149 + 2.394 = 1.3791. The LLN is 1.3791 − 0.8285865 ≈
                        // 0.5505, where 0.8285865 = 1.645 × 0.5037. A small child can therefore
                        // get an LLN near zero.
                        pParameter.PredictedValue = (-1.0149 + 0.0171 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8285865;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5037;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // The age slope here is slightly negative (−0.0057), unlike the positive
                        // adolescent slopes of FVC and FEV1. Height 175, age 18: −4.2421 + 6.9475
                        // − 0.1026 = 2.6028.
                        pParameter.PredictedValue = (-4.2421 + 0.0397 * Patient.Height - 0.0057 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.2421395;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7551;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −2.4827 + 5.425 − 0.69 = 2.2523. The LLN is 2.2523 −
                        // 1.1378465 ≈ 1.1145, where 1.1378465 = 1.645 × 0.6917.
                        pParameter.PredictedValue = (-2.4827 + 0.031 * Patient.Height - 0.023 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1378465;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6917;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-2.4827 + 0.031 * Patient.Height - 0.023 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1378465;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6917;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130: −0.1657 + 1.417 = 1.2513. The offset 0.8223355 = 1.645 ×
                        // 0.4999 gives an LLN of about 0.429.
                        pParameter.PredictedValue = (-0.1657 + 0.0109 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8223355;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4999;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // The age part, +0.2923 × age − 0.0075 × age², peaks near age 0.2923 / (2
                        // × 0.0075) ≈ 19.5, so within this band it still rises with each year.
                        // Height 160, age 15: −4.4009 + 3.888 + 4.3845 − 1.6875 = 2.1841. The
                        // offset 1.184729 = 1.645 × 0.7202.
                        pParameter.PredictedValue = (-4.4009 + 0.0243 * Patient.Height + 0.2923 * PatientAge - 0.0075 * Math.Pow(PatientAge, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.184729;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7202;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −0.1822 + 2.871 − 1.016 = 1.6728. The LLN is 1.6728
                        // − 1.087674 ≈ 0.5851, where 1.087674 = 1.645 × 0.6612.
                        pParameter.PredictedValue = (-0.1822 + 0.0174 * Patient.Height - 0.0254 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.087674;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6612;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Height plays no part from 70 on. Age 75 gives 1.889 − 1.29 = 0.599 for
                        // any height, and the offset 0.3962805 = 1.645 × 0.2409 puts the LLN near
                        // 0.2027. At age 99 the raw prediction is 0.1862.
                        pParameter.PredictedValue = (1.889 - 0.0172 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.396280500;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2409;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        //tabela XVII do Knudson
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            // Mid-expiratory flow (25–75 %). Males below 25 each have their own formula, males
            // from 25 to 99 share one, and the oldest female band depends on age alone.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140: −2.3197 + 4.732 = 2.4123. The LLN is 2.4123 − 1.0302635 ≈
                        // 1.3820, where 1.0302635 = 1.645 × 0.6263.
                        pParameter.PredictedValue = (-2.3197 + 0.0338 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0302635;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6263;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Height 175, age 18: −6.199 + 9.4325 + 1.3482 = 4.5817. The offset
                        // 1.6221345 = 1.645 × 0.9861.
                        pParameter.PredictedValue = (-6.1990 + 0.0539 * Patient.Height + 0.0749 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.6221345;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9861;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −4.5175 + 10.1325 − 1.089 = 4.526. The LLN is 4.526
                        // − 1.7807125 ≈ 2.7453, where 1.7807125 = 1.645 × 1.0825. A measured 3.0
                        // gives (3.0 − 4.526) / 1.0825 ≈ −1.41.
                        pParameter.PredictedValue = (-4.5175 + 0.0579 * Patient.Height - 0.0363 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7807125;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.0825;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-4.5175 + 0.0579 * Patient.Height - 0.0363 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7807125;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.0825;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130: −0.8119 + 2.86 = 2.0481. The offset 1.080436 = 1.645 ×
                        // 0.6568.
                        pParameter.PredictedValue = (-0.8119 + 0.0220 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.080436;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6568;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Height 160, age 15: −2.8007 + 4.464 + 1.9125 = 3.5758. The offset
                        // 1.4234185 = 1.645 × 0.8653 gives an LLN of about 2.1524.
                        pParameter.PredictedValue = (-2.8007 + 0.0279 * Patient.Height + 0.1275 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.4234185;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.8653;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −0.4057 + 4.95 − 1.236 = 3.3083. The offset
                        // 1.4046655 = 1.645 × 0.8539.
                        pParameter.PredictedValue = (-0.4057 + 0.0300 * Patient.Height - 0.0309 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.4046655;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.8539;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // No height term. Age 75 gives 6.371 − 4.6125 = 1.7585, and the LLN is
                        // 1.7585 − 1.186045 ≈ 0.5725, where 1.186045 = 1.645 × 0.721.
                        pParameter.PredictedValue = (6.3710 - 0.0615 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.186045;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7210;
                        }
                    }
                    break;
            }
        }

        /// <param name="pParameter"></param>
        //tabela XXI do Knudson
        internal override void FET(ParameterSpiro pParameter)
        {
            // Forced expiratory time gets a fixed prediction of 6 for every patient. There is no
            // sex or age test and no ethnic correction, and LlnValue and zScoreValue are never
            // written, so they keep their prior values.
            pParameter.PredictedValue = 6;
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            // Predicts the FEV1/FVC ratio directly as a percentage from its own regression rather
            // than by dividing the FEV1 and FVC predictions, so the LLN offsets and divisors are
            // in percentage points. FIV1_FIVC and FEV1_VC below repeat these coefficients.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Males under 25 share this formula in two identical blocks. Height 140,
                        // age 10: 102.96 − 12.068 − 1.08 = 89.812 %. The LLN is 89.812 − 10.641176
                        // ≈ 79.17, where 10.641176 = 1.645 × 6.4688.
                        pParameter.PredictedValue = (102.96 - 0.0862 * Patient.Height - 0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (102.96 - 0.0862 * Patient.Height - 0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: 108.806 − 21.0175 − 3.759 = 84.0295 %. The LLN is
                        // 84.0295 − 10.1711995 ≈ 73.86, where 10.1711995 = 1.645 × 6.1831.
                        pParameter.PredictedValue = (108.806 - 0.1201 * Patient.Height - 0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measured 70 % gives z = (70 − 84.0295) / 6.1831 ≈ −2.27, below
                            // −1.645, consistent with 70 lying under the 73.86 LLN.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (108.806 - 0.1201 * Patient.Height - 0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // The girls' ratio rises with age (+0.98022 per year) and falls steeply
                        // with height. Height 130, age 8: 126.444 − 41.964 + 7.84176 ≈ 92.32 %.
                        // The LLN offset 11.368924 = 1.645 × 6.9112.
                        pParameter.PredictedValue = (126.444 - 0.3228 * Patient.Height + 0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (126.444 - 0.3228 * Patient.Height + 0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: 130.953 − 39.57855 − 7.964 ≈ 83.41 %. The LLN is
                        // about 71.82, where 11.594618 = 1.645 × 7.0484.
                        pParameter.PredictedValue = (130.953 - 0.23987 * Patient.Height - 0.1991 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.594618;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // The 70–99 female band has its own regression but reuses the 20 to under
                        // 70 offset and divisor. Height 160, age 75: 114.715 − 27.056 − 9.78675 ≈
                        // 77.87 %.
                        pParameter.PredictedValue = (114.715 - 0.1691 * Patient.Height - 0.13049 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.594618;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            // FEV6 reuses the FVC regressions band for band, so its raw prediction before ethnic
            // correction equals the FVC one for the same patient. FEV1_FEV6 below also uses these
            // formulas as its denominator.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives the raw 2.3504, with the same 0.580685 = 1.645 × 0.353
                        // offset as FVC.
                        pParameter.PredictedValue = (-3.3756 + 0.0409 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.580685;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30 gives the raw 5.0942. The offset 1.050168 on the next
                        // lines equals 1.645 × 0.6384, and 0.6384 is also the z divisor here,
                        // giving an LLN of about 4.044.
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.7486 + 0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40 gives the raw 3.4553, and the LLN is about 2.6606 as
                        // in FVC.
                        pParameter.PredictedValue = (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7946995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            // FEV3 writes its terms in age, height, constant order. Male formulas change only at
            // 25 and female formulas only at 20, each shared by two identical blocks. FEV3_FVC
            // divides these same expressions by the FVC regressions.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140, age 10: 0.66 + 7.2758 − 5.531 = 2.4048. The LLN is 2.4048 −
                        // 0.968905 ≈ 1.4359, where 0.968905 = 1.645 × 0.589.
                        pParameter.PredictedValue = (0.066 * PatientAge + 0.05197 * Patient.Height - 5.531);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.968905;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.589;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (0.066 * PatientAge + 0.05197 * Patient.Height - 5.531);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.968905;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.589;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −0.93 + 11.02325 − 5.245 = 4.84825. The LLN is
                        // 4.84825 − 0.945875 ≈ 3.9024, where 0.945875 = 1.645 × 0.575.
                        pParameter.PredictedValue = (-0.031 * PatientAge + 0.06299 * Patient.Height - 5.245);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9458750;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.575;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.031 * PatientAge + 0.06299 * Patient.Height - 5.245);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9458750;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.575;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130, age 8: 0.688 + 4.29 − 3.417 = 1.561. The offset 0.83895 =
                        // 1.645 × 0.51.
                        pParameter.PredictedValue = (0.086 * PatientAge + 0.033 * Patient.Height - 3.417);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.83895;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.51;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (0.086 * PatientAge + 0.033 * Patient.Height - 3.417);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.83895;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.51;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −0.92 + 5.775 − 1.633 = 3.222. The LLN is 3.222 −
                        // 0.81592 ≈ 2.4061, where 0.81592 = 1.645 × 0.496.
                        pParameter.PredictedValue = (-0.023 * PatientAge + 0.035 * Patient.Height - 1.633);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.81592;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.496;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // These are the same terms as the 20 to under 70 line written in another
                        // order, so the two adult female bands give identical results.
                        pParameter.PredictedValue = (-1.633 + 0.035 * Patient.Height - 0.023 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.81592;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.496;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            // Builds the FEV1/FEV6 ratio from the FEV1 and FVC regressions of the same band. Each
            // is rounded to two decimals before the division, and the quotient is scaled by 100 to
            // a percentage. Only PredictedValue is written; LlnValue and zScoreValue keep their
            // prior values.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Math.Round with two digits uses the default midpoint-to-even rule.
                        // Height 140: FEV1 2.0578 rounds to 2.06 and FEV6 2.3504 to 2.35, giving
                        // 206 / 2.35 ≈ 87.66 %. If the rounded denominator is 0.00, the double
                        // division returns infinity or NaN rather than throwing.
                        pParameter.PredictedValue = (((Math.Round((-2.8142 + 0.0348 * Patient.Height), 2)) * 100) / ((Math.Round((-3.3756 + 0.0409 * Patient.Height), 2))));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Height 175, age 18: FEV1 4.1092 rounds to 4.11 and FEV6 4.7687 to 4.77,
                        // giving 411 / 4.77 ≈ 86.16 %.
                        pParameter.PredictedValue = (((Math.Round((-6.1181 + 0.0519 * Patient.Height + 0.0636 * PatientAge), 2)) * 100) / (Math.Round((-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge), 2)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: 4.2468 rounds to 4.25 and 5.0942 to 5.09, so 425 /
                        // 5.09 ≈ 83.50 %.
                        pParameter.PredictedValue = (((Math.Round((-6.5147 + 0.0665 * Patient.Height - 0.0292 * PatientAge), 2)) * 100) / (Math.Round((-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge), 2)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (((Math.Round((-6.5147 + 0.0665 * Patient.Height - 0.0292 * PatientAge), 2)) * 100) / (Math.Round((-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge), 2)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (((Math.Round((-2.7578 + 0.0336 * Patient.Height), 2)) * 100) / (Math.Round((-3.7486 + 0.043 * Patient.Height), 2)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (((Math.Round((-3.7622 + 0.0351 * Patient.Height + 0.0694 * PatientAge), 2)) * 100) / (Math.Round((-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge), 2)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: 2.897 rounds to 2.9 and 3.4553 to 3.46, so 290 /
                        // 3.46 ≈ 83.82 %.
                        pParameter.PredictedValue = (((Math.Round((-1.821 + 0.0332 * Patient.Height - 0.019 * PatientAge), 2)) * 100) / (Math.Round((-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge), 2)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Both parts use the female 70–99 FEV1 and FVC regressions. Height 160,
                        // age 74: 2.0042 rounds to 2.00 and 2.6287 to 2.63, so 200 / 2.63 ≈ 76.05
                        // %.
                        pParameter.PredictedValue = (((Math.Round((2.654 + 0.0143 * Patient.Height - 0.0397 * PatientAge), 2)) * 100) / (Math.Round((-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge), 2)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }


        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            // FEF25 follows the common pattern except for boys under 12. That band only gets a
            // prediction, so LlnValue and zScoreValue keep their prior values there.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140: −6.822 + 10.9354 = 4.1134.
                        pParameter.PredictedValue = -6.822 + 0.07811 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Height 175, age 18: −7.054 + 12.25 + 2.646 = 7.842. The LLN is 7.842 −
                        // 2.51685 ≈ 5.3252, where 2.51685 = 1.645 × 1.53.
                        pParameter.PredictedValue = (-7.054 + 0.07 * Patient.Height + 0.147 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.5168500;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.53;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −5.618 + 15.4 − 1.05 = 8.732. The LLN is 8.732 −
                        // 3.30974 ≈ 5.4223, where 3.30974 = 1.645 × 2.012.
                        pParameter.PredictedValue = (-5.618 + 0.088 * Patient.Height - 0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.3097400;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.012;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-5.618 + 0.088 * Patient.Height - 0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.3097400;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.012;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Girls under 20 share one formula across two identical blocks. Height
                        // 130, age 8: −3.365 + 5.72 + 1.152 = 3.507. The LLN is about 1.385, where
                        // 2.12205 = 1.645 × 1.29.
                        pParameter.PredictedValue = (-3.365 + 0.044 * Patient.Height + 0.144 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.122050;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.29;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-3.365 + 0.044 * Patient.Height + 0.144 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.122050;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.29;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −0.132 + 7.095 − 1.0 = 5.963. The offset 2.51685 and
                        // divisor 1.53 are the same values used for males 12 to under 25, giving
                        // an LLN of about 3.4462.
                        pParameter.PredictedValue = (-0.1320 + 0.043 * Patient.Height - 0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.5168500;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.53;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.1320 + 0.043 * Patient.Height - 0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.5168500;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.53;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            // FEF50 applies the common steps in every band. The youngest female band depends on
            // age alone, and the oldest has a small height slope with a steep age decline.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140: −2.5454 + 5.292 = 2.7466. The LLN is 2.7466 − 1.075501 ≈
                        // 1.6711, where 1.075501 = 1.645 × 0.6538.
                        pParameter.PredictedValue = -2.5454 + 0.0378 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.075501;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6538;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Height 175, age 18: −6.3851 + 9.5025 + 2.07 = 5.1874. The offset
                        // 1.841742 = 1.645 × 1.1196.
                        pParameter.PredictedValue = (-6.385100 + 0.0543 * Patient.Height + 0.115 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.8417420;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.1196;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −5.5409 + 11.97 − 1.098 = 5.3311. The LLN is about
                        // 3.2066, where 2.1245175 = 1.645 × 1.2915.
                        pParameter.PredictedValue = (-5.540900 + 0.0684 * Patient.Height - 0.0366 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.1245175;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.2915;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-5.540900 + 0.0684 * Patient.Height - 0.0366 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.1245175;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.2915;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height is not used for girls under 11. Age 8 gives 0.7362 + 1.4768 =
                        // 2.213 whatever the height, and the offset 1.1003405 = 1.645 × 0.6689.
                        pParameter.PredictedValue = (0.7362 + 0.1846 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1003405000;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6689;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Height 160, age 15: −2.304 + 4.608 + 1.6665 = 3.9705. The offset
                        // 1.5767325 = 1.645 × 0.9585.
                        pParameter.PredictedValue = (-2.304 + 0.0288 * Patient.Height + 0.1111 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.5767325;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9585;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −0.4371 + 5.2965 − 0.96 = 3.8994. The offset
                        // 1.608481 = 1.645 × 0.9778.
                        pParameter.PredictedValue = (-0.4371 + 0.0321 * Patient.Height - 0.024 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.608481;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9778;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Height 160, age 75: 6.24 + 1.888 − 5.6625 = 2.4655. The offset 1.2451005
                        // = 1.645 × 0.7569 gives an LLN of about 1.2204.
                        pParameter.PredictedValue = (6.24 + 0.0118 * Patient.Height - 0.0755 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.2451005;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7569;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        //tabela XV do Knudson
        internal override void FIVC(ParameterSpiro pParameter)
        {
            // Inspiratory vital capacity uses the FVC regressions band for band, so its raw
            // prediction before ethnic correction matches FVC for the same patient. In the adult
            // male bands the offset and divisor are 1.050168 and 0.6384.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = (-3.3756 + 0.0409 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.5806850 is the same 1.645 × 0.353 offset used for boys' FVC, written
                        // with a trailing zero.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5806850;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30 gives the raw 5.0942, and the LLN is 5.0942 −
                        // 1.050168 ≈ 4.044.
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.7486 + 0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40 gives the raw 3.4553. A measured 2.5 gives (2.5 −
                        // 3.4553) / 0.4831 ≈ −1.98.
                        pParameter.PredictedValue = (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7946995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            // Forced inspiratory volume in one second takes the FEV1 regressions, offsets and
            // divisors unchanged in every band, so its raw prediction matches FEV1 for a given
            // patient.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives the raw 2.0578, as for FEV1.
                        pParameter.PredictedValue = (-2.8142 + 0.0348 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4497430;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2734;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-6.1181 + 0.0519 * Patient.Height + 0.0636 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7333410;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4458;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-6.5147 + 0.0665 * Patient.Height - 0.0292 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8621445;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5241;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-6.5147 + 0.0665 * Patient.Height - 0.0292 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8621445;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5241;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-2.7578 + 0.0336 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4436565;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2697;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-3.7622 + 0.0351 * Patient.Height + 0.0694 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6946835;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4223;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40 gives the raw 2.897. The z divisor is 0.3903, and the
                        // LLN offset 0.6420435 = 1.645 × 0.3903.
                        pParameter.PredictedValue = (-1.8210000 + 0.0332 * Patient.Height - 0.0190 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6420435;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3903;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (2.654000 + 0.0143 * Patient.Height - 0.0397 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6181910;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3758;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            // Predicts the inspiratory ratio as a percentage with the FEV1_FVC coefficients,
            // offsets and divisors. Unlike FEV1_FEV6, it is not derived from the FIV1 and FIVC
            // predictions.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = (102.96 - 0.0862 * Patient.Height - 0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (102.96 - 0.0862 * Patient.Height - 0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30 gives the raw 84.0295 %, and the LLN is about 73.86.
                        pParameter.PredictedValue = (108.806 - 0.1201 * Patient.Height - 0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (108.806 - 0.1201 * Patient.Height - 0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130, age 8 gives about 92.32 % before correction, the same as
                        // FEV1_FVC.
                        pParameter.PredictedValue = (126.444 - 0.3228 * Patient.Height + 0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (126.444 - 0.3228 * Patient.Height + 0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (130.953 - 0.23987 * Patient.Height - 0.1991 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.594618;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (114.715 - 0.1691 * Patient.Height - 0.13049 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.594618;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        //tabela VIII do Knudson
        internal override void PIF(ParameterSpiro pParameter)
        {
            // Peak inspiratory flow reuses the PEF regressions, offsets and divisors in every
            // band.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = (-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30 gives the raw 9.407 with an LLN of about 5.9887, as
                        // for PEF.
                        pParameter.PredictedValue = (-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40 gives the raw 6.35, and the LLN is about 3.7098.
                        pParameter.PredictedValue = (-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Predicteds values for Knudson
        /// </summary>
        /// <param name="pParameter"></param>
        //Tabela IV do Knudson
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            // A further copy of the FEV1_FVC percentage regressions, offsets and divisors. The
            // female adult offsets are written as 11.5946180, the same value as 11.594618.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140, age 10 gives the raw 89.812 % with an LLN of about 79.17.
                        pParameter.PredictedValue = (102.96 - 0.0862 * Patient.Height - 0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (102.96 - 0.0862 * Patient.Height - 0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (108.806 - 0.1201 * Patient.Height - 0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (108.806 - 0.1201 * Patient.Height - 0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (126.444 - 0.3228 * Patient.Height + 0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (126.444 - 0.3228 * Patient.Height + 0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40 gives about 83.41 %, and the LLN is 83.41 − 11.594618
                        // ≈ 71.82.
                        pParameter.PredictedValue = (130.953 - 0.23987 * Patient.Height - 0.1991 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.5946180;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (114.715 - 0.1691 * Patient.Height - 0.13049 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.5946180;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            // Computes the FEV3/FVC percentage by dividing the FEV3 regression by the FVC
            // regression of the matching band. It does this without the two-decimal rounding used
            // in FEV1_FEV6, and only PredictedValue is written.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Boys under 12 pair the shared under-25 FEV3 formula with the height-only
                        // FVC line. Height 140, age 10: 2.4048 / 2.3504 × 100 ≈ 102.3 %. Nothing
                        // here limits the result to 100.
                        pParameter.PredictedValue = ((0.066 * PatientAge + 0.05197 * Patient.Height - 5.531) / (-3.3756 + 0.0409 * Patient.Height)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = ((0.066 * PatientAge + 0.05197 * Patient.Height - 5.531) / (-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: 4.84825 / 5.0942 × 100 ≈ 95.17 %.
                        pParameter.PredictedValue = ((-0.031 * PatientAge + 0.06299 * Patient.Height - 5.245) / (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = ((-0.031 * PatientAge + 0.06299 * Patient.Height - 5.245) / (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = ((0.086 * PatientAge + 0.033 * Patient.Height - 3.417) / (-3.7486 + 0.043 * Patient.Height)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = ((0.086 * PatientAge + 0.033 * Patient.Height - 3.417) / (-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: 3.222 / 3.4553 × 100 ≈ 93.25 %.
                        pParameter.PredictedValue = ((-0.023 * PatientAge + 0.035 * Patient.Height - 1.633) / (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // The numerator is the female FEV3 adult formula and the denominator the
                        // female 70–99 FVC line. Height 160, age 75: 2.242 / 2.5991 × 100 ≈ 86.26
                        // %.
                        pParameter.PredictedValue = ((-1.633 + 0.035 * Patient.Height - 0.023 * PatientAge) / (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }
        /// <summary>
        /// Expiratory vital capacity uses the FVC regressions in every band, with
        /// 1.645-standard-deviation LLN offsets and matching z divisors. The adult male bands use
        /// the 0.6384 divisor.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives the raw 2.3504 and an LLN of about 1.7697.
                        pParameter.PredictedValue = (-3.3756 + 0.0409 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.580685;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.7486 + 0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40 gives the raw 3.4553 and an LLN of about 2.6606.
                        pParameter.PredictedValue = (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7946995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Inspiratory vital capacity is computed exactly as EVC, with the same regressions,
        /// offsets and divisors in every band. Only the method through which the parameter arrives
        /// differs.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {

            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = (-3.3756 + 0.0409 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.580685;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30 gives the raw 5.0942, with an offset of 1.050168 =
                        // 1.645 × 0.6384.
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.7486 + 0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.8180585000 is the same value as the 0.8180585 used for EVC; the
                        // trailing zeros change nothing.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585000;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7946995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                        }
                    }
                    break;
            }
        }

        //tabela XXIV do Knudson
        internal override void IC(ParameterSpiro pParameter)
        {
            // Inspiratory capacity sets only PredictedValue. Boys under 12 and every female band
            // compute it inline as that band's vital-capacity regression minus the matching ERV
            // regression from ERV below. Males from 12 use IC regressions of their own.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // The bracketed difference of height powers is term for term the boys' ERV
                        // formula in ERV below. Height 140: a vital capacity of 2.3504 minus an
                        // ERV of about 0.78 leaves about 1.58.
                        pParameter.PredictedValue = (-3.3756 + 0.0409 * Patient.Height - (Math.Pow(Patient.Height, (3.298)) / 7974482 - Math.Pow(Patient.Height, (3.099)) / 6172840));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Height 175, age 18: −4.4365 + 5.845 + 1.5408 = 2.9493.
                        pParameter.PredictedValue = (-4.4365 + 0.0334 * Patient.Height + 0.0856 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −6.3318 + 10.29 − 0.543 = 3.4152. The same line is
                        // repeated for 70 to 99.
                        pParameter.PredictedValue = (-6.3318 + 0.0588 * Patient.Height - 0.0181 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-6.3318 + 0.0588 * Patient.Height - 0.0181 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // The added +1.373 − 0.01494 × height is the negation of the girls' ERV
                        // line −1.373 + 0.01494 × height. Height 130: 1.8414 − 0.5692 = 1.2722.
                        pParameter.PredictedValue = (-3.7486 + 0.043 * Patient.Height + 1.373 - 0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // The added +0.761 − 0.01632 × height + 0.017 × age is the negation of the
                        // female ERV formula used from 11 on. Height 160, age 15: 3.2575 − (−0.761
                        // + 2.6112 − 0.255) = 3.2575 − 1.5952 = 1.6623.
                        pParameter.PredictedValue = (-4.4470 + 0.0416 * Patient.Height + 0.0699 * PatientAge + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: a vital capacity of 3.4553 minus an ERV of 1.2518
                        // gives 2.2035.
                        pParameter.PredictedValue = (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // The female 70–99 vital-capacity line minus the same ERV formula. Height
                        // 160, age 75: 2.5991 − (−0.761 + 2.6112 − 1.275) = 2.5991 − 0.5752 =
                        // 2.0239.
                        pParameter.PredictedValue = (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }
        /// <summary>
        /// Knudson, 1976
        /// LLN = 0.05
        /// </summary>
        /// <param name="pParameter"></param>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = (-3.3756 + 0.0409 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.580685;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-6.8865 + 0.059 * Patient.Height + 0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-8.7818 + 0.0844 * Patient.Height - 0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.050168;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.7486 + 0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-4.447 + 0.0416 * Patient.Height + 0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7946995;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4831;
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.1889 + 0.0313 * Patient.Height - 0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Expiratory reserve volume sets only PredictedValue. Males from 12 and females from 11
        /// each use a single formula across their remaining bands. IC repeats these expressions, so
        /// the two must change together.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Uses two power terms of height instead of a straight line. Height 140:
                        // about 1.5004 − 0.7250 ≈ 0.78.
                        pParameter.PredictedValue = (Math.Pow(Patient.Height, (3.298)) / 7974482 - Math.Pow(Patient.Height, (3.099)) / 6172840);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Height 175, age 18: −2.45 + 4.48 − 0.2106 = 1.8194. The same line is
                        // repeated for 25 to under 70 and for 70 to 99, so at age 30 it gives
                        // 1.679.
                        pParameter.PredictedValue = (-2.45 + 0.0256 * Patient.Height - 0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-2.45 + 0.0256 * Patient.Height - 0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-2.45 + 0.0256 * Patient.Height - 0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130: −1.373 + 1.9422 = 0.5692. A height below about 91.9 makes
                        // this negative.
                        pParameter.PredictedValue = (-1.373 + 0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // The same formula serves every female band from 11 to 99. Height 165, age
                        // 40: −0.761 + 2.6928 − 0.68 = 1.2518.
                        pParameter.PredictedValue = (-0.761000 + 0.01632 * Patient.Height - 0.0170 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-0.761000 + 0.01632 * Patient.Height - 0.0170 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.761000 + 0.01632 * Patient.Height - 0.0170 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }

        }

        //tabela IX do Knudson
        internal override void MVV(ParameterSpiro pParameter)
        {
            // Maximal voluntary ventilation. Children and adolescents of both sexes use 1.5 ×
            // height − 134 with no age term. The male bands write 0 to LlnValue and zScoreValue,
            // while the female bands leave both untouched, so after a female call they hold
            // whatever they held before.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140: 210 − 134 = 76. A height below about 89.3 makes the
                        // prediction negative.
                        pParameter.PredictedValue = (1.5 * Patient.Height) - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Zero is written here rather than an offset from the prediction, and no
                        // measured value is consulted in any MVV band.
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (1.5 * Patient.Height) - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;

                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: −37.948 + 208.705 − 24.4863 ≈ 146.27.
                        pParameter.PredictedValue = (-37.948 + 1.1926 * Patient.Height - 0.81621 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;

                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-37.948 + 1.1926 * Patient.Height - 0.81621 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130: 195 − 134 = 61, the same formula as for boys.
                        pParameter.PredictedValue = (1.5 * Patient.Height) - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (1.5 * Patient.Height) - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: −4.869 + 138.9102 − 27.4012 ≈ 106.64.
                        pParameter.PredictedValue = (-4.869 + 0.84188 * Patient.Height - 0.68503 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-4.869 + 0.84188 * Patient.Height - 0.68503 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        //tabela VIII do Knudson
        internal override void PEF60(ParameterSpiro pParameter)
        {
            // Applies the PEF regression of each band multiplied by 60 before ethnic correction,
            // then the usual LLN and z-score steps with that band's constants.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140, age 10: 4.52 × 60 = 271.2 before correction.
                        pParameter.PredictedValue = ((-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = ((-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30: 9.407 × 60 = 564.42 before correction.
                        pParameter.PredictedValue = ((-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = ((-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = ((-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = ((-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40: 6.35 × 60 = 381 before correction.
                        pParameter.PredictedValue = ((-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = ((-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// The inspiratory counterpart of PEF60, with identical formulas, offsets and divisors in
        /// every band. Its raw prediction is therefore the PIF one multiplied by 60.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = ((-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                        }
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = ((-8.06 + 0.078 * Patient.Height + 0.166 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.719185 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                        }
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Height 175, age 30 gives 564.42 before correction.
                        pParameter.PredictedValue = ((-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = ((-5.993 + 0.094 * Patient.Height - 0.035 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.418310 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                        }
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = ((-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                        }
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Height 160, age 15: (−3.916 + 7.84 + 2.355) × 60 = 6.279 × 60 = 376.74.
                        pParameter.PredictedValue = ((-3.916 + 0.049 * Patient.Height + 0.157 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.202655 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                        }
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = ((-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                        }
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = ((-0.7350 + 0.049 * Patient.Height - 0.025 * PatientAge) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.640225 * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Getts the menor desejada
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Estimates a lung age by solving the matching FEV1 regression for age. With FEV1 = a
            // + b × height + c × age, age = (FEV1 − a − b × height) / c, where the measured FEV1
            // is first passed through ethnicGroupCorrectionELA. Boys under 12 and girls under 11
            // have no branch, so MeasuredValue is not recomputed for them.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // The age slope 0.0636 is positive, so the quotient is used as is, and
                        // Math.Round with 0 digits gives whole years with midpoints to even.
                        // Height 175, age 18, corrected FEV1 4.0: (4.0 + 6.1181 − 9.0825) / 0.0636
                        // ≈ 16.28, which rounds to 16 and is later raised to 18 by the clamp.
                        pParameter.MeasuredValue = Math.Round(((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.1181 - 0.0519 * Patient.Height) / 0.0636), 0);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // The slope −0.0292 is negative, so the quotient by 0.0292 is negated.
                        // Height 175, age 30, FEV1 3.5: 3.5 + 6.5147 − 11.6375 = −1.6228, and
                        // −1.6228 / 0.0292 ≈ −55.58, which negated and rounded gives 56.
                        pParameter.MeasuredValue = Math.Round(-((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.5147 - 0.0665 * Patient.Height) / 0.0292), 0);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // This is the same inversion as for 25 to under 70, since FEV1 uses one
                        // formula for all males from 25.
                        pParameter.MeasuredValue = Math.Round(-((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.5147 - 0.0665 * Patient.Height) / 0.0292), 0);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Height 160, age 15, FEV1 3.2: (3.2 + 3.7622 − 5.616) / 0.0694 ≈ 19.40,
                        // which rounds to 19.
                        pParameter.MeasuredValue = Math.Round(((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 3.7622 - 0.0351 * Patient.Height) / 0.0694), 0);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Height 165, age 40, FEV1 2.5: 2.5 + 1.821 − 5.478 = −1.157, and −1.157 /
                        // 0.019 ≈ −60.89, which negated and rounded gives 61.
                        pParameter.MeasuredValue = Math.Round(-((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 1.821 - 0.0332 * Patient.Height) / 0.019), 0);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // The FEV1 intercept 2.654 is positive, so it is subtracted here. Height
                        // 160, age 75, FEV1 1.5: (1.5 − 2.654 − 2.288) / 0.0397 ≈ −86.70, which
                        // negated and rounded gives 87.
                        pParameter.MeasuredValue = Math.Round(-((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - 2.654 - 0.0143 * Patient.Height) / 0.0397), 0);
                    }
                    break;
            }
            // The clamp reads MeasuredValue whether or not a branch above wrote it, so a value the
            // caller left in an uncovered band is clamped too. A result of exactly 0 is left as 0,
            // and a negative result becomes the patient's age.
            if (pParameter.MeasuredValue != 0)
            {
                // The lower bound is applied before the upper one, so a patient older than 95 ends
                // at 95 rather than at their own age. For example, age 97 with a computed 80
                // becomes 97, then 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // PredictedValue always becomes the patient's actual age, even when no band matched or
            // the sex was neither case, so it sits beside the lung age held in MeasuredValue.
            pParameter.PredictedValue = PatientAge;
        }
    }
}
