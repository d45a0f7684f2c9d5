/*
 * Builds PDF reports from spirometry and oximetry sessions and from turbine calibrations.
 * CreatePdfReportFromSession is the core path: it picks a report layout from the configuration's
 * print type, lets the fill helpers load charts, tables and pictograms into it, adds the common
 * data, renders it, and can stamp metadata into the result. The batch methods call it once per
 * session and either merge the PDFs with MergeDocumentStreams or return them as a list. The FVC
 * fill step writes a trimmed parameter list back into the passed configuration, so that
 * configuration object changes for every later use.
 */
using RenraLio;
using RenteVel;
using JalbeRo.Enums;
using BradeRio;
using BradeRio.Extension;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace MileLix
{
    public partial class Print
    {
        // state of the archive-parsing handlers (OnArchiveParsingComplete, OnArchiveParsingCompleteBatch)
        private bool lockTaken;
        private List<Stream> streams;
        private readonly Stopwatch sw = new Stopwatch();
        private Patient _patient;
        private string _conclusion;
        private string _pdfHeader;
        private string _doctorName;

        public event EventHandler<CreatePdfFromArchiveCompleteArgs> OnCreatePdfFromArchiveComplete;

        /// <summary>
        /// Creates the PDF report of a session in the layout the configuration's print type names.
        /// </summary>
        public static Stream CreatePdfReportFromSession(Session session, PrintConfiguration printConfiguration)
        {
            var paperSize = printConfiguration.PaperSize;
            // sessionSpiro is the same session seen as spirometry, and it is set only when the
            // session is a SessionSpiro. The spirometry layouts read it, while the oximetry
            // layouts get the plain session.
            var sessionSpiro = session as SessionSpiro;
            ReportPatient report;
            switch (printConfiguration.PrintType)
            {
                case PrintType.MVV_STANDARD:
                    var mvvReport = new ReportSpiroMvv(paperSize, sessionSpiro);
                    FillMvvSpiroData(mvvReport, sessionSpiro, printConfiguration, ChartType.MVV_VolumeTime);
                    report = mvvReport;
                    break;
                case PrintType.VC_STANDARD:
                    var vcReport = new ReportSpiroFvcAtsStandard(paperSize);
                    FillVcSpiroData(vcReport, sessionSpiro, printConfiguration, ChartType.VC_VolumeTime);
                    report = vcReport;
                    break;
                case PrintType.FVC_NIOSH_OSHA_STAGGERED:
                    report = CreateFvcReport(new ReportSpiroFvcStaggered(paperSize), sessionSpiro, printConfiguration, ChartType.FVC_FlowVolumeStaggered, ChartType.FVC_VolumeTimeStaggered);
                    break;
                case PrintType.FVC_WINSPIROPRO_CLASSIC:
                    report = CreateFvcReport(new ReportSpiroFvc(paperSize), sessionSpiro, printConfiguration, ChartType.FVC_FlowVolume, ChartType.FVC_VolumeTime);
                    break;
                case PrintType.SA_FVC_WINSPIROPRO_CLASSIC:
                    report = CreateFvcReport(new ReportSpiroFvcSA(paperSize), sessionSpiro, printConfiguration, ChartType.FVC_FlowVolume, ChartType.FVC_VolumeTime);
                    break;
                case PrintType.FVC_CRONOLOGY:
                    // The chronology report is built with the configured parameter codes before
                    // CreateFvcReport runs, so it gets the list as it stood before ESI and FEF0212
                    // are stripped. Its flow-volume chart is then replaced by the chronology
                    // image, drawn from the trials whose BestOrder is not 3000.
                    var cronologyReport = CreateFvcReport(new ReportSpiroFvcCronology(paperSize, sessionSpiro, printConfiguration.ParametersCodeToPrintOrdered) { CurvesColors = printConfiguration.CurvesColors }, sessionSpiro, printConfiguration, ChartType.FVC_FlowVolume, ChartType.FVC_VolumeTime);
                    cronologyReport.ChartFlowVolume = WinFormSpiroChartUtility.GetFvcChronologyImage(ChartType.FVC_FlowVolumeAtsStandard, sessionSpiro.Trials.Cast<TrialSpiro>().Where(t => t.BestOrder != 3000).ToList(), printConfiguration.CurvesColors);
                    report = cronologyReport;
                    break;
                case PrintType.FVC_BRONCHO_CHALLENGE:
                    // Dose trials come in ascending date order, so LastOrDefault gives the latest
                    // dose. Its agent names the challenge on the report, and its curve is drawn as
                    // the last-challenge chart.
                    var lastBcTrial = sessionSpiro.GetTrialsOrderedByDateAsc(TrialTypeCode.FVC, PrePostTrialCode.BRCH, false).LastOrDefault();
                    var bcReport = new ReportSpiroFvcBronchoChallenge(paperSize)
                    {
                        ReportBronchoChallengeRows = GetBronchoChallengeRows(sessionSpiro),
                        BcAgent = lastBcTrial?.BcAgent?.Description,
                        PC20 = sessionSpiro.GetPc20Value()?.ToString("N2") ?? "-",
                        PD20 = sessionSpiro.GetPd20Value()?.ToString("N2") ?? "-",
                        IsComplete = sessionSpiro.IsBronchoChallengeSessionComplete()
                    };
                    // The return value is not needed because bcReport is filled in place. The four
                    // extra charts are set afterwards. Any of the three volume-time charts may be
                    // null when the matching trial or its curve is missing.
                    CreateFvcReport(bcReport, sessionSpiro, printConfiguration, ChartType.FVC_Broncho_Challenge_FlowVolume, ChartType.FVC_VolumeTime);
                    bcReport.ChartFev1Fall = WinFormSpiroChartUtility.GetBronchoChallengeChartImage(sessionSpiro);
                    bcReport.ChartPreVolumeTime = GetVolumeTimeChart(sessionSpiro.GetPreFvcOrderByBest(true).FirstOrDefault());
                    bcReport.ChartLastBronchoChallenge = GetVolumeTimeChart(lastBcTrial);
                    bcReport.ChartPostBD = GetVolumeTimeChart(sessionSpiro.GetPostFvcOrderByBest().FirstOrDefault());
                    report = bcReport;
                    break;
                case PrintType.FVC_ATS_STANDARD:
                // Both ATS print types share one layout and one pair of chart types.
                case PrintType.FVC_SVC_ATS_STANDARD:
                    report = CreateFvcReport(new ReportSpiroFvcAtsStandard(paperSize), sessionSpiro, printConfiguration, ChartType.FVC_FlowVolumeAtsStandard, ChartType.FVC_VolumeTimeAtsStandard);
                    break;
                case PrintType.OXI_SLEEP:
                    report = new ReportOxySleep(paperSize);
                    FillOxiData(report, session, printConfiguration);
                    break;
                case PrintType.OXI_6MWT:
                    report = new ReportOxy6MWT(paperSize);
                    FillOxiData(report, session, printConfiguration);
                    break;
                case PrintType.OXI_HOLTER:
                    report = new ReportOxyHolter(paperSize);
                    FillOxiData(report, session, printConfiguration);
                    break;
                // Any print type not listed here gets the generic oximetry layout, including
                // OXI_GENERIC as set by CreatePdfReportsFromSessions.
                default:
                    report = new ReportOxy(paperSize);
                    FillOxiData(report, session, printConfiguration);
                    break;
            }

            // Runs after the switch so that every layout gets the common data, whichever branch
            // built it.
            FillCommonData(report, session, printConfiguration);
            var pdf = report.CreatePdf();
            // A list of exactly one metadata set keeps the keys without a numeric suffix (see
            // SaveMetadataToPDFStream).
            return printConfiguration.AddDefaultMetadata
                ? SaveMetadataToPDFStream(pdf, new List<Dictionary<string, string>> { GetDefaultPDFMetadata(session) })
                : pdf;
        }

        /// <summary>
        /// One row per step of the challenge, in time order: the best PRE trial, each dose (BRCH trial) and the POST trial,
        /// each value with its change from PRE; the delta is the FEV1 fall the challenge chart draws.
        /// </summary>
        private static List<ReportBronchoChallengeRow> GetBronchoChallengeRows(SessionSpiro sessionSpiro)
        {
            // Without a PRE trial there is no baseline for the percentages, so no rows are
            // produced at all.
            var pre = sessionSpiro.GetPreFvcOrderByBest(true).FirstOrDefault();
            if (pre == null)
                return new List<ReportBronchoChallengeRow>();
            var doses = sessionSpiro.GetTrialsOrderedByDateAsc(TrialTypeCode.FVC, PrePostTrialCode.BRCH, false);
            var preFev1 = pre.GetParamaterMeasuredValue(ParameterCode.FEV1);
            // The first zero-dose trial is treated as the diluent step. It stays null when no such
            // trial exists.
            var diluentFev1 = doses.FirstOrDefault(t => t.BcAgentDosage == 0)?.GetParamaterMeasuredValue(ParameterCode.FEV1);
            // Percent change from PRE, for example a PRE FEV1 of 2.50 and a trial FEV1 of 2.00
            // give (2.00 − 2.50) / 2.50 × 100 = "-20.0". A PRE value of zero yields "-" rather
            // than a division by zero.
            string Change(TrialSpiro trial, ParameterCode code) => pre.GetParamaterMeasuredValue(code) == 0 ? "-"
                : ((trial.GetParamaterMeasuredValue(code) - pre.GetParamaterMeasuredValue(code)) / pre.GetParamaterMeasuredValue(code) * 100).ToString("N1");
            // Row order is PRE first, then the doses by date, then the POST trials by date. The
            // PRE row is found by reference, so the baseline's own deltas show "-".
            return new[] { pre }.Concat(doses).Concat(sessionSpiro.GetTrialsOrderedByDateAsc(TrialTypeCode.FVC, PrePostTrialCode.Post, false))
                .Select(t => new ReportBronchoChallengeRow
                {
                    TestDate = t.DateAndTime.ToString("HH:mm:ss"),
                    Phase = t == pre ? strings.PreTrialTitle : t.PrePostTrial == PrePostTrialCode.BRCH ? strings.BroncTrialTitle : strings.PostTrialTitle,
                    Dosage = t.BcAgentDosage?.ToString("0.###") ?? "-",
                    FEV1 = t.GetParamaterMeasuredValue(ParameterCode.FEV1).ToString("N2"),
                    PercentDelta = t == pre ? "-" : BradeRio.Extension.SessionExtensions.GetFev1FallSignedValue(preFev1, diluentFev1, t.GetParamaterMeasuredValue(ParameterCode.FEV1)).ToString("N1"),
                    PercentChangeFEV1 = Change(t, ParameterCode.FEV1),
                    FVC = t.GetParamaterMeasuredValue(ParameterCode.FVC).ToString("N2"),
                    PercentChangeFVC = Change(t, ParameterCode.FVC),
                    PEF = t.GetParamaterMeasuredValue(ParameterCode.PEF).ToString("N2"),
                    PercentChangePEF = Change(t, ParameterCode.PEF),
                    FEF2575 = t.GetParamaterMeasuredValue(ParameterCode.FEF2575).ToString("N2"),
                    PercentChangeFEF2575 = Change(t, ParameterCode.FEF2575)
                }).ToList();
        }

        // the volume-time chart of one trial, none without the trial
        private static Stream GetVolumeTimeChart(TrialSpiro trial) => trial?.CurvePoints == null ? null
            : WinFormSpiroChartUtility.GetChartImage(ChartType.FVC_VolumeTime, new List<List<CurvePoint>> { trial.CurvePoints }, new List<List<CurvePoint>>(), 0, 0, 0, 0, 0, 0, 0, 0, 0, true, false);

        /// <summary>
        /// Returns the same instance it received, so that a switch branch can construct, fill and
        /// assign the report in one expression.
        /// </summary>
        private static ReportSpiro CreateFvcReport(ReportSpiro report, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration, ChartType flowVolume, ChartType volumeTime)
        {
            FillFvcSpiroData(report, sessionSpiro, printConfiguration, flowVolume, volumeTime);
            return report;
        }

        /// <summary>
        /// Creates one PDF holding the reports of all the sessions, each in its own configuration.
        /// </summary>
        public static Stream CreateSinglePdfReportFromSessions(List<Tuple<Session, PrintConfiguration>> configurations, Action<double> reportProgress = null)
        {
            var reports = new List<Stream>();
            // Progress is reported as a percentage after each session, so four sessions report 25,
            // 50, 75 and 100.
            for (var i = 0; i < configurations.Count; i++)
            {
                reports.Add(CreatePdfReportFromSession(configurations[i].Item1, configurations[i].Item2));
                reportProgress?.Invoke((i + 1) * 100.0 / configurations.Count);
            }
            return MergeDocumentStreams(reports);
        }

        /// <summary>
        /// With one session there is nothing to merge, so the single report stream is returned as
        /// it is.
        /// </summary>
        public static Stream CreateSinglePdfReportFromSessions(Tuple<Session, PrintConfiguration> configuration) =>
            CreatePdfReportFromSession(configuration.Item1, configuration.Item2);

        /// <summary>
        /// Creates the PDF report of a turbine calibration: flow/volume curves, conditions and the volume and flow errors.
        /// </summary>
        public static Stream CreateCalibrationReport(Calibration calibration, PaperSize paperSize, string softwareName, string softwareVersion, bool isRfidDevice)
        {
            var report = new ReportCalibration(paperSize)
            {
                SoftwareName = softwareName,
                SoftwareVersion = softwareVersion,
                IsRfidDevice = isRfidDevice,
                InstrumentUsed = calibration.Device?.Name + " s/n " + calibration.Device?.SerialNumber,
                CalibrationDateTime = calibration.DateAndTime.ToShortDateString() + " " + calibration.DateAndTime.ToShortTimeString(),
                CalibrationOutcome = calibration.Outcome.ToString(),
                CalibrationOutcomeColor = calibration.Outcome == CalibrationOutcome.Pass ? Report.Color.Green : calibration.Outcome == CalibrationOutcome.Fail ? Report.Color.Red : Report.Color.Orange,
                SyringeVolume = calibration.SyringeVolume.ToString(),
                BarometricPressure = calibration.BarometricPressureMmhg.ToString("N0"),
                Temperature = calibration.TempCelsius + " °C / " + calibration.TempFahrenheit + " °F",
                Humidity = calibration.Humidity + " %",
                TurbineDescription = calibration.TurbineType.ToString(),
                ExpirationError = calibration.ExpirationError.ToString("N2"),
                InspirationError = calibration.InspirationError.ToString("N2"),
                FastVolumeExp = calibration.FastFvc_L.ToString("N2"),
                MediumVolumeExp = calibration.MediumFvc_L.ToString("N2"),
                SlowVolumeExp = calibration.SlowFvc_L.ToString("N2"),
                FastPefExp = (calibration.FastPef_Ls * 60).ToString("N0"),
                MediumPefExp = (calibration.MediumPef_Ls * 60).ToString("N0"),
                SlowPefExp = (calibration.SlowPef_Ls * 60).ToString("N0"),
                FastVolumeInsp = calibration.FastFivc_L.ToString("N2"),
                MediumVolumeInsp = calibration.MediumFivc_L.ToString("N2"),
                SlowVolumeInsp = calibration.SlowFivc_L.ToString("N2"),
                FastPefInsp = (calibration.FastPif_Ls * 60).ToString("N0"),
                MediumPefInsp = (calibration.MediumPif_Ls * 60).ToString("N0"),
                SlowPefInsp = (calibration.SlowPif_Ls * 60).ToString("N0"),
                Signature = calibration.Technician
            };
            var curve = calibration.CurvePoints?.ToList();
            // The flow-volume image is set only when the calibration has curve points; otherwise
            // FvCurves is left unset.
            if (curve is { Count: > 0 })
                report.FvCurves = WinFormSpiroChartUtility.GetImage(ChartType.Calibration_FlowVolume, curve, null, null, 0, 0, 0, 0, 0, 0, 0, 0, 0);
            return report.CreatePdf();
        }

        /// <summary>
        /// Reports of the sessions of a parsed archive, each in the layout its kind of session takes.
        /// </summary>
        public static List<Stream> CreatePdfReportsFromSessions(List<Session> sessions, string conclusion, string pdfHeader, string doctorName)
        {
            var reports = new List<Stream>();
            // Sessions without trials are skipped, so the returned list can be shorter than the
            // input and its indexes need not match.
            foreach (var session in sessions.Where(s => s.Trials.Count > 0))
            {
                // Conclusion and doctor are written into the session objects themselves, so the
                // caller's sessions keep these values after the call.
                session.MedicalReport = conclusion;
                session.Doctor = doctorName;
                var printConfiguration = new PrintConfiguration
                {
                    PrintType = session is SessionSpiro ? PrintType.FVC_ATS_STANDARD : PrintType.OXI_GENERIC,
                    HeaderText1 = pdfHeader
                };
                reports.Add(CreatePdfReportFromSession(session, printConfiguration));
            }
            return reports;
        }

        /// <summary>
        /// Appends the pages of the given PDF documents, in order, into one document.
        /// </summary>
        public static Stream MergeDocumentStreams(List<Stream> documents)
        {
            var merged = new PdfDocument();
            foreach (var document in documents)
            {
                // The inputs usually sit at their end after being written, so each one is rewound
                // before PdfReader reads it.
                document.Position = 0;
                // Pages can only be added to another document from a source opened in Import mode.
                // Each source is disposed once its pages have been copied.
                using var input = PdfReader.Open(document, PdfDocumentOpenMode.Import);
                foreach (var page in input.Pages)
                    merged.AddPage(page);
            }
            var result = new MemoryStream();
            merged.Save(result);
            // Rewound so that the caller reads the merged PDF from its start.
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// Patient and session values a report carries as PDF metadata: name, code, session date and the best values.
        /// </summary>
        public static Dictionary<string, string> GetDefaultPDFMetadata(Session session)
        {
            // A missing patient gives empty strings, so these five keys are always present. The
            // session date uses the sortable "s" pattern, which does not depend on culture.
            var metadata = new Dictionary<string, string>
            {
                ["PatientCode"] = session.Patient?.Code ?? "",
                ["PatientFirstName"] = session.Patient?.FirstName ?? "",
                ["PatientLastName"] = session.Patient?.LastName ?? "",
                ["SessionDate"] = session.DateAndTime.ToString("s"),
                ["SessionType"] = session.SessionType.ToString()
            };
            // Spirometry takes the session's best values. Other sessions take the parameters of
            // their first trial, or none when there is no trial.
            var parameters = session is SessionSpiro spiro
                ? spiro.SpirometryDetails.BestAndPredictedValues.ConvertAll(p => (Parameter)p)
                : session.Trials.FirstOrDefault()?.Parameters ?? new List<Parameter>();
            foreach (var parameter in parameters)
                metadata[parameter.Code.ToString()] = parameter.MeasuredValue.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
            return metadata;
        }

        /// <summary>
        /// Writes the metadata into the PDF's document information; with several sets, each key ends with the set's number.
        /// </summary>
        public static Stream SaveMetadataToPDFStream(Stream pdf, List<Dictionary<string, string>> metadata)
        {
            // The rendered report stream is usually positioned at its end, so it is rewound before
            // opening.
            pdf.Position = 0;
            using var document = PdfReader.Open(pdf, PdfDocumentOpenMode.Modify);
            for (var i = 0; i < metadata.Count; i++)
            {
                foreach (var entry in metadata[i])
                {
                    // With two sets the keys become, for example, "PatientCode1" and
                    // "PatientCode2". A single set keeps "PatientCode".
                    var key = metadata.Count > 1 ? entry.Key + (i + 1) : entry.Key;
                    // The key is written as a PDF name, hence the leading slash.
                    document.Info.Elements.SetString("/" + key, entry.Value);
                }
            }
            var result = new MemoryStream();
            document.Save(result);
            result.Position = 0;
            return result;
        }

        /// <summary>
        /// Parameters in the order the codes give; a code the list lacks gets an empty (zero) parameter, so that rows line up.
        /// An empty list (no POST values) stays empty.
        /// </summary>
        private static List<Parameter> GetParameterToPrint(List<Parameter> parameters, ParameterCode[] codesOrdered)
        {
            // The same list instance is returned when it is empty, which lets callers test Count
            // to detect a missing POST phase.
            if (parameters.Count == 0)
                return parameters;
            // For example, codes [FVC, FEV1, PEF] over a list holding FEV1 and FVC give [FVC,
            // FEV1, PEF at 0.0]. When a code appears more than once in the list, Find takes the
            // first match.
            return codesOrdered
                .Select(code => parameters.Find(p => p.Code == code) ?? new ParameterSpiro(code, 0.0))
                .ToList();
        }

        private static void FillFvcSpiroData(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration, ChartType FVchartType, ChartType VTchartType)
        {
            // Columns for ESI and FEF0212 are dropped when no trial carries them. The filtered
            // array is assigned back into printConfiguration, so the removal stays in the caller's
            // configuration for later reports too.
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
                        .Where(p => p != ParameterCode.FEF0212)
                        .ToArray();
            }
            
            // Only enabled, undeleted FVC trials count here, ordered by BestOrder ascending. These
            // lists feed the trial tables in FillSpiroData, while the curve lists below are built
            // by their own queries.
            var preTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre)
                .OrderBy(t => t.BestOrder)
                .ToList();

            var postTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post)
                .OrderBy(t => t.BestOrder)
                .ToList();

            reportSpiro.VariabilityFEV1 = sessionSpiro.SpirometryDetails.VariabilityFev1.ToString();
            reportSpiro.VariabilityFEV1perc = sessionSpiro.SpirometryDetails.VariabilityFev1Perc.ToString();
            reportSpiro.VariabilityFVC = sessionSpiro.SpirometryDetails.VariabilityFvc.ToString();
            reportSpiro.VariabilityFVCperc = sessionSpiro.SpirometryDetails.VariabilityFvcPerc.ToString();

            // Best values are aligned to the configured code order, with zero parameters filling
            // any gap, so that PRE and POST columns line up row for row.
            var preParametersToPrint = GetParameterToPrint(
                sessionSpiro.SpirometryDetails.BestAndPredictedValues.ConvertAll(p => (Parameter)p),
                printConfiguration.ParametersCodeToPrintOrdered
            ).ConvertAll(p => (ParameterSpiro)p);
            
            var postParametersToPrint = GetParameterToPrint(
                sessionSpiro.SpirometryDetails.BestPostValues.ConvertAll(p => (Parameter)p), 
                printConfiguration.ParametersCodeToPrintOrdered
            ).ConvertAll(p => (ParameterSpiro)p);

            // Predicted and LLN values for the chart overlays fall back to 0 when the best values
            // lack that parameter.
            var predFvc = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC)?.PredictedValue ?? 0;
            var predPef = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)?.PredictedValue ?? 0;
            var predFev1 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)?.PredictedValue ?? 0;
            var predFef2575 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF2575)?.PredictedValue ?? 0;
            var predFef75 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF75)?.PredictedValue ?? 0;
            var predFef50 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEF50)?.PredictedValue ?? 0;

            var llnFvc = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FVC)?.LlnValue ?? 0;
            var llnPef = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.PEF)?.LlnValue ?? 0;
            var llnFev1 = sessionSpiro
                .SpirometryDetails.BestAndPredictedValues.Find(p => p.Code == ParameterCode.FEV1)?.LlnValue ?? 0;

            PredictedValuesProvider provider = sessionSpiro.SpirometryDetails.PrimaryPredictedProvider;
            
            // IsPostTrial is set only when best POST values exist. Otherwise it keeps whatever
            // value the report already had.
            if (postParametersToPrint is { Count: > 0 })
            {
                reportSpiro.IsPostTrial = true;
            }

            var printArchiveCurves = printConfiguration.GetOptionValue(PrintOption.PRINT_ONLY_ARCHIVE_CURVES);
            
            // Takes either the best trial only (archive-curves option) or up to
            // ATS_2019_MAX_CURVES trials by BestOrder. Trials without curve points are removed
            // after Take, so a missing curve is not replaced by a later trial and fewer curves are
            // drawn.
            List<List<CurvePoint>> curvesF = (from sessionTrial in sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).ConvertAll(t => t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();
            
            List<List<CurvePoint>> curvesFPost = (from sessionTrial in sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.FVC).ConvertAll(t => t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();
            
            // Only the flow-volume chart honours the predicted-area option and the predicted
            // provider, and it is rendered as PNG.
            reportSpiro.ChartFlowVolume = WinFormSpiroChartUtility.
                GetChartImage(FVchartType, 
                    curvesF,
                    curvesFPost,
                    predFvc, predPef, predFev1, llnFvc, llnPef, llnFev1, predFef75, predFef50, predFef2575, 
                    true, printConfiguration.ShowPredictedArea, 
                    chartImageFileFormat: ChartImageFileFormat.PNG,
                    provider: provider);

            reportSpiro.ChartVolumeTime = WinFormSpiroChartUtility.
                GetChartImage(VTchartType, 
                    curvesF,
                    curvesFPost,
                    predFvc, predPef, predFev1, llnFvc, llnPef, llnFev1, predFef75, predFef50, predFef2575, 
                    true, false);
            
            reportSpiro = AddQuadrantMatrixIfJapanese(reportSpiro, sessionSpiro, printConfiguration);
            
            // These counts give the number of curves actually drawn, not the number of trials in
            // the session.
            reportSpiro.PreCurvesNumber = curvesF.Count();
            reportSpiro.PostCurvesNumber = curvesFPost.Count();

            ParameterSpiro param = preParametersToPrint.Find(p => p.Code == ParameterCode.FVC);
            // Pictograms are filled only when FVC is among the PRE values. Because
            // GetParameterToPrint pads missing codes, this holds whenever FVC is configured and
            // PRE values exist. A null pictogram value is stored as -100.
            if (param != null)
            {
                reportSpiro.PictogramParam1Name = param.Name;
                reportSpiro.PictogramParam1PREvalue = param.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam1Zscore = param.zScoreValue;

                param = preParametersToPrint.Find(p => p.Code == ParameterCode.FEV1);
                reportSpiro.PictogramParam2Name = param?.Name;
                reportSpiro.PictogramParam2PREvalue = param?.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam2Zscore = param?.zScoreValue ?? 0;

                param = preParametersToPrint.Find(p => p.Code == ParameterCode.FEV1FVC);
                reportSpiro.PictogramParam3Name = param?.Name;
                reportSpiro.PictogramParam3PREvalue = param?.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam3Zscore = param?.zScoreValue ?? 0;
            }

            // POST pictograms are filled independently of the PRE block, and a missing parameter
            // gives -100 with a z-score of 0.
            if (postParametersToPrint is { Count: > 0 })
            {
                param = postParametersToPrint.Find(p => p.Code == ParameterCode.FVC);
                reportSpiro.PictogramParam1POSTvalue = param?.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam1ZscorePost = param?.zScoreValue ?? 0;

                param = postParametersToPrint.Find(p => p.Code == ParameterCode.FEV1);
                reportSpiro.PictogramParam2POSTvalue = param?.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam2ZscorePost = param?.zScoreValue ?? 0;

                param = postParametersToPrint.Find(p => p.Code == ParameterCode.FEV1FVC);
                reportSpiro.PictogramParam3POSTvalue = param?.GetPictogramValue() ?? -100;
                reportSpiro.PictogramParam3ZscorePost = param?.zScoreValue ?? 0;
            }

            // Trial tables are filled only when there is at least one PRE FVC trial.
            if (preTrials.Count > 0)
            {
                FillSpiroData(reportSpiro, sessionSpiro, spiroTrials: preTrials,
                    printConfiguration: printConfiguration,
                    bestPostParametersToPrint: postParametersToPrint, spiroTrialsPost: postTrials);
            }
        }

        private static void FillVcSpiroData(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration, ChartType chartType)
        {
            var preTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre)
                .OrderBy(t => t.BestOrder)
                .ToList();

            var postTrials = sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC)
                .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post)
                .OrderBy(t => t.BestOrder)
                .ToList();
            
            List<ParameterSpiro> postParametersToPrint = null;
            // POST values are gathered only when the session has POST VC trials. Otherwise null is
            // passed on to FillSpiroData as the best POST parameters.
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
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.Pre).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();

            List<List<CurvePoint>> curvesFPost = (from sessionTrial in sessionSpiro.GetEnabledAndUndeletedTrials(TrialTypeCode.VC).ConvertAll(t => t)
                    .FindAll(t => t.PrePostTrial == PrePostTrialCode.Post).OrderBy(t => t.BestOrder)
                    .Take(printArchiveCurves ? 1 : ATS_2019_MAX_CURVES)
                select sessionTrial.CurvePoints).Where(cp => cp != null).ToList();

            // VC reports have no flow-volume chart, only this volume-time chart.
            reportSpiro.ChartVolumeTime = WinFormSpiroChartUtility.
                GetChartImage(chartType,
                    curvesF,
                    curvesFPost,
                    0, 0, 0, 0, 0, 0, 0, 0, 0, //predicted values are not used for graphics in VC
                    true, false);

            reportSpiro = AddQuadrantMatrixIfJapanese(reportSpiro, sessionSpiro, printConfiguration);
            
            reportSpiro.PreCurvesNumber = curvesF.Count();
            reportSpiro.PostCurvesNumber = curvesFPost.Count();
            
            // Unlike the FVC path, FillSpiroData runs here even when the PRE list is empty.
            FillSpiroData(reportSpiro, sessionSpiro, spiroTrials: preTrials,
                printConfiguration: printConfiguration,
                bestPostParametersToPrint: postParametersToPrint, spiroTrialsPost: postTrials);
        }

        private static ReportSpiro AddQuadrantMatrixIfJapanese(ReportSpiro reportSpiro, SessionSpiro sessionSpiro, PrintConfiguration printConfiguration)
        {
            // The UI culture name is compared case-insensitively, so "ja-jp" matches as well.
            var isJapaneseCulture = string.Equals(System.Globalization.CultureInfo.CurrentUICulture.Name, "ja-JP", StringComparison.OrdinalIgnoreCase);
            
            if (isJapaneseCulture && printConfiguration.GetOptionValue(PrintOption.ShowQuadrantMatrix))
            {
                var preFvcTrials = sessionSpiro.GetUndeletedFVCTrials();
                var preVcTrials = sessionSpiro.GetUndeletedVCTrials();
                // The matrix is drawn only when the session has at least one undeleted FVC or VC
                // trial. Otherwise the report's ChartQuadrantMatrix is left as it was.
                if (preFvcTrials.Count > 0 || preVcTrials.Count > 0)
                {
                    reportSpiro.ChartQuadrantMatrix = WinFormSpiroChartUtility.GetQuadrantMatrixChartImage(sessionSpiro);
                }
            }

            // Returns the same instance it was given, so callers may reassign it or ignore the
            // result.
            return reportSpiro;
        }
    }
}
