/*
 * Writes spirometry trials to a CSV file at the path given to the constructor, one row per trial.
 * ExportPatients gathers every patient's sessions and passes them to ExportSessions. For each
 * session, ExportSessions takes up to three pre FVC trials, three pre VC trials and three post FVC
 * trials, in that order, wraps each in a TrialRecord, and writes all rows in one call. The
 * TrialRecord constructor fills its text properties from the trial, the session's patient and the
 * session's spirometry details, using GetParameter for each pair of measured and predicted values.
 */
#nullable disable

using BradeRio.Models.Base;
using System.Globalization;
using CsvHelper;
using BradeRio;

namespace ZalvaZa.Services;

public partial class ValneviaOmronExporter(string csvFileName) : MellaLorer<FileInfo>
{
    private readonly string _csvFileName = csvFileName;

    public override FileInfo ExportPatients(List<Patient> patients)
    {
        // Sessions keep patient order, then each patient's own session order, so rows for one
        // patient stay together.
        return ExportSessions(patients.SelectMany(p => p.Sessions).ToList());
    }

    public override FileInfo ExportSessions(List<BradeRio.Session> sessions, bool anonymousUser = false)
    {
        // The file is created or overwritten at the stored path, and it is closed when this block
        // ends.
        using (var writer = new StreamWriter(_csvFileName))
        using (var csv = CsvWriter.Create(writer, new CsvWriterOptions { FormatProvider = CultureInfo.InvariantCulture }, false))
        {
            writer.NewLine = Environment.NewLine;

            var records = new List<TrialRecord>();

            // Cast throws InvalidCastException if any session is not a SessionSpiro, so only
            // spirometry sessions may be passed in.
            foreach (var s in sessions.Cast<SessionSpiro>())
            {
                // Add up to 3 PRE-BD FVCs
                var pre_bd_fvcs = s.GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.Pre).Take(3);
                // Take(3) caps each group, so a session with 5 pre FVCs, 2 pre VCs and 1 post FVC
                // gives 3 + 2 + 1 = 6 rows.
                records.AddRange(pre_bd_fvcs.Select(t => new TrialRecord(t, s, false)));

                // Add up to 3 PRE-BD VCs
                var pre_bd_vcs = s.GetTrialsOrderedByBest(TrialTypeCode.VC, PrePostTrialCode.Pre).Take(3);
                records.AddRange(pre_bd_vcs.Select(t => new TrialRecord(t, s, false)));

                // Add up to 3 POST-BD FVCs
                var post_bd_fvcs = s.GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.Post).Take(3);
                // Only FVC trials are taken after bronchodilation, so post VC trials never reach
                // the file.
                records.AddRange(post_bd_fvcs.Select(t => new TrialRecord(t, s, true)));
            }

            // Every session's rows are collected first and then written together in this single
            // call.
            csv.WriteRecords(records);

