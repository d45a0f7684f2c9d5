/*
 * Registers AutoMapper maps from one SpirometryDetails object to several trial result models. Each
 * map fills a single parameter list from either the best-and-predicted values or the best post
 * values. Most maps drop entries whose relevant number is zero, so each model lists only
 * parameters that carry that kind of value.
 */
using System.Linq;
using AutoMapper;
using BradeRio;
using DrataRa.Models.Result;

namespace DrataRa.Services;

public class SpirometryDetailsMappingProfile : Profile
{
    public SpirometryDetailsMappingProfile ()
    {
        // The two best maps copy their source list unfiltered, so zero entries stay, unlike the
        // predicted, LLN, percent and z-score maps.
        CreateMap<SpirometryDetails, TrialBestModel> ()
            .ForMember (d => d.ParameterBest, s =>
                s.MapFrom (x => x.BestAndPredictedValues));

        CreateMap<SpirometryDetails, TrialBestPostModel> ()
            .ForMember (d => d.ParameterBest, s =>
                s.MapFrom (x => x.BestPostValues));

        CreateMap<SpirometryDetails, TrialPredictedModel> ()
            .ForMember (d => d.ParameterPredicted, s =>
                s.MapFrom (x => x.BestAndPredictedValues.Where (p => p.PredictedValue != 0)));

        CreateMap<SpirometryDetails, TrialSLLModel> ()
            .ForMember (d => d.ParameterSLL, s =>
                s.MapFrom (x => x.BestAndPredictedValues.Where (p => p.LlnValue != 0)));

        CreateMap<SpirometryDetails, TrialPercentPredictedModel> ()
            .ForMember (d => d.ParameterPercentPredicted, s =>
                s.MapFrom (x => x.BestAndPredictedValues.Where (p =>
                    p.MeasuredValuePercPred != 0)));

        CreateMap<SpirometryDetails, TrialPercentPredictedPostModel> ()
            .ForMember (d => d.ParameterPercentPredictedPost, s =>
                s.MapFrom (x => x.BestPostValues.Where (p =>
                    p.MeasuredValuePercPred != 0)));

        CreateMap<SpirometryDetails, TrialZScoreModel> ()
            .ForMember (d => d.ParameterZScore, s =>
                s.MapFrom (x => x.BestAndPredictedValues.Where (p => p.zScoreValue != 0)));

        CreateMap<SpirometryDetails, TrialZScorePostModel> ()
            .ForMember (d => d.ParameterZScore, s =>
                s.MapFrom (x => x.BestPostValues.Where (p => p.zScoreValue != 0)));
    }
}
