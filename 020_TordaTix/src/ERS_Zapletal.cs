/*
 * Routes each spirometry prediction to one of three providers based on the patient's age. Patients
 * below 18 go to a Barcellona_Zapletal instance, patients from 18 up to 70 go to an ERS_Knudson
 * instance, and patients from 70 through 99 go to the base's SecondaryPredictedProvider. The
 * constructor builds both helper providers once, from the same patient, reference date and
 * secondary provider that it hands to the base. Every override except FET and ELA repeats this
 * routing for Male and Female patients and computes nothing itself: the chosen provider receives
 * the ParameterSpiro, and any result is left on that object. FET always goes to the secondary
 * provider, while ELA computes a value from a measured FEV1 with its own equations and then clamps
 * it.
 */
namespace TordaTix
{
    using System;
    using BradeRio;

    /// <summary>
    /// European predictions: Zapletal et al. (1990) for children under 18 years old,
    /// ERS/Knudson for adults, secondary provider for elderly patients.
    /// References: Eur Respir J 1990, 3: 709-714.
    /// </summary>
    internal class ERS_Zapletal : BasePredicted
    {
        /// <summary>
        /// Forwards the patient, reference date and secondary provider to BasePredicted, then
        /// builds the two band providers from the same values. The trailing true goes unchanged to
        /// both the base and ERS_Knudson. Both properties have private setters that are assigned
        /// only here, so every later call reuses these two instances.
        /// </summary>
        internal ERS_Zapletal(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider)
            : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
            // Built eagerly rather than per call, so the routing methods can dereference
            // Reftobarcellona without a null check.
            this.Reftobarcellona = new Barcellona_Zapletal(patient, predictedReferenceDate, secondaryPredictedProvider);
            // Also built eagerly. Unlike SecondaryPredictedProvider, it is called below without
            // ?., which relies on this assignment having run.
            this.ReftoERS_Knudson = new ERS_Knudson(patient, predictedReferenceDate, secondaryPredictedProvider, true);
        }

        /// <summary>
        /// Provider for ages 0 to 17; it is set once in the constructor and only read afterwards.
        /// </summary>
        private Barcellona_Zapletal Reftobarcellona { get; set; }

        /// <summary>
        /// Provider for ages 18 to 69; it is set once in the constructor and only read afterwards.
        /// </summary>
        private ERS_Knudson ReftoERS_Knudson { get; set; }

