/*
 * Fills in predicted values, lower limits of normal and z-scores on spirometry parameters, one
 * override per parameter, using the patient's sex, age and height. Each override switches on sex
 * and picks an age band. It then evaluates either a height-squared polynomial or, for school ages,
 * 2.718 raised to table coefficients, and passes the result through the ethnic correction.
 * Polynomial bands scale their lower limit by the same ratio the correction applied to the
 * prediction; table bands subtract a fixed offset instead. Parameters with no equations here go to
 * the fallback provider given to the constructor. Lung age inverts the adult first-second volume
 * equation. Results are written onto the ParameterSpiro passed in, and nothing is returned.
 */
using BradeRio;

namespace TordaTix;
/// <summary>
/// Every override reads Patient, PatientAge and SecondaryPredictedProvider from the base and writes
/// its results onto the ParameterSpiro it receives. A sex other than Male or Female matches no
/// case, so no field is written for such a patient.
/// </summary>
internal class Nhanes_III_Wang_Caucasian : BasePredicted
{
    /// <summary>
    /// Forwards the patient, the reference date and the fallback provider to the base unchanged,
    /// with a fixed true flag. The fallback may be null; in that case every delegating override
    /// below leaves its parameter untouched.
    /// </summary>
    internal Nhanes_III_Wang_Caucasian(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) 
        : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
    {
    }

    #region SPIRO

