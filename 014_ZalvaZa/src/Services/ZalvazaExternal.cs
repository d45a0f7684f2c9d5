/*
 * Turns lists of sessions or patients into semicolon-separated text, and times named phases of
 * work. CsvExporter writes one header from the configured parameter codes, then one row per
 * undeleted trial. MakeHeader and ExportTrial must emit columns in the same order. MakeHeader also
 * yields the total trial count that ExportTrial uses for progress reports, and rows that throw are
 * logged to Errors and skipped. The two _proTest wrappers build a new exporter per call and return
 * its output. ExecutionPhases keeps ExecutionPhase objects in list order; each Add stamps the
 * current time on the named phase and on the phase before it, and each phase turns its stamps into
 * millisecond intervals and statistics.
 */
using BradeRio;
using ObreVan;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZalvaZa.Services
{
    /// <summary>
    /// Delegates to a fresh ATSExporter on every call and returns its output unchanged.
    /// </summary>
    public class ATSExporter_proTest
    {
        public string ExportSessions(List<Session> sess)
        {
            ATSExporter exp = new ATSExporter();
            return exp.ExportSessions(sess);
        }
    }

    public class CSVExporter_proTest
    {

        private List<BradeRio.ParameterCode> _pms;
        /// <summary>
        /// Keeps the caller's list itself, so changing it later changes the parameter columns of
        /// the next export.
        /// </summary>
        public CSVExporter_proTest(List<ParameterCode> lstPars) {
            _pms = lstPars;
        }
        /// <summary>
        /// Builds a new CsvExporter from the stored codes on every call.
        /// </summary>
        public string ExportPatients(List<Patient> pats)
        {
            CsvExporter exp = new(this._pms);
            return exp.ExportPatients(pats);
        }
    }

    /// <summary>
    /// Produces semicolon-separated text with a header row and one row per undeleted trial; each
    /// configured parameter code adds a measured column and a predicted column.
    /// </summary>
    public class CsvExporter : MellaLorer<string>
    {
        private const string CsvSeparator = ";";
        private const string NewLine = "\n";
        /// <summary>
        /// Replaces semicolons found in patient text fields, so a value such as "A;B" becomes "A,B"
        /// and does not split into two columns.
        /// </summary>
        private const string ReplacingSep = ",";
        /// <summary>
        /// Empty replacement: line breaks in text fields are deleted rather than substituted,
        /// keeping each trial on one row.
        /// </summary>
        private const string ReplacingLineSep = "";

        private readonly ParameterCode[] _notPrintableParameters;
        /// <summary>
        /// Order of this list fixes the order of the parameter column pairs in both the header and
        /// every row.
        /// </summary>
        private readonly List<ParameterCode> _parameterCodes;

        public CsvExporter(List<ParameterCode> parameterCodes)
        {
            _parameterCodes = parameterCodes;
        }

        public override string ExportPatients(List<Patient> patients)
        {
            var msg = new StringBuilder();

            // Make header - done only one time
            var sessions = patients.SelectMany(p => p.Sessions).ToList();
            // The trial count is taken over the sessions of all patients together, so it is the
            // denominator for every progress report in this export.
            msg.AppendLine(MakeHeader(sessions, out var trialCount));

            foreach (var pat in patients)
            {
                // The body is built per patient, but every row has the column layout of the single
                // header written above.
                msg.Append(MakeBody(pat.Sessions, trialCount));
            }

            return msg.ToString();
        }

        public override string ExportSessions(List<Session> sessions, bool anonymousUser = false)
        {
            var msg = new StringBuilder();
            // The same anonymousUser flag goes to the header and the body, so dropping the name
            // columns happens on both sides and the columns stay aligned.
            msg.AppendLine(MakeHeader(sessions, out var trialCount, anonymousUser));

            msg.Append(MakeBody(sessions, trialCount, anonymousUser));

            return msg.ToString();
        }

        private string MakeBody(List<Session> sessions, int trialCount, bool anonymousUser = false)
        {
            var msg = new StringBuilder();
            foreach (var sess in sessions)
            {
                // A session without a patient id yields no rows; only an error naming its Id is
                // recorded.
                if (sess.PatientId is not null)
                {
                    // Counts rows of this session only; it is passed by ref so ExportTrial can
                    // increment it for progress reporting.
                    var currentTrialsCount = 0;
                    foreach (var trial in sess.GetUndeletedTrials())
                    {
                        try
                        {
                            msg.AppendLine(ExportTrial(ref currentTrialsCount, trialCount, sess, trial, anonymousUser));
                        }
                        catch (Exception ex)
                        {
                            // A failing trial is recorded and skipped, and the loop goes on with
                            // the next trial, so one bad trial does not abort the export.
                            this.Errors.Add(new MellaLoringException(null, "ExportSessions", ex, ExportingExceptionCategory.None));
                        }
                    }


                }
                else
                {
                    this.Errors.Add(new MellaLoringException(null, $"{nameof(sess.Id)} = {sess.Id}", null, ExportingExceptionCategory.CSV_patientIdNull));
                }
            }
            return msg.ToString();
        }

        /// <summary>
        /// Builds one row. Every field passes through FormatString, which appends the separator,
        /// and the final trailing separator is cut off at the end. The order of appends must match
        /// MakeHeader exactly.
        /// </summary>
        private string ExportTrial(ref int currentTrialsCount, int trialCount, Session sess, Trial trial, bool anonymousUser = false)
        {
            string FormatString(string str)
            {
                return $"{str}{CsvSeparator}";
            }

            // Null and false both map to "no"; only true gives "yes".
            string ConvertNullableBoolToYesNoString(bool? nullableBoolValue)
            {
                return nullableBoolValue == null || nullableBoolValue == false ? "no" : "yes";
            }

            var msg = new StringBuilder();

            // Without a loaded patient, each patient column is written as empty, but the
            // separators are still emitted so later columns keep their position.
            var filled = sess.Patient != null;

            msg.Append(FormatString(filled ? sess.Patient.Code.Replace(CsvSeparator, ReplacingSep).Replace(NewLine, ReplacingLineSep) : string.Empty));
            if (!anonymousUser)
            {
                // Name columns exist only for non-anonymous exports; the header omits them under
                // the same condition.
                msg.Append(FormatString(filled ? sess.Patient.LastName.Replace(CsvSeparator, ReplacingSep).Replace(NewLine, ReplacingLineSep) : string.Empty));
                msg.Append(FormatString(filled ? sess.Patient.FirstName.Replace(CsvSeparator, ReplacingSep).Replace(NewLine, ReplacingLineSep) : string.Empty));
            }
            msg.Append(FormatString(filled ? DateFormat(sess.Patient.DateOfBirth) : string.Empty));
            // Any gender value other than Female is written as "M".
            msg.Append(FormatString(filled ? (sess.Patient.Gender == GenderCode.Female ? "F" : "M") : string.Empty));
            msg.Append(FormatString(filled ? sess.Patient.Ethnicity.ToString() : string.Empty));
            // Invariant culture keeps the decimal point as "." whatever the machine locale, e.g.
            // 172.5 instead of 172,5.
            msg.Append(FormatString(filled ? sess.Patient.Height.ToString(CultureInfo.InvariantCulture) : string.Empty));
            msg.Append(FormatString(filled ? sess.Patient.Weight.ToString(CultureInfo.InvariantCulture) : string.Empty));
            // Fills the VisitDate column with the trial's date and time, not a session date.
            msg.Append(FormatString(DateTimeFormat(trial.DateAndTime)));
            msg.Append(FormatString(filled ? sess.Patient.SmokingStatus.ToString() : string.Empty));
            // ExSmoker is "yes" only for the Former_Smoker status.
            msg.Append(FormatString(filled ? (sess.Patient.SmokingStatus == SmokingStatus.Former_Smoker ? "yes" : "no") : string.Empty));
            msg.Append(FormatString(filled ? sess.Patient.SmokerYears.ToString() : string.Empty));
            msg.Append(FormatString(filled ? sess.Patient.CigarettesPerDay.ToString() : string.Empty));

            string reproducibility, predictedType;
            // Reproducibility applies only to spirometry sessions that have details, and never to
            // MVV trials; all other cases leave the column empty.
            if (sess is SessionSpiro sessSpiro &&
                sessSpiro.SpirometryDetails != null &&
                trial.TrialType != TrialTypeCode.MVV)
            {
                var spiroDetails = sessSpiro.SpirometryDetails;
                // IsPost picks the post or pre repeatability flags. FVC trials report three flags;
                // every other trial type reports the VC flag only.
                if (sessSpiro.IsPost(trial.TrialType))
                {
                    if (trial.TrialType == TrialTypeCode.FVC)
                    {
                        // For example, flags true, null and false give "FVC:yes-FEV1:no-PEF:no".
                        reproducibility = string.Format("FVC:{0}-FEV1:{1}-PEF:{2}",
                                                        ConvertNullableBoolToYesNoString(spiroDetails.FvcPostRepeatability),
                                                        ConvertNullableBoolToYesNoString(spiroDetails.Fev1PostRepeatability),
                                                        ConvertNullableBoolToYesNoString(spiroDetails.PefPostRepeatability)
                                                       );
                    }
                    else
                    {
                        reproducibility = string.Format("VC:{0}",
                                                        ConvertNullableBoolToYesNoString(spiroDetails.VcPostRepeatability)
                                                       );
                    }
                }
                else
                {
                    if (trial.TrialType == TrialTypeCode.FVC)
                    {
                        reproducibility = string.Format("FVC:{0}-FEV1:{1}-PEF:{2}",
                                                        ConvertNullableBoolToYesNoString(spiroDetails.FvcPreRepeatability),
                                                        ConvertNullableBoolToYesNoString(spiroDetails.Fev1PreRepeatability),
                                                        ConvertNullableBoolToYesNoString(spiroDetails.PefPreRepeatability)
                                                       );
                    }
                    else
                    {
                        reproducibility = string.Format("VC:{0}",
                                                        ConvertNullableBoolToYesNoString(spiroDetails.VcPreRepeatability)
                                                       );
                    }
                }
            }
            else
            {
                reproducibility = string.Empty;
            }

            msg.Append(FormatString(reproducibility));
            // Writes the enum name of the primary predicted-values provider, or empty for
            // non-spirometry sessions or sessions without details.
            msg.Append(FormatString((sess as SessionSpiro) is not null && (sess as SessionSpiro)?.SpirometryDetails is not null
                ? Enum.GetName(typeof(PredictedValuesProvider), (sess as SessionSpiro)?.SpirometryDetails.PrimaryPredictedProvider)
                : string.Empty));
            // A trial without a device gets an empty device column.
            msg.Append(FormatString(trial.Device?.Name ?? string.Empty));
            msg.Append(FormatString(DateFormat(trial.DateAndTime)));
            // HH gives a 24-hour clock, e.g. 14:05:09.
            msg.Append(FormatString(TimeFormat(trial.DateAndTime)));
            msg.Append(FormatString(trial.TrialType.ToString()));
            // Accettability and PrePost are filled only for TrialSpiro trials; other trial kinds
            // leave both columns empty.
            msg.Append(FormatString((trial as TrialSpiro) is not null
                ? ((TrialSpiro)trial).IsAcceptable
                    ? "yes"
                    : "no"
               : string.Empty));
            msg.Append(FormatString((trial as TrialSpiro) is not null
                ? Enum.GetName(typeof(PrePostTrialCode), ((TrialSpiro)(trial)).PrePostTrial)
                : string.Empty));
            // Marks "X" when the session's best trial of this type compares equal to the current
            // trial.
            msg.Append(FormatString(((sess as SessionSpiro) is not null && (trial as TrialSpiro) is not null)
                ? (sess as SessionSpiro)?.GetBestTrial(trial.TrialType) == (trial as TrialSpiro) ? "X" : string.Empty
                : string.Empty));

            // For 6MWT oximetry trials, the parameters are recomputed from the samples, the time
            // step and the patient's height and weight. They replace trial.Parameters on the trial
            // object itself. Patient data is read through trial.Session here, not through sess.
            if (trial.TrialSubType == TrialSubTypeCode.Oxi6MWT)
            {
                WalkTestAnalysis walkTestAnalysis = new();
                TrialOxi trialOximetryWalkTest = walkTestAnalysis.Get6MwtParams((TrialOxi)trial, (trial as TrialOxi).TimeStep_sec, trial.Session.Patient.Height, trial.Session.Patient.Weight);
                trial.Parameters = trialOximetryWalkTest.Parameters;
            }
            // Each code always yields two columns, measured then predicted, whether or not the
            // trial has that parameter.
            foreach (var parameterToSearch in _parameterCodes)
            {
                var parameter = trial.Parameters.Find(x => x.Code == parameterToSearch);
                if (parameter is not null)
                {
                    bool match = true;

                    // On 6MWT trials, only parameters whose oximetry type is 6MWT get a measured
                    // value; the rest leave the measured column empty.
                    if (trial.TrialSubType == TrialSubTypeCode.Oxi6MWT)
                    {
                        match = ParameterEnumExtension.GetOxiParameterType(parameter.Code) == TrialSubTypeCode.Oxi6MWT;
                    }

                    if (match)
                    {
                        // A zero measured value is written as empty. Other values are rounded to
                        // two decimals, e.g. 3.456 becomes "3.46".
                        msg.Append(parameter.MeasuredValue != 0 ? Math.Round(parameter.MeasuredValue, 2).ToString(CultureInfo.InvariantCulture) : string.Empty);
                    }
                    else
                    {
                        msg.Append(string.Empty);
                    }
                    msg.Append(CsvSeparator);

                    // A predicted value is written only when the session's best/predicted list has
                    // an entry for this code. SingleOrDefault throws if two entries share the
                    // code, and MakeBody then records and skips the trial.
                    if ((sess as SessionSpiro) is not null && (sess as SessionSpiro).SpirometryDetails is not null &&
                            (sess as SessionSpiro).SpirometryDetails.BestAndPredictedValues is not null &&
                            (sess as SessionSpiro).SpirometryDetails.BestAndPredictedValues.SingleOrDefault(p => p.Code == parameter.Code) is not null)
                    {
                        msg.Append((sess as SessionSpiro).SpirometryDetails.BestAndPredictedValues.SingleOrDefault(p =>
                                p.Code == parameter.Code)?.PredictedValue == 0
                            ? string.Empty
                            : ((sess as SessionSpiro).SpirometryDetails.BestAndPredictedValues.SingleOrDefault(p => p.Code == parameter.Code))?.PredictedValue.ToString(CultureInfo.InvariantCulture));
                    }
                }

                else
                {
                    // When the trial lacks this parameter, this separator and the one below leave
                    // both columns empty.
                    msg.Append($"{CsvSeparator}");
                }

                msg.Append($"{CsvSeparator}");
            }
            // The medical report comes from a spirometry or oximetry session. Semicolons, newlines
            // and commas are removed and accents are stripped; no report gives an empty field.
            msg.Append(RemoveAccents((((sess as SessionSpiro)?.MedicalReport ?? (sess as SessionOxi)?.MedicalReport)?.Replace(CsvSeparator, ReplacingLineSep).Replace(NewLine, ReplacingLineSep).Replace(ReplacingSep, ReplacingLineSep)) ?? string.Empty));
            msg.Append($"{CsvSeparator}");
            currentTrialsCount++;
            // Progress is rows done times 100 over the total trial count, e.g. the 3rd row of 12
            // reports 25.
            NotifyProgressChanged(currentTrialsCount * 100 / (double)trialCount);
            // Drops the separator appended after the medical report, so the row ends with the last
            // field.
            return msg.ToString().Remove(msg.ToString().Length - 1, 1);
        }

        /// <summary>
        /// Decomposes the text to FormD, drops the combining marks and recomposes, so "é" becomes
        /// "e". Null or empty input returns an empty string.
        /// </summary>
        private static string RemoveAccents(string text)
        {
            // RemoveAccents from https: //stackoverflow.com/questions/30190806/remove-accents-i-e-%C3%A8%C3%A0-%C3%B2%C3%A9%C3%B9no-combining-marks-in-c
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            string formD = text.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new ();

            foreach (char ch in formD)
            {
                // After FormD decomposition, accents are separate NonSpacingMark characters, so
                // skipping them keeps only the base letters.
                if (CharUnicodeInfo.GetUnicodeCategory(ch) != UnicodeCategory.NonSpacingMark)
                {
                    _ = sb.Append(ch);
                }
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Builds the header row in the same column order as ExportTrial. It also outputs, through
        /// trialCount, the number of undeleted trials in the given sessions, which ExportTrial uses
        /// as the progress denominator.
        /// </summary>
        private string MakeHeader(List<Session> sessions, out int trialCount, bool anonymousUser = false)
        {
            var msg = new StringBuilder();

            msg.Append("Code");
            msg.Append($"{CsvSeparator}");
            if (!anonymousUser)
            {
                msg.Append("LastName");
                msg.Append($"{CsvSeparator}");
                msg.Append("Name");
                msg.Append($"{CsvSeparator}");
            }
            msg.Append("BirthDate");
            msg.Append($"{CsvSeparator}");
            msg.Append("Gender");
            msg.Append($"{CsvSeparator}");
            msg.Append("EthnicGroup");
            msg.Append($"{CsvSeparator}");
            msg.Append("Height_cm");
            msg.Append($"{CsvSeparator}");
            msg.Append("Weight_kg");
            msg.Append($"{CsvSeparator}");

            msg.Append("VisitDate");
            msg.Append($"{CsvSeparator}");
            msg.Append("Smoker");
            msg.Append($"{CsvSeparator}");
            msg.Append("ExSmoker");
            msg.Append($"{CsvSeparator}");
            msg.Append("SmokeYears");
            msg.Append($"{CsvSeparator}");
            msg.Append("SmokeQty");
            msg.Append($"{CsvSeparator}");

            msg.Append("Reproducibility");
            msg.Append($"{CsvSeparator}");
            msg.Append("PredictedSource");
            msg.Append($"{CsvSeparator}");
            msg.Append("DeviceTypeName");
            msg.Append($"{CsvSeparator}");
            msg.Append("TrialDate");
            msg.Append($"{CsvSeparator}");
            msg.Append("TrialTime");
            msg.Append($"{CsvSeparator}");
            msg.Append("TrialType");
            msg.Append($"{CsvSeparator}");
            msg.Append("Accettability");
            msg.Append($"{CsvSeparator}");
            msg.Append("PrePost");
            msg.Append($"{CsvSeparator}");
            msg.Append("BestTrial");
            msg.Append($"{CsvSeparator}");

            // Parameter headers
            foreach (var pc in _parameterCodes)
            {
                // Each parameter gets a measured column named after the code and a predicted
                // column with the suffix "_PRED", matching the two columns written per code in
                // ExportTrial.
                msg.Append(pc.ToString());
                msg.Append($"{CsvSeparator}");
                msg.Append(string.Format(Enum.GetName(typeof(ParameterCode), pc) + "_PRED"));
                msg.Append($"{CsvSeparator}");

            }

            // Medical report
            msg.Append("Medical Report");
            msg.Append($"{CsvSeparator}");

            // Counted here so that progress can be reported against the full set of rows before
            // any row is built.
            trialCount = sessions.SelectMany(s => s.GetUndeletedTrials()).Count();

            // Removes the trailing separator after "Medical Report".
            return msg.ToString().Remove(msg.ToString().Length - 1, 1);

        }

        /// <summary>
        /// DateTime.MinValue and MaxValue count as no date and give an empty string. In these
        /// custom formats "/" and ":" become the current culture's date and time separators.
        /// </summary>
        private static string DateFormat(DateTime dt)
            => dt.CompareTo(DateTime.MinValue) != 0 && dt.CompareTo(DateTime.MaxValue) != 0
                ? dt.ToString("dd/MM/yyyy")
                : string.Empty;

        private static string TimeFormat(DateTime dt)
            => dt.CompareTo(DateTime.MinValue) != 0 && dt.CompareTo(DateTime.MaxValue) != 0
                ? dt.ToString("HH:mm:ss")
                : string.Empty;

        private static string DateTimeFormat(DateTime dt)
            => dt.CompareTo(DateTime.MinValue) != 0 && dt.CompareTo(DateTime.MaxValue) != 0
                ? dt.ToString("dd/MM/yyyy HH:mm:ss")
                : string.Empty;

        private bool IsPrintable(ParameterCode code) => !this._notPrintableParameters.Contains(code);
    }

    /// <summary>
    /// Collects timestamps for a named phase and reports the gaps between consecutive stamps in
    /// milliseconds.
    /// </summary>
    public class ExecutionPhase
    {
        #region Private fields
        private List<double>? _executionMillisecondsList;
        #endregion

        #region Public fields
        public string Name { get; set; }
        private List<DateTime> ExecutionTimestampList { get; set; }
        /// <summary>
        /// Built on first read and kept afterwards, so timestamps added after that read do not
        /// appear; read it only once all stamps are in. With fewer than two stamps it stays empty.
        /// </summary>
        public List<double> ExecutionMillisecondsList
        {
            get
            {
                if (_executionMillisecondsList == null)
                {
                    _executionMillisecondsList = new List<double>();
                    SetExecutionMillisecondsList();
                }
                return _executionMillisecondsList;
            }
        }
        /// <summary>
        /// Average, Min, Max and Total return 0 when there are no intervals. For stamps at 0, 150
        /// and 400 ms, the intervals are 150 and 250: average 200, min 150, max 250, total 400.
        /// </summary>
        public double Average
        {
            get
            {
                if (ExecutionMillisecondsList.Count > 0)
                {
                    return ExecutionMillisecondsList.Average();
                }
                return 0;
            }
        }
        public double Min
        {
            get
            {
                if (ExecutionMillisecondsList.Count > 0)
                {
                    return ExecutionMillisecondsList.Min();
                }
                return 0;
            }
        }
        public double Max
        {
            get
            {
                if (ExecutionMillisecondsList.Count > 0)
                {
                    return ExecutionMillisecondsList.Max();
                }
                return 0;
            }
        }
        public double Total
        {
            get
            {
                if (ExecutionMillisecondsList.Count > 0)
                {
                    return ExecutionMillisecondsList.Sum();
                }
                return 0;
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// A null or empty name leaves Name unset, and ExecutionPhases.Add will not store such a
        /// phase.
        /// </summary>
        public ExecutionPhase(string phaseName)
        {
            if (!string.IsNullOrEmpty(phaseName))
            {
                Name = phaseName;
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Creates the timestamp list on first use; stamps are kept in call order, and intervals
        /// are taken between neighbours in that order.
        /// </summary>
        public void Add(DateTime executionDateTime)
        {
            if (ExecutionTimestampList == null)
            {
                ExecutionTimestampList = new List<DateTime>();
            }
            ExecutionTimestampList.Add(executionDateTime);
        }
        #endregion
        #region Private methods
        private void SetExecutionMillisecondsList()
        {
            if (ExecutionTimestampList != null && ExecutionTimestampList.Count > 1)
            {
                _executionMillisecondsList = new List<double>();
                for (int i = 1; i < ExecutionTimestampList.Count; i++)
                {
                    // Each entry is the gap between a stamp and the one before it, so n stamps
                    // give n - 1 intervals.
                    _executionMillisecondsList.Add(ExecutionTimestampList[i].Subtract(ExecutionTimestampList[i - 1]).TotalMilliseconds);
                }

            }
        }
        #endregion
    }

    /// <summary>
    /// An ordered list of phases looked up by name, whose Add also timestamps the phases so that
    /// each phase's duration can be measured.
    /// </summary>
    public class ExecutionPhases : IList<ExecutionPhase>, IDisposable
    {
        #region Public fields
        /// <summary>
        /// The average of the per-phase averages, unweighted by how many intervals each phase has.
        /// </summary>
        public double Average
        {
            get
            {
                List<double> averages = new List<double>();
                this._base.ToList().ForEach(executionPhase => { averages.Add(executionPhase.Average); });
                return averages.Count > 0 ? averages.Average() : 0;
            }
        }
        public double Total
        {
            get
            {
                double total = 0;
                this._base.ToList().ForEach(executionPhase => { total += executionPhase.Total; });
                return total;
            }
        }
        /// <summary>
        /// A phase with fewer than two stamps reports 0, and that 0 then becomes the overall
        /// minimum. An empty list also returns 0.
        /// </summary>
        public double Min
        {
            get
            {
                double min = double.MaxValue;
                this._base.ToList().ForEach(executionPhase =>
                                                {
                                                    if (min > executionPhase.Min)
                                                    {
                                                        min = executionPhase.Min;
                                                    }
                                                });
                return min != double.MaxValue ? min : 0;
            }
        }
        /// <summary>
        /// An empty list returns 0 instead of double.MinValue.
        /// </summary>
        public double Max
        {
            get
            {
                double max = double.MinValue;
                this._base.ToList().ForEach(executionPhase =>
                                                {
                                                    if (max < executionPhase.Max)
                                                    {
                                                        max = executionPhase.Max;
                                                    }
                                                });
                return max != double.MinValue ? max : 0;
            }
        }
        #endregion
        #region IList
        public ExecutionPhase this[int index] { get => this._base[index]; set => this._base[index] = value; }
        /// <summary>
        /// Lookup returns the first phase with that name, or null. The setter ignores the name and
        /// appends the value to the list.
        /// </summary>
        public ExecutionPhase this[string phaseName] { get => this._base.FirstOrDefault(x => x.Name == phaseName); set => this._base.Add(value); }
        public int Count => this._base.Count;
        public bool IsReadOnly => false;
        #endregion
        #region Private fields
        private ExecutionPhase? _exportExecutionPhase;

        private IList<ExecutionPhase>? _base = new List<ExecutionPhase>();
        #endregion
        #region Public properties
        public string? LastPhaseName => this.LastPhase?.Name;
        /// <summary>
        /// Checks for the null list left by Dispose and for an empty list, returning null in both
        /// cases.
        /// </summary>
        public ExecutionPhase? LastPhase
        {
            get
            {
                if (this._base == null || this._base.Count == 0)
                {
                    return null;
                }
                else
                {
                    return this._base[this._base.Count -1];
                }
            }
        }
        #endregion

        #region IList methods
        /// <summary>
        /// Stamps the current time on the named phase, adding the phase first if it is new, and on
        /// the phase just before it in list order. Example: Add(A) stamps A only; then Add(B)
        /// stamps B and A, closing A's first interval.
        /// </summary>
        public void Add(ExecutionPhase item)
        {
            // Fallback when the item's phase is not stored (e.g. an empty name): the last phase
            // gets the stamp, closing its current interval.
            int exportExecutionPhaseIndex = this.Count > 0 ? (this.Count - 1) : -1;
            DateTime now = DateTime.Now;
            // Names are unique: a phase with the same name as a stored one is not added again; the
            // stored one is stamped instead.
            if (this[item.Name] == null && !string.IsNullOrEmpty(item.Name))
            {
                this._base.Add(item);
            }
            if (this[item.Name] != null)
            {
                this[item.Name].Add(now);
                // The previous phase is taken by list position, so re-adding an earlier phase
                // stamps its neighbour, not necessarily the phase timed last. For the first phase
                // this gives -1 and nothing extra is stamped.
                exportExecutionPhaseIndex = this.IndexOf(this[item.Name]) - 1;
            }
            if (exportExecutionPhaseIndex >= 0)
            {
                this[exportExecutionPhaseIndex].Add(now);
            }
        }

        public void Clear()
        {
            this._base.Clear();
        }
        public bool Contains(ExecutionPhase item)
        {
            return this._base.Contains(item);
        }
        public void CopyTo(ExecutionPhase[] array, int arrayIndex)
        {
            this._base.CopyTo(array, arrayIndex);
        }
        public void Dispose()
        {
            // After this, LastPhase returns null, while members that use the list directly would
            // fail on the null reference.
            this._base = null;
        }
        public IEnumerator<ExecutionPhase> GetEnumerator()
        {
            return this._base.GetEnumerator();
        }
        public int IndexOf(ExecutionPhase item)
        {
            return this._base.IndexOf(item);
        }
        public void Insert(int index, ExecutionPhase item)
        {
            this._base.Insert(index, item);
        }
        public bool Remove(ExecutionPhase item)
        {
            return this._base.Remove(item);
        }
        public void RemoveAt(int index)
        {
            this._base.RemoveAt(index);
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._base.GetEnumerator();
        }
        #endregion
    }


}
