/*
 * Chooses the best spirometry trials of a session and fills the session's pre and post best-value
 * lists from them. CalculateBestTrials checks any forced trials and passes each considered trial's
 * parameters into the best lists. It then clears their measured values, resets trial ranks and
 * hands each group (pre or post; VC, FVC or MVV) to SelectBest or SelectBest2019 by
 * quality-control grade version. Those call AssignBestOrder or AssignBestOrder2019 per group,
 * which set BestOrder, load the forced or top-ranked trial and, for FVC groups, replace FVC, FEV1
 * and FEV3 with maxima across trials. Helper methods then derive FEV1/VC and VEXT_P, both in the
 * best lists and on each FVC trial. The selection criteria and rank counter are static fields that
 * every CalculateBestTrials call overwrites before any ranking reads them.
 */
using BradeRio;

namespace VeldaTia.Spirometry.Extensions;

public static class BestTrialsExtension
{
    /// <summary>
    /// Copied from the interpretation configuration on each CalculateBestTrials call and read by
    /// both AssignBestOrder variants to decide which trials may be ranked and chosen. Being static,
    /// one value serves every session this class handles.
    /// </summary>
    private static BestSelectionCriteria BestSelectionCriteria;

    /// <summary>
    /// Running rank handed out while numbering a group. It is set to 0 before each group is ranked
    /// and incremented once per ranked trial, so ranks within a group run 0, 1, 2 and so on.
    /// </summary>
    private static int nextBestOrder;

    /// <summary>
    /// Throws ArgumentException when the forced configuration is null or a set forced trial is not
    /// in session.Trials. With IsResetAll, the membership checks and the per-group filters are
    /// skipped, so every trial feeds the best lists and every enabled trial loses its rank.
    /// Otherwise only considered groups are processed, and only groups marked to reset lose their
    /// BestOrder. That lets a trial left at BestOrder -1 by an earlier call stay forced.
    /// </summary>
    public static void CalculateBestTrials(this SessionSpiro session, VeldaTiaConfiguration interpretationConfiguration, ForcedBestTrialConfiguration forcedBestTrialConfiguration)
    {
        if (forcedBestTrialConfiguration == null)
        {
            throw new ArgumentException("Best trial configuration cannot be null.", nameof(forcedBestTrialConfiguration));
        }
        // Read once and reused below; SelectBest and SelectBest2019 still test each group's
        // IsXToBeConsidered on their own.
        var resetAll = forcedBestTrialConfiguration.IsResetAll();
        if (!resetAll)
        {
            // Each forced slot is checked only when it is set, through session.Trials.Contains, so
            // a forced trial must be an element of this session's list.
            if (forcedBestTrialConfiguration.IsFvcPreSet())
            {
                CheckTrialMembership(session, forcedBestTrialConfiguration.FvcPre, nameof(forcedBestTrialConfiguration.FvcPre));
            }
            if (forcedBestTrialConfiguration.IsFvcPostSet())
            {
                CheckTrialMembership(session, forcedBestTrialConfiguration.FvcPost, nameof(forcedBestTrialConfiguration.FvcPost));
            }
            if (forcedBestTrialConfiguration.IsVcPreSet())
            {
                CheckTrialMembership(session, forcedBestTrialConfiguration.VcPre, nameof(forcedBestTrialConfiguration.VcPre));
            }
            if (forcedBestTrialConfiguration.IsVcPostSet())
            {
                CheckTrialMembership(session, forcedBestTrialConfiguration.VcPost, nameof(forcedBestTrialConfiguration.VcPost));
            }
            if (forcedBestTrialConfiguration.IsMvvPreSet())
            {
                CheckTrialMembership(session, forcedBestTrialConfiguration.MvvPre, nameof(forcedBestTrialConfiguration.MvvPre));
            }
            if (forcedBestTrialConfiguration.IsMvvPostSet())
            {
                CheckTrialMembership(session, forcedBestTrialConfiguration.MvvPost, nameof(forcedBestTrialConfiguration.MvvPost));
            }
        }

        // Must be set before any AssignBestOrder call, which reads this static field instead of
        // taking the criteria as a parameter.
        BestSelectionCriteria = interpretationConfiguration.BestSelectionCriteria;
        // Disable disabled trials.
        session.Trials.ConvertAll(t => (TrialSpiro) t).FindAll(t => t.Disabled).ForEach(t => t.BestOrder = 1000);

        // Seeding pass over session.Trials: each trial of a considered group passes clones of its
        // parameters to the pre or post best list according to PrePostTrial. Trials of other
        // groups are skipped, and trials that are neither Pre nor Post add nothing. The measured
        // values added here are cleared by the next block before any selection runs.
        foreach (TrialSpiro trial in session.Trials)
        {
            if (!resetAll)
            {
                // Check if the type of the trial has to be considered in the best trial logic.
                if (trial.PrePostTrial == PrePostTrialCode.Pre &&
                    ((trial.TrialType == TrialTypeCode.FVC && !forcedBestTrialConfiguration.IsFvcPreToBeConsidered()) ||
                     (trial.TrialType == TrialTypeCode.VC && !forcedBestTrialConfiguration.IsVcPreToBeConsidered()) ||
                     (trial.TrialType == TrialTypeCode.MVV && !forcedBestTrialConfiguration.IsMvvPreToBeConsidered())))
                {
                    continue;
                }

                if (trial.PrePostTrial == PrePostTrialCode.Post &&
                    ((trial.TrialType == TrialTypeCode.FVC && !forcedBestTrialConfiguration.IsFvcPostToBeConsidered()) ||
                     (trial.TrialType == TrialTypeCode.VC && !forcedBestTrialConfiguration.IsVcPostToBeConsidered()) ||
                     (trial.TrialType == TrialTypeCode.MVV && !forcedBestTrialConfiguration.IsMvvPostToBeConsidered())))
                {
                    continue;
                }
            }

            if (trial.PrePostTrial == PrePostTrialCode.Pre)
            {
                session.LoadBestValues(trial);
            }
            else if (trial.PrePostTrial == PrePostTrialCode.Post)
            {
                session.LoadPostBestValues(trial);
            }
        }

        // With resetAll both best lists have every measured value set to 0. Otherwise only entries
        // whose ParameterType belongs to a considered group are cleared, so groups left out keep
        // their earlier best values.
        if (resetAll)
        {
            session.SpirometryDetails.BestAndPredictedValues.ForEach(p => p.MeasuredValue = 0);
            session.SpirometryDetails.BestPostValues.ForEach(p => p.MeasuredValue = 0);
        }
        else
        {
            if (forcedBestTrialConfiguration.IsFvcPreToBeConsidered())
            {
                session.SpirometryDetails.BestAndPredictedValues.Where(p => p.ParameterType == ParameterType.TestFvc).ForEach(p => p.MeasuredValue = 0);
            }

            if (forcedBestTrialConfiguration.IsVcPreToBeConsidered())
            {
                session.SpirometryDetails.BestAndPredictedValues.Where(p => p.ParameterType == ParameterType.TestVc).ForEach(p => p.MeasuredValue = 0);
            }

            if (forcedBestTrialConfiguration.IsMvvPreToBeConsidered())
            {
                session.SpirometryDetails.BestAndPredictedValues.Where(p => p.ParameterType == ParameterType.TestMvv).ForEach(p => p.MeasuredValue = 0);
            }

            if (forcedBestTrialConfiguration.IsFvcPostToBeConsidered())
            {
                session.SpirometryDetails.BestPostValues.Where(p => p.ParameterType == ParameterType.TestFvc).ForEach(p => p.MeasuredValue = 0);
            }

            if (forcedBestTrialConfiguration.IsVcPostToBeConsidered())
            {
                session.SpirometryDetails.BestPostValues.Where(p => p.ParameterType == ParameterType.TestVc).ForEach(p => p.MeasuredValue = 0);
            }

            if (forcedBestTrialConfiguration.IsMvvPostToBeConsidered())
            {
                session.SpirometryDetails.BestPostValues.Where(p => p.ParameterType == ParameterType.TestMvv).ForEach(p => p.MeasuredValue = 0);
            }
        }

        // Ranking uses this list, while the seeding loop above walked every trial in
        // session.Trials.
        var spirometryTrials = session.GetEnabledAndUndeletedTrials();
        if (resetAll)
        {
            // Setting BestOrder to 0 also clears any earlier forced mark of -1, so after resetAll
            // a trial is forced only by an id in the configuration.
            spirometryTrials.ForEach(t => t.BestOrder = 0);
        }
        else
        {
            // Reset unforced best trial ids
            if (forcedBestTrialConfiguration.IsFvcPreToReset())
            {
                // Resetting a group drops its -1 mark too. Groups not reset keep their ranks, and
                // AssignBestOrder treats a trial still at -1 as forced.
                spirometryTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Pre && t.TrialType == TrialTypeCode.FVC).ForEach(t => t.BestOrder = 0);
            }

            if (forcedBestTrialConfiguration.IsVcPreToReset())
            {
                spirometryTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Pre && t.TrialType == TrialTypeCode.VC).ForEach(t => t.BestOrder = 0);
            }