    /// <summary>
    /// Male age bands by whole years are under 6, 6 to 18 from the table, 19 alone, then 20 and
    /// over. Females have no separate 19 band, so a 19-year-old woman uses the adult equation. In
    /// every band the lower limit and z-score are derived from the prediction, so the prediction
    /// must be set first.
    /// </summary>
    internal override void FVC(ParameterSpiro pParameter)
    {
        // Casting both sides to int compares the enum's underlying values. There is no default
        // case, so an unrecognised sex leaves PredictedValue, LlnValue and zScoreValue exactly as
        // they were on entry.
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // The cast truncates toward zero, so an age of 5.9 still counts as 5 and stays in
                // this band; 6.0 moves to the table band.
                if ((int)PatientAge < 6)
                {
                    // The linear age term uses PatientAge as it is, but the squared term uses the
                    // truncated whole age, so 5.5 years gives 0.20415 × 5.5 but 0.010133 × 25. For
                    // age 5 and height 110: -0.2584 - 1.02075 + 0.25333 + 2.25568 ≈ 1.23 before
                    // correction.
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    // Keeps the uncorrected prediction, because the next line overwrites
                    // PredictedValue. The correction receives the whole parameter only after this
                    // value has been stored in it, so the assignment above must come first.
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The factor the correction applied, reused below so the lower limit moves
                    // with the prediction; an unchanged prediction gives a ratio of 1. A raw
                    // prediction of exactly zero makes this a double division by zero, which
                    // yields infinity or NaN rather than an exception.
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // The same polynomial with a smaller height-squared coefficient (0.00015695
                    // instead of 0.00018642), scaled by the correction ratio. The limit therefore
                    // sits below the prediction by a gap of 0.00002947 × height², which widens as
                    // height grows.
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    // A zero or negative measured value means nothing was measured. zScoreValue is
                    // then left with whatever it held before, not cleared.
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The spread grows with height squared. At height 110 the divisor is
                        // 0.0000179149 × 12100 ≈ 0.217, so a measurement 0.2 below the prediction
                        // scores about -0.92.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                      (0.000017914893617021277 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // Table band: ReadALFA and ReadBETA supply coefficients for this parameter,
                    // patient and age, and the prediction is 2.718 raised to alpha + beta ×
                    // ln(height / 100). Height must be positive: Math.Log of zero is negative
                    // infinity and of a negative number is NaN, and either carries through to
                    // every result.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    // The corrected value simply replaces the raw one. No ratio is kept, because
                    // the lower limit below is a fixed offset rather than a scaled polynomial.
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The limit is the corrected prediction minus a fixed 0.18095, so in this band
                    // the gap does not depend on height or age.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The divisor is fixed at 0.11: a measurement 0.22 below the prediction
                        // scores -2.0 at any height.
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    // Age 19 only, because the band needs a whole age above 18 and below 20. It
                    // reuses the under-6 polynomial. The two branches are separate copies, so they
                    // stay equal only if they are edited together.
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // Adults from whole age 20. For age 40 and height 175: -0.1933 + 0.0256 -
                    // 0.4304 + 5.70911 ≈ 5.111 before correction.
                    pParameter.PredictedValue = -0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: -0.1933 + 0.0256 - 0.4304 + 4.80659 ≈
                    // 4.208, about 0.90 below the 5.111 prediction.
                    pParameter.LlnValue = (-0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // At height 175 the divisor is 0.0000179149 × 30625 ≈ 0.549, so a measured
                        // 4.6 against 5.111 gives (4.6 - 5.111) / 0.549 ≈ -0.93.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                      (0.000017914893617021277 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                // Female bands are under 6, 6 to 18 from the table, and 19 upward. Unlike the male
                // case, the adult equation already covers age 19.
                if ((int)PatientAge < 6)
                {
                    // No squared age term in this band; the full fractional age enters only
                    // linearly. For age 5 and height 110: -1.2082 + 0.2955 + 1.79262 ≈ 0.880.
                    pParameter.PredictedValue = -1.2082 + 0.0591 * PatientAge + 0.00014815 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.2082 + 0.0591 * PatientAge + 0.00012198 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // The expression is identical to the male table band. Any difference in the
                    // prediction therefore comes only from the coefficients ReadALFA and ReadBETA
                    // return for this patient.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The female offset 0.1883525 replaces the male 0.18095, and the z-score below
                    // divides by 0.1145 instead of 0.11.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                    }
                }
                else
                {
                    // For age 40 and height 165: -0.356 + 0.748 - 0.6112 + 4.03338 ≈ 3.814 before
                    // correction.
                    pParameter.PredictedValue = -0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00014815 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: -0.356 + 0.748 - 0.6112 + 3.32091 ≈
                    // 3.102, about 0.71 below the prediction.
                    pParameter.LlnValue = (-0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00012198 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // At height 165 the divisor is 0.0000159088 × 27225 ≈ 0.433, so a measured
                        // 3.5 scores (3.5 - 3.814) / 0.433 ≈ -0.73.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Same band layout and correction steps as FVC, with first-second coefficients. The adult male
    /// and female polynomials here are the ones ELA solves backward for lung age. If they are
    /// changed here but not there, lung age stops matching the predicted curve.
    /// </summary>
    internal override void FEV1(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge < 6)
                {
                    // The age-19 band below repeats this polynomial. For age 5 and height 110:
                    // -0.7453 - 0.2053 + 0.11193 + 1.70586 ≈ 0.867 before correction.
                    pParameter.PredictedValue = -0.7453 - 0.04106 * PatientAge +
                                                0.004477 * Math.Pow((int)PatientAge,
                                                    2) + 0.00014098 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.7453 - 0.04106 * PatientAge + 0.004477 *
                        Math.Pow((int)PatientAge, 2) + 0.00011607 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // At height 110 the divisor is 0.0000151429 × 12100 ≈ 0.183, so a
                        // measurement 0.1 below the prediction scores about -0.55.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                      (0.000015142857142857142 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // The table expression matches FVC's. The value differs from FVC only through
                    // what ReadALFA and ReadBETA return when given this parameter.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The male table band uses a fixed offset of 0.185885 here and, below, a
                    // divisor of 0.113.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.185885;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.113;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    // For age 19 and height 180: -0.7453 - 0.78014 + 1.61620 + 4.56775 ≈ 4.659.
                    // The lower limit with 0.00011607 gives ≈ 3.851, and the z-score divisor is ≈
                    // 0.491.
                    pParameter.PredictedValue = -0.7453 - 0.04106 * PatientAge +
                                                0.004477 * Math.Pow((int)PatientAge,
                                                    2) + 0.00014098 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.7453 - 0.04106 * PatientAge + 0.004477 *
                        Math.Pow((int)PatientAge, 2) + 0.00011607 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) /
                                      (0.000015142857142857142 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // Adult male, age 40 and height 175: 0.5536 - 0.5212 - 0.2752 + 4.31751 ≈
                    // 4.075 before correction.
                    pParameter.PredictedValue = 0.5536 - 0.01303 * PatientAge - 0.000172 *
                        Math.Pow((int)PatientAge, 2) + 0.00014098 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: 0.5536 - 0.5212 - 0.2752 + 3.55464 ≈
                    // 3.312.
                    pParameter.LlnValue = (0.5536 - 0.01303 * PatientAge - 0.000172 *
                        Math.Pow((int)PatientAge, 2) + 0.00011607 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The divisor is 0.0000151429 × 30625 ≈ 0.464, so a measured 3.5 gives
                        // (3.5 - 4.075) / 0.464 ≈ -1.24.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                // Female bands match the female FVC ones: under 6, 6 to 18, then 19 and over.
                if ((int)PatientAge < 6)
                {
                    // Only a linear age term. For age 5 and height 110: -0.871 + 0.32685 + 1.39102
                    // ≈ 0.847 before correction.
                    pParameter.PredictedValue = -0.871 + 0.06537 * PatientAge + 0.00011496 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.871 + 0.06537 * PatientAge + 0.00009283 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The female table offset is 0.1890105, paired with a divisor of 0.1149 below.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1890105;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1149;
                    }
                }
                else
                {
                    // Adult female, age 50 and height 160: 0.4333 - 0.1805 - 0.485 + 2.94298 ≈
                    // 2.711. ELA's female branch inverts exactly these coefficients.
                    pParameter.PredictedValue = 0.4333 - 0.00361 * PatientAge -
                                                0.000194 * Math.Pow((int)PatientAge,
                                                    2) + 0.00011496 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: 0.4333 - 0.1805 - 0.485 + 2.37645 ≈
                    // 2.144.
                    pParameter.LlnValue = (0.4333 - 0.00361 * PatientAge - 0.000194 *
                        Math.Pow((int)PatientAge, 2) + 0.00009283 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // At height 160 the divisor is 0.0000134529 × 25600 ≈ 0.344, so a measured
                        // 2.4 against 2.711 scores about -0.90.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Two bands per sex and no table band: males split at whole age 20, females at 18. Within a
    /// sex, both bands share the height-squared coefficients for prediction, lower limit and
    /// spread, so only the age terms change at the split.
    /// </summary>
    internal override void PEF(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // Covers every male under 20, including the under-6 and 6-to-18 ranges that the
                // volume parameters handle separately.
                if ((int)PatientAge < 20)
                {
                    // For age 15 and height 170: -0.5962 - 1.85355 + 2.95538 + 7.21402 ≈ 7.720
                    // before correction; the squared age term again uses the whole age.
                    pParameter.PredictedValue = -0.5962 - 0.12357 * PatientAge + 0.013135 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.5962 - 0.12357 * PatientAge + 0.013135 *
                        Math.Pow((int)PatientAge, 2) + 0.00017635 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // Adult male, age 40 and height 175: 1.0523 + 3.3088 - 2.0816 + 7.64461 ≈
                    // 9.924 before correction.
                    pParameter.PredictedValue = 1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: 1.0523 + 3.3088 - 2.0816 + 5.40072 ≈
                    // 7.680, about 2.24 below the prediction.
                    pParameter.LlnValue = (1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00017635 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The divisor is 0.0000445410 × 30625 ≈ 1.364, so a measured 9 scores (9 -
                        // 9.924) / 1.364 ≈ -0.68.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                // The female threshold is 18, so an 18-year-old woman already uses the adult
                // equation, while a male stays on the younger one until 20.
                if ((int)PatientAge < 18)
                {
                    // For age 12 and height 150: -3.6181 + 7.27728 - 2.42582 + 4.19018 ≈ 5.424
                    // before correction.
                    pParameter.PredictedValue = -3.6181 + 0.60644 * PatientAge - 0.016846 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-3.6181 + 0.60644 * PatientAge -
                                           0.016846 * Math.Pow((int)PatientAge,
                                               2) + 0.00012148 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // Adult female, age 40 and height 165: 0.9267 + 2.7716 - 1.6496 + 5.07011 ≈
                    // 7.119 before correction.
                    pParameter.PredictedValue = 0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00012148 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // At height 165 the divisor is 0.0000393617 × 27225 ≈ 1.072, so a measured
                        // 6 against 7.119 scores about -1.04.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Has no equation of its own: both sexes hand the parameter to the fallback provider. With no
    /// provider, the null-conditional call does nothing and the parameter stays as it came in. A
    /// sex outside the two cases is not forwarded at all.
    /// </summary>
    internal override void FEF75(ParameterSpiro pParameter)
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
    /// Mid-expiratory flow uses the table only from age 8. Males split at under 8, 8 to 18, 19, and
    /// 20 upward; females at under 8, 8 to 18, and 19 upward.
    /// </summary>
    internal override void FEF2575(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // Children under 8, not under 6 as for the volumes, use the polynomial here, so a
                // 7-year-old is predicted by formula rather than from the table.
                if ((int)PatientAge < 8)
                {
                    // The male young band has only a linear age term. For age 7 and height 120:
                    // -1.0863 + 0.97573 + 1.48968 ≈ 1.379 before correction.
                    pParameter.PredictedValue = -1.0863 + 0.13939 * PatientAge +
                                                0.00010345 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: -1.0863 + 0.97573 + 0.76234 ≈ 0.652.
                    // The height coefficient is about half the predicted one, so the gap widens
                    // quickly with height.
                    pParameter.LlnValue = (-1.0863 + 0.13939 * PatientAge + 0.00005294 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000030705167173252283 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 8 && (int)PatientAge <= 18)
                {
                    // Table band from age 8. The expression is the same as for the volume
                    // parameters and differs only in the coefficients returned.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The offset 0.36848000000000003 is used for both sexes. The z-score divisor
                    // differs: 0.224 here and 0.2244 for females.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.36848000000000003;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.224;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    // Age 19 repeats the under-8 male polynomial, including its lower-limit
                    // coefficient 0.00005294 and its spread.
                    pParameter.PredictedValue = -1.0863 + 0.13939 * PatientAge +
                                                0.00010345 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.0863 + 0.13939 * PatientAge + 0.00005294 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000030705167173252283 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // Adult male, age 40 and height 175: 2.7006 - 1.998 + 3.16816 ≈ 3.871. There
                    // is no squared age term.
                    pParameter.PredictedValue = 2.7006 - 0.04995 * PatientAge +
                                                0.00010345 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: 2.7006 - 1.998 + 1.62129 ≈ 2.324.
                    pParameter.LlnValue = (2.7006 - 0.04995 * PatientAge + 0.00005294 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The divisor is 0.0000307052 × 30625 ≈ 0.940, so a measured 3.0 against
                        // 3.871 scores about -0.93.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000030705167173252283 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                // The female young band runs to age 7, like the male one, but its polynomial has a
                // squared age term.
                if ((int)PatientAge < 8)
                {
                    // For age 7 and height 120: -2.5284 + 3.6743 - 0.75014 + 1.00541 ≈ 1.401
                    // before correction.
                    pParameter.PredictedValue = -2.5284 + 0.5249 * PatientAge - 0.015309 *
                        Math.Pow((int)PatientAge, 2) + 0.00006982 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-2.5284 + 0.5249 * PatientAge - 0.015309 *
                        Math.Pow((int)PatientAge, 2) + 0.00002302 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000028449848024316108 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 8 && (int)PatientAge <= 18)
                {
                    // Same table expression as the male band, only split over more lines.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) *
                        Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // The same offset as the male table band. It is applied to the corrected
                    // prediction, so the limit shifts with the correction by the same absolute
                    // amount.
                    pParameter.LlnValue = pParameter.PredictedValue - 0.36848000000000003;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // A measurement 0.4488 below the prediction scores exactly -2.0 with this
                        // divisor.
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2244;
                    }
                }
                else
                {
                    // Adult female, age 40 and height 165: 2.367 - 0.7616 - 0.32 + 1.90085 ≈ 3.186
                    // before correction.
                    pParameter.PredictedValue = 2.367 - 0.01904 * PatientAge - 0.0002 *
                        Math.Pow((int)PatientAge, 2) + 0.00006982 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (2.367 - 0.01904 * PatientAge - 0.0002 *
                        Math.Pow((int)PatientAge, 2) + 0.00002302 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // At height 165 the divisor is 0.0000284498 × 27225 ≈ 0.775, so a measured
                        // 2.5 against 3.186 scores about -0.89.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000028449848024316108 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Delegates without the sex switch that the other fallbacks use, so a patient of any sex is
    /// forwarded. A null provider leaves the parameter unchanged.
    /// </summary>
    internal override void FET(ParameterSpiro pParameter)
    {
        // Não tem
        SecondaryPredictedProvider?.FET(pParameter);
    }

    /// <summary>
    /// A ratio stored as a percentage. The table band multiplies the exponential by 100, and the
    /// adult lines are already in percent, linear in age and independent of height. There is no
    /// under-6 band, so young children share the linear equation with adults.
    /// </summary>
    internal override void FEV1_FVC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:

                // Only whole ages 6 to 18 use the table; every other age, including under 6 and
                // 19, goes to the linear equation.
                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // The table value is a fraction and is scaled to percent before the
                    // correction, so the stored prediction is in percent in both branches.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    // A fixed offset of 10.857 percentage points below the corrected prediction
                    // for males.
                    pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // Dividing by 0.066 and then by 100 is the same as dividing by 6.6. A
                        // prediction of 85 with a measurement of 80 gives -5 / 6.6 ≈ -0.76.
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                    }
                }
                else
                {
                    // For age 40: 88.066 - 8.264 = 79.802 before correction; height plays no part.
                    pParameter.PredictedValue = 88.066 - 0.2066 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // For age 40: 78.388 - 8.264 = 70.124. With a ratio of 1 the limit is a
                    // constant 9.678 below the prediction at every age.
                    pParameter.LlnValue = (78.388 - 0.2066 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The spread is a constant 5.8833, so a measured 75 against 79.802 scores
                        // (75 - 79.802) / 5.8833 ≈ -0.82.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.883282674772037;
                    }
                }

                break;

            case (int)GenderCode.Female:
                // The female table band uses an offset of 10.3635 and a divisor of 0.063, which is
                // an effective divisor of 6.3 in percent.
                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063 / 100;
                    }
                }
                else
                {
                    // For age 40: 90.809 - 8.5 = 82.309 before correction. The limit below gives
                    // 81.015 - 8.5 = 72.515, and the spread is 5.9538.
                    pParameter.PredictedValue = 90.809 - 0.2125 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (81.015 - 0.2125 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.953799392097265;
                    }
                }

                break;
        }
    }


    /// <summary>
    /// Six-second volume, with the same band layout as FVC and its own polynomial coefficients. Its
    /// table band uses the same offsets and divisors as FVC's: 0.18095 and 0.11 for males,
    /// 0.1883525 and 0.1145 for females.
    /// </summary>
    internal override void FEV6(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge < 6)
                {
                    // For age 5 and height 110: -0.3119 - 0.9306 + 0.24293 + 2.20075 ≈ 1.201
                    // before correction.
                    pParameter.PredictedValue = -0.3119 - 0.18612 * PatientAge + 0.009717 *
                        Math.Pow((int)PatientAge, 2) + 0.00018188 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.3119 - 0.18612 * PatientAge + 0.009717 *
                        Math.Pow((int)PatientAge, 2) + 0.00015323 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001741641337386018 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // The table expression is shared with the other volumes; only the returned
                    // coefficients make it specific to this parameter.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    // Age 19 reuses the under-6 male prediction polynomial.
                    pParameter.PredictedValue = -0.3119 - 0.18612 * PatientAge + 0.009717 *
                        Math.Pow((int)PatientAge, 2) + 0.00018188 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.3119 - 0.18612 * PatientAge + 0.009717 *
                        Math.Pow((int)PatientAge, 2) + 0.00015323 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001741641337386018 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // Adult male, age 40 and height 175: 0.1102 - 0.3368 - 0.3568 + 5.57008 ≈
                    // 4.987 before correction.
                    pParameter.PredictedValue = 0.1102 - 0.00842 * PatientAge - 0.000223 *
                        Math.Pow((int)PatientAge, 2) + 0.00018188 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: 0.1102 - 0.3368 - 0.3568 + 4.69267 ≈
                    // 4.109.
                    pParameter.LlnValue = (0.1102 - 0.00842 * PatientAge - 0.000223 *
                        Math.Pow((int)PatientAge, 2) + 0.00015323 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The divisor is 0.0000174164 × 30625 ≈ 0.533, so a measured 4.5 against
                        // 4.987 scores about -0.91.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001741641337386018 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge < 6)
                {
                    // For age 5 and height 110: -1.1925 + 0.3272 + 1.74180 ≈ 0.876 before
                    // correction.
                    pParameter.PredictedValue = -1.1925 + 0.06544 * PatientAge + 0.00014395 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.1925 + 0.06544 * PatientAge + 0.00011827 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015610942249240124 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                    }
                }
                else
                {
                    // Adult female, age 40 and height 165: -0.1373 + 0.5268 - 0.5632 + 3.91904 ≈
                    // 3.745 before correction.
                    pParameter.PredictedValue = -0.1373 + 0.01317 * PatientAge - 0.000352 *
                        Math.Pow((int)PatientAge, 2) + 0.00014395 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.1373 + 0.01317 * PatientAge - 0.000352 *
                        Math.Pow((int)PatientAge, 2) + 0.00011827 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015610942249240124 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Three-second volume derived from FVC's equations. Every prediction is the matching FVC value
    /// times 0.95. In the polynomial bands the lower limit carries the same 0.95, and the z-score
    /// multiplies the difference by 1.05 before dividing by FVC's height-based spread.
    /// </summary>
    internal override void FEV3(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge < 6)
                {
                    // The 0.95 scaling is applied before the correction, so oldValue and the ratio
                    // are both taken on the scaled value.
                    pParameter.PredictedValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2)) * 0.95;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // Scales FVC's lower-limit polynomial by 0.95 and then by the correction
                    // ratio.
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          0.95 * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // At height 175 FVC's divisor is ≈ 0.549, so a difference of -0.3 gives
                        // -0.3 × 1.05 / 0.549 ≈ -0.57.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05 /
                                      (0.000017914893617021277 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // The table prediction is times 0.95. The lower limit and z-score in this band
                    // use the same fixed offset and divisor as FVC's table band.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 0.95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    pParameter.PredictedValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2)) *
                                                0.95;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          0.95 * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) *
                                      1.05 / (0.000017914893617021277 *
                                              Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // Adult male, age 40 and height 175: 0.95 × 5.111 ≈ 4.855 before correction.
                    pParameter.PredictedValue = (-0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2)) *
                                                0.95;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    // With the same inputs and a ratio of 1: 0.95 × 4.208 ≈ 3.998.
                    pParameter.LlnValue = (-0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          0.95 * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) *
                                      1.05 / (0.000017914893617021277 *
                                              Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = (-1.2082 + 0.0591 * PatientAge + 0.00014815 *
                        Math.Pow(Patient.Height, 2)) * 0.95;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.2082 + 0.0591 * PatientAge + 0.00012198 *
                        Math.Pow(Patient.Height, 2)) *
                                          0.95 * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) *
                                      1.05 / (0.000015908814589665653 *
                                              Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 0.95;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                    }
                }
                else
                {
                    // Adult female, age 40 and height 165: 0.95 × 3.814 ≈ 3.623 before correction.
                    pParameter.PredictedValue = (-0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00014815 * Math.Pow(Patient.Height, 2)) * 0.95;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00012198 * Math.Pow(Patient.Height, 2)) *
                                          0.95 * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) *
                                      1.05 / (0.000015908814589665653 *
                                              Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// A percent ratio laid out like FEV1_FVC. It shares that method's table offsets and divisors
    /// but has its own adult lines. Ages 6 to 18 use the table, and all others use the linear
    /// equation.
    /// </summary>
    internal override void FEV1_FEV6(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // The table fraction is scaled to percent before the correction, as in
                    // FEV1_FVC.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                    }
                }
                else
                {
                    // For age 40: 87.34 - 5.528 = 81.812. The limit below is 78.372 - 5.528 =
                    // 72.844.
                    pParameter.PredictedValue = 87.34 - 0.1382 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (78.372 - 0.1382 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        // The spread is a constant 5.4517, so a measured 78 against 81.812 scores
                        // about -0.70.
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.451671732522796;
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063 / 100;
                    }
                }
                else
                {
                    // For age 40: 90.107 - 6.252 = 83.855, with a limit of 75.055 and a spread of
                    // 5.3495.
                    pParameter.PredictedValue = 90.107 - 0.1563 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (81.307 - 0.1563 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.349544072948329;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Like FEF75, both sexes defer to the fallback provider, and an unmatched sex or a null
    /// provider leaves the parameter untouched.
    /// </summary>
    internal override void FEF25(ParameterSpiro pParameter)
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
    /// No equations here either. The fallback, when present, is the only thing that writes
    /// predicted values for this parameter.
    /// </summary>
    internal override void FEF50(ParameterSpiro pParameter)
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
    /// Inspiratory vital capacity uses FVC's coefficients, offsets and divisors unchanged in every
    /// band. The two methods are separate copies and give equal results only while both are kept in
    /// step.
    /// </summary>
    internal override void FIVC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // Same under-6 male band as FVC, including the full-age linear term and the
                // whole-age square.
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // Any difference from FVC in this band comes only from what the table returns
                    // for this parameter.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // For age 40 and height 175 this gives the same ≈ 5.111 as adult FVC before
                    // correction.
                    pParameter.PredictedValue = -0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                // Female bands as for FVC: under 6, 6 to 18, then 19 upward.
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -1.2082 + 0.0591 * PatientAge + 0.00014815 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.2082 + 0.0591 * PatientAge + 0.00012198 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                    }
                }
                else
                {
                    // For age 40 and height 165 this gives the same ≈ 3.814 as adult female FVC.
                    pParameter.PredictedValue = -0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00014815 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00012198 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// First-second inspiratory volume reuses FEV1's coefficients, offsets and divisors in every
    /// band, so the two give the same numbers for the same patient unless the correction or the
    /// table treats them differently.
    /// </summary>
    internal override void FIV1(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge < 6)
                {
                    // Same as FEV1's under-6 male polynomial: age 5 and height 110 give ≈ 0.867
                    // before correction.
                    pParameter.PredictedValue = -0.7453 - 0.04106 * PatientAge +
                                                0.004477 * Math.Pow((int)PatientAge,
                                                    2) + 0.00014098 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.7453 - 0.04106 * PatientAge + 0.004477 *
                        Math.Pow((int)PatientAge, 2) + 0.00011607 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.185885;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.113;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    pParameter.PredictedValue = -0.7453 - 0.04106 * PatientAge +
                                                0.004477 * Math.Pow((int)PatientAge,
                                                    2) + 0.00014098 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.7453 - 0.04106 * PatientAge + 0.004477 *
                        Math.Pow((int)PatientAge, 2) + 0.00011607 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // For age 40 and height 175 this gives ≈ 4.075, as for adult FEV1.
                    pParameter.PredictedValue = 0.5536 - 0.01303 * PatientAge - 0.000172 *
                        Math.Pow((int)PatientAge, 2) + 0.00014098 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (0.5536 - 0.01303 * PatientAge - 0.000172 *
                        Math.Pow((int)PatientAge, 2) + 0.00011607 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -0.871 + 0.06537 * PatientAge + 0.00011496 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.871 + 0.06537 * PatientAge + 0.00009283 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1890105;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1149;
                    }
                }
                else
                {
                    // For age 50 and height 160 this gives ≈ 2.711, as for adult female FEV1.
                    pParameter.PredictedValue = 0.4333 - 0.00361 * PatientAge -
                                                0.000194 * Math.Pow((int)PatientAge,
                                                    2) + 0.00011496 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (0.4333 - 0.00361 * PatientAge - 0.000194 *
                        Math.Pow((int)PatientAge, 2) + 0.00009283 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// A percent ratio with exactly the same table offsets, divisors and adult lines as FEV1_FVC.
    /// </summary>
    internal override void FIV1_FIVC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    // The table fraction times 100 before the correction, keeping the stored value
                    // in percent.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                    }
                }
                else
                {
                    // For age 50: 88.066 - 10.33 = 77.736, with a limit of 78.388 - 10.33 =
                    // 68.058.
                    pParameter.PredictedValue = 88.066 - 0.2066 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (78.388 - 0.2066 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.883282674772037;
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063 / 100;
                    }
                }
                else
                {
                    // For age 30: 90.809 - 6.375 = 84.434, with a limit of 81.015 - 6.375 =
                    // 74.640.
                    pParameter.PredictedValue = 90.809 - 0.2125 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (81.015 - 0.2125 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.953799392097265;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Peak inspiratory flow shares PEF's equations and age splits: males at 20, females at 18.
    /// There is no table band.
    /// </summary>
    internal override void PIF(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // Every male under 20 uses this polynomial. For age 15 and height 170 it gives ≈
                // 7.720, as for PEF.
                if ((int)PatientAge < 20)
                {
                    pParameter.PredictedValue = -0.5962 - 0.12357 * PatientAge + 0.013135 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.5962 - 0.12357 * PatientAge +
                                           0.013135 * Math.Pow((int)PatientAge,
                                               2) + 0.00017635 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    pParameter.PredictedValue = 1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00017635 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                // As in PEF, an 18-year-old woman already takes the adult equation.
                if ((int)PatientAge < 18)
                {
                    pParameter.PredictedValue = -3.6181 + 0.60644 * PatientAge - 0.016846 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-3.6181 + 0.60644 * PatientAge -
                                           0.016846 * Math.Pow((int)PatientAge,
                                               2) + 0.00012148 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    pParameter.PredictedValue = 0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00012148 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// A percent ratio using FEV1_FVC's numbers unchanged: the table for ages 6 to 18, the linear
    /// equation otherwise.
    /// </summary>
    internal override void FEV1_VC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:

                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10.857;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066 / 100;
                    }
                }
                else
                {
                    // For age 60: 88.066 - 12.396 = 75.670, with a limit of 78.388 - 12.396 =
                    // 65.992.
                    pParameter.PredictedValue = 88.066 - 0.2066 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (78.388 - 0.2066 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.883282674772037;
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) * 100;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063 / 100;
                    }
                }
                else
                {
                    pParameter.PredictedValue = 90.809 - 0.2125 * PatientAge;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (81.015 - 0.2125 * PatientAge) * ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.953799392097265;
                    }
                }

                break;
        }
    }

    /// <summary>
    /// A fixed 95 percent for both sexes at every age, with no z-score. The lower limit is set to
    /// the same 95.
    /// </summary>
    internal override void FEV3_FVC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // The value has to be in PredictedValue before the correction runs, because the
                // correction is handed the parameter, not the number.
                pParameter.PredictedValue = 95;
                pParameter.PredictedValue =
                    VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                // Assigned after the correction and not scaled by it, so the limit stays at 95
                // whatever the correction does to the prediction.
                pParameter.LlnValue = 95;
                break;

            case (int)GenderCode.Female:
                pParameter.PredictedValue = 95;
                pParameter.PredictedValue =
                    VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                pParameter.LlnValue = 95;
                break;
        }
    }

    #endregion



    #region SLOW SPIRO

    /// <summary>
    /// Expiratory vital capacity uses FVC's equations, offsets and divisors band for band.
    /// </summary>
    internal override void EVC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // For age 5 and height 110 this gives ≈ 1.23 before correction, as for FVC.
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                  Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // For age 40 and height 175: ≈ 5.111 predicted and ≈ 4.208 lower limit with a
                    // ratio of 1.
                    pParameter.PredictedValue = -0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -1.2082 + 0.0591 * PatientAge + 0.00014815 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.2082 + 0.0591 * PatientAge + 0.00012198 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                    }
                }
                else
                {
                    // For age 40 and height 165: ≈ 3.814 predicted and ≈ 3.102 lower limit with a
                    // ratio of 1.
                    pParameter.PredictedValue = -0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00014815 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00012198 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Inspiratory vital capacity here is again FVC's equations in every band.
    /// </summary>
    internal override void IVC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // The adult male branch matches FVC's: age 60 and height 170 give -0.1933 +
                    // 0.0384 - 0.9684 + 5.38754 ≈ 4.264.
                    pParameter.PredictedValue = -0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -1.2082 + 0.0591 * PatientAge + 0.00014815 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.2082 + 0.0591 * PatientAge + 0.00012198 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                    }
                }
                else
                {
                    // The adult female branch matches FVC's; the age-19 case also lands here.
                    pParameter.PredictedValue = -0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00014815 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00012198 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Inspiratory capacity starts from the vital-capacity expressions and adds an age- and
    /// height-dependent adjustment. The male table band splits at 11 and the female one at 10. Only
    /// PredictedValue is written: there is no lower limit and no z-score, so those fields keep
    /// whatever values they held.
    /// </summary>
    internal override void IC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // Males under 6 take FVC's polynomial minus the difference of two height powers.
                if ((int)PatientAge < 6)
                {
                    // The adjustment is height^3.298 / 7974482 minus height^3.099 / 6172840,
                    // subtracted from the volume. At height 100 that is about 0.495 - 0.256 ≈
                    // 0.24.
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 * Math.Pow((int)PatientAge,
                        2) + 0.00018642 * Math.Pow(Patient.Height, 2) -
                                                (Math.Pow(Patient.Height, 3.298) / 7974482 - Math.Pow(Patient.Height, 3.099) / 6172840);
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 11)
                {
                    // Males 6 to 11 take the table value minus the same height-power adjustment as
                    // under 6.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) -
                        (Math.Pow(Patient.Height, 3.298) / 7974482 - Math.Pow(Patient.Height, 3.099) / 6172840);
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else if ((int)PatientAge > 11 && (int)PatientAge <= 18)
                {

                    // Males 12 to 18 take the table value plus 2.45 - 0.0256 × height + 0.0117 ×
                    // age, with the full fractional age in the last term.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) +
                                                2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    // Age 19 takes the under-6 polynomial with the same linear adjustment as the
                    // 12-to-18 band.
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2) + 2.45 - 0.0256 *
                        Patient.Height + 0.0117 * PatientAge;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else
                {
                    // For adults, age 40 and height 175 give 5.111 + 2.45 - 4.48 + 0.468 ≈ 3.549
                    // before correction.
                    pParameter.PredictedValue = -0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2) + 2.45 - 0.0256 *
                        Patient.Height + 0.0117 * PatientAge;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }

                break;

            case (int)GenderCode.Female:
                // The female splits are under 6, 6 to 10, 11 to 18, then 19 upward.
                if ((int)PatientAge < 6)
                {
                    // For age 5 and height 110: -1.2082 + 0.2955 + 1.79262 + 1.373 - 1.6434 ≈
                    // 0.610 before correction. This adjustment has no age term.
                    pParameter.PredictedValue = -1.2082 + 0.0591 * PatientAge + 0.00014815 *
                        Math.Pow(Patient.Height, 2) + 1.373 - 0.01494 * Patient.Height;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 10)
                {
                    // Girls 6 to 10 add the same age-free adjustment, 1.373 - 0.01494 × height, to
                    // the table value.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) +
                                                1.373 - 0.01494 * Patient.Height;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else if ((int)PatientAge > 10 && (int)PatientAge <= 18)
                {
                    // From 11 the adjustment becomes 0.761 - 0.01632 × height + 0.017 × age, which
                    // the adult branch also uses.
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100)) +
                                                0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }
                else
                {
                    // For age 40 and height 165: 3.814 + 0.761 - 2.6928 + 0.68 ≈ 2.562 before
                    // correction.
                    pParameter.PredictedValue = -0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00014815 * Math.Pow(Patient.Height, 2) + 0.761 -
                                                0.01632 * Patient.Height + 0.017 * PatientAge;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                }

                break;
        }
    }

    /// <summary>
    /// Vital capacity uses FVC's equations band for band. IC's adult and age-19 bands start from
    /// this same polynomial.
    /// </summary>
    internal override void VC(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // For age 5 and height 110 this gives ≈ 1.23 before correction, as for FVC.
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.18095;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                    }
                }
                else if ((int)PatientAge > 18 && (int)PatientAge < 20)
                {
                    pParameter.PredictedValue = -0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.2584 - 0.20415 * PatientAge + 0.010133 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // For age 70 and height 170: -0.1933 + 0.0448 - 1.3181 + 5.38754 ≈ 3.921
                    // before correction.
                    pParameter.PredictedValue = -0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00018642 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.1933 + 0.00064 * PatientAge - 0.000269 *
                        Math.Pow((int)PatientAge, 2) + 0.00015695 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                if ((int)PatientAge < 6)
                {
                    pParameter.PredictedValue = -1.2082 + 0.0591 * PatientAge + 0.00014815 *
                        Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-1.2082 + 0.0591 * PatientAge + 0.00012198 *
                        Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }
                else if ((int)PatientAge >= 6 && (int)PatientAge <= 18)
                {
                    pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) +
                        Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100));
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                    }
                }
                else
                {
                    // For age 70 and height 160: -0.356 + 1.309 - 1.8718 + 3.79264 ≈ 2.874 before
                    // correction.
                    pParameter.PredictedValue = -0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00014815 * Math.Pow(Patient.Height, 2);
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.356 + 0.0187 * PatientAge - 0.000382 *
                        Math.Pow((int)PatientAge, 2) + 0.00012198 * Math.Pow(Patient.Height, 2)) *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 *
                                                                     Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Expiratory reserve comes only from the fallback; without it, nothing is written.
    /// </summary>
    internal override void ERV(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                SecondaryPredictedProvider?.ERV(pParameter);
                break;

            case (int)GenderCode.Female:
                SecondaryPredictedProvider?.ERV(pParameter);
                break;
        }
    }

