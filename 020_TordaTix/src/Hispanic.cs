/*
 * Each override takes one ParameterSpiro and fills it in place from the patient held by
 * BasePredicted. It switches on Patient.Gender, picks the age band that contains PatientAge and
 * writes a raw reference value into PredictedValue. That value is replaced by the return of an
 * ethnic-correction call, and LlnValue and, for a positive measurement, zScoreValue are then
 * derived from the corrected figure. The caller must fill MeasuredValue before the call, because
 * the z-score reads it and ELA overwrites it with an age. The class declares no fields, so every
 * method reads patient, age and height only through base members and keeps nothing between calls.
 */
using BradeRio;
using System;

namespace TordaTix
{
    /// <summary>
    /// Every age test is a half-open range from one band's lower edge to the next band's lower
    /// edge, and the last band is closed at 99, so at most one branch runs per call even though the
    /// tests are separate ifs rather than else-ifs. Ages below 0 or above 99, and genders other
    /// than MALE and FEMALE, match nothing: the parameter comes back with every field exactly as it
    /// arrived.
    /// </summary>
    internal class Hispanic : BasePredicted
    {
        /// <summary>
        /// Hands the patient, the optional reference date and the secondary provider straight to
        /// BasePredicted, always with true as the fourth argument, and sets nothing itself. Patient
        /// and PatientAge, which every method below reads, are therefore whatever the base exposes
        /// after this call.
        /// </summary>
        internal Hispanic(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, true) { }

        #region Capacidade Vital Forçada - FVC

