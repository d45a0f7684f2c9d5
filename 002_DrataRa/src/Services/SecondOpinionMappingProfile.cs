using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using BradeRio;
using DrataRa.Helpers;
using DrataRa.Services.SecondOpinion;

namespace DrataRa.Services
{
    internal class SecondOpinionMappingProfile : Profile
    {
        public SecondOpinionMappingProfile()
        {
            #region Patient

            //Mapping a Patient object to a PatientDto object.
            CreateMap<Patient, PatientDto>()
                .ForMember(d => d.id, s => s.MapFrom(p => p.Code))
                .ForMember(d => d.birthDate, s => s.MapFrom(p => MeasurementUnitConverter.DateTimeToCarbonTimeStamp(p.DateOfBirth)))
                .ForMember(d => d.gender,
                    s => s.MapFrom(p =>
                        p.Gender == Gender.Male ? PneumotelGender.Male : PneumotelGender.Female))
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

            CreateMap<SpirometryDetails, Predictedvalues>()
                .ForMember(d => d.FVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fvc)))
                .ForMember(d => d.FEV1, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1Fvc)))
                .ForMember(d => d.PEF, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Pef)))
                .ForMember(d => d.ELA, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Ela)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef2575)))
                .ForMember(d => d.FET, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fet)))
                .ForMember(d => d.FIVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fivc)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1Vc)))
                .ForMember(d => d.FEV6, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1Fev6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev3Fvc)))
                .ForMember(d => d.FEF25, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef75)))
                .ForMember(d => d.PIF, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Pif)))
                .ForMember(d => d.FIV1, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fiv1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fiv1Fivc)))
                .ForMember(d => d.VC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Vc)))
                .ForMember(d => d.EVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Evc)))
                .ForMember(d => d.IVC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Ivc)))
                .ForMember(d => d.IC, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Ic)))
                .ForMember(d => d.ERV, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Erv)))
                .ForMember(d => d.MVV, s => s.MapFrom(spirometryDetails => GetPredictedValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Mvv)))
                ;

            CreateMap<SpirometryDetails, BestValues>()
                .ForMember(d => d.PRE, s => s.MapFrom(spirometryDetails => spirometryDetails.BestAndPredictedValues))
                .ForMember(d => d.POST, s => s.MapFrom(spirometryDetails => spirometryDetails.BestPostValues))
                ;

            CreateMap<List<ParameterSpiro>, ParametersObject>()
                .ForMember(d => d.FVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fvc)))
                .ForMember(d => d.FEV1, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fev1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fev1Fvc)))
                .ForMember(d => d.PEF, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Pef)))
                .ForMember(d => d.ELA, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Ela)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fef2575)))
                .ForMember(d => d.FET, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fet)))
                .ForMember(d => d.FIVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fivc)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fev1Vc)))
                .ForMember(d => d.FEV6, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fev6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fev1Fev6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fev3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fev3Fvc)))
                .ForMember(d => d.FEF25, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fef25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fef50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fef75)))
                .ForMember(d => d.PIF, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Pif)))
                .ForMember(d => d.FIV1, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fiv1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Fiv1Fivc)))
                .ForMember(d => d.VC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Vc)))
                .ForMember(d => d.EVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Evc)))
                .ForMember(d => d.IVC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Ivc)))
                .ForMember(d => d.IC, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Ic)))
                .ForMember(d => d.ERV, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Erv)))
                .ForMember(d => d.MVV, s => s.MapFrom(parameterList => GetBestValue(parameterList, ParameterCode.Mvv)))
                ;

            CreateMap<SpirometryDetails, Variability>()
                .ForMember(d => d.FVC, s => s.MapFrom(spirometryDetails => spirometryDetails.VariabilityFvcPerc))
                .ForMember(d => d.FEV1, s => s.MapFrom(spirometryDetails => spirometryDetails.VariabilityFev1Perc))
                ;

            CreateMap<SpirometryDetails, Zscore>()
                .ForMember(d => d.FVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fvc)))
                .ForMember(d => d.FEV1, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1Fvc)))
                .ForMember(d => d.PEF, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Pef)))
                .ForMember(d => d.ELA, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Ela)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef2575)))
                .ForMember(d => d.FET, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fet)))
                .ForMember(d => d.FIVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fivc)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1Vc)))
                .ForMember(d => d.FEV6, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev1Fev6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fev3Fvc)))
                .ForMember(d => d.FEF25, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fef75)))
                .ForMember(d => d.PIF, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Pif)))
                .ForMember(d => d.FIV1, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fiv1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Fiv1Fivc)))
                .ForMember(d => d.VC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Vc)))
                .ForMember(d => d.EVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Evc)))
                .ForMember(d => d.IVC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Ivc)))
                .ForMember(d => d.IC, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Ic)))
                .ForMember(d => d.ERV, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Erv)))
                .ForMember(d => d.MVV, s => s.MapFrom(spirometryDetails => GetZscoreValue(spirometryDetails.BestAndPredictedValues, ParameterCode.Mvv)))
                ;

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

            CreateMap<List<Parameter>, ValuesDto>()
                .ForMember(d => d.FVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fvc)))
                .ForMember(d => d.FEV1, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fev1)))
                .ForMember(d => d.FEV1FVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fev1Fvc)))
                .ForMember(d => d.PEF, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Pef)))
                .ForMember(d => d.ELA, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Ela)))
                .ForMember(d => d.FEF2575, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fef2575)))
                .ForMember(d => d.FET, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fet)))
                .ForMember(d => d.FIVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fivc)))
                .ForMember(d => d.FEV1VC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fev1Vc)))
                .ForMember(d => d.FEV6, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fev6)))
                .ForMember(d => d.FEV1FEV6, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fev1Fev6)))
                .ForMember(d => d.FEV3, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fev3)))
                .ForMember(d => d.FEV3FVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fev3Fvc)))
                .ForMember(d => d.FEF25, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fef25)))
                .ForMember(d => d.FEF50, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fef50)))
                .ForMember(d => d.FEF75, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fef75)))
                .ForMember(d => d.PIF, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Pif)))
                .ForMember(d => d.FIV1, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fiv1)))
                .ForMember(d => d.FIV1FIVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Fiv1Fivc)))
                .ForMember(d => d.VC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Vc)))
                .ForMember(d => d.EVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Evc)))
                .ForMember(d => d.IVC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Ivc)))
                .ForMember(d => d.IC, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Ic)))
                .ForMember(d => d.ERV, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Erv)))
                .ForMember(d => d.MVV, s => s.MapFrom(parameterList => GetMeasuredValue(parameterList, ParameterCode.Mvv)))
                ;

            CreateMap<TrialSpiro, QualityreportDto>()
                .ForMember(d => d.acceptability, s => s.MapFrom(t => t))
                .ForMember(d => d.indications, s => s.MapFrom(t => GetTrialIndications(t)))
                ;
            CreateMap<TrialSpiro, AcceptabilityDto>()
                .ForMember(d => d.FEV1, s => s.MapFrom(t => t.Fev1Acceptability))
                .ForMember(d => d.FVC, s => s.MapFrom(t => t.FvcAcceptability))
                .ForMember(d => d.FEV075, s => s.MapFrom(t => t.Fev075Acceptability))
                .ForMember(d => d.trial, s => s.MapFrom(t => t.TrialAcceptability))
                ;

            #endregion Trial
        }

        private static PointDto[] GetVolumeTimeCurve(TrialSpiro trialSpiro)
        {
            var volumeTimeCurve = trialSpiro.CurvePoints.Cast<CurvePointSpiro>()
                .GroupBy(c => c.TimeStamp)
                .Select(cvp => new CurvePointSpiro(0, cvp.Min(cv => cv.Volume_L), cvp.Key)).ToList();

            // remove last point of the curve if it is not positive
            if (volumeTimeCurve.Any() && volumeTimeCurve[volumeTimeCurve.Count - 1].Volume_L <= 0)
            {
                volumeTimeCurve.RemoveAt(volumeTimeCurve.Count - 1);
            }

            if (volumeTimeCurve.Any() == false)
            {
                return Array.Empty<PointDto>();
            }

            var parameter = trialSpiro.Parameters.SingleOrDefault(p => p.Code == ParameterCode.ExtrapolatedVolume);
            volumeTimeCurve = CurvePointsUtility.ShiftVolumeTimeCurveBasedOnExtrapolatedVolume(volumeTimeCurve, parameter, out _);
            return volumeTimeCurve.Select(p => new PointDto(p.Volume_L, MeasurementUnitConverter.DateTimeToCarbonTimeStamp(p.TimeStamp))).ToArray();
        }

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

        private static QualityGrade GetQcg(SpirometryDetails spirometryDetails)
        {
            QualityGrade qcg;

            if (spirometryDetails.QualityControlGradeVersion == QualityControlGradeVersion.ATS2019)
            {
                qcg = new QualityGrade((int)spirometryDetails.QualityControlGradeVersion)
                {
                    FVC = new Ats19Qcg((int)spirometryDetails.FvcQualityControlGrade, (int)spirometryDetails.FvcQualityControlGradePOST),
                    FEV1 = new Ats19Qcg((int)spirometryDetails.Fev1QualityControlGrade, (int)spirometryDetails.Fev1QualityControlGradePOST),
                };
            }
            else
            {
                qcg = new QualityGrade((int)spirometryDetails.QualityControlGradeVersion,
                    (int)spirometryDetails.ATS2005QualityControlGradePRE,
                    (int)spirometryDetails.ATS2005QualityControlGradePOST);
            }

            return qcg;
        }

        private static IndicationDto GetTrialIndications(TrialSpiro trial)
        {
            return new IndicationDto
            {
                warning = trial.QualityMessages.Select<QualityMessage, int>(qm => (byte)qm).ToArray(),
                instructions = trial.QualityInstructions.Select<QualityInstruction, int>(qi => (byte)qi).ToArray()
            };
        }

        private static string GetTrialType(TrialSpiro trial)
        {
            string GetPrePost()
            {
                return trial.PrePostTrial != PrePostTrialCode.Pre ? "_post" : "_pre";
            }

            return trial.TrialType switch
            {
                TrialTypeCode.Fvc => "fvc" + GetPrePost(),
                TrialTypeCode.Vc => "vc" + GetPrePost(),
                TrialTypeCode.Mvv => "mvv" + GetPrePost(),
                _ => string.Empty
            };
        }

        private static double GetBtps(SessionSpiro session)
        {
            if (session.Trials.Any())
            {
                if (session.Trials.Last() is TrialSpiro trial)
                {
                    return trial.Btps;
                }
            }

            return 0.0;
        }

        private static double GetPredictedValue(List<ParameterSpiro> list, ParameterCode parameterCode)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            return parameter?.PredictedValue ?? 0.0;
        }

        private static double GetMeasuredValue(List<Parameter> list, ParameterCode parameterCode)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            return GetParameterValue(parameter);
        }

        private static double GetBestValue(List<ParameterSpiro> list, ParameterCode parameterCode)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            return GetParameterValue(parameter);
        }

        private static double GetParameterValue(Parameter? parameter)
        {
            return parameter?.MeasuredValue ?? 0.0;
        }

        private static double GetZscoreValue(List<ParameterSpiro> list, ParameterCode parameterCode)
        {
            var parameter = list.FirstOrDefault(p => p.Code == parameterCode);
            return parameter?.zScoreValue ?? 0.0;
        }

        private enum PneumotelGender
        {
            Male = 1,
            Female = 2,
        }
    }
}
