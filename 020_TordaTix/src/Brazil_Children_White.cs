/*
 * Computes reference values for lung-function parameters and writes them into the ParameterSpiro
 * passed to each override. Volume-type parameters use a log-linear equation in height and age,
 * raised as a power of 2.7183, and set PredictedValue, LlnValue and, when a positive measurement
 * exists, zScoreValue. Ratio-type parameters use a linear equation in log height, multiplied by
 * 100. If the truncated age falls outside a method's band, or a method has no equations of its
 * own, the work goes to SecondaryPredictedProvider, so this class is the first link in a chain of
 * providers. A few parameters get fixed values, and ELA clamps the measured value after
 * delegating.
 */
using System;
using Math = System.Math;

namespace TordaTix
{
    using BradeRio;

    /// <summary>
    /// Overrides the BasePredicted hooks with gender-specific equations. Several parameters share
    /// one equation set, so a coefficient change in one method must be repeated in each copy. In
    /// every method that switches on gender, only Male and Female are handled, and any other code
    /// leaves pParameter unchanged.
    /// </summary>
    internal class Brazil_Children_White : BasePredicted
    {
        /// <summary>
        /// Passes the patient, reference date and fallback provider straight to the base class,
        /// which exposes them as Patient, PatientAge and SecondaryPredictedProvider. The fourth
        /// argument is fixed to true for every instance of this class.
        /// </summary>
        internal Brazil_Children_White(Patient patient, DateTime? predictedReferenceDate,
            BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate,
                secondaryPredictedProvider, true)
        {
        }
        
