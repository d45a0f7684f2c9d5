/*
 * Computes predicted spirometry reference values for one patient and writes each result into the
 * PredictedValue of the ParameterSpiro passed in. Each override switches on Patient.Gender, picks
 * an age band from PatientAge, and evaluates a closed-form equation in height, age and, for
 * children, weight. The raw value is then replaced by the return of
 * VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection. Ages outside a method's bands are handed to
 * SecondaryPredictedProvider, which the constructor passes to the base; if that provider is null,
 * the parameter is left as it was. ELA works differently: it builds a formula string, evaluates it
 * through Calculate.CalculateELAGLI into MeasuredValue, clamps that result and stores the
 * patient's age as the predicted value.
 */
using BradeRio;
using System;
using System.Globalization;

namespace TordaTix
{
    /// <summary>
    /// Reference-equation provider derived from BasePredicted. Patient, PatientAge and
    /// SecondaryPredictedProvider come from the base class. Male children are those up to age 17
    /// and female children those up to age 15; both sexes switch to the fallback provider after 69.
    /// Several parameters reuse the same equations, so a change to one equation often has to be
    /// repeated in other methods.
    /// </summary>
    internal class Forche2001_Knudson :BasePredicted
    {
        /// <summary>
        /// Only forwards its arguments to the base constructor, with a fixed true as the fourth
        /// argument. The secondaryPredictedProvider given here is the object every out-of-range
        /// branch below delegates to, so passing null means those ages get no predicted value from
        /// this class.
        /// </summary>
        public Forche2001_Knudson(Patient patient, DateTime? predictedReferenceDate, BasePredicted secondaryPredictedProvider) : base(patient, predictedReferenceDate, secondaryPredictedProvider, true)
        {
        }

