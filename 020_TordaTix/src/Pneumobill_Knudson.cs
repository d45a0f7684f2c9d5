/*
 * Computes predicted spirometry values from the patient's gender, age, height and, for younger
 * females, weight, and writes each result into the ParameterSpiro passed in. Each override picks a
 * formula by gender and age band, stores the raw result in PredictedValue, then replaces it with
 * the value returned by VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection. Patients older than
 * 69, and several parameters at every age, are handed unchanged to the secondary provider given to
 * the constructor. When that provider is null, or the gender is neither Male nor Female, the
 * parameter is left as it was. ELA works the other way round, turning a measured FEV1 back into an
 * age.
 */
using System;
using BradeRio;

namespace TordaTix
{
    /// <summary>
    /// Inherits Patient, PatientAge and SecondaryPredictedProvider from BasePredicted and declares
    /// no fields of its own, so every result depends only on those inherited values and the
    /// argument. Many overrides share one equation set. FEV6, FIVC, EVC, IVC and VC repeat the FVC
    /// formulas, FIV1 repeats FEV1, PIF repeats PEF, PIF60 repeats PEF60, and FEV1_FEV6, FIV1_FIVC
    /// and FEV1_VC repeat the FEV1_FVC curve, so a coefficient changed in one place must be changed
    /// in each copy.
    /// </summary>
    internal class Pneumobill_Knudson : BasePredicted
    {
        /// <summary>
        /// Passes the patient, reference date and fallback provider straight to the base
        /// constructor, adding a fixed true argument; nothing else is set up here.
        /// </summary>
        public Pneumobill_Knudson(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        { }

        /// <summary>
        /// Males use one formula up to 24 and another from 25 to 69, females split at 19 instead; a
        /// gender outside the two cases matches no case and the parameter is left untouched because
        /// there is no default branch.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    // The under-25 male branch depends on height alone, through a power law, while
                    // the adult branch is linear in height and age.
                    if (PatientAge <= 24)
                    {
                        // Math.Pow(2.7183, x) is close to e^x, so the raw value is about
                        // Height^2.7093 times e^-12.6205. For Height 170, ln 170 is about 5.1358,
                        // the exponent is 13.9144 - 12.6205 = 1.2939, and the result is about
                        // 3.65.
                        pParameter.PredictedValue = Math.Pow(2.7183, ((2.7093 * Math.Log(Patient.Height)) - 12.6205));
                        // The raw value is stored in pParameter before the call because the
                        // correction receives the parameter object and the patient, not the bare
                        // number; its return value then replaces the raw one.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 175 and age 40: 10.325 - 0.916 - 4.569 = 4.84 before
                        // correction.
                        pParameter.PredictedValue = (0.0590 * Patient.Height - 0.0229 * PatientAge - 4.569);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FVC(pParameter);
                    // Reached only from the delegation branch; if SecondaryPredictedProvider is
                    // null the null-conditional call does nothing, and PredictedValue keeps
                    // whatever it held on entry.
                    break;

                // Feminino
                case GenderCode.Female:
                    // Female bands split at 19 rather than 24, and weight enters only this younger
                    // band.
                    if (PatientAge <= 19)
                    {
                        // Example for Height 160, age 15, Weight 50: 3.8672 + 0.8415 + 0.5 -
                        // 2.2197 = 2.989 before correction.
                        pParameter.PredictedValue = (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 160 and age 40: 6.928 - 0.656 - 2.967 = 3.305 before
                        // correction.
                        pParameter.PredictedValue = (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Follows the same gender and age bands as FVC, with its own coefficients; FIV1 repeats
        /// these formulas exactly.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        // Same power-law shape as the young-male FVC formula. For Height 170 the
                        // exponent is 13.0609 - 11.8832 = 1.1777, giving about 3.25.
                        pParameter.PredictedValue = Math.Pow(2.7183, ((2.5431 * Math.Log(Patient.Height)) - 11.8832));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 175 and age 40: 8.2775 - 1.124 - 3.145 = 4.0085
                        // before correction.
                        pParameter.PredictedValue = (0.0473 * Patient.Height - 0.0281 * PatientAge - 3.145);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        // Example for Height 160, age 15, Weight 50: 3.7376 + 0.7485 + 0.4 - 2.124
                        // = 2.762 before correction.
                        pParameter.PredictedValue = (0.02336 * Patient.Height + 0.0499 * PatientAge + 0.0080 * Patient.Weight - 2.1240);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 160 and age 40: 5.408 - 0.84 - 1.782 = 2.786 before
                        // correction.
                        pParameter.PredictedValue = (0.0338 * Patient.Height - 0.0210 * PatientAge - 1.7820);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    // Both the female adult branch and the delegation branch end here, so the
                    // method returns with the corrected or delegated value either way.
                    break;
            }
        }

        /// <summary>
        /// Both genders split at 17 here, not at 24 or 19 as in the volume formulas, so an
        /// 18-year-old already gets the adult equation.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // Height is divided by 2.54 before the slope is applied. For Height 150:
                        // 59.055 × 0.221945 = 13.107, minus 7.0929 gives about 6.01.
                        pParameter.PredictedValue = (Patient.Height / 2.54 * 0.221945 - 7.0929);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // The linear expression is divided by 60 at the end. For Height 175 and
                        // age 40: (966.175 - 97.28 - 283.1) / 60 = 585.795 / 60 ≈ 9.76.
                        pParameter.PredictedValue = (5.521 * Patient.Height - 2.432 * PatientAge - 283.1) / 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PEF(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        // Identical to the male under-18 expression, so below 18 gender does not
                        // change the raw value; only the correction call can differ.
                        pParameter.PredictedValue = (Patient.Height / 2.54 * 0.221945 - 7.0929);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 160 and age 40: (534.72 - 68.64 - 68.41) / 60 =
                        // 397.67 / 60 ≈ 6.63.
                        pParameter.PredictedValue = (3.342 * Patient.Height - 1.716 * PatientAge - 68.41) / 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Has no formula of its own: for either gender the value comes entirely from the secondary
        /// provider, and stays unchanged when that provider is null.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Uses log-linear equations in both height and age, so the age term enters through
        /// Math.Log(PatientAge) rather than linearly.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        // Example for Height 170 and age 20: 9.4031 + 0.4994 - 8.5219 = 1.3806,
                        // giving about 3.98. At age 0, Math.Log returns negative infinity, the
                        // exponent becomes negative infinity and Math.Pow returns 0.
                        pParameter.PredictedValue = Math.Pow(2.7183, ((1.8309 * Math.Log(Patient.Height)) + (0.1667 * Math.Log(PatientAge)) - 8.5219));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // The age coefficient is negative in this band. For Height 175 and age 40:
                        // 10.340 - 2.574 - 6.328 = 1.438, giving about 4.21.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.0020 * Math.Log(Patient.Height)) - (0.6977 * Math.Log(PatientAge)) - 6.3279);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        // Example for Height 150 and age 15: 10.3023 + 0.7558 - 9.9287 = 1.1294,
                        // giving about 3.09.
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.0561 * Math.Log(Patient.Height)) + ((0.2791 * Math.Log(PatientAge))) - 9.9287);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 160 and age 40: 6.5181 - 2.4147 - 3.0208 = 1.0826,
                        // giving about 2.95.
                        pParameter.PredictedValue = Math.Pow(2.7183, ((1.2843 * Math.Log(Patient.Height)) - 0.6546 * Math.Log(PatientAge) - 3.0208));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Delegates without switching on gender, so unlike the other delegating methods, a patient
        /// of any gender code reaches the secondary provider here.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Young patients get a fixed 93 whatever their height; adults get a curve that falls with
        /// age only. FEV1_FEV6, FIV1_FIVC and FEV1_VC use the same numbers.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        // The constant 93 is stored before correction, so the corrected result can
                        // differ from 93.
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 93;
                        // The value is about e^4.854 × age^-0.1198. For age 40: 4.854 - 0.4419 =
                        // 4.4121, giving about 82.4; at age 25 it gives about 87.2, so the value
                        // steps from 93 at 24 to about 87.2 at 25.
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.854 - (Math.Log(PatientAge) * 0.1198)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Female version of the same curve. For age 40: 4.8707 - 0.4471 = 4.4236,
                        // giving about 83.4.
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.8707 - (Math.Log(PatientAge) * 0.1212)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Uses the same equations and bands as FVC for both genders, so for any given patient the
        /// raw values of the two match.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, ((2.7093 * Math.Log(Patient.Height)) - 12.6205));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 0.0590 * Patient.Height - 0.0229 * PatientAge - 4.569;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Always handed to the secondary provider for both genders, with no formula here.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEV3(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same bands and values as FEV1_FVC: 93 for young patients and the age-only power curve
        /// for adults.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.854 - (Math.Log(PatientAge) * 0.1198)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.8707 - (Math.Log(PatientAge) * 0.1212)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Fully delegated for both genders.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Fully delegated for both genders.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Repeats the FVC equations and bands for both genders.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, ((2.7093 * Math.Log(Patient.Height)) - 12.6205));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 0.0590 * Patient.Height - 0.0229 * PatientAge - 4.569;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FIVC(pParameter);
                        break;
            }
        }

