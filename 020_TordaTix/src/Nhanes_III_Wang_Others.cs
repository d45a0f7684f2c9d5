/*
 * Fills a ParameterSpiro with a predicted value, a lower limit of normal (LLN) and, when a
 * measurement is present, a z-score, choosing equations by Patient.Gender and by age band from
 * PatientAge and Patient.Height held in the BasePredicted base. Children in the middle band use a
 * power law of height whose alpha and beta come from Wang_table. Younger, transition and adult
 * bands use polynomials in age plus a height-squared term. Some parameters are handed to
 * SecondaryPredictedProvider, some estimates pass through VALNEVIA_ATS_EtnhicCorrection before
 * their LLN is taken, and ELA turns a measured FEV1 into a lung age by solving the adult FEV1
 * equation for age.
 */
using BradeRio;

namespace TordaTix
{
    /// <summary>Equações Wang (Nhanes III). 
    /// <Reference>https://www.ncbi.nlm.nih.gov/pmc/articles/PMC3208710/</Reference>
    /// /// <Reference>https://www.atsjournals.org/doi/pdf/10.1164/rccm.2107010?articleTools=true</Reference>
    /// </summary>
    internal class Nhanes_III_Wang_Others : BasePredicted
    {
        /// <summary>
        /// Instancia a interface com os parametros informados e ajusta os filtros do wang geral para os valores interessantes para este parametro. 
        /// </summary>
        internal Nhanes_III_Wang_Others(Patient patient, DateTime? predictedReferenceDate, BasePredicted? secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        { }

        /// <summary>
        /// Male ages fall into four bands: below ANOS6, ANOS6 through ANOS18, above ANOS18 and
        /// below ANOS20, and the rest. Female ages fall into three, because females have no
        /// transition band. A Gender value that is neither Male nor Female matches no case, so
        /// pParameter comes back unchanged. Every branch always writes PredictedValue and LlnValue,
        /// but it writes zScoreValue only when MeasuredValue is positive.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Patient.Gender is cast to the GenderCode enum, and the switch has no default branch, so
            // only the two listed sexes produce values.
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The first test uses the raw, untruncated age, while the later tests truncate
                    // it. An age of 5.9 therefore lands here, and an age of 18.7 truncates to 18
                    // and still falls in the ANOS6–ANOS18 band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // The linear age term uses the full age and the squared term uses the
                        // truncated whole age. For age 5.5 and height 110 this gives −0.2584 −
                        // 1.1228 + 0.2533 (0.010133 × 5²) + 2.2557 ≈ 1.128.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        // The LLN equation differs from the predicted one only in its height
                        // coefficient. The gap between them is therefore (0.00018642 − 0.00015695)
                        // × h² = 0.00002947 × h², which is about 0.357 at height 110.
                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        // A measured value of zero or below skips the z-score, so zScoreValue
                        // keeps whatever it already held on this object.
                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor equals 0.00002947 / 1.645 × h², which is the
                            // predicted-to-LLN gap divided by 1.645, so a measurement exactly at
                            // the LLN scores −1.645. At height 175 the divisor is 0.5486.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // The prediction is 2.718 raised to alpha + beta × ln(Height / 100), with
                        // alpha and beta read from Wang_table for this parameter, patient and age.
                        // At height 175, ln(1.75) ≈ 0.5596, so an alpha of −0.5 and a beta of 2
                        // would give 2.718^0.619 ≈ 1.857.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D));
                            
                        // The LLN is a fixed offset below the prediction, and 0.18095 = 1.645 ×
                        // 0.11, which matches the 0.11 divisor below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The difference is divided by the constant 0.11 in the same units as
                            // the prediction, so a measurement 0.18095 below the prediction gives
                            // z = −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        //Regra de transiçao interpalo 18 - 20 anos
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));
                        // The transition band reuses the below-ANOS6 equations with the current
                        // age. At age 19 and height 175 the prediction is −0.2584 − 3.8789 +
                        // 3.6580 + 5.7091 ≈ 5.230.
                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This uses the same height-scaled divisor as the polynomial bands, so
                            // the LLN still maps to z = −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male equation. At age 40 and height 175 it gives
                        // −0.1933 + 0.0256 − 0.4304 (0.000269 × 1600) + 5.7091 ≈ 5.111.
                        pParameter.PredictedValue = -0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        // With the smaller height coefficient the same patient gets 4.8066 in
                        // place of 5.7091 for the height term, so LLN ≈ 4.208.
                        pParameter.LlnValue = -0.1933 + (0.00064 * (PatientAge)) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // For a measured value of 4.5 at age 40 and height 175, z = (4.5 −
                            // 5.111) / 0.5486 ≈ −1.11.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                // Females have no transition band, so any truncated age above ANOS18 goes straight
                // to the adult equation.
                case GenderCode.Female:

                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // The female below-ANOS6 equation is linear in age with no age-squared
                        // term. At age 5 and height 110 it gives −1.2082 + 0.2955 + 1.7926 ≈
                        // 0.880.
                        pParameter.PredictedValue = -1.2082 + (0.05910 * PatientAge) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        // The LLN height coefficient is 0.00012198, so the gap to the prediction
                        // is 0.00002617 × h², which gives LLN ≈ 0.563 for the same child.
                        pParameter.LlnValue = -1.2082 + 0.0591 * PatientAge + 0.00012198 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00002617 / 1.645 × h², which is 0.1925 at height
                            // 110, so (0.563 − 0.880) / 0.1925 ≈ −1.645 at the LLN.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This uses the same power form as the male branch. Any difference in
                        // coefficients between the sexes comes only from what Wang_table returns
                        // for this Patient.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.1883525 = 1.645 × 0.1145, matching the divisor used for the z-score
                        // below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                        }
                    }
                    else
                    {
                        // This is the adult female equation. At age 40 and height 163 it gives
                        // −0.356 + 0.748 − 0.6112 + 3.9362 ≈ 3.717.
                        pParameter.PredictedValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        // The same patient gets a height term of 3.2409 in place of 3.9362, so LLN
                        // ≈ 3.022.
                        pParameter.LlnValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00012198 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // At height 163 the divisor is 0.4227, and (3.022 − 3.717) / 0.4227 ≈
                            // −1.645, which keeps the LLN at the 1.645 cut-off.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEV1 uses the same age bands as FVC with its own coefficients. Only the male transition
        /// band passes its prediction through the ethnic correction.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:
                    // The raw age decides this band, so 5.99 is still treated as below ANOS6.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // At age 5.5 and height 110 this gives −0.7453 − 0.2258 + 0.1119 + 1.7059
                        // ≈ 0.846.
                        pParameter.PredictedValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00014098 * Math.Pow(Patient.Height, 2));

                        // The LLN height coefficient is 0.00011607, so the gap to the prediction
                        // is 0.00002491 × h².
                        pParameter.LlnValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00011607 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00002491 / 1.645 × h², so a measurement at the LLN
                            // scores −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the children's power law with FEV1 alpha and beta taken from
                        // Wang_table for pParameter.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.185885 = 1.645 × 0.113, the divisor used in the z-score below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.185885;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.113;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        //Regra de transiçao interpalo 18 - 20 anos
                        pParameter.PredictedValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00014098 * Math.Pow(Patient.Height, 2));
                        // The raw equation value is stored on pParameter before the call, because
                        // the correction receives pParameter and its return value replaces
                        // PredictedValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // The LLN is built from the equation directly, not from the corrected
                        // PredictedValue, so the correction has no effect on it.
                        pParameter.LlnValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00011607 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The z-score uses the corrected PredictedValue, because the
                            // correction has already replaced it.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FEV1 equation. At age 40 and height 175 it gives
                        // 0.5536 − 0.5212 − 0.2752 + 4.3175 ≈ 4.075.
                        pParameter.PredictedValue = 0.5536 - (0.01303 * PatientAge) - (0.000172 * Math.Pow(((int)PatientAge), 2)) + (0.00014098 * Math.Pow(Patient.Height, 2));

                        // With 0.00011607 × 30625 = 3.5546 as the height term, the LLN is about
                        // 3.312.
                        pParameter.LlnValue = 0.5536 - (0.01303 * PatientAge) - (0.000172 * Math.Pow(((int)PatientAge), 2)) + (0.00011607 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // At height 175 the divisor is 0.4638, so a measured value of 3.0
                            // scores (3.0 − 4.075) / 0.4638 ≈ −2.32.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // Female FEV1 below ANOS6 has no age-squared term. At age 5 and height 110 it
                    // gives −0.871 + 0.3269 + 1.3910 ≈ 0.847.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        pParameter.PredictedValue = -0.871 + (0.06537 * PatientAge) + (0.00011496 * Math.Pow(Patient.Height, 2));

                        // The gap to the prediction is (0.00011496 − 0.00009283) × h² = 0.00002213
                        // × h².
                        pParameter.LlnValue = -0.871 + (0.06537 * PatientAge) + (0.00009283 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00002213 / 1.645 × h², which keeps the LLN at z =
                            // −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law with female FEV1 alpha and beta as returned by
                        // Wang_table.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.1890105 = 1.645 × 0.1149, which pairs with the 0.1149 divisor.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1890105;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1149;
                        }
                    }
                    else
                    {
                        // This is the adult female FEV1 equation. At age 40 and height 163 it
                        // gives 0.4333 − 0.1444 − 0.3104 + 3.0544 ≈ 3.033.
                        pParameter.PredictedValue = 0.4333 - (0.00361 * PatientAge) - (0.000194 * Math.Pow(((int)PatientAge), 2)) + (0.00011496 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = 0.4333 - (0.00361 * PatientAge) - (0.000194 * Math.Pow(((int)PatientAge), 2)) + (0.00009283 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// PEF has only two bands per sex and no Wang_table lookup. Males switch to the adult
        /// equation at ANOS20 and females at ANOS18, and both tests use the raw age.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:
                    // One quadratic covers every male child and transition age below ANOS20.
                    if (PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        // At age 10 and height 140 this gives −0.5962 − 1.2357 + 1.3135 + 4.8926 ≈
                        // 4.374.
                        pParameter.PredictedValue = -0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2));

                        // The LLN keeps the age terms and lowers the height coefficient, so the
                        // gap is 0.00007327 × h².
                        pParameter.LlnValue = -0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00007327 / 1.645 × h², so a measurement at the LLN
                            // gives −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male PEF. At age 40 and height 175 it gives 1.0523 +
                        // 3.3088 − 2.0816 + 7.6446 ≈ 9.924.
                        pParameter.PredictedValue = 1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2));

                        // The same patient has a height term of 5.4007, giving LLN ≈ 7.680.
                        pParameter.LlnValue = 1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // At height 175 the divisor is 1.3641, and (7.680 − 9.924) / 1.3641 ≈
                            // −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // Because the raw age is compared, a female aged 17.9 still uses the younger
                    // equation.
                    if (PatientAge < (int)PredAgeEnum.ANOS18)
                    {
                        // At age 12 and height 150 this gives −3.6181 + 7.2773 − 2.4258 + 4.1902 ≈
                        // 5.424.
                        pParameter.PredictedValue = -3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2));

                        // The gap between predicted and LLN is (0.00018623 − 0.00012148) × h² =
                        // 0.00006475 × h².
                        pParameter.LlnValue = -3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00006475 / 1.645 × h², so the LLN maps to −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // The adult female PEF equation shares its height coefficient with the
                        // younger band and changes only the age terms.
                        pParameter.PredictedValue = 0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = 0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEF75 has no equations of its own for either sex and fills nothing by itself.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                // Both sexes hand pParameter to SecondaryPredictedProvider. When that provider is
                // null, the null-conditional call does nothing and pParameter keeps its incoming
                // values.
                case GenderCode.Male:
                    //N interpola valores para o parametro FEF 75, usar provedor secundario.
                    SecondaryPredictedProvider?.FEF75(pParameter);

                    break;

                case GenderCode.Female:

                    //N interpola valores para o parametro FEF 75, usar provedor secundario.
                    SecondaryPredictedProvider?.FEF75(pParameter);

                    break;
            }
        }

        /// <summary>
        /// FEF25–75 splits children at ANOS8 rather than ANOS6, so the Wang_table band here runs
        /// from ANOS8 through ANOS18.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so an age of 7.9 stays in this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS8)
                    {
                        // The male below-ANOS8 equation is linear in age. At age 7 and height 120
                        // it gives −1.0863 + 0.9757 + 1.4897 ≈ 1.379.
                        pParameter.PredictedValue = -1.0863 + (0.13939 * PatientAge) + (0.00010345 * Math.Pow(Patient.Height, 2));

                        // The LLN height coefficient is 0.00005294, giving a gap of 0.00005051 ×
                        // h², or LLN ≈ 0.652 for the same child.
                        pParameter.LlnValue = -1.0863 + (0.13939 * PatientAge) + (0.00005294 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00005051 / 1.645 × h², which is 0.4421 at height
                            // 120, so the LLN scores −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000030705167173252283 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS8 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law with FEF25–75 alpha and beta taken from
                        // Wang_table.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D));

                        // 0.36848 = 1.645 × 0.224, the divisor used below.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.36848;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measurement 0.36848 below the prediction gives exactly −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.224;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        //Regra de transiçao interpalo 18 - 20 anos
                        pParameter.PredictedValue = -1.0863 + (0.13939 * PatientAge) + (0.00010345 * Math.Pow(Patient.Height, 2));

                        // The transition band reuses the below-ANOS8 linear equations with the
                        // current age.
                        pParameter.LlnValue = -1.0863 + (0.13939 * PatientAge) + (0.00005294 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000030705167173252283 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // The adult male equation has no age-squared term. At age 40 and height
                        // 175 it gives 2.7006 − 1.998 + 3.1682 ≈ 3.871.
                        pParameter.PredictedValue = 2.7006 - (0.04995 * PatientAge) + (0.00010345 * Math.Pow(Patient.Height, 2));

                        // The height term falls to 1.6213, so the LLN is about 2.324 for that
                        // patient.
                        pParameter.LlnValue = 2.7006 - (0.04995 * PatientAge) + (0.00005294 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // At height 175 the divisor is 0.9403, and (2.324 − 3.871) / 0.9403 ≈
                            // −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000030705167173252283 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:
                    
                    // Unlike the male branch, the female below-ANOS8 equation carries an
                    // age-squared term.
                    if (PatientAge < (int)PredAgeEnum.ANOS8)
                    {
                        // At age 7 and height 120 this gives −2.5284 + 3.6743 − 0.7501 + 1.0054 ≈
                        // 1.401.
                        pParameter.PredictedValue = -2.5284 + (0.5249 * PatientAge) - (0.015309 * Math.Pow(((int)PatientAge), 2)) + (0.00006982 * Math.Pow(Patient.Height, 2));

                        // The LLN height coefficient 0.00002302 gives a gap of 0.0000468 × h² to
                        // the prediction.
                        pParameter.LlnValue = -2.5284 + 0.5249 * PatientAge - 0.015309 * Math.Pow(((int)PatientAge), 2) + 0.00002302 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.0000468 / 1.645 × h², so the LLN corresponds to z =
                            // −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000028449848024316108 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS8 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law with female FEF25–75 alpha and beta from
                        // Wang_table.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // The same fixed offset, 0.36848, is subtracted here as in the male
                        // branch.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.36848;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The difference is divided by the constant 0.2244.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.2244;
                        }
                    }
                    else
                    {
                        // This is the adult female equation. At age 40 and height 163 it gives
                        // 2.367 − 0.7616 − 0.32 + 1.8550 ≈ 3.140.
                        pParameter.PredictedValue = 2.367 - (0.01904 * PatientAge) - (0.0002 * Math.Pow(((int)PatientAge), 2)) + (0.00006982 * Math.Pow(Patient.Height, 2));

                        // The height coefficient 0.00002302 lowers the height term to 0.6116,
                        // giving LLN ≈ 1.897 for that patient.
                        pParameter.LlnValue = 2.367 - (0.01904 * PatientAge) - (0.0002 * Math.Pow(((int)PatientAge), 2)) + (0.00002302 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000028449848024316108 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
            
        }

        /// <summary>
        /// The ratio is handled in percent. Children in the ANOS6–ANOS18 band get a Wang_table
        /// power law times 100 followed by the ethnic correction. Every other age, including those
        /// below ANOS6, gets a straight line in age with no height term.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // This is the only band test, and it uses the truncated age, so ages below
                    // ANOS6 fall through to the linear equation in the else branch.
                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        //Wong { Regress  Prediction=2,891181 Std.Error=0,121157} { exp(" & Prediction & ")}

                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        // The correction has to run before the LLN line, because the LLN is taken
                        // from the corrected PredictedValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.857 = 0.066 × 1.645 × 100, which is the spread of the fraction scaled
                        // to percent.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Dividing by 0.066 and then by 100 is the same as dividing by 6.6. A
                            // prediction of 85 and a measurement of 78 give −1.06, and a
                            // measurement at the LLN gives −1.645.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066) / 100D;
                        }
                    }
                    else
                    {
                        // Height plays no part here. At age 40 the prediction is 88.066 − 8.264 =
                        // 79.80, and at age 5 it is 87.03.
                        pParameter.PredictedValue = 88.066 - (0.2066 * PatientAge);
                        // The LLN sits 9.678 percentage points below the prediction at every age.
                        pParameter.LlnValue = 78.388 - (0.2066 * PatientAge);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.8833 = 9.678 / 1.645. At age 40 a measured 65 scores (65 − 79.80)
                            // / 5.883 ≈ −2.52.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.883282674772037D;
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The female bands match the male ones, with female constants.
                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        //Wong { Regress  Prediction=2,56899 Std.Error=0,13349} { exp(" & Prediction & ")}

                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        // The correction runs before the LLN for the same reason as in the male
                        // branch: the LLN is derived from the corrected value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.3635 = 0.063 × 1.645 × 100.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            // This is equivalent to dividing the percent difference by 6.3.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063) / 100D;
                        }
                    }
                    else
                    {
                        // At age 40 the female prediction is 90.809 − 8.5 = 82.31.
                        pParameter.PredictedValue = 90.809 - (0.2125 * PatientAge);
                        // The female LLN stays 9.794 points below the prediction.
                        pParameter.LlnValue = 81.015 - (0.2125 * PatientAge);
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.9538 = 9.794 / 1.645, so the LLN always scores −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.953799392097265D;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEV6 follows the FVC band layout with FEV6 coefficients and no ethnic correction.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // At age 5.5 and height 110 this gives −0.3119 − 1.0237 + 0.2429 + 2.2007
                        // ≈ 1.108.
                        pParameter.PredictedValue = -0.3119 - (0.18612 * PatientAge) + (0.009717 * Math.Pow(((int)PatientAge), 2)) + (0.00018188 * Math.Pow(Patient.Height, 2));

                        // The gap between the prediction and the LLN is (0.00018188 − 0.00015323)
                        // × h² = 0.00002865 × h².
                        pParameter.LlnValue = -0.3119 - (0.18612 * PatientAge) + (0.009717 * Math.Pow(((int)PatientAge), 2)) + (0.00015323 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00002865 / 1.645 × h², which is 0.2107 at height
                            // 110.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001741641337386018 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law with FEV6 alpha and beta from Wang_table.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // This uses the same 0.18095 offset (1.645 × 0.11) as FVC.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        //Regra de transiçao interpalo 18 - 20 anos
                        pParameter.PredictedValue = -0.3119 - (0.18612 * PatientAge) + (0.009717 * Math.Pow(((int)PatientAge), 2)) + (0.00018188 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.3119 - (0.18612 * PatientAge) + (0.009717 * Math.Pow(((int)PatientAge), 2)) + (0.00015323 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The z-score divisor here is the FEV6 height-scaled spread.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001741641337386018 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FEV6. At age 40 and height 175 it gives 0.1102 −
                        // 0.3368 − 0.3568 + 5.5701 ≈ 4.987.
                        pParameter.PredictedValue = 0.1102 - (0.00842 * PatientAge) - (0.000223 * Math.Pow(((int)PatientAge), 2)) + (0.00018188 * Math.Pow(Patient.Height, 2));

                        // The height term 4.6927 gives LLN ≈ 4.109 for that patient.
                        pParameter.LlnValue = 0.1102 - (0.00842 * PatientAge) - (0.000223 * Math.Pow(((int)PatientAge), 2)) + (0.00015323 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // At height 175 the divisor is 0.5334, so (4.109 − 4.987) / 0.5334 ≈
                            // −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001741641337386018 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // At age 5 and height 110 the female equation gives −1.1925 + 0.3272 +
                        // 1.7418 ≈ 0.877.
                        pParameter.PredictedValue = -1.1925 + (0.06544 * PatientAge) + (0.00014395 * Math.Pow(Patient.Height, 2));

                        // The LLN height coefficient 0.00012198 leaves a gap of 0.00002197 × h².
                        pParameter.LlnValue = -1.1925 + 0.06544 * PatientAge + 0.00012198 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00002197 / 1.645 × h², which sends the LLN to
                            // −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000013355623100303952 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law with female FEV6 alpha and beta from Wang_table.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.1883525 = 1.645 × 0.1145.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                        }
                    }
                    else
                    {
                        // This is the adult female FEV6. At age 40 and height 163 it gives −0.1373
                        // + 0.5268 − 0.5632 + 3.8246 ≈ 3.651.
                        pParameter.PredictedValue = -0.1373 + (0.01317 * PatientAge) - (0.000352 * Math.Pow(((int)PatientAge), 2)) + (0.00014395 * Math.Pow(Patient.Height, 2));

                        // The adult LLN height coefficient is 0.00011827, so the gap here is
                        // 0.00002568 × h².
                        pParameter.LlnValue = -0.1373 + 0.01317 * PatientAge - 0.000352 * Math.Pow(((int)PatientAge), 2) + 0.00011827 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00002568 / 1.645 × h², which is 0.4148 at height
                            // 163.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015610942249240124 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEV3 takes the FVC equations for each band and multiplies both the prediction and the
        /// LLN by 0.95. The male transition band also passes the prediction through the ethnic
        /// correction.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // At age 5.5 and height 110 the FVC value 1.128 becomes 0.95 × 1.128 ≈
                        // 1.071.
                        pParameter.PredictedValue = (-0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2))) * 0.95;

                        // Scaling the LLN by 0.95 as well shrinks the gap to 0.95 × 0.00002947 ×
                        // h².
                        pParameter.LlnValue = (-0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2))) * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The difference is multiplied by 1.05 and then divided by the
                            // unscaled FVC spread 0.00002947 / 1.645 × h².
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the FVC-style power law from Wang_table for this parameter,
                        // multiplied by 0.95.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 0.95;

                        // The full 0.18095 offset is subtracted from the already scaled
                        // prediction.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This band divides by 0.11 with no 1.05 factor.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        // The transition band reuses the below-ANOS6 FVC polynomial scaled by
                        // 0.95.
                        pParameter.PredictedValue = (-0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2))) * 0.95;
                        // The scaled value is stored first because the correction receives
                        // pParameter, and its result replaces PredictedValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // The LLN comes from the scaled equation, independent of the corrected
                        // prediction.
                        pParameter.LlnValue = (-0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2))) * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The z-score uses the corrected PredictedValue with the 1.05 factor.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FVC equation times 0.95. At age 40 and height 175
                        // it gives 0.95 × 5.111 ≈ 4.855.
                        pParameter.PredictedValue = (-0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2))) * 0.95;

                        // The same patient's LLN is 0.95 × 4.208 ≈ 3.998.
                        pParameter.LlnValue = (-0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2))) * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // A measured 4.5 gives (4.5 − 4.855) × 1.05 / 0.5486 ≈ −0.68.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                // Female FEV3 uses the female FVC equations scaled by 0.95, without a transition
                // band or ethnic correction.
                case GenderCode.Female:

                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // At age 5 and height 110 this gives 0.95 × 0.880 ≈ 0.836.
                        pParameter.PredictedValue = (-1.2082 + (0.05910 * PatientAge) + (0.00014815 * Math.Pow(Patient.Height, 2))) * 0.95;

                        pParameter.LlnValue = (-1.2082 + 0.0591 * PatientAge + 0.00012198 * Math.Pow(Patient.Height, 2)) * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // As in the male branch, the difference is scaled by 1.05 before
                            // dividing by the female FVC spread.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table times 0.95.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 0.95;

                        // 0.1883525 is subtracted from the already scaled prediction.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                        }
                    }
                    else
                    {
                        // This is the adult female FVC times 0.95. At age 40 and height 163 it
                        // gives 0.95 × 3.717 ≈ 3.531.
                        pParameter.PredictedValue = (-0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00014815 * Math.Pow(Patient.Height, 2))) * 0.95;

                        pParameter.LlnValue = (-0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00012198 * Math.Pow(Patient.Height, 2))) * 0.95;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The z-score divisor at height 163 is 0.4227, applied after the 1.05
                            // factor.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) * 1.05) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEV1/FEV6 is kept in percent. The ANOS6–ANOS18 band uses the corrected Wang_table power
        /// law times 100, and every other age uses a line in age alone.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The band is tested on the truncated age, so ages below ANOS6 take the linear
                    // equation.
                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // Multiplying by 100 turns the fraction into percent so that it matches
                        // the adult lines.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        // The correction runs before the LLN, because the LLN below is built from
                        // the corrected value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.857 = 0.066 × 1.645 × 100.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This is equivalent to (M − P) / 6.6, so the LLN scores −1.645.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066D) / 100D;
                        }
                    }
                    else
                    {
                        // At age 40 the prediction is 87.34 − 5.528 = 81.81.
                        pParameter.PredictedValue = 87.34 - (0.1382 * PatientAge);
                        // The LLN stays 8.968 points below the prediction at every age.
                        pParameter.LlnValue = 78.372 - (0.1382 * PatientAge);
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.4517 = 8.968 / 1.645. A measured 70 at age 40 scores (70 − 81.81)
                            // / 5.452 ≈ −2.17.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.451671732522796D;
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The female ratio uses the same band test on the truncated age.
                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        // The correction runs before the LLN, which depends on the corrected
                        // prediction.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.3635 = 0.063 × 1.645 × 100.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This is equivalent to dividing the percent difference by 6.3.
                            pParameter.zScoreValue = (((pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063D) / 100D);
                        }
                    }
                    else
                    {
                        // At age 40 the female prediction is 90.107 − 6.252 = 83.86.
                        pParameter.PredictedValue = 90.107 - (0.1563 * PatientAge);
                        // The LLN stays 8.8 points below the prediction.
                        pParameter.LlnValue = 81.307 - (0.1563 * PatientAge);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.3495 = 8.8 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.349544072948329D;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEF25 is filled only by SecondaryPredictedProvider. With no secondary provider,
        /// pParameter keeps its incoming values.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                // Both sex cases forward the same pParameter unchanged.
                case GenderCode.Male:
                    //N interpola valores para o parametro FEF25, usar provedor secundario.
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;

                case GenderCode.Female:

                    //N interpola valores para o parametro FEF25, usar provedor secundario.
                    SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FEF50 is also filled only by SecondaryPredictedProvider, and a null provider leaves it
        /// untouched.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                // Both sex cases forward the same pParameter unchanged.
                case GenderCode.Male:
                    //N interpola valores para o parametro FEF50, usar provedor secundario.
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;

                case GenderCode.Female:

                    //N interpola valores para o parametro FEF50, usar provedor secundario.
                    SecondaryPredictedProvider?.FEF50(pParameter);
                    break;
            }
        }

        /// <summary>
        /// FIVC uses the FVC coefficients band for band, so the worked FVC numbers hold here too,
        /// such as about 5.111 for a male aged 40 of height 175.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the same below-ANOS6 male polynomial as FVC.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is the FVC spread 0.00002947 / 1.645 × h².
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law with FIVC alpha and beta as returned by Wang_table
                        // for this pParameter.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D));

                        // 0.18095 = 1.645 × 0.11.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        // The transition band reuses the below-ANOS6 polynomial with the current
                        // age.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FVC polynomial.
                        pParameter.PredictedValue = -0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.1933 + (0.00064 * (PatientAge)) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the female below-ANOS6 polynomial with no age-squared term, as
                        // in FVC.
                        pParameter.PredictedValue = -1.2082 + (0.05910 * PatientAge) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -1.2082 + 0.0591 * PatientAge + 0.00012198 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for female FIVC.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));
                        // The raw value is stored first because the correction receives
                        // pParameter. The LLN below is then taken from the corrected value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // The LLN is the corrected prediction minus 1.645 × 0.1145.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                        }
                    }
                    else
                    {
                        // This is the adult female FVC polynomial, about 3.717 at age 40 and
                        // height 163.
                        pParameter.PredictedValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00012198 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FIV1 repeats the FEV1 equations band for band, without any ethnic correction.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the same below-ANOS6 male polynomial as FEV1, about 0.846 at age
                        // 5.5 and height 110.
                        pParameter.PredictedValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00014098 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00011607 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00002491 / 1.645 × h².
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for this parameter.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.185885 = 1.645 × 0.113.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.185885;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.113;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        //Regra de transiçao interpalo 18 - 20 anos
                        pParameter.PredictedValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00014098 * Math.Pow(Patient.Height, 2));

                        // Here the LLN uses the same age terms as the prediction with the lower
                        // height coefficient.
                        pParameter.LlnValue = -0.7453 - (0.04106 * PatientAge) + (0.004477 * Math.Pow(((int)PatientAge), 2)) + (0.00011607 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FEV1 polynomial, about 4.075 at age 40 and height
                        // 175.
                        pParameter.PredictedValue = 0.5536 - (0.01303 * PatientAge) - (0.000172 * Math.Pow(((int)PatientAge), 2)) + (0.00014098 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = 0.5536 - (0.01303 * PatientAge) - (0.000172 * Math.Pow(((int)PatientAge), 2)) + (0.00011607 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015142857142857142 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // The female below-ANOS6 equation is linear in age, as in FEV1.
                        pParameter.PredictedValue = -0.871 + (0.06537 * PatientAge) + (0.00011496 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.871 + (0.06537 * PatientAge) + (0.00009283 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for female FIV1.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.1890105 = 1.645 × 0.1149.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1890105;
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1149;
                        }
                    }
                    else
                    {
                        // This is the adult female FEV1 polynomial, about 3.033 at age 40 and
                        // height 163.
                        pParameter.PredictedValue = 0.4333 - (0.00361 * PatientAge) - (0.000194 * Math.Pow(((int)PatientAge), 2)) + (0.00011496 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = 0.4333 - (0.00361 * PatientAge) - (0.000194 * Math.Pow(((int)PatientAge), 2)) + (0.00009283 * Math.Pow(Patient.Height, 2));
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00001345288753799392 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FIV1/FIVC uses the FEV1/FVC percent equations. The band is tested on the truncated age,
        /// and all ages outside ANOS6–ANOS18 take the line in age.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the Wang_table power law times 100, giving a percent.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        // The correction runs before the LLN, which is derived from the corrected
                        // value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.857 = 0.066 × 1.645 × 100.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This is equivalent to dividing the percent difference by 6.6.
                            pParameter.zScoreValue = ((pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066D) / 100D;
                        }
                    }
                    else
                    {
                        // This is the same line as the male FEV1/FVC, 79.80 at age 40.
                        pParameter.PredictedValue = 88.066 - (0.2066 * PatientAge);
                        pParameter.LlnValue = 78.388 - (0.2066 * PatientAge);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.8833 = 9.678 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.883282674772037D;
                        }
                    }

                    break;

                case GenderCode.Female:

                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the female Wang_table power law times 100. The correction runs
                        // before the LLN, which is derived from the corrected value.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.3635 = 0.063 × 1.645 × 100.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Dividing by 0.063 and then by 100 equals dividing by 6.3.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063D / 100D;
                        }
                    }
                    else
                    {
                        // The female line gives 82.31 at age 40.
                        pParameter.PredictedValue = 90.809 - (0.2125 * PatientAge);
                        pParameter.LlnValue = 81.015 - (0.2125 * PatientAge);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.9538 = 9.794 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.953799392097265D;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// PIF uses the PEF equations and bands: males below ANOS20 and females below ANOS18 use
        /// the younger quadratic, with the raw age compared in both.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    if (PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        // This is the same male younger-band quadratic as PEF, about 4.374 at age
                        // 10 and height 140.
                        pParameter.PredictedValue = -0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00007327 / 1.645 × h².
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male PEF quadratic, about 9.924 at age 40 and height
                        // 175.
                        pParameter.PredictedValue = 1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = 1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    if (PatientAge < (int)PredAgeEnum.ANOS18)
                    {
                        // This is the female younger-band quadratic, about 5.424 at age 12 and
                        // height 150.
                        pParameter.PredictedValue = -3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is 0.00006475 / 1.645 × h².
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult female PEF quadratic, with the same height coefficient
                        // as the younger band.
                        pParameter.PredictedValue = 0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = 0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEV1/VC uses the FEV1/FVC percent equations and constants for both sexes.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The band is tested on the truncated age, so children below ANOS6 fall to the
                    // line in age.
                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        // The correction must precede the LLN, which subtracts from the corrected
                        // value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.857 = 0.066 × 1.645 × 100.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.857;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // Dividing by 0.066 and then by 100 equals dividing by 6.6.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.066D / 100D;
                        }
                    }
                    else
                    {
                        // This line gives 79.80 at age 40, with the LLN 9.678 below it.
                        pParameter.PredictedValue = 88.066 - (0.2066 * PatientAge);
                        pParameter.LlnValue = 78.388 - (0.2066 * PatientAge);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.8833 = 9.678 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.883282674772037D;
                        }
                    }

                    break;

                case GenderCode.Female:

                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the female Wang_table power law times 100.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) * 100;
                        // The correction runs before the LLN, which depends on the corrected
                        // value.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // 10.3635 = 0.063 × 1.645 × 100.
                        pParameter.LlnValue = pParameter.PredictedValue - 10.3635;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This is equivalent to dividing the percent difference by 6.3.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.063D / 100D;
                        }
                    }
                    else
                    {
                        // This line gives 82.31 at age 40, with the LLN 9.794 below it.
                        pParameter.PredictedValue = 90.809 - (0.2125 * PatientAge);
                        pParameter.LlnValue = 81.015 - (0.2125 * PatientAge);

                        if (pParameter.MeasuredValue > 0)
                        {
                            // 5.9538 = 9.794 / 1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 5.953799392097265D;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// FEV3/FVC ignores age and height, setting a fixed 95 for both sexes. No z-score is
        /// written, so zScoreValue keeps its incoming value.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The constant is stored first because the correction receives pParameter, and
                    // its return value replaces PredictedValue.
                    pParameter.PredictedValue = 95;

                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    // The LLN is the fixed 95 and does not follow the corrected prediction.
                    pParameter.LlnValue = 95;

                    break;

                case GenderCode.Female:

                    // The constant is stored first because the correction receives pParameter, and
                    // its return value replaces PredictedValue.
                    pParameter.PredictedValue = 95;

                    pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                    // The LLN is the fixed 95 and does not follow the corrected prediction.
                    pParameter.LlnValue = 95;
                    
                    break;
            }
        }

        /// <summary>
        /// EVC uses the FVC coefficients in every band and never applies the ethnic correction.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the below-ANOS6 male FVC polynomial, about 1.128 at age 5.5 and
                        // height 110.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law with alpha and beta from Wang_table for this
                        // pParameter.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D));
                        
                        // 0.18095 = 1.645 × 0.11.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        // The transition band reuses the below-ANOS6 polynomial, about 5.230 at
                        // age 19 and height 175.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FVC polynomial, about 5.111 at age 40 and height
                        // 175.
                        pParameter.PredictedValue = -0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.1933 + (0.00064 * (PatientAge)) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // The female below-ANOS6 equation is linear in age, about 0.880 at age 5
                        // and height 110.
                        pParameter.PredictedValue = -1.2082 + (0.05910 * PatientAge) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -1.2082 + 0.0591 * PatientAge + 0.00012198 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for female EVC.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));
                        
                        // 0.1883525 = 1.645 × 0.1145.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                        }
                    }
                    else
                    {
                        // This is the adult female FVC polynomial, about 3.717 at age 40 and
                        // height 163.
                        pParameter.PredictedValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00012198 * Math.Pow(Patient.Height, 2));
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// IVC uses the FVC coefficients in every band. Only the male transition band corrects the
        /// prediction.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the below-ANOS6 male FVC polynomial.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for this pParameter.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D));

                        // 0.18095 = 1.645 × 0.11.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        // The transition band value is stored first because the correction
                        // receives pParameter.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));
                        // The corrected value replaces PredictedValue, and the z-score below is
                        // taken from it.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        // The LLN comes from the equation directly, not from the corrected
                        // prediction.
                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FVC polynomial.
                        pParameter.PredictedValue = -0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.1933 + (0.00064 * (PatientAge)) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the female below-ANOS6 FVC equation.
                        pParameter.PredictedValue = -1.2082 + (0.05910 * PatientAge) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -1.2082 + 0.0591 * PatientAge + 0.00012198 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for female IVC.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.1883525 = 1.645 × 0.1145.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                        }
                    }
                    else
                    {
                        // This is the adult female FVC polynomial.
                        pParameter.PredictedValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00012198 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// IC writes only PredictedValue, leaving LlnValue and zScoreValue as they came in. Each
        /// band starts from the FVC equation or the Wang_table power law and adds a height term,
        /// and from ANOS12 for males or ANOS11 for females also an age term. Every result passes
        /// through the ethnic correction.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // The male FVC polynomial has the difference h^3.298 / 7974482 − h^3.099 /
                        // 6172840 subtracted from it.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2)) - ((Math.Pow(Patient.Height, 3.298) / 7974482) - (Math.Pow(Patient.Height, 3.099) / 6172840));
                        // The raw value is stored first because the correction receives
                        // pParameter, and its result replaces PredictedValue.
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS12)
                    {
                        // The male ANOS6–ANOS12 band subtracts the same two height powers from the
                        // Wang_table power law.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) - ((Math.Pow(Patient.Height, 3.298) / 7974482) - (Math.Pow(Patient.Height, 3.099) / 6172840));
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS12 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // From just above ANOS12 through ANOS18 the adjustment becomes 2.45 −
                        // 0.0256 × height + 0.0117 × age, added to the power law.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) + 2.45 - (0.0256 * Patient.Height) + (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        // In the transition band the same linear adjustment is added to the
                        // below-ANOS6 FVC polynomial.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2)) + 2.45 - (0.0256 * Patient.Height) + (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For adult males at age 40 and height 175 this gives 5.111 + 2.45 − 4.48
                        // + 0.468 ≈ 3.549 before correction.
                        pParameter.PredictedValue = -0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2)) + 2.45 - (0.0256 * Patient.Height) + (0.0117 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // The female FVC polynomial has 1.373 − 0.01494 × height added to it.
                        pParameter.PredictedValue = -1.2082 + (0.05910 * PatientAge) + (0.00014815 * Math.Pow(Patient.Height, 2)) + 1.373 - (0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS11)
                    {
                        // Up to ANOS11 the same 1.373 − 0.01494 × height is added to the
                        // Wang_table power law.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) + 1.373 - (0.01494 * Patient.Height);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS11 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // Above ANOS11 the adjustment is 0.761 − 0.01632 × height + 0.017 × age.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D))) + .761 - (0.01632 * Patient.Height) + (.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }
                    else
                    {
                        // For adult females at age 40 and height 163 this gives 3.717 + 0.761 −
                        // 2.660 + 0.68 ≈ 2.498 before correction.
                        pParameter.PredictedValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00014815 * Math.Pow(Patient.Height, 2)) + .761 - (0.01632 * Patient.Height) + (.017 * PatientAge);
                        pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                    }

                    break;
            }
        }
        /// <summary>
        /// VC uses the FVC equations and constants band for band, with no ethnic correction.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the below-ANOS6 male FVC polynomial.
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is the FVC spread 0.00002947 / 1.645 × h², so the LLN
                            // maps to −1.645.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for this pParameter.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D));

                        // 0.18095 = 1.645 × 0.11.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.18095;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.11;
                        }
                    }
                    else if ((int)PatientAge > (int)PredAgeEnum.ANOS18 && (int)PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        //Regra de transiçao interpalo 18 - 20 anos
                        pParameter.PredictedValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.2584 - (0.20415 * PatientAge) + (0.010133 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male FVC polynomial, about 5.111 at age 40 and height
                        // 175.
                        pParameter.PredictedValue = -0.1933 + (0.00064 * PatientAge) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00018642 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.1933 + (0.00064 * (PatientAge)) - (0.000269 * Math.Pow(((int)PatientAge), 2)) + (0.00015695 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000017914893617021277 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS6 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS6)
                    {
                        // This is the female below-ANOS6 FVC equation.
                        pParameter.PredictedValue = -1.2082 + (0.05910 * PatientAge) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -1.2082 + 0.0591 * PatientAge + 0.00012198 * Math.Pow(Patient.Height, 2);

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if ((int)PatientAge >= (int)PredAgeEnum.ANOS6 && (int)PatientAge <= (int)PredAgeEnum.ANOS18)
                    {
                        // This is the power law from Wang_table for female VC.
                        pParameter.PredictedValue = Math.Pow(2.718, Wang_table.ReadALFA(pParameter, Patient, PatientAge) + (Wang_table.ReadBETA(pParameter, Patient, PatientAge) * Math.Log(Patient.Height / 100D)));

                        // 0.1883525 = 1.645 × 0.1145.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.1883525;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.1145;
                        }
                    }
                    else
                    {
                        // This is the adult female FVC polynomial, about 3.717 at age 40 and
                        // height 163.
                        pParameter.PredictedValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00014815 * Math.Pow(Patient.Height, 2));

                        pParameter.LlnValue = -0.356 + (0.0187 * PatientAge) - (0.000382 * Math.Pow(((int)PatientAge), 2)) + (0.00012198 * Math.Pow(Patient.Height, 2));

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000015908814589665653 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// ERV comes only from SecondaryPredictedProvider. With a null provider, nothing is
        /// written.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                // Both sex cases forward the same pParameter unchanged.
                case GenderCode.Male:
                    //N interpola valores para o parametro ERV, usar provedor secundario.
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;

                case GenderCode.Female:
                    //N interpola valores para o parametro ERV, usar provedor secundario.
                    SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// MVV comes only from SecondaryPredictedProvider. With a null provider, nothing is
        /// written.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                // Both sex cases forward the same pParameter unchanged.
                case GenderCode.Male:
                    //N interpola valores para o parametro MVV, usar provedor secundario.
                    SecondaryPredictedProvider?.MVV(pParameter);
                    break;

                case GenderCode.Female:
                    //N interpola valores para o parametro MVV, usar provedor secundario.
                    SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PEF60 uses the PEF bands: males below ANOS20 and females below ANOS18 use the younger
        /// equations, with the raw age compared in both. Each branch writes a prediction and an LLN
        /// and, for a positive measured value, a z-score.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS20 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        pParameter.PredictedValue = (-0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (-0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2))) * 60;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The difference is divided by 60 and then by 0.0000510334 × h².
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60D / (0.000051033434650455924 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult male branch, sharing its age terms with PEF.
                        pParameter.PredictedValue = (1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2))) * 60;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60D / (0.000051033434650455924 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS18 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS18)
                    {
                        pParameter.PredictedValue = (-3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (-3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2))) * 60;

                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60D / (0.000051033434650455924 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        // This is the adult female branch with the PEF age terms.
                        pParameter.PredictedValue = (0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2))) * 60;
                        
                        if (pParameter.MeasuredValue > 0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 60D / (0.000051033434650455924 * Math.Pow(Patient.Height, 2));
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// PIF60 has the same bands as PEF60. Its z-score divisors are built from the PEF spread
        /// coefficients together with the factor 60.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch ((GenderCode)Patient.Gender)
            {
                case GenderCode.Male:

                    // The raw age is compared here, so ages just under the ANOS20 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS20)
                    {
                        pParameter.PredictedValue = (-0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (-0.5962 - (0.12357 * PatientAge) + (0.013135 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2))) * 60;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The divisor is the male PEF spread 0.0000445410 × h² multiplied by
                            // 60.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 * Math.Pow(Patient.Height, 2) * 60);
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00024962 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (1.0523 + (0.08272 * PatientAge) - (0.001301 * Math.Pow(((int)PatientAge), 2)) + (0.00017635 * Math.Pow(Patient.Height, 2))) * 60;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This is the same divisor as the younger male band.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000044541033434650454 * Math.Pow(Patient.Height, 2) * 60D);
                        }
                    }

                    break;

                case GenderCode.Female:

                    // The raw age is compared here, so ages just under the ANOS18 bound stay in
                    // this band.
                    if (PatientAge < (int)PredAgeEnum.ANOS18)
                    {
                        pParameter.PredictedValue = (-3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (-3.6181 + (0.60644 * PatientAge) - (0.016846 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2))) * 60;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // The difference is divided by the female PEF spread multiplied by
                            // 60.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 * Math.Pow(Patient.Height, 2) * 60D);
                        }
                    }
                    else
                    {
                        pParameter.PredictedValue = (0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00018623 * Math.Pow(Patient.Height, 2))) * 60;

                        pParameter.LlnValue = (0.9267 + (0.06929 * PatientAge) - (0.001031 * Math.Pow(((int)PatientAge), 2)) + (0.00012148 * Math.Pow(Patient.Height, 2))) * 60;

                        if (pParameter.MeasuredValue > 0)
                        {
                            // This is the same z-score form as the younger female band.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.00003936170212765957 * Math.Pow(Patient.Height, 2) * 60D);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// The lung age is found by solving the adult FEV1 equation for age: it returns the age at
        /// which the predicted FEV1 equals the corrected measured FEV1. The result goes into
        /// MeasuredValue, clamped between the truncated real age and 95, and PredictedValue is set
        /// to the truncated real age.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            //Lung age, applies only for >=25 years old

            switch ((GenderCode)Patient.Gender)
            {
                // For males, the truncated age is compared with ANOS25.
                case GenderCode.Male:

                    // Below ANOS25, MeasuredValue is not recomputed and keeps the value it held on
                    // entry.
                    if ((int)PatientAge >= (int)PredAgeEnum.ANOS25)
                    {
                        //atencao! pegando o fev1 medido, e nao fvc!

                        pParameter.MeasuredValue = Math.Round((0.01303 - Math.Sqrt(Math.Pow(0.01303, 2D) - (-0.000688 * (-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.5536 + (0.00014098 * Math.Pow(Patient.Height, 2D)))))) / -0.000344, 2);
                    }

                    // With 0.000172a² + 0.01303a + (F − 0.5536 − 0.00014098h²) = 0, the expression
                    // above is (−b + √(b² − 4ac)) / 2a, using −0.000688 = −4 × 0.000172 and
                    // −0.000344 = −2 × 0.000172. For a corrected F of 3.5 and height 175, c =
                    // −1.3711 and the root rounds to 59.11.
                    break;

                // The female case solves the adult female FEV1 equation in the same way.
                case GenderCode.Female:

                    // This test compares the raw age, unlike the male test, which truncates it.
                    if (PatientAge >= (int)PredAgeEnum.ANOS25)
                    {
                        //atencao! pegando o fev1 medido, e nao fvc!

                        pParameter.MeasuredValue = Math.Round((0.00361 - Math.Sqrt(Math.Pow(0.00361, 2D) - (-0.000776 * (-VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, Patient) + 0.4333 + (0.00011496 * Math.Pow(Patient.Height, 2D)))))) / -0.000388, 2);
                    }

                    // Here a = 0.000194, b = 0.00361 and c = F − 0.4333 − 0.00011496h², with
                    // −0.000776 = −4a and −0.000388 = −2a, and the result is rounded to two
                    // decimals.
                    break;
            }

            // A lung age of exactly zero skips both clamps.
            if (pParameter.MeasuredValue != 0)
            {
                // The lung age is never reported below the truncated real age. A 65-year-old whose
                // root is 59.11 gets 65.
                pParameter.MeasuredValue = pParameter.MeasuredValue < (int)PatientAge ? (int)PatientAge : pParameter.MeasuredValue;
                // 95 is the upper clamp, so a root of 102.4 is reported as 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ? 95 : pParameter.MeasuredValue;
            }

            // The truncated real age is written as the reference, so a patient aged 40.8 gets 40
            // as PredictedValue, next to a lung age such as 59.11.
            pParameter.PredictedValue = Convert.ToDouble((int)PatientAge);
        }
    }
}