            if (forcedBestTrialConfiguration.IsMvvPreToReset())
            {
                spirometryTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Pre && t.TrialType == TrialTypeCode.MVV).ForEach(t => t.BestOrder = 0);
            }

            if (forcedBestTrialConfiguration.IsFvcPostToReset())
            {
                spirometryTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Post && t.TrialType == TrialTypeCode.FVC).ForEach(t => t.BestOrder = 0);
            }

            if (forcedBestTrialConfiguration.IsVcPostToReset())
            {
                spirometryTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Post && t.TrialType == TrialTypeCode.VC).ForEach(t => t.BestOrder = 0);
            }

            if (forcedBestTrialConfiguration.IsMvvPostToReset())
            {
                spirometryTrials.Where(t => t.PrePostTrial == PrePostTrialCode.Post && t.TrialType == TrialTypeCode.MVV).ForEach(t => t.BestOrder = 0);
            }
        }

        // ATS_2019 goes to SelectBest2019, which judges FVC-group acceptability by the separate
        // FVC and FEV1 flags. Any other version goes to SelectBest.
        if (interpretationConfiguration.QualityControlGradeVersion == QualityControlGradeVersion.ATS_2019)
        {
            SelectBest2019(session, spirometryTrials, forcedBestTrialConfiguration);
        }
        else
        {
            SelectBest(session, spirometryTrials, forcedBestTrialConfiguration);
        }
    }

    /// <summary>
    /// Throws ArgumentException naming the configuration property when List.Contains does not find
    /// the trial in session.Trials.
    /// </summary>
    private static void CheckTrialMembership(SessionSpiro session, TrialSpiro trial, string parameterName)
    {
        if (!session.Trials.Contains(trial))
        {
            throw new ArgumentException("Passed trial does not belong to the session.", parameterName);
        }
    }

    /// <summary>
    /// Handles groups in a fixed order: VC pre and post, then FVC, then MVV. Running VC first means
    /// the FEV1/VC step run for FVC groups reads a VC best value already chosen in this call. Pre
    /// FVC trials are ranked by FVC plus FEV1, while post FVC trials are ranked by FEV1 alone.
    /// </summary>
    private static void SelectBest(SessionSpiro session, List<TrialSpiro> spirometryTrials, ForcedBestTrialConfiguration forcedBestTrialConfiguration)
    {
        // VC selection.
        if (forcedBestTrialConfiguration.IsVcPreToBeConsidered())
        {
            var vcPreBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.VC && t.PrePostTrial == PrePostTrialCode.Pre);
            session.AssignBestOrder(vcPreBtrials, forcedBestTrialConfiguration.GetVcPreId(), false, ParameterCode.VC);
        }

        if (forcedBestTrialConfiguration.IsVcPostToBeConsidered())
        {
            var vcPostBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.VC && t.PrePostTrial == PrePostTrialCode.Post);
            session.AssignBestOrder(vcPostBtrials, forcedBestTrialConfiguration.GetVcPostId(), true, ParameterCode.VC);
        }

        // Only the FVC groups receive these as the params tail. So only they get the maxima step,
        // while VC and MVV calls pass an empty parametersCode array.
        var loopedParameters = new[] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV3 };

        if (forcedBestTrialConfiguration.IsFvcPreToBeConsidered())
        {
            var fvcPreOrFev1PreBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.FVC && t.PrePostTrial == PrePostTrialCode.Pre);
            session.AssignBestOrder(fvcPreOrFev1PreBtrials, forcedBestTrialConfiguration.GetFvcPreId(), false, ParameterCode.FVC, ParameterCode.FEV1, loopedParameters);
        }

        if (forcedBestTrialConfiguration.IsFvcPostToBeConsidered())
        {
            var fvcPostOrFev1PostBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.FVC && t.PrePostTrial == PrePostTrialCode.Post);
            session.AssignBestOrder(fvcPostOrFev1PostBtrials, forcedBestTrialConfiguration.GetFvcPostId(), true, ParameterCode.FEV1, null, loopedParameters);
        }

        // MVV selection.
        if (forcedBestTrialConfiguration.IsMvvPreToBeConsidered())
        {
            var mvvPreBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.MVV && t.PrePostTrial == PrePostTrialCode.Pre);
            session.AssignBestOrder(mvvPreBtrials, forcedBestTrialConfiguration.GetMvvPreId(), false, ParameterCode.MVV);
        }

        if (forcedBestTrialConfiguration.IsMvvPostToBeConsidered())
        {
            var mvvPostBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.MVV && t.PrePostTrial == PrePostTrialCode.Post);
            session.AssignBestOrder(mvvPostBtrials, forcedBestTrialConfiguration.GetMvvPostId(), true, ParameterCode.MVV);
        }
    }

    /// <summary>
    /// Same group order as SelectBest, but both the pre and post FVC groups are ranked by FVC plus
    /// FEV1 and go through AssignBestOrder2019.
    /// </summary>
    private static void SelectBest2019(SessionSpiro session, List<TrialSpiro> spirometryTrials, ForcedBestTrialConfiguration forcedBestTrialConfiguration)
    {
        // VC selection.
        if (forcedBestTrialConfiguration.IsVcPreToBeConsidered())
        {
            var vcPreBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.VC && t.PrePostTrial == PrePostTrialCode.Pre);
            session.AssignBestOrder2019(vcPreBtrials, forcedBestTrialConfiguration.GetVcPreId(), false, ParameterCode.VC);
        }

        if (forcedBestTrialConfiguration.IsVcPostToBeConsidered())
        {
            var vcPostBTrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.VC && t.PrePostTrial == PrePostTrialCode.Post);
            session.AssignBestOrder2019(vcPostBTrials, forcedBestTrialConfiguration.GetVcPostId(), true, ParameterCode.VC);
        }

        var loopedParameters = new[] { ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV3 };
        // Filtered once by trial type, then split into pre and post below.
        var fvcFev1Trials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.FVC);

        // FVC and FEV1 selection.
        if (forcedBestTrialConfiguration.IsFvcPreToBeConsidered())
        {
            var fvcFev1PreBTrials = fvcFev1Trials.FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre);
            session.AssignBestOrder2019(fvcFev1PreBTrials, forcedBestTrialConfiguration.GetFvcPreId(), false, ParameterCode.FVC, ParameterCode.FEV1, loopedParameters);
        }

        if (forcedBestTrialConfiguration.IsFvcPostToBeConsidered())
        {
            var fvcFev1PostBtrials = fvcFev1Trials.FindAll(t => t.PrePostTrial == PrePostTrialCode.Post);
            session.AssignBestOrder2019(fvcFev1PostBtrials, forcedBestTrialConfiguration.GetFvcPostId(), true, ParameterCode.FVC, ParameterCode.FEV1, loopedParameters);
        }

        // MVV selection.
        if (forcedBestTrialConfiguration.IsMvvPreToBeConsidered())
        {
            var mvvPreBtrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.MVV && t.PrePostTrial == PrePostTrialCode.Pre);
            session.AssignBestOrder2019(mvvPreBtrials, forcedBestTrialConfiguration.GetMvvPreId(), false, ParameterCode.MVV);
        }

        if (forcedBestTrialConfiguration.IsMvvPostToBeConsidered())
        {
            var mvvPostBTrials = spirometryTrials.FindAll(t => t.TrialType == TrialTypeCode.MVV && t.PrePostTrial == PrePostTrialCode.Post);
            session.AssignBestOrder2019(mvvPostBTrials, forcedBestTrialConfiguration.GetMvvPostId(), true, ParameterCode.MVV);
        }
    }

    /// <summary>
    /// Ranks one group and loads its best values. A null or empty list does nothing. A single trial
    /// is taken as best without ranking, unless OnlyAcceptable rejects it; its BestOrder is left
    /// untouched. With two or more trials, a forced trial is set aside at BestOrder -1 and the rest
    /// are ranked. The forced or top-ranked trial is loaded and, when parametersCode is not empty,
    /// its values are then replaced with maxima across the group.
    /// </summary>
    private static void AssignBestOrder(this SessionSpiro session, List<TrialSpiro> spirometryTrials, int? forcedBestTrialId, bool isPost, ParameterCode firstCode, ParameterCode? secondCode = null, params ParameterCode[] parametersCode)
    {
        if (spirometryTrials == null || spirometryTrials.Count == 0)
        {
            return;
        }

        if (spirometryTrials.Count < 2)
        {
            // Check acceptability.
            if (BestSelectionCriteria == BestSelectionCriteria.OnlyAcceptable && !spirometryTrials[0].IsAcceptable)
            {
                return;
            }

            // Loads the lone trial's parameters and derives FEV1/VC and VEXT_P from them directly.
            // Unlike the multi-trial branch, no maxima step runs here.
            foreach (var parameter in spirometryTrials[0].Parameters)
            {
                if (isPost)
                {
                    session.SpirometryDetails.AddBestPostValue((ParameterSpiro) parameter.Clone());
                }
                else
                {
                    session.SpirometryDetails.AddBestAndPredictedValue((ParameterSpiro) parameter.Clone());
                }
            }

            session.LoadFev1Vc(spirometryTrials, isPost);
            session.LoadBevFvc(spirometryTrials, isPost);
        }
        else
        {
            // A trial matching the forced id gets BestOrder -1 and leaves the list, so the ranking
            // below cannot renumber it. Without a forced id, a trial still marked -1 from an
            // earlier call is set aside the same way. SingleOrDefault throws if two trials share
            // that id or that mark.
            TrialSpiro? trialToAddAtBack = null;
            if (forcedBestTrialId.HasValue)
            {
                trialToAddAtBack = spirometryTrials.SingleOrDefault(t => t.Id == forcedBestTrialId);
                if (trialToAddAtBack != null)
                {
                    trialToAddAtBack.BestOrder = -1;
                    spirometryTrials.Remove(trialToAddAtBack);
                }
            }
            else
            {
                trialToAddAtBack = spirometryTrials.SingleOrDefault(t => t.BestOrder == -1);
                if (trialToAddAtBack != null)
                {
                    spirometryTrials.Remove(trialToAddAtBack);
                }
            }

            // The ranking key is the firstCode value plus the secondCode value when one is given;
            // for example FVC 4.10 + FEV1 3.20 = 7.30 loses to FVC 4.00 + FEV1 3.40 = 7.40, which
            // gets rank 0. A trial lacking either code gives a null key, which the default
            // comparer sorts below every number, so it ranks last. Equal keys keep list order.
            nextBestOrder = 0;
            // Criterion to select "Best" one in every loop
            switch (BestSelectionCriteria)
            {
                case BestSelectionCriteria.AcceptableFirst:
                    // Acceptable trials come first because true sorts above false in descending
                    // order; the key then orders within each part.
                    spirometryTrials.OrderByDescending(t => t.IsAcceptable).ThenByDescending(t => t.Parameters.Find(p => p.Code == firstCode)?.MeasuredValue + (secondCode.HasValue ? t.Parameters.Find(p => p.Code == secondCode)?.MeasuredValue : 0)).ForEach(t =>
                    {
                        t.BestOrder = nextBestOrder;
                        nextBestOrder++;
                    });
                    break;
                case BestSelectionCriteria.AllTrials:
                    spirometryTrials.OrderByDescending(t => t.Parameters.Find(p => p.Code == firstCode)?.MeasuredValue + (secondCode.HasValue ? t.Parameters.Find(p => p.Code == secondCode)?.MeasuredValue : 0)).ForEach(t =>
                    {
                        t.BestOrder = nextBestOrder;
                        nextBestOrder++;
                    });
                    break;
                case BestSelectionCriteria.OnlyAcceptable:
                    // Only acceptable trials are ranked. Unacceptable ones keep whatever BestOrder
                    // they already had, such as 0 if their group was just reset.
                    spirometryTrials.FindAll(t => t.IsAcceptable).OrderByDescending(t => t.Parameters.Find(p => p.Code == firstCode)?.MeasuredValue + (secondCode.HasValue ? t.Parameters.Find(p => p.Code == secondCode)?.MeasuredValue : 0)).ForEach(t =>
                    {
                        t.BestOrder = nextBestOrder;
                        nextBestOrder++;
                    });
                    break;
            }

            // With no forced trial the best is the one at rank 0. Under AllTrials and
            // AcceptableFirst every trial was just ranked, so exactly one holds 0. Under
            // OnlyAcceptable an unranked trial may also hold 0, so the search covers only
            // acceptable trials, and nothing is loaded when none is acceptable.
            if (trialToAddAtBack == null)
            {
                if (BestSelectionCriteria != BestSelectionCriteria.OnlyAcceptable)
                {
                    trialToAddAtBack = spirometryTrials.Single(t => t.BestOrder == 0);
                }
                else if (spirometryTrials.Any(t => t.IsAcceptable))
                {
                    trialToAddAtBack = spirometryTrials.FindAll(t => t.IsAcceptable).Single(t => t.BestOrder == 0);
                }
            }
            else
            {
                // The forced trial rejoins the list at the end, still at -1, so the maxima and
                // ratio steps below include it and ranking-based lookups see it first.
                spirometryTrials.Add(trialToAddAtBack);
            }

            // The chosen trial's parameters go into the pre or post best list. For FVC groups the
            // maxima step below then overwrites FVC, FEV1, FEV3 and FEV1/FVC.
            if (trialToAddAtBack != null)
            {
                if (isPost)
                {
                    session.LoadPostBestValues(trialToAddAtBack);
                }
                else
                {
                    session.LoadBestValues(trialToAddAtBack);
                }
            }

            // Only FVC groups have parametersCode. VC and MVV groups with two or more trials end
            // here, without the FEV1/VC and VEXT_P steps that the single-trial path runs.
            if (parametersCode.Length > 0)
            {
                // Check acceptability.
                switch (BestSelectionCriteria)
                {
                    case BestSelectionCriteria.AcceptableFirst:
                        // AcceptableFirst narrows to acceptable trials only when at least one
                        // exists; otherwise all trials stay in.
                        if (spirometryTrials.Any(t => t.IsAcceptable))
                        {
                            spirometryTrials = spirometryTrials.FindAll(t => t.IsAcceptable);
                        }
                        break;
                    case BestSelectionCriteria.OnlyAcceptable:
                        // Keep only acceptable trials.
                        spirometryTrials = spirometryTrials.FindAll(t => t.IsAcceptable);
                        break;
                    case BestSelectionCriteria.AllTrials:
                        break;
                }

                // Under OnlyAcceptable with no acceptable trial, the method returns before writing
                // maxima or ratios, so the chosen trial's values, if any were loaded, stand.
                if (spirometryTrials.Count == 0)
                {
                    return;
                }

                // Set Max value of each parameter after looping past the other params.
                if (isPost)
                {
                    // The list may include the forced trial and may mix trials, so each best
                    // parameter can come from a different trial.
                    session.SetBestPostFromAllLoops(spirometryTrials, parametersCode);
                }
                else
                {
                    session.SetBestFromAllLoops(spirometryTrials, parametersCode);
                }
            }
        }
    }

    /// <summary>
    /// Variant used for ATS_2019. Null or empty input, the single-trial path and forced-trial
    /// handling behave as in AssignBestOrder. For FVC-type groups, a trial counts as acceptable
    /// only when FvcAcceptability and Fev1Acceptability are both Acceptable. The ranking is built
    /// into a list before numbering. The maxima step chooses trials separately for each parameter.
    /// </summary>
    private static void AssignBestOrder2019(this SessionSpiro session, List<TrialSpiro> spirometryTrials, int? forcedBestTrialId, bool isPost, ParameterCode firstCode, ParameterCode? secondCode = null, params ParameterCode[] parametersCode)
    {
        if (spirometryTrials == null || spirometryTrials.Count == 0)
        {
            return;
        }

        // Trials ranked by the selection criteria.
        var trialsWithBestOrder = new List<TrialSpiro>();
        if (spirometryTrials.Count < 2)
        {
            // Check acceptability.
            if (BestSelectionCriteria == BestSelectionCriteria.OnlyAcceptable && !spirometryTrials[0].IsAcceptable)
            {
                return;
            }

            foreach (var parameter in spirometryTrials[0].Parameters)
            {
                if (isPost)
                {
                    session.SpirometryDetails.AddBestPostValue((ParameterSpiro) parameter.Clone());
                }
                else
                {
                    session.SpirometryDetails.AddBestAndPredictedValue((ParameterSpiro) parameter.Clone());
                }
            }

            session.LoadFev1Vc(spirometryTrials, isPost);
            session.LoadBevFvc(spirometryTrials, isPost);
        }
        else
        {
            // A forced or previously forced trial leaves the list at BestOrder -1 and is added
            // back after ranking, as in AssignBestOrder.
            TrialSpiro? trialToAddAtBack = null;
            if (forcedBestTrialId.HasValue)
            {
                trialToAddAtBack = spirometryTrials.SingleOrDefault(t => t.Id == forcedBestTrialId);
                if (trialToAddAtBack != null)
                {
                    trialToAddAtBack.BestOrder = -1;
                    spirometryTrials.Remove(trialToAddAtBack);
                }
            }
            else
            {
                trialToAddAtBack = spirometryTrials.SingleOrDefault(t => t.BestOrder == -1);
                if (trialToAddAtBack != null)
                {
                    spirometryTrials.Remove(trialToAddAtBack);
                }
            }

            nextBestOrder = 0;

            // Both predicates start as IsAcceptable. The group type comes from the first remaining
            // trial, which exists because at most one of the two or more trials was removed above.
            // FVC groups switch both predicates to require FVC and FEV1 acceptability.
            Predicate<TrialSpiro> isAcceptable = t => t.IsAcceptable;
            Func<TrialSpiro, bool> orderByCondition = t => t.IsAcceptable;
            if (spirometryTrials[0].TrialType == TrialTypeCode.FVC)
            {
                orderByCondition = t => t.FvcAcceptability == AcceptabilityStatus.Acceptable && t.Fev1Acceptability == AcceptabilityStatus.Acceptable;
                isAcceptable = t => t.FvcAcceptability == AcceptabilityStatus.Acceptable && t.Fev1Acceptability == AcceptabilityStatus.Acceptable;
            }

            // Ordering trials by the selection criteria
            switch (BestSelectionCriteria)
            {
                case BestSelectionCriteria.AcceptableFirst:
                    // Key and null handling match AssignBestOrder. Under AcceptableFirst the
                    // predicate splits the list first; under OnlyAcceptable it filters the list
                    // first.
                    trialsWithBestOrder = spirometryTrials.OrderByDescending(orderByCondition).ThenByDescending(t => t.Parameters.Find(p => p.Code == firstCode)?.MeasuredValue + (secondCode.HasValue ? t.Parameters.Find(p => p.Code == secondCode)?.MeasuredValue : 0)).ToList();
                    break;
                case BestSelectionCriteria.AllTrials:
                    trialsWithBestOrder = spirometryTrials.OrderByDescending(t => t.Parameters.Find(p => p.Code == firstCode)?.MeasuredValue + (secondCode.HasValue ? t.Parameters.Find(p => p.Code == secondCode)?.MeasuredValue : 0)).ToList();
                    break;
                case BestSelectionCriteria.OnlyAcceptable:
                    trialsWithBestOrder = spirometryTrials.FindAll(isAcceptable).OrderByDescending(t => t.Parameters.Find(p => p.Code == firstCode)?.MeasuredValue + (secondCode.HasValue ? t.Parameters.Find(p => p.Code == secondCode)?.MeasuredValue : 0)).ToList();
                    break;
            }

            // Numbers the ranked trials 0, 1, 2 and so on. Under OnlyAcceptable, trials failing
            // the predicate are absent from this list and keep their prior BestOrder.
            foreach (var rankedTrialByBestSelectionCriteria in trialsWithBestOrder)
            {
                rankedTrialByBestSelectionCriteria.BestOrder = nextBestOrder;
                nextBestOrder++;
            }

            // Select best trial if it's not forced
            if (trialToAddAtBack == null)
            {
                // Without a forced trial, rank 0 is the best. Under OnlyAcceptable only trials
                // passing the predicate are searched, because an unranked trial may also hold 0,
                // and nothing is loaded when none passes.
                if (BestSelectionCriteria != BestSelectionCriteria.OnlyAcceptable)
                {
                    trialToAddAtBack = spirometryTrials.Single(t => t.BestOrder == 0);
                }
                else if (spirometryTrials.Any(orderByCondition))
                {
                    trialToAddAtBack = spirometryTrials.FindAll(isAcceptable).Single(t => t.BestOrder == 0);
                }
            }
            else
            {
                // The forced trial rejoins the list so the maxima and ratio steps below include
                // it.
                spirometryTrials.Add(trialToAddAtBack);
            }

            if (trialToAddAtBack != null)
            {
                if (isPost)
                {
                    session.LoadPostBestValues(trialToAddAtBack);
                }
                else
                {
                    session.LoadBestValues(trialToAddAtBack);
                }
            }

            // Set Max value of each parameter after looping past the other params.
            if (parametersCode.Length > 0)
            {
                // Check acceptability.
                if (BestSelectionCriteria == BestSelectionCriteria.OnlyAcceptable)
                {
                    // Only OnlyAcceptable narrows the whole list here, to trials acceptable for
                    // both FVC and FEV1. AcceptableFirst and AllTrials keep every trial and rely
                    // on the per-parameter choice below.
                    spirometryTrials = GetAcceptableTrials2019(spirometryTrials);
                }

                // With no trial left, the method returns before any maxima or ratios are written.
                if (spirometryTrials.Count == 0)
                {
                    return;
                }

                // Update all parameters except FEV1/FVC
                var bestValues = isPost ? session.SpirometryDetails.BestPostValues : session.SpirometryDetails.BestAndPredictedValues;
                // FVC uses trials whose FvcAcceptability is Acceptable, and FEV1 and FEV3 use
                // trials whose Fev1Acceptability is Acceptable. Each parameter falls back to the
                // whole list when no trial qualifies. For example, trials with FVC 4.20 (FVC not
                // acceptable) and 4.00 (acceptable) give a best FVC of 4.00, even if the first
                // trial still supplies the best FEV1.
                foreach (var parameterCode in parametersCode)
                {
                    var trialsByParameterCriteria = spirometryTrials;
                    switch (parameterCode)
                    {
                        case ParameterCode.FEV1:
                        case ParameterCode.FEV3:
                        case ParameterCode.FVC:
                            if (GetAcceptableTrialsByParameter2019(spirometryTrials, parameterCode).Count != 0)
                            {
                                trialsByParameterCriteria = GetAcceptableTrialsByParameter2019(spirometryTrials, parameterCode);
                            }

                            break;
                    }

                    // Overwrites the existing best entry in place with the highest value among the
                    // chosen trials.
                    bestValues.Find(p => p.Code == parameterCode).MeasuredValue = trialsByParameterCriteria.Max(t => t.Parameters.Find(p => p.Code == parameterCode).MeasuredValue);
                }

                // Update FEV1/FVC
                bestValues.Find(p => p.Code == ParameterCode.FEV1FVC).MeasuredValue = Math.Round(bestValues.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue / bestValues.Find(p => p.Code == ParameterCode.FVC).MeasuredValue * 100, 2);

                // Runs after FEV1/FVC has been recomputed from the new maxima, rounded to two
                // places: FEV1 3.20 over FVC 4.00 gives 80.00. FEV1/VC and VEXT_P are then derived
                // from the updated best values.
                session.LoadFev1Vc(spirometryTrials, isPost);
                session.LoadBevFvc(spirometryTrials, isPost);
            }
        }
    }

    /// <summary>
    /// Overwrites each listed parameter in the pre best list with its highest value among the given
    /// trials. It then recomputes FEV1/FVC from the new FEV1 and FVC and derives FEV1/VC and
    /// VEXT_P. An exception for one parameter, such as a trial or the best list lacking that code,
    /// is caught and ignored, leaving that best value as loaded from the chosen trial.
    /// </summary>
    private static void SetBestFromAllLoops(this SessionSpiro session, List<TrialSpiro> spirometryTrials, params ParameterCode[] parametersCode)
    {
        foreach (var parameterCode in parametersCode)
        {
            try
            {
                // Sorting by the value descending and taking element 0 yields the maximum among
                // the trials.
                session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == parameterCode).MeasuredValue =
                    spirometryTrials.OrderByDescending(t => t.Parameters.Find(p => p.Code == parameterCode).MeasuredValue).ElementAt(0).Parameters.Find(p => p.Code == parameterCode).MeasuredValue;
            }
            catch (Exception)
            {
            }
        }

        // FEV1/FVC = Fev1 / Fvc * 100
        session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1FVC).MeasuredValue = Math.Round(
            session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue / session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC).MeasuredValue * 100, 2);

        // These run after the maxima and the FEV1/FVC update, for example 2.90 / 3.80 * 100 =
        // 76.32. FEV1/VC therefore uses the new best FEV1.
        session.LoadFev1Vc(spirometryTrials, false);
        session.LoadBevFvc(spirometryTrials, false);
    }

    /// <summary>
    /// Post counterpart of SetBestFromAllLoops. It works on BestPostValues, ignores per-parameter
    /// exceptions and rounds FEV1/FVC the same way.
    /// </summary>
    private static void SetBestPostFromAllLoops(this SessionSpiro session, List<TrialSpiro> spirometryTrials, params ParameterCode[] parametersCode)
    {
        foreach (var parameterCode in parametersCode)
        {
            try
            {
                session.SpirometryDetails.BestPostValues.Find(p => p.Code == parameterCode).MeasuredValue =
                    spirometryTrials.OrderByDescending(t => t.Parameters.Find(p => p.Code == parameterCode).MeasuredValue).ElementAt(0).Parameters.Find(p => p.Code == parameterCode).MeasuredValue;
            }
            catch (Exception)
            {
            }
        }

        // FEV1/FVC = Fev1 / Fvc * 100
        session.SpirometryDetails.BestPostValues.Find(p => p.Code == ParameterCode.FEV1FVC).MeasuredValue = Math.Round(session.SpirometryDetails.BestPostValues.Find(p => p.Code == ParameterCode.FEV1).MeasuredValue /
                                                                                                                        session.SpirometryDetails.BestPostValues.Find(p => p.Code == ParameterCode.FVC).MeasuredValue * 100, 2);
        // Called after the post FEV1/FVC update, so the post FEV1/VC uses the new best FEV1.
        session.LoadFev1Vc(spirometryTrials, true);
        session.LoadBevFvc(spirometryTrials, true);
    }

    /// <summary>
    /// Passes a clone of each parameter of the trial to AddBestAndPredictedValue. It is called
    /// during seeding in CalculateBestTrials and again for the chosen trial of each pre group.
    /// </summary>
    private static void LoadBestValues(this SessionSpiro session, TrialSpiro bestTrial)
    {
        // Found best values.
        foreach (var parameter in bestTrial.Parameters)
        {
            session.SpirometryDetails.AddBestAndPredictedValue((ParameterSpiro) parameter.Clone());
        }
    }

    /// <summary>
    /// Post counterpart of LoadBestValues, passing clones to AddBestPostValue.
    /// </summary>
    private static void LoadPostBestValues(this SessionSpiro session, TrialSpiro bestTrial)
    {
        // Found best values.
        foreach (var parameter in bestTrial.Parameters)
        {
            session.SpirometryDetails.AddBestPostValue((ParameterSpiro) parameter.Clone());
        }
    }

    /// <summary>
    /// Routes to the pre or post VEXT_P computation according to isPost.
    /// </summary>
    private static void LoadBevFvc(this SessionSpiro session, List<TrialSpiro> spirometryTrials, bool isPost)
    {
        if (isPost)
        {
            LoadBevFvcPost(session, spirometryTrials);
        }
        else
        {
            LoadBevFvcPre(session, spirometryTrials);
        }
    }

    /// <summary>
    /// Works only when the pre best list has a VEXT entry. The trial with the lowest BestOrder
    /// decides the outcome, and a forced trial at -1 comes before rank 0. If that trial has VEXT,
    /// VEXT_P becomes VEXT / FVC / 10 rounded to two places, e.g. 150 / 4.00 / 10 = 3.75. If that
    /// trial lacks VEXT, any VEXT_P entry is removed. With the best FVC absent or 0, nothing is
    /// added or removed. In every case the FVC trials then get their own VEXT_P.
    /// </summary>
    private static void LoadBevFvcPre(SessionSpiro session, List<TrialSpiro> spirometryTrials)
    {
        var vext = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.VEXT);
        if (vext != null)
        {
            var firstTrial = spirometryTrials.OrderBy(t => t.BestOrder).First();
            if (firstTrial.Parameters.Find(p => p.Code == ParameterCode.VEXT) != null)
            {
                // BEV/FVC = (BEV / 10) / FVC
                // BEV/FVC = BEV / (FVC * 10)
                var fvc = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC);
                if (fvc != null)
                {
                    // Avoid division by 0.
                    if (fvc.MeasuredValue != 0)
                    {
                        // BEV/FVC = BEV / FVC / 10.
                        ParameterSpiro bev = new(ParameterCode.VEXT_P, Math.Round(vext.MeasuredValue / fvc.MeasuredValue / 10, 2));
                        // Uses the best-list VEXT and FVC rather than the first trial's own
                        // values; that trial only decides whether VEXT_P is produced.
                        session.SpirometryDetails.AddBestAndPredictedValue((ParameterSpiro) bev.Clone());
                    }
                }
            }
            else
            {
                var bevFvc = session.SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.VEXT_P);
                if (bevFvc != null)
                {
                    // Removed so the best list shows no VEXT_P when the deciding trial has no
                    // VEXT.
                    session.SpirometryDetails.BestAndPredictedValues.Remove(bevFvc);
                }
            }

            // Update the values to show in the grid.
            UpdateBevFvcTrialParameters(spirometryTrials);
        }
    }

    /// <summary>
    /// Post counterpart of LoadBevFvcPre, reading and writing BestPostValues with the same rules
    /// and rounding.
    /// </summary>
    private static void LoadBevFvcPost(SessionSpiro session, List<TrialSpiro> spirometryTrials)
    {
        var vext = session.SpirometryDetails.BestPostValues.Find(p => p.Code == ParameterCode.VEXT);
        if (vext != null)
        {
            var firstTrial = spirometryTrials.OrderBy(t => t.BestOrder).First();
            if (firstTrial.Parameters.Find(p => p.Code == ParameterCode.VEXT) != null)
            {
                // BEV/FVC = (BEV / 10) / FVC
                // BEV/FVC = BEV / (FVC * 10)
                var fvc = session.SpirometryDetails.BestPostValues.Find(p => p.Code == ParameterCode.FVC);
                if (fvc != null)
                {
                    // Avoid division by 0.
                    if (fvc.MeasuredValue != 0)
                    {
                        ParameterSpiro bev = new(ParameterCode.VEXT_P, Math.Round(vext.MeasuredValue / fvc.MeasuredValue / 10, 2));
                        session.SpirometryDetails.AddBestPostValue((ParameterSpiro) bev.Clone());
                    }
                }
            }
            else
            {
                var bevFvc = session.SpirometryDetails.BestPostValues.Find(p => p.Code == ParameterCode.VEXT_P);
                if (bevFvc != null)
                {
                    session.SpirometryDetails.BestPostValues.Remove(bevFvc);
                }
            }

            // Update the values to show in the grid.
            UpdateBevFvcTrialParameters(spirometryTrials);
        }
    }

    /// <summary>
    /// Sets VEXT_P for each FVC-type trial that has both VEXT and a nonzero FVC, using that trial's
    /// own values and adding the parameter if it is missing. Other trials, and trials missing
    /// either value, keep any VEXT_P they already have.
    /// </summary>
    private static void UpdateBevFvcTrialParameters(List<TrialSpiro> spirometryTrials)
    {
        spirometryTrials.ForEach(t =>
        {
            if (t.TrialType == TrialTypeCode.FVC)
            {
                var vext = t.Parameters.Find(p => p.Code == ParameterCode.VEXT);

                var fvc = t.Parameters.Find(p => p.Code == ParameterCode.FVC);
                if (vext != null && fvc != null && fvc.MeasuredValue != 0)
                {
                    // Same formula and rounding as the best-list value, e.g. VEXT 120 with FVC
                    // 3.00 gives 4.00.
                    var value = Math.Round(vext.MeasuredValue / fvc.MeasuredValue / 10, 2);
                    var bevFvcValue = t.Parameters.Find(p => p.Code == ParameterCode.VEXT_P);
                    if (bevFvcValue == null)
                    {
                        t.AddParameter(new ParameterSpiro(ParameterCode.VEXT_P, value));
                    }
                    else
                    {
                        bevFvcValue.MeasuredValue = value;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Routes to the pre or post FEV1/VC computation according to isPost.
    /// </summary>
    private static void LoadFev1Vc(this SessionSpiro session, List<TrialSpiro> spirometryTrials, bool isPost)
    {
        if (isPost)
        {
            LoadFev1VcPost(session, spirometryTrials);
        }
        else
        {
            LoadFev1VcPre(session, spirometryTrials);
        }
    }

    /// <summary>
    /// Works only when the pre best list has a VC entry. With a nonzero VC and an FEV1 entry,
    /// FEV1VC = FEV1 / VC * 100, unrounded, e.g. 3.00 / 4.00 * 100 = 75. With VC 0, any FEV1VC
    /// entry is removed. That same best VC is then passed on to set FEV1VC on every FVC trial.
    /// </summary>
    private static void LoadFev1VcPre(SessionSpiro session, List<TrialSpiro> spirometryTrials)
    {
        var vc = session.SpirometryDetails.BestAndPredictedValues.FirstOrDefault(p => p.Code == ParameterCode.VC);
        if (vc != null)
        {
            if (vc.MeasuredValue != 0)
            {
                var fev1 = session.SpirometryDetails.BestAndPredictedValues.FirstOrDefault(p => p.Code == ParameterCode.FEV1);

                if (fev1 != null)
                {
                    // FEV1/VC.
                    ParameterSpiro fev1Vc = new(ParameterCode.FEV1VC, fev1.MeasuredValue / vc.MeasuredValue * 100);
                    session.SpirometryDetails.AddBestAndPredictedValue((ParameterSpiro) fev1Vc.Clone());
                }
            }
            else
            {
                var fev1Vc = session.SpirometryDetails.BestAndPredictedValues.FirstOrDefault(p => p.Code == ParameterCode.FEV1VC);
                if (fev1Vc != null)
                {
                    // A VC of 0, as left by the clearing step when no VC trial was loaded, removes
                    // FEV1VC rather than dividing by zero.
                    session.SpirometryDetails.BestAndPredictedValues.Remove(fev1Vc);
                }
            }

            // Update the values to show in the grid.
            UpdateFev1VcTrialParameters(spirometryTrials, vc.MeasuredValue);
        }
    }

    /// <summary>
    /// Post counterpart of LoadFev1VcPre, using BestPostValues with the same rules.
    /// </summary>
    private static void LoadFev1VcPost(SessionSpiro session, List<TrialSpiro> spirometryTrials)
    {
        var vc = session.SpirometryDetails.BestPostValues.FirstOrDefault(p => p.Code == ParameterCode.VC);
        if (vc != null)
        {
            if (vc.MeasuredValue != 0)
            {
                var fev1 = session.SpirometryDetails.BestPostValues.FirstOrDefault(p => p.Code == ParameterCode.FEV1);
                if (fev1 != null)
                {
                    // FEV1/VC.
                    ParameterSpiro fev1Vc = new(ParameterCode.FEV1VC, fev1.MeasuredValue / vc.MeasuredValue * 100);
                    session.SpirometryDetails.AddBestPostValue((ParameterSpiro) fev1Vc.Clone());
                }
            }
            else
            {
                var fev1Vc = session.SpirometryDetails.BestPostValues.FirstOrDefault(p => p.Code == ParameterCode.FEV1VC);
                if (fev1Vc != null)
                {
                    session.SpirometryDetails.BestPostValues.Remove(fev1Vc);
                }
            }

            // Update the values to show in the grid.
            UpdateFev1VcTrialParameters(spirometryTrials, vc.MeasuredValue);
        }
    }

    /// <summary>
    /// Uses the session's best VC for every FVC trial rather than a VC of its own. With vcValue 0
    /// an existing FEV1VC is removed. Otherwise FEV1VC is set to the trial's FEV1 / vcValue * 100,
    /// adding the parameter if missing, e.g. FEV1 2.80 with VC 4.00 gives 70.
    /// </summary>
    private static void UpdateFev1VcTrialParameters(List<TrialSpiro> spirometryTrials, double vcValue)
    {
        spirometryTrials.ForEach(t =>
        {
            if (t.TrialType == TrialTypeCode.FVC)
            {
                var fev1Vc = t.Parameters.FirstOrDefault(p => p.Code == ParameterCode.FEV1VC);
                if (fev1Vc != null && vcValue == 0)
                {
                    t.Parameters.Remove(fev1Vc);
                }
                else if (vcValue != 0)
                {
                    // Get FEV1 for that trial.
                    var fev1 = t.Parameters.FirstOrDefault(p => p.Code == ParameterCode.FEV1).MeasuredValue;
                    var value = fev1 / vcValue * 100;
                    if (fev1Vc == null)
                    {
                        t.AddParameter(new ParameterSpiro(ParameterCode.FEV1VC, value));
                    }
                    else
                    {
                        fev1Vc.MeasuredValue = value;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Picks the trials counted as acceptable for one parameter. FVC is judged by FvcAcceptability,
    /// and FEV1 and FEV3 both by Fev1Acceptability. Any other code returns the list unchanged.
    /// </summary>
    private static List<TrialSpiro> GetAcceptableTrialsByParameter2019(List<TrialSpiro> spirometryTrials, ParameterCode parameterCode)
    {
        switch (parameterCode)
        {
            case ParameterCode.FVC:
                return GetFvcAcceptableTrials(spirometryTrials);
            case ParameterCode.FEV1:
            case ParameterCode.FEV3:
                return GetFev1AcceptableTrials(spirometryTrials);
            default:
                return spirometryTrials;
        }
    }

    /// <summary>
    /// Returns a new list; the caller falls back to all trials when it is empty.
    /// </summary>
    private static List<TrialSpiro> GetFvcAcceptableTrials(List<TrialSpiro> spirometryTrials)
    {
        return spirometryTrials.FindAll(t => t.FvcAcceptability == AcceptabilityStatus.Acceptable);
    }

    private static List<TrialSpiro> GetFev1AcceptableTrials(List<TrialSpiro> spirometryTrials)
    {
        return spirometryTrials.FindAll(t => t.Fev1Acceptability == AcceptabilityStatus.Acceptable);
    }

    /// <summary>
    /// Acceptable for the whole FVC group only when both flags are Acceptable. Used only under
    /// OnlyAcceptable in AssignBestOrder2019.
    /// </summary>
    private static List<TrialSpiro> GetAcceptableTrials2019(List<TrialSpiro> spirometryTrials)
    {
        return spirometryTrials.FindAll(t => t.FvcAcceptability == AcceptabilityStatus.Acceptable & t.Fev1Acceptability == AcceptabilityStatus.Acceptable);
    }
}
