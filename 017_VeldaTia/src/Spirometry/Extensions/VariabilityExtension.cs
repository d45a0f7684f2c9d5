/*
 * Computes pre-bronchodilator FEV1 and FVC variability for a spirometry session as the gap between
 * the two top-ranked trials. It stores absolute and percent values on SpirometryDetails and
 * returns the same session. Trials are ranked with acceptable ones first, then by measured value,
 * and the acceptability test depends on the standard.
 */
using BradeRio;
using System;
using System.Linq;

namespace VeldaTia.Spirometry.Extensions
{
    public static class VariabilityExtension
    {
        // ATS standards 2005 & 2021
        public static Session SetVariabilityPRE(this SessionSpiro session, QualityControlGradeVersion qualityCGVersion = QualityControlGradeVersion.ATS_ERS_2005, BestSelectionCriteria CriteriaToSelectBestTrial = BestSelectionCriteria.AcceptableFirst)
        {
            // Only enabled, undeleted FVC trials of the pre phase count; with fewer than two there
            // is no pair to compare, so all four outputs are set to -1.
            var trials = session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre);
            if (trials == null || trials.Count <= 1)
            {
                session.SpirometryDetails.VariabilityFev1 = -1;
                session.SpirometryDetails.VariabilityFev1Perc = -1;

                session.SpirometryDetails.VariabilityFvc = -1;
                session.SpirometryDetails.VariabilityFvcPerc = -1;

                return session;
            }

            Func<TrialSpiro, bool> fev1AcceptabilityStatus = t => t.IsAcceptable;
            Func<TrialSpiro, bool> fvcAcceptabilityStatus = t => t.IsAcceptable;

            double resultFev1;
            double resultFvc;

            // ATS 2005 uses the overall trial acceptability for both parameters, while ATS 2021
            // judges FEV1 and FVC separately.
            if (qualityCGVersion == QualityControlGradeVersion.ATS_2021)
            {
                fvcAcceptabilityStatus = t => t.FvcAcceptability == AcceptabilityStatus.Acceptable;
                fev1AcceptabilityStatus = t => t.Fev1Acceptability == AcceptabilityStatus.Acceptable;
            }

            // Sorting descending on a bool puts acceptable trials first, and within each group the
            // highest FEV1 comes first; index 0 and index 1 form the compared pair.
            var firstSortedtrialsFev1 = trials.OrderByDescending(fev1AcceptabilityStatus)
                                              .ThenByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue)
                                              .ToList();

            double fev1Max = firstSortedtrialsFev1[0].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;
            double fev1Min = firstSortedtrialsFev1[1].Parameters.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue;

            //Fev1
            resultFev1 = fev1Max - fev1Min;
            session.SpirometryDetails.VariabilityFev1 = Math.Round(resultFev1, 2);

            // The percentage is relative to the second value. Example: 3.20 and 3.05 L give 0.15 L
            // and 0.15 / 3.05 × 100 = 4.92%. A zero second value would divide by zero, so both
            // FEV1 outputs become -1 instead.
            if (fev1Min != 0)
            {
                session.SpirometryDetails.VariabilityFev1Perc = Math.Round(((fev1Max - fev1Min) / fev1Min) * 100, 2);
            }
            else
            {
                session.SpirometryDetails.VariabilityFev1Perc = -1;
                session.SpirometryDetails.VariabilityFev1 = -1;
            }

            var firstSortedtrialsFvc = trials.OrderByDescending(fvcAcceptabilityStatus)
                                             .ThenByDescending(t => t.Parameters.Find(p => p.Code == ParameterCode.FVC).MeasuredValue)
                                             .ToList();

            //FVC             
            double fvcMax = firstSortedtrialsFvc[0].Parameters.Find(p => p.Code == ParameterCode.FVC).MeasuredValue;
            double fvcMin = firstSortedtrialsFvc[1].Parameters.Find(p => p.Code == ParameterCode.FVC).MeasuredValue;

            resultFvc = fvcMax - fvcMin;
            session.SpirometryDetails.VariabilityFvc = Math.Round(resultFvc, 2);

            // FVC follows the same rule: a zero second value sets both FVC outputs to -1.
            if (fvcMin != 0)
            {
                session.SpirometryDetails.VariabilityFvcPerc = Math.Round(((fvcMax - fvcMin) / fvcMin) * 100, 2);
            }
            else
            {
                session.SpirometryDetails.VariabilityFvc = -1;
                session.SpirometryDetails.VariabilityFvcPerc = -1;
            }

            return session;
        }
    }
}
