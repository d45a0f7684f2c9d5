/*
 * Computes bronchial-challenge results from a session's undeleted spirometry trials. The public
 * PC20 and PD20 getters first check the session type and that the trials can support the
 * calculation, then interpolate on the natural log of concentration or dosage to find the value at
 * a 20 % FEV1 fall. The two doses come from the two most recent challenge trials. The FEV1 fall is
 * always measured against the pre-test FEV1, or against the zero-dose challenge FEV1 when that is
 * higher. Helpers return the signed fall, tell whether a post trial exists, and compare PC20 and
 * PD20 with alert limits.
 */
namespace BradeRio.Extension
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class SessionExtensions
    {
        /// <summary>
        /// Target fall in percent, passed as fev1Fall, so the interpolation solves for the dose
        /// that would give a 20 % drop.
        /// </summary>
        private const double _20Fev1FallTestValue = 20;

        /// <summary>
        /// Alert limits used by IsProvocationValuesUnderLimit; both comparisons include the limit
        /// itself.
        /// </summary>
        private const float Pc20MinimumValueForAlert = 1;
        private const float Pd20MinimumValueForAlert = (float)0.13;

        public static double? GetPc20Value(this Session session)
        {
            if (!IsSpirometrySession(session))
            {
                return null;
            }
            if (!IsValidSessionForPc20(session))
            {
                return null;
            }

            return GetPc20ValueFromTrials(session.GetUndeletedTrials<TrialSpiro>(), _20Fev1FallTestValue);
        }

        public static double? GetPd20Value(this Session session)
        {
            if (!IsSpirometrySession(session))
            {
                return null;
            }
            // PD20 uses the same validity rules as PC20; these rules count trials with a positive
            // dosage.
            if (!IsValidSessionForPc20(session))
            {
                return null;
            }

            return GetPd20ValueFromTrials(session.GetUndeletedTrials<TrialSpiro>(), _20Fev1FallTestValue);
        }

        /// <summary>
        /// Gives the fall from GetFev1Fall with a sign: negative for a fall and positive for a
        /// rise. Example: pre 3.0 L, no step-1 value, actual 2.4 L gives (3.0-2.4)/3.0*100 = 20;
        /// the baseline 3.0 is above 2.4, so the result is -20. With actual 3.3 L the fall is -10
        /// and Math.Abs returns 10.
        /// </summary>
        public static double GetFev1FallSignedValue(this double preFev1, double? step1Fev1, double actualFev1)
        {
            double fev1FallAbsoluteValue = GetFev1Fall(preFev1, step1Fev1, actualFev1);
            
            // Uses the same baseline rule as GetFev1Fall, so the sign and the size of the result
            // refer to the same reference value.
            double baseLine = (step1Fev1 is null || step1Fev1 < preFev1) ? preFev1 : (double) step1Fev1;
            
            if (baseLine > actualFev1) 
            {
                return -fev1FallAbsoluteValue;
            }
            return Math.Abs(fev1FallAbsoluteValue);
        }

        /// <summary>
        /// True only when the session is a bronchial challenge for FVC and at least one undeleted
        /// FVC trial is marked Post; every other session returns false.
        /// </summary>
        public static bool IsBronchoChallengeSessionComplete(this SessionSpiro session)
        {
            if (session.IsBronchoChall(TrialTypeCode.FVC))
            {
                return session.GetUndeletedFVCTrials().Any(t => (t.PrePostTrial == PrePostTrialCode.Post));
            }

            return false;
        }

        public static bool IsProvocationValuesUnderLimit(double pc20, double pd20)
        {
            // True if either value is at or below its limit; for example, pd20 = 0.13 alone is
            // enough.
            return pd20 <= Pd20MinimumValueForAlert || pc20 <= Pc20MinimumValueForAlert;
        }

        private static bool IsSpirometrySession(Session session)
        {
            return session.SessionType == SessionType.Spirometry;
        }

        /// <summary>
        /// Percentage drop from the baseline; a positive result means FEV1 went down. The baseline
        /// is preFev1 unless step1Fev1 is present and not lower than it. Example: pre 3.0, step1
        /// 3.2, actual 2.56 gives (3.2-2.56)/3.2*100 = 20. A baseline of 0 yields infinity or NaN,
        /// because double division does not throw.
        /// </summary>
        private static double GetFev1Fall(double preFev1, double? step1Fev1, double actualFev1)
        {
            return (step1Fev1 is null || step1Fev1 < preFev1) ? ((preFev1 - actualFev1) / (preFev1) * 100) : ((Convert.ToDouble(step1Fev1) - actualFev1) / Convert.ToDouble(step1Fev1) * 100);
        }

        private static double GetPc20ValueFromTrials(IReadOnlyCollection<TrialSpiro> trials, double fev1Fall)
        {
            // The Pre trial with the lowest BestOrder supplies the baseline. First cannot fail
            // here because IsValidSessionForPc20 requires a Pre trial, but Single throws unless
            // the trial has exactly one FEV1 parameter.
            double preFev1 = trials
                                .Where(t => t.PrePostTrial == PrePostTrialCode.Pre).OrderBy(t => t.BestOrder)
                                .Select(t => t.Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue)
                                .First();
            // FirstOrDefault yields 0.0 when no zero-dose challenge trial exists. Because this is
            // a non-null double, GetFev1Fall then sees 0 < preFev1 and falls back to the pre
            // baseline for any positive preFev1.
            double step1Fev1 = trials
                                    .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH && t.BcAgentDosage == 0)
                                    .Select(t => t.Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue)
                                    .FirstOrDefault();
            // Newest first: index 0 is treated as the higher concentration and index 1 as the one
            // before it. The validity check guarantees at least two entries.
            var breathChallengeTests = trials
                                            .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH)
                                            .OrderByDescending(t => t.DateAndTime)
                                            .ToList();

            double actualFev1 = breathChallengeTests[0].Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue;
            double moreConcentratedFev1Fall = GetFev1Fall(preFev1, step1Fev1, actualFev1);
            // Only the higher-dose fall is made non-negative; the lower-dose fall keeps its sign.
            moreConcentratedFev1Fall = Math.Abs(moreConcentratedFev1Fall);
            // A missing concentration becomes 0, and Math.Log(0) is negative infinity.
            double moreConcentratedDose = breathChallengeTests[0].BcAgentConcentration ?? 0;

            actualFev1 = breathChallengeTests[1].Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue;
            double lessConcentratedFev1Fall = GetFev1Fall(preFev1, step1Fev1, actualFev1);
            double lessConcentratedDose = breathChallengeTests[1].BcAgentConcentration ?? 0;

            // ln PC20 = ln C1 + (ln C2 - ln C1) * (20 - R1) / (R2 - R1), where C1 and R1 are the
            // lower dose and its fall, and C2 and R2 are the higher ones. Example: C1 = 2, R1 =
            // 10, C2 = 8, R2 = 30 gives ln2 + ln4 * 0.5 = ln4, so PC20 is about 4.
            var denominator = Math.Log(lessConcentratedDose) + ((Math.Log(moreConcentratedDose) - Math.Log(lessConcentratedDose)) * (fev1Fall - lessConcentratedFev1Fall) / (moreConcentratedFev1Fall - lessConcentratedFev1Fall));
            // Raising 2.718282 to this power approximates Math.Exp, turning the log-dose back into
            // a dose.
            var pc20 = Math.Pow(2.718282, denominator);

            return pc20;
        }

        /// <summary>
        /// Same steps as GetPc20ValueFromTrials, but interpolates on BcAgentDosage instead of
        /// BcAgentConcentration.
        /// </summary>
        private static double GetPd20ValueFromTrials(IReadOnlyCollection<TrialSpiro> trials, double fev1Fall)
        {
            double preFev1 = trials
                                .Where(t => t.PrePostTrial == PrePostTrialCode.Pre).OrderBy(t => t.BestOrder)
                                .Select(t => t.Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue)
                                .First();
            double step1Fev1 = trials
                                    .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH && t.BcAgentDosage == 0)
                                    .Select(t => t.Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue)
                                    .FirstOrDefault();
            var breathChallengeTests = trials
                                            .Where(t => t.PrePostTrial == PrePostTrialCode.BRCH)
                                            .OrderByDescending(t => t.DateAndTime)
                                            .ToList();

            double actualFev1 = breathChallengeTests[0].Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue;
            double moreConcentratedFev1Fall = GetFev1Fall(preFev1, step1Fev1, actualFev1);
            moreConcentratedFev1Fall = Math.Abs(moreConcentratedFev1Fall);
            // A missing dosage becomes 0, which makes the log negative infinity.
            double moreConcentratedDose = breathChallengeTests[0].BcAgentDosage ?? 0;

            actualFev1 = breathChallengeTests[1].Parameters.Single(p => p.Code == ParameterCode.FEV1).MeasuredValue;
            double lessConcentratedFev1Fall = GetFev1Fall(preFev1, step1Fev1, actualFev1);
            double lessConcentratedDose = breathChallengeTests[1].BcAgentDosage ?? 0;

            var denominator = Math.Log(lessConcentratedDose) + ((Math.Log(moreConcentratedDose) - Math.Log(lessConcentratedDose)) * (fev1Fall - lessConcentratedFev1Fall) / (moreConcentratedFev1Fall - lessConcentratedFev1Fall));
            var pd20 = Math.Pow(2.718282, denominator);

            return pd20;
        }

        /// <summary>
        /// Requires at least one undeleted trial, a Pre trial, a challenge trial, and at least two
        /// challenge trials with a positive dosage. The last rule is what makes indexes 0 and 1
        /// safe in the interpolation methods.
        /// </summary>
        private static bool IsValidSessionForPc20(Session session)
        {
            var trials = session.GetUndeletedTrials<TrialSpiro>();
            if (trials.Count == 0)
            {
                return false;
            }
            if (trials.All(t => t.PrePostTrial != PrePostTrialCode.Pre))
            {
                return false;
            }
            if (trials.All(t => t.PrePostTrial != PrePostTrialCode.BRCH))
            {
                return false;
            }
            // A null dosage compares false with > 0, so trials without a dosage do not count
            // toward the two required.
            if (trials.Count(t => t.PrePostTrial == PrePostTrialCode.BRCH && t.BcAgentDosage > 0) <= 1)
            {
                return false;
            }

            return true;
        }
    }
}
