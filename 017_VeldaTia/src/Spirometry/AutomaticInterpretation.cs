/*
 * Turns spirometry values into graded interpretation categories and discordance warnings. SevIndex
 * maps a value onto one of three severity scales as a digit character, and the discordance checks
 * compare those characters. DiscordanceAnalysisPRE produces the pre-test warnings.
 * DiscordanceAnalysisPost reads those warnings together with a bronchodilation result, like the
 * one GetBronchoDilatationResult computes from a session's best pre and post values, and with the
 * pre and post FEF25-75 values. The obstruction and restriction mappers turn a
 * percent-of-predicted value into a category band.
 */
using System.Collections.Generic;
using BradeRio;
using VeldaTia.Spirometry.Extensions;

namespace VeldaTia.Spirometry
{
    public static class AutomaticInterpretation
    {
        /// <summary>
        /// Returns an empty list when either FEF25-75 value is zero, which also keeps the percent
        /// change from dividing by zero. The change is relative to pre: pre 2.0 and post 2.5 give
        /// 25, and 20 is the threshold both branches test.
        /// </summary>
        internal static List<Warning> DiscordanceAnalysisPost(List<Warning> PREwarnings, BronchoDilatationResult retBDResult, double dFEF2575postPercPred,
            double FEF2575pre, double FEV1postPercPred, double FEF2575post)
        {
            List<Warning> warningsResult = new List<Warning>();
            int lowPreFef2575WarningFound = 0;

            if ( (FEF2575pre == 0) || (FEF2575post == 0))
            {
                return warningsResult;
            }

            double deltaFEF2575 = (((FEF2575post - FEF2575pre) / FEF2575pre) * 100);
            deltaFEF2575 = Utils.TruncateAndRound(deltaFEF2575, 2);

            // Only the first element is examined, because both paths break, so the flag is set
            // only when PREwarnings starts with LowPreFEV2575. PREwarnings must be non-null here.
            foreach (Warning w in PREwarnings)
            {
                if (Warning.LowPreFEV2575 != w)
                {
                    break;
                }

                lowPreFef2575WarningFound = 1;
                break;
            }

            // With the flag set, a significant bronchodilation response warns when FEF25-75 rose
            // by less than 20 percent, and no significant response warns when it rose by 20 or
            // more.
            if (lowPreFef2575WarningFound == 1)
            {
                if (retBDResult != BronchoDilatationResult.NoSignificant)
                {
                    if (deltaFEF2575 < 20)
                    {
                        warningsResult.Add(Warning.HighChgFEV2575prePost);
                    }
                }
                else if (deltaFEF2575 >= 20)
                {
                    warningsResult.Add(Warning.HighChgFEV2575prePost);
                }
            }
            else
            {
                // Without the flag, the post FEV1 band on scale '1' is compared with the post
                // FEF25-75 band on scale '2', the same comparison as in the pre analysis.
                if (SevIndex(FEV1postPercPred, '1') < SevIndex(dFEF2575postPercPred, '2'))
                {
                    warningsResult.Add(Warning.LowPostFEV2575);
                }

                if ((retBDResult == BronchoDilatationResult.NoSignificant) && (deltaFEF2575 >= 20))
                {
                    warningsResult.Add(Warning.HighChgFEV2575prePost);
                }
            }

            return warningsResult;
        }

        /// <summary>
        /// Returns null rather than an empty list when the FEF25-75 value is exactly zero. A
        /// warning fires when the FEV1 character sorts below the other index: FEV1 80 and FEF25-75
        /// 50 give '1' and '2', so LowPreFEV2575 is added.
        /// </summary>
        internal static List<Warning> DiscordanceAnalysisPRE(double dFEV1percPred, double dFEF2575percPred, double dTiffeneau)
        {
            if (dFEF2575percPred == 0)
            {
                return null;
            }

            char FEV1sevIndex = '0';
            char FEF2575sevIndex = '0';
            char TiffeneauSevIndex = '0';

            char sevIndex = SevIndex(dFEV1percPred, '1');
            FEV1sevIndex = sevIndex;

            sevIndex = SevIndex(dFEF2575percPred, '2');
            FEF2575sevIndex = sevIndex;

            sevIndex = SevIndex(dTiffeneau, '3');
            TiffeneauSevIndex = sevIndex;

            List<Warning> warningsResult = new List<Warning>();

            if (FEV1sevIndex < FEF2575sevIndex)
            {
                warningsResult.Add(Warning.LowPreFEV2575);
            }
            if (FEV1sevIndex < TiffeneauSevIndex)
            {
                warningsResult.Add(Warning.LowFEV1perc);
            }

            return warningsResult;
        }

