/*
 * Produces the post-bronchodilator result of a spirometry session. It first classifies the
 * bronchodilator response, then takes one of two routes. For ATS 2021 it hands the best post
 * values to the z-score interpretation. For other standards it derives percent-of-predicted
 * figures, reruns the pre interpretation and combines it with the response into
 * InterpretationPostBd. Both response methods compare best pre and best post FEV1 and FVC: for ATS
 * 2019 and 2021 the gain is measured against the predicted value, and otherwise against the pre
 * value. The pre interpretation clears the session warnings, so the post discordance warnings can
 * only be added after it has run.
 */
using BradeRio;

namespace VeldaTia.Spirometry.Extensions
{
    public static class PostInterpretation
    {
        /// <summary>
        /// Writes BronchoDilatationAnalysis and InterpretationPostBd on the given session and
        /// returns that same session. For ATS 2021 InterpretationPre is left as it was; for every
        /// other standard it is recomputed with the ATS 2019 rules.
        /// </summary>
        public static SessionSpiro GetPostInterpretation(this SessionSpiro session, AtsStandard atsStandard)
        {
            switch (atsStandard)
            {
                // Get BD analysis for Gendron and ATS 2021
                case AtsStandard.ATS_2019 or AtsStandard.ATS_2021:
                    // ATS 2019 and ATS 2021 measure the gain against predicted FEV1 and FVC rather
                    // than against the pre values.
                    session.SpirometryDetails.BronchoDilatationAnalysis = session.Ats2019And2021BronchodilatationAnalysis();
                    break;
                // Get BD analysis for the other standards
                default:
                    session.SpirometryDetails.BronchoDilatationAnalysis = GetBronchoDilatationResult(session);
                    break;
            }

            // Get interpretation for ATS 2021
            if (atsStandard == AtsStandard.ATS_2021)
            {
                // The cast holds because GetAts2021PreInterpretation returns the session it was
                // given. With isPre false it fills InterpretationPostBd from the post z-scores, so
                // none of the percent rules or discordance warnings below apply.
                return (SessionSpiro)session.GetAts2021PreInterpretation(session.SpirometryDetails.BestPostValues, false);
            }

            bool mustInterpretPre, mustInterpretPost;
            mustInterpretPre = mustInterpretPost = false;

            double preCalcFev1 = 0, postCalcFev1 = 0, postCalcFvc = 0, postFef2575P = 0;

            Interpretation postAutomaticInterpretation;

            // FEV1
            double preFev1 = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double postFev1 = session.GetBestPostSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double fev1_Theo = session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L);

            // CVF
            double preCvf = session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            double postCvf = session.GetBestPostSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);

            // CV
            double preVc = session.GetBestSessionParameter(ParameterCode.VC, MeasureUnitCode.L);
            double postVc = session.GetBestPostSessionParameter(ParameterCode.VC, MeasureUnitCode.L);
            double cvf_Theo = session.GetPredictedParameter(ParameterCode.FVC, MeasureUnitCode.L);

            // Variables pour FEF 25-75%
            double preFef2575 = session.GetBestSessionParameter(ParameterCode.FEF2575, MeasureUnitCode.L);
            double postFef2575 = session.GetBestPostSessionParameter(ParameterCode.FEF2575, MeasureUnitCode.L);
            double fef2575_Theo = session.GetPredictedParameter(ParameterCode.FEF2575, MeasureUnitCode.L);

            // CVF A RETENIR POUR LES INTERPRETATIONS
            double preBestCvf, postBestCvf;
            // The larger of FVC and VC is kept as the reference volume, separately for pre and
            // post; on a tie FVC is taken, which is the same number.
            preBestCvf = postBestCvf = 0;

            //Selection de la meilleure CVF ou CV pour l'interprétation
            if (preCvf >= preVc)
            {
                preBestCvf = preCvf;
            }
            else
            {
                preBestCvf = preVc;
            }
            if (postCvf >= postVc)
            {
                postBestCvf = postCvf;
            }
            else
            {
                postBestCvf = postVc;
            }

            // Calcul du CVF POST
            postCalcFvc = postBestCvf / cvf_Theo * 100;

            // Calcul du VEMS PRE
            preCalcFev1 = preFev1 / fev1_Theo * 100;

