/*
 * Builds AutoMapper maps that turn a spirometry session into the request objects sent for
 * interpretation and quality grading. The interpretation map fills a flat data record from patient
 * details, demographics and the best pre- and post-test parameter values, with clamping and text
 * codes for out-of-range or unlisted inputs. The two grading maps pick the enabled, undeleted FVC
 * trials of one phase, and each trial goes through the trial map, which copies its curve points
 * and a filtered parameter list and then adds a computed EV_FSE entry. The private helpers at the
 * end do the clamping, lookups and code conversions the maps call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using AutoMapper;
using BradeRio;
using BradeRio.Utilities;
using IxvaNia.Models.V5;
using DrataRa.Helper;
using ResourceType = BradeRio.ParameterCode;

namespace DrataRa.Services.Mapper.MappingProfiles.ArtiQ01
{
    class ArtiQ01MappingProfile : Profile
    {
        public ArtiQ01MappingProfile()
        {
            // Age, height and weight are clamped to fixed ranges rather than rejected. Any gender
            // other than Male is sent as "F". Pre values read BestAndPredictedValues and post
            // values read BestPostValues, each with its own cap per parameter. The same patient
            // position is sent for both phases.
            CreateMap<SessionSpiro, ArtiQ01InterpretationRequest>()
                // Session
                .ForPath(d => d.Data.Date,
                    s => s.MapFrom(session => session.DateAndTime.ToString("dd/MM/yy", CultureInfo.InvariantCulture)))
                .ForPath(d => d.Data.Age,
                    s => s.MapFrom(session => GetAcceptableValue(session.Patient.CalculateAge(session.DateAndTime), 5, 120)))
                .ForPath(d => d.Data.Race,
                    s => s.MapFrom(session => GetRaceValue(session.Patient.Ethnicity)))
                .ForPath(d => d.Data.Height,
                    s => s.MapFrom(session => GetAcceptableValue(session.PatientDetails.Height, 50, 230)))
                .ForPath(d => d.Data.Weight,
                    s => s.MapFrom(session => GetAcceptableValue(session.PatientDetails.Weight, 10, 300)))
                .ForPath(d => d.Data.Gender,
                    s => s.MapFrom(session => session.Patient.Gender == GenderCode.Male ? "M" : "F"))
                .ForPath(d => d.Data.PackYears,
                    s => s.MapFrom(session => GetPackYearsValue(session)))
                .ForPath(d => d.Data.Smoker,
                    s => s.MapFrom(session => GetSmokerValue(session.Patient.SmokingStatus)))
                // Pre flow trial
                .ForPath(d => d.Data.PreFvc,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FVC, 10)))
                .ForPath(d => d.Data.PreFev1,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FEV1, 10)))
                .ForPath(d => d.Data.PreFev1Fvc,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FEV1FVC, 100)))
                .ForPath(d => d.Data.PrePef,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.PEF, 20)))
                .ForPath(d => d.Data.PreFef25,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FEF25, 20)))
                .ForPath(d => d.Data.PreFef50,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FEF50, 15)))
                .ForPath(d => d.Data.PreFef75,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FEF75, 100)))
                .ForPath(d => d.Data.PreFef2575,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FEF2575, 100)))
                .ForPath(d => d.Data.PreFif50,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FIF50, 15)))
                .ForPath(d => d.Data.PreFet100,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestAndPredictedValues, ResourceType.FET, 60)))
                .ForPath(d => d.Data.PrePosition,
                    s => s.MapFrom(session => GetPatientPosition(session.PatientDetails.Position)))
                // Post flow trial
                .ForPath(d => d.Data.PostPosition,
                    s => s.MapFrom(session => GetPatientPosition(session.PatientDetails.Position)))
                .ForPath(d => d.Data.PostMed,
                    s => s.MapFrom(session => GetPostMedValue(session)))
                .ForPath(d => d.Data.PostFvc,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FVC, 10)))
                .ForPath(d => d.Data.PostFev1,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FEV1, 10)))
                .ForPath(d => d.Data.PostFev1Fvc,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FEV1FVC, 100)))
                .ForPath(d => d.Data.PostPef,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.PEF, 20)))
                .ForPath(d => d.Data.PostFef25,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FEF25, 20)))
                .ForPath(d => d.Data.PostFef50,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FEF50, 15)))
                .ForPath(d => d.Data.PostFef75,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FEF75, 100)))
                .ForPath(d => d.Data.PostFef2575,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FEF2575, 100)))
                .ForPath(d => d.Data.PostFif50,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FIF50, 15)))
                .ForPath(d => d.Data.PostFet100,
                    s => s.MapFrom(session => GetBestValue(session.SpirometryDetails.BestPostValues, ResourceType.FET, 60)));

            // Flow, Time and Volume are three separate projections of the same HrCurvePoints list,
            // so index i in each refers to the same point. Parameters is filtered first and then
            // mapped item by item through the Parameter-to-ArtiqParameter map below.
            CreateMap<Trial, ArtiqTrial>()
                .ForMember(d => d.Flow,
                    s => s.MapFrom(trial => (trial as TrialSpiro).HrCurvePoints.Select(p => p.Flow_Ls)))
                .ForMember(d => d.Time,
                    s => s.MapFrom(trial => (trial as TrialSpiro).HrCurvePoints.Select(p => p.Time_s)))
                .ForMember(d => d.Volume,
                    s => s.MapFrom(trial => (trial as TrialSpiro).HrCurvePoints.Select(p => p.Volume_L)))
                .ForMember(d => d.Parameters,
                    s => s.MapFrom(trial => GetTrialParameters(trial.Parameters)))
                .AfterMap((src, dest) =>
                {
                    // The value is 0.1 when BitUtility reports the 2048 bit of QualityIndex as
                    // zero, and 0.01 otherwise.
                    double fseValue = BitUtility.IsBitZero((src as TrialSpiro).QualityIndex, 2048) ? 0.1 : 0.01;

                    dest.Parameters.Add(new ArtiqParameter()
                    {
                        Name = "EV_FSE",
                        Value = fseValue
                    });
                });           

            // Each parameter's code becomes its text name, and its measured value is copied
            // unchanged.
            CreateMap<Parameter, ArtiqParameter>()
                .ForMember(d => d.Name, s => s.MapFrom(parameter => GetCorrectParameterName(parameter.Code)))
                .ForMember(d => d.Value, s => s.MapFrom(parameter => parameter.MeasuredValue));

            // Only trials marked Pre are kept. Their order is the order
            // GetEnabledAndUndeletedTrials returns, and each kept trial is mapped with the trial
            // map above.
            CreateMap<SessionSpiro, ArtiQ01QCGPreRequest>()
                .ForPath(d => d.Data.Trials,
                    s => s.MapFrom(session => session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).Where(t => t.PrePostTrial == PrePostTrialCode.Pre)));

            // Same selection as the pre request, but only Post trials are kept.
            CreateMap<SessionSpiro, ArtiQ01QCGPostRequest>()
                .ForPath(d => d.Data.Trials,
                    s => s.MapFrom(session => session.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).Where(t => t.PrePostTrial == PrePostTrialCode.Post)));
        }

        #region Get Value

        /// <summary>
        /// Returns object because the result is either the string "NA" or a number. When the list
        /// holds the same code more than once, only the first match is used. There is no lower
        /// bound, so a negative measured value passes through. For example, FVC 12.3 with a cap of
        /// 10 gives the int 10, FVC 0 gives "NA", and FVC 4.2 gives 4.2.
        /// </summary>
        private static object GetBestValue(List<ParameterSpiro> list, ParameterCode parameterCode, int maximumValue)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);

            // A measured value of exactly zero is treated the same as a missing parameter.
            if (parameter is null || parameter.MeasuredValue == 0)
            {
                return "NA";
            }

            if (parameter.MeasuredValue > maximumValue)
            {
                // The cap is returned as the int argument itself, not as the measured value's
                // type.
                return maximumValue;
            }

            return parameter.MeasuredValue;
        }

        /// <summary>
        /// Clamps value into the range from minValue to maxValue. For a height range of 50 to 230,
        /// 245 gives 230, 40 gives 50 and 170 gives 170. NaN fails both comparisons, so it is
        /// returned unchanged.
        /// </summary>
        private static double GetAcceptableValue(double value, double minValue, double maxValue)
        {
            if (value > maxValue)
            {
                return maxValue;
            }
            if (value < minValue)
            {
                return minValue;
            }

            return value;
        }

        /// <summary>
        /// Any ethnicity not listed here, including new enum members, is sent as "Other".
        /// </summary>
        private static string GetRaceValue(EthnicCode ethnicCode)
        {
            return ethnicCode switch
            {
                EthnicCode.NorthEastAsian => "NE Asian",
                EthnicCode.SouthEastAsian => "SE Asian",
                EthnicCode.Caucasian => "Caucasian",
                EthnicCode.AfricanAmerican => "African-American",
                _ => "Other",
            };
        }

        /// <summary>
        /// Any unlisted smoking status gives an empty string, not "NA".
        /// </summary>
        private static string GetSmokerValue(SmokingStatus smokingStatus)
        {
            return smokingStatus switch
            {
                SmokingStatus.Non_Smoker => "N",
                SmokingStatus.Smoker => "Y",
                SmokingStatus.Former_Smoker => "F",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// Not_Specified is the only value that gives "NA". Any other unlisted position gives an
        /// empty string.
        /// </summary>
        private static string GetPatientPosition(PatientPosition position)
        {
            return position switch
            {
                PatientPosition.Not_Specified => "NA",
                PatientPosition.Standing => "standing",
                PatientPosition.Sitting => "sitting",
                _ => string.Empty,
            };
        }

        /// <summary>
        /// This check reads PatientDetails.SmokingStatus, while the Smoker field in the map reads
        /// Patient.SmokingStatus, so the two fields can disagree. Non-smokers get 0 without calling
        /// PatientService. Every other status, including unknown, goes to PackYear using cigarettes
        /// per day, years and months.
        /// </summary>
        private static double GetPackYearsValue(SessionSpiro session)
        {
            var patientDetails = session.PatientDetails;

            if (patientDetails.SmokingStatus == SmokingStatus.Non_Smoker)
            {
                return 0;
            }

            return PatientService.PackYear(patientDetails.CigarettesPerDay, patientDetails.SmokerYears, patientDetails.SmokerMonths);
        }

        private static string GetPostMedValue(SessionSpiro session)
        {
            // Searches all session trials, not just the enabled and undeleted ones. Cast requires
            // every trial to be a TrialSpiro and throws during enumeration if one is not. The
            // first Post trial with a PostStepId decides the result.
            var trialPost = session.Trials.Cast<TrialSpiro>().Where(t => t.PrePostTrial == PrePostTrialCode.Post).FirstOrDefault(t => t.PostStepId != null);

            if (trialPost is null)
            {
                return "NA";
            }

            // The null-forgiving operator assumes that a set PostStepId means PostStep is loaded.
            return trialPost.PostStep!.Description;
        }

        /// <summary>
        /// Keeps only the FVC, FEV1, PEF and FIVC parameters, in their original order. An empty
        /// input gives an empty list, which the trial map then fills with only EV_FSE.
        /// </summary>
        private static List<Parameter> GetTrialParameters(List<Parameter> parameters)
        {
            return parameters.Where(p => p.Code is ParameterCode.FVC
                                   or ParameterCode.FEV1
                                   or ParameterCode.PEF
                                   or ParameterCode.FIVC).ToList();
        }

        /// <summary>
        /// The four names match the codes kept by GetTrialParameters. Any other code would map to
        /// an empty name.
        /// </summary>
        private static string GetCorrectParameterName(ParameterCode code)
        {
            return code switch
            {
                ParameterCode.FVC => "FVC",
                ParameterCode.FEV1 => "FEV1",
                ParameterCode.PEF => "PEF",
                ParameterCode.FIVC => "FIVC",
                _ => string.Empty,
            };
        }

        #endregion
    }
}
