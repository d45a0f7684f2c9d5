using System.Collections.Generic;
using AutoMapper;
using SyviVia.AdditionalModels;
using BradeRio;
using IxvaNia;
using IxvaNia.Models.V5;
using NV1 = IxvaNia.V1.NET;
using V1 = IxvaNia.V1;
using NV3 = IxvaNia.V3.NET;
using V3 = IxvaNia.V3;
using NV4 = IxvaNia.V4.NET;
using V4 = IxvaNia.V4;
using NV5 = IxvaNia.V5.NET;
using V5 = IxvaNia.V5;
using DrataRa.ViewModels.PatientList;
using DrataRa.Services.Mapper.MappingProfiles.ArtiQ01;

namespace DrataRa.Services;

/// <summary>
/// Service for application-wide object mapping operations
/// </summary>
internal static class MapperUtility
{
    /// <summary>
    /// The main mapper instance
    /// </summary>
    private static readonly IMapper Mapper = CreateMapper();

    /// <summary>
    /// Creates a new mapper instance for the services layer
    /// </summary>
    /// <returns>The mapper instance</returns>
    private static IMapper CreateMapper()
    {
        var mapper = new MapperConfiguration(
            cfg =>
            {
                cfg.CreateMap<BradeRio.Patient, PatientListElementViewModel>();
                cfg.CreateMap<BradeRio.Patient, BradeRio.Patient>();
                cfg.CreateMap<User, User>().ForMember(s => s.Settings, opt => opt.Ignore()).ForMember(s => s.LogEntries, opt => opt.Ignore());
                cfg.AddProfile<TrialMappingProfile>();
                cfg.AddProfile<SessionMappingProfile>();
                cfg.AddProfile<ParameterMappingProfile>();
                cfg.AddProfile<SpirometryDetailsMappingProfile>();
                cfg.AddProfile<ArchiveSessionProfile>();
                cfg.AddProfile<SecondOpinionMappingProfile>();
                cfg.AddProfile<ArtiQ01MappingProfile>();

                cfg.CreateMap<NV5.SwitchVersionResponse, SwitchVersionResponse>();
                cfg.CreateMap<NV1.FirmwareResponse, V1.FirmwareResponse>();
                cfg.CreateMap<NV1.FeedbackResponse, V1.FeedbackResponse>();
                cfg.CreateMap<NV3.InstantSurveyGetResponseV3, V3.InstantSurveyGetResponseV3>();
                cfg.CreateMap<V3.SurveySendElement, NV3.SurveySendElement>();
                cfg.CreateMap<NV3.InstantSurveySendResponseV3, V3.InstantSurveySendResponseV3>();
                cfg.CreateMap<NV1.VersionResponse, V1.VersionResponse>();
                cfg.CreateMap<NV4.AnalyticsResponseV4, V4.AnalyticsResponseV4>();
                cfg.CreateMap<V4.AnalyticsRequestV4, NV4.AnalyticsRequestV4>();
                cfg.CreateMap<NV5.UpdateResponse, V5.UpdateResponse>();

                cfg.SourceMemberNamingConvention = new LowerUnderscoreNamingConvention();
                cfg.DestinationMemberNamingConvention = new PascalCaseNamingConvention();
            })
            .CreateMapper();
        return mapper;
    }

    /// <summary>
    /// Maps the specified source to new instance of specified destination type
    /// </summary>
    /// <typeparam name="TDestination">The destination type</typeparam>
    /// <param name="source">The map source</param>
    /// <returns>Instance of destination type with mapped properties</returns>
    internal static TDestination Map<TDestination>(object source)
    {
        return Mapper.Map<TDestination>(source);
    }

    /// <summary>
    /// Maps the specified source to destination using <see cref="IMapper"/> mapper
    /// </summary>
    /// <typeparam name="TSource">The source type</typeparam>
    /// <typeparam name="TDestination">The destination type</typeparam>
    /// <param name="source">The map source</param>
    /// <param name="destination">The map destination</param>
    /// <returns>Instance of destination type with mapped properties</returns>
    internal static TDestination Map<TSource, TDestination>(TSource source, TDestination destination)
    {
        return Mapper.Map(source, destination);
    }

    /// <summary>
    /// Maps the specified source to destination using <see cref="IMapper"/> mapper
    /// </summary>
    /// <typeparam name="TDestination">The destination type</typeparam>
    /// <param name="sourceList">The map source list</param>
    /// <returns>List of instances of destination type with mapped properties</returns>
    internal static IEnumerable<TDestination> Map<TDestination>(IEnumerable<object> sourceList)
    {
        return Mapper.Map<IEnumerable<TDestination>>(sourceList);
    }
}