            // Calcul du VEMS POST
            postCalcFev1 = postFev1 / fev1_Theo * 100;

            // Troncature et arrondi des valeurs
            postCalcFvc = Utils.TruncateAndRound(postCalcFvc, 1);
            // Percentages are rounded to one decimal, e.g. post FEV1 2.1 L against 3.0 L predicted
            // gives 70.0; pre and post FEV1 share the same predicted value.
            preCalcFev1 = Utils.TruncateAndRound(preCalcFev1, 1);
            postCalcFev1 = Utils.TruncateAndRound(postCalcFev1, 1);

            // FEF 25-75% POST
            if (postFef2575 > 0 && fef2575_Theo > 0)
            {
                // Left at 0 when the post FEF 25-75 or its predicted value is non-positive, which
                // also avoids dividing by zero.
                postFef2575P = postFef2575 / fef2575_Theo * 100;
            }

            // Get PRE interpretation
            session = (SessionSpiro)session.GetPreInterpretation(AtsStandard.ATS_2019);

            // Get PRE interpretation
            Interpretation interpretationPre = session.SpirometryDetails.InterpretationPre;

            // Critères pour interpréter le POST avec plus de précision
            if (interpretationPre >= Interpretation.ObstructionAndPossibleRestrictionMild && interpretationPre <= Interpretation.ObstructionAndPossibleRestrictionVerySevere)
            {
                // Pre results in the mixed obstruction-and-restriction range set both flags.
                mustInterpretPre = mustInterpretPost = true;
            }
            // These range checks rely on the declared order of Interpretation values. Each check
            // may overwrite flags set by an earlier one, so a value matching several ranges keeps
            // the flags of the last match.
            if (interpretationPre <= Interpretation.VerySevereObstruction)
            {
                mustInterpretPre = true;
                mustInterpretPost = false;
            }
            if (interpretationPre <= Interpretation.VerySevereRestriction)
            {
                mustInterpretPre = false;
                mustInterpretPost = true;
            }
            // A normal pre result clears both flags, whatever the earlier checks set.
            if (interpretationPre == Interpretation.NormalSpirometry)
            {
                mustInterpretPre = mustInterpretPost = false;
            }


            // Interprétation
            if (mustInterpretPre == false && session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.NoSignificant) // PAS DE BD
            {
                // Reached only when mustInterpretPre is false and the bronchodilator gave no
                // significant change.
                if (mustInterpretPost)
                {
                    // Only a post volume larger than the pre one reclassifies the result from the
                    // post FVC percentage; otherwise the pre result is kept unchanged.
                    if (postBestCvf > preBestCvf)
                    {
                        if (postCalcFvc < 80)
                        {
                            // E.g. 3.0 L post against 4.0 L predicted gives 75.0, under 80, so the
                            // restriction grade is taken from that percentage.
                            postAutomaticInterpretation = AutomaticInterpretation.GetRestrSeverityIndex(postCalcFvc);
                        }
                        else
                        {
                            postAutomaticInterpretation = Interpretation.NormalSpirometry;
                        }

                    }
                    else
                    {
                        postAutomaticInterpretation = interpretationPre;
                    }
                }
                else
                {
                    postAutomaticInterpretation = Interpretation.NormalSpirometry;
                }
            }
            else // avec BD
            {
                Interpretation postObstrSeverityIndex;
                // Used when the response was significant or mustInterpretPre is set; the grade
                // follows the post FEV1 percentage of predicted.
                postObstrSeverityIndex = AutomaticInterpretation.GetObstrSeverityIndex(postCalcFev1);
                if (mustInterpretPost)
                {
                    if (postBestCvf > preBestCvf)
                    {
                        if (postCalcFvc < 80)
                        {
                            // Adding 5 turns the obstruction grade into its mixed grade, the same
                            // offset GetPreInterpretation applies in its mixed case.
                            postAutomaticInterpretation = postObstrSeverityIndex + 5;
                        }
                        else
                        {
                            postAutomaticInterpretation = postObstrSeverityIndex;
                        }

                    }
                    else
                    {
                        // Without a post volume gain the restriction part stays, so the mixed
                        // grade is used.
                        postAutomaticInterpretation = postObstrSeverityIndex + 5;
                    }
                }
                else
                {
                    postAutomaticInterpretation = postObstrSeverityIndex;
                }
            }

