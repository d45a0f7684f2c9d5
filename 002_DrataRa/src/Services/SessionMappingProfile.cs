/*
 * Configures AutoMapper to fill a spirometry parameters table view model from a session. Each
 * trial-based member filters the session's trials by the destination's TrialType, so the TrialType
 * the destination holds when these members are resolved decides which trials count. The eight
 * result members are each mapped from the session's SpirometryDetails.
 */
using System.Linq;
using AutoMapper;
using DrataRa.Models.Result;
using DrataRa.ViewModels;

namespace DrataRa.Services;

internal class SessionMappingProfile : Profile
{
    /// <summary>
    /// The map below is registered once, when AutoMapper constructs this profile; only the MapFrom
    /// lambdas run on each mapping.
    /// </summary>
    public SessionMappingProfile()
    {
        // IsBronchoChall, IsPost and IsNewSession use GetEnabledAndUndeletedTrials, while
        // TrialModels and the three counts use GetUndeletedTrials filtered by type, without that
        // enabled filter. IsPost is false whenever a BRCH trial is present, so the two flags are
        // never both true: with Pre, Post and BRCH trials, IsBronchoChall is true and IsPost
        // false. TrialModels is sorted by the PrePostTrial code's order, then by DateAndTime
        // within each code.
        CreateMap<BradeRio.SessionSpiro, ParametersTableViewModel>().
            ForMember(d => d.IsBronchoChall, 
                s => s.MapFrom((src, dest) => 
                    src.GetEnabledAndUndeletedTrials(dest.TrialType).
                        Any(y => y.PrePostTrial == BradeRio.PrePostTrialCode.BRCH))).
            ForMember(d => d.IsPost,
                s => s.MapFrom((src, dest) => 
                    !src.GetEnabledAndUndeletedTrials(dest.TrialType).
                            Any(y => y.PrePostTrial == BradeRio.PrePostTrialCode.BRCH) &&
                    src.GetEnabledAndUndeletedTrials(dest.TrialType).
                        Any(y => y.PrePostTrial == BradeRio.PrePostTrialCode.Post))).
            ForMember(d => d.TrialModels,
                s => s.MapFrom((src, dest) =>
                    src.GetUndeletedTrials<BradeRio.TrialSpiro>().
                        Where(t => t.TrialType == dest.TrialType).
                        OrderBy(t => t.PrePostTrial).
                        ThenBy(t => t.DateAndTime).
                        ToList())).
            ForMember(d => d.BestTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.BestPostTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.PredictedTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.PercentPredictedTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.PercentPredictedPostTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.LlnTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.ZScoreTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.ZScorePostTrial, s => s.MapFrom(x => x.SpirometryDetails)).
            ForMember(d => d.IsNewSession,
                s => s.MapFrom((src, dest) =>
                    (src.GetEnabledAndUndeletedTrials(dest.TrialType).Count() == 0))).
            ForMember(d => d.PreTrialCount, 
                s => s.MapFrom((src, dest) =>
                    src.GetUndeletedTrials<BradeRio.TrialSpiro>().
                    Where(t => t.TrialType == dest.TrialType).
                    Where(t => t.PrePostTrial == BradeRio.PrePostTrialCode.Pre).
                    Count())).
            ForMember(d => d.PostTrialCount,
                s => s.MapFrom((src, dest) =>
                   src.GetUndeletedTrials<BradeRio.TrialSpiro>().
                   Where(t => t.TrialType == dest.TrialType).
                   Where(t => t.PrePostTrial == BradeRio.PrePostTrialCode.Post).
                   Count())).
            ForMember(d => d.BronchoChallTrialCount,
                s => s.MapFrom((src, dest) =>
                   src.GetUndeletedTrials<BradeRio.TrialSpiro>().
                   Where(t => t.TrialType == dest.TrialType).
                   Where(t => t.PrePostTrial == BradeRio.PrePostTrialCode.BRCH).
                   Count()));

    }
}
