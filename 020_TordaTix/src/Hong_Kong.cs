/*
 * Fills predicted values, lower limits (LlnValue) and z-scores of spirometry parameters from the
 * patient's gender, age and height, and passes on any case it has no equation for. Each override
 * writes into the ParameterSpiro it receives rather than returning a result. It switches on gender
 * and picks an age band, then either evaluates a closed-form equation or hands the same object to
 * the matching method of SecondaryPredictedProvider. The younger band uses a power of the natural
 * log of height, adults a line in age and height, and the ratio parameters are built from the FEV1
 * and FVC equations. A z-score is written only when a positive measured value is already present,
 * so MeasuredValue must be set before these methods run; ELA instead writes MeasuredValue itself
 * from a separately passed FEV1.
 */
using System;
using BradeRio;


namespace TordaTix
{
    /// <summary>
    /// Each method reads Patient.Gender, Patient.Height and PatientAge from BasePredicted and
    /// writes into the parameter it is given. Every forward uses ?., so with no secondary provider
    /// a delegated case leaves the parameter exactly as it arrived. Gender values other than Male
    /// and Female match no switch case. For them nothing is written, except by FET, which forwards
    /// without a switch, and by the code after the switch in ELA.
    /// </summary>
    internal class Hong_Kong : BasePredicted
    {

        /// <summary>
        /// Forwards the patient, the optional reference date and the secondary provider to
        /// BasePredicted, together with a fixed true. The class keeps no fields of its own, so
        /// every result depends only on what the base exposes.
        /// </summary>
        public Hong_Kong(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }
        /// <summary>
        /// FVC uses three bands per gender. Ages up to 6 and above 80 go to the secondary provider,
        /// ages above 6 up to 17 use the power form, and ages above 17 up to 80 use the linear
        /// form. PredictedValue and LlnValue are always written together in a computed band.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // Gender selects the coefficient set. With no default case, any other gender value
            // leaves every field of pParameter untouched.
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    // The checks run in order, so each else-if band begins just above the limit of
                    // the one before it.
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // Math.Log is the natural log, so the exponent is linear in ln(Height).
                        // For Height 150, ln 150 ≈ 5.0106 and the exponent is −13.851 + 2.964 ×
                        // 5.0106 ≈ 1.0005, which gives a prediction of about 2.720. A Height of 0
                        // sends Math.Log to negative infinity and the prediction to 0, and a
                        // negative Height yields NaN.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height));
                        // The lower limit sits a fixed distance below the prediction, whatever the
                        // height. The offset 0.169435 is exactly 1.645 × 0.103, the z divisor two
                        // lines down, so a measured value equal to LlnValue scores z = −1.645. The
                        // same 1.645 link holds for every offset and divisor pair in this class,
                        // so change both constants together. Height 150 gives an LLN of about
                        // 2.550.
                        pParameter.LlnValue= pParameter.PredictedValue - 0.169435;
                        // A zero or negative MeasuredValue skips the z-score, so zScoreValue keeps
                        // whatever it held, while the prediction and limit above are still
                        // overwritten. A measured 2.5 at Height 150 gives z ≈ (2.5 − 2.720) /
                        // 0.103 ≈ −2.13.
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.103;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // The prediction falls 0.0193 per year of age and rises 0.05434 per unit
                        // of height. At age 40 and Height 170 it is −4.424 − 0.772 + 9.2378 =
                        // 4.0418, the LLN is about 3.139 (0.902776 = 1.645 × 0.5488), and a
                        // measured 3.5 gives z ≈ −0.99.
                        pParameter.PredictedValue = (-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9027759999999999;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5488;
                        }
                    }
                    else
                    {
                        // Ages above 80 are not extrapolated from the adult line. They go to the
                        // secondary provider, and with none set the fields stay as they were.
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }

