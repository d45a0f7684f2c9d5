/*
 * Converts spirometry patients, sessions and trials into the outbound DTO tree through AutoMapper
 * maps built once in the profile constructor. Mapping a SessionSpiro follows nested maps: its
 * SpirometryDetails feeds the predicted, best, variability, z-score and interpretation objects,
 * and the parameter lists go through the per-code list maps. Trials map separately into TestDto,
 * whose quality report reuses the trial itself as source. Private static helpers hold the lookups
 * and fallbacks: a parameter missing from a list becomes 0.0, so the DTOs cannot tell an absent
 * parameter from a zero value. Curves are reshaped here before export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using BradeRio;
using DrataRa.Helpers;
using DrataRa.Services.SecondOpinion;

namespace DrataRa.Services
{
    /// <summary>
    /// AutoMapper profile whose whole configuration is registered by the constructor; the helpers
    /// below are static and keep no state, so one profile instance can serve any number of
    /// mappings.
    /// </summary>
    internal class SecondOpinionMappingProfile : Profile
    {
        /// <summary>
        /// Registers every map in one pass. Several maps depend on others: a member whose source
        /// and destination types differ is resolved through the matching map here, so deleting,
        /// say, the SpirometryDetails to Zscore map breaks SessionDto.zScore rather than only that
        /// one map.
        /// </summary>
        public SecondOpinionMappingProfile()
        {
            #region Patient

            //Mapping a Patient object to a PatientDto object.
            CreateMap<Patient, PatientDto>()
                .ForMember(d => d.id, s => s.MapFrom(p => p.Code))
                .ForMember(d => d.birthDate, s => s.MapFrom(p => MeasurementUnitConverter.DateTimeToCarbonTimeStamp(p.DateOfBirth)))
                .ForMember(d => d.gender,
                    s => s.MapFrom(p =>
                        p.Gender == GenderCode.Male ? (int)PneumotelGender.Male : (int)PneumotelGender.Female))
                .ForMember(d => d.ethnicGroup, s => s.MapFrom(p => p.Ethnicity));

            #endregion Patient

            #region Session

            //Mapping a Session object to a SessionDto object.
            CreateMap<SessionSpiro, SessionDto>()
                .ForMember(d => d.dateTime, s => s.MapFrom(session => MeasurementUnitConverter.DateTimeToCarbonTimeStamp(session.DateAndTime)))
                .ForMember(d => d.comment, s => s.MapFrom(session => session.MedicalReport))
                .ForMember(d => d.BTPS, s => s.MapFrom(session => GetBtps(session)))
                .ForMember(d => d.predictedAuthor, s => s.MapFrom(session => session.SpirometryDetails.PrimaryPredictedProvider))
                .ForMember(d => d.predictedValues, s => s.MapFrom(session => session.SpirometryDetails))
                .ForMember(d => d.bestValues, s => s.MapFrom(session => session.SpirometryDetails))
                .ForMember(d => d.variability, s => s.MapFrom(session => session.SpirometryDetails))
                .ForMember(d => d.zScore, s => s.MapFrom(session => session.SpirometryDetails))
                .ForMember(d => d.qualityGrade, s => s.MapFrom(session => GetQcg(session.SpirometryDetails)))
                .ForMember(d => d.repeatability, s => s.MapFrom(session => GetRepeatability(session.SpirometryDetails)))
                .ForMember(d => d.interpretation, s => s.MapFrom(session => session.SpirometryDetails))
                .ForMember(d => d.bronchoDilatationAnalysis, s => s.MapFrom(session => session.SpirometryDetails.BronchoDilatationAnalysis))
                ;

            // Fills each predicted field by looking up its ParameterCode in
            // BestAndPredictedValues. For example, if the list holds FVC with PredictedValue 4.2
            // and no MVV entry, FVC becomes 4.2 and MVV becomes 0.0. A field added to
            // Predictedvalues needs its own line here, or AutoMapper falls back to matching by
            // name.
            CreateMap<SpirometryDetails, Predictedvalues>()
                .ForMember(d => d.FVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FVC)))
                .ForMember(d => d.FEV1, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1FVC)))
                .ForMember(d => d.PEF, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.PEF)))
                .ForMember(d => d.ELA, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.ELA)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF2575)))
                .ForMember(d => d.FET, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FET)))
                .ForMember(d => d.FIVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FIVC)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1VC)))
                .ForMember(d => d.FEV6, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1FEV6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV3FVC)))
                .ForMember(d => d.FEF25, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF75)))
                .ForMember(d => d.PIF, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.PIF)))
                .ForMember(d => d.FIV1, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FIV1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FIV1FIVC)))
                .ForMember(d => d.VC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.VC)))
                .ForMember(d => d.EVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.EVC)))
                .ForMember(d => d.IVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.IVC)))
                .ForMember(d => d.IC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.IC)))
                .ForMember(d => d.ERV, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.ERV)))
                .ForMember(d => d.MVV, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.MVV)))
                ;

            // PRE reads BestAndPredictedValues, which is a List<ParameterSpiro>, so it runs
            // through the list-to-ParametersObject map below and yields each parameter's measured
            // value. POST reads BestPostValues and is resolved by AutoMapper according to that
            // member's type.
            CreateMap<SpirometryDetails, BestValues>()
                .ForMember(d => d.PRE, s => s.MapFrom(spirometryDetails => spirometryDetails.BestAndPredictedValues))
                .ForMember(d => d.POST, s => s.MapFrom(spirometryDetails => spirometryDetails.BestPostValues))
                ;

            // Builds one ParametersObject from a flat parameter list, one lookup per code. Each
            // lookup scans the whole list, so a map costs about 25 linear scans; with duplicate
            // codes the first entry in list order wins.
            CreateMap<List<ParameterSpiro>, ParametersObject>()
                .ForMember(d => d.FVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FVC)))
                .ForMember(d => d.FEV1, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEV1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEV1FVC)))
                .ForMember(d => d.PEF, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.PEF)))
                .ForMember(d => d.ELA, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.ELA)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEF2575)))
                .ForMember(d => d.FET, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FET)))
                .ForMember(d => d.FIVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FIVC)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEV1VC)))
                .ForMember(d => d.FEV6, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEV6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEV1FEV6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEV3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEV3FVC)))
                .ForMember(d => d.FEF25, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEF25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEF50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FEF75)))
                .ForMember(d => d.PIF, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.PIF)))
                .ForMember(d => d.FIV1, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FIV1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.FIV1FIVC)))
                .ForMember(d => d.VC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.VC)))
                .ForMember(d => d.EVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.EVC)))
                .ForMember(d => d.IVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.IVC)))
                .ForMember(d => d.IC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.IC)))
                .ForMember(d => d.ERV, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.ERV)))
                .ForMember(d => d.MVV, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.MVV)))
                ;

            // Only FVC and FEV1 variability percentages are carried over; any other Variability
            // member is left to AutoMapper's default by-name matching.
            CreateMap<SpirometryDetails, Variability>()
                .ForMember(d => d.FVC, s => s.MapFrom(spirometryDetails => spirometryDetails.VariabilityFvcPerc))
                .ForMember(d => d.FEV1, s => s.MapFrom(spirometryDetails => spirometryDetails.VariabilityFev1Perc))
                ;

            // Same per-code lookup pattern as the predicted map, but it reads zScoreValue; a
            // parameter missing from BestAndPredictedValues, or one with no z-score, gives 0.0.
            CreateMap<SpirometryDetails, Zscore>()
                .ForMember(d => d.FVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FVC)))
                .ForMember(d => d.FEV1, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1FVC)))
                .ForMember(d => d.PEF, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.PEF)))
                .ForMember(d => d.ELA, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.ELA)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF2575)))
                .ForMember(d => d.FET, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FET)))
                .ForMember(d => d.FIVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FIVC)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1VC)))
                .ForMember(d => d.FEV6, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV1FEV6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEV3FVC)))
                .ForMember(d => d.FEF25, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FEF75)))
                .ForMember(d => d.PIF, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.PIF)))
                .ForMember(d => d.FIV1, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FIV1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.FIV1FIVC)))
                .ForMember(d => d.VC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.VC)))
                .ForMember(d => d.EVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.EVC)))
                .ForMember(d => d.IVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.IVC)))
                .ForMember(d => d.IC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.IC)))
                .ForMember(d => d.ERV, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.ERV)))
                .ForMember(d => d.MVV, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.MVV)))
                ;

            // Splits the interpretation into the pre result and the post-bronchodilator result
            // from two separate SpirometryDetails members.
            CreateMap<SpirometryDetails, InterpretationDto>()
                .ForMember(d => d.PRE, s => s.MapFrom(spirometryDetails => spirometryDetails.InterpretationPre))
                .ForMember(d => d.POST, s => s.MapFrom(spirometryDetails => spirometryDetails.InterpretationPostBd))
                ;

            #endregion Session

            #region Trial

            //Mapping a Trial object to a TestDto object.
            CreateMap<TrialSpiro, TestDto>()
                .ForMember(d => d.time, s => s.MapFrom(t => MeasurementUnitConverter.DateTimeToCarbonTimeStamp(t.DateAndTime)))
                .ForMember(d => d.values, s => s.MapFrom(t => t.Parameters))
                .ForMember(d => d.type, s => s.MapFrom(t => GetTrialType(t).ToUpper()))
                .ForMember(d => d.flowVolumeCurve,
                    s => s.MapFrom(t => t.CurvePoints.Cast<CurvePointSpiro>().Select(p => new PointDto(p.Flow_Ls, p.Volume_L)).ToArray()))
                .ForMember(d => d.volumeTimeCurve, s => s.MapFrom(t => GetVolumeTimeCurve(t)))
                .ForMember(d => d.qualityReport, s => s.MapFrom(t => t))
                .ForMember(d => d.bronchodilator, s => s.MapFrom(t => t.PostStep.Description))
                ;

            // Measured values for a single trial. The TestDto.values mapping sends
            // Trial.Parameters here when that member is a List<Parameter>; unlike the best-values
            // map, this map reads base Parameter entries.
            CreateMap<List<Parameter>, ValuesDto>()
                .ForMember(d => d.FVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FVC)))
                .ForMember(d => d.FEV1, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEV1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEV1FVC)))
                .ForMember(d => d.PEF, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.PEF)))
                .ForMember(d => d.ELA, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.ELA)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEF2575)))
                .ForMember(d => d.FET, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FET)))
                .ForMember(d => d.FIVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FIVC)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEV1VC)))
                .ForMember(d => d.FEV6, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEV6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEV1FEV6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEV3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEV3FVC)))
                .ForMember(d => d.FEF25, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEF25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEF50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FEF75)))
                .ForMember(d => d.PIF, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.PIF)))
                .ForMember(d => d.FIV1, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FIV1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.FIV1FIVC)))
                .ForMember(d => d.VC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.VC)))
                .ForMember(d => d.EVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.EVC)))
                .ForMember(d => d.IVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.IVC)))
                .ForMember(d => d.IC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.IC)))
                .ForMember(d => d.ERV, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.ERV)))
                .ForMember(d => d.MVV, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.MVV)))
                ;

            // Passing the trial itself as the source of acceptability makes AutoMapper use the
            // TrialSpiro to AcceptabilityDto map below, while indications are built by hand from
            // the trial's quality enums.
            CreateMap<TrialSpiro, QualityreportDto>()
                .ForMember(d => d.acceptability, s => s.MapFrom(t => t))
                .ForMember(d => d.indications, s => s.MapFrom(t => GetTrialIndications(t)))
                ;
            // Copies the three per-parameter acceptability flags and the overall trial
            // acceptability straight across.
            CreateMap<TrialSpiro, AcceptabilityDto>()
                .ForMember(d => d.FEV1, s => s.MapFrom(t => t.Fev1Acceptability))
                .ForMember(d => d.FVC, s => s.MapFrom(t => t.FvcAcceptability))
                .ForMember(d => d.FEV075, s => s.MapFrom(t => t.Fev075Acceptability))
                .ForMember(d => d.trial, s => s.MapFrom(t => t.TrialAcceptability))
                ;

            #endregion Trial
        }

        /// <summary>
        /// Builds the volume-time curve from the trial's raw curve points. Points are cast to
        /// CurvePointSpiro, collapsed to one point per timestamp, trimmed of a non-positive final
        /// point, shifted by the extrapolated-volume parameter, and returned as (volume, timestamp)
        /// pairs. The flow-volume curve mapped above uses the raw points without this processing.
        /// </summary>
        private static PointDto[] GetVolumeTimeCurve(TrialSpiro trialSpiro)
        {
            // GroupBy keeps the order in which each timestamp first appears, so the curve follows
            // the source point order and is not re-sorted. Each group keeps its smallest volume
            // and passes 0 as the first constructor argument. For example, points at the same
            // timestamp with volumes 1.20 and 1.15 collapse to one point with 1.15. Cast throws
            // InvalidCastException if any point is not a CurvePointSpiro.
            var volumeTimeCurve = trialSpiro.CurvePoints.Cast<CurvePointSpiro>()
                .GroupBy(c => c.TimeStamp)
                .Select(cvp => new CurvePointSpiro(0, cvp.Min(cv => cv.Volume_L), cvp.Key)).ToList();

            // remove last point of the curve if it is not positive
            if (volumeTimeCurve.Any() && volumeTimeCurve[volumeTimeCurve.Count - 1].Volume_L <= 0)
            {
                // Only one point is checked and dropped. For instance, a tail of volumes 3.1, 3.0,
                // -0.02 loses only the -0.02 point, and a curve whose last two points are 0 still
                // ends with a 0 after this step.
                volumeTimeCurve.RemoveAt(volumeTimeCurve.Count - 1);
            }

            // Checked after the trim, so a curve that held one non-positive point also ends up
            // here.
            if (volumeTimeCurve.Any() == false)
            {
                // An empty curve returns early, so the shifting utility is never called with an
                // empty list.
                return Array.Empty<PointDto>();
            }

            // SingleOrDefault gives null when the trial has no VEXT parameter and throws
            // InvalidOperationException when it has more than one. The null case is still passed
            // on to the shift call.
            var parameter = trialSpiro.Parameters.SingleOrDefault(p => p.Code == ParameterCode.VEXT);
            // The shift utility replaces the list; its out value is discarded because only the
            // shifted points are exported.
            volumeTimeCurve = CurvePointsUtility.ShiftVolumeTimeCurveBasedOnExtrapolatedVolume(volumeTimeCurve, parameter, out _);
            // Unlike the flow-volume curve, which passes (flow, volume), this curve passes volume
            // first and the converted timestamp second to PointDto.
            return volumeTimeCurve.Select(p => new PointDto(p.Volume_L, MeasurementUnitConverter.DateTimeToCarbonTimeStamp(p.TimeStamp))).ToArray();
        }

        /// <summary>
        /// Packs the eight repeatability values into PRE and POST groups of FVC, FEV1, VC and PEF.
        /// Nothing is computed here; each value is copied from the matching SpirometryDetails
        /// member.
        /// </summary>
        private static Repeatability GetRepeatability(SpirometryDetails spirometryDetails)
        {
            return new Repeatability
            {
                PRE =
                new RepetabilityValues
                {
                    FVC = spirometryDetails.FvcPreRepeatability,
                    FEV1 = spirometryDetails.Fev1PreRepeatability,
                    VC = spirometryDetails.VcPreRepeatability,
                    PEF = spirometryDetails.PefPreRepeatability
                },
                POST =
                    new RepetabilityValues
                    {
                        FVC = spirometryDetails.FvcPostRepeatability,
                        FEV1 = spirometryDetails.Fev1PostRepeatability,
                        VC = spirometryDetails.VcPostRepeatability,
                        PEF = spirometryDetails.PefPostRepeatability
                    }
            };
        }

        /// <summary>
        /// Picks the grade layout by standard version. ATS 2019 gets separate FVC and FEV1 grades,
        /// each holding a pre and post value. Every other version gets one overall pre/post grade
        /// pair from the ATS 2005 members.
        /// </summary>
        private static QualityGrade GetQcg(SpirometryDetails spirometryDetails)
        {
            QualityGrade qcg;

            // Only the exact ATS_2019 value takes this branch; any other version, including one
            // added later, falls through to the ATS 2005 layout.
            if (spirometryDetails.QualityControlGradeVersion == QualityControlGradeVersion.ATS_2019)
            {
                // The version and grades are sent as integer enum values, so the DTO carries
                // codes, not names. The POST grades are read even if no post test was performed.
                qcg = new QualityGrade((int)spirometryDetails.QualityControlGradeVersion)
                {
                    FVC = new Ats19Qcg((int)spirometryDetails.FvcQualityControlGrade, (int)spirometryDetails.FvcQualityControlGradePOST),
                    FEV1 = new Ats19Qcg((int)spirometryDetails.Fev1QualityControlGrade, (int)spirometryDetails.Fev1QualityControlGradePOST),
                };
            }
            else
            {
                // This constructor form sets version, pre grade and post grade together, and FVC
                // and FEV1 are left at whatever the QualityGrade constructor assigns.
                qcg = new QualityGrade((int)spirometryDetails.QualityControlGradeVersion,
                    (int)spirometryDetails.ATS2005QualityControlGradePRE,
                    (int)spirometryDetails.ATS2005QualityControlGradePOST);
            }

            return qcg;
        }

        /// <summary>
        /// Turns the trial's quality messages and instructions into integer arrays, in the order
        /// the trial stores them; an empty collection gives an empty array.
        /// </summary>
        private static IndicationDto GetTrialIndications(TrialSpiro trial)
        {
            // Each enum value is cast to byte first and then widened to int by the Select type
            // arguments, so the arrays hold the numeric codes of the messages.
            return new IndicationDto
            {
                warning = trial.QualityMessages.Select<QualityMessage, int>(qm => (byte)qm).ToArray(),
                instructions = trial.QualityInstructions.Select<QualityInstruction, int>(qi => (byte)qi).ToArray()
            };
        }

        /// <summary>
        /// Combines the trial kind and pre/post phase into a lower-case tag that the TestDto map
        /// upper-cases, so FVC in the pre phase becomes "FVC_PRE" and VC in any other phase becomes
        /// "VC_POST".
        /// </summary>
        private static string GetTrialType(TrialSpiro trial)
        {
            // Local function capturing the trial, so it is evaluated only for the three trial
            // types that use a suffix.
            string GetPrePost()
            {
                // Any phase other than Pre is reported as post, so a new PrePostTrialCode value
                // would silently appear as "_post".
                return trial.PrePostTrial != PrePostTrialCode.Pre ? "_post" : "_pre";
            }

            // A trial type other than FVC, VC or MVV gives an empty string, and it stays empty
            // after ToUpper in the TestDto map.
            return trial.TrialType switch
            {
                TrialTypeCode.FVC => "fvc" + GetPrePost(),
                TrialTypeCode.VC => "vc" + GetPrePost(),
                TrialTypeCode.MVV => "mvv" + GetPrePost(),
                _ => string.Empty
            };
        }

        /// <summary>
        /// Takes the BTPS factor from the session's last trial alone; earlier trials are not
        /// consulted.
        /// </summary>
        private static double GetBtps(SessionSpiro session)
        {
            // Guards Last(), which throws on an empty sequence; a session with no trials gets 0.0.
            if (session.Trials.Any())
            {
                // If the last trial is not a TrialSpiro, the result is 0.0 even when an earlier
                // trial is one; the code does not search backwards.
                if (session.Trials.Last() is TrialSpiro trial)
                {
                    return trial.Btps;
                }
            }

            // 0.0 is the fallback both for no trials and for a last trial of another type, so
            // callers cannot tell these cases apart.
            return 0.0;
        }

        /// <summary>
        /// The first parameter with the given code supplies its predicted value. When there is no
        /// such parameter, or its predicted value is null, the result is 0.0.
        /// </summary>
        private static double GetPredictedValue(List<ParameterSpiro> list, ParameterCode parameterCode)
        {
            // FirstOrDefault, unlike the SingleOrDefault used for VEXT, tolerates duplicate codes
            // and keeps the earliest entry.
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            // The null-conditional chain returns 0.0 for a missing parameter; with a null value,
            // if PredictedValue is nullable, it also gives 0.0.
            return parameter?.PredictedValue ?? 0.0;
        }

        /// <summary>
        /// Lookup for the per-trial list; the value is read through GetParameterValue, so the 0.0
        /// fallback matches the best-value lookup.
        /// </summary>
        private static double GetMeasuredValue(List<Parameter> list, ParameterCode parameterCode)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            return GetParameterValue(parameter);
        }

        /// <summary>
        /// Same body as GetMeasuredValue but over List&lt;ParameterSpiro&gt;. The overload with a
        /// separate name lets the best-values map and the per-trial map use list types that differ.
        /// </summary>
        private static double GetBestValue(List<ParameterSpiro> list, ParameterCode parameterCode)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            return GetParameterValue(parameter);
        }

        /// <summary>
        /// Shared reader for both lookups; it accepts a ParameterSpiro here because that type
        /// converts to Parameter.
        /// </summary>
        private static double GetParameterValue(Parameter? parameter)
        {
            // A null parameter, or a null MeasuredValue if that member is nullable, gives 0.0.
            return parameter?.MeasuredValue ?? 0.0;
        }

        /// <summary>
        /// Reads zScoreValue from the first parameter with the code; the fallback is 0.0, as with
        /// the other lookups.
        /// </summary>
        private static double GetZscoreValue(List<ParameterSpiro> list, ParameterCode parameterCode)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            return parameter?.zScoreValue ?? 0.0;
        }

        /// <summary>
        /// Gender codes written to PatientDto.gender. The Patient map sends GenderCode.Male to 1
        /// and every other GenderCode value to 2.
        /// </summary>
        private enum PneumotelGender
        {
            /// <summary>
            /// Only the integer values reach the DTO, so renumbering these members changes the
            /// exported gender codes.
            /// </summary>
            Male = 1,
            Female = 2,
        }
    }
}
