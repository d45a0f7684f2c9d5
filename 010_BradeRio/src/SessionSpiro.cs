/*
 * Spirometry session that classifies its trials as pre, post-bronchodilator or bronchial
 * challenge, and finds and ranks them. Most queries start from the base class's undeleted trials,
 * keep the spirometry ones, optionally drop disabled ones, then filter by trial type and pre/post
 * code and sort by BestOrder or by date. Best-trial selection picks challenge trials first, then
 * post, then pre. The session also carries warnings, lazily created spirometry details whose best
 * values feed the ESI lookup, and text fields for reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeRio;

[Serializable]
public class SessionSpiro : Session
{
    /// <summary>
    /// Created once and never replaced; AddWarnings appends to it and ignores a null list.
    /// </summary>
    private readonly List<Warning> _warnings = new List<Warning>();

    private SpirometryDetails _spirometryDetails;

    public SessionSpiro()
    {
    }

    public SessionSpiro(Patient patient, DateTime date) : base(patient, date)
    {
    }

    public string ArtiQPreQcgJson { get; set; }
    public string ArtiQPostQcgJson { get; set; }
    public string ArtiQInterpretationReport { get; set; }

    public virtual List<Warning> Warnings => _warnings;

    public virtual SpirometryDetails SpirometryDetails
    {
        // Created on first read, and again after being set to null, so the getter never returns
        // null.
        get => _spirometryDetails ?? (_spirometryDetails = new SpirometryDetails());
        set => _spirometryDetails = value;
    }

    public FVCPhysiopatologicalCondition PhysiopatologicalCondition { get; set; }
    public IEnumerable<TrialSpiro> SpiroTrials => Trials.OfType<TrialSpiro>();

    public bool IsPost(TrialTypeCode trialType)
    {
        var spiroTrials = GetEnabledAndUndeletedTrials(trialType);
        // A post session needs a post trial and no challenge trial, e.g. Pre and Post trials give
        // true, while Pre, Post and BRCH trials give false.
        return spiroTrials.Any(t => t.PrePostTrial == PrePostTrialCode.Post) &&
               !spiroTrials.Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);
    }

    public bool IsPost()
    {
        // Same rule as the overload above, but across trials of every type.
        var spiroTrials = GetEnabledAndUndeletedTrials();
        return spiroTrials.Any(t => t.PrePostTrial == PrePostTrialCode.Post) &&
               !spiroTrials.Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);
    }

    public bool IsBronchoChall(TrialTypeCode trialType)
    {
        return GetEnabledAndUndeletedTrials(trialType).Any(t => t.PrePostTrial == PrePostTrialCode.BRCH);
    }

    public bool IsPre(TrialTypeCode trialType)
    {
        return GetEnabledAndUndeletedTrials(trialType).Any(t => t.PrePostTrial == PrePostTrialCode.Pre);
    }

    public PostStep GetPostBronchoDilatator(TrialTypeCode trialType)
    {
        // Returns null unless the session counts as post for this type; otherwise the first
        // enabled post trial in stored order supplies the step, and may itself have none.
        if (!IsPost(trialType) || IsBronchoChall(trialType))
            return null;
        var postTrial = GetEnabledAndUndeletedTrials(trialType)
            .Where(t => t.PrePostTrial == PrePostTrialCode.Post)
            .FirstOrDefault();
        return postTrial?.PostStep;
    }

    public void AddWarnings(List<Warning> warnings)
    {
        if (warnings == null) return;
        Warnings.AddRange(warnings);
    }

    public List<TrialSpiro> GetEnabledAndUndeletedTrials(TrialTypeCode? trialType = null)
    {
        // Deleted and disabled trials are dropped first; a null trial type keeps every type.
        var res = GetUndeletedTrials().OfType<TrialSpiro>().Where(t => !t.Disabled).ToList();
        return trialType.HasValue ? res.FindAll(t => t.TrialType == trialType.Value) : res;
    }

    public List<TrialSpiro> GetUndeletedFVCTrials()
    {
        return GetUndeletedTrialsByType(TrialTypeCode.FVC);
    }

    public List<TrialSpiro> GetUndeletedVCTrials()
    {
        return GetUndeletedTrialsByType(TrialTypeCode.VC);
    }

    /// <summary>
    /// Unlike GetEnabledAndUndeletedTrials, this keeps disabled trials; callers filter them when
    /// needed.
    /// </summary>
    private List<TrialSpiro> GetUndeletedTrialsByType(TrialTypeCode trialType)
    {
        return GetUndeletedTrials().OfType<TrialSpiro>()
            .Where(t => t.TrialType == trialType)
            .ToList();
    }


    public List<TrialSpiro> GetPreFvcOrderByBest(bool includeDisabledTrials = false)
    {
        return GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.Pre, includeDisabledTrials);
    }

    public List<TrialSpiro> GetPostFvcOrderByBest(bool includeDisabledTrials = false)
    {
        return GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.Post, includeDisabledTrials);
    }

    public List<TrialSpiro> GetBroncoChallFvcOrderByBest(bool includeDisabledTrials = false)
    {
        return GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.BRCH, includeDisabledTrials);
    }

    public List<TrialSpiro> GetTrialsOrderedByBest(TrialTypeCode trialType, PrePostTrialCode prePost,
        bool includeDisabledTrials)
    {
        var res = GetUndeletedTrialsByType(trialType);
        if (!includeDisabledTrials) res = res.FindAll(t => !t.Disabled);
        // Ascending BestOrder puts the lowest value first, which GetBestTrial takes as the best
        // trial.
        return res.Where(t => t.PrePostTrial == prePost).OrderBy(t => t.BestOrder).ToList();
    }

    public List<TrialSpiro> GetTrialsOrderedByDateAsc(TrialTypeCode trialType, PrePostTrialCode prePost,
        bool includeDisabledTrials)
    {
        var res = GetUndeletedTrialsByType(trialType);
        if (!includeDisabledTrials) res = res.FindAll(t => !t.Disabled);
        // Same filtering as the ranking above, sorted oldest first.
        return res.Where(t => t.PrePostTrial == prePost).OrderBy(t => t.DateAndTime).ToList();
    }


    public TrialSpiro GetLastFvcTrial()
    {
        // Newest enabled FVC trial by date, or null when there is none.
        return GetEnabledAndUndeletedTrials()
            .Where(t => t.TrialType == TrialTypeCode.FVC).OrderByDescending(t => t.DateAndTime)
            .FirstOrDefault();
    }

    public bool SessionContainEsiTrials()
    {
        // Looks at every trial, disabled ones included, and counts an ESI parameter only when its
        // value is neither NaN nor zero.
        return Trials.Any(t => !t.Deleted && t.Parameters.Exists(p =>
            p.Code == ParameterCode.ESI && !double.IsNaN(p.MeasuredValue) && !(p.MeasuredValue == 0)));
    }

    public bool SessionContainFef0212Trials()
    {
        return Trials.Any(t => !t.Deleted && t.Parameters.Exists(p =>
            p.Code == ParameterCode.FEF0212 && !double.IsNaN(p.MeasuredValue) && !(p.MeasuredValue == 0)));
    }

    public double? GetEsiValue()
    {
        if (!SessionContainEsiTrials()) return null;
        // Best post values are used when FVC counts as post, otherwise the pre best and predicted
        // values; a zero ESI there is skipped, and no match returns null.
        var parameterEsi = (IsPost(TrialTypeCode.FVC)
                ? SpirometryDetails.BestPostValues
                : SpirometryDetails.BestAndPredictedValues)
            .Where(p => p.Code == ParameterCode.ESI && !(p.MeasuredValue == 0))?.FirstOrDefault();
        return parameterEsi?.MeasuredValue;
    }

    public TrialSpiro GetBestTrial(TrialTypeCode trialType)
    {
        // Priority is challenge, then post, then pre; e.g. FVC trials marked Pre and BRCH return
        // the best BRCH trial.
        if (IsBronchoChall(trialType))
            return GetBestTrial(trialType, PrePostTrialCode.BRCH);
        if (IsPost(trialType))
            return GetBestTrial(trialType, PrePostTrialCode.Post);
        return GetBestTrial(trialType, PrePostTrialCode.Pre);
    }

    public TrialSpiro GetBestTrial(TrialTypeCode trialType, PrePostTrialCode prePost)
    {
        return GetBestTrial(trialType, prePost, false);
    }

    public TrialSpiro GetBestTrial(TrialTypeCode trialType, PrePostTrialCode prePost, bool includeDisabledTrials)
    {
        return GetTrialsOrderedByBest(trialType, prePost, includeDisabledTrials).FirstOrDefault();
    }

    // best FVC trial and FVC pre trials by rank, as the exchange exporters (ZalvaZa) ask for them
    public TrialSpiro GetBestTrial() => GetBestTrial(TrialTypeCode.FVC);

    /// <summary>
    /// Disabled trials are left out of this ranking.
    /// </summary>
    public List<TrialSpiro> GetTrialsOrderedByBest() => GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.Pre);

    public List<TrialSpiro> GetTrialsOrderedByBest(TrialTypeCode trialType, PrePostTrialCode prePost)
        => GetTrialsOrderedByBest(trialType, prePost, false);

    // a copy with copies of its trials: changes to the copy's trials leave this session's trials as they are
    public object Clone()
    {
        // MemberwiseClone copies field references, so members other than the trials, such as the
        // warnings list and spirometry details, stay shared with the original.
        var clone = (SessionSpiro)MemberwiseClone();
        clone.Trials = Trials.Select(t => (Trial)t.Clone()).ToList();
        return clone;
    }
}