        /// <summary>
        /// Picks one provider by age and hands it pParameter. The method returns nothing, so any
        /// prediction must be written onto pParameter by that provider. Example: a 17-year-old goes
        /// to Reftobarcellona, an 18-year-old to ReftoERS_Knudson, a 70-year-old to the secondary
        /// provider, and a negative age or 100 to none, which leaves pParameter untouched.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Only Male and Female have cases. Any other GenderCode value matches nothing, so no
            // provider is called and pParameter comes back as it went in.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    // The bands are separate ifs, not else-ifs, but their bounds meet without
                    // overlap (below 18, 18 up to below 70, 70 through 99), so at most one
                    // provider runs per call.
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FVC(pParameter);
                    }

                    // The top bound 99 is inclusive, unlike the exclusive bounds 18 and 70, so a
                    // 99-year-old still reaches the secondary provider.
                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        // The ?. turns a missing secondary provider into a silent no-op. For ages
                        // 70 to 99, nothing is computed and no error is raised.
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }

                    break;
                // The female case uses the same providers and the same bounds as the male case.
                // Gender does not choose between providers here; it only keeps other GenderCode
                // values out.
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes FEV1 with the same bands as FVC. The two are dispatched independently, so a
        /// caller that needs both must call both; neither call triggers the other.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwards PEF under the same bands. pParameter is not inspected here; it is passed on
        /// exactly as received.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PEF(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PEF(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PEF(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PEF(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PEF(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes FEF75 by the same bands. Example: a male aged 69 reaches ReftoERS_Knudson.FEF75,
        /// because 69 is below the exclusive bound 70.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF75(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF75(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF75(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF75(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF75(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes FEF2575. A patient aged exactly 18 goes to ReftoERS_Knudson, not Reftobarcellona,
        /// because the youngest band ends below 18.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF2575(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF2575(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF2575(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF2575(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// The ratio is routed like a single measurement: the chosen provider's FEV1_FVC receives
        /// pParameter directly, and this class does not derive the ratio from FEV1 and FVC.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1_FVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1_FVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1_FVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1_FVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Skips both the gender switch and the age bands. Every patient, including those under 18
        /// and those with any GenderCode, goes to the secondary provider, and nothing happens when
        /// that provider is null.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Back to three-band routing. A patient under 18 reaches Reftobarcellona.FEV6 here,
        /// whereas FET sends the same patient to the secondary provider.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV6(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV6(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV6(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV6(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV6(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes FEV3 under the same bands. Each bound appears twice in every routing method, once
        /// per gender, and no helper is shared, so changing a bound means editing every copy
        /// consistently.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV3(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV3(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV3(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV3(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// As with FEV1_FVC, the ratio goes straight to the provider's FEV1_FEV6 and is not
        /// computed from FEV1 and FEV6 here.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1_FEV6(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1_FEV6(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1_FEV6(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1_FEV6(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes FEF25: ages 0 to 17 go to Reftobarcellona, 18 to 69 to ReftoERS_Knudson, and 70
        /// to 99 to the secondary provider when one is set.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF25(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF25(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF25(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF25(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF25(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF25(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes FEF50 the same way. For a Male or Female patient aged 0 to 69 a provider is
        /// always called, because both band providers are created in the constructor.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF50(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF50(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF50(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEF50(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEF50(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEF50(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes FIVC to the FIVC method of the provider for the patient's age band.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FIVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FIVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FIVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FIVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes FIV1 under the same bands. Only the 70 to 99 band can end with no provider being
        /// called, apart from unmatched genders and out-of-range ages.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FIV1(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FIV1(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FIV1(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FIV1(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FIV1(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// The FIV1_FIVC ratio is handed to the provider unchanged and is not derived here from
        /// FIV1 and FIVC.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FIV1_FIVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FIV1_FIVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FIV1_FIVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FIV1_FIVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes PIF by the same age bands and the same Male/Female filter.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PIF(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PIF(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PIF(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PIF(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PIF(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// FEV1_VC is passed through to the chosen provider like the other ratios; nothing here
        /// combines FEV1 with VC.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1_VC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1_VC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV1_VC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV1_VC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes FEV3_FVC. As with every routing method, the ratio value comes only from the
        /// provider selected by age.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
           switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV3_FVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV3_FVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.FEV3_FVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.FEV3_FVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes EVC under the same bands, leaving pParameter unchanged when the age is outside 0
        /// to 99.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.EVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.EVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.EVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.EVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.EVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes IVC by age band; this class adds no logic of its own for it.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.IVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.IVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.IVC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.IVC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.IVC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes IC to the provider for the patient's age band.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.IC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.IC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.IC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.IC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.IC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.IC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes VC to the provider for the patient's age band. FEV1_VC is routed separately and
        /// does not call this method.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.VC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.VC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.VC(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.VC(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.VC(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Routes ERV. Only the secondary provider can be absent, so for an elderly patient ERV may
        /// stay unset while a younger Male or Female patient always reaches a provider.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.ERV(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.ERV(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.ERV(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.ERV(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.ERV(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.ERV(pParameter);
                    }

                    break;
            }
        }
        /// <summary>
        /// Routes MVV. Nothing here converts or scales the value, so its units are whatever the
        /// chosen provider writes.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.MVV(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.MVV(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.MVV(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.MVV(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.MVV(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.MVV(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes PEF60 by the same bands, independently of PEF.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PEF60(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PEF60(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PEF60(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PEF60(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PEF60(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// Routes PIF60 by the same bands, independently of PIF.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PIF60(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PIF60(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 0 && this.PatientAge < 18)
                    {
                        Reftobarcellona.PIF60(pParameter);
                    }

                    if (this.PatientAge >= 18 && this.PatientAge < 70)
                    {
                        ReftoERS_Knudson.PIF60(pParameter);
                    }

                    if (this.PatientAge >= 70 && this.PatientAge <= 99)
                    {
                        SecondaryPredictedProvider?.PIF60(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// Unlike the routing methods, this computes its own value and consults no provider.
        /// VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA turns fev1MeasuredValue and the
        /// patient into a corrected value, which is fed into a linear height equation chosen by
        /// gender and age band. The result is rounded, clamped against PatientAge and 95, and
        /// stored as MeasuredValue; PredictedValue is set to PatientAge.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Other GenderCode values match no case, so no equation runs for them.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    // There is no branch for ages under 18. For those patients, as for ages above
                    // 99, MeasuredValue is not assigned here and keeps its value from entry, which
                    // the clamp below then acts on.
                    if (PatientAge >= 18 && PatientAge < 70)
                    {
                        // Every equation has the form -(corrected + a - b*Height)/c, rounded to a
                        // whole number. Example with corrected 3.0 and Height 175: 0.043*175 =
                        // 7.525; 3.0 + 2.49 - 7.525 = -2.035; negated this is 2.035; divided by
                        // 0.029 it is about 70.17, which rounds to 70. Math.Round uses the default
                        // to-even rule, so 70.5 gives 70 and 71.5 gives 72.
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, this.Patient) + 2.49 - 0.043 * this.Patient.Height) / 0.029, 0);
                    }
                    else if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Same shape with other constants. With corrected 3.0 and Height 175:
                        // 0.0665*175 = 11.6375; 3.0 + 6.5147 - 11.6375 = -2.1228; negated and
                        // divided by 0.0292 this is about 72.70, which rounds to 73.
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, this.Patient) + 6.5147 - 0.0665 * this.Patient.Height) / 0.0292, 0);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge >= 18 && PatientAge < 70)
                    {
                        // Female 18 to 69 example with corrected 2.5 and Height 165: 0.0395*165 =
                        // 6.5175; 2.5 + 2.60 - 6.5175 = -1.4175; negated and divided by 0.025 this
                        // is 56.7, which rounds to 57.
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, this.Patient) + 2.60 - 0.0395 * this.Patient.Height) / 0.025, 0);
                    }
                    else if (PatientAge >= 70 && PatientAge <= 99)
                    {
                        // Female 70 to 99 example with corrected 2.0 and Height 160: 0.0143*160 =
                        // 2.288; 2.0 - 2.654 - 2.288 = -2.942; negated and divided by 0.0397 this
                        // is about 74.1, which rounds to 74.
                        pParameter.MeasuredValue = Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, this.Patient) - 2.654 - 0.0143 * this.Patient.Height) / 0.0397, 0);
                    }

                    break;
            }

            // A MeasuredValue of zero skips both bounds and stays zero. This includes any equation
            // result that rounds to 0.
            if (pParameter.MeasuredValue != 0)
            {
                // Raises the value to at least PatientAge. Example: age 45 with a computed 30
                // becomes 45, while a computed 70 stays 70. A negative result is also raised to
                // the age.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // The cap of 95 is applied after the lower bound, so it wins when the two
                // conflict. For a 97-year-old, a computed 80 is first raised to 97 and then cut to
                // 95, ending below the patient's age.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }

            // Set on every call, whatever the gender or age band, including calls where no
            // equation ran.
            pParameter.PredictedValue = PatientAge;
        }
    }
}
