using RenraLio;
using JalbeRo.Enums;
using BradeRio;
using PdfSharp.Drawing;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.Linq;
using System.Text.Json;

namespace MileLix
{
    public partial class Print
    {
        private static void FillFvcSpiroData(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration, ChartType FVchartType, ChartType VTchartType)
        {
            if (!sessionSpiro.SessionContainEsiTrials())
            {
                printConfiguration.ParametersCodeToPrintOrdered =
                    printConfiguration.ParametersCodeToPrintOrdered
                        .Where(p => p != ParameterCode.ESI)
                        .ToArray();
            }

            if(!sessionSpiro.SessionContainFef0212Trials())
            {
                printConfiguration.ParametersCodeToPrintOrdered =
                    printConfiguration.ParametersCodeToPrintOrdered
                        .Where(p => p != ParameterCode.FEF025212LLN)
                        .ToArray();
            }
            
            var preTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.PRETRIAL)
                .OrderBy(t => t.BestOrder)
                .ToList();

            var postTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.POSTTRIAL)
                .OrderBy(t => t.BestOrder)
                .ToList();

            reportSpiro.VariabilityFEV1 = sessionSpiro.SpirometryDetails.VariabilityFev1.ToString();
            reportSpiro.VariabilityFEV1perc = sessionSpiro.SpirometryDetails.VariabilityFev1Perc.ToString();
            reportSpiro.VariabilityFVC = sessionSpiro.SpirometryDetails.VariabilityFvc.ToString();
            reportSpiro.VariabilityFVCperc = sessionSpiro.SpirometryDetails.VariabilityFvcPerc.ToString();

            var preParametersToPrint = GetParameterToPrint(
                sessionSpiro.SpirometryDetails.BestAndPredictedValues.ConvertAll(p => (Parameter)p),
                printConfiguration.ParametersCodeToPrintOrdered
            ).ConvertAll(p => (ParameterSpiro)p);
            
            var postParametersToPrint = GetParameterToPrint(
                sessionSpiro.SpirometryDetails.BestPostValues.ConvertAll(p => (Parameter)p), 
                printConfiguration.ParametersCodeToPrintOrdered
            ).ConvertAll(p => (ParameterSpiro)p);

