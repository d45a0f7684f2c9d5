/*
 * Builds one HL7 v2 text of ORU^R01 messages from a list of sessions. ExportSessions makes a
 * message for each session that has a patient, collects failures in Errors instead of throwing,
 * and reports progress. GetMessage writes the header, patient and measurement segments, hands
 * spirometry or oximetry sessions to their block writers, then closes with a social-history block
 * whose OBR number follows those already written.
 */
using System.Globalization;
using System.Text;
using BradeRio;

namespace ZalvaZa.Services
{
    /// <summary>
    /// Exports sessions as HL7 v2 result messages (one MSH block a session), in the segment layout that
    /// <see cref="HL7.HL7Importer"/> reads: PID, PV1, ethnic group, age, height and weight, then the test blocks.
    /// </summary>
    public class HL7Exporter : MellaLorer<string>
    {
        private const string NewLine = "\n";
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        public override string ExportPatients(List<Patient> patients)
            => ExportSessions(patients.SelectMany(p => p.Sessions).ToList());

        public override string ExportSessions(List<Session> sessions, bool anonymousUser = false)
        {
            var hl7 = new StringBuilder();
            var i = 0;
            foreach (var session in sessions)
            {
                // i counts every session, skipped ones too, so with 4 sessions the reports run 25,
                // 50, 75 and 100 even when one is skipped; a skipped session reports nothing
                // itself.
                i++;
                if (session.Patient == null)
                {
                    Errors.Add(new MellaLoringException(null, $"{nameof(session.Id)} = {session.Id}", null, ExportingExceptionCategory.HL7_PatientDetailsIsNull));
                    continue;
                }

                try
                {
                    // GetMessage returns the whole message or throws, so a failing session adds no
                    // partial segments to the text.
                    hl7.Append(GetMessage(session, anonymousUser));
                }
                catch (Exception ex)
                {
                    Errors.Add(new MellaLoringException(null, "ExportSessions", ex, ExportingExceptionCategory.None));
                }

                NotifyProgressChanged(i * 100 / (double)sessions.Count);
            }

            return hl7.ToString();
        }

        private static string GetMessage(Session session, bool anonymousUser)
        {
            var patient = session.Patient;
            // The header date is the export time and the control id is the session id; with
            // anonymousUser the name is blank but the code and date of birth are still written,
            // any gender other than Female is written as M, and age 42.9 is written as 42.
            var segments = new List<string>
            {
                $"MSH|^~\\&|VALNEVIA|winspiroPRO|||{DateTime.Now:yyyyMMddHHmmss}||ORU^R01|{session.Id}|P|2.5|",
                $"PID|1||MRN^{Clean(patient.Code)}||{(anonymousUser ? string.Empty : Clean(patient.LastName))}^{(anonymousUser ? string.Empty : Clean(patient.FirstName))}||{patient.DateOfBirth:yyyyMMdd}|{(patient.Gender == GenderCode.Female ? "F" : "M")}|",
                "PV1|1|O|",
                $"OBX|1|NM|EthnicGroup||{(int)patient.Ethnicity}|",
                $"OBX|2|NM|Age||{Math.Floor(patient.CalculateAge(session.DateAndTime)).ToString(Invariant)}|years|",
                $"OBX|3|NM|Height||{patient.Height.ToString(Invariant)}|cm|",
                $"OBX|4|NM|Weight||{patient.Weight.ToString(Invariant)}|kg|"
            };

            // Sessions of other kinds get only the patient and social-history segments.
            if (session is SessionSpiro sessionSpiro)
                AddSpirometry(segments, sessionSpiro);
            else if (session is SessionOxi sessionOxi)
                AddOximetry(segments, sessionOxi);

            // Numbers the social-history OBR after those already added: a spirometry session with
            // its two fixed blocks and three trials has 5, so this one is 6; an oximetry session
            // gives 2.
            var obr = segments.Count(s => s.StartsWith("OBR")) + 1;
            segments.Add($"OBR|{obr}|||Social History|||{session.DateAndTime:yyyyMMddHHmmss}|");
            segments.Add($"OBX|1|CE|72166-2^SmokingStatus||{GetSmokingStatusCode(patient.SmokingStatus)}|");
            if (patient.SmokeType != null)
                segments.Add($"OBX|2|CE|SmokeType||{(int)patient.SmokeType}^{patient.SmokeType}|");
            segments.Add($"OBX|3|NM|SmokerYears||{patient.SmokerYears}|");
            segments.Add($"OBX|4|NM|SmokerMonths||{patient.SmokerMonths}|");
            segments.Add($"OBX|5|NM|8663-7 Cigarettes per day||{patient.CigarettesPerDay}|");

            // Each segment, the last included, ends with a newline, so messages appended one after
            // another stay apart.
            return string.Join(NewLine, segments) + NewLine;
        }

