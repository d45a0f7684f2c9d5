/*
 * Derives a physiopathological condition label for a spirometry session and lists the FVC maneuver
 * errors of a single trial. Under ATS 2021 the condition comes straight from the stored pre or
 * post-bronchodilator interpretation. For other standards, the enabled, undeleted trials are
 * replayed in time order to detect a falling FEV1 series. That result, together with the
 * repeatability flags and the bronchodilation result, either picks a not-acceptable outcome
 * directly or defers to one of the interpretation-mapping switches. The maneuver-error list
 * combines the trial's own measurements, bits of its QualityIndex, best values stored on the
 * session and the session's ATS 2005 quality grades. Neither public method writes to the session;
 * both only read values that must already be computed on SpirometryDetails.
 */
using BradeRio;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaTia.Spirometry.Extensions
{
    public static class SpirometryErrorInterpretationExtension
    {

        /// <summary>
        /// Returns one condition for the whole session, and only ATS_2021 bypasses the
        /// trial-sequence analysis below. The post branch is taken whenever session.IsPost() is
        /// true, so the pre interpretation is only used for sessions without a post phase.
        /// </summary>
        public static FVCPhysiopatologicalCondition GetSpirometryPhysiopatologicalCondition(this SessionSpiro session, AtsStandard atsStandard)
        {
            if (atsStandard == AtsStandard.ATS_2021)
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

            // The sequence flags start false and the acceptability flags start true. With fewer
            // than three pre trials they keep these values, so none of the early not-acceptable
            // returns below can fire and the interpretation mappers decide.
            var isDescendingSequenceAndBestPreExhaled = false;
            var isDescendingSequenceAndBestPostExhaled = false;
            var allPreTrialsAcceptable = true;
            var allPostTrialsAcceptable = true;

            // Sorting by DateAndTime makes index 0 the first maneuver performed, which the 80%
            // threshold below is anchored to; the pre and post lists keep that order.
            var trials = session.GetEnabledAndUndeletedTrials().OrderBy(t => t.DateAndTime).ToList();
            var preTrials = trials.Where(t => t.PrePostTrial == PrePostTrialCode.Pre).ToList();
            var postTrials = trials.Where(t => t.PrePostTrial == PrePostTrialCode.Post).ToList();

            // The falling-series test needs at least three pre trials.
            if (preTrials.Count > 2)
            {
                var firstTrialFev1 = preTrials[0].GetParamaterMeasuredValue(ParameterCode.FEV1, MeasureUnitCode.L);
                // Example: a first FEV1 of 3.0 L gives a threshold of 2.4 L.
                var twentyPercentFallFromFirstTrialFev1 = firstTrialFev1 * 0.8f;
                var previousTrialFev1 = firstTrialFev1;
                // Walks the pre trials from the first, comparing each FEV1 with the one before it;
                // the first trial compares with itself, so it never breaks. Any rise ends the walk
                // with the flag false, even after an earlier fall to the threshold. Otherwise the
                // flag turns true once a trial falls to the threshold. With a 3.0 L start, the
                // series 3.0, 2.7, 2.3 ends true; 3.0, 2.7, 2.9 ends false at the third trial;
                // 3.0, 2.8, 2.6 ends false because no value reaches 2.4.
                foreach (var trial in preTrials)
                {
                    var trialFev1 = trial.GetParamaterMeasuredValue(ParameterCode.FEV1, MeasureUnitCode.L);
                    if (trial.IsAcceptable)
                    {
                        allPreTrialsAcceptable = false;
                    }

                    if (trialFev1 > previousTrialFev1)
                    {
                        isDescendingSequenceAndBestPreExhaled = false;
                        break;
                    }
                    else if (trialFev1 <= twentyPercentFallFromFirstTrialFev1)
                    {
                        isDescendingSequenceAndBestPreExhaled = true;
                    }
                    previousTrialFev1 = trialFev1;
                }

                // Post trials are only examined when the pre series already qualified. The post
                // acceptability flag inherits the pre result, so it can only stay as it is or turn
                // false.
                if (session.IsPost() && isDescendingSequenceAndBestPreExhaled)
                {
                    isDescendingSequenceAndBestPostExhaled = true;
                    allPostTrialsAcceptable = allPreTrialsAcceptable;

                    // previousTrialFev1 still holds the last pre trial's FEV1 here, because a
                    // break in the pre walk would have cleared the flag. The first post trial must
                    // therefore not exceed that value, and unlike the pre walk there is no 80%
                    // condition: any rise clears the flag.
                    foreach (var trial in postTrials)
                    {
                        var trialFev1 = trial.GetParamaterMeasuredValue(ParameterCode.FEV1, MeasureUnitCode.L);
                        if (trial.IsAcceptable)
                        {
                            allPostTrialsAcceptable = false;
                        }

                        if (trialFev1 > previousTrialFev1)
                        {
                            isDescendingSequenceAndBestPostExhaled = false;
                            break;
                        }
                        previousTrialFev1 = trialFev1;
                    }
                }
            }

            if (session.IsPost())
            {
                // This most specific outcome needs both phases falling, both acceptability flags
                // kept, and FEV1 post repeatability equal to false.
                if (allPreTrialsAcceptable && isDescendingSequenceAndBestPreExhaled && isDescendingSequenceAndBestPostExhaled && allPostTrialsAcceptable && session.SpirometryDetails.Fev1PostRepeatability == false)
                {
                    return FVCPhysiopatologicalCondition.TestNotAcceptableUnclearConditionsPreAndPostTestDespiteMultipleHigherStandard;
                }

                // Otherwise a qualifying pre series alone picks an outcome from the
                // bronchodilation result. Any result other than the three listed falls through to
                // the post-interpretation mapper.
                if (allPreTrialsAcceptable && isDescendingSequenceAndBestPreExhaled)
                {
                    if (session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.SignificantFev1Up)
                    {
                        return FVCPhysiopatologicalCondition.PreTestUnclearTestNotAcceptableHigherStandardBronchoContractionGradeMoreThanThreeMeetsMomentaryLimitation;
                    }

                    if (session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.NoSignificant)
                    {
                        return FVCPhysiopatologicalCondition.PreTestUnclearTestNotAcceptableHigherStandardBronchoContractionGradeLessThanThreeMeetsMomentaryLimitation;
                    }

                    if (session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.Nonevaluable)
                    {
                        return FVCPhysiopatologicalCondition.PreTestUnclearTestNotAcceptableHigherStandardNoBronchoDilatationMetDueToAcceptabilityCriteria;
                    }
                }

                // Reached when no early outcome applied, for example with fewer than three pre
                // trials.
                return GetPhysiopatologicalConditionFromPostInterpretation(session.SpirometryDetails.InterpretationPostBd, session.SpirometryDetails.BronchoDilatationAnalysis);
            }
            else
            {
                // For pre-only sessions, a qualifying falling series returns a not-acceptable
                // outcome, checking the acceptability flag before the FEV1 pre repeatability flag.
                // When neither applies, the pre interpretation decides.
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

        /// <summary>
        /// Collects the errors of one trial in a fixed order; a trial can collect several, and an
        /// empty list means no check fired. The trial must belong to a SessionSpiro whose
        /// BestAndPredictedValues already holds an FVC entry, and also a FET entry when there are
        /// two or more FVC trials.
        /// </summary>
        public static List<FvcManeuverError> GetFvcManeuverErrors(this TrialSpiro trial)
        {
            var session = trial.SessionSpiro;
            var maneuverErrors = new List<FvcManeuverError>();
            var pef = trial.GetParamaterMeasuredValue(ParameterCode.FVC, MeasureUnitCode.L);
            var bestPef = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC).MeasuredValue;
            // Flags a slow start when VEXT is at least 110% of this trial's FVC value while that
            // value is at most 90% of the session best. Example: FVC 3.0 L, VEXT 3.4 L (at least
            // 3.3) and best 3.5 L (3.0 is at most 3.15) adds the error.
            if (trial.GetParamaterMeasuredValue(ParameterCode.VEXT, MeasureUnitCode.L) >= pef + (pef * 0.1) &&
                pef <= bestPef - (bestPef * 0.1))
            {
                maneuverErrors.Add(FvcManeuverError.StartOfForcedExpirationNotQuickEnough);
            }

            // QualityIndex is read as a bit mask in which a cleared bit marks a failed check: bit
            // 7 here, then bits 6, 5 and 3 below. Example: QualityIndex 160 (bits 7 and 5 set)
            // adds ExpirationNotForcedEnough and ForcedExpirationNotProlongedEnough, but not
            // VariableEffortOverTime or CoughDuringForcedExpiration.
            if ((trial.QualityIndex & (1 << 7)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.VariableEffortOverTime);
            }

            if ((trial.QualityIndex & (1 << 6)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.ExpirationNotForcedEnough);
            }

            // The count covers every FVC trial in session.Trials, pre or post, enabled or not; the
            // FET comparison only runs when there are at least two.
            var preTrials = session.Trials.FindAll(f => f.TrialType == TrialTypeCode.FVC);
            if (preTrials.Count >= 2)
            {
                var bestFet = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FET).MeasuredValue;
                var fet = trial.GetParamaterMeasuredValue(ParameterCode.FET, MeasureUnitCode.L);
                // Example: a best FET of 6.0 and a trial FET of 5.2 differ by 0.8, which is above
                // 0.67, so the error is added. Because the difference is absolute, a trial above
                // the best by the same amount is flagged too.
                if (Math.Abs(bestFet - fet) > 0.67)
                {
                    maneuverErrors.Add(FvcManeuverError.PefDifferenceFromBestValueGreaterThan67ms);
                }
            }

            if ((trial.QualityIndex & (1 << 5)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.CoughDuringForcedExpiration);
            }

            if ((trial.QualityIndex & (1 << 3)) == 0)
            {
                maneuverErrors.Add(FvcManeuverError.ForcedExpirationNotProlongedEnough);
            }

            // Repeatability only applies when the trial's phase has more than one FVC trial, and
            // pre trials fail on grade D or F. A trial is either pre or post, so this error is
            // added at most once.
            if (trial.PrePostTrial == PrePostTrialCode.Pre && session.GetPreFvcOrderByBest().Count > 1)
            {
                if (session.SpirometryDetails.ATS2005QualityControlGradePRE == QualityControlGradeCode.D || session.SpirometryDetails.ATS2005QualityControlGradePRE == QualityControlGradeCode.F)
                {
                    maneuverErrors.Add(FvcManeuverError.UnacceptableRepeatabilityOfTheSpirometryTests);
                }

            }

            if (trial.PrePostTrial == PrePostTrialCode.Post && session.GetPostFvcOrderByBest().Count > 1)
            {
                // The post phase uses a wider failing set than the pre phase: grade C fails here
                // as well.
                if (session.SpirometryDetails.ATS2005QualityControlGradePOST == QualityControlGradeCode.C || session.SpirometryDetails.ATS2005QualityControlGradePOST == QualityControlGradeCode.D || session.SpirometryDetails.ATS2005QualityControlGradePOST == QualityControlGradeCode.F)
                {
                    maneuverErrors.Add(FvcManeuverError.UnacceptableRepeatabilityOfTheSpirometryTests);
                }
            }

            return maneuverErrors;
        }

        /// <summary>
        /// Maps the post-bronchodilator interpretation within the bronchodilation result. Each
        /// inner switch lists only the interpretations it handles and returns Unavaiable for the
        /// rest, and any other bronchodilation result reaches the final return.
        /// </summary>
        static FVCPhysiopatologicalCondition GetPhysiopatologicalConditionFromPostInterpretation(Interpretation interpretation, BronchoDilatationResult reversibilityGrade)
        {
            switch (reversibilityGrade)
            {
                case BronchoDilatationResult.SignificantFev1Up:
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
                            return FVCPhysiopatologicalCondition.Unavaiable;
                    }
                case BronchoDilatationResult.NoSignificant:
                    switch (interpretation)
                    {
                        case Interpretation.NormalSpirometry:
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
                        // All five post mixed-defect severities share one outcome here, and
                        // another shared outcome under Nonevaluable below.
                        case Interpretation.PostMixedDefectMildToSevere:
                        case Interpretation.PostMixedDefectModerateToSevere:
                        case Interpretation.PostMixedDefectSevere:
                        case Interpretation.PostMixedDefectVerySevere:
                        case Interpretation.PostMixedDefectVeryMild:
                            return FVCPhysiopatologicalCondition.MixedDisorderNoBronchodilatation;
                        default:
                            return FVCPhysiopatologicalCondition.Unavaiable;
                    }
                case BronchoDilatationResult.Nonevaluable:
                    switch (interpretation)
                    {
                        // Nonevaluable is the only result whose switch also maps the pre-test
                        // obstruction values, each to a NonevaluableBronchodilatation outcome.
                        case Interpretation.NormalSpirometry:
                            return FVCPhysiopatologicalCondition.MixedDisorderNoBronchodilatation;
                        case Interpretation.MildObstruction:
                            return FVCPhysiopatologicalCondition.AirwayObstructionVeryMildGradeNonevaluableBronchodilatation;
                        case Interpretation.ModerateObstruction:
                            return FVCPhysiopatologicalCondition.AirwayObstructionMildGradeNonevaluableBronchodilatation;
                        case Interpretation.ModeratelySevereObstruction:
                            return FVCPhysiopatologicalCondition.AirwayObstructionModerateGradeNonevaluableBronchodilatation;
                        case Interpretation.SevereObstruction:
                            return FVCPhysiopatologicalCondition.AirwayObstructionSevereGradeNonevaluableBronchodilatation;
                        case Interpretation.VerySevereObstruction:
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
                            return FVCPhysiopatologicalCondition.Unavaiable;
                    }
            }

            return FVCPhysiopatologicalCondition.Unavaiable;
        }

        /// <summary>
        /// Maps the pre interpretation one to one. NormalSpirometry and any unlisted value both
        /// give Unavaiable, so callers cannot tell them apart. Post interpretation values are
        /// accepted here as well.
        /// </summary>
        static FVCPhysiopatologicalCondition GetPhysiopatologicalConditionFromPreInterpretation(Interpretation interpretation)
        {
            switch (interpretation)
            {
                case Interpretation.NormalSpirometry:
                    return FVCPhysiopatologicalCondition.Unavaiable;
                case Interpretation.MildObstruction:
                    return FVCPhysiopatologicalCondition.PreMildObstruction;
                case Interpretation.ModerateObstruction:
                    return FVCPhysiopatologicalCondition.PreModerateObstruction;
                case Interpretation.ModeratelySevereObstruction:
                    return FVCPhysiopatologicalCondition.PreModeratelySevereObstruction;
                case Interpretation.SevereObstruction:
                    return FVCPhysiopatologicalCondition.PreSevereObstruction;
                case Interpretation.VerySevereObstruction:
                    return FVCPhysiopatologicalCondition.PreVerySevereObstruction;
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
                    return FVCPhysiopatologicalCondition.PreObstructionAndPossibleRestriction;
            }
            return FVCPhysiopatologicalCondition.Unavaiable;
        }

        /// <summary>
        /// Maps each ATS 2021 interpretation to its own outcome; any value not listed, including
        /// every pre-2021 value, returns Unavaiable.
        /// </summary>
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

            return FVCPhysiopatologicalCondition.Unavaiable;
        }
    }
}