            var perdVC = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC)?.PredictedValue ?? 0;
            var perdFEV1 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)?.PredictedValue ?? 0;
            var perdFEV1pc = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)?.PredictedValue ?? 0;
            var perdFEF25212 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF2575)?.PredictedValue ?? 0;
            var perdEF850 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF75)?.PredictedValue ?? 0;
            var perdEF850Perc = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF50)?.PredictedValue ?? 0;

            var perdLLNVC = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC)?.LlnValue ?? 0;
            var perdLLNFEV1 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)?.LlnValue ?? 0;
            var perdLLNFEV1PC = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)?.LlnValue ?? 0;

            PredictedValuesProvider provider = sessionSpiro.SpirometryDetails.PrimaryPredictedProvider;
            
            if (postParametersToPrint is { Count: > 0 })
            {
                reportSpiro.IsPostTrial = true;
            }

            var printArchiveCurves = printConfiguration.GetOptionValue(PrintOption.PRINT_ONLY_ARCHIVE_CURVES);
            
            List<List<CurvePoint>> curvesF = (from sessionTrial in sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).ConvertAll(t => t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.PRETRIAL).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();
            
            List<List<CurvePoint>> curvesFPost = (from sessionTrial in sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).ConvertAll(t => t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.POSTTRIAL).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();
            
            reportSpiro.ChartFlowVolume = WinFormSpiroChartUtility.
                GetChartImage(FVchartType, 
                    curvesF,
                    curvesFPost,
                    perdVC, perdFEV1, perdFEV1pc, perdLLNVC, perdLLNFEV1, perdLLNFEV1PC, perdEF850, perdEF850Perc, perdFEF25212, 
                    true, printConfiguration.ShowPredictedArea, 
                    outputFormat: ChartImageFileFormat.Png,
                    predictedProvider: provider);

            reportSpiro.ChartVolumeTime = WinFormSpiroChartUtility.
                GetChartImage(VTchartType, 
                    curvesF,
                    curvesFPost,
                    perdVC, perdFEV1, perdFEV1pc, perdLLNVC, perdLLNFEV1, perdLLNFEV1PC, perdEF850, perdEF850Perc, perdFEF25212, 
                    true, false);
            
            reportSpiro = AddQuadrantMatrixIfJapanese(reportSpiro, sessionSpiro, printConfiguration);
            
            reportSpiro.PreCurvesNumber = curvesF.Count();
            reportSpiro.PostCurvesNumber = curvesFPost.Count();

            ParameterSpiro param = preParametersToPrint.Find(p => p.Code == ParameterCode.FVC);
            if (param != null)
            {
                reportSpiro.PictogramParam1Name = param.Name;
                reportSpiro.PictogramParam1PREvalue = param.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam1Zscore = param.zScoreValue;

                param = preParametersToPrint.Find(p => p.Code == ParameterCode.FEV1);
                reportSpiro.PictogramParam2Name = param.Name;
                reportSpiro.PictogramParam2PREvalue = param.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam2Zscore = param.zScoreValue;

                param = preParametersToPrint.Find(p => p.Code == ParameterCode.FEV1_FVC);
                reportSpiro.PictogramParam3Name = param.Name;
                reportSpiro.PictogramParam3PREvalue = param.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam3Zscore = param.zScoreValue;
            }

            if (postParametersToPrint is { Count: > 0 })
            {
                param = postParametersToPrint.Find(p => p.Code == ParameterCode.FVC);
                reportSpiro.PictogramParam1POSTvalue = param.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam1ZscorePost = param.zScoreValue;

                param = postParametersToPrint.Find(p => p.Code == ParameterCode.FEV1);
                reportSpiro.PictogramParam2POSTvalue = param.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam2ZscorePost = param.zScoreValue;

                param = postParametersToPrint.Find(p => p.Code == ParameterCode.FEV1_FVC);
                reportSpiro.PictogramParam3POSTvalue = param.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam3ZscorePost = param.zScoreValue;
            }

            if (preTrials.Count > 0)
            {
                FillSpiroData(reportSpiro, sessionSpiro, trials: preTrials,
                    printConfiguration: printConfiguration,
                    postParameters: postParametersToPrint, postTrials: postTrials);
            }
        }

        private static void FillVcSpiroData(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration, ChartType chartType)
        {
            var preTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.PRETRIAL)
                .OrderBy(t => t.BestOrder)
                .ToList();

            var postTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.POSTTRIAL)
                .OrderBy(t => t.BestOrder)
                .ToList();
            
            List<ParameterSpiro> postParametersToPrint = null;
            if (sessionSpiro.IsPost(TrialTypeCode.VC))
            {
                postParametersToPrint = GetParameterToPrint(
                    sessionSpiro.SpirometryDetails.BestPostValues.ConvertAll(p => (Parameter)p), 
                    printConfiguration.ParametersCodeToPrintOrdered
                ).ConvertAll(p => (ParameterSpiro)p);
            }

            if (postParametersToPrint is { Count: > 0 })
            {
                reportSpiro.IsPostTrial = true;
            }

            var printArchiveCurves = printConfiguration.GetOptionValue(PrintOption.PRINT_ONLY_ARCHIVE_CURVES);
            
            List<List<CurvePoint>> curvesF = (from sessionTrial in sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC).ConvertAll(t => t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.PRETRIAL).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();

            List<List<CurvePoint>> curvesFPost = (from sessionTrial in sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC).ConvertAll(t => t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.POSTTRIAL).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();

            reportSpiro.ChartVolumeTime = WinFormSpiroChartUtility.
                GetChartImage(chartType,
                    curvesF,
                    curvesFPost,
                    0, 0, 0, 0, 0, 0, 0, 0, 0, //predicted values are not used for graphics in VC
                    true, false);

            reportSpiro = AddQuadrantMatrixIfJapanese(reportSpiro, sessionSpiro, printConfiguration);
            
            reportSpiro.PreCurvesNumber = curvesF.Count();
            reportSpiro.PostCurvesNumber = curvesFPost.Count();
            
            FillSpiroData(reportSpiro, sessionSpiro, trials: preTrials,
                printConfiguration: printConfiguration,
                postParameters: postParametersToPrint, postTrials: postTrials);
        }

        private static ReportSpiro AddQuadrantMatrixIfJapanese(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration)
        {
            var isJapaneseCulture = string.Equals(System.Globalization.CultureInfo.CurrentUICulture.Name, "ja-JP", StringComparison.OrdinalIgnoreCase);
            
            if (isJapaneseCulture && printConfiguration.GetOptionValue(PrintOption.PRINT_VALIDITY_TABLE))
            {
                var preFvcTrials = sessionSpiro.GetUndeletedFVCTrials();
                var preVcTrials = sessionSpiro.GetUndeletedVCTrials();
                if (preFvcTrials.Count > 0 || preVcTrials.Count > 0)
                {
                    reportSpiro.ChartQuadrantMatrix = WinFormSpiroChartUtility.GetQuadrantMatrixChartImage(sessionSpiro);
                }
            }

            return reportSpiro;
        }
    }
}