        /// <summary>
        /// In every band the LLN offset is a fixed multiple of the z-score divisor on the line
        /// after it. The factor is 1.645 outside the 18–74 band (0.353 × 1.645 = 0.580685) and 1.64
        /// inside it (0.5438 × 1.64 = 0.891832). A measurement sitting exactly on LlnValue
        /// therefore scores z = −1.645, or −1.64 for adults, and changing a divisor without its
        /// offset breaks that link.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Boys move from the childhood to the adolescent equation at 12 and girls at 11. Both
            // sexes then share the edges at 18 and 75, as the band comments above each group
            // record.
            switch (Patient.Gender)
            {
                // Male branches: under 12 depends on height only, 12–17 adds a rising age term,
                // 18–74 uses a form centred on age 45 and height 160, and 75–99 is linear with a
                // falling age term.
                case GenderCode.Male:
                    // 0 - <12       12 - 17       18 - 74        75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Below 12 height is the only input. A height of 140 gives −3.3756 +
                        // 0.0409 × 140 = −3.3756 + 5.726 = 2.3504 before correction.
                        pParameter.PredictedValue = -3.3756 + (0.0409 * Patient.Height);
                        // The raw value is written into PredictedValue first because the
                        // correction receives the whole parameter rather than a number. Its return
                        // then becomes the predicted value on which both the LLN and the z-score
                        // below are built, so these steps cannot be reordered.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // LlnValue is derived from the corrected value, so any shift the
                        // correction applies moves the lower limit by the same amount. 0.580685 is
                        // 1.645 × 0.353, the divisor used on the next line.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5806850;
                        // A z-score is written only when MeasuredValue is positive. A zero or
                        // negative measurement leaves zScoreValue holding whatever it had before
                        // the call rather than clearing it. For example, measured 2.0 against a
                        // corrected 2.3504 gives (2.0 − 2.3504) / 0.353 ≈ −0.99.
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        // From 12 to 17, age enters linearly alongside height. Age 15 and height
                        // 165 give −6.8865 + 9.735 + 1.1085 = 3.957 before correction.
                        pParameter.PredictedValue = -6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.774466 is 1.645 × 0.4708, keeping this band's LLN at z = −1.645.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        // If the corrected prediction stays at 3.957, a measured 3.5 gives (3.5 −
                        // 3.957) / 0.4708 ≈ −0.97.
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // The adult equation has no constant term and is centred on age 45 and
                        // height 160, so at exactly those values the raw result is 0. At age 60
                        // and height 170 it is −0.021 × 15 − 0.0002 × 225 + 0.0552 × 10 = −0.315 −
                        // 0.045 + 0.552 = 0.192. The stored prediction is always the return of the
                        // call on the next line.
                        pParameter.PredictedValue = -0.021 * (PatientAge - 45) - 0.0002 * Math.Pow((PatientAge - 45), 2) + 0.0552 * (Patient.Height - 160);
                        // Only the 18–74 bands in this method go through
                        // ethnicGroupCorrectionHispanic. The child, adolescent and elderly bands
                        // use EthnicGroupCorrection.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        // The offset here is 1.64 × 0.5438 rather than the 1.645 factor used in
                        // the surrounding bands, so the adult LLN corresponds to z = −1.64.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8918320;
                        // This is the same divisor the offset above was built from. A measurement
                        // exactly 0.5438 below the corrected prediction scores −1.
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5438;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // From 75 to 99 the equation is linear again and falls with age. Age 80
                        // and height 170 give −8.7818 + 14.348 − 2.384 = 3.1822.
                        pParameter.PredictedValue = -8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.050168 = 1.645 × 0.6384, the divisor on the next line.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                    }
                    break;
                // Female branches mirror the male layout but switch from the childhood equation at
                // 11 instead of 12. The adult and elderly cut-offs at 18 and 75 are the same as
                // for males.
                case GenderCode.Female:
                    // 0 - 10        11 - 17      18 - 74         75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height only under 11. A height of 130 gives −3.7486 + 5.59 = 1.8414
                        // before correction.
                        pParameter.PredictedValue = -3.7486 + (0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        // A measured 1.6 against a corrected 1.8414 gives (1.6 − 1.8414) / 0.3728
                        // ≈ −0.65.
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        // Age 14 and height 160 give −4.447 + 6.656 + 0.9786 = 3.1876.
                        pParameter.PredictedValue = -4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.8180585 = 1.645 × 0.4973.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Same centred form as the male adult band with smaller coefficients. At
                        // age 30 and height 160 the raw value is −0.019 × (−15) − 0.0003 × 225 =
                        // 0.285 − 0.0675 = 0.2175, because the height term is zero at 160.
                        pParameter.PredictedValue = -0.019 * (PatientAge - 45) - 0.0003 * Math.Pow((PatientAge - 45), 2) + 0.0382 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        // 0.648292 is 1.64 × 0.3953. A measurement that far below the corrected
                        // prediction scores z = −1.64.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.648292;
                        // Because the test is > 0, a measurement stored as 0 produces no z-score
                        // at all rather than a large negative one.
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3953;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // Age 80 and height 155 give −0.1889 + 4.8515 − 2.368 = 2.2946.
                        pParameter.PredictedValue = -0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.9450525 = 1.645 × 0.5745.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                    }
                    break;
            }
        }

        #endregion

        #region Volume Expiratório Forçado no 1º segundo - FEV1

        /// <summary>
        /// Same four-band layout and the same split of correction calls as FVC, with
        /// ethnicGroupCorrectionHispanic only for 18–74, but with FEV1 coefficients. Offsets again
        /// equal 1.645 × divisor outside adulthood (0.2734 × 1.645 = 0.449743) and 1.64 × divisor
        /// inside it. ELA solves several of these bands back for age, so their coefficients and
        /// ELA's must stay in step.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11        12 - 17      18 - 74         75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives −2.8142 + 4.872 = 2.0578. FEV1_FEV6 rebuilds this same
                        // expression inline for its under-12 male numerator.
                        pParameter.PredictedValue = -2.8142 + (0.0348 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4497430 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2734;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        // Age 15 and height 165 give −6.1181 + 8.5635 + 0.954 = 3.3994. ELA
                        // rearranges this line for males aged 12–24.
                        pParameter.PredictedValue = -6.1181 + (0.0519 * Patient.Height) + (0.0636 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.733341 = 1.645 × 0.4458.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.733341;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4458;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // The squared-age coefficient is only −0.00001, so the curve is nearly
                        // straight. At age 65 and height 175: −0.0236 × 20 − 0.00001 × 400 +
                        // 0.0422 × 15 = −0.472 − 0.004 + 0.633 = 0.157 before correction. ELA's
                        // male 25–74 branch solves a polynomial with these same three coefficients
                        // for age.
                        pParameter.PredictedValue = -0.0236 * (PatientAge - 45) - 0.00001 * Math.Pow((PatientAge - 45), 2) + 0.0422 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        // 0.7216 = 1.64 × 0.44, so the adult LLN sits at z = −1.64.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.72160;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.44;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // Age 80 and height 170 give −6.5147 + 11.305 − 2.336 = 2.4543. ELA
                        // inverts this line for males 75–99, and feeding 2.4543 back in there
                        // returns 80.
                        pParameter.PredictedValue = -6.5147 + (0.0665 * Patient.Height) - (0.0292 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.8621445 = 1.645 × 0.5241.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8621445;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5241;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10       11 - 17       18 - 74       75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130 gives −2.7578 + 4.368 = 1.6102.
                        pParameter.PredictedValue = -2.7578 + (0.0336 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4436565 ;
                        // Measured 1.5 against a corrected 1.6102 gives (1.5 − 1.6102) / 0.2697 ≈
                        // −0.41.
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2697;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        // Age 14 and height 160 give −3.7622 + 5.616 + 0.9716 = 2.8254. ELA solves
                        // this line for age in females 11–19 and returns 14 for that FEV1.
                        pParameter.PredictedValue = -3.7622 + (0.0351 * Patient.Height) + (0.0694 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6946835 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4223;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Centred like the other adult bands. Age 30 and height 160 give −0.0214 ×
                        // (−15) − 0.0001 × 225 = 0.321 − 0.0225 = 0.2985 before
                        // ethnicGroupCorrectionHispanic.
                        pParameter.PredictedValue = -0.0214 * (PatientAge - 45) - 0.0001 * Math.Pow((PatientAge - 45), 2) + 0.0289 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        // 0.53956 = 1.64 × 0.329.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.53956;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.329;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // Unlike the male elderly line, the intercept is positive and the height
                        // slope is small. Age 80 and height 155 give 2.654 + 2.2165 − 3.176 =
                        // 1.6945. ELA rearranges this line for females 75–99.
                        pParameter.PredictedValue = 2.654 + (0.0143 * Patient.Height) - (0.0397 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.618191 = 1.645 × 0.3758.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.618191 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3758;
                    }
                    break;
            }
        }

        #endregion

        #region Pico de Fluxo Expiratório - PEF

        /// <summary>
        /// Male bands split at 12, 25 and 70 and female bands at 11, 20 and 70. Each neighbouring
        /// pair of bands carries identical equations, offsets and divisors, so the value changes
        /// form only at 25 for males and 20 for females. Every band uses EthnicGroupCorrection,
        /// adults included.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            //Miller  2005
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11           12 - 24            25 - 69            70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height and age both raise the value up to 24. Age 10 and height 140 give
                        // −8.06 + 10.92 + 1.66 = 4.52.
                        pParameter.PredictedValue = -8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 2.719185 = 1.645 × 1.653.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.7191850;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Same equation, offset and divisor as the under-12 band, so moving the 12
                        // boundary changes nothing numerically.
                        pParameter.PredictedValue = -8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.7191850;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // From 25 the age slope turns negative. Age 40 and height 175 give −5.993
                        // + 16.45 − 1.4 = 9.057.
                        pParameter.PredictedValue = -5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 3.41831 = 1.645 × 2.078.
                        pParameter.LlnValue = pParameter.PredictedValue - 3.4183100;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.4183100;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10        11 - 19       20 - 69         70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Age 10 and height 140 give −3.916 + 6.86 + 1.57 = 4.514.
                        pParameter.PredictedValue = -3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 2.202655 = 1.645 × 1.339.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.2026550;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.2026550;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give −0.735 + 7.84 − 1.0 = 6.105. The LLN that
                        // follows sits 2.640225 (1.645 × 1.605) below the corrected value.
                        pParameter.PredictedValue = -0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.6402250;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.6402250;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                    }
                    break;
            }
        }

        #endregion

        #region Fluxo Expiratório Forçado a 75% da CVF - FEF75

        /// <summary>
        /// All bands go through EthnicGroupCorrection, including ages 18–74, and every LLN offset
        /// is 1.645 × its divisor (for example 0.7551 × 1.645 = 1.2421395). Band edges are 12/25/70
        /// for males and 11/20/70 for females.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12       12 - 24       25 - 69       70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height only under 12. A height of 140 gives −1.0149 + 2.394 = 1.3791.
                        pParameter.PredictedValue = -1.0149 + (0.0171 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.8285865 = 1.645 × 0.5037.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8285865;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5037;
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // The age term is slightly negative already in this band. Age 20 and
                        // height 175 give −4.2421 + 6.9475 − 0.114 = 2.5914.
                        pParameter.PredictedValue = -4.2421 + (0.0397 * Patient.Height) - (0.0057 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.2421395 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7551;
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give −2.4827 + 5.425 − 0.92 = 2.0223. The 70–99
                        // band below repeats this equation, offset and divisor unchanged.
                        pParameter.PredictedValue = -2.4827 + (0.031 * Patient.Height) - (0.023 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1378465;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6917;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -2.4827 + (0.031 * Patient.Height) - (0.023 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1378465;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6917;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - <11      11 - 19       20 - 69       70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130 gives −0.1657 + 1.417 = 1.2513.
                        pParameter.PredictedValue = -0.1657 + (0.0109 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -  0.8223355;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4999;
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // The only band in this file with an uncentred squared-age term. Its age
                        // part 0.2923A − 0.0075A² peaks near A = 0.2923 / 0.015 ≈ 19.5, so it
                        // keeps rising across 11–19. Age 15 and height 160 give −4.4009 + 3.888 +
                        // 4.3845 − 1.6875 = 2.1841.
                        pParameter.PredictedValue = -4.4009 + (0.0243 * Patient.Height) + (0.2923 * PatientAge) + (-0.0075 * Math.Pow((PatientAge), 2));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.184729 = 1.645 × 0.7202.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.184729;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7202;
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give −0.1822 + 2.784 − 1.016 = 1.5858.
                        pParameter.PredictedValue = -0.1822 + (0.0174 * Patient.Height) - (0.0254 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0876740;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6612;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // From 70 on, height plays no part. Age 80 gives 1.889 − 1.376 = 0.513 for
                        // any height, and the value reaches 0 near age 110, outside the band.
                        pParameter.PredictedValue = 1.889 - (0.0172 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.3962805 = 1.645 × 0.2409.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.39628050;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2409;
                    }
                    break;
            }
        }

        #endregion 

        #region Fluxo Expiratório Forçado entre 25% e 75% da CVF - FEF2575

        /// <summary>
        /// Every band uses EthnicGroupCorrection, and each offset is 1.645 × its divisor (0.6263 ×
        /// 1.645 = 1.0302635). Edges are 12/25/70 for males and 11/20/70 for females, and the male
        /// 25–69 and 70–99 bands share one equation.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11       12 - 24       25 - 69         70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives −2.3197 + 4.732 = 2.4123.
                        pParameter.PredictedValue = -2.3197 + (0.0338 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0302635 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6263;
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Age 20 and height 175 give −6.199 + 9.4325 + 1.498 = 4.7315.
                        pParameter.PredictedValue = -6.199 + (0.0539 * Patient.Height) + (0.0749 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.6221345 = 1.645 × 0.9861.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.6221345 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9861;
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give −4.5175 + 10.1325 − 1.452 = 4.163.
                        pParameter.PredictedValue = -4.5175 + (0.0579 * Patient.Height) - (0.0363 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7807125 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.0825;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -4.5175 + (0.0579 * Patient.Height) - (0.0363 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.7807125;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.0825;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10        11 - 19      20 - 69        70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130 gives −0.8119 + 2.86 = 2.0481.
                        pParameter.PredictedValue = -0.8119 + (0.022 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0804360;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6568;
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Age 15 and height 160 give −2.8007 + 4.464 + 1.9125 = 3.5758.
                        pParameter.PredictedValue = -2.8007 + (0.0279 * Patient.Height) + (0.1275 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.4234185;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.8653;
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give −0.4057 + 4.8 − 1.236 = 3.1583.
                        pParameter.PredictedValue = -0.4057 + (0.03 * Patient.Height) - (0.0309 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.4046655 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.8539;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Age alone from 70. Age 80 gives 6.371 − 4.92 = 1.451 whatever the
                        // height.
                        pParameter.PredictedValue = 6.371 - (0.0615 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.186045 = 1.645 × 0.721.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.186045;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.721;
                    }
                    break;
            }
        }

        #endregion

        #region Tempo de Expiração Total - FET

        /// <summary>
        /// Sets only PredictedValue, to the constant 6, for every patient. Gender, age and height
        /// are never read, no correction is applied, and LlnValue, zScoreValue and MeasuredValue
        /// are left untouched.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            pParameter.PredictedValue = 6;
        }

        #endregion

        #region FEV1/FVC (Índice de Gaensler ou Índice de Tiffeneau)

        /// <summary>
        /// Predicted values here sit on a scale near 100 rather than in litres. The child and
        /// adolescent bands share one equation per sex, so nothing changes at 12 for males or 11
        /// for females. The 18–74 band uses the centred form and ethnicGroupCorrectionHispanic;
        /// offsets are 1.645 × divisor outside it and 1.64 × divisor inside.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12      12 - 17      18 - 74         75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height lowers the ratio as well as age for boys. Age 10 and height 140
                        // give 102.96 − 12.068 − 1.08 = 89.812.
                        pParameter.PredictedValue = 102.96 - (0.0862 * Patient.Height) - (0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 10.641176 = 1.645 × 6.4688, so the child lower limit lies about 10.6
                        // points under the corrected prediction.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.6411760;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = 102.96 - (0.0862 * Patient.Height) - (0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.6411760;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Unlike the volume equations, the squared term is added, so the curve
                        // flattens toward its vertex at A − 45 = 0.1476 / 0.005 ≈ 29.5 (age ≈
                        // 74.5) and keeps falling across the whole band. At age 45 and height 170
                        // the raw value is −0.714.
                        pParameter.PredictedValue = -0.1476 * (PatientAge - 45) + 0.0025 * Math.Pow((PatientAge - 45), 2) - 0.0714 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        // 8.064536 = 1.64 × 4.9174.
                        pParameter.LlnValue = pParameter.PredictedValue - 8.0645360;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.9174;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // Age 80 and height 170 give 108.806 − 20.417 − 10.024 = 78.365.
                        pParameter.PredictedValue = 108.806 - (0.1201 * Patient.Height) - (0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 10.1711995 = 1.645 × 6.1831.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10   11 - 17   18 - 74   75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // For girls under 18 the age term is positive and height pulls hard the
                        // other way. Age 9 and height 130 give 126.444 − 41.964 + 8.82198 =
                        // 93.30198.
                        pParameter.PredictedValue = 126.444 - (0.3228 * Patient.Height) + (0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = 126.444 - (0.3228 * Patient.Height) + (0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Age 30 and height 160 give −0.1858 × (−15) + 0.0024 × 225 = 2.787 + 0.54
                        // = 3.327 before the Hispanic-specific correction.
                        pParameter.PredictedValue = -0.1858 * (PatientAge - 45) + 0.0024 * Math.Pow((PatientAge - 45), 2) - 0.0868 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        // 7.180084 = 1.64 × 4.3781.
                        pParameter.LlnValue = pParameter.PredictedValue - 7.1800840;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.3781;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // Age 80 and height 155 give 114.715 − 26.2105 − 10.4392 = 78.0653.
                        pParameter.PredictedValue = 114.715 - (0.1691 * Patient.Height) - (0.13049 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 11.594618 = 1.645 × 7.0484.
                        pParameter.LlnValue = pParameter.PredictedValue - 11.594618 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                    }
                    break;
            }
        }

        #endregion

        #region Capacidade Vital Forçada a 6 seg - FEV6

        /// <summary>
        /// Uses the same coefficients, offsets, divisors and correction calls as FVC in every band.
        /// The equations are written out again here, so an edit to FVC does not reach this method.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12      12 - 17      18 - 74        75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = -3.3756 + (0.0409 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.580685 ; //FVC
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Adult centred form identical to FVC's. At age 60 and height 170 it
                        // yields 0.192 before ethnicGroupCorrectionHispanic.
                        pParameter.PredictedValue = -0.021 * (PatientAge - 45) - 0.0002 * Math.Pow((PatientAge - 45), 2) + 0.0552 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8918320; //FVC
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5438;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680; //FVC
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10    11 - 17    18 - 74    75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = -3.7486 + (0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.613256;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.019 * (PatientAge - 45) - 0.0003 * Math.Pow((PatientAge - 45), 2) + 0.0382 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.648292;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3953;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                    }
                    break;
            }
        }

        #endregion

        #region Capacidade Vital Forçada a 3 seg - FEV3

        /// <summary>
        /// Male edges are 12/25/70 and female edges 11/20/70, and every band uses
        /// EthnicGroupCorrection. Neighbouring bands repeat one equation, so the form changes only
        /// at 25 for males and 20 for females. Offsets are 1.645 × divisor (0.589 × 1.645 =
        /// 0.968905).
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12          12 - 24               25 - 69            70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Age 10 and height 140 give 0.66 + 7.2758 − 5.531 = 2.4048. FEV3_FVC
                        // divides this same expression by an FVC-style denominator.
                        pParameter.PredictedValue = (0.0660 * PatientAge) + (0.05197 * Patient.Height) - 5.531;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.968905;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.589;
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (0.0660 * PatientAge) + (0.05197 * Patient.Height) - 5.531;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9689050;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.589;
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give −1.24 + 11.02325 − 5.245 = 4.53825.
                        pParameter.PredictedValue = (-0.031 * PatientAge) + (0.06299 * Patient.Height) - 5.245;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.945875 = 1.645 × 0.575.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.945875;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.575;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.031 * PatientAge) + (0.06299 * Patient.Height) - 5.245;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9458750;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.575;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - <11      11 - 19        20 - 69         70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Age 10 and height 130 give 0.86 + 4.29 − 3.417 = 1.733.
                        pParameter.PredictedValue = (0.0860 * PatientAge) + (0.033 * Patient.Height) - 3.4170;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.83895 = 1.645 × 0.51.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8389500 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.51;
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (0.0860 * PatientAge) + (0.033 * Patient.Height) - 3.4170;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8389500 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.51;
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give −0.92 + 5.6 − 1.633 = 3.047.
                        pParameter.PredictedValue = (-0.023 * PatientAge) + (0.035 * Patient.Height) - 1.633;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 0.81592 = 1.645 × 0.496.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.81592 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.496;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.023 * PatientAge) + (0.035 * Patient.Height) - 1.633;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8159200 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.496;
                    }
                    break;
            }
        }

        #endregion

        #region FEV1/FEV6

        /// <summary>
        /// Builds the ratio from two inline equations instead of calling FEV1 or FVC. Each factor
        /// is rounded to two decimals with Math.Round, which by default rounds a midpoint to the
        /// even digit, and the quotient is scaled by 100. Only PredictedValue is set; LlnValue and
        /// zScoreValue keep what they held. Band edges here are 12/25/70 for males and 11/20/70 for
        /// females.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12        12 - 24           25 - 69              70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140: the numerator 2.0578 rounds to 2.06 and the denominator
                        // 2.3504 to 2.35, giving 2.06 × 100 / 2.35 ≈ 87.66. Near height 82.5 the
                        // denominator rounds to 0.00, and the double division then returns
                        // infinity rather than throwing.
                        pParameter.PredictedValue = Math.Round(-2.8142 + (0.0348 * Patient.Height), 2) * 100 / Math.Round(-3.3756 + (0.0409 * Patient.Height), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Age 15 and height 165: 3.3994 → 3.40 over 3.957 → 3.96, about 85.86.
                        pParameter.PredictedValue = Math.Round(-6.1181 + (0.0519 * Patient.Height) + (0.0636 * PatientAge), 2) * 100 / Math.Round(-6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175: −6.5147 + 11.6375 − 1.168 = 3.9548 → 3.95 over
                        // −8.7818 + 14.77 − 1.192 = 4.7962 → 4.80, about 82.29. The 70–99 band
                        // below computes the same expression.
                        pParameter.PredictedValue = Math.Round(-6.5147 + (0.0665 * Patient.Height) - (0.0292 * PatientAge), 2) * 100 / Math.Round(-8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = Math.Round(-6.5147 + (0.0665 * Patient.Height) - (0.0292 * PatientAge), 2) * 100 / Math.Round(-8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10    11 - 19    20 - 69   70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130: 1.6102 → 1.61 over 1.8414 → 1.84, exactly 87.50.
                        pParameter.PredictedValue = Math.Round(-2.7578 + (0.0336 * Patient.Height), 2) * 100 / Math.Round(-3.7486 + (0.043 * Patient.Height), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = Math.Round(-3.7622 + (0.0351 * Patient.Height) + (0.0694 * PatientAge), 2) * 100 / Math.Round(-4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // The denominator −3.1947 + 0.0444H − 0.0169A also appears inside IC's
                        // female 20–69 band. Age 40 and height 160: 2.731 → 2.73 over 3.2333 →
                        // 3.23, about 84.52.
                        pParameter.PredictedValue = Math.Round(-1.8210 + (0.0332 * Patient.Height) - (0.0190 * PatientAge), 2) * 100 / Math.Round(-3.1947 + (0.0444 * Patient.Height) - (0.0169 * PatientAge), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Age 80 and height 155: 1.6945 → 1.69 over 2.2946 → 2.29, about 73.80.
                        pParameter.PredictedValue = Math.Round(2.6540 + (0.0143 * Patient.Height) - (0.0397 * PatientAge), 2) * 100 / Math.Round(-0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge), 2);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        #endregion

        #region FEF25

        /// <summary>
        /// Band edges 12/25/70 for males and 11/20/70 for females, with EthnicGroupCorrection
        /// throughout. The male under-12 band sets PredictedValue only. Every other band also
        /// writes LlnValue and, for a positive measurement, zScoreValue, with offsets of 1.645 ×
        /// divisor (1.53 × 1.645 = 2.51685; 2.012 × 1.645 = 3.30974).
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12        12 - 24          25 - 69        70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives −6.822 + 10.9354 = 4.1134. No LlnValue or zScoreValue
                        // is written in this band, so those fields keep their earlier contents.
                        pParameter.PredictedValue = -6.82200 + (0.078110 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Age 20 and height 175 give −7.054 + 12.25 + 2.94 = 8.136.
                        pParameter.PredictedValue = -7.054 + (0.07 * Patient.Height) + (0.147 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.5168500 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.53;

                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give −5.618 + 15.4 − 1.4 = 8.382. The 70–99 band
                        // repeats it.
                        pParameter.PredictedValue = -5.618 + (0.088 * Patient.Height) - (0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.3097400 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.012;

                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -5.618 + (0.088 * Patient.Height) - (0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.3097400 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.012;

                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10        11 - 19           20 - 69           70 - 99            
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Age 10 and height 140 give −3.365 + 6.16 + 1.44 = 4.235. The 11–19 band
                        // repeats the same equation.
                        pParameter.PredictedValue = -3.36500 + (0.044000 * Patient.Height) + (0.14400 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 2.12205 = 1.645 × 1.29.
                        pParameter.LlnValue = pParameter.PredictedValue - 2.1220500 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.29;

                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -3.36500 + (0.044000 * Patient.Height) + (0.14400 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.1220500 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.29;
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give −0.132 + 6.88 − 1.0 = 5.748. The offset and
                        // divisor are the same 2.51685 and 1.53 as the male 12–24 band.
                        pParameter.PredictedValue = -0.1320 + (0.0430 * Patient.Height) - (0.0250 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.5168500 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.53;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.1320 + (0.0430 * Patient.Height) - (0.0250 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.5168500 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.53;

                    }
                    break;
            }
        }

        #endregion

        #region Forced Expiratory Flow at 50% of predicted FVC (FEF 50)

        /// <summary>
        /// All bands use EthnicGroupCorrection, and each LLN offset is 1.645 × its divisor (0.6538
        /// × 1.645 = 1.075501). Males split at 12/25/70 with the last two bands identical; females
        /// split at 11/20/70 with four distinct equations.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12         12 - 24             25 - 69          70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives −2.5454 + 5.292 = 2.7466.
                        pParameter.PredictedValue = -2.5454 + (0.0378 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0755010;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6538;
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Age 20 and height 175 give −6.3851 + 9.5025 + 2.3 = 5.4174.
                        pParameter.PredictedValue = -6.3851 + (0.0543 * Patient.Height) + (0.115 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.8417420 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.1196;
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give −5.5409 + 11.97 − 1.464 = 4.9651.
                        pParameter.PredictedValue = -5.5409 + (0.0684 * Patient.Height) - (0.0366 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.1245175 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.2915;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -5.5409 + (0.0684 * Patient.Height) - (0.0366 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.1245175 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.2915;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10            11 - 19          20 - 69           70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Girls under 11 get an age-only line with height unused. Age 8 gives
                        // 0.7362 + 1.4768 = 2.213.
                        pParameter.PredictedValue = 0.7362 + (0.1846 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.1003405 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6689;
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Age 15 and height 160 give −2.304 + 4.608 + 1.6665 = 3.9705.
                        pParameter.PredictedValue = -2.3040 + (0.0288 * Patient.Height) + (0.1111 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.5767325 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9585;
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give −0.4371 + 5.136 − 0.96 = 3.7389.
                        pParameter.PredictedValue = -0.4371 + (0.0321 * Patient.Height) - (0.0240 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.608481 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9778;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Age 75 and height 155 give 6.24 + 1.829 − 5.6625 = 2.4065.
                        pParameter.PredictedValue = 6.2400 + (0.0118 * Patient.Height) - (0.0755 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // 1.2451005 = 1.645 × 0.7569.
                        pParameter.LlnValue = pParameter.PredictedValue - 1.2451005 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.7569;
                    }
                    break;
            }
        }

        #endregion

        #region Parameters from Inspiratory Spirometry

        #region FIVC

        /// <summary>
        /// Coefficients, offsets, divisors and correction calls repeat FVC's band for band,
        /// including ethnicGroupCorrectionHispanic for 18–74. An edit to FVC's equations has to be
        /// made here separately.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11      12 - 17       18 - 74        75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = -3.37560 + (0.04090 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5806850 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Same centred adult form as FVC. At age 45 and height 160 the raw value
                        // is 0, and the stored prediction is whatever the Hispanic-specific
                        // correction returns.
                        pParameter.PredictedValue = -0.021 * (PatientAge - 45) - 0.0002 * Math.Pow((PatientAge - 45), 2) + 0.0552 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8918320;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5438;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10     11 - 17        18 - 74      75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = -3.7486 + (0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6132560;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.019 * (PatientAge - 45) - 0.0003 * Math.Pow((PatientAge - 45), 2) + 0.0382 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.648292;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3953;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                    }
                    break;
            }
        }

        #endregion

        #region FIV1

        /// <summary>
        /// Mirrors FEV1 band for band, with the same coefficients, offsets, divisors and correction
        /// calls. The 18–74 bands again go through ethnicGroupCorrectionHispanic.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11        12 - 17        18 - 74       75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = -2.8142 + (0.0348 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4497430;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2734;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -6.1181 + (0.0519 * Patient.Height) + (0.0636 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.733341;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4458;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Nearly linear adult curve. Age 65 and height 175 give 0.157 before
                        // correction, as in FEV1.
                        pParameter.PredictedValue = -0.0236 * (PatientAge - 45) - 0.00001 * Math.Pow((PatientAge - 45), 2) + 0.0422 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7216;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.44;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -6.5147 + (0.0665 * Patient.Height) - (0.0292 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8621445;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5241;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10            11 - 17           18 - 74         75 - 99  
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = -2.7578 + (0.0336 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.4436565;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2697;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -3.7622 + (0.0351 * Patient.Height) + (0.0694 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6946835;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4223;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.0214 * (PatientAge - 45) - 0.0001 * Math.Pow((PatientAge - 45), 2) + 0.0289 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5395600;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.329;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = 2.654 + (0.0143 * Patient.Height) - (0.0397 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.618191;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3758;
                    }
                    break;
            }
        }

        #endregion

        #region FIV1/FIVC

        /// <summary>
        /// Follows the FEV1_FVC layout: the child and adolescent bands share one equation per sex,
        /// 18–74 uses the centred form with the Hispanic-specific correction, and the offsets are
        /// 1.645 × divisor outside adulthood and 1.64 × divisor inside it.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12        12 - 17        18 - 74       75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = 102.96 - (0.0862 * Patient.Height) - (0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.6411760;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = 102.96 - (0.0862 * Patient.Height) - (0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.6411760;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // In this male adult band the squared-age term is subtracted. Age 65 and
                        // height 170 give −0.1476 × 20 − 0.0025 × 400 − 0.0714 × 10 = −2.952 − 1.0
                        // − 0.714 = −4.666 before correction.
                        pParameter.PredictedValue = -0.1476 * (PatientAge - 45) - 0.0025 * Math.Pow((PatientAge - 45), 2) - 0.0714 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.0645360;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.9174;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = 108.806 - (0.1201 * Patient.Height) - (0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10              11 - 17             18 - 74           75 - 99                 
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = 126.444 - (0.3228 * Patient.Height) + (0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = 126.444 - (0.3228 * Patient.Height) + (0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Here the squared term is added. Age 30 and height 160 give 2.787 + 0.54
                        // = 3.327 before correction.
                        pParameter.PredictedValue = -0.1858 * (PatientAge - 45) + 0.0024 * Math.Pow((PatientAge - 45), 2) - 0.0868 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 7.1800840;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.3781;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = 114.715 - (0.1691 * Patient.Height) - (0.13049 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.594618;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                    }
                    break;
            }
        }

        #endregion

        #region Pico Inspiratório de Fluxo Expiratório (PIF)

        /// <summary>
        /// Same equations, offsets, divisors and EthnicGroupCorrection calls as PEF in every band,
        /// with the same paired bands. Values change form only at 25 for males and 20 for females.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            //Miller  2005
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11         12  -24             25 - 69           70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = -8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.7191850;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = -8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.7191850 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.653;
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give 9.057, with the LLN 3.41831 below the
                        // corrected value.
                        pParameter.PredictedValue = -5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.4183100;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 3.4183100;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 2.078;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10              11 - 19               20 - 69              70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = -3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.2026550;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = -3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.2026550 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.339;

                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = -0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.6402250;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 2.6402250;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 1.605;
                    }
                    break;
            }
        }

        #endregion

        #region FEV1/VC

        /// <summary>
        /// Ratio equations as in FEV1_FVC, with the child and adolescent bands sharing one equation
        /// per sex. Offsets are 1.645 × divisor outside 18–74 and 1.64 × divisor inside (4.9174 ×
        /// 1.64 = 8.064536).
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12       12 - 17             18 - 74            75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = 102.96 - (0.0862 * Patient.Height) - (0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = 102.96 - (0.0862 * Patient.Height) - (0.108 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.641176;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.4688;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // The male adult band subtracts the squared-age term. Age 65 and height
                        // 170 give −4.666 before ethnicGroupCorrectionHispanic.
                        pParameter.PredictedValue = -0.1476 * (PatientAge - 45) - 0.0025 * Math.Pow((PatientAge - 45), 2) - 0.0714 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 8.0645360;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.9174;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = 108.806 - (0.1201 * Patient.Height) - (0.1253 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 10.1711995;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.1831;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10          11 - 17             18 - 74         75 - 99 
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = 126.444 - (0.3228 * Patient.Height) + (0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = 126.444 - (0.3228 * Patient.Height) + (0.98022 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.368924 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 6.9112;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // The female adult band adds the squared term. Age 30 and height 160 give
                        // 3.327 before correction.
                        pParameter.PredictedValue = -0.1858 * (PatientAge - 45) + 0.0024 * Math.Pow((PatientAge - 45), 2) - 0.0868 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 7.1800840;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 4.3781;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = 114.715 - (0.1691 * Patient.Height) - (0.13049 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 11.594618;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 7.0484;
                    }
                    break;
            }
        }

        #endregion

        #region FEV3/FVC

        /// <summary>
        /// Divides an FEV3 equation by an FVC-style equation and scales by 100. There is no
        /// rounding, unlike FEV1_FEV6, and no LLN or z-score is written. A denominator of exactly
        /// zero makes the double division return infinity or NaN instead of throwing.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - <12          12 - 24               25 - 69               70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Age 10 and height 140: 2.4048 / 2.3504 × 100 ≈ 102.3. The predicted
                        // ratio can therefore exceed 100 in this band.
                        pParameter.PredictedValue = ((0.0660 * PatientAge) + (0.05197 * Patient.Height) - 5.531) / (-3.3756 + (0.0409 * Patient.Height)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // The numerator keeps the FEV3 child line while the denominator uses the
                        // adolescent FVC line. Age 15 and height 165: (0.99 + 8.57505 − 5.531) /
                        // 3.957 × 100 = 4.03405 / 3.957 × 100 ≈ 101.9.
                        pParameter.PredictedValue = ((0.0660 * PatientAge) + (0.05197 * Patient.Height) - 5.531) / (-6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175: 4.53825 / 4.7962 × 100 ≈ 94.6. The 70–99 band
                        // repeats the expression.
                        pParameter.PredictedValue = ((-0.031 * PatientAge) + (0.06299 * Patient.Height) - 5.245) / (-8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = ((-0.031 * PatientAge) + (0.06299 * Patient.Height) - 5.245) / (-8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    // 0 - <11              11 - 19              20 -69                70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Age 10 and height 130: 1.733 / 1.8414 × 100 ≈ 94.1.
                        pParameter.PredictedValue = ((0.086 * PatientAge) + (0.033 * Patient.Height) - 3.417) / (-3.7486 + (0.043 * Patient.Height)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = ((0.086 * PatientAge) + (0.033 * Patient.Height) - 3.4170) / (-4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // The denominator −3.59 + 0.0491H − 0.0216A appears nowhere else in this
                        // file. Age 40 and height 160 give 3.047 / 3.402 × 100 ≈ 89.6.
                        pParameter.PredictedValue = ((-0.023 * PatientAge) + (0.035 * Patient.Height) - 1.633) / (-3.59 + (0.0491 * Patient.Height) - (0.0216 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Age 80 and height 155: numerator −1.84 + 5.425 − 1.633 = 1.952 over
                        // 2.2946, about 85.1.
                        pParameter.PredictedValue = ((-0.023 * PatientAge) + (0.035 * Patient.Height) - 1.633) / (-0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        #endregion

        #endregion

        #region Parameters from Vital Capacity by Inspiration

        #region EVC

        /// <summary>
        /// Repeats FVC's equations, LLN offsets, divisors and correction calls in every band. For
        /// the same patient and measurement, the raw values and the offsets applied are the same as
        /// FVC's.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11       12 - 17         18 - 74        75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = -3.37560 + (0.04090 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5806850;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.021 * (PatientAge - 45) - 0.0002 * Math.Pow((PatientAge - 45), 2) + 0.0552 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8918320;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5438;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10         11 - 17          18 - 74        75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = -3.7486 + (0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6132560;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.019 * (PatientAge - 45) - 0.0003 * Math.Pow((PatientAge - 45), 2) + 0.0382 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.648292;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3953;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                    }
                    break;
            }
        }

        #endregion

        #region IVC

        /// <summary>
        /// Another band-for-band restatement of FVC's equations, offsets, divisors and correction
        /// calls. Keep it in step with FVC by hand if either changes.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11         12 - 17         18 - 74          75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = -3.37560 + (0.04090 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5806850;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.021 * (PatientAge - 45) - 0.0002 * Math.Pow((PatientAge - 45), 2) + 0.0552 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8918320;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5438;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10       11 - 17         18 - 74        75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = -3.7486 + (0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6132560;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.019 * (PatientAge - 45) - 0.0003 * Math.Pow((PatientAge - 45), 2) + 0.0382 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.648292;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3953;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                    }
                    break;
            }
        }

        #endregion

        #region IC

        /// <summary>
        /// Sets PredictedValue only; no LLN or z-score is written. Several bands are a capacity
        /// line minus ERV's line for the same band: the male under-12 band subtracts ERV's
        /// height-power expression, and each female band adds ERV's terms with their signs flipped.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11        12 - 24          25 - 69             70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140: the FVC line gives 2.3504, and the power difference ERV uses
                        // comes to roughly 0.775, so the result is about 1.575. Because the
                        // exponents are 3.298 and 3.099, the subtracted amount grows faster than
                        // linearly with height.
                        pParameter.PredictedValue = -3.37560 + (0.04090 * Patient.Height) - ((Math.Pow(Patient.Height, 3.298) / 7.974482E+06) - (Math.Pow(Patient.Height, 3.099) / 6.17284E+06));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Age 20 and height 175 give −4.4365 + 5.845 + 1.712 = 3.1205.
                        pParameter.PredictedValue = -4.43650 + (0.03340 * Patient.Height) + (0.08560 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give −6.3318 + 10.29 − 0.724 = 3.2342. The 70–99
                        // band repeats it.
                        pParameter.PredictedValue = -6.33180 + (0.05880 * Patient.Height) - (0.01810 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -6.33180 + (0.05880 * Patient.Height) - (0.01810 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    //0 - 10                     11 - 19            20 - 69             70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Equals the female FVC under-11 line minus ERV's under-11 line (−1.373 +
                        // 0.01494H). Height 130 gives 1.8414 − 0.5692 = 1.2722.
                        pParameter.PredictedValue = -3.74860 + (0.04300 * Patient.Height) + 1.37300 - (0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // FVC's 11–17 line minus ERV's 11–19 line. Age 15 and height 160 give
                        // 3.2575 − 1.5952 = 1.6623.
                        pParameter.PredictedValue = -4.44700 + (0.04160 * Patient.Height) + (0.06990 * PatientAge) + 0.76100 - (0.01632 * Patient.Height) + (0.01700 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // The base line matches FEV1_FEV6's female 20–69 denominator, minus ERV's
                        // line. Age 40 and height 160 give 3.2333 − (−0.761 + 2.6112 − 0.68) =
                        // 3.2333 − 1.1702 = 2.0631.
                        pParameter.PredictedValue = -3.19470 + (0.04400 * Patient.Height) - (0.01690 * PatientAge) + 0.76100 - (0.01632 * Patient.Height) + (0.01700 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // The female FVC 75–99 line minus ERV's line. Age 80 and height 155 give
                        // 2.2946 − (−0.761 + 2.5296 − 1.36) = 2.2946 − 0.4086 = 1.886.
                        pParameter.PredictedValue = -0.18890 + (0.03130 * Patient.Height) - (0.02960 * PatientAge) + 0.76100 - (0.01632 * Patient.Height) + (0.01700 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        #endregion

        #region VC

        /// <summary>
        /// Equations, offsets, divisors and correction calls are the same as FVC in every band.
        /// FVC, FEV6, FIVC, EVC, IVC and VC all hold separate copies of these lines.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11         12 - 17          18 - 74       75 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = -3.37560 + (0.04090 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.5806850;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.353;
                    }
                    if (PatientAge >= 12 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -6.8865 + (0.059 * Patient.Height) + (0.0739 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.774466;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4708;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        // Centred adult form again. At age 60 and height 170 the raw value is
                        // 0.192 before the Hispanic-specific correction.
                        pParameter.PredictedValue = -0.021 * (PatientAge - 45) - 0.0002 * Math.Pow((PatientAge - 45), 2) + 0.0552 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8918320;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5438;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -8.7818 + (0.0844 * Patient.Height) - (0.0298 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 1.0501680;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6384;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10            11 - 17            18 - 74              75 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = -3.7486 + (0.043 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6132560;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3728;
                    }
                    if (PatientAge >= 11 && PatientAge < 18)
                    {
                        pParameter.PredictedValue = -4.447 + (0.0416 * Patient.Height) + (0.0699 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8180585;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4973;
                    }
                    if (PatientAge >= 18 && PatientAge < 75)
                    {
                        pParameter.PredictedValue = -0.019 * (PatientAge - 45) - 0.0003 * Math.Pow((PatientAge - 45), 2) + 0.0382 * (Patient.Height - 160);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionHispanic(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.648292;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3953;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.1889 + (0.0313 * Patient.Height) - (0.0296 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9450525 ;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5745;
                    }
                    break;
            }
        }

        #endregion

        #region ERV

        /// <summary>
        /// Sets PredictedValue only. For males the three bands from 12 share one straight line, so
        /// the form changes only at 12; for females the three bands from 11 share one line. IC
        /// subtracts these same expressions, so editing one without the other breaks that
        /// relationship.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11        12 - 24           25 - 69              70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height-power difference. Height 140 gives about 1.5005 − 0.7250 ≈ 0.775,
                        // with the two large divisors scaling the powers down to this range.
                        pParameter.PredictedValue = (Math.Pow(Patient.Height, 3.298) / 7.974482E+06) - ((Math.Pow(Patient.Height, 3.099) / 6.17284E+06));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Age 20 and height 175 give −2.45 + 4.48 − 0.234 = 1.796. At age 40 the
                        // same line gives 1.562.
                        pParameter.PredictedValue = -2.45 + (0.0256 * Patient.Height) - (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = -2.45 + (0.0256 * Patient.Height) - (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -2.45 + (0.0256 * Patient.Height) - (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10         11 - 19         20 - 69           70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Height 130 gives −1.373 + 1.9422 = 0.5692, and the value goes negative
                        // below a height of about 91.9.
                        pParameter.PredictedValue = -1.37300 + (0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Age 15 and height 160 give −0.761 + 2.6112 − 0.255 = 1.5952. The three
                        // later bands reuse the line.
                        pParameter.PredictedValue = -0.76100 + (0.01632 * Patient.Height) - (0.01700 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = -0.76100 + (0.01632 * Patient.Height) - (0.01700 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -0.76100 + (0.01632 * Patient.Height) - (0.01700 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        #endregion

        #region MVV

        /// <summary>
        /// Every band sets PredictedValue through EthnicGroupCorrection. The male bands then write
        /// 0 into LlnValue and zScoreValue; the female bands leave both as they were. Under 25 for
        /// males and under 20 for females the equation depends on height alone.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11         12 - 24                25 - 69                70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Height 140 gives 1.5 × 140 − 134 = 76. The result turns negative below a
                        // height of about 89.3.
                        pParameter.PredictedValue = 1.5 * Patient.Height - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        // These zeros are written unconditionally, whatever MeasuredValue holds,
                        // so any earlier LLN or z-score for a male patient is cleared.
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;

                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = 1.5 * Patient.Height - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give −37.948 + 208.705 − 32.6484 = 138.1086.
                        pParameter.PredictedValue = -37.94800 + (1.19260 * Patient.Height) - (0.81621 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -37.94800 + (1.19260 * Patient.Height) - (0.81621 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = 0;
                        pParameter.zScoreValue = 0;
                    }
                    break;
                case GenderCode.Female:
                    // 0 - <11       11 - 19               20 - 69           70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Same height-only line as the male child band, but LlnValue and
                        // zScoreValue are not touched here.
                        pParameter.PredictedValue = 1.5 * Patient.Height - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = 1.5 * Patient.Height - 134;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give −4.869 + 134.7008 − 27.4012 = 102.4306.
                        pParameter.PredictedValue = -4.86900 + (0.84188 * Patient.Height) - (0.68503 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = -4.86900 + (0.84188 * Patient.Height) - (0.68503 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    break;
            }
        }

        #endregion

        #endregion

        #region PEF60

        /// <summary>
        /// Takes each band's PEF equation and multiplies the raw value by 60 before the correction.
        /// The LLN offsets and z-score divisors are PEF's and are applied to that scaled value. All
        /// bands use EthnicGroupCorrection.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11         12 - 24              25 - 69                70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        // Age 10 and height 140 give 4.52 × 60 = 271.2 before correction.
                        pParameter.PredictedValue = (-8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.719185 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.719185 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        // Age 40 and height 175 give 9.057 × 60 = 543.42.
                        pParameter.PredictedValue = (-5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -3.4183100 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -3.4183100 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10             11 - 19              20 - 69                 70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        // Age 10 and height 140 give 4.514 × 60 = 270.84.
                        pParameter.PredictedValue = (-3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.2026550 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.2026550 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        // Age 40 and height 160 give 6.105 × 60 = 366.3.
                        pParameter.PredictedValue = (-0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.6402250 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.6402250 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                    }
                    break;
            }
        }

        #endregion 

        #region PIF60

        /// <summary>
        /// Same scaled equations, offsets, divisors and correction calls as PEF60 in every band.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    // 0 - 11         12 - 24                25 - 69               70 - 99
                    if (PatientAge >= 0 && PatientAge < 12)
                    {
                        pParameter.PredictedValue = (-8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.719185 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                    }
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        pParameter.PredictedValue = (-8.06 + (0.078 * Patient.Height) + (0.166 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.719185 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.653 * 60);
                    }
                    if (PatientAge >= 25 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -3.4183100 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-5.993 + (0.094 * Patient.Height) - (0.035 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -3.4183100 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (2.078 * 60);
                    }
                    break;
                case GenderCode.Female:
                    // 0 - 10              11 - 19              20 - 69                70 - 99
                    if (PatientAge >= 0 && PatientAge < 11)
                    {
                        pParameter.PredictedValue = (-3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.2026550 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                    }
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        pParameter.PredictedValue = (-3.916 + (0.049 * Patient.Height) + (0.157 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.2026550 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.339 * 60);
                    }
                    if (PatientAge >= 20 && PatientAge < 70)
                    {
                        pParameter.PredictedValue = (-0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.6402250 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                    }
                    if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        pParameter.PredictedValue = (-0.735 + (0.049 * Patient.Height) - (0.025 * PatientAge)) * 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        pParameter.LlnValue = pParameter.PredictedValue -2.6402250 * 60;
                        if (pParameter.MeasuredValue > 0) pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (1.605 * 60);
                    }
                    break;
            }
        }

        #endregion

        #region ELA

        /// <summary>
        /// Turns a measured FEV1 into an age by solving an FEV1-style equation for age from sex,
        /// age band and height. The result lands in pParameter.MeasuredValue and the real age in
        /// PredictedValue, so after the call MeasuredValue holds an age, not a flow or volume.
        /// Linear bands feed fev1MeasuredValue through ethnicGroupCorrectionELA first. Quadratic
        /// bands use it raw and add a patient-only term to the constant. Males under 12 and females
        /// under 11 have no branch.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Bands here are males 12–24, 25–74 and 75–99 and females 11–19, 20–74 and 75–99. An
            // age outside them leaves MeasuredValue as it arrived before the clamping below.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge >= 12 && PatientAge < 25)
                    {
                        // Rearranges −6.1181 + 0.0519H + 0.0636A = FEV1 for A and rounds to a
                        // whole number, midpoint to even. If the corrected FEV1 is 3.9 at height
                        // 170: (3.9 + 6.1181 − 8.823) / 0.0636 = 18.79, stored as 19.
                        pParameter.MeasuredValue = Math.Round((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.1181 - 0.0519 * Patient.Height) / 0.0636, 0);
                    }
                    if (PatientAge >= 25 && PatientAge < 75)
                    {
                        // Solves −0.00001x² − 0.0236x + C = 0 for x = A − 45, where C = 0.0422(H −
                        // 160) − FEV1 + the helper's value; 0.00055696 is 0.0236². If C is 0.2 the
                        // discriminant is 0.00056496 and its root about 0.023769, so x ≈ 8.45 and
                        // A ≈ 53.45. This branch is not rounded. If C drops below about −13.9,
                        // Math.Sqrt returns NaN.
                        pParameter.MeasuredValue = (0.0236 - Math.Sqrt(0.00055696 - 4 * (((Patient.Height - 160) * 0.0422 - fev1MeasuredValue + VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELAHispanic(Patient)) * (-0.00001)))) / ((-0.00002)) + 45;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // Rearranges −6.5147 + 0.0665H − 0.0292A = FEV1 for A. A corrected FEV1 of
                        // 2.4543 at height 170 returns −(2.4543 + 6.5147 − 11.305) / 0.0292 = 80,
                        // matching the FEV1 example.
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 6.5147 - 0.0665 * Patient.Height) / 0.0292, 0);
                    }
                    break;
                case GenderCode.Female:
                    if (PatientAge >= 11 && PatientAge < 20)
                    {
                        // Rearranges the girls' adolescent FEV1 line for A. A corrected FEV1 of
                        // 2.8254 at height 160 gives (2.8254 + 3.7622 − 5.616) / 0.0694 = 14.
                        pParameter.MeasuredValue = Math.Round((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 3.7622 - 0.0351 * Patient.Height) / 0.0694, 0);
                    }
                    if (PatientAge >= 20 && PatientAge < 75)
                    {
                        // Same square-root form with 0.0214 (0.0214² = 0.00045796), height slope
                        // 0.0289 and −0.0001 as the squared coefficient, as in the female FEV1
                        // line. As in the male branch, the result is unrounded and becomes NaN
                        // when the value under the root is negative.
                        pParameter.MeasuredValue = (0.0214 - Math.Sqrt(0.00045796 - 4 * (((Patient.Height - 160) * 0.0289 - fev1MeasuredValue + VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELAHispanic(Patient)) * (-0.0001)))) / ((-0.0002)) + 45;
                    }
                    if (PatientAge >= 75 && PatientAge <= 99)
                    {
                        // Rearranges 2.654 + 0.0143H − 0.0397A = FEV1 for A. A corrected FEV1 of
                        // 1.6945 at height 155 gives −(1.6945 − 2.654 − 2.2165) / 0.0397 = 80.
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - 2.6540 - 0.0143 * Patient.Height) / 0.0397, 0);
                    }
                    break;
            }
            // An exact 0 skips the clamping, whether it came from rounding or from a MeasuredValue
            // already 0 when no band matched. NaN passes this test, but both comparisons below are
            // false for NaN, so it stays NaN.
            if (pParameter.MeasuredValue != 0)
            {
                // Lung age is never stored below the real age. A 60-year-old whose equation gives
                // 53.45 is stored as 60, and any negative rounded result is likewise raised to the
                // patient's age.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // The cap of 95 is applied after the raise, so a 97-year-old with any non-zero
                // result ends at 95, below the real age.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // Runs on every call, including ages and genders that matched no band, so
            // PredictedValue always carries the chronological age next to the lung age in
            // MeasuredValue.
            pParameter.PredictedValue = PatientAge;
        }

        #endregion

    }

}