        /// <summary>
        /// Bands include their lower bound, e.g. 60 is Moderate and 59.9 is ModeratelySevere. Every
        /// real value falls in some band, so NotAvailable is reached only for NaN.
        /// </summary>
        internal static Interpretation GetObstrSeverityIndex(double p_FEV1percPred)
        {
            if (p_FEV1percPred >= 70)
            {
                return Interpretation.MildObstruction;
            }
            else if (p_FEV1percPred >= 60 && p_FEV1percPred < 70)
            {
                return Interpretation.ModerateObstruction;
            }
            else if (p_FEV1percPred >= 50 && p_FEV1percPred < 60)
            {
                return Interpretation.ModeratelySevereObstruction;
            }
            else if (p_FEV1percPred >= 35 && p_FEV1percPred < 50)
            {
                return Interpretation.SevereObstruction;
            }
            else if (p_FEV1percPred < 35)
            {
                return Interpretation.VerySevereObstruction;
            }
            else
            {
                return Interpretation.NotAvailable;
            }
        }

        /// <summary>
        /// Uses the same bands as the obstruction mapping, but values of 80 and above, and NaN,
        /// give NotAvailable.
        /// </summary>
        internal static Interpretation GetRestrSeverityIndex(double dFEV1percPred)
        {
            if (dFEV1percPred >= 70 && dFEV1percPred < 80)
            {
                return Interpretation.MildRestriction;
            }
            else if (dFEV1percPred >= 60 && dFEV1percPred < 70)
            {
                return Interpretation.ModerateRestriction;
            }
            else if (dFEV1percPred >= 50 && dFEV1percPred < 60)
            {
                return Interpretation.ModeratelySevereRestriction;
            }
            else if (dFEV1percPred >= 35 && dFEV1percPred < 50)
            {
                return Interpretation.SevereRestriction;
            }
            else if (dFEV1percPred < 35)
            {
                return Interpretation.VerySevereRestriction;
            }
            else
            {
                return Interpretation.NotAvailable;
            }
        }

        /// <summary>
        /// Later tests overwrite earlier ones, so the last threshold below the value wins: 55 gives
        /// '3' on scale '1' and '2' on scale '2'. Scale '1' runs from '1' to '5', scales '2' and
        /// '3' run from '0' to '5', and any other scale returns '0'. Callers compare these
        /// characters, whose codes follow digit order.
        /// </summary>
        private static char SevIndex(double pParam, char pType)
        {
            char sevIndex = '0';

            switch (pType)
            {
                case '1':
                    if ((pParam >= 70))
                        //No severity
                        sevIndex = '1';
                    if ((pParam < 70))
                        //Light
                        sevIndex = '2';
                    if ((pParam < 60))
                        //Medium
                        sevIndex = '3';
                    if ((pParam < 50))
                        //Heavy
                        sevIndex = '4';
                    if ((pParam < 35))
                        //Very heavy
                        sevIndex = '5';
                    break;
                case '2':
                    if ((pParam >= 66))
                        //No severity
                        sevIndex = '0';
                    if ((pParam < 66))
                        //Light
                        sevIndex = '1';
                    if ((pParam < 56))
                        //Medium
                        sevIndex = '2';
                    if ((pParam < 46))
                        //Heavy
                        sevIndex = '3';
                    if ((pParam < 36))
                        //Very heavy
                        sevIndex = '4';
                    if ((pParam < 25))
                        //Very, very heavy
                        sevIndex = '5';
                    break;
                case '3':
                    if (pParam >= 70)
                        //No severity
                        sevIndex = '0';
                    if (pParam < 70)
                        //Light
                        sevIndex = '1';
                    if (pParam < 60)
                        //Medium
                        sevIndex = '2';
                    if (pParam < 50)
                        //Heavy
                        sevIndex = '3';
                    if (pParam < 40)
                        //Very heavy
                        sevIndex = '4';
                    if (pParam < 30)
                        //Very, very heavy
                        sevIndex = '5';
                    break;
            }

            return sevIndex;
        }


        /// <summary>
        /// The result is significant when FEV1 or FVC rises by more than 0.2 L and by more than 12
        /// percent; it is then Reversible if post FEV1 reaches 80 percent of predicted FEV1.
        /// Example: pre 2.0, post 2.3 and predicted 2.8 give a 0.3 L rise, 15 percent and 82
        /// percent of predicted, so Reversible.
        /// </summary>
        internal static BronchoDilatationResult GetBronchoDilatationResult(SessionSpiro session)
        {
            double post = 0;
            double pre = 0;
            double fvcPost = 0;
            double fvcPre = 0;
            double deltaAbs = 0;
            double deltaAbsFvc = 0;
            double dPredicted = 0;

            pre = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            post = session.GetBestPostSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            dPredicted = session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L);

            fvcPre = session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            fvcPost = session.GetBestPostSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);

            deltaAbs = 100 * ((post - pre) / pre);
            deltaAbsFvc = 100 * ((fvcPost - fvcPre) / fvcPre);
            deltaAbs = Utils.TruncateAndRound(deltaAbs, 2);
            deltaAbsFvc = Utils.TruncateAndRound(deltaAbsFvc, 2);

            if (((post - pre) > 0.2 && deltaAbs > 12) || ((fvcPost - fvcPre) > 0.2 && deltaAbsFvc > 12))
            {
                if (post / dPredicted * 100 >= 80)
                {
                    return BronchoDilatationResult.Reversible;
                }
                else
                {
                    return BronchoDilatationResult.NonReversible;
                }
            }
            else
            {
                return BronchoDilatationResult.NoSignificant;
            }
        }
    }
}
