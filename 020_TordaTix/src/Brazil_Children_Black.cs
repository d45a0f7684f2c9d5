/*
 * Computes reference values for children's spirometry parameters and writes them into the
 * parameter object each method receives. Each override switches on the patient's gender. For
 * parameters that have a formula, it then checks the whole-year age against a window that ends at
 * 12. Inside the window it derives the predicted value and the lower limit of normal from
 * log-linear equations in height and age, and adds a z-score when a positive measurement is
 * present. Outside the window, and for parameters with no formula here, the same object is handed
 * to the secondary provider supplied at construction, and nothing happens if that provider is
 * null. FET and FEV3_FVC set fixed predicted values, and ELA clamps the measured value after
 * delegating.
 */
using System;
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Brasil. Crianças
    /// </summary>
    internal class Brazil_Children_Black: BasePredicted
    {
        /// <summary>
        /// The secondary provider given here is the fallback used by most methods below, both for
        /// ages outside their windows and for parameters with no formula in this class. Because
        /// every call to it uses the null-conditional operator, a null provider turns those cases
        /// into no-ops rather than errors.
        /// </summary>
        internal Brazil_Children_Black(BradeRio.Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true) { }
        /// <summary>
        /// Writes PredictedValue, LlnValue and, when a positive measurement exists, zScoreValue
        /// directly into pParameter. It returns nothing, so the caller reads the results back from
        /// the same object.
        /// </summary>
        internal override void FVC(BradeRio.ParameterSpiro pParameter)
        {
            // Only Male and Female have cases. Any other gender value matches no case, so the
            // parameter is left exactly as it came in and the secondary provider is not called.
            switch(Patient.Gender)
            {
                // The (int) cast drops the fraction of PatientAge, so an age of 12.9 passes the
                // check as 12 and 2.9 fails it as 2. The logarithm terms below still use the
                // unrounded age.
                case GenderCode.Male:
                    /* Menino:
                    LN(FVC Predicted) = 2.329277 * LN(Altura) + 0.148168 * LN(Idade) -0.032887 - 10.990665
                    Limite inferior de normalidade: LN(FVC 5%) = 1.890179 * LN(Altura_ + 0.268924 * LN(Idade) -0.042377 - 9.32749
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1362 (baseado em 2560 crianças brasileiras de 3 a 8 anos de vários centros: sul, sudeste, nordeste)
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // The bracketed equation yields the natural log of the prediction, and
                        // raising 2.7183 to that power turns it back into a value. For example,
                        // height 120 and age 8 give log terms of 4.7875 and 2.0794, an exponent of
                        // about 0.436, and a predicted value of about 1.55.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 0.032887 - 10.990665));
                        // The lower limit has its own coefficients instead of being the prediction
                        // minus a multiple of the SD. Moving the 0.1362 divisor below therefore
                        // does not shift this limit. With height 120 and age 8 the exponent is
                        // about 0.26.
                        pParameter.LlnValue       = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 0.042377 - 9.32749));
                        // A logarithm needs a positive argument, so a zero or negative measurement
                        // skips the z-score and zScoreValue keeps whatever it held. Example: a
                        // measurement of 1.40 against a prediction of 1.5465 gives (0.3365 -
                        // 0.4360) / 0.1362, about -0.73.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;

                    }
                    else
                    {
                        // Ages outside 3 to 12 pass the untouched parameter to the fallback
                        // provider, which fills the fields by its own rules. Without a provider,
                        // PredictedValue, LlnValue and zScoreValue stay as they were.
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;

                // Girls follow the same structure and age window as boys, with their own
                // coefficients and an SD divisor of 0.1443. Editing the boys' constants does not
                // carry over to this branch.
                case GenderCode.Female:
                    /* Menina:
                    LN(FVC Predicted) = 2.21994 * LN(Altura) + 0.17866 * LN(Idade) - 0.04767 - 10.57518
                    Limite inferior de normalidade: LN(FVC 5%) = 2.098703 * LN(Altura_ + 0.23022 * LN(Idade) - 0.073692 - 10.325884
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1443
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // The exponent combines log height and log age and is exponentiated the
                        // same way as in the boys' branch. Height 120 and age 8 give an exponent
                        // of about 0.40 here.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 0.04767 - 10.57518));
                        // The lower-limit equation has a height slope close to the prediction's,
                        // so the gap between the two changes little with height.
                        pParameter.LlnValue       = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 0.073692 - 10.325884));
                        // The divisor is 0.1443, so the same log gap of -0.1 gives a z-score of
                        // about -0.69, against -0.73 for a boy.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                    }
                    else
                    {
                        // Girls outside the 3 to 12 window are handed to the fallback provider,
                        // just as boys are.
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Follows the FVC pattern with FEV1 coefficients and divisors of 0.1284 for boys and
        /// 0.1369 for girls. The boys' window starts at whole-year age 0 and the girls' at 3, so
        /// boys aged 0 to 2 are computed here, while girls of that age go to the fallback provider.
        /// </summary>
        internal override void FEV1(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FEV1 Predicted) = 2.220499 * LN(Altura) + 0.096022 * LN(Idade) –0.022727 - 10.461203 
                    Limite inferior de normalidade: LN(FEV1 5%) = 1.820202 * LN(Altura) + 0.208981 * LN(Idade) –0.026383 – 8.960184 
                    zScore: LN(FEV1 Observado) – LN(FEV1 Predicted) dividido pelo DP de 0.1284.
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Example: height 120 and age 8 give 10.6306 + 0.1997 - 0.0227 - 10.4612,
                        // an exponent of about 0.346, and a predicted value of about 1.41.
                        pParameter.PredictedValue = Math.Pow(2.7183, 2.220499    * Math.Log(Patient.Height) + 0.096022 * Math.Log(PatientAge) - 0.022727 - 10.461203);
                        // For the same child the exponent is 8.7142 + 0.4346 - 0.0264 - 8.9602,
                        // about 0.162, which gives a lower limit of about 1.18, below the
                        // prediction of 1.41.
                        pParameter.LlnValue       = Math.Pow(2.7183, 1.820202    * Math.Log(Patient.Height) + 0.208981 * Math.Log(PatientAge) - 0.026383 - 8.960184);
                        // The z-score is taken on the log scale, so a measurement 10% below the
                        // prediction gives ln(0.9) / 0.1284, about -0.82.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1284;
                    }
                    else
                    {
                        // Boys older than 12 in whole years reach this fallback. A negative age
                        // cast to int would also land here.
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;

                // Girls use the FEV1 equations with a window of 3 to 12 and an SD divisor of
                // 0.1369.
                case GenderCode.Female:
                    /* Menina:
                    LN(FEV1) = 2.0952665 * LN(Altura) + 0.169894 * LN(Idade ) –0.043425 - 10.03917
                    Limite inferior de normalidade: LN(FEV5%) = 1.768038 * LN(Altura) + 0.290733 * LN(Idade) – 0.054695 – 8.934018 
                    zScore: LN(FEV1 Observado) – LN(FEV1 Predicted) dividido pelo DP de 0.1369
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // The same exponentiation as the boys' branch, with girls' coefficients. A
                        // change here does not reach FIV1, which repeats these constants
                        // separately.
                        pParameter.PredictedValue = Math.Pow(2.7183, 2.0952665 * Math.Log(Patient.Height) + 0.169894 * Math.Log(PatientAge) - 0.043425 - 10.03917);
                        pParameter.LlnValue       = Math.Pow(2.7183, 1.768038   * Math.Log(Patient.Height) + 0.290733 * Math.Log(PatientAge) - 0.054695 - 8.934018);
                        // A measurement of zero or below skips the log, so zScoreValue keeps any
                        // earlier value.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1369;
                    }
                    else
                    {
                        // Girls aged 0 to 2 or over 12 in whole years go to the fallback provider.
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// There is no peak-flow equation in this class. Both gender cases forward to the secondary
        /// provider, so the result comes entirely from that provider, and the call does nothing if
        /// it is null.
        /// </summary>
        internal override void PEF(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;

                case GenderCode.Female:
                    SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEF75 likewise only delegates. The two identical cases still keep an unmatched gender
        /// from reaching the provider.
        /// </summary>
        internal override void FEF75(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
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
        /// These exponents have a single constant term instead of two. The boys' window is 3 to 12,
        /// the girls' is 0 to 12, and the SD divisors are 0.224 and 0.2297.
        /// </summary>
        internal override void FEF2575(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FEF25 – 75%predicted) = 1.446370 * LN(Altura) + 0.144161 * LN(Idade) – 6.58183 
                    Limite inferior de normalidade: LN(FEF25- 75 5%) = 1.085145 * LN(Altura) + 0.211021 * LN(Idade) – 5.356269
                    zScore: LN(FEF25-75 Observado) – LN(FEF25-75 Predicted) dividido pelo DP de 0.224 ***
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Example: height 120 and age 8 give 6.9245 + 0.2998 - 6.5818, an exponent
                        // of about 0.642, and a predicted value of about 1.90.
                        pParameter.PredictedValue = Math.Pow(2.7183, 1.44637 * Math.Log(Patient.Height) + 0.14416 * Math.Log(PatientAge) - 6.58183);
                        // For the same child the exponent is 5.1951 + 0.4388 - 5.3563, about
                        // 0.278, which gives a lower limit of about 1.32.
                        pParameter.LlnValue       = Math.Pow(2.7183, 1.085145 * Math.Log(Patient.Height) + 0.211021 * Math.Log(PatientAge) - 5.356269);
                        // The divisor of 0.224 is wider than for FVC, so a log gap of -0.1 gives
                        // only about -0.45.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.224;
                    }
                    else
                    {
                        // Boys under 3 or over 12 in whole years are passed to the fallback
                        // provider.
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    LN(FEF25-75 Predicted) = 1.60428 * LN(Altura) + 0.17286 * LN(Idade) - 7.37641 
                    Limite inferior de normalidade: LN(FEF25 -75 ) 1.673427 * LN(Altura) + 0.056126 * LN(Idade) - 7.85519 
                    zScore: LN(FEF25-75 Observado) – LN(FEF25-75 Predicted) dividido pelo DP de 0.2297
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // The girls' equation uses the same form with larger height and age slopes
                        // than the boys'.
                        pParameter.PredictedValue = Math.Pow(2.7183, 1.60428 * Math.Log(Patient.Height) + 0.17286 * Math.Log(PatientAge) - 7.37641);
                        // The lower limit's age coefficient of 0.056126 is much smaller than the
                        // prediction's, so the two diverge as age grows at a fixed height.
                        pParameter.LlnValue       = Math.Pow(2.7183, 1.673427 * Math.Log(Patient.Height) + 0.056126 * Math.Log(PatientAge) - 7.85519);
                        // The divisor is 0.2297, and a non-positive measurement leaves zScoreValue
                        // unchanged.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.2297;
                    }
                    else
                    {
                        // Only girls over 12 in whole years, or with a negative age, reach this
                        // fallback.
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets only PredictedValue, to 6, for every patient whatever their gender or age. LlnValue
        /// and zScoreValue are not written, and the secondary provider is never consulted.
        /// </summary>
        internal override void FET(BradeRio.ParameterSpiro pParameter)
        {
            pParameter.PredictedValue = 6;
        }

        /// <summary>
        /// The ratio equations depend only on height, and age serves only as the 0 to 12 gate for
        /// both sexes. The results are linear in ln(height) and scaled by 100, and the z-score is a
        /// plain difference instead of a log difference.
        /// </summary>
        internal override void FEV1_FVC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    FEV1/FVC Predicted =(-0.18563 * LN(H) + 1.80392)*100
                    Limite inferior de normalidade:LLN FEV1/FVC=(-0.231255 * LN(H) + 1.94278)*100
                    zScore: FEV1/FVC Observado – FEV1/FVC Predicted dividido pelo DP de 4.988
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Example: height 120 gives ln 4.7875, so -0.18563 × 4.7875 + 1.80392 =
                        // 0.9152, a predicted value of 91.52.
                        pParameter.PredictedValue = (-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100;
                        // The lower-limit slope is steeper, so the gap grows with height. At
                        // height 120 the limit is 83.56, a gap of 7.96.
                        pParameter.LlnValue       = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;
                        // The measurement is expected on the same ×100 scale. A value of 85
                        // against 91.52 gives (85 - 91.52) / 4.988, about -1.31.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                    }
                    else
                    {
                        // Boys older than 12 in whole years fall back to the secondary provider's
                        // ratio.
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    FEV1/FVC Predicted =(-0.10451 * LN(H) + 1.4257) * 100
                    Limite inferior de normalidade:LLN FEV1/FVC=(-0.100805 * LN(H) + 1.313149) * 100
                    zScore: FEV1/FVC Observado – FEV1/FVC Predicted dividido pelo DP de 5.075
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // The girls' slope is shallower, so the ratio falls more slowly with
                        // height. At height 120 the prediction is about 92.54.
                        pParameter.PredictedValue = (-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100;
                        // At height 120 the girls' lower limit is about 83.05, a gap of about 9.5
                        // from the prediction.
                        pParameter.LlnValue       = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;
                        // The divisor is 5.075, so a shortfall of 5 points gives a z-score of
                        // about -0.99.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                    }
                    else
                    {
                        // Girls over 12 in whole years fall back to the secondary provider.
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// The constants are the same as FVC's for each sex, so FEV6's predicted value, lower limit
        /// and z-score equal FVC's for the same patient and measurement.
        /// </summary>
        internal override void FEV6(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FEV6) Predicted = 2.329277 * LN(Altura) + 0.148168 * LN(Idade) -0.032887 - 10.990665
                    Limite inferior de normalidade: LN(FVC 5%) = 1.890179 * LN(Altura) + 0.268924 * LN(Idade) -0.042377 - 9.32749
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1362 
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Height 120 and age 8 give the same value of about 1.55 as FVC.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 0.032887 - 10.990665));
                        pParameter.LlnValue       = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 0.042377 - 9.32749));
                        // The z-score uses FVC's divisor of 0.1362.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;
                    }
                    else
                    {
                        // As with FVC, boys outside 3 to 12 are passed to the fallback provider.
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    LN(FEV6) Predicted = 2.21994 * LN(Altura) + 0.17866 * LN(Idade) – 0.04767 – 10.57518
                    Limite inferior de normalidade: LN(FEV6 5%) = 2.098703 * LN(Altura) + 0.23022 * LN(Idade) –0.073692 – 10.325884
                    zScore: LN(FEV6 Observado) – LN(FEV6 Predicted) dividido pelo DP de 0.1443
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // These are the girls' FVC coefficients, repeated rather than shared.
                        pParameter.PredictedValue = Math.Pow(2.7183, 2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 0.04767 - 10.57518);
                        pParameter.LlnValue       = Math.Pow(2.7183, 2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 0.073692 - 10.325884);
                        // The divisor is 0.1443, matching girls' FVC.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                    }
                    else
                    {
                        // Girls outside 3 to 12 are passed to the fallback provider.
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies each sex's FVC equations scaled by 0.95. Both sexes use a 0 to 12 window here,
        /// which is wider than FVC's 3 to 12.
        /// </summary>
        internal override void FEV3(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    FEV3/FVC = 0.95
                    Ln (FEV3) Predicted = 2.329277 * LN(Altura) + 0.148168 * LN(Idade) -0.032887 - 10.990665
                    Limite inferior de normalidade: LN(FVC 5%) = 1.890179 * LN(Altura) + 0.268924 * LN(Idade) -0.042377 - 9.32749
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1362 (baseado em 2560 crianças brasileiras de 3 a 8 anos de vários centros: sul, sudeste, nordeste)
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Multiplying after exponentiation scales the value, not the exponent. The
                        // FVC prediction of about 1.5465 for height 120 and age 8 becomes about
                        // 1.469.
                        pParameter.PredictedValue = Math.Pow(2.7183, 2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 0.032887 - 10.990665) * 0.95;
                        // The lower limit is scaled by the same 0.95, so its ratio to the
                        // prediction matches FVC's.
                        pParameter.LlnValue       = Math.Pow(2.7183, 1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 0.042377 - 9.32749) * 0.95;
                        // The divisor is also multiplied by 0.95, giving 0.12939, so a log gap of
                        // -0.1 yields about -0.77 instead of -0.73.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / (0.1362*0.95);
                    }
                    else
                    {
                        // Only boys over 12 in whole years reach this fallback.
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    FEV3/FVC = 0.95
                    LN(FEV3) Predicted = 2.21994 * LN(Altura) + 0.17866 * LN(Idade) – 0.04767 – 10.57518
                    Limite inferior de normalidade: LN(FEV3 5%) = 2.098703 * LN(Altura) + 0.23022 * LN(Idade) –0.073692 – 10.325884
                    zScore: LN(FEV3 Observado) – LN(FEV3 Predicted) dividido pelo DP de 0.1443
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Uses the girls' FVC equation times 0.95.
                        pParameter.PredictedValue = Math.Pow(2.7183, 2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 0.04767 - 10.57518) * 0.95;
                        pParameter.LlnValue       = Math.Pow(2.7183, 2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 0.073692 - 10.325884) * 0.95;
                        // The divisor is 0.1443 × 0.95 = 0.137085.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / (0.1443*0.95);
                    }
                    else
                    {
                        // Girls over 12 in whole years are passed to the fallback provider.
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// The constants, window and divisors are the same as FEV1_FVC's, so both methods give the
        /// same numbers for the same height.
        /// </summary>
        internal override void FEV1_FEV6(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    FEV1/FEV6 Predicted =(-0.18563 * LN(H) + 1.80392)*100
                    Limite inferior de normalidade:LLN FEV1/FEV6=(-0.231255 * LN(H) + 1.94278)*100
                    zScore: FEV1/FEV6 Observado – FEV1/FEV6 Predicted dividido pelo DP de 4.988
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Height 120 gives 91.52, as in FEV1_FVC.
                        pParameter.PredictedValue = (-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100;
                        pParameter.LlnValue       = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;
                        // The z-score is a linear difference divided by 4.988.
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    FEV1/FEV6 Predicted =(-0.10451 * LN(H) + 1.4257) * 100
                    Limite inferior de normalidade:LLN FEV1/FEV6=(-0.100805 * LN(H) + 1.313149) * 100
                    zScore: FEV1/FEV6 Observado – FEV1/FEV6 Predicted dividido pelo DP de 5.075
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // The girls' values are the same as in FEV1_FVC, for example about 92.54
                        // at height 120.
                        pParameter.PredictedValue = (-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100;
                        pParameter.LlnValue       = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF25 has no equation here and is left entirely to the secondary provider.
        /// </summary>
        internal override void FEF25(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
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
        /// FEF50 only delegates, in the same way as FEF25.
        /// </summary>
        internal override void FEF50(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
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
        /// Repeats each sex's FVC equations, window and divisors, so FIVC matches FVC for the same
        /// inputs.
        /// </summary>
        internal override void FIVC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FVC Predicted) = 2.329277 * LN(Altura) + 0.148168 * LN(Idade) -0.032887 - 10.990665
                    Limite inferior de normalidade: LN(FVC 5%) = 1.890179 * LN(Altura_ + 0.268924 * LN(Idade) -0.042377 - 9.32749
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1362 (baseado em 2560 crianças brasileiras de 3 a 8 anos de vários centros: sul, sudeste, nordeste)
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Height 120 and age 8 give about 1.55.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 0.032887 - 10.990665));
                        pParameter.LlnValue       = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 0.042377 - 9.32749));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;

                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    LN(FVC Predicted) = 2.21994 * LN(Altura) + 0.17866 * LN(Idade) - 0.04767 - 10.57518
                    Limite inferior de normalidade: LN(FVC 5%) = 2.098703 * LN(Altura_ + 0.23022 * LN(Idade) - 0.073692 - 10.325884
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1443
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 0.04767 - 10.57518));
                        pParameter.LlnValue       = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 0.073692 - 10.325884));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Repeats FEV1's constants and windows: boys from 0, girls from 3.
        /// </summary>
        internal override void FIV1(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FEV1 Predicted) = 2.220499 * LN(Altura) + 0.096022 * LN(Idade) –0.022727 - 10.461203 
                    Limite inferior de normalidade: LN(FEV1 5%) = 1.820202 * LN(Altura) + 0.208981 * LN(Idade) –0.026383 – 8.960184 
                    zScore: LN(FEV1 Observado) – LN(FEV1 Predicted) dividido pelo DP de 0.1284.
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Height 120 and age 8 give about 1.41, the same as FEV1.
                        pParameter.PredictedValue = Math.Pow(2.7183, 2.220499 * Math.Log(Patient.Height) + 0.096022 * Math.Log(PatientAge) - 0.022727 - 10.461203);
                        pParameter.LlnValue       = Math.Pow(2.7183, 1.820202 * Math.Log(Patient.Height) + 0.208981 * Math.Log(PatientAge) - 0.026383 - 8.960184);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1284;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    LN(FEV1) = 2.0952665 * LN(Altura) + 0.169894 * LN(Idade ) –0.043425 - 10.03917
                    Limite inferior de normalidade: LN(FEV5%) = 1.768038 * LN(Altura) + 0.290733 * LN(Idade) – 0.054695 – 8.934018 
                    zScore: LN(FEV1 Observado) – LN(FEV1 Predicted) dividido pelo DP de 0.1369
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Girls use FEV1's constants and an SD divisor of 0.1369.
                        pParameter.PredictedValue = Math.Pow(2.7183, 2.0952665 * Math.Log(Patient.Height) + 0.169894 * Math.Log(PatientAge) - 0.043425 - 10.03917);
                        pParameter.LlnValue       = Math.Pow(2.7183, 1.768038 * Math.Log(Patient.Height) + 0.290733 * Math.Log(PatientAge) - 0.054695 - 8.934018);
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1369;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// The same equations as FEV1_FVC, applied to the inspiratory ratio.
        /// </summary>
        internal override void FIV1_FIVC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    FEV1/FIVC Predicted =(-0.18563 * LN(H) + 1.80392)*100
                    Limite inferior de normalidade:LLN FEV1/FIVC=(-0.231255 * LN(H) + 1.94278)*100
                    zScore: FEV1/FIVC Observado – FEV1/FIVC Predicted dividido pelo DP de 4.988
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // Height 120 gives 91.52.
                        pParameter.PredictedValue = (-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100;
                        pParameter.LlnValue       = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    FEV1/FIVC Predicted =(-0.10451 * LN(H) + 1.4257) * 100
                    Limite inferior de normalidade:LLN FEV1/FIVC=(-0.100805 * LN(H) + 1.313149) * 100
                    zScore: FEV1/FIVC Observado – FEV1/FIVC Predicted dividido pelo DP de 5.075
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = (-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100;
                        pParameter.LlnValue       = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// PIF only delegates to the secondary provider.
        /// </summary>
        internal override void PIF(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;

                case GenderCode.Female:
                    SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// The same height-only equations as FEV1_FVC.
        /// </summary>
        internal override void FEV1_VC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    FEV1/VC Predicted =(-0.18563 * LN(H) + 1.80392)*100
                    Limite inferior de normalidade:LLN FEV1/VC=(-0.231255 * LN(H) + 1.94278)*100
                    zScore: FEV1/VC Observado – FEV1/VC Predicted dividido pelo DP de 4.988
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // For boys, height 120 gives a predicted value of 91.52 and a lower limit
                        // of 83.56.
                        pParameter.PredictedValue = (-0.18563 * Math.Log(Patient.Height) + 1.80392) * 100;
                        pParameter.LlnValue       = (-0.231255 * Math.Log(Patient.Height) + 1.94278) * 100;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.988;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    FEV1/VC Predicted =(-0.10451 * LN(H) + 1.4257) * 100
                    Limite inferior de normalidade:LLN FEV1/VC=(-0.100805 * LN(H) + 1.313149) * 100
                    zScore: FEV1/VC Observado – FEV1/VC Predicted dividido pelo DP de 5.075
                    */
                    if ((int)PatientAge >= 0 && (int)PatientAge <= 12)
                    {
                        // For girls, height 120 gives about 92.54.
                        pParameter.PredictedValue = (-0.10451 * Math.Log(Patient.Height) + 1.4257) * 100;
                        pParameter.LlnValue       = (-0.100805 * Math.Log(Patient.Height) + 1.313149) * 100;
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.075;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets a fixed predicted value of 95 for both sexes. This is the same 0.95 fraction that
        /// FEV3 applies, on the ×100 scale used by the other ratio methods. There is no lower
        /// limit, z-score or delegation, and an unmatched gender leaves the parameter unchanged.
        /// </summary>
        internal override void FEV3_FVC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    pParameter.PredictedValue = 95;
                    break;

                case GenderCode.Female:
                    pParameter.PredictedValue = 95;
                    break;
            }
        }

        /// <summary>
        /// Repeats each sex's FVC equations and 3 to 12 window.
        /// </summary>
        internal override void EVC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FVC Predicted) = 2.329277 * LN(Altura) + 0.148168 * LN(Idade) -0.032887 - 10.990665
                    Limite inferior de normalidade: LN(FVC 5%) = 1.890179 * LN(Altura_ + 0.268924 * LN(Idade) -0.042377 - 9.32749
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1362 (baseado em 2560 crianças brasileiras de 3 a 8 anos de vários centros: sul, sudeste, nordeste)
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Height 120 and age 8 give about 1.55.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 0.032887 - 10.990665));
                        pParameter.LlnValue       = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 0.042377 - 9.32749));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;

                    }
                    else
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    LN(FVC Predicted) = 2.21994 * LN(Altura) + 0.17866 * LN(Idade) - 0.04767 - 10.57518
                    Limite inferior de normalidade: LN(FVC 5%) = 2.098703 * LN(Altura_ + 0.23022 * LN(Idade) - 0.073692 - 10.325884
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1443
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 0.04767 - 10.57518));
                        pParameter.LlnValue       = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 0.073692 - 10.325884));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// IVC also reuses the FVC constants, window and divisors.
        /// </summary>
        internal override void IVC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FVC Predicted) = 2.329277 * LN(Altura) + 0.148168 * LN(Idade) -0.032887 - 10.990665
                    Limite inferior de normalidade: LN(FVC 5%) = 1.890179 * LN(Altura_ + 0.268924 * LN(Idade) -0.042377 - 9.32749
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1362 (baseado em 2560 crianças brasileiras de 3 a 8 anos de vários centros: sul, sudeste, nordeste)
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Changing this copy does not change FVC, EVC, FIVC or VC.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 0.032887 - 10.990665));
                        pParameter.LlnValue       = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 0.042377 - 9.32749));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;

                    }
                    else
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    LN(FVC Predicted) = 2.21994 * LN(Altura) + 0.17866 * LN(Idade) - 0.04767 - 10.57518
                    Limite inferior de normalidade: LN(FVC 5%) = 2.098703 * LN(Altura_ + 0.23022 * LN(Idade) - 0.073692 - 10.325884
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1443
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 0.04767 - 10.57518));
                        pParameter.LlnValue       = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 0.073692 - 10.325884));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// IC only delegates to the secondary provider.
        /// </summary>
        internal override void IC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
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
        /// VC reuses the FVC equations unchanged.
        /// </summary>
        internal override void VC(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    /* Menino:
                    LN(FVC Predicted) = 2.329277 * LN(Altura) + 0.148168 * LN(Idade) -0.032887 - 10.990665
                    Limite inferior de normalidade: LN(FVC 5%) = 1.890179 * LN(Altura_ + 0.268924 * LN(Idade) -0.042377 - 9.32749
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1362 (baseado em 2560 crianças brasileiras de 3 a 8 anos de vários centros: sul, sudeste, nordeste)
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // For boys, height 120 and age 8 give about 1.55.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.329277 * Math.Log(Patient.Height) + 0.148168 * Math.Log(PatientAge) - 0.032887 - 10.990665));
                        pParameter.LlnValue       = Math.Pow(2.7183, (1.890179 * Math.Log(Patient.Height) + 0.268924 * Math.Log(PatientAge) - 0.042377 - 9.32749));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1362;

                    }
                    else
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }
                    break;

                case GenderCode.Female:
                    /* Menina:
                    LN(FVC Predicted) = 2.21994 * LN(Altura) + 0.17866 * LN(Idade) - 0.04767 - 10.57518
                    Limite inferior de normalidade: LN(FVC 5%) = 2.098703 * LN(Altura_ + 0.23022 * LN(Idade) - 0.073692 - 10.325884
                    zScore: LN(FVC Observado) – LN(FVC Predicted) dividido pelo DP de 0.1443
                    */
                    if ((int)PatientAge >= 3 && (int)PatientAge <= 12)
                    {
                        // Girls use their FVC constants and an SD divisor of 0.1443.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.21994 * Math.Log(Patient.Height) + 0.17866 * Math.Log(PatientAge) - 0.04767 - 10.57518));
                        pParameter.LlnValue       = Math.Pow(2.7183, (2.098703 * Math.Log(Patient.Height) + 0.23022 * Math.Log(PatientAge) - 0.073692 - 10.325884));
                        if (pParameter.MeasuredValue > 0)
                            pParameter.zScoreValue = (Math.Log(pParameter.MeasuredValue) - Math.Log(pParameter.PredictedValue)) / 0.1443;
                    }
                    else
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// ERV only delegates to the secondary provider.
        /// </summary>
        internal override void ERV(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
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
        /// MVV only delegates to the secondary provider.
        /// </summary>
        internal override void MVV(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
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
        /// PEF60 only delegates to the secondary provider.
        /// </summary>
        internal override void PEF60(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;

                case GenderCode.Female:
                    SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PIF60 only delegates to the secondary provider.
        /// </summary>
        internal override void PIF60(BradeRio.ParameterSpiro pParameter)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;

                case GenderCode.Female:
                    SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Delegates first and then post-processes the shared parameter, so the secondary
        /// provider's output is adjusted here. fev1MeasuredValue is only passed on and is not read
        /// in this method.
        /// </summary>
        internal override void ELA(BradeRio.ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch(Patient.Gender)
            {
                case GenderCode.Male:
                    SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;

                case GenderCode.Female:
                    SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;
            }
            // A measured value of zero is left as zero. Any other value is clamped to a range from
            // the whole-year age up to 95.
            if(pParameter.MeasuredValue != 0)
            {
                // Raises low values to the whole-year age. For example, age 8.6 with a measurement
                // of 5 gives 8.
                pParameter.MeasuredValue = pParameter.MeasuredValue < (int)PatientAge ? (int)PatientAge : pParameter.MeasuredValue;
                // Applied after the lower bound, so a value of 120 becomes 95. If the age were
                // above 95, the result would still be 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // Runs unconditionally, even without a provider or for an unmatched gender, and
            // replaces any predicted value the provider wrote. Age 8.6 gives 8. LlnValue and
            // zScoreValue keep whatever the provider left.
            pParameter.PredictedValue = (int)PatientAge;
        }
    }
}