            return new FileInfo(this._csvFileName);
        }
    }

    [CsvRecord]
    public partial class TrialRecord
    {
        private readonly TrialSpiro _trial;
        private readonly Patient _patient;
        private readonly SpirometryDetails _spirometryDetails;

        // the CsvHelper record generator maps the parameterless constructor and the settable properties
        internal TrialRecord() { }

        /// <summary>
        /// isPost sets the phase columns and picks the PRE or POST grade and interpretation. It
        /// does not filter the trial, so the caller must pass a trial from the matching phase.
        /// </summary>
        internal TrialRecord(TrialSpiro trial, SessionSpiro session, bool isPost)
        {
            _trial = trial;
            _patient = session.Patient;
            // _trial and _spirometryDetails must be set before the GetParameter calls below,
            // because GetParameter reads both fields.
            _spirometryDetails = (session).SpirometryDetails;

            PatientCode = _patient.InteroperabilityId;
            DateTime = trial.DateAndTime.ToString(CultureInfo.InvariantCulture);

            PredictedSource = _spirometryDetails.PrimaryPredictedProvider.ToString();
            // Any trial type other than FVC is written as "VC".
            TrialType = trial.TrialType == TrialTypeCode.FVC ? "FVC" : "VC";
            PrePostTrial = isPost ? PrePostTrialCode.Post.ToString() : PrePostTrialCode.Pre.ToString();

            (string fvcMeasured, string fvcPredicted) = GetParameter(ParameterCode.FVC);
            MeasuredFvc = fvcMeasured;
            PredictedFvc = fvcPredicted;

            // The predicted value for VEXT is discarded, because there is no predicted column for
            // EVol.
            var (evolMeasured, _) = GetParameter(ParameterCode.VEXT);
            MeasuredEVol = evolMeasured;

            (string fev1Measured, string fev1Predicted) = GetParameter(ParameterCode.FEV1);
            MeasuredFev1 = fev1Measured;
            PredictedFev1 = fev1Predicted;

            (string fev6Measured, string fev6Predicted) = GetParameter(ParameterCode.FEV6);
            MeasuredFev6 = fev6Measured;
            PredictedFev6 = fev6Predicted;

            (string pefMeasured, string pefPredicted) = GetParameter(ParameterCode.PEF);
            MeasuredPef = pefMeasured;
            PredictedPef = pefPredicted;

            (string fef2575Measured, string fef2575Predicted) = GetParameter(ParameterCode.FEF2575);
            MeasuredFef2575 = fef2575Measured;
            PredictedFef2575 = fef2575Predicted;

            (string vcMeasured, string vcPredicted) = GetParameter(ParameterCode.VC);
            MeasuredVc = vcMeasured;
            PredictedVc = vcPredicted;

            // Get remaining properties from Spirometry Details
            QualityControlGrade = isPost ? _spirometryDetails.ATS2005QualityControlGradePOST.ToString() : _spirometryDetails.ATS2005QualityControlGradePRE.ToString();
            // Both columns come from the session, not from the trial, so every row of the same
            // session and phase repeats them.
            AutomaticInterpretation = isPost ? _spirometryDetails.InterpretationPostBd.ToString() : _spirometryDetails.InterpretationPre.ToString();
        }
        /// <summary>
        /// The measured value comes from the trial's own parameters, and the predicted value comes
        /// from the session's BestAndPredictedValues. If a code is missing, that side is an empty
        /// string. If the same code appears twice, SingleOrDefault throws.
        /// </summary>
        private (string Measured, string Predicted) GetParameter(ParameterCode parameterCode)
        {
            var trialParam = _trial.Parameters.SingleOrDefault(p => p.Code == parameterCode);
            string measured = trialParam?.GetStringForPresentation() ?? string.Empty;

            var predictedParam = _spirometryDetails.BestAndPredictedValues.SingleOrDefault(p => p.Code == parameterCode);
            string predicted = predictedParam?.GetStringForPresentation(ParameterSpiroValueType.PREDICTED) ?? string.Empty;

            return (measured, predicted);
        }

        /// <summary>
        /// Every row carries the constant "1".
        /// </summary>
        public string Protocol { get; internal set; } = "1";
        public string PatientCode { get; internal set; }
        public string DateTime { get; internal set; }
        public string TrialType { get; internal set; }
        public string PrePostTrial { get; internal set; }
        public string PredictedSource { get; internal set; }
        public string QualityControlGrade { get; internal set; }
        public string AutomaticInterpretation { get; internal set; }
        public string MeasuredFvc { get; internal set; }
        public string PredictedFvc { get; internal set; }
        public string MeasuredEVol { get; internal set; }
        public string MeasuredFev1 { get; internal set; }
        public string PredictedFev1 { get; internal set; }
        public string MeasuredFev6 { get; internal set; }
        public string PredictedFev6 { get; internal set; }
        public string MeasuredPef { get; internal set; }
        public string PredictedPef { get; internal set; }
        public string MeasuredFef2575 { get; internal set; }
        public string PredictedFef2575 { get; internal set; }
        public string MeasuredVc { get; internal set; }
        public string PredictedVc { get; internal set; }
    }
}