                    break;
                // The female branch has the same band limits as the male one, with its own
                // coefficients, offsets and divisors.
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // Female power form. Height 140 gives ln 140 ≈ 4.9416 and an exponent of
                        // −13.270 + 2.835 × 4.9416 ≈ 0.7396, so the prediction is about 2.095 and
                        // the LLN about 1.906 (0.189175 = 1.645 × 0.115).
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.270 + 2.835 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.189175;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.115;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 160 this is −2.697 − 0.596 + 6.2304 ≈ 2.937, and
                        // the LLN is about 2.310 (0.6278965 = 1.645 × 0.3817).
                        pParameter.PredictedValue = (-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6278965;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue -
                                                      pParameter.PredictedValue) / 0.3817;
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
        /// FEV1 has the same band layout as FVC, with FEV1 coefficients. These child and adult
        /// equations appear again in FIV1 and as the numerators of the ratio methods further down,
        /// and ELA solves the adult lines for age. A coefficient change here therefore has to be
        /// mirrored in those places.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // At Height 150 the exponent is −13.999 + 2.972 × 5.0106 ≈ 0.8926, which
                        // gives a prediction of about 2.441 and an LLN of about 2.270 (0.17108 =
                        // 1.645 × 0.104).
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.999 + 2.972 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.17107999999999998;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.104;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 170 this gives −2.404 − 1.016 + 6.7626 = 3.3426 and
                        // an LLN of about 2.579 (0.7641025 = 1.645 × 0.4645). ELA rearranges this
                        // same male line to turn an FEV1 into an age.
                        pParameter.PredictedValue = (-2.404 - 0.0254 * PatientAge + 0.03978 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7641025;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4645;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // Female child FEV1. At Height 140 the exponent is −13.392 + 2.843 ×
                        // 4.9416 ≈ 0.6570, so the prediction is about 1.929 and the LLN about
                        // 1.743.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.392 + 2.843 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.185885;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.113;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 160 this gives −1.272 − 0.796 + 4.52 = 2.452 and an
                        // LLN of about 1.930 (0.522452 = 1.645 × 0.3176). ELA inverts this female
                        // line.
                        pParameter.PredictedValue = (-1.272 - 0.0199 * PatientAge + 0.02825 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.522452;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3176;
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
        /// PEF has no equation of its own. Male and female both forward to the secondary provider,
        /// and other genders get nothing.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PEF(pParameter);

                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PEF(pParameter);
                    break;
            }
        }
        /// <summary>
        /// FEF75 is pure delegation for both genders. The gender switch only keeps genders outside
        /// Male and Female from reaching the secondary provider.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.FEF75(pParameter);
                    break;
            }
        }

        /// <summary>
        /// The lower split here is at 17 rather than 6, so everyone up to 17 goes to the secondary
        /// provider. Only ages above 17 up to 80 are computed.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 17)
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 170 this gives −0.302 − 1.836 + 5.7443 ≈ 3.606 and
                        // an LLN of about 2.125 (1.481816 = 1.645 × 0.9008). A measured 3.0 gives
                        // z ≈ −0.67.
                        pParameter.PredictedValue = -0.302 - 0.0459 * PatientAge + 0.03379 * Patient.Height;
                        pParameter.LlnValue = pParameter.PredictedValue - 1.481816;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.9008;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 17)
                    {
                        this.SecondaryPredictedProvider?.FEF2575(pParameter);
                    }
                    else if (PatientAge <= 80)
                    {
                        // The female intercept is positive and the height slope small. Age 40 and
                        // Height 160 give 2.253 − 1.64 + 2.0944 ≈ 2.707 and an LLN of about 1.611
                        // (1.096557 = 1.645 × 0.6666).
                        pParameter.PredictedValue = 2.253 - 0.041 *PatientAge + 0.01309 * Patient.Height;
                        pParameter.LlnValue = pParameter.PredictedValue - 1.096557;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.6666;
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
        /// FET forwards for every gender without a switch. Unlike the other pass-through methods,
        /// it also reaches patients whose gender is neither Male nor Female.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            this.SecondaryPredictedProvider?.FET(pParameter);
        }

        /// <summary>
        /// Predicts FEV1/FVC as a percentage. Ages above 6 up to 17 divide the child FEV1 equation
        /// by the child FVC equation. Ages above 17 up to 80 use a separate equation, quadratic in
        /// height, instead of dividing the adult FEV1 and FVC lines.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // At Height 150 the ratio is 2.441 / 2.720 × 100 ≈ 89.8. No LlnValue is
                        // written in this band, so an earlier value is kept.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.999 + 2.972 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height)) * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            // The divisor grows with Height squared. Height 150 gives 0.000214 ×
                            // 22500 = 4.815, so a measured 80 scores z ≈ −2.03.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 170, (0.01009 − 0.000412 − 0.0068) × 28900 ≈ 83.2.
                        pParameter.PredictedValue = (0.01009 - 0.0000103 * PatientAge - 0.00004 * Patient.Height) * Math.Pow(Patient.Height, 2);
                        // The limit also scales with Height squared. At Height 170 it subtracts
                        // 0.00035203 × 28900 ≈ 10.17, leaving about 73.0. The divisor below is
                        // 0.000214 × 28900 ≈ 6.18, which keeps the 1.645 ratio.
                        pParameter.LlnValue = pParameter.PredictedValue - 0.00035203 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // The female child ratio uses the female FEV1 and FVC power forms. Its z
                        // divisor coefficient 0.000214 is the one the male branches use; the
                        // female adult branch switches to 0.0002998.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.392 + 2.843 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.27 + 2.835 * Math.Log(Patient.Height)) * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 160, (0.01159 − 0.000488 − 0.00784) × 25600 ≈ 83.5.
                        // The LLN is about 70.9 after subtracting 0.000493171 × 25600 ≈ 12.63, and
                        // the z divisor is about 7.67.
                        pParameter.PredictedValue = (0.01159 - 0.0000122 * PatientAge - 0.000049 * Patient.Height) * Math.Pow(Patient.Height, 2);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.000493171 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.0002998 * Math.Pow(Patient.Height, 2));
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
        /// FEV6 uses exactly the FVC coefficients, offsets and divisors in every band for both
        /// genders, so the two predictions match for the same patient. FEV1_FEV6 below rebuilds the
        /// adult line inline, so an edit here needs the same edit there to stay consistent.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // Identical to the male FVC power form, so Height 150 again gives about
                        // 2.720 with an LLN of about 2.550.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.169435;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.103;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9027759999999999;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5488;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV6(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.27 + 2.835 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.189175;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.115;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 160 this matches female adult FVC at about 2.937.
                        pParameter.PredictedValue = (-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6278965;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3817;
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
        /// Every computed FEV3 value is the FVC equation times 0.95. The LLN offset and the z
        /// divisor are scaled by the same factor (0.16096325 = 0.95 × 0.169435 and 0.09785 = 0.95 ×
        /// 0.103), so a value on the limit still scores −1.645.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height)) * 0.95;
                        pParameter.LlnValue = pParameter.PredictedValue - 0.16096325;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.09784999999999999;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 170 the prediction is 0.95 × 4.0418 ≈ 3.840 and the
                        // LLN about 2.982. The divisor 0.52136 is 0.95 × 0.5488.
                        pParameter.PredictedValue = (-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height) * 0.95;
                        pParameter.LlnValue = pParameter.PredictedValue - 0.8576371999999999;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5213599999999999;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV3(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV3(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // At Height 140 the female prediction is 0.95 × 2.095 ≈ 1.990 and the LLN
                        // about 1.810.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.270 + 2.835 * Math.Log(Patient.Height)) * 0.95;
                        pParameter.LlnValue = pParameter.PredictedValue - 0.17971625;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.10925;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 160 the female prediction is 0.95 × 2.937 ≈ 2.791.
                        // The offset 0.596501675 is 0.95 × 0.6278965 and the divisor 0.362615 is
                        // 0.95 × 0.3817.
                        pParameter.PredictedValue = (-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height) * 0.95;
                        pParameter.LlnValue = pParameter.PredictedValue - 0.596501675;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.36261499999999997;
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
        /// Predicts FEV1/FEV6 as a percentage. The child bands divide the child FEV1 and FVC power
        /// forms, the latter equal to FEV6 here, and the adult band evaluates both linear forms
        /// inline. No branch writes LlnValue, and only the male band above 6 up to 17 writes a
        /// z-score.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // The same expression as the male child FEV1/FVC ratio, so Height 150
                        // again gives about 89.8.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.999 + 2.972 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height)) * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // Each adult estimate is rounded to two decimals before the division,
                        // using Math.Round's default midpoint-to-even rule. At age 40 and Height
                        // 170, 3.3426 becomes 3.34 and 4.0418 becomes 4.04, giving 334 / 4.04 ≈
                        // 82.67. Nothing but PredictedValue is written in this band.
                        pParameter.PredictedValue = Math.Round(-2.404 - 0.0254 * PatientAge + 0.03978 * Patient.Height, 2) * 100/ Math.Round(-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height,2);
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // The female child band writes only PredictedValue. zScoreValue and
                        // LlnValue keep whatever they held.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.392 + 2.843 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.27 + 2.835 * Math.Log(Patient.Height)) * 100;
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 160, 2.452 rounds to 2.45 and 2.9374 to 2.94, so
                        // the ratio is 245 / 2.94 ≈ 83.33.
                        pParameter.PredictedValue = Math.Round(-1.272 - 0.0199 * PatientAge + 0.02825 * Patient.Height,2) * 100 / Math.Round(-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height,2);
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_FEV6(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// FEF25 goes straight to the secondary provider for both genders.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.FEF25(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Only the band above 6 up to 17 is computed. Every adult and every child up to 6 goes to
        /// the secondary provider. Both genders share the offset 0.324065 and divisor 0.197, which
        /// again differ by 1.645, and differ only in the exponent coefficients.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEF50(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // At Height 150 the exponent is −11.192 + 2.483 × 5.0106 ≈ 1.2494, so the
                        // prediction is about 3.488 and the LLN about 3.164.
                        pParameter.PredictedValue = Math.Pow(2.7183, -11.192 + 2.483 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.324065;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.197;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEF50(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEF50(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // At Height 150 the female exponent is −10.198 + 2.291 × 5.0106 ≈ 1.2814,
                        // so the prediction is about 3.602 and the LLN about 3.278.
                        pParameter.PredictedValue = Math.Pow(2.7183, -10.198 + 2.291 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.324065;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.197;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEF50(pParameter);
                    }

                    break;
            }
        }

        /// <summary>
        /// FIVC reuses the FVC coefficients, offsets and divisors unchanged in all bands, so its
        /// prediction equals FVC's for the same patient.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        // Male child form copied from FVC, about 2.720 at Height 150.
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.169435;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.103;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9027759999999999;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5488;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FIVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.270 + 2.835 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.189175;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.115;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6278965;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3817;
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
        /// FIV1 reuses the FEV1 equations, offsets and divisors unchanged, so it tracks FEV1 band
        /// for band.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.999 + 2.972 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.17107999999999998;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.104;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 170 this is 3.3426, the same as male adult FEV1.
                        pParameter.PredictedValue = (-2.404 - 0.0254 * PatientAge + 0.03978 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.7641025;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.4645;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FIV1(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.392 + 2.843 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.185885;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.113;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-1.272 - 0.0199 * PatientAge + 0.02825 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.522452;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3176;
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
        /// Computed with exactly the FEV1_FVC formulas, both the child ratio of power forms and the
        /// quadratic adult form. The predicted FIV1/FIVC therefore equals the predicted FEV1/FVC
        /// for the same patient in every computed band.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.999 + 2.972 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height)) * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 170 this is again about 83.2, with an LLN of about
                        // 73.0.
                        pParameter.PredictedValue = (0.01009 - 0.0000103 * PatientAge - 0.00004 * Patient.Height) * Math.Pow(Patient.Height, 2);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.00035203 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FIV1_FIVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.392 + 2.843 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.27 + 2.835 * Math.Log(Patient.Height)) * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (0.01159 - 0.0000122 * PatientAge - 0.000049 * Patient.Height) * Math.Pow(Patient.Height, 2);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.000493171 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.0002998 * Math.Pow(Patient.Height, 2));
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
        /// PIF is delegated for both genders.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PIF(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PIF(pParameter);
                    break;
            }
        }
        /// <summary>
        /// Another copy of the FEV1_FVC formulas. In the computed bands the predicted FEV1/VC ratio
        /// never differs from the predicted FEV1/FVC ratio.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.999 + 2.972 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height)) * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (0.01009 - 0.0000103 * PatientAge - 0.00004 * Patient.Height) * Math.Pow(Patient.Height, 2);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.00035203 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV1_VC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.392 + 2.843 * Math.Log(Patient.Height)) / Math.Pow(2.7183, -13.27 + 2.835 * Math.Log(Patient.Height)) * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.000214 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // The female adult form again uses 0.0002998 × Height² as the z divisor.
                        // At Height 160 that is about 7.67.
                        pParameter.PredictedValue = (0.01159 - 0.0000122 * PatientAge - 0.000049 * Patient.Height) * Math.Pow(Patient.Height, 2);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.000493171 * Math.Pow(Patient.Height, 2);
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.0002998 * Math.Pow(Patient.Height, 2));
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
        /// Above 6 up to 80 the prediction is the constant 95, independent of age and height; it
        /// matches the 0.95 factor FEV3 applies to FVC. No LlnValue is written, and ages up to 6 or
        /// above 80 are delegated.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = 0.95 * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            // Both genders divide by 0.0002998 × Height². At Height 170 that is
                            // about 8.664, so a measured 90 scores z ≈ (90 − 95) / 8.664 ≈ −0.58.
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.0002998 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = 0.95 * 100;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / (0.0002998 * Math.Pow(Patient.Height, 2));
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.FEV3_FVC(pParameter);
                    }
                    break;
            }
        }
        /// <summary>
        /// EVC uses the FVC coefficients throughout. Only the target parameter differs.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.169435;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.103;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        // At age 40 and Height 170 this gives the male adult FVC value, 4.0418.
                        pParameter.PredictedValue = (-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9027759999999999;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5488;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.EVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.270 + 2.835 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.189175;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.115;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue -0.6278965;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3817;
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
        /// IVC is likewise evaluated with the FVC equations, offsets and divisors.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.169435;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.103;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9027759999999999;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5488;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.IVC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.270 + 2.835 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue -0.189175;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.115;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6278965;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3817;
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
        /// The age bands here differ from the rest of the class and between the genders. Males are
        /// computed above 11 up to 24 and females above 10 up to 19, and every other age is
        /// delegated. Only PredictedValue is written, so LlnValue and zScoreValue keep earlier
        /// contents.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 11)
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    else if (PatientAge <= 24)
                    {
                        // At age 20 and Height 170 this gives −4.4365 + 5.678 + 1.712 ≈ 2.954.
                        // Unlike the adult spirometry lines, the age term raises the prediction
                        // here.
                        pParameter.PredictedValue = -4.4365 + 0.03340 * Patient.Height + 0.08560 * PatientAge;
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 10)
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    else if (PatientAge <= 19)
                    {
                        // Two linear terms are added. Collected, they equal −3.686 + 0.02528 ×
                        // Height + 0.0869 × Age, and age 15 with Height 160 gives about 1.662
                        // either way.
                        pParameter.PredictedValue = -4.4470 + 0.04160 * Patient.Height + 0.06990 * PatientAge + 0.7610 - 0.01632 * Patient.Height + 0.01700 * PatientAge;
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.IC(pParameter);
                    }
                    break;
            }
        }

        /// <summary>
        /// VC uses the FVC coefficients, offsets and divisors band for band.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.851 + 2.964 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.169435;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.103;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-4.424 - 0.0193 * PatientAge + 0.05434 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.9027759999999999;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.5488;
                        }
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }

                    break;
                case GenderCode.Female:
                    if (PatientAge <= 6)
                    {
                        this.SecondaryPredictedProvider?.VC(pParameter);
                    }
                    else if (PatientAge <= 17)
                    {
                        pParameter.PredictedValue = Math.Pow(2.7183, -13.270 + 2.835 * Math.Log(Patient.Height));
                        pParameter.LlnValue = pParameter.PredictedValue - 0.189175;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.115;
                        }
                    }
                    else if (PatientAge <= 80)
                    {
                        pParameter.PredictedValue = (-2.697 - 0.0149 * PatientAge + 0.03894 * Patient.Height);
                        pParameter.LlnValue = pParameter.PredictedValue - 0.6278965;
                        if (pParameter.MeasuredValue > 0.0)
                        {
                            pParameter.zScoreValue = (pParameter.MeasuredValue - pParameter.PredictedValue) / 0.3817;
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
        /// ERV is delegated for both genders.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.ERV(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.ERV(pParameter);
                    break;
            }
        }
        /// <summary>
        /// MVV has no local equation and forwards for Male and Female.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.MVV(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.MVV(pParameter);
                    break;
            }
        }

        /// <summary>
        /// PEF60 is forwarded to the secondary provider for both genders.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PEF60(pParameter);
                    break;
            }
        }
        /// <summary>
        /// PIF60 is delegated in the same way as PIF.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {   
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    break;
                case GenderCode.Female:
                    this.SecondaryPredictedProvider?.PIF60(pParameter);
                    
                    break;
            }
        }

        /// <summary>
        /// Estimates lung age by solving the adult FEV1 line for age. The value
        /// ethnicGroupCorrectionELA returns for the measured FEV1 takes FEV1's place, the result
        /// goes into MeasuredValue, and PredictedValue receives the patient's age. Males are
        /// computed from 25 to 80 and females from 20 to 80, and other ages go to the secondary
        /// provider. For genders outside Male and Female, MeasuredValue is left as passed in before
        /// the shared clamping below.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            switch (this.Patient.Gender)
            {
                case GenderCode.Male:
                    if (this.PatientAge >= 25 && this.PatientAge <= 80)
                    {
                        // From FEV1 = −2.404 − 0.0254 × age + 0.03978 × Height it follows that age
                        // = −(FEV1 + 2.404 − 0.03978 × Height) / 0.0254. If the correction
                        // returned 3.3426 at Height 170, that is −(3.3426 + 2.404 − 6.7626) /
                        // 0.0254 = 40. Math.Round without a digit count rounds to a whole number,
                        // with midpoints to even.
                        pParameter.MeasuredValue =
                            Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, this.Patient) + 2.404 - 0.03978 * this.Patient.Height) / 0.0254);
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }
                    break;
                case GenderCode.Female:
                    if (this.PatientAge >= 20 && this.PatientAge <= 80)
                    {
                        // The female line −1.272 − 0.0199 × age + 0.02825 × Height is inverted the
                        // same way. A corrected value of 2.452 at Height 160 gives −(2.452 + 1.272
                        // − 4.52) / 0.0199 = 40.
                        pParameter.MeasuredValue =
                            Math.Round(-(VALNEVIA_ATS_EtnhicCorrection.ethnicGroupCorrectionELA(fev1MeasuredValue, this.Patient) + 1.272 - 0.02825 * this.Patient.Height) / 0.0199);
                    }
                    else
                    {
                        this.SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                    }

                    break;
            }

            // A MeasuredValue of exactly 0, whether left unset or rounded to 0, skips both clamps.
            // Any other value, including a negative estimate, is clamped whether it came from this
            // class or from the secondary provider.
            if (pParameter.MeasuredValue != 0)
            {
                // Lung age is raised to at least the patient's age. A patient aged 50 with an
                // estimate of 40 gets 50.
                pParameter.MeasuredValue = (pParameter.MeasuredValue < this.PatientAge) ? this.PatientAge : pParameter.MeasuredValue;
                // The cap at 95 is applied after the floor, so an estimate of 120 becomes 95. A
                // patient older than 95 also ends at 95.
                pParameter.MeasuredValue = (pParameter.MeasuredValue > 95) ? 95 : pParameter.MeasuredValue;
            }
            // PredictedValue becomes the patient's age unconditionally, for every gender and band,
            // even when the secondary provider supplied MeasuredValue.
            pParameter.PredictedValue = this.PatientAge;
        }
    }
}
