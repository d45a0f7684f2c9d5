using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaTia.Spirometry.Extensions
{
    public static class SpirometryErrorInterpretationExtension
    {

        public static FVCPhysiopatologicalCondition GetSpirometryPhysiopatologicalCondition(this SessionSpiro session, AtsStandard atsStandard)
        {
            if (atsStandard == AtsStandard.Ats_2021)
            {
                if (!session.IsPost())
                {
                    return GetPhysiopatologicalConditionForAts2021(session.SpirometryDetails.InterpretationPre);
                }
                else
                {
                    return GetPhysiopatologicalConditionForAts2021(session.SpirometryDetails.InterpretationPostBd);
                }
            }

            var isDescendingSequenceAndBestPreExhaled = false;
            var isDescendingSequenceAndBestPostExhaled = false;
            var allPreTrialsAcceptable = true;
            var allPostTrialsAcceptable = true;

            var trials = session.GetEnabledAndUndeletedTrials().OrderBy(t => t.DateAndTime).ToList();
            var preTrials = trials.Where(t => t.PrePostTrial == PrePostTrialCode.Pre).ToList();
            var postTrials = trials.Where(t => t.PrePostTrial == PrePostTrialCode.Post).ToList();

            if (preTrials.Count > 2)
            {
                var firstTrialFvc = preTrials[0].GetParamaterMeasuredValue(ParameterCode.Fev1, MeasureUnitCode.L);
                var twentyPercentOfFirstTrialFvc = firstTrialFvc * 0.8f;
                var previousTrialFvc = firstTrialFvc;
                foreach (var trial in preTrials)
                {
                    var trialFvc = trial.GetParamaterMeasuredValue(ParameterCode.Fev1, MeasureUnitCode.L);
                    if (trial.IsAcceptable)
                    {
                        allPreTrialsAcceptable = false;
                    }

                    if (trialFvc > previousTrialFvc)
                    {
                        isDescendingSequenceAndBestPreExhaled = false;
                        break;
                    }
                    else if (trialFvc <= twentyPercentOfFirstTrialFvc)
                    {
                        isDescendingSequenceAndBestPreExhaled = true;
                    }
                    previousTrialFvc = trialFvc;
                }

                if (session.IsPost() && isDescendingSequenceAndBestPreExhaled)
                {
                    isDescendingSequenceAndBestPostExhaled = true;
                    allPostTrialsAcceptable = allPreTrialsAcceptable;

                    foreach (var trial in postTrials)
                    {
                        var trialFvc = trial.GetParamaterMeasuredValue(ParameterCode.Fev1, MeasureUnitCode.L);
                        if (trial.IsAcceptable)
                        {
                            allPostTrialsAcceptable = false;
                        }

                        if (trialFvc > previousTrialFvc)
                        {
                            isDescendingSequenceAndBestPostExhaled = false;
                            break;
                        }
                        previousTrialFvc = trialFvc;
                    }
                }
            }

            if (session.IsPost())
            {
                if (allPreTrialsAcceptable && isDescendingSequenceAndBestPreExhaled && isDescendingSequenceAndBestPostExhaled && allPostTrialsAcceptable && session.SpirometryDetails.Fev1PostRepeatability == false)
                {
                    return FVCPhysiopatologicalCondition.TestNotAcceptableUnclearConditionsPreAndPostTestDespiteMultipleHigherStandard;
                }

                if (allPreTrialsAcceptable && isDescendingSequenceAndBestPreExhaled)
                {
                    if (session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.Positive)
                    {
                        return FVCPhysiopatologicalCondition.PreTestUnclearTestNotAcceptableHigherStandardBronchoContractionGradeMoreThanThreeMeetsMomentaryLimitation;
                    }

                    if (session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.Negative)
                    {
                        return FVCPhysiopatologicalCondition.PreTestUnclearTestNotAcceptableHigherStandardBronchoContractionGradeLessThanThreeMeetsMomentaryLimitation;
                    }

                    if (session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.Nonevaluable)
                    {
                        return FVCPhysiopatologicalCondition.PreTestUnclearTestNotAcceptableHigherStandardNoBronchoDilatationMetDueToAcceptabilityCriteria;
                    }
                }

                return GetPhysiopatologicalConditionFromPostInterpretation(session.SpirometryDetails.InterpretationPostBd, session.SpirometryDetails.BronchoDilatationAnalysis);
            }
            else
            {
                if (isDescendingSequenceAndBestPreExhaled)
                {
                    if (!allPreTrialsAcceptable)
                    {
                        return FVCPhysiopatologicalCondition.UnclearTestNotAcceptableAcceptabilityCriteriaNotMet;
                    }
                    else if (allPreTrialsAcceptable && session.SpirometryDetails.Fev1PreRepeatability == false)
                    {
                        return FVCPhysiopatologicalCondition.UnclearTestNotAcceptableRepeatabilityOfFev1ControlNotMet;
                    }
                }
                return GetPhysiopatologicalConditionFromPreInterpretation(session.SpirometryDetails.InterpretationPre);
            }
        }

        public static List<FvcManeuverError> GetFvcManeuverErrors(this TrialSpiro trial)
        {
            var session = trial.SessionSpiro;
            var maneuverErrors = new List<FvcManeuverError>();
            var pef = trial.GetParamaterMeasuredValue(ParameterCode.Fvc, MeasureUnitCode.L);
            var bestPef = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.Fvc).MeasuredValue;
            if (trial.GetParamaterMeasuredValue(ParameterCode.BackExtrapolationVolume, MeasureUnitCode.L) >= pef + (pef * 0.1) &&
                pef <= bestPef - (bestPef * 0.1))
            {
                maneuverErrors.Add(FvcManeuverError.BackExtrapolatedVolume);
            }

            if ((trial.QualityIndex & (1 << 7)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.VariableEffortOverTime);
            }

            if ((trial.QualityIndex & (1 << 6)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.VariableInitialEffort);
            }

            var preTrials = session.Trials.FindAll(f => f.TrialType == TrialTypeCode.Normal);
            if (preTrials.Count >= 2)
            {
                var bestFet = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.Fet).MeasuredValue;
                var fet = trial.GetParamaterMeasuredValue(ParameterCode.Fet, MeasureUnitCode.L);
                if (Math.Abs(bestFet - fet) > 0.67)
                {
                    maneuverErrors.Add(FvcManeuverError.PefDifferenceFromBestValueGreaterThan67ms);
                }
            }

            if ((trial.QualityIndex & (1 << 5)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.MaximumStriationDeviation);
            }

            if ((trial.QualityIndex & (1 << 3)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.FevNotEndingOnHat);
            }

            if (trial.PrePostTrial == PrePostTrialCode.Pre && session.GetPreFvcOrderByBest().Count > 1)
            {
                if (session.SpirometryDetails.ATS2005QualityControlGradePRE == QualityControlGradeCode.D || session.SpirometryDetails.ATS2005QualityControlGradePRE == QualityControlGradeCode.F)
                {
                    maneuverErrors.Add(FvcManeuverError.NotSatisfiesTheRepeatabilityCriteria);
                }

            }

            if (trial.PrePostTrial == PrePostTrialCode.Post && session.GetPostFvcOrderByBest().Count > 1)
            {
                if (session.SpirometryDetails.ATS2005QualityControlGradePOST == QualityControlGradeCode.C || session.SpirometryDetails.ATS2005QualityControlGradePOST == QualityControlGradeCode.D || session.SpirometryDetails.ATS2005QualityControlGradePOST == QualityControlGradeCode.F)
                {
                    maneuverErrors.Add(FvcManeuverError.NotSatisfiesTheRepeatabilityCriteria);
                }
            }

            return maneuverErrors;
        }

        static FVCPhysiopatologicalCondition GetPhysiopatologicalConditionFromPostInterpretation(Interpretation interpretation, BronchoDilatationResult reversibilityGrade)
        {
            switch (reversibilityGrade)
            {
                case BronchoDilatationResult.Positive:
                    switch (interpretation)
                    {
                        case Interpretation.PostNormal:
                            return FVCPhysiopatologicalCondition.PresenceOfBronchoconstrictionViaSpirometryWithNormalBehavior;
                        case Interpretation.PostObstructionMildToSevere:
                            return FVCPhysiopatologicalCondition.PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionMildToSevereGrade;
                        case Interpretation.PostObstructionModerateToSevere:
                            return FVCPhysiopatologicalCondition.PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionModerateToSevereGrade;
                        case Interpretation.PostObstructionSevere:
                            return FVCPhysiopatologicalCondition.PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionSevereInDegree;
                        case Interpretation.PostObstructionVerySevere:
                            return FVCPhysiopatologicalCondition.PresenceOfBronchoconstrictionViaSpirometrywithAirwaysObstructionObstructionVerySevereDegree;
                        default:
                            return FVCPhysiopatologicalCondition.None;
                    }
                case BronchoDilatationResult.Negative:
                    switch (interpretation)
                    {
                        case Interpretation.Normal:
                            return FVCPhysiopatologicalCondition.MixedDisorder;
                        case Interpretation.PostNormal:
                            return FVCPhysiopatologicalCondition.NormalSpirometricBehaviorNegativeBronchodilatation;
                        case Interpretation.PostObstructionMildToSevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionMildToSevereGradeNegativeBronchodilatation;
                        case Interpretation.PostObstructionModerateToSevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionModerateToSevereGradeNegativeBronchodilatation;
                        case Interpretation.PostObstructionSevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionSevereGradeNegativeBronchodilatation;
                        case Interpretation.PostObstructionVerySevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionVerySevereGradeNegativeBronchodilatation;
                        case Interpretation.PostMixedDefectMildToSevere:
                        case Interpretation.PostMixedDefectModerateToSevere:
                        case Interpretation.PostMixedDefectSevere:
                        case Interpretation.PostMixedDefectVerySevere:
                        case Interpretation.PostMixedDefectVeryMild:
                            return FVCPhysiopatologicalCondition.MixedDisorderNoBronchodilatation;
                        default:
                            return FVCPhysiopatologicalCondition.None;
                    }
                case BronchoDilatationResult.Nonevaluable:
                    switch (interpretation)
                    {
                        case Interpretation.Normal:
                            return FVCPhysiopatologicalCondition.MixedDisorderNoBronchodilatation;
                        case Interpretation.ObstructionVeryMild:
                            return FVCPhysiopatologicalCondition.AirwayObstructionVeryMildGradeNonevaluableBronchodilatation;
                        case Interpretation.ObstructionMild:
                            return FVCPhysiopatologicalCondition.AirwayObstructionMildGradeNonevaluableBronchodilatation;
                        case Interpretation.ObstructionModerate:
                            return FVCPhysiopatologicalCondition.AirwayObstructionModerateGradeNonevaluableBronchodilatation;
                        case Interpretation.ObstructionSevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionSevereGradeNonevaluableBronchodilatation;
                        case Interpretation.ObstructionVerySevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionVerySevereGradeNonevaluableBronchodilatation;
                        case Interpretation.PostNormal:
                            return FVCPhysiopatologicalCondition.NormalSpirometricBehaviorNoBronchodilatationDoidNotFulfillTestAcceptabilityCriteria;
                        case Interpretation.PostObstructionMildToSevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionMildToSevereGradeNoBronchodilatation;
                        case Interpretation.PostObstructionModerateToSevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionModerateToSevereGradeNoBronchodilatation;
                        case Interpretation.PostObstructionSevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionSevereGradeNoBronchodilatation;
                        case Interpretation.PostObstructionVerySevere:
                            return FVCPhysiopatologicalCondition.AirwayObstructionVerySevereGradeNoBronchodilatation;
                        case Interpretation.PostMixedDefectMildToSevere:
                        case Interpretation.PostMixedDefectModerateToSevere:
                        case Interpretation.PostMixedDefectSevere:
                        case Interpretation.PostMixedDefectVerySevere:
                        case Interpretation.PostMixedDefectVeryMild:
                            return FVCPhysiopatologicalCondition.MixedDisorder;
                        default:
                            return FVCPhysiopatologicalCondition.None;
                    }
            }

            return FVCPhysiopatologicalCondition.None;
        }

        static FVCPhysiopatologicalCondition GetPhysiopatologicalConditionFromPreInterpretation(Interpretation interpretation)
        {
            switch (interpretation)
            {
                case Interpretation.Normal:
                    return FVCPhysiopatologicalCondition.None;
                case Interpretation.ObstructionVeryMild:
                    return FVCPhysiopatologicalCondition.AirwayObstructionVeryMildGrade;
                case Interpretation.ObstructionMild:
                    return FVCPhysiopatologicalCondition.AirwayObstructionMildGrade;
                case Interpretation.ObstructionModerate:
                    return FVCPhysiopatologicalCondition.AirwayObstructionModerateGrade;
                case Interpretation.ObstructionSevere:
                    return FVCPhysiopatologicalCondition.AirwayObstructionSevereGrade;
                case Interpretation.ObstructionVerySevere:
                    return FVCPhysiopatologicalCondition.AirwayObstructionVerySevereGrade;
                case Interpretation.PostNormal:
                    return FVCPhysiopatologicalCondition.NormalSpirometricBehavior;
                case Interpretation.PostObstructionMildToSevere:
                    return FVCPhysiopatologicalCondition.AirwayObstructionMildToSevereGrade;
                case Interpretation.PostObstructionModerateToSevere:
                    return FVCPhysiopatologicalCondition.AirwayObstructionModerateToSevereGrade;
                case Interpretation.PostObstructionSevere:
                    return FVCPhysiopatologicalCondition.AirwayObstructionSevereGradePostBd;
                case Interpretation.PostObstructionVerySevere:
                    return FVCPhysiopatologicalCondition.AirwayObstructionVerySevereGradePostBd;
                case Interpretation.PostMixedDefectMildToSevere:
                case Interpretation.PostMixedDefectModerateToSevere:
                case Interpretation.PostMixedDefectSevere:
                case Interpretation.PostMixedDefectVerySevere:
                case Interpretation.PostMixedDefectVeryMild:
                    return FVCPhysiopatologicalCondition.MixedDisorderMildToSevereGrade;
            }
            return FVCPhysiopatologicalCondition.None;
        }

        static FVCPhysiopatologicalCondition GetPhysiopatologicalConditionForAts2021(Interpretation interpretation)
        {
            switch (interpretation)
            {
                case Interpretation.Normal2021:
                    return FVCPhysiopatologicalCondition.NormalPattern2021;
                case Interpretation.RestrictivePattern2021:
                    return FVCPhysiopatologicalCondition.FVCLowerThan808012021;
                case Interpretation.ObstructivePattern2021:
                    return FVCPhysiopatologicalCondition.FEV1LowerThan808012021;
                case Interpretation.MixedPattern2021:
                    return FVCPhysiopatologicalCondition.FVCAndFEV1LowerThan808012021;
                case Interpretation.SPUTest2021:
                    return FVCPhysiopatologicalCondition.SPUTest2021;
                case Interpretation.EUTest2021:
                    return FVCPhysiopatologicalCondition.EUTest2021;
                case Interpretation.EANTest2021:
                    return FVCPhysiopatologicalCondition.EANTest2021;
                case Interpretation.NonSpecificPattern2021:
                    return FVCPhysiopatologicalCondition.NonSpecificPattern2021;
                case Interpretation.NotInterpretable2021:
                    return FVCPhysiopatologicalCondition.NotInterpretable2021;
            }

            return FVCPhysiopatologicalCondition.None;
        }
    }
}
