/*
 * Computes predicted spirometry values for one patient and writes them into the ParameterSpiro
 * passed in. Each formula method picks a formula by Patient.Gender and an age band of PatientAge,
 * both from the base class, and stores the raw result in PredictedValue. It then overwrites that
 * with what VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection returns, so the correction always
 * receives the parameter already holding the raw value. Younger patients mostly get power laws of
 * Height/100 or fixed ratios, and older patients get polynomials in age and height or weight. A
 * few measurements go to the secondary provider, and ELA works the other way, turning a measured
 * FEV1 into an age.
 */
using BradeRio;
using System;

namespace TordaTix
{
    /// <summary>
    /// Many methods share formulas: FEV6, FIVC and FVC are identical, as are FEF50 and FEF2575, and
    /// FEV1_FVC, FEV1_FEV6, FIV1_FIVC and FEV1_VC. Changing one of these without the others makes
    /// them drift apart. In every gender switch, codes other than Male and Female match no case, so
    /// PredictedValue is left as it was.
    /// </summary>
    internal class Hedenstrom_Solymar : BasePredicted
    {
        /// <summary>
        /// Hands the patient, the optional reference date and the secondary provider to
        /// BasePredicted together with true. The secondary provider may be null, because each call
        /// that forwards to it uses ?., and a null provider then leaves the parameter untouched.
        /// </summary>
        public Hedenstrom_Solymar(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        { }

        /// <summary>
        /// For ages up to 17, FVC is a power law in Height/100; above that it is a quadratic in age
        /// plus a linear height term. The same coefficients appear again in FEV6 and FIVC, and the
        /// youth ones again in EVC, IVC, VC and inside IC.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // The test is inclusive, so age 17 still takes the power law and anything
                    // above 17 takes the adult polynomial.
                    if (PatientAge <= 17)
                    {
                        // Since b/ln 10 times ln x equals b times log10 x, this is 10^0.008 times
                        // (Height/100)^2.695. For a base of 1.5 that is about 1.019 × 2.98 ≈ 3.04.
                        // A zero base makes the logarithm negative infinity and the result 0; a
                        // negative base gives NaN.
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695/ Math.Log(10)) * Math.Log(Patient.Height / 100));
                        // The raw value has to be in pParameter before this call, because the call
                        // gets the parameter and its return replaces PredictedValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: 1.868 + 13.392 − 8.44 − 1.128 ≈ 5.69. The
                        // negative squared-age term makes the value peak and then fall with age.
                        pParameter.PredictedValue = 0.0467 * PatientAge + 0.0744 * Patient.Height - 8.44 - 0.000705 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        // This is 10^−0.052 × (Height/100)^2.857; for a base of 1.5 that is about
                        // 0.887 × 3.18 ≈ 2.83.
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 165: −0.1888 − 0.572 + 8.9925 − 4.205 ≈ 4.03.
                        pParameter.PredictedValue = -0.000118 * PatientAge * PatientAge - 0.0143 * PatientAge + 0.0545 * Patient.Height - 4.205;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEV1 has the same layout as FVC with its own coefficients. The adult equations here are
        /// the ones ELA solves for age, so changing them here without changing ELA makes ELA return
        /// ages that no longer match this formula.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // This is 10^−0.053 × (Height/100)^2.71. MVV reuses this youth value
                        // multiplied by 30.
                        pParameter.PredictedValue = Math.Pow(10, -0.053 + (2.71 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // ELA's male branch inverts this quadratic. Its constants 0.00021025,
                        // 0.001624 and 0.000812 are 0.0145², 4 × 0.000406 and 2 × 0.000406.
                        pParameter.PredictedValue = 0.0145 * PatientAge + 0.0509 * Patient.Height - 4.67 - 0.000406 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        // This is 10^−0.114 × (Height/100)^2.942. MVV's female youth branch
                        // multiplies the same value by 30.
                        pParameter.PredictedValue = Math.Pow(10, -0.114 + (2.942 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // This is linear in age with no squared term. For age 40 and height 165:
                        // −1.124 + 4.257 + 0.13 = 3.263. ELA's female branch is this line solved
                        // for age.
                        pParameter.PredictedValue = -0.0281 * PatientAge + 0.0258 * Patient.Height + 0.13;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// The adult formulas here feed PEF60 and PIF60 scaled by 60. The female adult branch uses
        /// Patient.Weight in place of height.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // This is 10^0.236 × (Height/100)^2.592. PIF's male youth branch uses
                        // different constants, 0.21 and 2.525.
                        pParameter.PredictedValue = Math.Pow(10, 0.236 + (2.592 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: 0.676 + 15.93 − 5.8 − 0.5472 ≈ 10.26. PIF
                        // uses the same adult male formula.
                        pParameter.PredictedValue = 0.0169 * PatientAge + 0.0885 * Patient.Height - 5.8 - 0.000342 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.225 + (2.671 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // This depends on Patient.Weight, not Height. For age 40 and weight 60:
                        // −1.9296 + 2.588 + 1.17 + 6.544 ≈ 8.37.
                        pParameter.PredictedValue = -0.001206 * PatientAge * PatientAge + 0.0647 * PatientAge + 0.0195 * Patient.Weight + 6.544;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF75 has the same layout. The male adult squared-age term is positive here, unlike in
        /// FVC or FEV1, and the female adult branch again uses weight.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.251 + (2.762 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: 0.3456 − 2.052 + 3.474 + 0.19 ≈ 1.96.
                        pParameter.PredictedValue = 0.000216 * PatientAge * PatientAge - 0.0513 * PatientAge + 0.0193 * Patient.Height + 0.19;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.26 + (3.066 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // The female adult value here comes from age and weight only, so height
                        // has no effect on it.
                        pParameter.PredictedValue = 0.000768 * PatientAge * PatientAge - 0.1013 * PatientAge + 0.0054 * Patient.Weight + 3.97;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF50 repeats every branch of this method with the same constants.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.089 + (2.482 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: 0.98 + 6.75 − 1.71 − 1.0224 ≈ 5.00.
                        pParameter.PredictedValue = 0.0245 * PatientAge + 0.0375 * Patient.Height - 1.71 - 0.000639 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.055 + (2.815 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // This is quadratic in age plus a weight term; height plays no part in it.
                        pParameter.PredictedValue = 0.000132 * PatientAge * PatientAge - 0.0509 * PatientAge + 0.0337 * Patient.Weight + 4.073;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// FET is not calculated here at all. The call is forwarded regardless of gender, and no
        /// ethnic correction is applied in this class. With no secondary provider the parameter
        /// stays as it was.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Below 18 the ratio is a constant per gender; above that it falls linearly with both age
        /// and height. FEV1_FEV6, FIV1_FIVC and FEV1_VC repeat every branch.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // This constant does not depend on age or height but still goes through
                        // the ethnic correction like every computed value.
                        pParameter.PredictedValue = 86;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: 109.4 − 9.004 − 23.148 ≈ 77.25.
                        pParameter.PredictedValue = 109.4 - 0.2251 * PatientAge - 0.1286 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = 87.9;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 165: −9.484 − 46.3485 + 136.4 ≈ 80.57.
                        pParameter.PredictedValue = -0.2371 * PatientAge - 0.2809 * Patient.Height + 136.4;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// Every branch matches FVC exactly, so a patient gets the same predicted FEV6 and FVC.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.0467 * PatientAge + 0.0744 * Patient.Height - 8.44 - 0.000705 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.000118 * PatientAge * PatientAge - 0.0143 * PatientAge + 0.0545 * Patient.Height - 4.205;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// Both gender cases forward the same call, so the switch only serves to skip forwarding
        /// for any other gender code.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
            }
        }

        /// <summary>
        /// This gives the same values as FEV1_FVC for every branch.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = 86;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 109.4 - 0.2251 * PatientAge - 0.1286 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = 87.9;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.2371 * PatientAge - 0.2809 * Patient.Height + 136.4;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF25 has the same layout with its own constants; the female adult branch again uses
        /// weight.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // This is 10^0.163 × (Height/100)^2.792.
                        pParameter.PredictedValue = Math.Pow(10, 0.163 + (2.792 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: 0.772 + 12.204 − 3.73 − 0.8128 ≈ 8.43.
                        pParameter.PredictedValue = 0.0193 * PatientAge + 0.0678 * Patient.Height - 3.73 - 0.000508 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.173 + (2.79 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and weight 60: −2.0832 + 2.956 + 2.034 + 4.088 ≈ 6.99.
                        pParameter.PredictedValue = -0.001302 * PatientAge * PatientAge + 0.0739 * PatientAge + 0.0339 * Patient.Weight + 4.088;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// This is a branch-for-branch copy of FEF2575.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.089 + (2.482 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.0245 * PatientAge + 0.0375 * Patient.Height - 1.71 - 0.000639 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.055 + (2.815 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.000132 * PatientAge * PatientAge - 0.0509 * PatientAge + 0.0337 * Patient.Weight + 4.073;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// The inspiratory vital capacity here reuses the FVC formulas unchanged.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.0467 * PatientAge + 0.0744 * Patient.Height - 8.44 - 0.000705 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.000118 * PatientAge * PatientAge - 0.0143 * PatientAge + 0.0545 * Patient.Height - 4.205;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// The adult branches equal FEV1's, but the youth power laws use their own constants, so
        /// FIV1 and FEV1 differ only for ages up to 17.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // This is 10^−0.032 × (Height/100)^2.754, against −0.053 and 2.71 in FEV1.
                        pParameter.PredictedValue = Math.Pow(10, -0.032 + (2.754 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.0145 * PatientAge + 0.0509 * Patient.Height - 4.67 - 0.000406 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        // This is 10^−0.101 × (Height/100)^2.977, against −0.114 and 2.942 in
                        // FEV1.
                        pParameter.PredictedValue = Math.Pow(10, -0.101 + (2.977 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.0281 * PatientAge + 0.0258 * Patient.Height + 0.13;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// This gives the same values as FEV1_FVC for every branch.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = 86;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 109.4 - 0.2251 * PatientAge - 0.1286 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = 87.9;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.2371 * PatientAge - 0.2809 * Patient.Height + 136.4;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// This follows PEF except in the male youth branch. The female youth and both adult
        /// branches, including the weight-based female adult formula, are the same as PEF's.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // This is 10^0.21 × (Height/100)^2.525, which differs from PEF's 0.236 and
                        // 2.592.
                        pParameter.PredictedValue = Math.Pow(10, 0.21 + (2.525 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.0169 * PatientAge + 0.0885 * Patient.Height - 5.8 - 0.000342 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.225 + (2.671 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.001206 * PatientAge * PatientAge + 0.0647 * PatientAge + 0.0195 * Patient.Weight + 6.544;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// This is a third copy of the FEV1_FVC ratio formulas.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = 86;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 109.4 - 0.2251 * PatientAge - 0.1286 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = 87.9;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.2371 * PatientAge - 0.2809 * Patient.Height + 136.4;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// This forwards like FEV3 and does nothing for gender codes other than Male and Female.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// The male branches are the same as VC and IVC. The adult male coefficients (0.0471,
        /// 0.0752, −8.56, −0.000686) are not FVC's. For females there are three bands instead of
        /// two.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: 1.884 + 13.536 − 8.56 − 1.0976 ≈ 5.76.
                        pParameter.PredictedValue = 0.0471 * PatientAge + 0.0752 * Patient.Height - 8.56 - 0.000686 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if (PatientAge < 70)
                    {
                        pParameter.PredictedValue = -3.1947 + 0.0444 * Patient.Height - 0.0169 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.000145 * PatientAge * PatientAge - 0.0119 * PatientAge + 0.0552 * Patient.Height - 4.329;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// This has the same branches as VC. Unlike EVC, it has no separate female band below 70.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.0471 * PatientAge + 0.0752 * Patient.Height - 8.56 - 0.000686 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // This is the female adult quadratic also used by VC and, with an added
                        // term, by IC.
                        pParameter.PredictedValue = -0.000145 * PatientAge * PatientAge - 0.0119 * PatientAge + 0.0552 * Patient.Height - 4.329;

                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// IC splits ages into three bands: up to 10, 11 to 17, and older. Each band takes the
        /// VC-style value for that age and adds or subtracts an adjustment in height and sometimes
        /// age.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 10)
                    {
                        // This is the male youth VC power law minus the difference of two height
                        // powers. The divisors are kept exactly as written, because the small
                        // differences between large powers are sensitive to them.
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695 / Math.Log(10)) * Math.Log(Patient.Height / 100)) - (Math.Pow(Patient.Height, 3.298) / 7974482 - Math.Pow(Patient.Height, 3.099) / 6172840);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if (PatientAge <= 17)
                    {
                        // The youth VC power law plus 2.45 − 0.0256 × Height + 0.0117 × age. The
                        // adult branch adds the same adjustment.
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695 / Math.Log(10)) * Math.Log(Patient.Height / 100)) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // This is the adult male VC polynomial with the 11–17 adjustment added.
                        // For age 40 and height 180: VC ≈ 5.762, adjustment 2.45 − 4.608 + 0.468 =
                        // −1.69, so IC ≈ 4.07.
                        pParameter.PredictedValue = 0.0471 * PatientAge + 0.0752 * Patient.Height - 8.56 - 0.000686 * PatientAge * PatientAge + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 10)
                    {
                        // For girls up to 10 the adjustment is 1.373 − 0.01494 × Height, with no
                        // age term.
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100)) + 1.373 - 0.01494 * Patient.Height;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100)) + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // This is the female adult VC quadratic plus the 11–17 female adjustment
                        // 0.761 − 0.01632 × Height + 0.017 × age.
                        pParameter.PredictedValue = -0.000145 * PatientAge * PatientAge - 0.0119 * PatientAge + 0.0552 * Patient.Height - 4.329 + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// VC uses the same formulas as IVC and as the male branches of EVC.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.008 + (2.695 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = 0.0471 * PatientAge + 0.0752 * Patient.Height - 8.56 - 0.000686 * PatientAge * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.052 + (2.857 / Math.Log(10)) * Math.Log(Patient.Height / 100));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = -0.000145 * PatientAge * PatientAge - 0.0119 * PatientAge + 0.0552 * Patient.Height - 4.329;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// ERV is only forwarded to the secondary provider. Other gender codes, or a null provider,
        /// leave it unchanged.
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
        /// For ages up to 17 this is the FEV1 youth power law times 30. Adults use a separate
        /// linear formula in age and height.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.053 + (2.71 / Math.Log(10)) * Math.Log(Patient.Height / 100)) * 30;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180: −30.516 + 279.432 − 102.5 ≈ 146.4.
                        pParameter.PredictedValue = -0.7629 * PatientAge + 1.5524 * Patient.Height - 102.5;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, -0.114 + (2.942 / Math.Log(10)) * Math.Log(Patient.Height / 100)) * 30;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 165: −31.224 + 134.046 + 2.55 ≈ 105.4.
                        pParameter.PredictedValue = -0.7806 * PatientAge + 0.8124 * Patient.Height + 2.55;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// Each branch is the matching PEF formula multiplied by 60 before the ethnic correction
        /// runs. The correction therefore sees the scaled value.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.236 + (2.592 / Math.Log(10)) * Math.Log(Patient.Height / 100)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For age 40 and height 180 the PEF value ≈ 10.26 becomes ≈ 615.5.
                        pParameter.PredictedValue = (0.0169 * PatientAge + 0.0885 * Patient.Height - 5.8 - 0.000342 * PatientAge * PatientAge) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.225 + (2.671 / Math.Log(10)) * Math.Log(Patient.Height / 100)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = (-0.001206 * PatientAge * PatientAge + 0.0647 * PatientAge + 0.0195 * Patient.Weight + 6.544) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// This is PIF scaled by 60. The male youth constants 0.210 and 2.525 come from PIF, not
        /// PEF.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.210 + (2.525 / Math.Log(10)) * Math.Log(Patient.Height / 100)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.0169 * PatientAge + 0.0885 * Patient.Height - 5.8 - 0.000342 * PatientAge * PatientAge) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(10, 0.225 + (2.671 / Math.Log(10)) * Math.Log(Patient.Height / 100)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        pParameter.PredictedValue = (-0.001206 * PatientAge * PatientAge + 0.0647 * PatientAge + 0.0195 * Patient.Weight + 6.544) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        /// <summary>
        /// ELA writes an age into MeasuredValue by solving the adult FEV1 equation for age at the
        /// given measured FEV1 and the patient's height. It only does so for patients aged 25 to
        /// 99. It then clamps that age and sets PredictedValue to the actual age.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 25 && PatientAge <= 99)
                    {
                        // This takes the larger root of 0.000406A² − 0.0145A + (FEV1 − 0.0509H +
                        // 4.67) = 0. Math.Max keeps the square root defined; a negative
                        // discriminant is treated as zero, giving 0.0145/0.000812 ≈ 17.9, which
                        // rounds to 18. For height 180 and FEV1 3.5 the result is (0.0145 +
                        // 0.04267)/0.000812 ≈ 70.4, rounded to 70. Math.Round by default rounds
                        // halves to even.
                        pParameter.MeasuredValue = Math.Round((0.0145 + Math.Sqrt(Math.Max(0.0, 0.00021025 + 0.001624 * (0.0509 * Patient.Height - 4.67 - fev1MeasuredValue)))) / 0.000812, 0);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 25 && PatientAge <= 99)
                    { pParameter.MeasuredValue = Math.Round((0.13 + 0.0258 * Patient.Height - fev1MeasuredValue) / 0.0281, 0); }
                    break;
            }
            // Only a nonzero result is clamped. A zero, whether it was never set for ages outside
            // 25 to 99 or a formula that rounds to 0, is kept as zero.
            if (pParameter.MeasuredValue != 0)
            {
                // The estimated age is raised to at least the real age. In the female example, a
                // patient aged 70 with an estimate of 67 gets 70.
                pParameter.MeasuredValue = (pParameter.MeasuredValue < PatientAge) ? PatientAge : pParameter.MeasuredValue;
                // The cap of 95 comes after the lower bound, so for a patient aged 96 to 99 the
                // result is 95, below the real age.
                pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95 : pParameter.MeasuredValue;
            }
            // PredictedValue holds the chronological age so callers can compare it with the
            // estimated age in MeasuredValue. It is set for every gender and every age, including
            // those where no estimate was made.
            pParameter.PredictedValue = PatientAge;
        }


    }
}