        /// <summary>
        /// Repeats the FEV1 equations and bands for both genders.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, ((2.5431 * Math.Log(Patient.Height)) - 11.8832));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (0.0473 * Patient.Height - 0.0281 * PatientAge - 3.145);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = (0.02336 * Patient.Height + 0.0499 * PatientAge + 0.0080 * Patient.Weight - 2.1240);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (0.0338 * Patient.Height - 0.0210 * PatientAge - 1.7820);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same 93-or-curve scheme as FEV1_FVC. The female branches leave through the break instead
        /// of return, which ends the method all the same.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.854 - (Math.Log(PatientAge) * 0.1198)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.8707 - (Math.Log(PatientAge) * 0.1212)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Repeats the PEF equations, including the split at 17 for both genders and the division
        /// by 60 for adults.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = (Patient.Height / 2.54 * 0.221945 - 7.0929);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (5.521 * Patient.Height - 2.432 * PatientAge - 283.1) / 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PIF(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = (Patient.Height / 2.54 * 0.221945 - 7.0929);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (3.342 * Patient.Height - 1.716 * PatientAge - 68.41) / 60;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Same 93-or-curve scheme as FEV1_FVC.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.854 - (Math.Log(PatientAge) * 0.1198)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = 93;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (4.8707 - (Math.Log(PatientAge) * 0.1212)));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Each raw value is a ratio times 100. The denominator repeats the uncorrected FVC formula
        /// for the same gender and band, and the numerator is a second height and age formula.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        // Example for Height 170 and age 20: the numerator is 1.32 + 8.8349 -
                        // 5.531 = 4.6239, and the denominator is about 3.647, giving about 126.8.
                        pParameter.PredictedValue = ((0.066 * PatientAge + 0.05197 * Patient.Height - 5.531) / Math.Pow(2.7183, ((2.7093 * Math.Log(Patient.Height)) - 12.6205))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 175 and age 40: 4.538 / 4.84 ≈ 0.938, giving about
                        // 93.8. Because these are double operations, a zero denominator yields
                        // infinity or NaN rather than an exception.
                        pParameter.PredictedValue = ((-0.0310 * PatientAge + 0.06299 * Patient.Height - 5.245) / (0.05900 * Patient.Height - 0.0229 * PatientAge - 4.569)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        // Example for Height 160, age 15, Weight 50: the numerator is 1.29 + 5.28
                        // - 3.417 = 3.153, and the weight-dependent denominator is 2.989, giving
                        // about 105.5.
                        pParameter.PredictedValue = ((0.08600 * PatientAge + 0.03300 * Patient.Height - 3.417) / (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Example for Height 160 and age 40: 3.047 / 3.305 ≈ 0.922, giving about
                        // 92.2.
                        pParameter.PredictedValue = ((-0.023 * PatientAge + 0.035 * Patient.Height - 1.633) / (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967)) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Repeats the FVC equations and bands for both genders.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, ((2.7093 * Math.Log(Patient.Height)) - 12.6205));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 0.0590 * Patient.Height - 0.0229 * PatientAge - 4.569;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.EVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Repeats the FVC equations and bands for both genders.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, ((2.7093 * Math.Log(Patient.Height)) - 12.6205));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 0.0590 * Patient.Height - 0.0229 * PatientAge - 4.569;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.IVC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.IVC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Males have three bands here (up to 11, 12 to 24, 25 to 69) against two for females. Each
        /// raw value is the matching FVC expression plus or minus a second height-based term.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 11)
                    {
                        // Subtracts a quadratic in height from the young-male FVC power law. For
                        // Height 130, the power law gives about 1.763 and the subtracted term is
                        // 2.1997 - 1.651 = 0.549, so the result is about 1.21.
                        pParameter.PredictedValue = (Math.Pow(2.7183, (2.7093 * Math.Log(Patient.Height)) - 12.6205) - ((9.3716 - 0.14152 * Patient.Height + 0.000602 * Math.Pow(Patient.Height, 2) + 1.0519) - 0.0127 * Patient.Height));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 24)
                    {
                        // Adds 2.45 - 0.0256 × Height + 0.0117 × age to the power law. For Height
                        // 170 and age 20: 3.647 + 2.45 - 4.352 + 0.234 ≈ 1.98.
                        pParameter.PredictedValue = (Math.Pow(2.7183, (2.7093 * Math.Log(Patient.Height)) - 12.6205) + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // The adult FVC line plus the same add-on term. For Height 175 and age 40:
                        // 4.84 + 2.45 - 4.48 + 0.468 ≈ 3.28.
                        pParameter.PredictedValue = 0.0590 * Patient.Height - 0.0229 * PatientAge - 4.569 + 2.45 - 0.0256 * Patient.Height + 0.0117 * PatientAge;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        // The young-female FVC formula plus 1.373 - 0.01494 × Height. For Height
                        // 160, age 15, Weight 50: 2.989 + 1.373 - 2.390 ≈ 1.97.
                        pParameter.PredictedValue = (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197 + 1.373 - 0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // For Height 160 and age 40: 3.305 + 0.761 - 2.611 + 0.68 ≈ 2.13.
                        pParameter.PredictedValue = (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967 + 0.761 - 0.01632 * Patient.Height + 0.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.IC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Repeats the FVC equations and bands for both genders.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, (2.7093 * Math.Log(Patient.Height)) - 12.6205);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = 0.0590 * Patient.Height - 0.0229 * PatientAge - 4.569;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        pParameter.PredictedValue = (0.02417 * Patient.Height + 0.0561 * PatientAge + 0.0100 * Patient.Weight - 2.2197);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (0.0433 * Patient.Height - 0.0164 * PatientAge - 2.967);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.VC(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Always handed to the secondary provider for both genders.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Height is divided by 2.54 in each band. Young patients of both genders share one formula
        /// with no age term.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 24)
                    {
                        // For Height 170: 66.929 × 3.241 - 99.507 ≈ 117.4.
                        pParameter.PredictedValue = (3.241 * (Patient.Height / 2.54) - 99.507);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // For Height 175 and age 40: 234.50 - 50.4 - 21.4 ≈ 162.7.
                        pParameter.PredictedValue = ((3.4036 * (Patient.Height / 2.54)) - PatientAge * 1.26 - 21.4);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.MVV(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 19)
                    {
                        // Same expression as the young-male branch, so gender has no effect on the
                        // raw value here.
                        pParameter.PredictedValue = (3.241 * (Patient.Height / 2.54) - 99.507);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // For Height 160 and age 40: 129.12 - 22.8 - 5.5 ≈ 100.8.
                        pParameter.PredictedValue = ((2.0498 * (Patient.Height / 2.54)) - PatientAge * 0.57 - 5.5);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Uses the PEF expressions multiplied by 60; the split at 17 applies to both genders.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        // The constant here is 7.093, against 7.0929 in PEF. For Height 150:
                        // (13.107 - 7.093) × 60 ≈ 360.8.
                        pParameter.PredictedValue = ((Patient.Height / 2.54 * 0.221945 - 7.093) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // Dividing by 60 and multiplying back leaves the bracket's value up to
                        // floating-point rounding. For Height 175 and age 40 this is about 585.8.
                        pParameter.PredictedValue = (((5.521 * Patient.Height - 2.432 * PatientAge - 283.1) / 60) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        // Same under-18 expression as the male branch.
                        pParameter.PredictedValue = ((Patient.Height / 2.54 * 0.221945 - 7.093) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else if (PatientAge <= 69)
                    {
                        // For Height 160 and age 40 this is about 397.7.
                        pParameter.PredictedValue = (((3.342 * Patient.Height - 1.716 * PatientAge - 68.41) / 60) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        return;
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Repeats the PEF60 equations. The branches leave through the break instead of return,
        /// with the same effect.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = ((Patient.Height / 2.54 * 0.221945 - 7.093) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (((5.521 * Patient.Height - 2.432 * PatientAge - 283.1) / 60) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    break;

                // Feminino
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = ((Patient.Height / 2.54 * 0.221945 - 7.093) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if (PatientAge <= 69)
                    {
                        pParameter.PredictedValue = (((3.342 * Patient.Height - 1.716 * PatientAge - 68.41) / 60) * 60);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else // 70 <= Age
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
            }
        }

        /// <summary>
        /// Inverts the adult FEV1 equations and writes the age they give into MeasuredValue. The
        /// patient's real age is written into PredictedValue, so the two can be compared.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (Patient.Gender)
            {
                // Masculino
                case GenderCode.Male:
                    // Only adults in the bands that have a linear FEV1 equation (25 to 69 for
                    // males) are solved here; all other ages go to the secondary provider.
                    if (PatientAge >= 25 && PatientAge <= 69)
                    {
                        // Solving FEV1 = 0.0473H - 0.0281A - 3.145 for A, using the corrected
                        // measured FEV1. For Height 175 and FEV1 3.5: (8.2775 - 3.145 - 3.5) /
                        // 0.0281 ≈ 58.1, which rounds to 58. Math.Round with 0 digits rounds exact
                        // halves to the even integer.
                        pParameter.MeasuredValue = Math.Round((-((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 3.145) - (0.0473 * Patient.Height))) / 0.0281, 0);
                    }
                    else
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;

                // Feminino
                case GenderCode.Female:
                    // The female band starts at 20, matching the start of the adult female FEV1
                    // equation.
                    if (PatientAge >= 20 && PatientAge <= 69)
                    {
                        // Solving FEV1 = 0.0338H - 0.0210A - 1.782 for A. For Height 160 and FEV1
                        // 2.5: (5.408 - 2.5 - 1.782) / 0.021 ≈ 53.6, which rounds to 54.
                        pParameter.MeasuredValue = Math.Round((-((VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) - 0.0338 * Patient.Height) + 1.782)) / 0.0210, 0);
                    }
                    else
                        SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    break;
            }

            // A MeasuredValue of zero is left as it is and skips the clamp. If no branch set it,
            // because the gender matched no case or the provider was null, it keeps its value from
            // entry.
            if (pParameter.MeasuredValue != 0)
            {
                // An age below the patient's own is raised to PatientAge. For male Height 175,
                // FEV1 4.5 and age 40, the solved age is 23, which is raised to 40.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // Caps the result at 95 after the lower bound is applied, so the final value lies
                // between PatientAge and 95 whenever PatientAge is at most 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }
            // Runs for every gender and branch, including delegated ones, so PredictedValue always
            // ends as the patient's age and overwrites anything the secondary provider stored
            // there.
            pParameter.PredictedValue = PatientAge;
        }
    }
}
