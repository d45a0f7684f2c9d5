/*
 * Computes predicted (reference) values for spirometry parameters for one patient, using the
 * patient's age at a reference date. GetPredicted routes a parameter by its code to a matching
 * virtual method. After that call it returns whatever parameter.PredictedValue then holds. Each
 * base method only hands the same parameter to SecondaryPredictedProvider. A derived class can
 * therefore override the parameters it computes and let the rest fall through to the secondary
 * provider, or stay untouched when there is none. The constructor builds the helpers that derived
 * classes share: the age, an ethnic correction, a Calculate_Xpline and, optionally, an
 * ERS_Knudson.
 */
using BradeRio;
using System;

namespace TordaTix
{
    internal abstract class BasePredicted
    {
        /// <summary>
        /// All helpers are created here, so they exist before any GetPredicted call; only
        /// RefToERS_Knudson depends on the last argument.
        /// </summary>
        internal BasePredicted(Patient patient, DateTime? predictedReferenceDate = null, BasePredicted secondaryPredictedProvider = null, bool shouldInitializeErsKnudson = true)
        {
            Patient = patient;
            // Age is computed once, at the given reference date or at the current clock time when
            // none is given, and every later calculation on this instance reuses that stored
            // value.
            PatientAge = Patient.CalculateAge(predictedReferenceDate ?? DateTime.Now);
            VALNEVIA_ATS_EtnhicCorrection = new ATSEthnicCorrection();
            SecondaryPredictedProvider = secondaryPredictedProvider;
            // Calculate_Xpline receives the age already computed above rather than the reference
            // date, so both use the same age.
            Calculate = new Calculate_Xpline(patient, PatientAge);
            // When the flag is false, RefToERS_Knudson stays null and code using it must check for
            // that. The inner instance is built with no secondary provider and with false for its
            // own flag.
            if (shouldInitializeErsKnudson)
                RefToERS_Knudson = new ERS_Knudson(patient, predictedReferenceDate, null, false);
        }
        internal Patient Patient { get; }
        /// <summary>
        /// Fallback target for every base virtual method; null means unhandled parameters are left
        /// as they are.
        /// </summary>
        internal BasePredicted SecondaryPredictedProvider { get; }
        internal ERS_Knudson RefToERS_Knudson { get; }
        internal double PatientAge { get; }
        internal ATSEthnicCorrection VALNEVIA_ATS_EtnhicCorrection { get; }
        internal Calculate_Xpline Calculate { get; }
        #region internal methods
        /// <summary>
        /// The result is read back from parameter.PredictedValue, so the same object is both input
        /// and output. Codes without a branch, or handled by no level of the provider chain, return
        /// their previous value unchanged. fev1MeasuredValue is only read in the ELA branch.
        /// </summary>
        internal virtual double GetPredicted(ParameterSpiro parameter, double? fev1MeasuredValue = default)
        {
            switch (parameter.Code)
            {
                case ParameterCode.FVC:
                    FVC(parameter);
                    break;
                case ParameterCode.FEV1:
                    FEV1(parameter);
                    break;
                case ParameterCode.PEF:
                    PEF(parameter);
                    break;
                case ParameterCode.FEF75:
                    FEF75(parameter);
                    break;
                case ParameterCode.FEF2575:
                    FEF2575(parameter);
                    break;
                case ParameterCode.FET:
                    FET(parameter);
                    break;
                case ParameterCode.FEV1FVC:
                    FEV1_FVC(parameter);
                    break;
                case ParameterCode.FEV6:
                    FEV6(parameter);
                    break;
                case ParameterCode.FEV3:
                    FEV3(parameter);
                    break;
                case ParameterCode.FEV1FEV6:
                    FEV1_FEV6(parameter);
                    break;
                case ParameterCode.FEF25:
                    FEF25(parameter);
                    break;
                case ParameterCode.FEF50:
                    FEF50(parameter);
                    break;
                case ParameterCode.FIVC:
                    FIVC(parameter);
                    break;
                case ParameterCode.FIV1:
                    FIV1(parameter);
                    break;
                case ParameterCode.FIV1FIVC:
                    FIV1_FIVC(parameter);
                    break;
                case ParameterCode.PIF:
                    PIF(parameter);
                    break;
                case ParameterCode.FEV1VC:
                    FEV1_VC(parameter);
                    break;
                case ParameterCode.FEV3FVC:
                    FEV3_FVC(parameter);
                    break;
                case ParameterCode.EVC:
                    EVC(parameter);
                    break;
                case ParameterCode.IVC:
                    IVC(parameter);
                    break;
                case ParameterCode.IC:
                    IC(parameter);
                    break;
                case ParameterCode.VC:
                    VC(parameter);
                    break;
                case ParameterCode.ERV:
                    ERV(parameter);
                    break;
                case ParameterCode.MVV:
                    MVV(parameter);
                    break;
                // The per-minute codes PEF_Lm and PIF_Lm go to PEF60 and PIF60, not to PEF and
                // PIF.
                case ParameterCode.PEF_Lm:
                    PEF60(parameter);
                    break;
                case ParameterCode.PIF_Lm:
                    PIF60(parameter);
                    break;
                case ParameterCode.ELA:
                    // ELA is resolved here and never dispatched to the virtual ELA method, so an
                    // override of ELA is reached only by a direct call.
                    if(fev1MeasuredValue == null)
                        throw new ArgumentException("FEV1 measured value can't be null when trying to calculate predicted ELA");
                    // The measured FEV1 is only null-checked and does not enter the value. For
                    // example, a patient aged 45.5 at the reference date gets PredictedValue 45.5.
                    parameter.PredictedValue = PatientAge;
                    break;
                // TV, TI and TE have empty cases, so GetPredicted returns their PredictedValue
                // untouched.
                case ParameterCode.TV:
                    break;
                case ParameterCode.TI:
                    break;
                case ParameterCode.TE:
                    break;

            }
            return parameter.PredictedValue;
        }

