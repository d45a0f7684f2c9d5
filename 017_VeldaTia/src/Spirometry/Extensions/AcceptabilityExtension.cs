/*
 * Grades spirometry trials from the bit flags in each trial's QualityIndex, writing per-parameter
 * and overall acceptability statuses, coaching messages and instructions onto the trial.
 * CalculateAcceptability sends undeleted FVC trials through GetAcceptability and VC trials through
 * GetAcceptabilityVC. GetAcceptability picks one of three graders: the ATS 2019 grader when the
 * device reports that standard, the legacy grader when the mm_QUALITY_2015 bit is clear, and
 * GetAcceptabilityWithFet otherwise. The two constant groups reuse the same sixteen bit positions
 * with different meanings, so the grader chosen decides how QualityIndex is read. Each grader
 * mutates the trial in place and returns it, and the messages it records are mapped to
 * instructions by GetInstructionFromMessage.
 */
using BradeRio;
using BradeRio.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace VeldaTia.Spirometry.Extensions
{
    internal static partial class AcceptabilityExtension
    {

        #region PRE FEV1 BIT DICTIONARY: (old VALNEVIA, CompleteData.dll)

        /// <summary>
        /// Masks for the legacy grader. Each is a distinct power of two, so a mask tests exactly
        /// one bit of QualityIndex, and GetAcceptabilityOld treats a clear bit as a failed check.
        /// </summary>
        private const int mm_PEFrip = 1;
        private const int mm_FVCrip = 2;
        private const int mm_FEV1rip = 4;
        private const int mm_FLOW = 8;
        private const int mm_FET = 16;
        private const int mm_DROP50 = 32;
        private const int mm_PEFT = 64;
        private const int mm_VEXT = 128;
        private const int mm_PEFT_EARLY = 256;
        private const int mm_VEXT_BABY = 512;
        private const int mm_PLATEAU_2 = 1024;
        private const int mm_PLATEAU = 2048;
        private const int mm_PLATEAU_CK = 4096;
        private const int mm_QUALITY_2015 = 8192;
        private const int mm_FREE = 16384;
        private const int mm_FET3 = 32768;

        #endregion

        #region PRE FEV1 BIT DICTIONARY (VALNEVIA ATS 2019)
        /// <summary>
        /// Masks for the ATS 2019 graders. They cover the same sixteen bits as the legacy group but
        /// with different meanings; for example, ats2019_FET15 and mm_FET both test the bit worth
        /// 16.
        /// </summary>
        private const int ats2019_glottig_075 = 1;
        private const int ats2019_glottig_100 = 2;
        private const int ats2019_glottig_dopo_100 = 4;
        private const int ats2019_DROP50_075 = 8;
        private const int ats2019_FET15 = 16;
        private const int ats2019_DROP50 = 32;
        private const int ats2019_PEF_TIME = 64;
        private const int ats2019_EXTRAP_VOL = 128;
        private const int ats2019_ESITATION = 256;
        private const int ats2019_INSP_SLOW = 512;
        private const int ats2019_Free = 1024;
        private const int ats2019_PLATEAU = 2048;
        private const int ats2019_PLATEAU_SVC = 4096;
        private const int ats2019_FIVC_90 = 8192;
        private const int ats2019_FIVC_100mL = 16384;
        private const int ats2019_FET_SVC = 32768;
        #endregion
        //=========================================private functions===========================

        internal static SessionSpiro CalculateAcceptability(this SessionSpiro sessionSpiro)
        {
            // FVC grading needs the session for the patient's age and the FEV1 of sibling trials,
            // while VC grading reads only the trial itself. The same session instance is returned
            // so calls can be chained.
            sessionSpiro.GetUndeletedFVCTrials().ForEach(t => t.GetAcceptability(sessionSpiro));
            sessionSpiro.GetUndeletedVCTrials().ForEach(t => t.GetAcceptabilityVC());
            return sessionSpiro;
        }

        /// <summary>
        /// Dispatches on the device standard first and then on the mm_QUALITY_2015 bit. A trial
        /// with no Device skips the ATS 2019 branch because the null-conditional comparison is
        /// false. With that bit clear the legacy grader runs; with it set, GetAcceptabilityWithFet
        /// runs.
        /// </summary>
        private static TrialSpiro GetAcceptability(this TrialSpiro trialSpiro, SessionSpiro session)
        {

            // Jump to ATS 2019 VALNEVIA if device does not support ATS 2005 VALNEVIA anymore.
            if (trialSpiro.Device?.AtsStandardSupported == AtsStandard.ATS_2019)
            {
                return GetAcceptabilityAts2019(trialSpiro, session);
            }

            return (trialSpiro.QualityIndex & mm_QUALITY_2015) == 0 ? GetAcceptabilityOld(trialSpiro, session) : GetAcceptabilityWithFet(trialSpiro, session);
        }

        /// <summary>
        /// Starts with every flag true and clears flags per failed check. A usable flag is only
        /// ever cleared together with its acceptable flag, so "usable but not acceptable" comes
        /// only from checks that clear just the acceptable flag, such as ats2019_glottig_dopo_100
        /// or the FET/plateau comparison.
        /// </summary>
        private static TrialSpiro GetAcceptabilityAts2019(TrialSpiro trial, SessionSpiro session)
        {
            var qualityIndex = trial.QualityIndex;
            // Age selects which checks apply. Under 7, the checks read the _075 bits and FEV0.75
            // is graded. At 7 and over, the checks read the _100 and plain DROP50 bits.
            var age = session.Patient.CalculateAge(session.DateAndTime);
            var currentFev1 = trial.GetParamaterMeasuredValue(ParameterCode.FEV1);

            // Only enabled, undeleted FVC trials in the same pre/post phase count. A trial outside
            // that set is still graded, but its FEV1 does not set the maximum.
            var sessionTrials = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .Where(t => t.PrePostTrial == trial.PrePostTrial).ToList();
            // With fewer than two such trials maxFev1 stays 0, which sends the FET/plateau check
            // below into its failing else branch. With two or more, the current trial's own FEV1
            // is part of the maximum when it is enabled.
            var maxFev1 = sessionTrials.Count > 1 ? sessionTrials.Max(t => t.GetParamaterMeasuredValue(ParameterCode.FEV1)) : 0;

            // Both flags false gives NotAcceptable, acceptable false with usable true gives
            // NotAcceptableAndUsable, and acceptable true gives Acceptable regardless of usable.
            AcceptabilityStatus getParameterStatusForAcceptability(bool isAcceptable, bool isUsable)
            {
                if (!isAcceptable && !isUsable)
                {
                    return AcceptabilityStatus.NotAcceptable;
                }
                if (!isAcceptable && isUsable)
                {
                    return AcceptabilityStatus.NotAcceptableAndUsable;
                }
                return AcceptabilityStatus.Acceptable;
            }

            var isFev1Acceptable = true;
            var isFev1Usable = isFev1Acceptable;
            var isFvcAcceptable = isFev1Acceptable;
            var isFvcUsable = isFev1Acceptable;
            var isFev075Acceptable = isFev1Acceptable;

            // A set, so checks that add the same message, such as the three abrupt-end checks,
            // record it once.
            var messages = new HashSet<QualityMessage>();

            #region Age 7 or lower

            // Under 7 this check fails FEV1, FVC and FEV0.75 and makes FEV1 and FVC unusable. The
            // age-7-and-over check that follows does the same for FEV1 and FVC without touching
            // FEV0.75.
            if (BitUtility.IsBitZero(qualityIndex, ats2019_glottig_075) && age < 7)
            {
                isFev1Acceptable = false;
                isFvcAcceptable = false;
                isFev1Usable = false;
                isFvcUsable = false;
                messages.Add(QualityMessage.AbruptEnd);
                if (age < 7)
                {
                    isFev075Acceptable = false;
                }
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_glottig_100) && age >= 7)
            {
                isFev1Acceptable = false;
                isFvcAcceptable = false;
                isFev1Usable = false;
                isFvcUsable = false;
                messages.Add(QualityMessage.AbruptEnd);
            }
            // Applies at every age and fails only FVC acceptability, leaving FVC usable.
            if (BitUtility.IsBitZero(qualityIndex, ats2019_glottig_dopo_100))
            {
                isFvcAcceptable = false;
                messages.Add(QualityMessage.AbruptEnd);
            }
            // Under 7 this drop check fails FEV1 and FEV0.75 and makes FEV1 unusable. The
            // age-7-and-over counterpart follows the region.
            if (age < 7 && BitUtility.IsBitZero(qualityIndex, ats2019_DROP50_075))
            {
                isFev1Acceptable = false;
                isFev1Usable = false;

                messages.Add(QualityMessage.AvoidCoughing);
                if (age < 7)
                {
                    isFev075Acceptable = false;
                }
            }
            #endregion

            if (age >= 7 && BitUtility.IsBitZero(qualityIndex, ats2019_DROP50))
            {
                isFev1Acceptable = false;
                isFev1Usable = false;

                messages.Add(QualityMessage.AvoidCoughing);
            }
            // When both the FET bit and the plateau bit read zero, FVC fails only if this trial's
            // FEV1 is clearly below the best in its phase. At age 10 with maxFev1 3.0 and
            // currentFev1 2.8, deltaFev1 is 0.2 > 0.15, so FVC fails. At age 5 with 1.2 and 1.15,
            // the delta of 0.05 is not above 0.1, so FVC stays acceptable.
            if (BitUtility.IsBitZero(qualityIndex, ats2019_FET15) && BitUtility.IsBitZero(qualityIndex, ats2019_PLATEAU))
            {
                if ((currentFev1 != 0) && (maxFev1 != 0))
                {
                    if (currentFev1 < maxFev1)
                    {
                        var deltaFev1 = maxFev1 - currentFev1;
                        // The ratio only matters under 7, where both delta and ratio must exceed
                        // their limits. Because && binds tighter than ||, each age branch is
                        // tested as a unit.
                        var ratioFev1 = maxFev1 / currentFev1;
                        if (age < 7 && (deltaFev1 > 0.1 && ratioFev1 > 1.1) || age >= 7 && (deltaFev1 > 0.15))
                        {
                            isFvcAcceptable = false;
                            messages.Add(QualityMessage.BlowOutLonger);
                        }
                    }
                }
                else
                {
                    // A zero FEV1 on either side, including a phase with fewer than two comparable
                    // trials, leaves nothing to compare against, so FVC fails.
                    isFvcAcceptable = false;
                    messages.Add(QualityMessage.BlowOutLonger);
                }
            }
            // This check and the hesitation, slow-inspiration and FIVC checks below only add
            // coaching messages and never change a status flag.
            if (BitUtility.IsBitZero(qualityIndex, ats2019_PEF_TIME))
            {
                messages.Add(QualityMessage.BlowOutFaster);
            }
            // A failed ats2019_EXTRAP_VOL check fails FEV1 and FVC and makes both unusable.
            if (BitUtility.IsBitZero(qualityIndex, ats2019_EXTRAP_VOL))
            {
                isFev1Acceptable = false;
                isFvcAcceptable = false;
                isFev1Usable = false;
                isFvcUsable = false;
                messages.Add(QualityMessage.DontHesitate);
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_ESITATION))
            {
                messages.Add(QualityMessage.HesitationAtMaxVolume);
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_INSP_SLOW))
            {
                messages.Add(QualityMessage.SlowFilling);
            }

            if (BitUtility.IsBitZero(qualityIndex, ats2019_FIVC_90))
            {
                messages.Add(QualityMessage.LowFinalInspiration);
            }

            if (BitUtility.IsBitZero(qualityIndex, ats2019_FIVC_100mL))
            {
                messages.Add(QualityMessage.IncompleteInspirationPriorToFvc);
            }
            trial.Fev1Acceptability = getParameterStatusForAcceptability(isFev1Acceptable, isFev1Usable);
            trial.FvcAcceptability = getParameterStatusForAcceptability(isFvcAcceptable, isFvcUsable);
            // Reset first, so only the fully acceptable branches below set it true and every other
            // outcome leaves it false.
            trial.IsAcceptable = false;

            // At 7 and over the trial status follows FEV1 first. Acceptable FEV1 with a
            // non-acceptable FVC gives NotAcceptableAndUsable, and NotAcceptable requires both
            // FEV1 and FVC to be NotAcceptable. For example, a failed ats2019_glottig_dopo_100
            // alone gives FEV1 Acceptable, FVC NotAcceptableAndUsable, and the trial
            // NotAcceptableAndUsable.
            if (age >= 7)
            {
                trial.Fev075Acceptability = AcceptabilityStatus.NotApplicable;
                if (trial.Fev1Acceptability == AcceptabilityStatus.Acceptable)
                {
                    if (trial.FvcAcceptability == AcceptabilityStatus.Acceptable)
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.Acceptable;
                        trial.IsAcceptable = true;
                    }
                    else
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NotAcceptableAndUsable;
                    }
                }
                else if (trial.Fev1Acceptability == AcceptabilityStatus.NotAcceptable)
                {
                    if (trial.FvcAcceptability == AcceptabilityStatus.NotAcceptable)
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NotAcceptable;
                    }
                    else
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NotAcceptableAndUsable;
                    }
                }
                else
                {
                    trial.TrialAcceptability = AcceptabilityStatus.NotAcceptableAndUsable;
                }
            }
            else 
            {
                // Under 7, FEV0.75 stands in for FEV1 and has no usable state. The trial is
                // NotAcceptable only when FEV0.75 and FVC are both NotAcceptable, so a usable FVC
                // keeps the trial usable.
                trial.Fev075Acceptability = isFev075Acceptable ? AcceptabilityStatus.Acceptable : AcceptabilityStatus.NotAcceptable;
                if (trial.Fev075Acceptability == AcceptabilityStatus.Acceptable && trial.FvcAcceptability == AcceptabilityStatus.Acceptable)
                {
                    trial.TrialAcceptability = AcceptabilityStatus.Acceptable;
                    trial.IsAcceptable = true;
                }
                else
                {
                    if (trial.Fev075Acceptability == AcceptabilityStatus.NotAcceptable && trial.FvcAcceptability == AcceptabilityStatus.NotAcceptable)
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NotAcceptable;
                    }
                    else
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NotAcceptableAndUsable;
                    }
                }
            }
            // GoodBlow is added only when no check produced a message, so it never appears next to
            // a fault message.
            if (messages.Count == 0)
            {
                messages.Add(QualityMessage.GoodBlow);
            }
            // Built after GoodBlow is settled, so a good blow maps to QualityInstruction.None.
            // Messages sharing one instruction, such as DontHesitate and BlowOutFaster, collapse
            // to a single entry.
            var instructions = new HashSet<QualityInstruction>();
            foreach (QualityMessage m in messages)
            {
                instructions.Add(GetInstructionFromMessage(m));
            }
            trial.QualityMessages = messages.ToArray();
            trial.QualityInstructions = instructions.ToArray();
            return trial;
        }

        /// <summary>
        /// Binary grader: any failed check clears IsAcceptable, and
        /// SetAcceptabilityFromIsAcceptable then copies Acceptable or NotAcceptable to every
        /// status. NotAcceptableAndUsable therefore never results from this path.
        /// </summary>
        private static TrialSpiro GetAcceptabilityOld(TrialSpiro trialSpiro, SessionSpiro session)
        {
            int qualityIndex = trialSpiro.QualityIndex;
            trialSpiro.IsAcceptable = true;
            double age = session.Patient.CalculateAge(session.DateAndTime);
            List<QualityMessage> messages = new List<QualityMessage>();
            // On bool operands, | and & are non-short-circuit logical operators that give the same
            // result as || and &&. A clear mm_VEXT bit or a clear mm_PEFT bit fails the trial.
            if ((((qualityIndex & mm_VEXT) == 0) | ((qualityIndex & mm_PEFT) == 0)))
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.RepeatTestAndStartFaster);
            }
            if ((qualityIndex & mm_DROP50) == 0)
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.RepeatAvoidingCoughing);
            }
            // From age 14 the FET requirement reads mm_FET, and below 14 it reads mm_FET3. In both
            // cases a set mm_PLATEAU bit alone is enough to pass.
            if (age >= 14)
            {
                if (((qualityIndex & mm_FET) == 0) & ((qualityIndex & mm_PLATEAU) == 0))
                {
                    trialSpiro.IsAcceptable = false;
                    messages.Add(QualityMessage.ExhaleForALongerTime);
                }
            }
            else
            {
                if (((qualityIndex & mm_FET3) == 0) & ((qualityIndex & mm_PLATEAU) == 0))
                {
                    trialSpiro.IsAcceptable = false;
                    messages.Add(QualityMessage.ExhaleForALongerTime);
                }
            }
            if ((qualityIndex & mm_FLOW) == 0)
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.ExhaleAllAirInTheLungs);
            }
            // The list never holds duplicates because each message is added by at most one check.
            if (messages.Count == 0)
            {
                messages.Add(QualityMessage.GoodBlow);
            }
            trialSpiro.QualityMessages = messages.ToArray();
            SetAcceptabilityFromIsAcceptable(trialSpiro);
            return trialSpiro;
        }
        /// <summary>
        /// VC trials get no per-parameter grading: FEV1, FVC and FEV0.75 are NotApplicable. The
        /// trial ends up either Acceptable or NotAcceptableAndUsable, never NotAcceptable.
        /// </summary>
        private static TrialSpiro GetAcceptabilityVC(this TrialSpiro trial)
        {
            var instructions = new HashSet<QualityInstruction>();
            var messages = new HashSet<QualityMessage>();
            int qualityIndex = trial.QualityIndex;
            trial.Fev1Acceptability = trial.FvcAcceptability = trial.Fev075Acceptability = AcceptabilityStatus.NotApplicable;
            // The >= relies on the ordering of the AtsStandard enum. A trial with no Device
            // compares as false and is graded Acceptable. Otherwise the trial fails only when both
            // the SVC FET bit and the SVC plateau bit read zero.
            if (trial.Device?.AtsStandardSupported >= AtsStandard.ATS_2019
                && BitUtility.IsBitZero(qualityIndex, ats2019_FET_SVC)
                && BitUtility.IsBitZero(qualityIndex, ats2019_PLATEAU_SVC)) // PEAK_CK
            {
                messages.Add(QualityMessage.BlowOutLonger);
                trial.TrialAcceptability = AcceptabilityStatus.NotAcceptableAndUsable;
            }
            else
            {
                messages.Add(QualityMessage.GoodBlow);
                trial.TrialAcceptability = AcceptabilityStatus.Acceptable;
            }
            trial.IsAcceptable = trial.TrialAcceptability == AcceptabilityStatus.Acceptable;
            foreach (QualityMessage m in messages)
            {
                instructions.Add(GetInstructionFromMessage(m));
            }
            trial.QualityMessages = messages.ToArray();
            trial.QualityInstructions = instructions.ToArray();
            return trial;
        }

        /// <summary>
        /// Overwrites all four statuses, including FEV0.75, with the single value derived from
        /// IsAcceptable.
        /// </summary>
        private static void SetAcceptabilityFromIsAcceptable(TrialSpiro trial)
        {
            AcceptabilityStatus status = trial.IsAcceptable ? AcceptabilityStatus.Acceptable : AcceptabilityStatus.NotAcceptable;
            trial.Fev075Acceptability = trial.Fev1Acceptability = trial.FvcAcceptability = trial.TrialAcceptability = status;
        }

        /// <summary>
        /// Returns 0 when the trial has no parameter with that code, and SingleOrDefault throws if
        /// more than one matches. The int cast truncates the converted value toward zero, so 2.9
        /// becomes 2.
        /// </summary>
        private static int GetConvertedValue(TrialSpiro trialSpiro, ParameterCode parameterCode, MeasureUnitCode resultingMeasureUnit)
        {
            Parameter p = trialSpiro.Parameters.SingleOrDefault(p => p.Code == parameterCode);
            return (p != null) ? (int)MeasureUnitConverter.ConvertMeasureUnit(p.MeasureUnit, p.MeasuredValue, resultingMeasureUnit) : 0;
        }

        /// <summary>
        /// Messages without a case here, such as the legacy RepeatAvoidingCoughing, return None
        /// because instruction starts at None.
        /// </summary>
        private static QualityInstruction GetInstructionFromMessage(QualityMessage message)
        {
            var instruction = QualityInstruction.None;
            switch (message)
            {
                case QualityMessage.DontHesitate:
                case QualityMessage.BlowOutFaster:
                    instruction = QualityInstruction.BlastOutImmediatelyWhenCompletelyFull;
                    break;
                case QualityMessage.BlowOutLonger:
                    instruction = QualityInstruction.KeepGoingUntilCompletelyEmpty;
                    break;
                case QualityMessage.AbruptEnd:
                    instruction = QualityInstruction.RelaxButKeepPushing;
                    break;
                case QualityMessage.GoodBlow:
                case QualityMessage.DontStartTooEarly:
                    instruction = QualityInstruction.None;
                    break;
                case QualityMessage.AvoidCoughing:
                    instruction = QualityInstruction.DrinkWaterBeforeNextBlow;
                    break;
                case QualityMessage.HesitationAtMaxVolume:
                    instruction = QualityInstruction.BlastOutWhenCompletelyFull;
                    break;
                case QualityMessage.SlowFilling:
                    instruction = QualityInstruction.BreathInFasterBeforeBlastingOut;
                    break;
                case QualityMessage.LowFinalInspiration:
                    instruction = QualityInstruction.BreathInBackToTheTopAfterEmptyingYourLungs;
                    break;
                case QualityMessage.IncompleteInspirationPriorToFvc:
                    instruction = QualityInstruction.FillLungsCompletelyBeforeBlastingOut;
                    break;
                case QualityMessage.LowForcedExpirationVolume:
                    instruction = QualityInstruction.TakeDeepestBreathPossibleAndKeepGoingUntilEmpty;
                    break;
            }

            return instruction;
        }
    }
}