    /// <summary>
    /// Maximum voluntary ventilation is also left entirely to the fallback provider, for both
    /// sexes.
    /// </summary>
    internal override void MVV(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                SecondaryPredictedProvider?.MVV(pParameter);
                break;

            case (int)GenderCode.Female:
                SecondaryPredictedProvider?.MVV(pParameter);
                break;
        }
    }

    /// <summary>
    /// Per-minute peak flow with PEF's age splits: males at 20, females at 18. In every band the
    /// correction ratio scales the lower limit, and a z-score is written only for a positive
    /// measurement.
    /// </summary>
    internal override void PEF60(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                if ((int)PatientAge < 20)
                {
                    pParameter.PredictedValue = (-0.5962 - 0.12357 * PatientAge + 0.013135 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2)) * 60;
                    // Holds the uncorrected flow so the same ratio can be applied to the lower
                    // limit two lines down.
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.5962 - 0.12357 * PatientAge + 0.013135 *
                        Math.Pow((int)PatientAge, 2) + 0.00017635 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 /
                                      (0.000051033434650455924 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    // The adult male branch keeps PEF's age terms unchanged.
                    pParameter.PredictedValue = (1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2)) * 60;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00017635 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 /
                                      (0.000051033434650455924 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }

                break;

            case (int)GenderCode.Female:
                // The female threshold is 18, as in PEF.
                if ((int)PatientAge < 18)
                {
                    pParameter.PredictedValue = (-3.6181 + 0.60644 * PatientAge - 0.016846 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2)) * 60;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-3.6181 + 0.60644 * PatientAge -
                                           0.016846 * Math.Pow((int)PatientAge,
                                               2) + 0.00012148 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 /
                                      (0.000051033434650455924 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }
                else
                {
                    pParameter.PredictedValue = (0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2)) * 60;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00012148 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60 /
                                      (0.000051033434650455924 *
                                       Math.Pow(Patient.Height, 2));
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Per-minute inspiratory peak flow. Its prediction and lower-limit expressions and its age
    /// splits are the same as PEF60's.
    /// </summary>
    internal override void PIF60(ParameterSpiro pParameter)
    {
        switch ((int)Patient.Gender)
        {
            case (int)GenderCode.Male:
                // Males under 20 use this branch, including school ages, since there is no table
                // band.
                if ((int)PatientAge < 20)
                {
                    pParameter.PredictedValue = (-0.5962 - 0.12357 * PatientAge + 0.013135 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2)) * 60;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-0.5962 - 0.12357 * PatientAge + 0.013135 *
                        Math.Pow((int)PatientAge, 2) + 0.00017635 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 *
                                                                     Math.Pow(Patient.Height, 2) * 60);
                    }
                }
                else
                {
                    pParameter.PredictedValue = (1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00024962 * Math.Pow(Patient.Height, 2)) * 60;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (1.0523 + 0.08272 * PatientAge - 0.001301 *
                        Math.Pow((int)PatientAge, 2) + 0.00017635 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 *
                                                                     Math.Pow(Patient.Height, 2) * 60);
                    }
                }

                break;

            case (int)GenderCode.Female:
                // Females under 18 use this branch; the adult branch below starts at 18.
                if ((int)PatientAge < 18)
                {
                    pParameter.PredictedValue = (-3.6181 + 0.60644 * PatientAge - 0.016846 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2)) * 60;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (-3.6181 + 0.60644 * PatientAge -
                                           0.016846 * Math.Pow((int)PatientAge,
                                               2) + 0.00012148 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue =
                            (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.0000364741641337386 *
                                                                                      Math.Pow(Patient.Height, 2) * 60);
                    }
                }
                else
                {
                    pParameter.PredictedValue = (0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00018623 * Math.Pow(Patient.Height, 2)) * 60;
                    var oldValue = pParameter.PredictedValue;
                    pParameter.PredictedValue =  VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    var ratioETNIA = pParameter.PredictedValue / oldValue;
                    pParameter.LlnValue = (0.9267 + 0.06929 * PatientAge - 0.001031 *
                        Math.Pow((int)PatientAge, 2) + 0.00012148 * Math.Pow(Patient.Height, 2)) * 60 *
                                          ratioETNIA;
                    if (pParameter.MeasuredValue > 0)
                    {
                        pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 *
                                                                     Math.Pow(Patient.Height, 2) * 60);
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Estimates lung age for patients aged 25 and over by solving their sex's adult FEV1 equation
    /// for age, using the corrected measured first-second volume and the patient's height. The
    /// estimate goes into MeasuredValue and the whole chronological age into PredictedValue. The
    /// volume is passed in as fev1MeasuredValue rather than read from pParameter.
    /// </summary>
    internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
    {
        switch ((int)Patient.Gender)
        {
            // For height 175 and a corrected FEV1 of 3.5: 0.00014098 × 30625 ≈ 4.3175, the bracket
            // is -3.5 + 0.5536 + 4.3175 ≈ 1.3711, the root is √(0.00016978 + 0.00094333) ≈
            // 0.03336, and (0.01303 - 0.03336) / -0.000344 ≈ 59.1, rounded to 59. Adult FEV1 at
            // age 59 is indeed about 3.50.
            case (int)GenderCode.Male:
                // Below 25 no estimate is made, and MeasuredValue keeps whatever it held on entry.
                // The clamps further down still apply to it if it is nonzero. The comparison uses
                // the fractional age, so 24.9 does not qualify.
                if (PatientAge >= 25)
                {
                    // Rearranging 0.5536 - 0.01303A - 0.000172A² + 0.00014098H² = F gives
                    // 0.000172A² + 0.01303A + (F - 0.5536 - 0.00014098H²) = 0. This line is the
                    // positive root (-b + √(b² - 4ac)) / 2a, with 4a = 0.000688 and 2a = 0.000344,
                    // written with both signs flipped. Math.Round rounds halves to even. A
                    // negative square-root argument yields NaN.
                    pParameter.MeasuredValue = Math.Round((0.01303 - Math.Sqrt(Math.Pow(0.01303, 2) -
                                                                               -0.000688 *
                                                                               (-VALNEVIA_ATS_EtnhicCorrection
                                                                                    .ethnicGroupCorrectionELA(
                                                                                        fev1MeasuredValue, Patient) +
                                                                                0.5536 + 0.00014098 *
                                                                                Math.Pow(Patient.Height, 2)))) / -0.000344);
                }

                break;

            case (int)GenderCode.Female:
                if (PatientAge >= 25)
                {
                    // The female version uses a = 0.000194 (4a = 0.000776, 2a = 0.000388) and b =
                    // 0.00361, matching the adult female FEV1 equation above.
                    pParameter.MeasuredValue = Math.Round((0.00361 - Math.Sqrt(Math.Pow(0.00361, 2) -
                                                                               -0.000776 *
                                                                               (-VALNEVIA_ATS_EtnhicCorrection
                                                                                    .ethnicGroupCorrectionELA(
                                                                                        fev1MeasuredValue, Patient) +
                                                                                0.4333 + 0.00011496 *
                                                                                Math.Pow(Patient.Height, 2)))) / -0.000388);
                }

                break;
        }

        // Zero counts as no estimate, so the clamps are skipped. A NaN estimate passes this test,
        // but every comparison with NaN is false, so the clamps leave it as NaN.
        if (pParameter.MeasuredValue != 0)
        {
            // Lung age is never reported younger than the whole chronological age: a 65-year-old
            // with the 59 from the worked case is reported as 65.
            pParameter.MeasuredValue = pParameter.MeasuredValue < (int)PatientAge
                ? (int)PatientAge : pParameter.MeasuredValue;
            // Capped at 95, so an estimate of 103 is stored as 95. The floor is applied first, so
            // a patient older than 95 is also reported as 95.
            pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
        }


        // Always set, even when no estimate was made, to the truncated age: 64.8 becomes 64.
        pParameter.PredictedValue = (int)PatientAge;
    }

    #endregion
}
