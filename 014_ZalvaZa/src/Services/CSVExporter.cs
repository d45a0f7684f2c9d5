/*
 * Builds semicolon-separated text with one header row and then one row for each undeleted trial of
 * each session whose PatientId is set. Both public exports call MakeHeader first; it also counts
 * the undeleted trials across all given sessions, and that count is passed through MakeBody into
 * ExportTrial for progress reporting. Row columns must match the header order, including the
 * anonymous switch that drops the two name columns and the pair of columns for each configured
 * parameter code. A failing trial or a session without PatientId is added to Errors, and the
 * export carries on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using BradeRio;

namespace ZalvaZa.Services
{
    public class CSVExporter : MellaLorer<string>
    {
        // Separators
        private const string SEP = ";";
        /// <summary>
        /// Free-text fields are cleaned so that they cannot split a row or a column: SEP becomes
        /// REPLACING_SEP and LINE_SEP becomes REPLACING_LINE_SEP.
        /// </summary>
        private const string LINE_SEP = "\n";
        private const string REPLACING_SEP = ",";
        private const string REPLACING_LINE_SEP = "";

        /// <summary>
        /// The order of this list sets the order of the parameter columns in both the header and
        /// the rows, with a measured column and a predicted column for each code.
        /// </summary>
        private readonly List<ParameterCode> _parameterCodes;

        public CSVExporter(List<ParameterCode> pmsList)
        {
            // Only the reference is kept, so later changes to the caller's list change the columns
            // of later exports.
            _parameterCodes = pmsList;
        }

        public override string ExportPatients(List<Patient> patients)
        {
            StringBuilder sb = new StringBuilder();

            // Sessions of all patients are flattened so that one header is written and the
            // progress total covers every patient; anonymousUser stays false here.
            sb.AppendLine(MakeHeader(patients.SelectMany(p => p.Sessions).ToList(), out int trialsCount));

            foreach (Patient p in patients)
            {
                sb.Append(MakeBody(p.Sessions, trialsCount));
            }

            return sb.ToString();
        }

        public override string ExportSessions(List<Session> sessions, bool anonymousUser = false)
        {
            StringBuilder sb = new StringBuilder();

            // The same anonymousUser flag goes to header and body so that both drop the same name
            // columns.
            sb.AppendLine(MakeHeader(sessions, out int trialsCount, anonymousUser));
            sb.Append(MakeBody(sessions, trialsCount, anonymousUser));

            return sb.ToString();
        }

        private string MakeBody(List<Session> sessions, int trialCount, bool anonymousUser = false)
        {
            StringBuilder sb = new StringBuilder();

            foreach (Session sess in sessions)
            {
                // A session with a null PatientId produces no rows and is recorded as a
                // CSV_patientIdNull error whose message carries the session Id.
                if (sess.PatientId != null)
                {
                    // The counter restarts at zero for each session, and ExportTrial increments it
                    // through ref.
                    int currentTrialsCount = 0;
                    foreach (var tr in sess.GetUndeletedTrials())
                    {
                        // An exception in one trial drops only that row; the other trials still
                        // export.
                        try
                        {
                            sb.AppendLine(ExportTrial(ref currentTrialsCount, trialCount, sess, tr, anonymousUser));
                        }
                        catch (Exception ex)
                        {
                            Errors.Add(new MellaLoringException(null, "ExportSessions", ex, ExportingExceptionCategory.None));
                        }
                    }
                }
                else
                {
                    Errors.Add(new MellaLoringException(null, $"{nameof(sess.Id)} = {sess.Id}", null, ExportingExceptionCategory.CSV_patientIdNull));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each field is appended followed by SEP, and the final separator is cut off before
        /// returning, so the row has no trailing semicolon.
        /// </summary>
        private string ExportTrial(ref int currentTrialsCount, int trialCount, Session sess, Trial tr, bool anonymousUser = false)
        {
            String FormatString(string str)
            {
                return String.Format("{0}{1}", str, SEP);
            }

            String ConvertNullableBoolToYesNoString(bool? nullableBoolValue)
            {
                // Null and false both give "no".
                if (nullableBoolValue == null || !nullableBoolValue.Value) return "no";

                return "yes";
            }

            StringBuilder sb = new StringBuilder();

            // PatientId can be set while Patient is null; the patient and smoking columns are then
            // written empty but still separated, which keeps later columns aligned.
            bool sessionHasPatient = sess.Patient != null;

            // Dati paziente
            sb.Append(FormatString(sessionHasPatient ? sess.Patient.Code.Replace(SEP, REPLACING_SEP).Replace(LINE_SEP, REPLACING_LINE_SEP) : string.Empty));
            if (!anonymousUser)
            {
                sb.Append(FormatString(sessionHasPatient ? sess.Patient.LastName.Replace(SEP, REPLACING_SEP).Replace(LINE_SEP, REPLACING_LINE_SEP) : string.Empty));
                sb.Append(FormatString(sessionHasPatient ? sess.Patient.FirstName.Replace(SEP, REPLACING_SEP).Replace(LINE_SEP, REPLACING_LINE_SEP) : string.Empty));
            }
            sb.Append(FormatString(sessionHasPatient ? DateFormat(sess.Patient.DateOfBirth) : string.Empty));
            sb.Append(FormatString(sessionHasPatient ? (sess.Patient.Gender == GenderCode.F ? "F" : "M") : string.Empty));
            sb.Append(FormatString(sessionHasPatient ? sess.Patient.Ethnicity.ToString() : string.Empty));
            sb.Append(FormatString(sessionHasPatient ? sess.Patient.Height.ToString(CultureInfo.InvariantCulture) : string.Empty));
            sb.Append(FormatString(sessionHasPatient ? sess.Patient.Weight.ToString(CultureInfo.InvariantCulture) : string.Empty));

            // Dati esame
            sb.Append(FormatString(DateTimeFormat(tr.DateAndTime)));
            sb.Append(FormatString(sessionHasPatient ? sess.Patient.SmokingStatus.ToString() : string.Empty));
            // The ExSmoker column is "yes" only when SmokingStatus is Ex.
            sb.Append(FormatString(sessionHasPatient ? (sess.Patient.SmokingStatus == SmokingStatus.Ex ? "yes" : "no") : string.Empty));
            sb.Append(FormatString(sessionHasPatient ? sess.Patient.SmokerYears.ToString() : string.Empty));
            sb.Append(FormatString(sessionHasPatient ? sess.Patient.CigarettesPerDay.ToString() : string.Empty));

            string reproducibility = string.Empty;
            // Reproducibility is filled only for spirometry sessions that have details and only
            // for non-SVC trials, and IsPost picks the Post or Pre flags. For example, a post FVC
            // trial with FvcPost true, Fev1Post null and PefPost false gives
            // "FVC:yes-FEV1:no-PEF:no"; any other trial type gives only a VC flag.
            if (sess is SessionSpiro sessionSpiro && sessionSpiro.SpirometryDetails != null && tr.TrialType != TrialTypeCode.SVC)
            {
                SpirometryDetails spirometryDetails = sessionSpiro.SpirometryDetails;
                if (sessionSpiro.IsPost(tr.TrialType))
                {
                    if (tr.TrialType == TrialTypeCode.FVC)
                    {
                        reproducibility = $"FVC:{ConvertNullableBoolToYesNoString(spirometryDetails.FvcPostRepeatability)}-FEV1:{ConvertNullableBoolToYesNoString(spirometryDetails.Fev1PostRepeatability)}-PEF:{ConvertNullableBoolToYesNoString(spirometryDetails.PefPostRepeatability)}";
                    }
                    else
                    {
                        reproducibility = $"VC:{ConvertNullableBoolToYesNoString(spirometryDetails.VcPostRepeatability)}";
                    }
                }
                else
                {
                    if (tr.TrialType == TrialTypeCode.FVC)
                    {
                        reproducibility = $"FVC:{ConvertNullableBoolToYesNoString(spirometryDetails.FvcPreRepeatability)}-FEV1:{ConvertNullableBoolToYesNoString(spirometryDetails.Fev1PreRepeatability)}-PEF:{ConvertNullableBoolToYesNoString(spirometryDetails.PefPreRepeatability)}";
                    }
                    else
                    {
                        reproducibility = $"VC:{ConvertNullableBoolToYesNoString(spirometryDetails.VcPreRepeatability)}";
                    }
                }
            }
            sb.Append(FormatString(reproducibility));
            sb.Append(FormatString(sess is SessionSpiro sessionSpirometry && sessionSpirometry.SpirometryDetails != null ? Enum.GetName(typeof(PredictedValuesProvider), sessionSpirometry.SpirometryDetails.PrimaryPredictedProvider) : string.Empty));

            sb.Append(FormatString(tr.Device?.Name ?? string.Empty));
            sb.Append(FormatString(DateFormat(tr.DateAndTime)));
            sb.Append(FormatString(TimeFormat(tr.DateAndTime)));
            sb.Append(FormatString(tr.TrialType.ToString()));
            // Trials that are not TrialSpiro leave Accettability, PrePost and BestTrial empty.
            sb.Append(FormatString(tr is TrialSpiro trs ? (trs.IsAcceptable ? "yes" : "no") : string.Empty));
            sb.Append(FormatString(tr is TrialSpiro trScope ? Enum.GetName(typeof(PrePostTrialCode), trScope.PrePostTrial) : string.Empty));
            // BestTrial is "X" when the session's best trial for this trial type compares equal to
            // the current trial.
            sb.Append(FormatString((sess is SessionSpiro sS && tr is TrialSpiro trS) ? (sS.GetBestTrial(tr.TrialType) == tr as TrialSpiro ? "X" : string.Empty) : string.Empty));

            // Dati dei parametri
            for (int i = 0; i < _parameterCodes.Count; i++)
            {
                var parameter = tr.Parameters.Find(x => x.Code == _parameterCodes[i]);

                if (parameter != null)
                {
                    // A measured value of zero is written empty, the same as a missing value.
                    sb.Append(parameter.MeasuredValue == 0 ? string.Empty : parameter.MeasuredValue.ToString(CultureInfo.InvariantCulture));
                    sb.Append(SEP);

                    // A predicted value is written only if BestAndPredictedValues contains the
                    // code, and a zero predicted value is written empty. If the code appears more
                    // than once, SingleOrDefault throws, and MakeBody records the error and drops
                    // this row.
                    if (sess is SessionSpiro sessSpxProv && sessSpxProv.SpirometryDetails != null && sessSpxProv.SpirometryDetails.BestAndPredictedValues != null && sessSpxProv.SpirometryDetails.BestAndPredictedValues.SingleOrDefault(p => p.Code == parameter.Code) != null)
                        sb.Append(sessSpxProv.SpirometryDetails.BestAndPredictedValues.SingleOrDefault(p => p.Code == parameter.Code)?.PredictedValue == 0 ? string.Empty : sessSpxProv.SpirometryDetails.BestAndPredictedValues.SingleOrDefault(p => p.Code == parameter.Code)?.PredictedValue.ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    sb.Append(SEP);
                }
                // Closes the predicted column, so each parameter takes exactly two columns in
                // every branch.
                sb.Append(SEP);
            }

            // The report comes from SessionSpiro, or else from SessionOxi. SEP, newlines and
            // commas are all replaced by REPLACING_LINE_SEP before accents are stripped, so the
            // report stays a single column.
            sb.Append(RemoveAccents((sess as SessionSpiro)?.MedicalReport
                ?.Replace(SEP, REPLACING_LINE_SEP)
                .Replace(LINE_SEP, REPLACING_LINE_SEP)
                .Replace(REPLACING_SEP, REPLACING_LINE_SEP)
            ?? (sess as SessionOxi)?.MedicalReport
                ?.Replace(SEP, REPLACING_LINE_SEP)
                .Replace(LINE_SEP, REPLACING_LINE_SEP)
                .Replace(REPLACING_SEP, REPLACING_LINE_SEP)
                ?? string.Empty));
            // This separator is the one that the final Remove cuts off.
            sb.Append(SEP);

            currentTrialsCount++;
            // Example: with trialCount 10, the third trial of a session reports 30. The divisor is
            // never zero here because this trial was counted in the header.
            NotifyProgressChanged((double)currentTrialsCount * (double)100 / (double)trialCount);

            // Removes the last character, which is the trailing SEP.
            return sb.ToString().Remove(sb.ToString().Length - 1, 1);
        }

        /// <summary>
        /// Decomposes to FormD so that accented letters split into a base letter plus combining
        /// marks, drops the NonSpacingMark characters and recomposes, so "è" becomes "e"; null or
        /// empty input gives an empty string.
        /// </summary>
        private static string RemoveAccents(string text)
        {
            if (string.IsNullOrEmpty(text)) return string.Empty;

            string formD = text.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            //clear diacritics
            foreach (char t in formD)
            {
                UnicodeCategory uc = CharUnicodeInfo.GetUnicodeCategory(t);

                if (uc != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(t);
                }
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// The header column order must match the append order in ExportTrial, and the out
        /// parameter returns the progress total.
        /// </summary>
        private string MakeHeader(List<Session> sessions, out int trialCount, bool anonymousUser = false)
        {
            StringBuilder sb = new StringBuilder();

            // Dati paziente
            sb.Append("Code");         // 1
            sb.Append(SEP);
            if (!anonymousUser)
            {
                sb.Append("LastName");     // 2
                sb.Append(SEP);
                sb.Append("Name");         // 3
                sb.Append(SEP);
            }
            sb.Append("BirthDate");    // 4
            sb.Append(SEP);
            sb.Append("Gender");       // 5
            sb.Append(SEP);
            sb.Append("EthnicGroup");  // 6
            sb.Append(SEP);
            sb.Append("Height_cm");    // 7
            sb.Append(SEP);
            sb.Append("Weight_kg");    // 8
            sb.Append(SEP);

            // Dati esame
            sb.Append("VisitDate");
            sb.Append(SEP);
            sb.Append("Smoker");
            sb.Append(SEP);
            sb.Append("ExSmoker");
            sb.Append(SEP);
            sb.Append("SmokeYears");
            sb.Append(SEP);
            sb.Append("SmokeQty");
            sb.Append(SEP);
            sb.Append("Reproducibility");
            sb.Append(SEP);
            sb.Append("PredictedSource");
            sb.Append(SEP);
            sb.Append("DeviceTypeName");
            sb.Append(SEP);
            sb.Append("TrialDate");
            sb.Append(SEP);
            sb.Append("TrialTime");
            sb.Append(SEP);
            sb.Append("TrialType");
            sb.Append(SEP);
            sb.Append("Accettability");
            sb.Append(SEP);
            sb.Append("PrePost");
            sb.Append(SEP);
            sb.Append("BestTrial");
            sb.Append(SEP);

            // Dati dei parametri
            foreach (ParameterCode pc in _parameterCodes)
            {
                sb.Append(pc.ToString());
                sb.Append(SEP);
                // The measured column uses ToString and the predicted column uses Enum.GetName
                // plus "_PRED"; for defined enum values the two names match.
                sb.Append(string.Format(Enum.GetName(typeof(ParameterCode), pc) + "_PRED"));
                sb.Append(SEP);
            }

            sb.Append("Medical Report");
            sb.Append(SEP);

            // Counts the trials of every session, including sessions that MakeBody skips because
            // PatientId is null.
            trialCount = sessions.SelectMany(s => s.GetUndeletedTrials()).Count();

            // Cuts off the trailing SEP that follows "Medical Report".
            return sb.ToString().Remove(sb.ToString().Length - 1, 1);
        }

        /// <summary>
        /// DateTime.MinValue and MaxValue are treated as unset and give an empty string. In this
        /// custom format "/" is the current culture's date separator, so the output depends on
        /// culture.
        /// </summary>
        private static string DateFormat(DateTime dt)
        {
            if (dt.CompareTo(DateTime.MinValue) != 0
                && dt.CompareTo(DateTime.MaxValue) != 0)
                return dt.ToString("dd/MM/yyyy");

            return string.Empty;
        }

        /// <summary>
        /// Uses the same unset sentinels as DateFormat; ":" is the current culture's time
        /// separator.
        /// </summary>
        private static string TimeFormat(DateTime dt)
        {
            if (dt.CompareTo(DateTime.MinValue) != 0
                && dt.CompareTo(DateTime.MaxValue) != 0)
                return dt.ToString("HH:mm:ss");

            return string.Empty;
        }

        /// <summary>
        /// Combines the DateFormat and TimeFormat patterns with the same sentinel rule; the
        /// VisitDate column uses it.
        /// </summary>
        private static string DateTimeFormat(DateTime dt)
        {
            if (dt.CompareTo(DateTime.MinValue) != 0
                && dt.CompareTo(DateTime.MaxValue) != 0)
                return dt.ToString("dd/MM/yyyy HH:mm:ss");

            return string.Empty;
        }
    }
}