        /// <summary>
        /// Predicted FVC. The same child and adult equations reappear unchanged in FEV6, FIVC, EVC,
        /// IVC and VC, inside the ratios FEV1_VC and FEV3_FVC, and as the first term of IC, so a
        /// coefficient change here must be copied to all of them.
        /// </summary>
        internal override void FVC(ParameterSpiro pParameter)
        {
            // The switch has no default, so a gender other than Male or Female leaves pParameter
            // unchanged and never reaches the fallback provider.
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // Male child band, ages up to and including 17. The adult band therefore
                        // starts at 18.
                        if (PatientAge <= 17)
                        {
                            // Math.Pow(2.7183, x) is an approximation of e^x, so this is an
                            // exponential model whose exponent grows linearly with Height/100 and
                            // with age times the square root of weight. A weight of zero removes
                            // the age term entirely rather than failing.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight)));
                            // EthnicGroupCorrection receives pParameter after the raw value is
                            // stored in it, so the assignment above has to come first. Its return
                            // value then overwrites the raw value.
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            // Adult male equation. It is linear in Height/100, has an
                            // age-by-height interaction, and adds a log(age) term. Example: height
                            // 175, age 40 gives -11.606 + 14.301 - 2.373 + 4.747 ≈ 5.07 before
                            // correction. An age of 0 would make Math.Log return negative
                            // infinity.
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Ages above 69 are delegated with the same parameter object. The
                            // null-conditional call means nothing is written when no secondary
                            // provider exists, so any earlier PredictedValue stays in place.
                            SecondaryPredictedProvider?.FVC(pParameter);    
                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        // Female child band, ages up to and including 15. Females aged 16 and 17
                        // use the adult equation, unlike males.
                        if (PatientAge <= 15)
                        {
                            // Exponential model in the square root of Height/100 and the square
                            // root of age, minus a Height/100 over sqrt(Weight) term. A zero
                            // weight makes that quotient infinite, and the exponential then
                            // collapses to 0.
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            // Adult female equation, with the same shape as the male one. Example:
                            // height 165, age 50 gives -10.851 + 10.956 - 3.366 + 6.765 ≈ 3.50
                            // before correction.
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Females over 69 go to the fallback provider. The result is whatever
                            // that provider writes, or nothing if it is null.
                            SecondaryPredictedProvider?.FVC(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEV1. These equations are repeated verbatim in FIV1 and form the numerator of
        /// FEV1_VC. The adult equations also underlie the strings built in ELA.
        /// </summary>
        internal override void FEV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Child male FEV1 uses the same exponential form as FVC with smaller
                            // coefficients. For the same child, FEV1_VC divides this value by the
                            // FVC exponential.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.178 + 1.221 * (Patient.Height / 100) + 0.003841 * PatientAge * Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)//69 años fijo
                        {
                            // Adult male FEV1. Example: height 175, age 40 gives -8.125 + 10.871 -
                            // 2.100 + 3.604 ≈ 4.25. ELA rearranges this equation, including the
                            // 0.977 log coefficient, to work back from a measured FEV1.
                            pParameter.PredictedValue = (-8.125 + 6.212 * (Patient.Height / 100) - 0.030 * PatientAge * (Patient.Height / 100) + 0.977 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated to the fallback provider.
                            SecondaryPredictedProvider?.FEV1(pParameter);

                        }

                        break;
                    }
                case GenderCode.Female:
                    {

                        // Female child band, up to 15. Its exponential form mirrors the FVC child
                        // equation.
                        if (PatientAge <= 15)
                        {
                            // Same structure as the female child FVC, using sqrt(Height/100),
                            // sqrt(age) and Height/100 over sqrt(Weight). The coefficients are
                            // specific to FEV1.
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.877 + 3.9809 * (Math.Sqrt(Patient.Height / 100)) + 0.1485 * Math.Sqrt(PatientAge) - 1.322 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult female FEV1. ELA uses the same coefficients, including 1.0251
                            // as the log(age) divisor, so changes here affect both methods.
                            pParameter.PredictedValue = (-6.995 + 5.174 * (Patient.Height / 100) - 0.0314 * PatientAge * (Patient.Height / 100) + 1.0251 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Females over 69 get the fallback provider's value, or no value if it
                            // is null.
                            SecondaryPredictedProvider?.FEV1(pParameter);

                        }


                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted PEF. PIF uses identical equations, and PEF60 and PIF60 are these results
        /// multiplied by 60.
        /// </summary>
        internal override void PEF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child PEF is an exponential whose exponent is linear in
                            // Height/100, age and weight. Unlike FVC, weight enters linearly here,
                            // not through a square root.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.214 + 0.921 * (Patient.Height / 100) + 0.0467 * PatientAge + 0.0020 * Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult male PEF is the square of a polynomial in log(Height/100), age
                            // and age squared. Example: height 175, age 40 gives 1.798 + 1.293 +
                            // 0.636 - 0.397 = 3.330, squared ≈ 11.09. Because the polynomial is
                            // squared, a negative inner value would still produce a positive
                            // result.
                            pParameter.PredictedValue = Math.Pow((1.798 + 2.311 * Math.Log(Patient.Height / 100) + 0.0159 * PatientAge - 0.000248 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }

                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.PEF(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {
                        // Female child PEF, up to 15. This uses log(age), so an age of 0 drives
                        // the exponent to negative infinity and the result to 0.
                        if (PatientAge <= 15)
                        {
                            //Valores para infantiles
                            pParameter.PredictedValue = Math.Pow(2.7183, (0.411 + 1.793 * Math.Log(Patient.Height / 100) + 0.4251 * Math.Log(PatientAge) - 0.9100 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            // Adult female PEF is the squared polynomial with female coefficients.
                            // The same expression, multiplied by 60, appears in PEF60 and PIF60.
                            pParameter.PredictedValue = Math.Pow((1.832 + 1.838 * Math.Log(Patient.Height / 100) + 0.0078 * PatientAge - 0.000172 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.PEF(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEF75, with the same band boundaries as FVC: males to 17, females to 15, and
        /// the fallback after 69.
        /// </summary>
        internal override void FEF75(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child exponential, linear in Height/100, age and weight.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.576 + 1.166 * (Patient.Height / 100) + 0.0219 * PatientAge + 0.0021 * Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult male squared polynomial. Here both age terms are negative, so
                            // the inner value falls with age before squaring.
                            pParameter.PredictedValue = Math.Pow((1.314 + 0.898 * Math.Log(Patient.Height / 100) - 0.0083 * PatientAge - 0.000026 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.FEF75(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {
                        // Female children up to 15 use an exponential in log(Height/100), log(age)
                        // and Height/100 over sqrt(Weight).
                        if (PatientAge <= 15)
                        { 
                            //FEF75
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.772 + 2.002 * Math.Log(Patient.Height / 100) + 0.3063 * Math.Log(PatientAge) - 0.409 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight))); ;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult female squared polynomial. Its age-squared term is positive,
                            // unlike the male equation.
                            pParameter.PredictedValue = Math.Pow((1.372 + 0.938 * Math.Log(Patient.Height / 100) - 0.0152 * PatientAge + 0.000036 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.FEF75(pParameter);

                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEF25-75. Unlike most other parameters, these equations use the raw Height
        /// instead of Height/100, and the child equations ignore age and weight.
        /// </summary>
        internal override void FEF2575(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child value depends on height alone, for example 150 gives
                            // -0.8119 + 3.3 = 2.488.
                            pParameter.PredictedValue = -0.8119 + 0.022 * Patient.Height;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult male is linear in height and age. Example: height 175, age 40
                            // gives -0.4057 + 5.25 - 1.236 ≈ 3.61.
                            pParameter.PredictedValue = -0.4057 + 0.0300 * Patient.Height - 0.0309 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.FEF2575(pParameter);

                        }

                        break;
                    }
                case GenderCode.Female:
                    {

                        if (PatientAge <= 15)
                        {
                            // Female child value also depends on height alone. A height below
                            // about 68.6 makes the raw value negative before correction.
                            pParameter.PredictedValue = -2.3197 + 0.0338 * Patient.Height;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            // Adult female is linear in height and age. Example: height 165, age
                            // 50 gives -4.5175 + 9.5535 - 1.815 ≈ 3.22.
                            pParameter.PredictedValue = -4.5175 + 0.0579 * Patient.Height - 0.0363 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.FEF2575(pParameter);

                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// FET has no equation here at any age or sex. Every call goes straight to the fallback
        /// provider, and nothing is set when that provider is null.
        /// </summary>
        internal override void FET(ParameterSpiro pParameter)
        {
            SecondaryPredictedProvider?.FET(pParameter);

        }

        /// <summary>
        /// Predicted FEV1/FVC ratio as a percentage-scale number. FEV1_FEV6 and FIV1_FIVC reuse
        /// these equations.
        /// </summary>
        internal override void FEV1_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // The male child branch computes exactly the same equation as the
                            // adult branch below, so both bands give identical results for the
                            // same inputs.
                            pParameter.PredictedValue = 101.99 - 1.191 * Math.Pow(Patient.Height / 100, 2) - 3.962 * Math.Log(PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else if (PatientAge <= 69)
                        {
                            // Example: height 175, age 40 gives 101.99 - 3.647 - 14.615 ≈ 83.7.
                            // The value falls with both height squared and log(age).
                            pParameter.PredictedValue = 101.99 - 1.191 * Math.Pow(Patient.Height / 100, 2) - 3.962 * Math.Log(PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.FEV1_FVC(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female children up to 15 get a fixed 92.33, regardless of height,
                            // age or weight, before correction.
                            pParameter.PredictedValue = 92.33;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else if (PatientAge <= 69)
                        {
                            // Adult female ratio, for example height 165, age 50 gives 118.993 -
                            // 8.255 - 27.014 ≈ 83.7.
                            pParameter.PredictedValue = 118.993 - 3.032 * Math.Pow(Patient.Height / 100, 2) - 6.9053 * Math.Log(PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.FEV1_FVC(pParameter);

                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEV6. Every branch is a copy of the corresponding FVC branch, so FEV6 and FVC
        /// are equal for the same patient.
        /// </summary>
        internal override void FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Same male child exponential as FVC.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   //69 años fijo
                        {
                            // Same adult male equation as FVC. Height 175, age 40 gives about
                            // 5.07.
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated to the fallback provider's FEV6.
                            SecondaryPredictedProvider?.FEV6(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Same female child exponential as FVC.
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Same adult female equation as FVC.
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            SecondaryPredictedProvider?.FEV6(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEV3, taken as 95 percent of the adult FVC equation. It has no child equation.
        /// </summary>
        internal override void FEV3(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // The band is strictly above 18 and up to 69, so males aged 18 and
                        // younger, not only those over 69, go to the fallback provider.
                        if (PatientAge > 18 && PatientAge <= 69)
                        {
                            // Adult male FVC times 0.95. Example: the 5.07 from height 175, age 40
                            // becomes about 4.82.
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge)) * 0.95;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Handles both the under-19 and the over-69 males.
                            SecondaryPredictedProvider?.FEV3(pParameter);

                        }
                        break;
                    }
                case GenderCode.Female:
                    {
                        // For females too the lower bound is above 18, so ages 16 to 18 are
                        // delegated even though other female methods treat them as adults.
                        if (PatientAge > 18 && PatientAge <= 69)
                        {
                            // Adult female FVC times 0.95. Example: height 165, age 50 gives 3.504
                            // × 0.95 ≈ 3.33.
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge)) * 0.95;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Handles both the under-19 and the over-69 females.
                            SecondaryPredictedProvider?.FEV3(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEV1/FEV6 ratio. It is the only method here that never delegates: every age
        /// for both sexes gets a local equation.
        /// </summary>
        internal override void FEV1_FEV6(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // All males up to 69, children included, use the adult FEV1_FVC equation.
                        // A patient age of 0 or less would make Math.Log return negative infinity
                        // or NaN.
                        if (PatientAge <= 69)
                        {
                            pParameter.PredictedValue = 101.99 - 1.191 * Math.Pow(Patient.Height / 100, 2) - 3.962 * Math.Log(PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Males over 69 get a linear equation in raw height and age. Example:
                            // height 170, age 75 gives 108.806 - 20.417 - 9.398 ≈ 78.99.
                            pParameter.PredictedValue = (108.8060 - 0.1201 * Patient.Height - 0.12530 * PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female children up to 15 get the same fixed 92.33 as in FEV1_FVC.
                            pParameter.PredictedValue = 92.33;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)
                        {
                            pParameter.PredictedValue = 118.993 - 3.032 * Math.Pow(Patient.Height / 100, 2) - 6.9053 * Math.Log(PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else //70 o más años
                        {
                            // Females 70 and over get their own linear equation, for example
                            // height 160, age 75 gives 114.715 - 27.056 - 9.787 ≈ 77.87.
                            pParameter.PredictedValue = 114.715 - 0.1691 * Patient.Height - 0.13049 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEF25, with the usual bands: male children to 17, female children to 15, and
        /// the fallback after 69.
        /// </summary>
        internal override void FEF25(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child exponential, linear in Height/100, age and weight.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.077 + 0.770 * (Patient.Height / 100) + 0.0373 * PatientAge + 0.0025 * Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult male squared polynomial in log(Height/100), age and age
                            // squared.
                            pParameter.PredictedValue = Math.Pow((1.581 + 1.854 * Math.Log(Patient.Height / 100) + 0.0213 * PatientAge - 0.000283 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }

                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.FEF25(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {

                        // Female children up to 15. This uses log(age), so an age of 0 yields a
                        // result of 0.
                        if (PatientAge <= 15)
                        {
                            //Valores para infantil
                            //FEF25
                            pParameter.PredictedValue = Math.Pow(2.7183, (0.455 + 1.616 * Math.Log(Patient.Height / 100) + 0.3738 * Math.Log(PatientAge) - 0.8610 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight)));
                            // The exponential result is in pParameter before correction is
                            // applied.
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            //FEF25
                            pParameter.PredictedValue = Math.Pow((1.779 + 1.421 * Math.Log(Patient.Height / 100) + 0.0096 * PatientAge - 0.000179 * Math.Pow(PatientAge, 2)), 2);
                            // Adult female squared polynomial with FEF25 coefficients.
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.FEF25(pParameter);

                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEF50, built on the same patterns as FEF25 and FEF75 with its own
        /// coefficients.
        /// </summary>
        internal override void FEF50(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child exponential, linear in Height/100, age and weight.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.522 + 0.843 * (Patient.Height / 100) + 0.03 * PatientAge + 0.0035 * Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult male squared polynomial. At age 0, log(age) is not involved,
                            // so only log(Height/100) needs a positive height.
                            pParameter.PredictedValue = Math.Pow((1.49 + 1.29 * Math.Log(Patient.Height / 100) + 0.0125 * PatientAge - 0.000218 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.FEF50(pParameter);

                        }
                        break;
                    }
                case GenderCode.Female:
                    {
                        // Female children up to 15. This is an exponential in log(Height/100),
                        // log(age) and Height/100 over sqrt(Weight).
                        if (PatientAge <= 15)
                        {
                            //Datos infantil
                            //FEF50
                            pParameter.PredictedValue = Math.Pow(2.7183, (0.256 + 1.643 * Math.Log(Patient.Height / 100) + 0.3481 * Math.Log(PatientAge) - 1.0890 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            //FEF50
                            pParameter.PredictedValue = Math.Pow((1.561 + 1.177 * Math.Log(Patient.Height / 100) + 0.0045 * PatientAge - 0.00014 * Math.Pow(PatientAge, 2)), 2);
                            // The adult female squared polynomial is computed on the line above,
                            // then corrected here.
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.FEF50(pParameter);

                        }
                        break;
                    }

            }

        }

        /// <summary>
        /// Predicted FIVC. Each branch duplicates the FVC equation for the same sex and band, so
        /// FIVC equals FVC for a given patient.
        /// </summary>
        internal override void FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) //69 años fijo
                        {
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.FIVC(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) //69 años fijo
                        {
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            SecondaryPredictedProvider?.FIVC(pParameter);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Predicted FIV1. Each branch duplicates the FEV1 equation for the same sex and band, so
        /// FIV1 equals FEV1 for a given patient.
        /// </summary>
        internal override void FIV1(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.178 + 1.221 * (Patient.Height / 100) + 0.003841 * PatientAge * Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            pParameter.PredictedValue = (-8.125 + 6.212 * (Patient.Height / 100) - 0.030 * PatientAge * (Patient.Height / 100) + 0.977 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.FIV1(pParameter);

                        }

                        break;
                    }
                case GenderCode.Female:
                    {

                        if (PatientAge <= 15)
                        {
                            //FIV1 infantil
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.877 + 3.9809 * (Math.Sqrt(Patient.Height / 100)) + 0.1485 * Math.Sqrt(PatientAge) - 1.3220 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) // 69 años fijo
                        {
                            //FIV1
                            pParameter.PredictedValue = (-6.995 + 5.174 * (Patient.Height / 100) - 0.0314 * PatientAge * (Patient.Height / 100) + 1.0251 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            SecondaryPredictedProvider?.FIV1(pParameter);

                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FIV1/FIVC ratio. It uses the FEV1_FVC equations, but the male side has no
        /// separate child band.
        /// </summary>
        internal override void FIV1_FIVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // Males of any age up to 69 share the single ratio equation. Only ages
                        // above 69 are delegated.
                        if (PatientAge <= 69) 
                        {
                            pParameter.PredictedValue = 101.99 - 1.191 * Math.Pow(Patient.Height / 100, 2) - 3.962 * Math.Log(PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Males over 69 go to the fallback provider.
                            SecondaryPredictedProvider?.FIV1_FIVC(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female children up to 15 get the fixed 92.33, the same value as in
                            // FEV1_FVC and FEV1_FEV6.
                            pParameter.PredictedValue = 92.33;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)
                        {
                            // Adult female ratio equation, the same as FEV1_FVC.
                            pParameter.PredictedValue = 118.993 - 3.032 * Math.Pow(Patient.Height / 100, 2) - 6.9053 * Math.Log(PatientAge);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Females over 69 are delegated, unlike FEV1_FEV6, which has its own
                            // over-69 equation.
                            SecondaryPredictedProvider?.FIV1_FIVC(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted PIF. Each branch duplicates the PEF equation for the same sex and band.
        /// </summary>
        internal override void PIF(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.214 + 0.921 * (Patient.Height / 100) + 0.0467 * PatientAge + 0.0020 * Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            pParameter.PredictedValue = Math.Pow((1.798 + 2.311 * Math.Log(Patient.Height / 100) + 0.0159 * PatientAge - 0.000248 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.PIF(pParameter);

                        }
                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            //PIF
                            pParameter.PredictedValue = Math.Pow(2.7183, (0.411 + 1.793 * Math.Log(Patient.Height / 100) + 0.4251 * Math.Log(PatientAge) - 0.9100 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo 
                        {
                            pParameter.PredictedValue = Math.Pow((1.832 + 1.838 * Math.Log(Patient.Height / 100) + 0.0078 * PatientAge - 0.000172 * Math.Pow(PatientAge, 2)), 2);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.PIF(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted FEV1/VC ratio. It divides the FEV1 equation by the FVC equation, which VC also
        /// uses, and multiplies by 100.
        /// </summary>
        internal override void FEV1_VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child ratio of the two exponentials times 100. Since both share
                            // base 2.7183, this equals 2.7183 raised to the difference of the
                            // exponents. A denominator of 0 cannot occur here because an
                            // exponential is always positive.
                            pParameter.PredictedValue = ((Math.Pow(2.7183, (-1.178 + 1.221 * (Patient.Height / 100) + 0.003841 * PatientAge * Math.Sqrt(Patient.Weight))) / Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight)))) * 100);
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) //69 años fijo
                        {
                            // Adult male ratio. Example: height 175, age 40 gives 4.250 × 100 /
                            // 5.069 ≈ 83.8. If the FVC expression reached 0, the division would
                            // give infinity or NaN.
                            pParameter.PredictedValue = (-8.125 + 6.212 * (Patient.Height / 100) - 0.030 * PatientAge * (Patient.Height / 100) + 0.977 * Math.Log(PatientAge)) * 100 / (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.FEV1_VC(pParameter);

                        }
                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female child ratio of the FEV1 and FVC child exponentials, times
                            // 100.
                            pParameter.PredictedValue = ((Math.Pow(2.7183, -3.877 + 3.9809 * (Math.Sqrt(Patient.Height / 100)) + 0.1485 * Math.Sqrt(PatientAge) - 1.322 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight))) / (Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight)))) * 100;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult female ratio. Example: height 165, age 50 gives a FEV1
                            // expression of -6.995 + 8.537 - 2.591 + 4.010 ≈ 2.962, and 2.962 ×
                            // 100 / 3.504 ≈ 84.5.
                            pParameter.PredictedValue = ((-6.995 + 5.174 * (Patient.Height / 100) - 0.0314 * PatientAge * (Patient.Height / 100) + 1.0251 * Math.Log(PatientAge))) * 100 / (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.FEV1_VC(pParameter);

                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Predicted FEV3/FVC ratio. The adult branches divide an expression by itself, so only the
        /// child branches depend on the patient's measurements.
        /// </summary>
        internal override void FEV3_FVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // Here the male child band ends at 15, not 17, so males aged 16 and 17
                        // take the adult branch.
                        if (PatientAge <= 15)
                        {
                            // Male child value is a linear term in age and raw height divided by
                            // the FVC child exponential, times 100. Example: age 12, height 150
                            // puts 0.792 + 7.796 - 5.531 = 3.057 in the numerator.
                            pParameter.PredictedValue = (0.066 * PatientAge + 0.05197 * Patient.Height - 5.531) / Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight))) * 100;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)    // 69 años fijo 
                        {
                            // The numerator and denominator are the same FVC expression, so the
                            // result reduces to 95 for any height and age. The one exception is
                            // when that expression is 0, which gives NaN.
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge)) * 95 / 100 / (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge)) * 100;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.FEV3_FVC(pParameter);

                        }
                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female child value is a linear term in age and raw height divided by
                            // the FVC child exponential, times 100.
                            pParameter.PredictedValue = (0.086 * PatientAge + 0.033 * Patient.Height - 3.417) / Math.Pow(2.7183, (-3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight))) * 100;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo 
                        {
                            // As for males, the FVC expression cancels and the value is always 95
                            // (0.95 × 100) before correction, except NaN when the expression is 0.
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge)) * 0.95 / (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge)) * 100;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.FEV3_FVC(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted EVC. Each branch duplicates the FVC equation for the same sex and band.
        /// </summary>
        internal override void EVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.EVC(pParameter);

                        }
                        break;
                    }
                case GenderCode.Female:
                    {

                        if (PatientAge <= 15)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) // 69 años fijo
                        {
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.EVC(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted IVC. Each branch also duplicates the FVC equation.
        /// </summary>
        internal override void IVC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.IVC(pParameter);

                        }


                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)    //69 años fijo
                        {
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            SecondaryPredictedProvider?.IVC(pParameter);

                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted IC, computed as the FVC equation minus the ERV equation for the same sex and
        /// band. Changing an ERV equation therefore requires the matching change here.
        /// </summary>
        internal override void IC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child value is the FVC exponential minus the child ERV (-1.3730
                            // + 0.01494 × Height), which appears here with its signs flipped.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight))) + 1.3730 - 0.01494 * Patient.Height;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) //69 años fijo
                        {
                            // Adult male value is FVC minus the adult ERV. Example: height 175,
                            // age 40 gives 5.069 - 1.149 ≈ 3.92.
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge)) - 1 - 0.00428 * Patient.Height + 0.0150 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.IC(pParameter);

                        }
                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female child value is the FVC exponential minus the quadratic child
                            // ERV. Each ERV term, including both constants 9.3716 and 1.0519,
                            // appears with its sign flipped.
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight)) - 9.3716 + 0.14152 * Patient.Height - 0.000602 * Math.Pow(Patient.Height, 2) - 1.0519 + 0.0127 * Patient.Height;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)    // 69 años fijo
                        {
                            // Adult female value is FVC minus the adult ERV. Example: height 165,
                            // age 50 gives 3.504 - (0.14 + 1.696 - 0.65) ≈ 2.32.
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge)) - 0.14 - 0.01028 * Patient.Height + 0.013 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.IC(pParameter);

                        }

                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted VC. Each branch duplicates the FVC equation, which also makes it the
        /// denominator used in FEV1_VC.
        /// </summary>
        internal override void VC(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, (-1.142 + 1.259 * (Patient.Height / 100) + 0.00407 * PatientAge * Math.Sqrt(Patient.Weight)));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) //69 años fijo
                        {
                            pParameter.PredictedValue = (-11.606 + 8.172 * (Patient.Height / 100) - 0.0339 * PatientAge * (Patient.Height / 100) + 1.2869 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.VC(pParameter);

                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            pParameter.PredictedValue = Math.Pow(2.7183, -3.842 + 4.1632 * (Math.Sqrt(Patient.Height / 100)) + 0.1341 * Math.Sqrt(PatientAge) - 1.614 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)   // 69 años fijo
                        {
                            pParameter.PredictedValue = (-10.851 + 6.64 * (Patient.Height / 100) - 0.0408 * PatientAge * (Patient.Height / 100) + 1.7293 * Math.Log(PatientAge));
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            SecondaryPredictedProvider?.VC(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted ERV. These linear and quadratic equations in raw height are what IC subtracts
        /// from FVC.
        /// </summary>
        internal override void ERV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child value depends on height only. A height below about 91.9
                            // makes it negative before correction.
                            pParameter.PredictedValue = -1.3730 + 0.01494 * Patient.Height;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)
                        {
                            // Adult male value, for example height 175, age 40 gives 1 + 0.749 -
                            // 0.6 = 1.149.
                            pParameter.PredictedValue = 1.0000 + 0.00428 * Patient.Height - 0.0150 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated.
                            SecondaryPredictedProvider?.ERV(pParameter);

                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female child value is a quadratic in raw height, made of two
                            // constants and two linear terms. Age and weight are not used.
                            pParameter.PredictedValue = 9.3716 - 0.14152 * Patient.Height + 0.000602 * Math.Pow(Patient.Height, 2) + 1.0519 - 0.0127 * Patient.Height;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)
                        {
                            // Adult female value, for example height 165, age 50 gives 0.14 +
                            // 1.696 - 0.65 ≈ 1.19.
                            pParameter.PredictedValue = 0.1400 + 0.01028 * Patient.Height - 0.0130 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Females over 69 are delegated.
                            SecondaryPredictedProvider?.ERV(pParameter);

                        }


                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted MVV. This has adult equations only, so children are sent to the fallback
        /// provider as well.
        /// </summary>
        internal override void MVV(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // Male band is 18 to 69 inclusive. Both younger and older males are
                        // delegated.
                        if (PatientAge >= 18 && PatientAge <= 69) //69 años fijo
                        {
                            // Linear in raw height and age. Example: height 175, age 40 gives
                            // -4.869 + 147.329 - 27.401 ≈ 115.06.
                            pParameter.PredictedValue = -4.8690 + 0.8418800 * Patient.Height - 0.68503 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            SecondaryPredictedProvider?.MVV(pParameter);

                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        // Female band is 16 to 69 inclusive, matching where the female child bands
                        // of other methods end.
                        if (PatientAge >= 16 && PatientAge <= 69) //69 años fijo
                        {
                            // Linear in raw height and age, for example height 165, age 50 gives
                            // -37.948 + 196.779 - 40.811 ≈ 118.02.
                            pParameter.PredictedValue = -37.948 + 1.1926 * Patient.Height - 0.81621 * PatientAge;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else
                        {
                            SecondaryPredictedProvider?.MVV(pParameter);

                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted PEF60: the PEF equation for the same sex and band, multiplied by 60 before
        /// correction.
        /// </summary>
        internal override void PEF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child PEF exponential times 60.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.214 + 0.921 * (Patient.Height / 100) + 0.0467 * PatientAge + 0.0020 * Patient.Weight)) * 60;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult male PEF times 60. Example: height 175, age 40 gives 11.09 ×
                            // 60 ≈ 665.5.
                            pParameter.PredictedValue = Math.Pow((1.798 + 2.311 * Math.Log(Patient.Height / 100) + 0.0159 * PatientAge - 0.000248 * Math.Pow(PatientAge, 2)), 2) * 60;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            // Males over 69 are delegated to the fallback provider's PEF60, not
                            // its PEF.
                            SecondaryPredictedProvider?.PEF60(pParameter);
                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge <= 15)
                        {
                            // Female child PEF exponential times 60.
                            pParameter.PredictedValue = Math.Pow(2.7183, (0.411 + 1.793 * Math.Log(Patient.Height / 100) + 0.4251 * Math.Log(PatientAge) - 0.9100 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight))) * 60;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo 
                        {
                            // Adult female PEF times 60.
                            pParameter.PredictedValue = Math.Pow((1.832 + 1.838 * Math.Log(Patient.Height / 100) + 0.0078 * PatientAge - 0.000172 * Math.Pow(PatientAge, 2)), 2) * 60;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.PEF60(pParameter);
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Predicted PIF60. It is numerically identical to PEF60, since PIF reuses the PEF
        /// equations.
        /// </summary>
        internal override void PIF60(ParameterSpiro pParameter)
        {
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        if (PatientAge <= 17)
                        {
                            // Male child PEF exponential times 60.
                            pParameter.PredictedValue = Math.Pow(2.7183, (-0.214 + 0.921 * (Patient.Height / 100) + 0.0467 * PatientAge + 0.0020 * Patient.Weight)) * 60;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69)  // 69 años fijo
                        {
                            // Adult male PEF squared polynomial times 60.
                            pParameter.PredictedValue = Math.Pow((1.798 + 2.311 * Math.Log(Patient.Height / 100) + 0.0159 * PatientAge - 0.000248 * Math.Pow(PatientAge, 2)), 2) * 60; ;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.PIF60(pParameter);
                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        //Valores para infantiles
                        //PIF
                        if (PatientAge <= 15)
                        {
                            // Female child PEF exponential times 60.
                            pParameter.PredictedValue = Math.Pow(2.7183, (0.411 + 1.793 * Math.Log(Patient.Height / 100) + 0.4251 * Math.Log(PatientAge) - 0.9100 * (Patient.Height / 100) / Math.Sqrt(Patient.Weight))) * 60;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);
                        }
                        else if (PatientAge <= 69) // 69 años fijo
                        {
                            // Adult female PEF squared polynomial times 60.
                            pParameter.PredictedValue = Math.Pow((1.832 + 1.838 * Math.Log(Patient.Height / 100) + 0.0078 * PatientAge - 0.000172 * Math.Pow(PatientAge, 2)), 2) * 60; ;
                            pParameter.PredictedValue = VALNEVIA_ATS_EtnhicCorrection.EthnicGroupCorrection(pParameter, Patient);

                        }
                        else
                        {
                            SecondaryPredictedProvider?.PIF60(pParameter);
                        }
                        break;
                    }
            }

        }

        /// <summary>
        /// Writes MeasuredValue, not PredictedValue, from a string formula built out of the
        /// measured FEV1 and the patient's height. It then clamps that result and stores the
        /// patient's age in PredictedValue.
        /// </summary>
        internal override void ELA(ParameterSpiro pParameter, double fev1MeasuredValue)
        {
            // Stays empty for any gender other than Male or Female, and in that case
            // Calculate.CalculateELAGLI is never called.
            string strFormula = string.Empty;
            switch (Patient.Gender)
            {
                case GenderCode.Male:
                    {
                        // Only ages 25 to 69 inclusive use the local string. Younger and older
                        // patients are delegated.
                        if (PatientAge >= 25 && PatientAge <= 69) // de 25 a 69 años.
                        {
                            // The string is the adult male FEV1 equation rearranged to isolate its
                            // log(age) term: measured FEV1 minus the non-log terms, divided by the
                            // 0.9770 log coefficient. Age stays as the token ageVALUE for
                            // Calculate.CalculateELAGLI to handle. InvariantCulture keeps the
                            // decimal point a dot whatever the machine's culture is.
                            strFormula = "( " + fev1MeasuredValue.ToString(CultureInfo.InvariantCulture) + "- (-8.125 + 6.212 * (" + Patient.Height.ToString(CultureInfo.InvariantCulture) + " / 100) - 0.0300 * ageVALUE * (" + Patient.Height.ToString(CultureInfo.InvariantCulture) + " / 100))) / 0.9770";
                            // Math.Round with 0 digits uses banker's rounding, so 42.5 becomes 42
                            // and 43.5 becomes 44.
                            pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(strFormula), 0);
                        }
                        else
                        {
                            // Out-of-range males are delegated. Whatever MeasuredValue the
                            // provider leaves then goes through the clamp below.
                            SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                        }

                        break;
                    }
                case GenderCode.Female:
                    {
                        if (PatientAge >= 25 && PatientAge <= 69) // de 25 a 69 años.
                        {
                            // Same rearrangement using the adult female FEV1 coefficients, with
                            // 1.0251 as the log divisor.
                            strFormula = " (" + fev1MeasuredValue.ToString(CultureInfo.InvariantCulture) + " - (-6.995 + 5.174 * (" + Patient.Height.ToString(CultureInfo.InvariantCulture) + "/ 100) - 0.0314 * ageVALUE * (" + Patient.Height.ToString(CultureInfo.InvariantCulture) + " / 100))) / 1.0251";
                            // The evaluated result is rounded to a whole number in the same way as
                            // for males.
                            pParameter.MeasuredValue = Math.Round(Calculate.CalculateELAGLI(strFormula), 0);
                        }
                        else
                        {
                            // Out-of-range females are delegated.
                            SecondaryPredictedProvider?.ELA(pParameter, fev1MeasuredValue);
                        }

                        break;
                    }
            }

            // A MeasuredValue of 0 skips the clamp and stays 0. This also applies when delegation
            // wrote nothing and the value was already 0.
            if (pParameter.MeasuredValue != 0)
            {
                // The value is raised to at least the patient's age. Example: a result of 30 for a
                // 45-year-old becomes 45.
                pParameter.MeasuredValue = pParameter.MeasuredValue < PatientAge ? PatientAge : pParameter.MeasuredValue;
                // The value is then capped at 95. Because this runs after the lower bound, a
                // patient older than 95 ends at 95.
                pParameter.MeasuredValue = pParameter.MeasuredValue > 95 ?  95: pParameter.MeasuredValue ;
            }
            // PredictedValue is always set to the patient's age, on every path. This overwrites
            // any predicted value a delegated provider may have written.
            pParameter.PredictedValue = PatientAge;
        }


    }
}
