/*
 * Computes quality grades for a spirometry session's pre and post phases, writes them into the
 * session's SpirometryDetails and returns the same session for chaining. Two public entry points
 * pick a scheme by QualityControlGradeVersion. Each scheme filters the session's enabled,
 * undeleted FVC trials for its phase, sorts them by one measured parameter in descending order and
 * grades the spread between the best values. The 2017 and 2019 schemes grade FVC and FEV1
 * separately through shared helpers whose tolerance is widened for young children. The 2005 scheme
 * gives one grade from fixed FEV1 spread bands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace VeldaTia.Spirometry.Extensions
{
    public static class QualityControlGradeExtension
    {
        /// <summary>
        /// For children, this fraction of the largest value replaces the tolerance when it is
        /// bigger; the float 0.1f becomes a double slightly above 0.1 when multiplied by a double.
        /// </summary>
        private const float HighestValueThreshold = 0.1f;
        
        /// <summary>
        /// Any version other than ATS_2017, ATS_2019 or ATS_2021, including ATS_ERS_2005, falls
        /// through to the 2005 scheme. The PRE path writes only the pre-phase grade fields and
        /// leaves the POST fields untouched.
        /// </summary>
        public static SessionSpiro SetQualityControlGradePRE(this SessionSpiro session, QualityControlGradeVersion qualityCGVersion)
        {
            return qualityCGVersion switch
            {
                QualityControlGradeVersion.ATS_2017 => session.Set2017AtsQualityControlGradePRE(),
                QualityControlGradeVersion.ATS_2019 => session.Set2019AtsQualityControlGradePRE(),
                QualityControlGradeVersion.ATS_2021 => session.Set2021AtsQualityControlGradePRE(),
                _ => session.Set2005AtsQualityControlGradePRE(),
            };
        }

        /// <summary>
        /// Mirrors SetQualityControlGradePRE but reads only post-phase trials and writes the POST
        /// fields, so the two phases are graded independently and can be called in either order.
        /// </summary>
        public static SessionSpiro SetQualityControlGradePOST(this SessionSpiro session, QualityControlGradeVersion qualityCGVersion)
        {
            return qualityCGVersion switch
            {
                QualityControlGradeVersion.ATS_2017 => session.Set2017AtsQualityControlGradePOST(),
                QualityControlGradeVersion.ATS_2019 => session.Set2019AtsQualityControlGradePOST(),
                QualityControlGradeVersion.ATS_2021 => session.Set2021AtsQualityControlGradePOST(),
                _ => session.Set2005AtsQualityControlGradePOST(),
            };
        }

        private static SessionSpiro Set2017AtsQualityControlGradePRE(this SessionSpiro session)
        {
            session.SpirometryDetails.QualityControlGradeVersion = QualityControlGradeVersion.ATS_2017;
            // A child here is strictly under 6, whereas the 2019 scheme also counts age 6; the
            // flag narrows the tolerances and enables the 10% rule in CheckIfValuesAreInRange.
            bool hasLessThanSixYears = session.Patient.CalculateAge(session.DateAndTime) < 6;
            // A trial must be acceptable overall (IsAcceptable), not per parameter, to count
            // toward either grade.
            var acceptableTrial = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.IsAcceptable)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre);
            // If any acceptable trial lacks the parameter, the ordered list comes back empty and
            // that parameter is graded F, even when other trials have it.
            var fvcListOrderedByFvcMeasuredValue = GetListOrderedByParameter(acceptableTrial, ParameterCode.FVC);
            var fev1ListOrderedByFEV1MeasuredValue = GetListOrderedByParameter(acceptableTrial, ParameterCode.FEV1);
            session.SpirometryDetails.FvcQualityControlGrade = GetParameterGrade(ParameterCode.FVC, fvcListOrderedByFvcMeasuredValue, hasLessThanSixYears);
            session.SpirometryDetails.Fev1QualityControlGrade = GetParameterGrade(ParameterCode.FEV1, fev1ListOrderedByFEV1MeasuredValue, hasLessThanSixYears);
            return session;
        }

        private static SessionSpiro Set2017AtsQualityControlGradePOST(this SessionSpiro session)
        {
            session.SpirometryDetails.QualityControlGradeVersion = QualityControlGradeVersion.ATS_2017;
            // Same age cut-off and steps as the pre-phase 2017 grading; only the phase filter and
            // the target fields differ.
            bool hasLessThanSixYears = session.Patient.CalculateAge(session.DateAndTime) < 6;
            var acceptableTrial = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.IsAcceptable)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post);
            var fvcListOrderedByFvcMeasuredValue = GetListOrderedByParameter(acceptableTrial, ParameterCode.FVC);
            var fev1ListOrderedByFEV1MeasuredValue = GetListOrderedByParameter(acceptableTrial, ParameterCode.FEV1);
            session.SpirometryDetails.FvcQualityControlGradePOST = GetParameterGrade(ParameterCode.FVC, fvcListOrderedByFvcMeasuredValue, hasLessThanSixYears);
            session.SpirometryDetails.Fev1QualityControlGradePOST = GetParameterGrade(ParameterCode.FEV1, fev1ListOrderedByFEV1MeasuredValue, hasLessThanSixYears);
            return session;
        }

        private static SessionSpiro Set2019AtsQualityControlGradePRE(this SessionSpiro session)
        {
            session.SpirometryDetails.QualityControlGradeVersion = QualityControlGradeVersion.ATS_2019;
            // Age 6 itself counts as a child here (<=), unlike the strict < 6 of the 2017 scheme.
            bool hasLessThanSixYears = session.Patient.CalculateAge(session.DateAndTime) <= 6;
            // There is no overall IsAcceptable filter here; acceptability is judged per parameter
            // below, so one trial can count for FVC but not for FEV1.
            var acceptableTrial = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre);
            // Trials that are usable but not acceptable are kept, so the grader can tell an empty
            // set (F) from a set of only usable trials (U).
            var acceptableFvcTrial = acceptableTrial.FindAll(t => t.FvcAcceptability is AcceptabilityStatus.Acceptable or AcceptabilityStatus.NotAcceptableAndUsable);
            var acceptableFev1Trial = acceptableTrial.FindAll(t => t.Fev1Acceptability is AcceptabilityStatus.Acceptable or AcceptabilityStatus.NotAcceptableAndUsable);
            var orderedFvcTrials = GetListOrderedByParameter(acceptableFvcTrial, ParameterCode.FVC);
            var orderedFev1Trials = GetListOrderedByParameter(acceptableFev1Trial, ParameterCode.FEV1);
            session.SpirometryDetails.FvcQualityControlGrade = GetParameterGradeAts2019(ParameterCode.FVC, orderedFvcTrials, hasLessThanSixYears);
            session.SpirometryDetails.Fev1QualityControlGrade = GetParameterGradeAts2019(ParameterCode.FEV1, orderedFev1Trials, hasLessThanSixYears);
            return session;
        }

        /// <summary>
        /// Reuses the 2019 grading unchanged, so the stored QualityControlGradeVersion is ATS_2019
        /// rather than ATS_2021.
        /// </summary>
        private static SessionSpiro Set2021AtsQualityControlGradePRE(this SessionSpiro session)
        {
            return session.Set2019AtsQualityControlGradePRE();
        }

        private static SessionSpiro Set2019AtsQualityControlGradePOST(this SessionSpiro session)
        {
            session.SpirometryDetails.QualityControlGradeVersion = QualityControlGradeVersion.ATS_2019;
            // Same child cut-off and per-parameter filtering as the 2019 pre phase, applied to
            // post-phase trials.
            bool hasLessThanSixYears = session.Patient.CalculateAge(session.DateAndTime) <= 6;
            var acceptableTrial = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post);
            var acceptableFvcTrial = acceptableTrial.FindAll(t => t.FvcAcceptability is AcceptabilityStatus.Acceptable or AcceptabilityStatus.NotAcceptableAndUsable);
            var acceptableFev1Trial = acceptableTrial.FindAll(t => t.Fev1Acceptability is AcceptabilityStatus.Acceptable or AcceptabilityStatus.NotAcceptableAndUsable);
            var orderedFvcTrials = GetListOrderedByParameter(acceptableFvcTrial, ParameterCode.FVC);
            var orderedFev1Trials = GetListOrderedByParameter(acceptableFev1Trial, ParameterCode.FEV1);
            session.SpirometryDetails.FvcQualityControlGradePOST = GetParameterGradeAts2019(ParameterCode.FVC, orderedFvcTrials, hasLessThanSixYears);
            session.SpirometryDetails.Fev1QualityControlGradePOST = GetParameterGradeAts2019(ParameterCode.FEV1, orderedFev1Trials, hasLessThanSixYears);
            return session;
        }

        private static SessionSpiro Set2021AtsQualityControlGradePOST(this SessionSpiro session)
        {
            return session.Set2019AtsQualityControlGradePOST();
        }

        private static SessionSpiro Set2005AtsQualityControlGradePRE(this SessionSpiro session)
        {
            session.SpirometryDetails.QualityControlGradeVersion = QualityControlGradeVersion.ATS_ERS_2005;
            var acceptableTrial = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.IsAcceptable)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre);
            // One grade covers the whole phase; the trial count decides the F and D shortcuts
            // before any spread is measured.
            int numberOfTrials = acceptableTrial.Count;

            if (numberOfTrials == 0)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.F;
                return session;
            }
            if (numberOfTrials == 1)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.D;
                return session;
            }

            // Take the two highest values of FEV1
            // Subtract them
            double difference_1;
            var fev1ListOrderedByFEV1MeasuredValue = GetListOrderedByParameter(acceptableTrial, ParameterCode.FEV1);
            // The count is already at least 2, so fewer than two entries here means some
            // acceptable trial lacks FEV1 or the sort failed; that yields UNKNOWN.
            if (fev1ListOrderedByFEV1MeasuredValue.Count >= 2)
            {
                // Entries 0 and 1 hold the two largest FEV1 values, so the difference is never
                // negative.
                difference_1 =
                    fev1ListOrderedByFEV1MeasuredValue[0].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue -
                    fev1ListOrderedByFEV1MeasuredValue[1].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;
            }
            else
            {
                session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.UNKNOWN;
                return session;
            }

            // Take the two highest values of FEF25-75
            // Subtract them
            double difference_2 = 1;
            // difference_2 starts at 1, so when FEF25-75 is missing from any trial or fewer than
            // two such values exist, A cannot be reached and a tight FEV1 spread yields B.
            if (acceptableTrial.FindAll(t => t.Parameters.FindAll(p => p.Code == ParameterCode.FEF2575).Count > 0).Count > 0)
            {
                var fef2575ListOrderedByFef2575MeasuredValue = GetListOrderedByParameter(acceptableTrial, ParameterCode.FEF2575);
                if (fef2575ListOrderedByFef2575MeasuredValue.Count >= 2)
                {
                    difference_2 =
                        fef2575ListOrderedByFef2575MeasuredValue[0].Parameters.Find(p => p.Code == ParameterCode.FEF2575).MeasuredValue -
                        fef2575ListOrderedByFef2575MeasuredValue[1].Parameters.Find(p => p.Code == ParameterCode.FEF2575).MeasuredValue;
                }
            }

            // Bands on the FEV1 spread: above 0.2 is D, above 0.15 up to 0.2 is C, above 0.1 up to
            // 0.15 is B, and at most 0.1 is A only if the FEF25-75 spread is also at most 0.1.
            // Example: 3.20 and 3.08 differ by 0.12, giving B.
            double range = difference_1;
            if (range > 0.2)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.D;
            }
            else if (range > 0.150 && range <= 0.200)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.C;
            }
            else if (range > 0.100 && range <= 0.150)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.B;
            }
            else if (range <= 0.100)
            {
                if (difference_2 > 0.1)
                {
                    session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.B;
                }
                else
                {
                    session.SpirometryDetails.ATS2005QualityControlGradePRE = QualityControlGradeCode.A;
                }
            }
            return session;
        }

        private static SessionSpiro Set2005AtsQualityControlGradePOST(this SessionSpiro session)
        {
            session.SpirometryDetails.QualityControlGradeVersion = QualityControlGradeVersion.ATS_ERS_2005;
            var acceptableTrial = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.IsAcceptable)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post);
            int numberOfTrials = acceptableTrial.Count;

            if (numberOfTrials == 0)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePOST = QualityControlGradeCode.F;
                return session;
            }
            if (numberOfTrials == 1)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePOST = QualityControlGradeCode.D;
                return session;
            }

            // Take the two highest values of FEV1
            // Subtract them
            double difference_1;
            var fev1ListOrderedByFEV1MeasuredValue = GetListOrderedByParameter(acceptableTrial, ParameterCode.FEV1);
            // As in the pre phase, UNKNOWN means some acceptable trial lacks FEV1.
            if (fev1ListOrderedByFEV1MeasuredValue.Count >= 2)
            {
                difference_1 =
                    fev1ListOrderedByFEV1MeasuredValue[0].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue -
                    fev1ListOrderedByFEV1MeasuredValue[1].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;
            }
            else
            {
                session.SpirometryDetails.ATS2005QualityControlGradePOST = QualityControlGradeCode.UNKNOWN;
                return session;
            }

            // The post phase uses softer bands and no FEF25-75 check: above 0.2 is C, above 0.1 up
            // to 0.2 is B, and at most 0.1 is A, so a measured spread never grades below C.
            double range = difference_1;
            if (range > 0.2)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePOST = QualityControlGradeCode.C;
            }
            else if (range > 0.1 && range <= 0.200)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePOST = QualityControlGradeCode.B;
            }
            else if (range <= 0.100)
            {
                session.SpirometryDetails.ATS2005QualityControlGradePOST = QualityControlGradeCode.A;
            }
            return session;
        }

        private static List<TrialSpiro> GetListOrderedByParameter(List<TrialSpiro> acceptableTrials, ParameterCode parameterCode)
        {
            // Returns an empty list when there is nothing to sort or any trial lacks the
            // parameter, which callers read as too few trials. The check also ensures that Find
            // below matches for every trial.
            if (acceptableTrials.Count == 0 || acceptableTrials.Any(t => !t.Parameters.Any(p => p.Code == parameterCode)))
            {
                return new();
            }

            try
            {
                // Sorts descending by measured value so index 0 is the best trial;
                // OrderByDescending is stable, so equal values keep their input order.
                return acceptableTrials
                .OrderByDescending(t => t.Parameters.Find(p => p.Code == parameterCode).MeasuredValue)
                .ToList();
            }
            catch (Exception)
            {
                // Any exception during sorting becomes an empty list, so callers grade as if no
                // usable values existed.
                return new();
            }
        }

        private static double[] GetMeasuredValues(List<TrialSpiro> trials, ParameterCode parameterCode, int toTake)
        {
            // Takes the first toTake values in list order, so a descending list yields the largest
            // ones, and a shorter list yields fewer. Every trial read must hold the parameter,
            // which the ordering helper ensures.
            return trials
                .Select(t => t.Parameters.Find(p => p.Code == parameterCode).MeasuredValue)
                .Take(toTake)
                .ToArray();
        }

        private static QualityControlGradeCode GetParameterGrade(ParameterCode parameterCode, List<TrialSpiro> orderedTrials, bool hasLessThanSixYears)
        {
            int numberOfTrials = orderedTrials.Count;

            // No spread can be measured from zero or one trial, so these get F and E directly.
            if (numberOfTrials == 0)
            {
                return QualityControlGradeCode.F;
            }
            if (numberOfTrials == 1)
            {
                return QualityControlGradeCode.E;
            }

            // --- set the range for each case
            double range = hasLessThanSixYears ? 0.1 : 0.15;

            // Tolerances widen in steps of 0.1/0.15/0.2 for children and 0.15/0.2/0.25 otherwise.
            // A needs the top three within the first step, B the top two within it, and C and D
            // the top two within the wider steps; anything else is E. Example: adult FVC 4.50,
            // 4.38, 4.30 spans 0.20, so not A, but 4.50 and 4.38 differ by 0.12, giving B.
            double[] values_3;
            if (numberOfTrials >= 3)
            {
                values_3 = GetMeasuredValues(orderedTrials, parameterCode, 3);
                if (CheckIfValuesAreInRange(range, hasLessThanSixYears, values_3))
                {
                    return QualityControlGradeCode.A;
                }
            }

            var values_2 = GetMeasuredValues(orderedTrials, parameterCode, 2);
            if (CheckIfValuesAreInRange(range, hasLessThanSixYears, values_2))
            {
                return QualityControlGradeCode.B;
            }

            range = hasLessThanSixYears ? 0.15 : 0.2;
            if (CheckIfValuesAreInRange(range, hasLessThanSixYears, values_2))
            {
                return QualityControlGradeCode.C;
            }

            range = hasLessThanSixYears ? 0.2 : 0.25;
            if (CheckIfValuesAreInRange(range, hasLessThanSixYears, values_2))
            {
                return QualityControlGradeCode.D;
            }

            return QualityControlGradeCode.E;
        }

        private static QualityControlGradeCode GetParameterGradeAts2019(ParameterCode parameterCode, List<TrialSpiro> orderedTrials, bool hasLessThanSixYears)
        {
            // Repeatable trials are those fully Acceptable for this parameter; any code other than
            // FVC is judged by FEV1 acceptability.
            List<TrialSpiro> repeatableOrderedTrials = orderedTrials.FindAll(t => parameterCode == ParameterCode.FVC ? t.FvcAcceptability == AcceptabilityStatus.Acceptable
            : t.Fev1Acceptability == AcceptabilityStatus.Acceptable);
            int numberOfTrials = orderedTrials.Count;
            int numberOfRepeatableTrial = repeatableOrderedTrials.Count;

            // The order of checks matters: F when nothing is even usable, E for exactly one
            // acceptable trial, and U when every trial is only usable. Only sets with at least two
            // acceptable trials reach the spread tests.
            if (numberOfTrials == 0)
            {
                return QualityControlGradeCode.F;
            }
            if (numberOfRepeatableTrial == 1)
            {
                return QualityControlGradeCode.E;
            }
            if (numberOfRepeatableTrial == 0)
            {
                return QualityControlGradeCode.U;
            }

            double range = hasLessThanSixYears ? 0.1 : 0.15;

            // Only the two largest acceptable values are compared. A third acceptable trial lifts
            // B to A without its value being checked, unlike the 2017 grader.
            var repeatableValues = GetMeasuredValues(repeatableOrderedTrials, parameterCode, 2);
            if (CheckIfValuesAreInRange(range, hasLessThanSixYears, repeatableValues))
            {
                if (numberOfRepeatableTrial < 3)
                {
                    return QualityControlGradeCode.B;
                }

                return QualityControlGradeCode.A;
            }

            // Same widening steps as the 2017 grader: C for the middle tolerance, D for the
            // widest, otherwise E.
            range = hasLessThanSixYears ? 0.15 : 0.2;
            if (CheckIfValuesAreInRange(range, hasLessThanSixYears, repeatableValues))
            {
                return QualityControlGradeCode.C;
            }

            range = hasLessThanSixYears ? 0.2 : 0.25;

            if (CheckIfValuesAreInRange(range, hasLessThanSixYears, repeatableValues))
            {
                return QualityControlGradeCode.D;
            }
            
            return QualityControlGradeCode.E;
        }

        private static bool CheckIfValuesAreInRange(double range, bool hasLessThanSixYears, params double[] values)
        {
            // values must not be empty, since Max throws on an empty array; every caller passes at
            // least two values.
            double max = values.Max();
            // For children, the tolerance becomes 10% of the largest value when that is larger.
            // Example: 1.80 and 1.65 with range 0.1 give 0.18 in place of 0.1, a floor of 1.62,
            // and 1.65 passes.
            if (hasLessThanSixYears && HighestValueThreshold * max > range)
            {
                range = HighestValueThreshold * max;
            }

            // Every value must lie at or above max minus range, so a value exactly on the floor
            // still passes.
            double lowestValueInRange = max - range;
            foreach (var val in values)
            {
                if (val < lowestValueInRange)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
