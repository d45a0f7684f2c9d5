/*
 * Turns an ndd XML export into patients and spirometry sessions. Parse reads the whole document
 * once, on whichever of ConvertToPatients or ConvertToSessions is called first, and caches both
 * lists for the other call. Each patient gets a session for every Test of a known type found
 * anywhere under it, filled with best values and trials from ResultParameter items; values that
 * can't be read fall back to defaults instead of failing.
 */
using System.Globalization;
using System.Xml.Linq;
using BradeRio;

namespace ZalvaZa.Services
{
    /// <summary>
    /// Reads the XML export of the ndd EasyWare/EasyOne software (ndd / Patients / Patient / Intervals / Interval /
    /// Tests / Test with BestValues and Trials of ResultParameter items) into patients and spirometry sessions.
    /// </summary>
    public class NDDImporter : ZalvaZaer<string>
    {
        private List<Patient> _patients;
        private List<Session> _sessions;

        public NDDImporter(string nddXml) : base(nddXml) { }

        /// <summary>
        /// ndd patients are told apart by the ID typed on the device and the date of birth.
        /// </summary>
        public Archive DefineUniqueCriteria(Archive archive)
        {
            archive.SetUniqueCriteria($"{nameof(Patient.CodIdFromDevice)},{nameof(Patient.DateOfBirth)}");
            return archive;
        }

        /// <summary>
        /// Parse checks the flag before each patient, so a stop ends reading after the current one.
        /// </summary>
        public void StopImport() => Stopped = true;

        /// <summary>
        /// The patients of the file that have no test; the others come with their sessions.
        /// </summary>
        public override IEnumerable<Patient> ConvertToPatients(out int patientCountFromSource)
        {
            Parse();
            patientCountFromSource = _patients.Count;
            // The count covers all patients of the file, the returned list only those without
            // sessions.
            return _patients.Where(p => p.Sessions.Count == 0).ToList();
        }

        public override IEnumerable<Session> ConvertToSessions(out int sessionCountFromSource)
        {
            Parse();
            sessionCountFromSource = _sessions.Count;
            return _sessions;
        }

        private void Parse()
        {
            // Already parsed: the cached lists are reused, also after a stopped read, which then
            // holds only the patients read before the stop.
            if (_patients != null)
                return;

            var root = XDocument.Parse(Source).Root;
            // Only a missing ndd root or Patients element throws here; malformed XML already
            // throws in XDocument.Parse.
            if (root == null || root.Name.LocalName != "ndd" || root.Element("Patients") == null)
                throw new InvalidDataException("The file is not an ndd XML export: no ndd/Patients element");

            var patients = new List<Patient>();
            var sessions = new List<Session>();
            var patientElements = root.Element("Patients").Elements("Patient").ToList();
            for (var i = 0; i < patientElements.Count && !Stopped; i++)
            {
                var patient = ReadPatient(patientElements[i]);
                patients.Add(patient);
                // Descendants finds tests at any depth under the patient, through Intervals and
                // Tests.
                var tests = patientElements[i].Descendants("Test").ToList();
                foreach (var test in tests)
                {
                    var session = ReadSession(test, patient);
                    // Tests of an unknown type are left out of both the patient's sessions and the
                    // session count.
                    if (session == null)
                        continue;
                    patient.Sessions.Add(session);
                    sessions.Add(session);
                }

                NotifyProgressChanged((i + 1) * 100 / (double)patientElements.Count);
            }

            _patients = patients;
            _sessions = sessions;
        }

        private static Patient ReadPatient(XElement element)
        {
            // Measurements come from PatientDataAtPresent when present, otherwise from the Patient
            // element itself; the names and the ID are always read from the Patient element.
            var data = element.Element("PatientDataAtPresent") ?? element;
            // A Gender starting with F in any case gives Female and anything else, empty included,
            // Male; an unreadable date of birth becomes DateTime.MinValue and an unreadable height
            // or weight 0.
            var patient = new Patient
            {
                CodIdFromDevice = (string)element.Attribute("ID") ?? string.Empty,
                LastName = Text(element, "LastName"),
                FirstName = Text(element, "FirstName"),
                DateOfBirth = ReadDate(Text(data, "DateOfBirth")) ?? DateTime.MinValue,
                Gender = Text(data, "Gender").StartsWith("F", StringComparison.OrdinalIgnoreCase) ? GenderCode.Female : GenderCode.Male,
                Height = ReadNumber(Text(data, "Height")) ?? 0,
                Weight = ReadNumber(Text(data, "Weight")) ?? 0,
                Ethnicity = Enum.TryParse(Text(data, "Ethnicity"), true, out EthnicCode ethnicity) ? ethnicity : EthnicCode.NotSpecified
            };
            // Other smoker values, empty included, leave SmokingStatus at the Patient default.
            var smoker = Text(data, "Smoker");
            if (smoker.Equals("Yes", StringComparison.OrdinalIgnoreCase))
                patient.SmokingStatus = SmokingStatus.Smoker;
            else if (smoker.Equals("Former", StringComparison.OrdinalIgnoreCase))
                patient.SmokingStatus = SmokingStatus.Former_Smoker;
            return patient;
        }