        /// <summary>
        /// The base version passes the same parameter object to the secondary provider, which
        /// writes into it. With no secondary provider, nothing is written. Forwarding continues
        /// down a chain of secondaries as long as each level keeps the base implementation. Every
        /// method below follows this pattern.
        /// </summary>
        internal virtual void FVC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FVC(parameterSpiro);
        }

        internal virtual void FEV1(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEV1(parameterSpiro);
        }

        internal virtual void PEF(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.PEF(parameterSpiro);
        }

        internal virtual void FEF75(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEF75(parameterSpiro);
        }

        internal virtual void FEF2575(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEF2575(parameterSpiro);
        }

        internal virtual void FET(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FET(parameterSpiro);
        }

        internal virtual void FEV1_FVC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEV1_FVC(parameterSpiro);
        }

        internal virtual void FEV6(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEV6(parameterSpiro);
        }

        internal virtual void FEV3(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEV3(parameterSpiro);
        }

        internal virtual void FEV1_FEV6(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEV1_FEV6(parameterSpiro);
        }

        internal virtual void FEF25(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEF25(parameterSpiro);
        }

        internal virtual void FEF50(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEF50(parameterSpiro);
        }

        internal virtual void FIVC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FIVC(parameterSpiro);
        }

        internal virtual void FIV1(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FIV1(parameterSpiro);
        }

        internal virtual void FIV1_FIVC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FIV1_FIVC(parameterSpiro);
        }

        internal virtual void PIF(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.PIF(parameterSpiro);
        }

        internal virtual void FEV1_VC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEV1_VC(parameterSpiro);
        }

        internal virtual void FEV3_FVC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.FEV3_FVC(parameterSpiro);
        }

        internal virtual void EVC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.EVC(parameterSpiro);
        }

        internal virtual void IVC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.IVC(parameterSpiro);
        }

        internal virtual void IC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.IC(parameterSpiro);
        }

        internal virtual void VC(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.VC(parameterSpiro);
        }

        internal virtual void ERV(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.ERV(parameterSpiro);
        }

        internal virtual void MVV(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.MVV(parameterSpiro);
        }

        internal virtual void PEF60(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.PEF60(parameterSpiro);
        }

        /// <summary>
        /// Like PEF60, this is reached from GetPredicted through the PIF_Lm code.
        /// </summary>
        internal virtual void PIF60(ParameterSpiro parameterSpiro)
        {
            SecondaryPredictedProvider?.PIF60(parameterSpiro);
        }

        /// <summary>
        /// Unlike the other methods, this takes the measured FEV1 as a non-nullable value and
        /// forwards it together with the parameter.
        /// </summary>
        internal virtual void ELA(ParameterSpiro parameterSpiro, double fev1MeasuredValue)
        {
            SecondaryPredictedProvider?.ELA(parameterSpiro, fev1MeasuredValue);
        }
        #endregion internal methods
    }
}
