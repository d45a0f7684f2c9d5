/*
 * Computes reference values for spirometry parameters and writes them into the ParameterSpiro
 * object passed to each method: the expected value, the lower limit of normal and, when a
 * measurement exists, a z-score. Every method switches on the patient's sex and then on an age
 * band taken from the truncated age, using either a polynomial in age and height squared or, for
 * ages 6 to 18 (8 to 18 for mid-flow), coefficients read from Wang_table. Each expected value goes
 * through VALNEVIA_ATS_EtnhicCorrection before the limit and z-score are derived. Parameters
 * without equations are handed to the secondary provider, and ELA solves the one-second volume
 * equation backwards to get a lung age.
 */
namespace TordaTix
{
    using System;
    using BradeRio;

    /// <summary>
    /// Each override reads Patient, PatientAge and SecondaryPredictedProvider, which are inherited
    /// from BasePredicted, and fills the fields of the ParameterSpiro it is given; nothing is
    /// returned. Inspiratory and vital-capacity parameters reuse the expiratory equations, so a
    /// coefficient change in one method usually has to be copied into its mirror methods.
    /// </summary>
    internal class Nhanes_III_Wang_Mexican_American : BasePredicted
    {
        /// <summary>
        /// Passes the patient, the reference date and the fallback provider on to the base class
        /// with a fixed true flag. The provider may be null; every delegating method below uses ?.
        /// and then leaves the parameter unchanged.
        /// </summary>
        internal Nhanes_III_Wang_Mexican_American(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) 
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }

        /// <summary>
        /// Volume equations in five bands for males (under 6, 6 to 18, 19, 20 and over) and three
        /// for females (under 6, 6 to 18, 19 and over). FIVC, EVC, IVC and VC repeat these lines
        /// exactly, and FEV6 and FEV3 start from them.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // The switch has no default, so any Gender value other than Male or Female leaves all
            // fields of pParameter as they were on entry.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // Bands use the age truncated to an int, so 5.9 still counts as under 6.
                    // Inside the formulas the linear age term uses the fractional PatientAge while
                    // the squared term uses the truncated age, so age 5.9 enters as 5.9 and as 25.
                    if ((int)PatientAge < 6)
                    {
                        // Worked case, age 5 and height 110: −0.7571 − 0.476 + 0.1655 + 0.00017823
                        // × 12100 (2.1566) gives about 1.089 before the ethnic correction.
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        // The correction receives the whole parameter, so the raw value has to be
                        // stored in PredictedValue before the call. Its return value then replaces
                        // that raw value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The limit repeats the raw equation with a smaller height-squared
                        // coefficient (0.0001367 instead of 0.00017823). The corrected prediction
                        // is not used, so the limit does not pass through the ethnic correction.
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.0001367 * Math.Pow(Patient.Height, 2));
                        // A z-score is written only for a positive measurement. With zero or a
                        // negative value, zScoreValue keeps whatever it held before, so callers
                        // must not rely on it being reset.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is the standard deviation implied by the limit:
                            // (0.00017823 − 0.0001367) / 1.645 = 2.5246e-05, times height squared.
                            // Here 1.645 is the one-sided 5% point of the standard normal. At
                            // height 110 that SD is about 0.3055, so a measurement 0.3055 below
                            // the prediction scores −1.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.5246200607902735e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        // Table model: ALFA and BETA are looked up with the parameter, patient and
                        // age. The result is 2.718 raised to ALFA + BETA × ln(height / 100), which
                        // grows as a power of height close to BETA. Height 150 enters the log as
                        // ln 1.5.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.18095 is 1.645 × 0.11, the same SD used in the z-score below. In this
                        // band the limit is measured down from the prediction after the
                        // correction, unlike the formula bands.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // In the table bands the SD is a fixed 0.11 that does not depend on
                            // height, so a shortfall of 0.22 always gives z = −2.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        // Because the band test uses the truncated age, "over 18 and under 20"
                        // holds only for age 19. The expected value is the same polynomial as the
                        // under-6 band; only the limit coefficient (0.00014947) and the SD differ.
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 1.7483e-05 is (0.00017823 − 0.00014947) / 1.645, matching the limit
                            // coefficient used in this band.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // Adult male equation, with both age terms negative. Worked case, age 40
                        // and height 175: 0.2376 − 0.3564 − 0.2912 + 5.4583 gives about 5.048
                        // before correction.
                        pParameter.PredictedValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Same SD coefficient as the age-19 band, because both bands use the
                            // 0.00014947 limit coefficient.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    break;
                // Females have no separate age-19 band: every truncated age from 19 up falls
                // through to the adult equation.
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        // The female under-6 equation has only a linear age term. The limit on the
                        // next lines swaps 0.00014246 for 0.0001157, which gives the SD divisor
                        // (0.00014246 − 0.0001157) / 1.645 = 1.6267e-05.
                        pParameter.PredictedValue = -1.2507 + (0.07501 * PatientAge) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.2507 + (0.07501 * PatientAge) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        // Same table model as for males. Wang_table receives the patient, so the
                        // sex-specific coefficients come from the lookup rather than from this
                        // branch.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.1883525 is 1.645 × 0.1145, while the z-score below divides by 0.1144,
                        // so the two values are not derived from exactly the same SD.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1144;
                        }
                    }
                    else
                    {
                        // Female adult equation. Worked case, age 50 and height 160: 0.121 +
                        // 0.1535 − 0.5925 + 3.6470 gives about 3.329 before correction.
                        pParameter.PredictedValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 1.6267e-05 × height squared is the adult female SD. At height 160 it
                            // is about 0.416.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// One-second volume equations, with the same band layout as FVC. FIV1 repeats them almost
        /// line for line, and ELA solves the adult equations backwards, so coefficient edits here
        /// affect lung age too.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        // The under-6 male equation keeps a positive age-squared term, as in FVC,
                        // with height coefficient 0.00015104 for the prediction and 0.0001267 for
                        // the limit.
                        pParameter.PredictedValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.00015104 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.0001267 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 1.4796e-05 is (0.00015104 − 0.0001267) / 1.645. The same divisor is
                            // reused in every male formula band of this method.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.4796352583586627e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.1867075 is 1.645 × 0.1135, the same SD the z-score below divides by.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1867075;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1135;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        // At age 19 the expected value, the limit and the SD are all the same as
                        // in the under-6 band.
                        pParameter.PredictedValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.00015104 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.0001267 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.4796352583586627e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // Adult male FEV1 is linear in age with no squared term. Worked case, age
                        // 40 and height 175: 0.6306 − 1.1712 + 4.6256 gives about 4.085. ELA
                        // inverts exactly these three coefficients to turn a measured value into
                        // an age.
                        pParameter.PredictedValue = 0.6306 - (0.02928 * PatientAge) + (0.00015104 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.6306 - (0.02928 * PatientAge) + (0.0001267 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.4796352583586627e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        // Female under-6 FEV1. The prediction and limit differ only in the height
                        // coefficient (0.00012154 vs 0.0000989), giving the SD divisor 1.3763e-05.
                        pParameter.PredictedValue = -0.9641 + (0.0649 * PatientAge) + (0.00012154 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.9641 + (0.0649 * PatientAge) + (0.00009890 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.3762917933130699e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.1890105 is 1.645 × 0.1149, while the z-score divides by 0.1148.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1890105;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1148;
                        }
                    }
                    else
                    {
                        // Adult female FEV1 is quadratic in age. ELA solves this same quadratic
                        // for age, so its constants 0.4529, 0.01178, 0.000113 and 0.00012154 must
                        // stay in step with the ones used there.
                        pParameter.PredictedValue = 0.4529 - (0.01178 * PatientAge) - (0.000113 * Math.Pow((int)PatientAge, 2)) + (0.00012154 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.4529 - (0.01178 * PatientAge) - (0.000113 * Math.Pow((int)PatientAge, 2)) + (0.00009890 * Math.Pow(Patient.Height, 2));
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 1.3763e-05 is (0.00012154 − 0.0000989) / 1.645, shared by both
                            // female formula bands.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.3762917933130699e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Peak flow has no table band. Males split once at truncated age 20 and females at 18, so
        /// each sex uses just two polynomials. PIF mirrors these lines, and PEF60 and PIF60 scale
        /// them by 60.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 20)
                    {
                        // One male equation covers every age under 20. Worked case, age 10 and
                        // height 140: −0.9537 − 1.9602 + 1.4497 + 5.9276 gives about 4.463 before
                        // correction.
                        pParameter.PredictedValue = -0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.1125e-05 is (0.00030243 − 0.00021833) / 1.645, the same in both
                            // male bands.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // Adult male peak flow rises with age through +0.0658 × age and falls
                        // through −0.001195 × age², so the curve peaks near age 27.5.
                        pParameter.PredictedValue = 0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    // The female split is at 18, not 20: a truncated age of 18 already uses the
                    // adult equation below.
                    if ((int)PatientAge < 18)
                    {
                        // The large positive age coefficient (0.47495) and the negative square
                        // (−0.013193) make this child equation climb steeply with age and level
                        // off near age 18.
                        pParameter.PredictedValue = -3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 4.6152e-05 is (0.00022203 − 0.00014611) / 1.645, shared with the
                            // adult female band.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // Female adult peak flow. Worked case, age 30 and height 160: 0.2401 +
                        // 1.8522 − 0.9207 + 5.6840 gives about 6.856 before correction.
                        pParameter.PredictedValue = 0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// No own equations: both sexes are passed to the secondary provider, which then writes the
        /// fields. If the provider is null, or the gender is neither value, pParameter is left
        /// untouched.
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
        /// Mid-flow equations. The table band here starts at age 8 instead of 6, so males have
        /// bands under 8, 8 to 18, 19 and 20 and over, and females have under 8, 8 to 18 and 19 and
        /// over.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 8)
                    {
                        // The under-8 male prediction uses 0.0001447 for height squared, while the
                        // age-19 and adult bands use 0.00014473. The SD divisors differ to match.
                        pParameter.PredictedValue = -1.3592 + (0.10529 * PatientAge) + (0.0001447 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.3592 + (0.10529 * PatientAge) + (0.00009020 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 3.3131e-05 is (0.0001447 − 0.0000902) / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (3.3130699088145896e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 8 && (int)PatientAge <= 18)
                    {
                        // Same table formula as the volume methods, but reached only from age 8,
                        // so a child of 6 or 7 still uses the polynomial above.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.36848 is 1.645 × 0.224, and the z-score below divides by that 0.224.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.36848000000000003;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2240;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        // At age 19 the equation is linear in age like the under-8 one, with the
                        // 0.00014473 height coefficient.
                        pParameter.PredictedValue = -1.3592 + (0.10529 * PatientAge) + (0.00014473 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.3592 + (0.10529 * PatientAge) + (0.00009020 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 3.3149e-05 is (0.00014473 − 0.0000902) / 1.645, shared with the
                            // adult band.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (3.3148936170212764e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // The adult male mid-flow value drops 0.05018 per year of age. Worked
                        // case, age 40 and height 175: 1.7503 − 2.0072 + 4.4323 gives about 4.175.
                        pParameter.PredictedValue = 1.7503 - (0.05018 * PatientAge) + (0.00014473 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 1.7503 - (0.05018 * PatientAge) + (0.00009020 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (3.3148936170212764e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 8)
                    {
                        // The female under-8 equation is quadratic in age. Its limit uses a much
                        // smaller height coefficient (0.00004594 vs 0.0000961), so the gap widens
                        // quickly with height.
                        pParameter.PredictedValue = -2.1825 + (0.42451 * PatientAge) - (0.012415 * Math.Pow((int)PatientAge, 2)) + (0.00009610 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -2.1825 + (0.42451 * PatientAge) - (0.012415 * Math.Pow((int)PatientAge, 2)) + (0.00004594 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 3.0492e-05 is (0.0000961 − 0.00004594) / 1.645, shared with the
                            // adult female band.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (3.049240121580547e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 8 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // Same limit offset (1.645 × 0.224) as for males, though the z-score below
                        // divides by 0.2244.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.36848000000000003;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2244;
                        }
                    }
                    else
                    {
                        // Female adult mid-flow. Worked case, age 50 and height 160: 1.7456 −
                        // 0.5975 − 0.7275 + 2.4602 gives about 2.881.
                        pParameter.PredictedValue = 1.7456 - (0.01195 * PatientAge) - (0.000291 * Math.Pow((int)PatientAge, 2)) + (0.00009610 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 1.7456 - (0.01195 * PatientAge) - (0.000291 * Math.Pow((int)PatientAge, 2)) + (0.00004594 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (3.049240121580547e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Delegated without checking gender, so unlike the other fallbacks, any gender value
        /// reaches the secondary provider.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// The ratio is expressed in percent. Only ages 6 to 18 use the table; every other age,
        /// children under 6 included, falls into the linear adult equation. FIV1_FIVC and FEV1_VC
        /// repeat this method.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        // The table value is a fraction, so it is multiplied by 100 to match the
                        // percent scale of the adult branch and of the limit offsets.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 10.857 is 1.645 × 6.6 percentage points.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Dividing by 0.066 and then by 100 equals dividing by 6.6, so a ratio
                            // 6.6 points below the prediction scores −1.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                        }
                    }
                    else
                    {
                        // The adult ratio depends on age only, not height. Worked case, age 50:
                        // prediction 90.024 − 10.93 = 79.09 and limit 80.925 − 10.93 = 70.00. The
                        // gap stays 9.099 at every age.
                        pParameter.PredictedValue = 90.024 - (0.2186 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 80.925 - (0.2186 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.5313 is 9.099 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.531306990881459;
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        // Female table ratio, again scaled by 100 into percent.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 10.3635 is 1.645 × 6.3, while the z-score divides by 0.0632 / 100, which
                        // is 6.32 points.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.0632 / 100;
                        }
                    }
                    else
                    {
                        // Female adult ratio. The prediction and limit keep a constant gap of
                        // 9.316 points, e.g. at age 40 they are 83.37 and 74.05.
                        pParameter.PredictedValue = 92.36 - (0.2248 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 83.044 - (0.2248 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.6632 is 9.316 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.663221884498481;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// In the under-6 and 6-to-18 bands, six-second volume uses exactly the FVC equations and
        /// offsets. From age 19 (male) or 19 up (female) it has its own coefficients.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        // Identical to the FVC under-6 male lines, including the SD divisor.
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.0001367 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.5246200607902735e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        // The age-19 male FEV6 equation has its own constants (−0.6646, −0.1127,
                        // 0.007306) and height coefficient 0.0001784.
                        pParameter.PredictedValue = -0.6646 - (0.1127 * PatientAge) + (0.007306 * Math.Pow((int)PatientAge, 2)) + (0.0001784 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.6646 - (0.1127 * PatientAge) + (0.007306 * Math.Pow((int)PatientAge, 2)) + (0.00015029 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 1.7088e-05 is (0.0001784 − 0.00015029) / 1.645, shared with the
                            // adult band.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7088145896656535e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // Adult male FEV6 is linear in age. Worked case, age 40 and height 175:
                        // 0.5757 − 1.144 + 5.4635 gives about 4.895.
                        pParameter.PredictedValue = 0.5757 - (0.0286 * PatientAge) + (0.0001784 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.5757 - (0.0286 * PatientAge) + (0.00015029 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7088145896656535e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        // The female under-6 prediction uses FEV6 constants (−1.241, 0.07625,
                        // 0.00014106), but the limit on the next line repeats the FVC female
                        // under-6 equation, and so does the z-score divisor.
                        pParameter.PredictedValue = -1.241 + (0.07625 * PatientAge) + (0.00014106 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.2507 + (0.07501 * PatientAge) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Divisor copied from the FVC female bands rather than derived from
                            // this method's own prediction coefficient.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1144;
                        }
                    }
                    else
                    {
                        // Female adult FEV6. The limit swaps 0.00014106 for 0.0001148, giving the
                        // SD divisor 1.5964e-05.
                        pParameter.PredictedValue = 0.2033 + (0.0002 * PatientAge) - (0.000232 * Math.Pow((int)PatientAge, 2)) + (0.00014106 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2033 + (0.0002 * PatientAge) - (0.000232 * Math.Pow((int)PatientAge, 2)) + (0.0001148 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 1.5964e-05 is (0.00014106 − 0.0001148) / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.596352583586626e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// The three-second volume is taken as 0.95 times the matching FVC expression in every
        /// band, for both the prediction and the formula-band limits.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        // Worked case: the FVC example at age 5 and height 110 (1.089) gives 1.035
                        // here.
                        pParameter.PredictedValue = (-0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2))) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // The limit is scaled by 0.95 as well, so the gap between prediction and
                        // limit shrinks by 5% compared with FVC.
                        pParameter.LlnValue = (-0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.0001367 * Math.Pow(Patient.Height, 2))) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The difference is multiplied by 1.05 and then divided by the
                            // unscaled FVC SD.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (2.5246200607902735e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = (Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)))) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // In the table band the 0.95 factor is applied before correction, but the
                        // offset is the unscaled FVC offset 0.18095.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Same fixed SD 0.11 as the FVC table band, with no 1.05 factor.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2))) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (-0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2))) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // At age 19 the difference is multiplied by 1.05 before the FVC SD,
                            // as in the other male formula bands.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2))) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2))) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Adult male: difference × 1.05 over the FVC adult SD.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = (-1.2507 + (0.07501 * PatientAge) + (0.00014246 * Math.Pow(Patient.Height, 2))) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (-1.2507 + (0.07501 * PatientAge) + (0.0001157 * Math.Pow(Patient.Height, 2))) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = (Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)))) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.188188 is 1.645 × 0.1144, the SD the z-score below divides by.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.188188;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1144;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.00014246 * Math.Pow(Patient.Height, 2))) * 0.95;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.0001157 * Math.Pow(Patient.Height, 2))) * 0.95;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Female adult three-second z-score: difference × 1.05 over the FVC
                            // female SD.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Same percent layout as FEV1_FVC: the table for ages 6 to 18, and a linear adult equation
        /// for all other ages, including under 6.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Dividing by 0.066 and then by 100 gives a divisor of 6.6 points, the
                            // SD behind the 10.857 offset.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                        }
                    }
                    else
                    {
                        // The male adult FEV1/FEV6 prediction and limit are 8.578 points apart at
                        // every age, e.g. 83.25 and 74.67 at age 40.
                        pParameter.PredictedValue = 89.388 - (0.1534 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 80.810 - (0.1534 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.2146 is 8.578 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.214589665653495;
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 0.0630 / 100 gives 6.30 points, which matches the 10.3635 offset
                            // (1.645 × 6.3).
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.0630 / 100;
                        }
                    }
                    else
                    {
                        // Female adult FEV1/FEV6: prediction and limit 8.63 points apart, e.g.
                        // 83.31 and 74.68 at age 50.
                        pParameter.PredictedValue = 91.664 - (0.167 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 83.034 - (0.167 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.2462 is 8.63 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.246200607902736;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Delegated to the secondary provider for both sexes; a null provider or an unlisted
        /// gender leaves the fields as they were.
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
        /// Delegated in the same way as FEF25, with no equations of its own.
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
        /// Inspiratory vital capacity reuses the FVC equations, limits and SDs line for line, so
        /// any FVC coefficient change has to be repeated here.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.0001367 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.5246200607902735e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -1.2507 + (0.07501 * PatientAge) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.2507 + (0.07501 * PatientAge) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1144;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Mirrors FEV1 in every band except the male table band, whose limit offset differs.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.00015104 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.0001267 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.4796352583586627e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.185885 is 1.645 × 0.113, while the z-score below divides by 0.1135 as
                        // in FEV1.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.185885;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1135;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.00015104 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.8218 - (0.04248 * PatientAge) + (0.004291 * Math.Pow((int)PatientAge, 2)) + (0.0001267 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.4796352583586627e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.6306 - (0.02928 * PatientAge) + (0.00015104 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.6306 - (0.02928 * PatientAge) + (0.0001267 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.4796352583586627e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.9641 + (0.0649 * PatientAge) + (0.00012154 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.9641 + (0.0649 * PatientAge) + (0.00009890 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.3762917933130699e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1890105;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1148;
                        }
                    }
                    else
                    {
                        // Same adult female quadratic as FEV1. ELA reads only FEV1's measured
                        // value, so this method does not feed lung age.
                        pParameter.PredictedValue = 0.4529 - (0.01178 * PatientAge) - (0.000113 * Math.Pow((int)PatientAge, 2)) + (0.00012154 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.4529 - (0.01178 * PatientAge) - (0.000113 * Math.Pow((int)PatientAge, 2)) + (0.00009890 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.3762917933130699e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Percent ratio identical to FEV1_FVC in every branch, except that the female table
        /// z-score divides by 6.30 instead of 6.32.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 90.024 - (0.2186 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 80.925 - (0.2186 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.531306990881459;
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 0.0630 / 100 makes the divisor 6.30 points.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.0630 / 100;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 92.36 - (0.2248 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 83.044 - (0.2248 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.663221884498481;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Inspiratory peak flow reuses the PEF equations line for line, including the male split
        /// at 20 and the female split at 18.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 18)
                    {
                        pParameter.PredictedValue = -3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same percent equations and SDs as FEV1_FVC.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 90.024 - (0.2186 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 80.925 - (0.2186 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.531306990881459;
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.0630 / 100;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 92.36 - (0.2248 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 83.044 - (0.2248 * PatientAge);
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.663221884498481;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// A fixed 95 is used for both sexes with no age or height dependence.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    pParameter.PredictedValue = 95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The limit stays at 95 even if the correction changed the prediction, and no
                    // z-score is computed, so zScoreValue keeps its prior value.
                    pParameter.LlnValue = 95;
                    break;
                case GenderCode.Female:
                    pParameter.PredictedValue = 95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = 95;
                    break;
            }
        }

        /// <summary>
        /// Uses the FVC equations unchanged in every band.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.0001367 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.5246200607902735e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -1.2507 + (0.07501 * PatientAge) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.2507 + (0.07501 * PatientAge) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1144;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Same FVC-based equations as EVC and VC.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.0001367 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.5246200607902735e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -1.2507 + (0.07501 * PatientAge) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.2507 + (0.07501 * PatientAge) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1144;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Only an expected value is set here. LlnValue and zScoreValue are never written, so they
        /// keep whatever the caller left in them. Each band adds a height- or age-based adjustment
        /// to the FVC-style base value.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        // The under-6 male base is the FVC polynomial minus (H^3.298 / 7974482 −
                        // H^3.099 / 6172840). At height 120 that bracket is about 0.902 − 0.450 =
                        // 0.452, which is subtracted.
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2)) - ((Math.Pow(Patient.Height, 3.298) / 7974482) - (Math.Pow(Patient.Height, 3.099) / 6172840));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 12)
                    {
                        // For ages 6 to 12 the table base gets the same height-power subtraction
                        // as the under-6 band.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) - ((Math.Pow(Patient.Height, 3.298) / 7974482) - (Math.Pow(Patient.Height, 3.099) / 6172840));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge > 12 && (int)PatientAge <= 18)
                    {
                        // From 13 to 18 the adjustment switches to + 2.45 − 0.0256 × height +
                        // 0.0117 × age. At height 165 and age 15 that is 2.45 − 4.224 + 0.1755 =
                        // −1.60.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) + 2.45 - (0.0256 * Patient.Height) + (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        // At age 19 the FVC polynomial gets the same linear adjustment as the teen
                        // band.
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2)) + 2.45 - (0.0256 * Patient.Height) + (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Adult male. Worked case, age 40 and height 175: the FVC part is 5.048
                        // and the adjustment is 2.45 − 4.48 + 0.468 = −1.562, so the prediction is
                        // about 3.486 before correction.
                        pParameter.PredictedValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2)) + 2.45 - (0.0256 * Patient.Height) + (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        // Female under-6: the FVC equation plus 1.373 − 0.01494 × height. At
                        // height 110 the adjustment is about −0.27.
                        pParameter.PredictedValue = -1.2507 + (0.07501 * PatientAge) + (0.00014246 * Math.Pow(Patient.Height, 2)) + 1.373 - (0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 11)
                    {
                        // Female table band for ages 6 to 11, one year shorter than the male
                        // 6-to-12 band, with the same height-power subtraction.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) - ((Math.Pow(Patient.Height, 3.298) / 7974482) - (Math.Pow(Patient.Height, 3.099) / 6172840));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge > 11 && (int)PatientAge <= 18)
                    {
                        // From 12 to 18 the female adjustment is + 0.761 − 0.01632 × height +
                        // 0.017 × age.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0))) + 0.761 - (0.01632 * Patient.Height) + (0.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // Adult female: FVC equation plus the same linear adjustment. At height
                        // 160 and age 50 it is 0.761 − 2.611 + 0.85 = −1.0, giving about 2.33.
                        pParameter.PredictedValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.00014246 * Math.Pow(Patient.Height, 2)) + 0.761 - (0.01632 * Patient.Height) + (0.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }

                    break;
            }
        }

        /// <summary>
        /// Vital capacity reuses the FVC equations and SDs line for line.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.0001367 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.5246200607902735e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -0.7571 - (0.0952 * PatientAge) + (0.006619 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00017823 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.2376 - (0.00891 * PatientAge) - (0.000182 * Math.Pow((int)PatientAge, 2)) + (0.00014947 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.7483282674772036e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 6)
                    {
                        pParameter.PredictedValue = -1.2507 + (0.07501 * PatientAge) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = -1.2507 + (0.07501 * PatientAge) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100.0)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1144;
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.00014246 * Math.Pow(Patient.Height, 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0.121 + (0.00307 * PatientAge) - (0.000237 * Math.Pow((int)PatientAge, 2)) + (0.0001157 * Math.Pow(Patient.Height, 2));
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.6267477203647415e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Both sexes are delegated; a null provider or an unlisted gender writes nothing.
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
        /// Delegated like ERV, with no local equation.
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
        /// Uses the PEF equations multiplied by 60, for both the prediction and the limit. The
        /// split ages stay at 20 for males and 18 for females.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 20)
                    {
                        // Worked case, male age 10 and height 140: the PEF value of 4.463 becomes
                        // about 267.8.
                        pParameter.PredictedValue = (-0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (-0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The difference is divided by 60 before the PEF SD, as for females.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 18)
                    {
                        pParameter.PredictedValue = (-3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (-3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // For females the difference is divided by 60 before the unscaled
                            // SD is applied.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Same ×60 equations as PEF60, and the same z-score: the difference divided by 60
        /// before the per-second SD.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if ((int)PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (-0.9537 - (0.19602 * PatientAge) + (0.014497 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00030243 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (0.087 + (0.0658 * PatientAge) - (0.001195 * Math.Pow((int)PatientAge, 2)) + (0.00021833 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The male adult z-score divides the difference by 60, like the male
                            // adult branch of PEF60.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (5.112462006079027e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
                case GenderCode.Female:
                    if ((int)PatientAge < 18)
                    {
                        pParameter.PredictedValue = (-3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (-3.2549 + (0.47495 * PatientAge) - (0.013193 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00022203 * Math.Pow(Patient.Height, 2))) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = (0.2401 + (0.06174 * PatientAge) - (0.001023 * Math.Pow((int)PatientAge, 2)) + (0.00014611 * Math.Pow(Patient.Height, 2))) * 60;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 / (4.615197568389058e-05 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Lung age: the adult FEV1 equation is solved for age using the corrected measured FEV1.
        /// The result goes into MeasuredValue, and the patient's truncated age goes into
        /// PredictedValue. The age test uses the fractional age, and below 25 MeasuredValue is left
        /// as it came in.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 25)
                    {
                        // Male: age = (0.00015104 × H² + 0.6306 − FEV1c) / 0.02928. Worked case,
                        // height 170 and corrected FEV1 3.5: 4.9956 − 3.5 = 1.4956, divided by
                        // 0.02928 gives 51.08, rounded to 51. A very large FEV1 can give a
                        // negative age, which the clamp below raises.
                        pParameter.MeasuredValue = Math.Round((0.00015104 * Math.Pow(Patient.Height, 2) + 0.6306 - VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient)) / 0.02928);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 25)
                    {
                        // Female: takes the minus root of −0.000113·a² − 0.01178·a + (0.4529 +
                        // 0.00012154·H² − FEV1c) = 0. Worked case, height 160 and FEV1c 2.8: the
                        // constant is 0.7643, the radicand 0.000484, the root 0.0220, and (0.01178
                        // − 0.0220) / −0.000226 gives 45.2, rounded to 45. A negative radicand
                        // makes Math.Sqrt return NaN.
                        pParameter.MeasuredValue = Math.Round((0.01178 - Math.Sqrt(Math.Pow(0.01178, 2) - (-0.000452 * (-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.4529 + (0.00012154 * Math.Pow(Patient.Height, 2)))))) / -0.000226);
                    }
                    break;
            }

            // Zero means nothing was computed, so no clamping is done. NaN also passes this test,
            // and since comparisons with NaN are false, it goes through both clamps unchanged.
            if (pParameter.MeasuredValue != 0)
            {
                // The lung age is never reported below the truncated real age: a computed 51 for a
                // 60-year-old becomes 60.
                pParameter.MeasuredValue = pParameter.MeasuredValue < (int)PatientAge ? (int)PatientAge : pParameter.MeasuredValue;
                // This upper cap runs after the lower clamp, so a patient older than 95 is still
                // reported as 95, below their real age.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }

            // The truncated real age is stored as the reference value for comparison with the
            // computed lung age. It is set on every call, even when no lung age was computed.
            pParameter.PredictedValue = (int)PatientAge;
        }
    }
}