        private static void AddSpirometry(List<string> segments, SessionSpiro session)
        {
            var details = session.SpirometryDetails;
            var date = $"{session.DateAndTime:yyyyMMddHHmmss}";
            // obr runs across every block of the session, while obx restarts at 1 under each OBR.
            var obr = 1;

            segments.Add($"OBR|{obr++}|||Spirometry|||{date}|");
            var obx = 1;
            segments.Add($"OBX|{obx++}|ST|Conclusion||{Clean(session.MedicalReport)}|");
            segments.Add($"OBX|{obx++}|ST|Interpretation||{details.InterpretationPre}|");
            // The best-values block and the predicted block below read the same list, so both give
            // the same codes in the same order.
            foreach (var parameter in details.BestAndPredictedValues)
                segments.Add($"OBX|{obx++}|NM|{parameter.Code}||{parameter.MeasuredValue.ToString(Invariant)}|");

            segments.Add($"OBR|{obr++}|||SpirometryPredicted|||{date}|");
            obx = 1;
            segments.Add($"OBX|{obx++}|ST|RefValEquation||{details.PrimaryPredictedProvider}^{details.PrimaryPredictedProvider.ToCustomString()}|");
            foreach (var parameter in details.BestAndPredictedValues)
                segments.Add($"OBX|{obx++}|NM|{parameter.Code}||{parameter.PredictedValue.ToString(Invariant)}|");

            // The post-test block is written only when post values exist, and it then takes the
            // next OBR number.
            if (details.BestPostValues.Count > 0)
            {
                segments.Add($"OBR|{obr++}|||SpirometryBestPostValues|||{date}|");
                obx = 1;
                foreach (var parameter in details.BestPostValues)
                    segments.Add($"OBX|{obx++}|NM|{parameter.Code}||{parameter.MeasuredValue.ToString(Invariant)}|");
            }

            // Each undeleted trial gets its own OBR named by its trial type, with " POST" added
            // for post trials, e.g. "FVC POST".
            foreach (var trial in session.GetUndeletedTrials().OfType<TrialSpiro>())
            {
                var post = trial.PrePostTrial == PrePostTrialCode.Post ? " POST" : string.Empty;
                segments.Add($"OBR|{obr++}|||{trial.TrialType}{post}|||{trial.DateAndTime:yyyyMMddHHmmss}|");
                obx = 1;
                segments.Add($"OBX|{obx++}|NM|QualityCode||{trial.QualityIndex}|");
                foreach (var parameter in trial.Parameters)
                    segments.Add($"OBX|{obx++}|NM|{parameter.Code}||{parameter.MeasuredValue.ToString(Invariant)}|");

                var points = trial.CurvePoints?.OfType<CurvePointSpiro>().ToList();
                // The three curve segments come from one list in one order, so the k-th items of
                // the X, Y and time lists describe the same point; the tilde is the HL7 repetition
                // separator.
                if (points is { Count: > 0 })
                {
                    segments.Add($"OBX|{obx++}|NA|FlowVolumeXvalues||{string.Join("~", points.Select(p => p.Volume_L.ToString(Invariant)))}|");
                    segments.Add($"OBX|{obx++}|NA|FlowVolumeYvalues||{string.Join("~", points.Select(p => p.Flow_Ls.ToString(Invariant)))}|");
                    segments.Add($"OBX|{obx++}|NA|TimeStamps||{string.Join("~", points.Select(p => p.TimeStamp.ToString("o", Invariant)))}|");
                }
            }
        }

        private static void AddOximetry(List<string> segments, SessionOxi session)
        {
            // First throws when the session has no undeleted oximetry trial; ExportSessions then
            // records the error and skips the session.
            var trial = session.GetUndeletedTrials().OfType<TrialOxi>().First();
            var points = trial.CurvePoints.OfType<CurvePointOxi>().ToList();

            // A parameter missing from the trial is written as 0.
            string Value(ParameterCode code)
                => (trial.Parameters.FirstOrDefault(p => p.Code == code)?.MeasuredValue ?? 0).ToString(Invariant);

            segments.Add($"OBR|1|||Pulse oximetry|||{trial.DateAndTime:yyyyMMddHHmmss}|");
            segments.Add($"OBX|1|ST|Conclusion||{Clean(session.MedicalReport)}|");
            // Hours are total hours, so a duration of 1 h 2 min 3 s gives 010203 and 26 h 5 min
            // gives 260500.
            segments.Add($"OBX|2|TM|Duration||{(int)trial.Duration.TotalHours:00}{trial.Duration.Minutes:00}{trial.Duration.Seconds:00}|");
            segments.Add($"OBX|3|NM|TimeStep||{trial.TimeStep_sec}|s|");
            segments.Add($"OBX|4|NM|SpO2Min||{Value(ParameterCode.OXI_GENERIC_SPO2MIN)}|%|");
            segments.Add($"OBX|5|NM|SpO2Max||{Value(ParameterCode.OXI_GENERIC_SPO2MAX)}|%|");
            segments.Add($"OBX|6|NM|SpO2Mean||{Value(ParameterCode.OXI_GENERIC_SPO2AVG)}|%|");
            segments.Add($"OBX|7|NA|SpO2Curve||{string.Join("~", points.Select(p => p.SpO2))}|");
            segments.Add($"OBX|8|NM|HRMin||{Value(ParameterCode.OXI_GENERIC_HRMIN)}|bpm|");
            segments.Add($"OBX|9|NM|HRMax||{Value(ParameterCode.OXI_GENERIC_HRMAX)}|bpm|");
            segments.Add($"OBX|10|NM|HRMean||{Value(ParameterCode.OXI_GENERIC_HRAVG)}|bpm|");
            segments.Add($"OBX|11|NA|HRCurve||{string.Join("~", points.Select(p => p.HeartRate))}|");
        }

        // SNOMED CT codes of the smoking status, as the importer reads them
        private static string GetSmokingStatusCode(SmokingStatus status) => status switch
        {
            SmokingStatus.Smoker => "449868002^Smokes tobacco daily^SNOMEDCT_US",
            SmokingStatus.Former_Smoker => "8517006^Ex-smoker^SNOMEDCT_US",
            _ => "266919005^Never smoker^SNOMEDCT_US"
        };

        // field and segment separators can't stand inside a value
        private static string Clean(string value)
            => (value ?? string.Empty).Replace("|", " ").Replace("^", " ").Replace("\r", " ").Replace("\n", " ");
    }
}
