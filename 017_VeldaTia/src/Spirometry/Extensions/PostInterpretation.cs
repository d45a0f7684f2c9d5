using BradeRio;

namespace VeldaTia.Spirometry.Extensions
{
    public static class PostInterpretation
    {
        public static SessionSpiro GetPostInterpretation(this SessionSpiro session, AtsStandard atsStandard)
        {
            switch (atsStandard)
            {
                // Get BD analysis for Gendron and ATS 2021
                case AtsStandard.ATS_2019 or AtsStandard.ATS_2021:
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
                return (SessionSpiro)session.GetAts2021PreInterpretation(session.SpirometryDetails.BestPostValues, false);
            }

            bool mustInterpretPre, mustInterpretPost;
            mustInterpretPre = mustInterpretPost = false;

            double preCalcEvf1 = 0, postCalcEvf1 = 0, postCalcFvc = 0, postFef2575P = 0;

            Interpretation postAutomaticInterpretation;

            // EVF1
            double preEvf1 = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double postEvf1 = session.GetBestPostSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double evf1_Theo = session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L);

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
            preCalcEvf1 = preEvf1 / evf1_Theo * 100;

            // Calcul du VEMS POST
            postCalcEvf1 = postEvf1 / evf1_Theo * 100;

            // Troncature et arrondi des valeurs
            postCalcFvc = Utils.TruncateAndRound(postCalcFvc, 1);
            preCalcEvf1 = Utils.TruncateAndRound(preCalcEvf1, 1);
            postCalcEvf1 = Utils.TruncateAndRound(postCalcEvf1, 1);

            // FEF 25-75% POST
            if (postFef2575 > 0 && fef2575_Theo > 0)
            {
                postFef2575P = postFef2575 / fef2575_Theo * 100;
            }

            // Get PRE interpretation
            session = (SessionSpiro)session.GetPreInterpretation(AtsStandard.ATS_2019);

            // Get PRE interpretation
            Interpretation interpretationPre = session.SpirometryDetails.InterpretationPre;

            // Critères pour interpréter le POST avec plus de précision
            if (interpretationPre >= Interpretation.ObstructionAndPossibleRestrictionMild && interpretationPre <= Interpretation.ObstructionAndPossibleRestrictionVerySevere)
            {
                mustInterpretPre = mustInterpretPost = true;
            }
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
            if (interpretationPre == Interpretation.NormalSpirometry)
            {
                mustInterpretPre = mustInterpretPost = false;
            }


            // Interprétation
            if (mustInterpretPre == false && session.SpirometryDetails.BronchoDilatationAnalysis == BronchoDilatationResult.NoSignificant) // PAS DE BD
            {
                if (mustInterpretPost)
                {
                    if (postBestCvf > preBestCvf)
                    {
                        if (postCalcFvc < 80)
                        {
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
                postObstrSeverityIndex = AutomaticInterpretation.GetObstrSeverityIndex(postCalcEvf1);
                if (mustInterpretPost)
                {
                    if (postBestCvf > preBestCvf)
                    {
                        if (postCalcFvc < 80)
                        {
                            postAutomaticInterpretation = postObstrSeverityIndex + 5;
                        }
                        else
                        {
                            postAutomaticInterpretation = postObstrSeverityIndex;
                        }

                    }
                    else
                    {
                        postAutomaticInterpretation = postObstrSeverityIndex + 5;
                    }
                }
                else
                {
                    postAutomaticInterpretation = postObstrSeverityIndex;
                }
            }

            session.AddWarnings(AutomaticInterpretation.DiscordanceAnalysisPost(session.Warnings, session.SpirometryDetails.BronchoDilatationAnalysis, postFef2575P, preFef2575, postCalcEvf1, postFef2575));
            // Set POST interpretation
            session.SpirometryDetails.InterpretationPostBd = postAutomaticInterpretation;

            // Return result
            return session;
        }


        public static BronchoDilatationResult Ats2019And2021BronchodilatationAnalysis(this SessionSpiro session)
        {
            BronchoDilatationResult result = BronchoDilatationResult.NoSignificant;
            double preFev1 = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double postFev1 = session.GetBestPostSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            double evf1Theo = session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L);

            double preFvc = session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            double postFvc = session.GetBestPostSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            double fvcTheo = session.GetPredictedParameter(ParameterCode.FVC, MeasureUnitCode.L);

            double absDeltaFev1 = (postFev1 - preFev1) * 100 / evf1Theo;
            double absDeltaFvc = (postFvc - preFvc) * 100 / fvcTheo;

            absDeltaFev1 = Utils.TruncateAndRound(absDeltaFev1, 2);
            absDeltaFvc = Utils.TruncateAndRound(absDeltaFvc, 2);
            if (absDeltaFev1 > 10 || absDeltaFvc > 10)
            {
                result = postFev1 / evf1Theo * 100 >= 80 ? BronchoDilatationResult.Reversible : BronchoDilatationResult.NonReversible;
            }
            return result;
        }
        private static BronchoDilatationResult GetBronchoDilatationResult(this SessionSpiro session)
        {
            // EVF1
            double preEvf1 = 0;
            double postEvf1 = 0;
            double evf1Dif = 0;
            double cvfDif = 0;
            double evf1Theo = 0;

            preEvf1 = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            postEvf1 = session.GetBestPostSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L);
            evf1Theo = session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L);

            // CVF
            double preCvf = 0;
            double postCvf = 0;
            preCvf = session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);
            postCvf = session.GetBestPostSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);

            evf1Dif = 100 * ((postEvf1 - preEvf1) / preEvf1);
            cvfDif = 100 * ((postCvf - preCvf) / preCvf);

            evf1Dif = Utils.TruncateAndRound(evf1Dif, 2);
            cvfDif = Utils.TruncateAndRound(cvfDif, 2);

            // Gain de plus de 200 ml et de plus de 12% sur le VEMS ou la CVF
            if (((postEvf1 - preEvf1) > 0.2 && evf1Dif > 12) || ((postCvf - preCvf) > 0.2 && cvfDif > 12))
            {
                if (postEvf1 / evf1Theo * 100 >= 80)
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
