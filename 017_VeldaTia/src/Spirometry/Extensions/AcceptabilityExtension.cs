using BradeRio;
using BradeRio.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace VeldaTia.Spirometry.Extensions
{
    internal static partial class AcceptabilityExtension
    {

        #region PRE FEV1 BIT DICTIONARY: (old VALNEVIA, CompleteData.dll)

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
            sessionSpiro.GetUndeletedFVCTrials().ForEach(t => t.GetAcceptability(sessionSpiro));
            sessionSpiro.GetUndeletedVCTrials().ForEach(t => t.GetAcceptabilityVC());
            return sessionSpiro;
        }

        private static TrialSpiro GetAcceptability(this TrialSpiro trialSpiro, SessionSpiro session)
        {

            // Jump to ATS 2019 VALNEVIA if device does not support ATS 2005 VALNEVIA anymore.
            if (trialSpiro.Device?.AtsStandardSupported == AtsStandard.Ats2019)
            {
                return GetAcceptabilityAts2019(trialSpiro, session);
            }

            return (trialSpiro.QualityIndex & mm_QUALITY_2015) == 0 ? GetAcceptabilityOld(trialSpiro, session) : GetAcceptabilityWithFet(trialSpiro, session);
        }

        private static TrialSpiro GetAcceptabilityAts2019(TrialSpiro trial, SessionSpiro session)
        {
            var qualityIndex = trial.QualityIndex;
            var age = session.Patient.CalculateAge(session.DateAndTime);
            var currentFev1 = trial.GetParamaterMeasuredValue(ParameterCode.FEV1);

            var sessionTrials = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .Where(t => t.PrePostTrial == trial.PrePostTrial).ToList();
            var maxFev1 = sessionTrials.Count > 1 ? sessionTrials.Max(t => t.GetParamaterMeasuredValue(ParameterCode.FEV1)) : 0;

            AcceptabilityStatus getParameterStatusForAcceptability(bool isAcceptable, bool isUsable)
            {
                if (!isAcceptable && !isUsable)
                {
                    return AcceptabilityStatus.Unacceptable;
                }
                if (!isAcceptable && isUsable)
                {
                    return AcceptabilityStatus.NearlyAcceptableUsable;
                }
                return AcceptabilityStatus.Acceptable;
            }

            var isFev1Acceptable = true;
            var isFev1Usable = isFev1Acceptable;
            var isFvcAcceptable = isFev1Acceptable;
            var isFvcUsable = isFev1Acceptable;
            var isFev075Acceptable = isFev1Acceptable;

            var messages = new HashSet<QualityMessage>();

            #region Age 7 or lower

            if (BitUtility.IsBitZero(qualityIndex, ats2019_glottig_075) && age < 7)
            {
                isFev1Acceptable = false;
                isFvcAcceptable = false;
                isFev1Usable = false;
                isFvcUsable = false;
                messages.Add(QualityMessage.Message3);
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
                messages.Add(QualityMessage.Message3);
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_glottig_dopo_100))
            {
                isFvcAcceptable = false;
                messages.Add(QualityMessage.Message3);
            }
            if (age < 7 && BitUtility.IsBitZero(qualityIndex, ats2019_DROP50_075))
            {
                isFev1Acceptable = false;
                isFev1Usable = false;

                messages.Add(QualityMessage.Message6);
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

                messages.Add(QualityMessage.Message6);
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_FET15) && BitUtility.IsBitZero(qualityIndex, ats2019_PLATEAU))
            {
                if ((currentFev1 != 0) && (maxFev1 != 0))
                {
                    if (currentFev1 < maxFev1)
                    {
                        var deltaFev1 = maxFev1 - currentFev1;
                        var ratioFev1 = maxFev1 / currentFev1;
                        if (age < 7 && (deltaFev1 > 0.1 && ratioFev1 > 1.1) || age >= 7 && (deltaFev1 > 0.15))
                        {
                            isFvcAcceptable = false;
                            messages.Add(QualityMessage.Message2);
                        }
                    }
                }
                else
                {
                    isFvcAcceptable = false;
                    messages.Add(QualityMessage.Message2);
                }
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_PEF_TIME))
            {
                messages.Add(QualityMessage.Message1);
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_EXTRAP_VOL))
            {
                isFev1Acceptable = false;
                isFvcAcceptable = false;
                isFev1Usable = false;
                isFvcUsable = false;
                messages.Add(QualityMessage.Message0);
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_ESITATION))
            {
                messages.Add(QualityMessage.Message7);
            }
            if (BitUtility.IsBitZero(qualityIndex, ats2019_INSP_SLOW))
            {
                messages.Add(QualityMessage.Message8);
            }

            if (BitUtility.IsBitZero(qualityIndex, ats2019_FIVC_90))
            {
                messages.Add(QualityMessage.Message9);
            }

            if (BitUtility.IsBitZero(qualityIndex, ats2019_FIVC_100mL))
            {
                messages.Add(QualityMessage.Message10);
            }
            trial.Fev1Acceptability = getParameterStatusForAcceptability(isFev1Acceptable, isFev1Usable);
            trial.FvcAcceptability = getParameterStatusForAcceptability(isFvcAcceptable, isFvcUsable);
            trial.IsAcceptable = false;

            if (age >= 7)
            {
                trial.Fev075Acceptability = AcceptabilityStatus.NotUsed;
                if (trial.Fev1Acceptability == AcceptabilityStatus.Acceptable)
                {
                    if (trial.FvcAcceptability == AcceptabilityStatus.Acceptable)
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.Acceptable;
                        trial.IsAcceptable = true;
                    }
                    else
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NearlyAcceptableUsable;
                    }
                }
                else if (trial.Fev1Acceptability == AcceptabilityStatus.Unacceptable)
                {
                    if (trial.FvcAcceptability == AcceptabilityStatus.Unacceptable)
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.Unacceptable;
                    }
                    else
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NearlyAcceptableUsable;
                    }
                }
                else
                {
                    trial.TrialAcceptability = AcceptabilityStatus.NearlyAcceptableUsable;
                }
            }
            else 
            {
                trial.Fev075Acceptability = isFev075Acceptable ? AcceptabilityStatus.Acceptable : AcceptabilityStatus.Unacceptable;
                if (trial.Fev075Acceptability == AcceptabilityStatus.Acceptable && trial.FvcAcceptability == AcceptabilityStatus.Acceptable)
                {
                    trial.TrialAcceptability = AcceptabilityStatus.Acceptable;
                    trial.IsAcceptable = true;
                }
                else
                {
                    if (trial.Fev075Acceptability == AcceptabilityStatus.Unacceptable && trial.FvcAcceptability == AcceptabilityStatus.Unacceptable)
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.Unacceptable;
                    }
                    else
                    {
                        trial.TrialAcceptability = AcceptabilityStatus.NearlyAcceptableUsable;
                    }
                }
            }
            if (messages.Count == 0)
            {
                messages.Add(QualityMessage.Message4);
            }
            var instructions = new HashSet<QualityInstruction>();
            foreach (QualityMessage m in messages)
            {
                instructions.Add(GetInstructionFromMessage(m));
            }
            trial.QualityMessages = messages.ToArray();
            trial.QualityInstructions = instructions.ToArray();
            return trial;
        }

        private static TrialSpiro GetAcceptabilityOld(TrialSpiro trialSpiro, SessionSpiro session)
        {
            int qualityIndex = trialSpiro.QualityIndex;
            trialSpiro.IsAcceptable = true;
            double age = session.Patient.CalculateAge(session.DateAndTime);
            List<QualityMessage> messages = new List<QualityMessage>();
            if ((((qualityIndex & mm_VEXT) == 0) | ((qualityIndex & mm_PEFT) == 0)))
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.Message100);
            }
            if ((qualityIndex & mm_DROP50) == 0)
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.Message103);
            }
            if (age >= 14)
            {
                if (((qualityIndex & mm_FET) == 0) & ((qualityIndex & mm_PLATEAU) == 0))
                {
                    trialSpiro.IsAcceptable = false;
                    messages.Add(QualityMessage.Message102);
                }
            }
            else
            {
                if (((qualityIndex & mm_FET3) == 0) & ((qualityIndex & mm_PLATEAU) == 0))
                {
                    trialSpiro.IsAcceptable = false;
                    messages.Add(QualityMessage.Message102);
                }
            }
            if ((qualityIndex & mm_FLOW) == 0)
            {
                trialSpiro.IsAcceptable = false;
                messages.Add(QualityMessage.Message101);
            }
            if (messages.Count == 0)
            {
                messages.Add(QualityMessage.Message4);
            }
            trialSpiro.QualityMessages = messages.ToArray();
            SetAcceptabilityFromIsAcceptable(trialSpiro);
            return trialSpiro;
        }
        private static TrialSpiro GetAcceptabilityVC(this TrialSpiro trial)
        {
            var instructions = new HashSet<QualityInstruction>();
            var messages = new HashSet<QualityMessage>();
            int qualityIndex = trial.QualityIndex;
            trial.Fev1Acceptability = trial.FvcAcceptability = trial.Fev075Acceptability = AcceptabilityStatus.NotUsed;
            if (trial.Device?.AtsStandardSupported >= AtsStandard.Ats2019
                && BitUtility.IsBitZero(qualityIndex, ats2019_FET_SVC)
                && BitUtility.IsBitZero(qualityIndex, ats2019_PLATEAU_SVC)) // PEAK_CK
            {
                messages.Add(QualityMessage.Message2);
                trial.TrialAcceptability = AcceptabilityStatus.NearlyAcceptableUsable;
            }
            else
            {
                messages.Add(QualityMessage.Message4);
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

        private static void SetAcceptabilityFromIsAcceptable(TrialSpiro trial)
        {
            AcceptabilityStatus status = trial.IsAcceptable ? AcceptabilityStatus.Acceptable : AcceptabilityStatus.Unacceptable;
            trial.Fev075Acceptability = trial.Fev1Acceptability = trial.FvcAcceptability = trial.TrialAcceptability = status;
        }

        private static int GetConvertedValue(TrialSpiro trialSpiro, ParameterCode parameterCode, MeasureUnitCode resultingMeasureUnit)
        {
            Parameter p = trialSpiro.Parameters.SingleOrDefault(p => p.Code == parameterCode);
            return (p != null) ? (int)MeasureUnitConverter.ConvertMeasureUnit(p.MeasureUnit, p.MeasuredValue, resultingMeasureUnit) : 0;
        }

        private static QualityInstruction GetInstructionFromMessage(QualityMessage message)
        {
            var instruction = QualityInstruction.NoChanges;
            switch (message)
            {
                case QualityMessage.Message0:
                case QualityMessage.Message1:
                    instruction = QualityInstruction.BlastHarder;
                    break;
                case QualityMessage.Message2:
                    instruction = QualityInstruction.BreatheOutForLonger;
                    break;
                case QualityMessage.Message3:
                    instruction = QualityInstruction.CloseLips;
                    break;
                case QualityMessage.Message4:
                case QualityMessage.Message5:
                    instruction = QualityInstruction.NoChanges;
                    break;
                case QualityMessage.Message6:
                    instruction = QualityInstruction.BreatheOutFaster;
                    break;
                case QualityMessage.Message7:
                    instruction = QualityInstruction.AvoidFluctuation;
                    break;
                case QualityMessage.Message8:
                    instruction = QualityInstruction.InhaleFaster;
                    break;
                case QualityMessage.Message9:
                    instruction = QualityInstruction.InhaleLonger;
                    break;
                case QualityMessage.Message10:
                    instruction = QualityInstruction.InhaleDeeper;
                    break;
                case QualityMessage.Message11:
                    instruction = QualityInstruction.Repeat;
                    break;
            }

            return instruction;
        }
    }
}