        /// <summary>
        /// For ages 3 to 12, uses the log-linear equations below. FEV6, FIVC, EVC, IVC and VC
        /// repeat the same coefficients, and FEV3 scales them.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Patient.Gender is compared as an integer against the GenderCode values, so an
            // undefined code matches neither case and nothing is written.
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    // The check uses the age cast to int. If PatientAge carries a fraction, the
                    // cast drops it, so 12.9 still qualifies, while the equation below uses
                    // PatientAge as it stands.
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Computes 2.7183^(a·ln Height + b·ln Age − c). For example, Height 130
                        // and age 8 give 2.329277·4.8675 + 0.148168·2.0794 − 10.990665 ≈ 0.6553,
                        // so PredictedValue ≈ 1.926.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 10.990665));
                        // The lower limit uses its own coefficients rather than an offset from the
                        // prediction. With the same Height 130 and age 8, the exponent is about
                        // 0.4322, so LlnValue ≈ 1.541.
                        pParameter.LlnValue = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 9.32749));

                        // The z-score takes the log of the measurement, so it is only computed for
                        // a positive value. Otherwise zScoreValue keeps whatever it held before.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // Divides the log ratio of measured to predicted by a fixed spread.
                            // With a measured 1.7 against a predicted 1.926, (0.5306 − 0.6553) /
                            // 0.1362 ≈ −0.92. PredictedValue must already be set above, so this
                            // step has to come after it.
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;
                        }
                    }
                    else
                    {
                        // Outside the age band, the whole calculation is delegated. If no fallback
                        // provider exists, the null-conditional call does nothing, and the
                        // parameter keeps its earlier values.
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Uses the female coefficient set for the same 3 to 12 band. Its z-score
                        // spread is 0.1443 instead of 0.1362.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 10.57518));
                        pParameter.LlnValue = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 10.325884));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// FEV1 uses a separate log-linear set. The male band starts at age 0 and the female band
        /// at 3, so a 2-year-old girl is delegated while a 2-year-old boy is computed here. FIV1
        /// repeats these coefficients.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    // The band is 0 to 12 inclusive, unlike FVC, which starts at 3.
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Uses the same shape as FVC with FEV1 coefficients. The male z-score
                        // spread is 0.1284.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.220499 * Math.Log(Patient.Height) + 0.096022 * Math.Log(PatientAge) - 10.461203));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.820202 * Math.Log(Patient.Height) + 0.208981 * Math.Log(PatientAge) - 8.960184));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1284;
                        }
                    }
                    else
                    {
                        // Male ages above 12 go to the fallback provider's FEV1.
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    // The female band starts at 3, so ages 0 to 2 fall through to the fallback
                    // provider.
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Computes the female prediction and lower limit. The z-score spread below
                        // is 0.1369.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.0952665 * Math.Log(Patient.Height) + 0.169894 * Math.Log(PatientAge) - 10.03917));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.768038 * Math.Log(Patient.Height) + 0.290733 * Math.Log(PatientAge) - 8.934018));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1369;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// There are no PEF equations here. Both genders delegate to the fallback provider, and
        /// other gender codes get nothing.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.PEF(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }
        /// <summary>
        /// FEF75 is fully delegated for Male and Female.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Mid-flow uses log-linear equations with wider spreads (0.224 male, 0.2297 female) than
        /// the volume parameters.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    // The male band is 3 to 12.
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Uses the same 2.7183-power form as FVC with mid-flow coefficients. The
                        // lower limit is computed independently of the prediction.
                        pParameter.PredictedValue = Math.Pow(2.7183, (1.44637 * Math.Log(Patient.Height) + 0.14416 * Math.Log(PatientAge) - 6.58183));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.085145 * Math.Log(Patient.Height) + 0.211021 * Math.Log(PatientAge) - 5.356269));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.224;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    // The female band is 0 to 12, the reverse of the FEV1 split, where the female
                    // band starts at 3.
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // The female lower limit uses a larger height coefficient than the
                        // prediction, so the gap between them changes with height.
                        pParameter.PredictedValue = Math.Pow(2.7183, (1.60428 * Math.Log(Patient.Height) + 0.17286 * Math.Log(PatientAge) - 7.37641));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.673427 * Math.Log(Patient.Height) + 0.056126 * Math.Log(PatientAge) - 7.85519));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Uses the same log-ratio z-score form as FVC, guarded against
                            // non-positive measurements.
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.2297;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Sets a fixed prediction of 6 regardless of gender or age. It writes no LlnValue or
        /// zScoreValue and never consults the fallback provider.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            pParameter.PredictedValue = 6;
        }
        /// <summary>
        /// Ratio equations are linear in ln Height with no age term, multiplied by 100 so the
        /// result is on a 0–100 scale. FEV1_FEV6, FIV1_FIVC and FEV1_VC repeat this method's
        /// coefficients.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    // Both genders use the 0 to 12 band. Age matters only for choosing this
                    // branch, because the equation has no age term.
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // For example, Height 130 gives (−0.18563·4.8675 + 1.80392)·100 ≈ 90.0. A
                        // taller child gets a lower predicted ratio because the log coefficient is
                        // negative.
                        pParameter.PredictedValue = ((-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100);
                        // The lower limit falls faster with height than the prediction does. At
                        // Height 130 it is about 81.7, roughly 8.3 below the predicted 90.0.
                        pParameter.LlnValue = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The ratio z-score is a plain difference divided by 4.988, with no
                            // logarithm. A measured 85 against a predicted 90.0 gives about −1.01.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    // get the age, using age range calculate predicted value
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // The female ratio uses flatter coefficients. At Height 130 the prediction
                        // is about (−0.10451·4.8675 + 1.4257)·100 ≈ 91.7.
                        pParameter.PredictedValue = ((-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100);
                        pParameter.LlnValue = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The female spread is 5.075. The positive check only keeps a zero
                            // measurement from producing a z-score, because there is no log here.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Reuses the FVC coefficients, age bands and spreads unchanged, so FEV6 predictions equal
        /// FVC predictions for the same patient.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 10.990665));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 9.32749));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 10.57518));
                        pParameter.LlnValue = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 10.325884));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Uses the FVC equations scaled by 0.95. Unlike FVC, both genders accept ages from 0.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Multiplies both the prediction and the lower limit by 0.95. For Height
                        // 130 and age 8, that gives 1.926·0.95 ≈ 1.830 predicted and 1.541·0.95 ≈
                        // 1.464 as the lower limit.
                        pParameter.PredictedValue = (Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 10.990665))) * 0.95;
                        pParameter.LlnValue = (Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 9.32749))) * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The spread is scaled by 0.95 as well, so the divisor is 0.1362·0.95
                            // ≈ 0.1294.
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / (0.1362 * 0.95);
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV3(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    // Uses the female FVC coefficients scaled by 0.95 for ages 0 to 12.
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = (Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 10.57518))) * 0.95;
                        pParameter.LlnValue = (Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 10.325884))) * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / (0.1443 * 0.95);
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV3(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Repeats the FEV1_FVC ratio equations, bands and spreads for both genders.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = ((-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100);
                        pParameter.LlnValue = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    // get the age, using age range calculate predicted value
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = ((-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100);
                        pParameter.LlnValue = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Fully delegated, like the other flow parameters without local equations.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Fully delegated to the fallback provider's FEF50.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Identical to FVC in coefficients, 3 to 12 bands and spreads, so the inspiratory
        /// prediction equals the FVC prediction.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 10.990665));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 9.32749));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 10.57518));
                        pParameter.LlnValue = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 10.325884));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Mirrors FEV1 exactly, including the male band from 0 and the female band from 3.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.220499 * Math.Log(Patient.Height) + 0.096022 * Math.Log(PatientAge) - 10.461203));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.820202 * Math.Log(Patient.Height) + 0.208981 * Math.Log(PatientAge) - 8.960184));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1284;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.0952665 * Math.Log(Patient.Height) + 0.169894 * Math.Log(PatientAge) - 10.03917));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.768038 * Math.Log(Patient.Height) + 0.290733 * Math.Log(PatientAge) - 8.934018));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1369;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Uses the FEV1_FVC ratio equations on the 0 to 100 scale.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = ((-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100);
                        pParameter.LlnValue = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    // get the age, using age range calculate predicted value
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = ((-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100);
                        pParameter.LlnValue = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// No local equations. Each handled gender delegates.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.PIF(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Repeats the FEV1_FVC ratio equations for ages 0 to 12.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = ((-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100);
                        pParameter.LlnValue = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    // get the age, using age range calculate predicted value
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = ((-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100);
                        pParameter.LlnValue = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Sets a fixed prediction of 95 for Male and Female, with no age band, lower limit,
        /// z-score or delegation. Other gender codes get no value.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    pParameter.PredictedValue = 95;
                    break;
                case (int)GenderCode.Female:
                    pParameter.PredictedValue = 95;
                    break;
            }
        }
        /// <summary>
        /// Same equations and bands as FVC.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 10.990665));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 9.32749));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 10.57518));
                        pParameter.LlnValue = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 10.325884));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Same equations and bands as FVC.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 10.990665));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 9.32749));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 10.57518));
                        pParameter.LlnValue = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 10.325884));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Delegated for both handled genders.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.IC(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Same equations, 3 to 12 bands and spreads as FVC.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 10.990665));
                        pParameter.LlnValue = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 9.32749));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }

                    break;
                case (int)GenderCode.Female:
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 10.57518));
                        pParameter.LlnValue = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 10.325884));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Delegated to the fallback provider for Male and Female.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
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
        /// Delegated to the fallback provider for Male and Female.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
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
        /// Delegated to the fallback provider for Male and Female.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Delegated to the fallback provider for Male and Female.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Lets the fallback provider run first and passes fev1MeasuredValue through unchanged. The
        /// clamp and prediction that follow run for every gender code and override what the
        /// fallback provider wrote.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Both handled genders make the same delegation, so the switch only stops other gender
            // codes from reaching the fallback provider.
            switch ((int)Patient.Gender)
            {
                case (int)GenderCode.Male:
                    this.SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);

                    break;
                case (int)GenderCode.Female:
                    this.SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);

                    break;
            }

            // A measured value of exactly zero is left alone. Any other value, including a
            // negative one, is clamped to the range from the truncated age up to 95.
            if (pParameter.MeasuredValue != 0)
            {
                // Raises values below the age to the age. For example, a measured 5 for a patient
                // aged 8 becomes 8. This runs before the upper clamp, so an age above 95 still
                // ends at 95.
                pParameter.MeasuredValue = (pParameter.MeasuredValue < (int)PatientAge) ? (int)PatientAge : pParameter.MeasuredValue;
                // Caps the value at 95, so a measured 120 becomes 95.
                pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95 : pParameter.MeasuredValue;
            }

            // The prediction is always the truncated age, whether or not MeasuredValue was zero.
            // It replaces any PredictedValue the fallback provider set.
            pParameter.PredictedValue = (int)PatientAge;
        }
    }
}
