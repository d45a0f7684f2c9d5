/*
 * Supplies adult spirometry reference values as an override of BasePredicted: each parameter
 * method fills the PredictedValue, LlnValue and zScoreValue of the ParameterSpiro it is given,
 * using linear equations in height and whole-year age. Every computed branch runs the same steps.
 * It evaluates the raw equation, passes it through EthnicGroupCorrection, and scales the
 * lower-limit equation by the same corrected-to-raw ratio. It then derives a z-score only when a
 * positive measurement exists. Ages of 18 or less, ages past the covered range, and parameters
 * with no equation here are handed to SecondaryPredictedProvider, which must be supplied for those
 * cases to produce anything. ELA inverts the FEV1 equation to turn a measured FEV1 into an
 * estimated lung age.
 */
using System;
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Holds no state of its own; every method reads Patient and PatientAge from the base class and
    /// writes its results into the parameter object passed in, so the caller reads the results back
    /// from that same object.
    /// </summary>
    internal class Chile_2014:BasePredicted
    {
        /// <summary>
        /// Forwards everything to the base constructor; predictedReferenceDate and
        /// secondaryPredictedProvider both default to null. With no secondary provider, every
        /// delegated branch below is a no-op and leaves the parameter exactly as it came in.
        /// </summary>
        public Chile_2014(Patient patient, DateTime? predictedReferenceDate= null, BasePredicted secondaryPredictedProvider= null): base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
            
        }
        
        /// <summary>
        /// Fills FVC reference values. The guarded cases are tested in order and the first match
        /// wins, so the young-age guard sits first, the covered range second, and the unguarded
        /// case for the same sex catches every remaining age.
        /// </summary>
        internal override void FVC(BradeRio.ParameterSpiro pParameter)
        {
            // Gender is switched on as an int against int-cast enum constants; a value matching
            // neither Male nor Female falls through every case and leaves the parameter untouched.
            switch ((int)this.Patient.Gender)
            {
                // Ages are compared as whole numbers after the int cast, so everything up to and
                // including 18 goes to the secondary set.
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FVC(pParameter);
                    break;
                // Men aged 19 to 84 inclusive are the only male ages computed here.
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Worked example: Height 175 and age 40 give -5.258 + 11.4625 - 0.988 =
                    // 5.2165.
                    pParameter.PredictedValue = -5.258 + 0.0655 * Patient.Height - 0.0247 * (int)this.PatientAge;

                    // Keeps the raw prediction so the effect of the ethnic correction can be
                    // measured as a ratio afterwards.
                    var predValueCorrection = pParameter.PredictedValue;
                    // The corrected value replaces the raw one; EthnicGroupCorrection receives the
                    // whole parameter, whose PredictedValue at this point is still the raw figure.
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    // Ratio of corrected to raw prediction; it is 1 when the correction leaves the
                    // value unchanged, and it carries the same adjustment over to the lower limit.
                    double coefficient = pParameter.PredictedValue / predValueCorrection;

                    // Same equation as the prediction with a smaller height coefficient. For
                    // Height 175 and age 40 it gives -5.258 + 10.49825 - 0.988 = 4.25225, before
                    // the ratio is applied.
                    pParameter.LlnValue = (-5.258 + 0.05999 * Patient.Height - 0.0247 * (int)this.PatientAge) * coefficient;
                    // A measured value of zero or less means nothing was measured, so any
                    // zScoreValue already on the parameter is left as it was.
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The divisor 0.00551 * Height equals predicted minus LLN before
                        // correction (0.0655 - 0.05999 = 0.00551), that is 1.645 standard
                        // deviations, so multiplying by 1.645 turns the difference into
                        // standard-deviation units. Example: measured 4.5 against 5.2165, divided
                        // by 0.96425, gives -0.743; times 1.645 that is about -1.22. The divisor
                        // is not scaled by the ethnic ratio.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00551 * Patient.Height) * 1.645;
                    }
                    break;
                }
                // Reached only by men whose age passed neither guard above, in practice those
                // older than 84.
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FVC(pParameter);
                    break;
                // Women aged 19 to 94 inclusive use the equations; older women fall to the
                // unguarded case below.
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    // Worked example: Height 160 and age 50 give -1.964 + 6.384 - 0.97 = 3.45.
                    pParameter.PredictedValue = -1.964 + 0.0399 * Patient.Height - 0.0194 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;

                    // For Height 160 and age 50 this gives 2.738, which is 0.712 below the 3.45
                    // prediction before the ratio is applied.
                    pParameter.LlnValue = (-1.964 + 0.03545 * Patient.Height - 0.0194 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // 0.00445 is the gap between the two height coefficients (0.0399 -
                        // 0.03545), so for Height 160 the divisor is 0.712 and a measured 3.0
                        // gives (3.0 - 3.45) / 0.712 * 1.645, about -1.04, when the correction
                        // leaves the prediction unchanged.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00445 * Patient.Height) * 1.645;
                    }
                    break;
                }
                // Catches women whose age passed neither guard, so ages above 94 go to the
                // secondary set.
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Fills FEV1 reference values with the same dispatch and correction steps as FVC, using
        /// the FEV1 coefficients.
        /// </summary>
        internal override void FEV1(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)this.Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Worked example: Height 175 and age 40 give -2.728 + 8.0675 - 1.196 = 4.1435.
                    pParameter.PredictedValue = -2.728 + 0.0461 * Patient.Height - 0.0299 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;

                    // For Height 175 and age 40 this gives 3.3665, which is 0.777 below the
                    // prediction before the ethnic ratio is applied.
                    pParameter.LlnValue = (-2.728 + 0.04166 * Patient.Height - 0.0299 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // 0.00444 equals 0.0461 - 0.04166, so the divisor is again the raw
                        // predicted-to-LLN gap (0.777 at Height 175) and the result is a z-score.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00444 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    // Worked example: Height 160 and age 50 give -0.912 + 4.816 - 1.18 = 2.724.
                    pParameter.PredictedValue = -0.912 + 0.0301 * Patient.Height - 0.0236 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    // For Height 160 and age 50 this gives 2.1512, a gap of 0.5728 from the
                    // prediction.
                    pParameter.LlnValue = (-0.912 + 0.02652 * Patient.Height - 0.0236 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // 0.00358 equals 0.0301 - 0.02652, so for Height 160 the divisor is
                        // 0.5728, the same gap as between the raw prediction and the raw LLN.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00358 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1(pParameter);
                    break;
            }
        }

        /// <summary>
        /// No equation is defined here for PEF; both sexes at any age are answered entirely by the
        /// secondary set, and nothing is set when it is absent.
        /// </summary>
        internal override void PEF(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEF75 is always delegated to the secondary set, whatever the age.
        /// </summary>
        internal override void FEF75(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Fills FEF25-75 reference values; unlike the volume equations, the constant term here is
        /// positive and age has the larger effect.
        /// </summary>
        internal override void FEF2575(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Worked example: Height 175 and age 40 give 1.438 + 4.6025 - 2.016 = 4.0245.
                    pParameter.PredictedValue = 1.438 + 0.0263 * Patient.Height - 0.0504 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;

                    // For Height 175 and age 40 this gives 2.31475, which is 1.70975 below the
                    // prediction before correction.
                    pParameter.LlnValue = (1.438 + 0.01653 * Patient.Height - 0.0504 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // 0.00977 equals 0.0263 - 0.01653; at Height 175 the divisor is 1.70975,
                        // matching the raw predicted-to-LLN gap.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00977 * Patient.Height) * 1.645;
                    }    
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    // Worked example: Height 160 and age 50 give 2.131 + 2.64 - 2.115 = 2.656.
                    pParameter.PredictedValue = 2.131 + 0.0165 * Patient.Height - 0.0423 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    // For Height 160 and age 50 this gives 1.4448, a gap of 1.2112 from the raw
                    // prediction.
                    pParameter.LlnValue = (2.131 + 0.00893 * Patient.Height - 0.0423 * (int)this.PatientAge)*coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // 0.00757 equals 0.0165 - 0.00893, so at Height 160 the divisor is 1.2112.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00757 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FET is delegated for every patient, without any gender check.
        /// </summary>
        internal override void FET(BradeRio.ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Fills FEV1/FVC ratio values; the equations yield a percentage around 70 to 90 for
        /// adults, not a volume.
        /// </summary>
        internal override void FEV1_FVC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Height lowers the ratio here. Worked example: Height 175 and age 40 give
                    // 109.155 - 20.02 - 9.684 = 79.451.
                    pParameter.PredictedValue = 109.155 - 0.1144 * Patient.Height - 0.2421 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    // The LLN uses a steeper negative height coefficient; Height 175 and age 40
                    // give 69.0175, about 10.43 points below the prediction.
                    pParameter.LlnValue = (109.155 - 0.17402 * Patient.Height - 0.2421 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // 0.05962 equals 0.17402 - 0.1144, so at Height 175 the divisor is
                        // 10.4335, the raw predicted-to-LLN gap in percentage points.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05962 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    // Worked example: Height 160 and age 50 give 101.484 - 9.888 - 12.83 = 78.766.
                    pParameter.PredictedValue = 101.484 - 0.0618 * Patient.Height - 0.2566 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    // Height 160 and age 50 give 69.7964 here, 8.9696 below the prediction.
                    pParameter.LlnValue = (101.484 - 0.11786 * Patient.Height - 0.2566 * (int)this.PatientAge)*coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // 0.05606 equals 0.11786 - 0.0618; at Height 160 the divisor is 8.9696.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05606 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV6 reuses the FVC equations and z-score divisors unchanged, so for the same patient it
        /// yields the same numbers as FVC.
        /// </summary>
        internal override void FEV6(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Identical to the male FVC prediction: 5.2165 for Height 175 and age 40.
                    pParameter.PredictedValue = -5.258 + 0.0655 * Patient.Height - 0.0247 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (-5.258 + 0.05999 * Patient.Height - 0.0247 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00551 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    // Identical to the female FVC prediction: 3.45 for Height 160 and age 50.
                    pParameter.PredictedValue = -1.964 + 0.0399 * Patient.Height - 0.0194 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (-1.964 + 0.03545 * Patient.Height - 0.0194 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00445 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV3 is derived from the FVC equations by taking 95 percent of them for both the
        /// prediction and the lower limit.
        /// </summary>
        internal override void FEV3(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Worked example: Height 175 and age 40 give 5.2165 * 0.95, about 4.956.
                    pParameter.PredictedValue = (-5.258 + 0.0655 * Patient.Height - 0.0247 * (int)this.PatientAge) * 0.95;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    // The same 0.95 factor applies before the ethnic ratio, so the raw gap shrinks
                    // to 0.95 * 0.00551 * Height, about 0.916 at Height 175.
                    pParameter.LlnValue = (-5.258 + 0.05999 * Patient.Height - 0.0247 * (int)this.PatientAge) * 0.95 * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The difference is multiplied by 1.05 while the divisor stays at the full
                        // FVC gap; 1.05 is close to 1 / 0.95, which puts the scaled-down
                        // difference back on the FVC scale before it is turned into a z-score.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (0.00551 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    // Worked example: Height 160 and age 50 give 3.45 * 0.95 = 3.2775.
                    pParameter.PredictedValue = (-1.964 + 0.0399 * Patient.Height - 0.0194 * (int)this.PatientAge) * 0.95;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (-1.964 + 0.03545 * Patient.Height - 0.0194 * (int)this.PatientAge) * 0.95 * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // Same 1.05 rescaling as the male branch; at Height 160 the divisor is
                        // 0.712.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 / (0.00445 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV1/FEV6 reuses the FEV1/FVC ratio equations and divisors, so it returns the same
        /// percentages as FEV1_FVC for the same patient.
        /// </summary>
        internal override void FEV1_FEV6(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Same as the male FEV1/FVC prediction: 79.451 for Height 175 and age 40.
                    pParameter.PredictedValue = 109.155 - 0.1144 * Patient.Height - 0.2421 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (109.155 - 0.17402 * Patient.Height - 0.2421 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05962 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    pParameter.PredictedValue = 101.484 - 0.0618 * Patient.Height - 0.2566 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (101.484 - 0.11786 * Patient.Height - 0.2566 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05606 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEF25 always comes from the secondary set.
        /// </summary>
        internal override void FEF25(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEF50 always comes from the secondary set.
        /// </summary>
        internal override void FEF50(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }

        /// <summary>
        /// The inspiratory FIVC takes the expiratory FVC equations and divisors as they stand.
        /// </summary>
        internal override void FIVC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Same figure as male FVC: 5.2165 for Height 175 and age 40.
                    pParameter.PredictedValue = -5.258 + 0.0655 * Patient.Height - 0.0247 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (-5.258 + 0.05999 * Patient.Height - 0.0247 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00551 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    pParameter.PredictedValue = -1.964 + 0.0399 * Patient.Height - 0.0194 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (-1.964 + 0.03545 * Patient.Height - 0.0194 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00445 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIV1 takes the FEV1 equations and divisors as they stand.
        /// </summary>
        internal override void FIV1(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Same figure as male FEV1: 4.1435 for Height 175 and age 40.
                    pParameter.PredictedValue = -2.728 + 0.0461 * Patient.Height - 0.0299 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection; 
                    pParameter.LlnValue = (-2.728 + 0.04166 * Patient.Height - 0.0299 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00444 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Same figure as female FEV1: 2.724 for Height 160 and age 50.
                    pParameter.PredictedValue = -0.912 + 0.0301 * Patient.Height - 0.0236 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (-0.912 + 0.02652 * Patient.Height - 0.0236 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00358 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIV1/FIVC takes the FEV1/FVC ratio equations, so the result is a percentage.
        /// </summary>
        internal override void FIV1_FIVC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Same figure as the male ratio: 79.451 for Height 175 and age 40.
                    pParameter.PredictedValue = 109.155 - 0.1144 * Patient.Height - 0.2421 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (109.155 - 0.17402 * Patient.Height - 0.2421 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05962 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    pParameter.PredictedValue = 101.484 - 0.0618 * Patient.Height - 0.2566 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (101.484 - 0.11786 * Patient.Height - 0.2566 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05606 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PIF is always delegated to the secondary set.
        /// </summary>
        internal override void PIF(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEV1/VC takes the FEV1/FVC ratio equations and divisors for both sexes.
        /// </summary>
        internal override void FEV1_VC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                {
                    // Same figure as the male FEV1/FVC ratio: 79.451 for Height 175 and age 40.
                    pParameter.PredictedValue = 109.155 - 0.1144 * Patient.Height - 0.2421 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (109.155 - 0.17402 * Patient.Height - 0.2421 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05962 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                {
                    pParameter.PredictedValue = 101.484 - 0.0618 * Patient.Height - 0.2566 * (int)this.PatientAge;

                    var predValueCorrection = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    double coefficient = pParameter.PredictedValue / predValueCorrection;
                    
                    pParameter.LlnValue = (101.484 - 0.11786 * Patient.Height - 0.2566 * (int)this.PatientAge) * coefficient;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.05606 * Patient.Height) * 1.645;
                    }
                    break;
                }
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Sets only a fixed predicted FEV3/FVC of 95 in the computed age range; no LLN or z-score
        /// is written there, so those fields keep whatever values they held before.
        /// </summary>
        internal override void FEV3_FVC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                    // 0.95 * 100 is 95, a percentage independent of height and age, in line with
                    // FEV3 being taken as 95 percent of FVC.
                    pParameter.PredictedValue = 0.95*100;
                    // Even the fixed value is passed through the ethnic correction, so the stored
                    // prediction can differ from 95.
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    break;
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)PatientAge <= 18:
                    this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                    pParameter.PredictedValue = 0.95*100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
            }
        }


        /// <summary>
        /// EVC takes the FVC equations. The raw prediction is written before the braces, and the
        /// block below continues the same case section, so the break inside the braces ends it.
        /// </summary>
        internal override void EVC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.EVC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                    // Same figure as male FVC: 5.2165 for Height 175 and age 40.
                    pParameter.PredictedValue = -5.258 + 0.0655 * Patient.Height - 0.0247 * (int)this.PatientAge;
                    {
                        var predValueCorrection = pParameter.PredictedValue;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        double coefficient = pParameter.PredictedValue / predValueCorrection;
                        
                        pParameter.LlnValue = (-5.258 + 0.05999 * Patient.Height - 0.0247 * (int)this.PatientAge) *coefficient;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00551 * Patient.Height) * 1.645;
                        }
                        break;
                    }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.EVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)PatientAge <= 18:
                    SecondaryPredictedProvider?.EVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                    pParameter.PredictedValue = -1.964 + 0.0399 * Patient.Height - 0.0194 * (int)this.PatientAge;
                    {
                        var predValueCorrection = pParameter.PredictedValue;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        double coefficient = pParameter.PredictedValue / predValueCorrection;
                        
                        pParameter.LlnValue = (-1.964 + 0.03545 * Patient.Height - 0.0194 * (int)this.PatientAge) * coefficient;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00445 * Patient.Height) * 1.645;
                        }
                        break;
                    }
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.EVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// IVC takes the FVC equations, with the same layout of the prediction written before a
        /// braced block.
        /// </summary>
        internal override void IVC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.IVC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                    // Men in the guarded range get the FVC equation: 5.2165 for Height 175 and age
                    // 40.
                    pParameter.PredictedValue = -5.258 + 0.0655 * Patient.Height - 0.0247 * (int)this.PatientAge;

                    {
                        var predValueCorrection = pParameter.PredictedValue;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        double coefficient = pParameter.PredictedValue / predValueCorrection;
                        
                        pParameter.LlnValue = (-5.258 + 0.05999 * Patient.Height - 0.0247 * (int)this.PatientAge) *coefficient;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00551 * Patient.Height) * 1.645;
                        }
                        break;
                    }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.IVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)PatientAge <= 18:
                    SecondaryPredictedProvider?.IVC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                    pParameter.PredictedValue = -1.964 + 0.0399 * Patient.Height - 0.0194 * (int)this.PatientAge;

                    {
                        var predValueCorrection = pParameter.PredictedValue;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        double coefficient = pParameter.PredictedValue / predValueCorrection;
                        
                        pParameter.LlnValue = (-1.964 + 0.03545 * Patient.Height - 0.0194 * (int)this.PatientAge) * coefficient;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00445 * Patient.Height) * 1.645;
                        }
                        break;
                    }
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.IVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// IC has no equation here and is always delegated.
        /// </summary>
        internal override void IC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.IC(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// VC takes the FVC equations and divisors with the braced-block layout used by EVC and
        /// IVC.
        /// </summary>
        internal override void VC(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male when (int)this.PatientAge <= 18:
                    SecondaryPredictedProvider?.VC(pParameter);
                    break;
                case (int)GenderCode.Male when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 84:
                    // Same figure as male FVC: 5.2165 for Height 175 and age 40.
                    pParameter.PredictedValue = -5.258 + 0.0655 * Patient.Height - 0.0247 * (int)this.PatientAge;
                    {
                        var predValueCorrection = pParameter.PredictedValue;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        double coefficient = pParameter.PredictedValue / predValueCorrection;
                        
                        pParameter.LlnValue = (-5.258 + 0.05999 * Patient.Height - 0.0247 * (int)this.PatientAge) *coefficient;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00551 * Patient.Height) * 1.645;
                        }
                        break;
                    }
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.VC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)PatientAge <= 18:
                    SecondaryPredictedProvider?.VC(pParameter);
                    break;
                case (int)GenderCode.Female when (int)this.PatientAge >= 19 && (int)this.PatientAge <= 94:
                    pParameter.PredictedValue = -1.964 + 0.0399 * Patient.Height - 0.0194 * (int)this.PatientAge;
                    {
                        var predValueCorrection = pParameter.PredictedValue;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        double coefficient = pParameter.PredictedValue / predValueCorrection;
                        
                        pParameter.LlnValue = (-1.964 + 0.03545 * Patient.Height - 0.0194 * (int)this.PatientAge) * coefficient;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00445 * Patient.Height) * 1.645;
                        }
                        break;
                    }
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// ERV is always delegated to the secondary set.
        /// </summary>
        internal override void ERV(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.ERV(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// MVV is always delegated to the secondary set.
        /// </summary>
        internal override void MVV(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.MVV(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PEF60 is always delegated to the secondary set.
        /// </summary>
        internal override void PEF60(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PIF60 is always delegated to the secondary set.
        /// </summary>
        internal override void PIF60(BradeRio.ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
                case (int)GenderCode.Female:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }
        
        /// <summary>
        /// Estimates lung age. It stores the age at which the FEV1 prediction would equal the given
        /// FEV1 as MeasuredValue, and the actual whole-year age as PredictedValue. Only ages from
        /// 25 upward are computed here; younger and older patients go to the secondary set, whose
        /// result is then clamped the same way below.
        /// </summary>
        internal override void ELA(BradeRio.ParameterSpiro pParameter,double fev1MeasuredValue)
        {
            switch ((int)Patient.Gender)
            {
                // The lower bound of 25 differs from the 19 used by the parameter equations, so
                // patients aged 19 to 24 are estimated by the secondary set.
                case (int)GenderCode.Male when (int)this.PatientAge >= 25 && (int)this.PatientAge <= 84:
                    // The male FEV1 equation solved for age: age = -(FEV1 + 2.728 - 0.0461 *
                    // Height) / 0.0299, with the value returned by ethnicGroupCorrectionELA
                    // standing in for FEV1. Example: 3.5 at Height 175 gives 1.8395 / 0.0299,
                    // about 61.5, rounded to 62. Math.Round with zero digits rounds exact halves
                    // to the even whole number.
                    pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 2.728 - (Patient.Height * 0.0461)) / 0.0299, 0);

                    break;
                // Women are computed from 25 to 94 inclusive, matching the upper bound of their
                // parameter equations.
                case (int)GenderCode.Female when (int)this.PatientAge >= 25 && (int)this.PatientAge <= 94:
                    // Inverse of the female FEV1 equation: age = -(FEV1 + 0.912 - 0.0301 * Height)
                    // / 0.0236. Example: 2.5 at Height 160 gives 1.404 / 0.0236, about 59.5,
                    // rounded to 59 because exact halves go to the even number.
                    pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.912 - (0.0301 * Patient.Height)) / 0.0236, 0);
                    break;
                // Both unguarded labels share one body, so any sex outside its computed range is
                // passed to the secondary set together with the raw FEV1.
                case (int)GenderCode.Male:
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;
            }
            
            // A zero MeasuredValue is left unclamped, which keeps it at zero when nothing set it,
            // for example when no secondary provider exists.
            if(pParameter.MeasuredValue != 0)
            {
                // A lung age is never reported below the actual age: an estimate of 59 for a
                // patient of 65 is stored as 65.
                pParameter.MeasuredValue = (pParameter.MeasuredValue < (int)this.PatientAge) ? (int)this.PatientAge : pParameter.MeasuredValue;
                // Caps the estimate at 95, so a very low FEV1 that inverts to, say, 130 is stored
                // as 95. The cap runs after the floor, so it wins if the patient is older than 95.
                pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95 : pParameter.MeasuredValue;
            }
            // The actual age is always written as the reference, even when nothing was computed,
            // so callers can compare lung age against it.
            pParameter.PredictedValue = (int)this.PatientAge;
        }
    }
}
