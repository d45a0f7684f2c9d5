/*
 * Sets the pre-bronchodilator interpretation of a spirometry session by one of two rule sets. For
 * ATS 2021 the FEV1/FVC, FVC and FEV1 z-scores are graded against a lower limit of -1.645 and
 * fixed FEV1 bands; GetPostInterpretation reuses that method with the post values and isPre false.
 * Otherwise an FEV1/FVC ratio under 70 means obstruction graded by FEV1 percent of predicted, and
 * FVC under 80% means restriction, with a +5 offset giving mixed grades. Both paths return the
 * session they were given, which callers cast back to SessionSpiro.
 */
using System;
using System.Collections.Generic;
using BradeRio;

namespace VeldaTia.Spirometry.Extensions
{
    public static class PreInterpretation
    {
        /// <summary>
        /// Interprète la session PRE et renseigne son interprétation.
        /// </summary>
        public static Session GetPreInterpretation(this SessionSpiro session, AtsStandard atsStandard = AtsStandard.ATS_2019)
        {
            // Get interpretation for ATS 2021
            if (atsStandard == AtsStandard.ATS_2021)
            {
                // This path neither checks for missing values nor clears the warnings.
                return session.GetAts2021PreInterpretation(session.SpirometryDetails.BestAndPredictedValues);
            }

            // Initialistaion des variables locales
            double preCalcFev1Fvc = 0;
            double preCalcFvc = 0;
            double preCalcFev1 = 0;
            double preFef2575P = 0;

            int idxObstruction = 0;
            // FIN Initialisation

            // Valeurs indispensables à l'interprétation
            if (session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L) <= 0 ||
                session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L) <= 0 ||
                session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L) <= 0 ||
                session.GetPredictedParameter(ParameterCode.FVC, MeasureUnitCode.L) <= 0)
            {
                // Non-positive best or predicted FEV1 or FVC yields NotAvailable and leaves the
                // existing warnings untouched; the check also keeps the denominators below
                // positive.
                session.SpirometryDetails.InterpretationPre = Interpretation.NotAvailable;
                return session;
            }

            // CV
            double preVc = session.GetBestSessionParameter(ParameterCode.VC, MeasureUnitCode.L);

            // CVF
            double preCvf = session.GetBestSessionParameter(ParameterCode.FVC, MeasureUnitCode.L);

            // Cleared only once the inputs are valid, so every warning added from here on belongs
            // to this interpretation.
            session.Warnings.Clear();

            // CVF A RETENIR POUR LES INTERPRETATIONS
            double preBestCvf;
            // Same choice as on the post side; on a tie VC is taken, which is equal in value.
            if (preCvf > preVc)
            {
                preBestCvf = preCvf;
            }
            else
            {
                preBestCvf = preVc;
            }

            // RATIO VEMS/CVF
            preCalcFev1Fvc = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L) / preBestCvf * 100;

            // CVF PRE
            preCalcFvc = preBestCvf / session.GetPredictedParameter(ParameterCode.FVC, MeasureUnitCode.L) * 100;

            // VEMS PRE
            preCalcFev1 = session.GetBestSessionParameter(ParameterCode.FEV1, MeasureUnitCode.L) / session.GetPredictedParameter(ParameterCode.FEV1, MeasureUnitCode.L) * 100;

            // Troncature et arrondi des valeurs
            preCalcFev1Fvc = Utils.TruncateAndRound(preCalcFev1Fvc, 1);
            // E.g. FEV1 1.8 L with a best volume of 3.0 L gives a ratio of 60.0; with 4.0 L
            // predicted FVC the FVC percentage is 75.0.
            preCalcFvc = Utils.TruncateAndRound(preCalcFvc, 1);
            preCalcFev1 = Utils.TruncateAndRound(preCalcFev1, 1);

            // Calc FEF 25-75%
            if (session.GetBestSessionParameter(ParameterCode.FEF2575, MeasureUnitCode.L) > 0 &&
                session.GetPredictedParameter(ParameterCode.FEF2575, MeasureUnitCode.L) > 0)
            {
                // Stays 0 when FEF 25-75 or its prediction is non-positive, and the discordance
                // check then receives 0.
                preFef2575P = Convert.ToDouble(session.GetBestSessionParameter(ParameterCode.FEF2575, MeasureUnitCode.L)) /
                    Convert.ToDouble(session.GetPredictedParameter(ParameterCode.FEF2575, MeasureUnitCode.L)) * 100;
            }

            // Interprétation conventionnelle selon les valeurs théoriques
            if (preCalcFev1Fvc >= 70)
            {
                // A ratio of 70 or more excludes obstruction; an FVC under 80% is graded as
                // restriction by that percentage, with no discordance warnings.
                if (preCalcFvc < 80)
                {
                    session.SpirometryDetails.InterpretationPre = AutomaticInterpretation.GetRestrSeverityIndex(preCalcFvc);
                    return session;
                }
                else
                {
                    session.AddWarnings(AutomaticInterpretation.DiscordanceAnalysisPRE(preCalcFev1, preFef2575P, preCalcFev1Fvc));
                    session.SpirometryDetails.InterpretationPre = Interpretation.NormalSpirometry;
                    return session;
                }
            }
            else
            {
                // Kept as an int so that the mixed-grade offset can be added below.
                idxObstruction = (int)AutomaticInterpretation.GetObstrSeverityIndex(preCalcFev1);
                // A ratio under 55 keeps the pure obstruction grade even when FVC is under 80%.
                if (preCalcFev1Fvc >= 55 && preCalcFvc < 80)
                {
                    // With the example above (ratio 60.0, FVC 75.0) this branch applies, and the
                    // grade is shifted by 5 to its mixed form.
                    session.SpirometryDetails.InterpretationPre = (Interpretation)(idxObstruction + 5);
                    return session;
                }
                else
                {
                    // Discordance warnings are added only for indices below 10.
                    if (idxObstruction < 10)
                    {
                        session.AddWarnings(AutomaticInterpretation.DiscordanceAnalysisPRE(preCalcFev1, preFef2575P, preCalcFev1Fvc));
                    }
                    session.SpirometryDetails.InterpretationPre = (Interpretation)idxObstruction;
                    return session;
                }
            }
        }


        /// <summary>
        /// A ratio z-score below the limit selects an impairment level from the FEV1 z-score, and
        /// an FVC z-score below the limit adds the restriction variant. isPre decides whether
        /// InterpretationPre or InterpretationPostBd is written.
        /// </summary>
        public static Session GetAts2021PreInterpretation(this SessionSpiro session, List<ParameterSpiro> bestValues, bool isPre = true)
        {
            // Read from the list passed in, either the best pre values or the best post values
            // depending on the caller.
            double fev1FvcZScore = bestValues.Find(p => p.Code == ParameterCode.FEV1FVC).zScoreValue;
            double fvcZScore = bestValues.Find(p => p.Code == ParameterCode.FVC).zScoreValue;
            double fev1ZScore = bestValues.Find(p => p.Code == ParameterCode.FEV1).zScoreValue;
            // Comparisons against this limit are strict, so a z-score of exactly -1.645 counts as
            // within limits for the ratio and for FVC.
            const double LIMIT_90_PERCENT_Z_SCORE = -1.645;

            Interpretation interpretationResult;

            // VEMS/CVF < LIN
            if (fev1FvcZScore < LIMIT_90_PERCENT_Z_SCORE)
            {
                bool isFvcZScoreInfLimit90 = fvcZScore < LIMIT_90_PERCENT_Z_SCORE;

                // VEMS > -1,645
                if (fev1ZScore > LIMIT_90_PERCENT_Z_SCORE)
                {
                    // FEV1 bands run as follows: above -1.645 is possible obstruction, above -2.51
                    // mild, above -4.1 moderate, and anything lower severe.
                    interpretationResult = isFvcZScoreInfLimit90
                        ? Interpretation.PossibleObstructionAndPossibleRestriction
                        : Interpretation.PossibleObstruction;

                    if (isPre)
                        session.SpirometryDetails.InterpretationPre = interpretationResult;
                    else
                        session.SpirometryDetails.InterpretationPostBd = interpretationResult;

                    return session;
                }

                // -2,51 < VEMS <= -1,645
                if (fev1ZScore > -2.5100)
                {

                    interpretationResult = isFvcZScoreInfLimit90
                        ? Interpretation.MildLungFunctionImpairmentAndPossibleRestriction
                        : Interpretation.MildLungFunctionImpairment;

                    if (isPre)
                        session.SpirometryDetails.InterpretationPre = interpretationResult;
                    else
                        session.SpirometryDetails.InterpretationPostBd = interpretationResult;

                    return session;

                }

                // -4,1 < VEMS <= -2,51
                if (fev1ZScore > -4.100)
                {
                    // E.g. ratio z -2.0, FEV1 z -3.0 and FVC z -1.0 give
                    // ModerateLungFunctionImpairment.
                    interpretationResult = isFvcZScoreInfLimit90
                        ? Interpretation.ModerateLungFunctionImpairmentAndPossibleRestriction
                        : Interpretation.ModerateLungFunctionImpairment;

                    if (isPre)
                        session.SpirometryDetails.InterpretationPre = interpretationResult;
                    else
                        session.SpirometryDetails.InterpretationPostBd = interpretationResult;

                    return session;
                }

                // VEMS <= -4,1
                interpretationResult = isFvcZScoreInfLimit90 ? Interpretation.SevereLungFunctionImpairmentAndPossibleRestriction : Interpretation.SevereLungFunctionImpairment;

                if (isPre)
                    session.SpirometryDetails.InterpretationPre = interpretationResult;
                else
                    session.SpirometryDetails.InterpretationPostBd = interpretationResult;

                return session;
            }

            // VEMS/CVF normal et CVF < -1,645
            if (fvcZScore < LIMIT_90_PERCENT_Z_SCORE)
            {
                // Reached only when the ratio z-score is at or above the limit; a low FVC alone
                // gives PossibleRestriction.
                if (isPre)
                    session.SpirometryDetails.InterpretationPre = Interpretation.PossibleRestriction;
                else
                    session.SpirometryDetails.InterpretationPostBd = Interpretation.PossibleRestriction;

                return session;
            }

            // When neither the ratio nor FVC is below the limit the result is normal, whatever the
            // FEV1 z-score.
            if (isPre)
                session.SpirometryDetails.InterpretationPre = Interpretation.NormalSpirometry;
            else
                session.SpirometryDetails.InterpretationPostBd = Interpretation.NormalSpirometry;

            return session;
        }

    }
}