            // Must come after GetPreInterpretation, which clears the warnings. The check receives
            // the raw pre FEF 25-75 value next to the post percentage; postFef2575P is 0 when it
            // could not be computed.
            session.AddWarnings(AutomaticInterpretation.DiscordanceAnalysisPost(session.Warnings, session.SpirometryDetails.BronchoDilatationAnalysis, postFef2575P, preFef2575, postCalcFev1, postFef2575));
            // Set POST interpretation
            session.SpirometryDetails.InterpretationPostBd = postAutomaticInterpretation;

            // Return result
            return session;
        }


        /// <summary>
        /// Significant when FEV1 or FVC gains more than 10 points of its predicted value. Then a
        /// post FEV1 at 80% of predicted or more gives Reversible and less gives NonReversible;
        /// otherwise the result is NoSignificant.
        /// </summary>
        public static BronchoDilatationResult Ats2019And2021BronchodilatationAnalysis(this SessionSpiro session)
        {
            BronchoDilatationResult result = BronchoDilatationResult.NoSignificant;
            double preFev1 = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double postFev1 = session.GetBestPostSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double fev1Theo = session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L);

            double preFvc = session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            double postFvc = session.GetBestPostSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            double fvcTheo = session.GetPredictedParameter(ParameterCode.FVC, MeasureUnitCode.L);

            // E.g. pre FEV1 2.0 L, post 2.5 L and predicted 4.0 L give 0.5 × 100 / 4.0 = 12.5,
            // above 10. Post FEV1 is then 62.5% of predicted, so the result is NonReversible.
            double absDeltaFev1 = (postFev1 - preFev1) * 100 / fev1Theo;
            double absDeltaFvc = (postFvc - preFvc) * 100 / fvcTheo;

            absDeltaFev1 = Utils.TruncateAndRound(absDeltaFev1, 2);
            absDeltaFvc = Utils.TruncateAndRound(absDeltaFvc, 2);
            // The test is strict, so a gain of exactly 10.00 after rounding is not significant.
            if (absDeltaFev1 > 10 || absDeltaFvc > 10)
            {
                result = postFev1 / fev1Theo * 100 >= 80 ? BronchoDilatationResult.Reversible : BronchoDilatationResult.NonReversible;
            }
            return result;
        }
        /// <summary>
        /// Measures the response against the pre values: FEV1 or FVC must gain both more than 0.2 L
        /// and more than 12% of its own pre value.
        /// </summary>
        private static BronchoDilatationResult GetBronchoDilatationResult(this SessionSpiro session)
        {
            // FEV1
            double preFev1 = 0;
            double postFev1 = 0;
            double fev1Dif = 0;
            double cvfDif = 0;
            double fev1Theo = 0;

            preFev1 = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            postFev1 = session.GetBestPostSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            fev1Theo = session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L);

            // CVF
            double preCvf = 0;
            double postCvf = 0;
            preCvf = session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            postCvf = session.GetBestPostSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);

            // The percentages are rounded to two decimals, while the 0.2 L test uses the unrounded
            // differences.
            fev1Dif = 100 * ((postFev1 - preFev1) / preFev1);
            cvfDif = 100 * ((postCvf - preCvf) / preCvf);

            fev1Dif = Utils.TruncateAndRound(fev1Dif, 2);
            cvfDif = Utils.TruncateAndRound(cvfDif, 2);

            // Gain de plus de 200 ml et de plus de 12% sur le VEMS ou la CVF
            if (((postFev1 - preFev1) > 0.2 && fev1Dif > 12) || ((postCvf - preCvf) > 0.2 && cvfDif > 12))
            {
                // E.g. pre FEV1 2.0 L and post 2.3 L give +0.3 L and 15%, which is significant;
                // with 3.0 L predicted, 2.3 / 3.0 is 76.7%, so the result is NonReversible.
                if (postFev1 / fev1Theo * 100 >= 80)
                {
                    return BronchoDilatationResult.Reversible;
                }
                else
                {
                    return BronchoDilatationResult.NonReversible;
                }
            }
            else // db = 0
            {
                return BronchoDilatationResult.NoSignificant;
            }
        }

    }
}