        private static SessionSpiro ReadSession(XElement test, Patient patient)
        {
            // An unknown or missing TypeOfTest drops the whole test: ReadSession returns null.
            var trialType = GetTrialType((string)test.Attribute("TypeOfTest"));
            if (trialType == null)
                return null;

            var session = new SessionSpiro
            {
                Patient = patient,
                PatientDetails = new PatientDetails(patient),
                DateAndTime = ReadDate(Text(test, "TestDate")) ?? DateTime.MinValue,
                MedicalReport = Text(test, "Comment")
            };

            foreach (var parameter in ReadParameters(test.Element("BestValues")))
                session.SpirometryDetails.BestAndPredictedValues.Add(parameter);

            foreach (var trialElement in test.Element("Trials")?.Elements("Trial") ?? [])
            {
                // A trial without a readable Date takes the session's date, a Rank of 2.7 becomes
                // BestOrder 2, Accepted counts only when it is "true" in any case, and any PrePost
                // other than Post means Pre.
                var trial = new TrialSpiro
                {
                    TrialType = trialType.Value,
                    DateAndTime = ReadDate(Text(trialElement, "Date")) ?? session.DateAndTime,
                    BestOrder = (int)(ReadNumber(Text(trialElement, "Rank")) ?? 0),
                    IsAcceptable = Text(trialElement, "Accepted").Equals("true", StringComparison.OrdinalIgnoreCase),
                    PrePostTrial = Text(trialElement, "PrePost").Equals("Post", StringComparison.OrdinalIgnoreCase) ? PrePostTrialCode.Post : PrePostTrialCode.Pre,
                    Parameters = ReadParameters(trialElement.Element("ResultParameters")).Cast<Parameter>().ToList()
                };
                session.Trials.Add(trial);
            }

            return session;
        }

        // ResultParameter ID="FEV1_FVC": DataValue, PredictedValue, LLNormalValue, ULNormalValue
        private static IEnumerable<ParameterSpiro> ReadParameters(XElement parent)
        {
            foreach (var element in parent?.Elements("ResultParameter") ?? [])
            {
                // Underscores, slashes and hyphens are removed before the case-insensitive enum
                // match, so ID "FEV1_FVC" looks up FEV1FVC; unknown codes and a missing DataValue
                // skip the item.
                var id = ((string)element.Attribute("ID") ?? string.Empty).Replace("_", "").Replace("/", "").Replace("-", "");
                var value = ReadNumber(Text(element, "DataValue"));
                if (!Enum.TryParse(id, true, out ParameterCode code) || value == null)
                    continue;
                yield return new ParameterSpiro(code)
                {
                    MeasuredValue = value.Value,
                    PredictedValue = ReadNumber(Text(element, "PredictedValue")) ?? 0,
                    LlnValue = ReadNumber(Text(element, "LLNormalValue")) ?? 0,
                    UlnValue = ReadNumber(Text(element, "ULNormalValue")) ?? 0
                };
            }
        }

        /// <summary>
        /// Case-insensitive; FVL counts as FVC and SVC as VC.
        /// </summary>
        private static TrialTypeCode? GetTrialType(string typeOfTest) => typeOfTest?.ToUpperInvariant() switch
        {
            "FVC" or "FVL" => TrialTypeCode.FVC,
            "SVC" or "VC" => TrialTypeCode.VC,
            "MVV" => TrialTypeCode.MVV,
            _ => null
        };

        /// <summary>
        /// A missing element gives an empty string, never null, so callers can call string methods
        /// on the result.
        /// </summary>
        private static string Text(XElement parent, string name) => parent.Element(name)?.Value.Trim() ?? string.Empty;

        /// <summary>
        /// Invariant culture: "1.5" parses and "1,5" gives null, since the Float style allows no
        /// group separator.
        /// </summary>
        private static double? ReadNumber(string text)
            => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : null;

        private static DateTime? ReadDate(string text)
            => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var value) ? value : null;
    }
}
