/*
 * Round-trip and format tests for the patient and session exporters and importers: HL7, GDT, a
 * key=value exchange file, several comma- or semicolon-separated formats, an ATS record format and
 * a device XML archive. Most tests build the same spirometry session through MakeSession: one
 * patient, one pre FVC trial, and best and predicted FVC and FEV1. They export it and either parse
 * the text back into a Patient or check single fields. Readers that need a file get one from
 * WriteTemp. The XML import completes through an event, so ImportNdd waits for it.
 */
using System.Globalization;
using System.Xml;
using BradeRio;
using Xunit;
using ZalvaZa;
using ZalvaZa.HL7;
using ZalvaZa.Models;
using ZalvaZa.Services;
using ZalvaZa.Services.GDT;
using ZalvaZa.Xml;

namespace DrataRa.Tests;

public class ZalvaZaTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test starts with the invariant culture;
    /// asserted strings such as "3.52" rely on the dot separator.
    /// </summary>
    public ZalvaZaTests() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

    // a patient with one spirometry session: one pre FVC trial and the best and predicted values
    private static SessionSpiro MakeSession()
    {
        // Height and weight are whole numbers here; tests that need decimals or another ethnicity
        // change them after the call.
        var patient = new Patient(new DateTime(1980, 3, 15), GenderCode.Female, 165, 60, EthnicCode.Caucasian, "Anna", "Rossi")
        {
            Id = 7, Code = "P001", SmokingStatus = SmokingStatus.Former_Smoker, SmokerYears = 10, CigarettesPerDay = 5
        };
        // PatientId 7 matches the patient's Id; the CSV error test clears it to make that export
        // fail.
        var session = new SessionSpiro(patient, new DateTime(2024, 5, 6, 10, 20, 30))
        {
            PatientId = 7, MedicalReport = "Normal test", PatientDetails = new PatientDetails(patient)
        };
        // Links the session from the patient side as well as through the constructor.
        patient.Sessions.Add(session);
        session.SpirometryDetails.PrimaryPredictedProvider = PredictedValuesProvider.GLI;
        session.SpirometryDetails.InterpretationPre = Interpretation.NormalSpirometry;
        // Best values are set directly rather than computed from the trial. FVC 3.52 of 3.6 and
        // FEV1 2.91 of 3.0 feed the percent-of-predicted checks (97.78 % and 97 %).
        session.SpirometryDetails.BestAndPredictedValues.Add(new ParameterSpiro(ParameterCode.FVC) { MeasuredValue = 3.52, PredictedValue = 3.6 });
        session.SpirometryDetails.BestAndPredictedValues.Add(new ParameterSpiro(ParameterCode.FEV1) { MeasuredValue = 2.91, PredictedValue = 3.0 });
        // The trial's measured FVC and FEV1 equal the best values; PEF 6.4 exists only on the
        // trial.
        session.AddTrial(new TrialSpiro
        {
            TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.Pre, DateAndTime = new DateTime(2024, 5, 6, 10, 21, 0),
            IsAcceptable = true, QualityIndex = 1, QualityMessages = [], Device = new DeviceInfo { Name = "Spirobank", SerialNumber = "A123" },
            Parameters = [new ParameterSpiro(ParameterCode.FVC) { MeasuredValue = 3.52 }, new ParameterSpiro(ParameterCode.FEV1) { MeasuredValue = 2.91 }, new ParameterSpiro(ParameterCode.PEF) { MeasuredValue = 6.4 }]
        });
        return session;
    }

    /// <summary>
    /// Compares six identity and body fields as one tuple, so a failure shows all of them at once.
    /// </summary>
    private static void AssertSamePatient(Patient expected, Patient actual)
    {
        Assert.Equal((expected.LastName, expected.FirstName, expected.DateOfBirth, expected.Gender, expected.Height, expected.Weight),
            (actual.LastName, actual.FirstName, actual.DateOfBirth, actual.Gender, actual.Height, actual.Weight));
    }

    [Fact]
    public void Hl7ExportIsImportedBackWithTheSamePatientAndValues()
    {
        var session = MakeSession();
        var exporter = new HL7Exporter();
        var hl7 = exporter.ExportSessions([session]);

        Assert.Empty(exporter.Errors);
        // The count comes back through the out parameter; Single also fails if import duplicates
        // or splits the patient.
        var patient = Assert.Single(new HL7Importer(hl7).ConvertToPatients(out var count));
        Assert.Equal(1, count);
        AssertSamePatient(session.Patient, patient);
        Assert.Equal(("P001", EthnicCode.Caucasian, SmokingStatus.Former_Smoker, 10, 5),
            (patient.Code, patient.Ethnicity, patient.SmokingStatus, patient.SmokerYears, patient.CigarettesPerDay));

        var imported = Assert.IsType<SessionSpiro>(Assert.Single(patient.Sessions));
        Assert.Equal(session.DateAndTime, imported.DateAndTime);
        Assert.Equal("Normal test", imported.MedicalReport);
        Assert.Equal(PredictedValuesProvider.GLI, imported.SpirometryDetails.PrimaryPredictedProvider);
        Assert.Equal(Interpretation.NormalSpirometry, imported.SpirometryDetails.InterpretationPre);
        var fev1 = imported.SpirometryDetails.BestAndPredictedValues.Single(p => p.Code == ParameterCode.FEV1);
        Assert.Equal((2.91, 3.0), (fev1.MeasuredValue, fev1.PredictedValue));
        var trial = Assert.IsType<TrialSpiro>(Assert.Single(imported.Trials));
        Assert.Equal((TrialTypeCode.FVC, PrePostTrialCode.Pre, 1), (trial.TrialType, trial.PrePostTrial, trial.QualityIndex));
        // The order of the parameters must survive the round trip: FVC, FEV1, PEF as added.
        Assert.Equal([3.52, 2.91, 6.4], trial.Parameters.Select(p => p.MeasuredValue));
    }

    [Fact]
    public void GdtExportIsReadBackIntoTheSamePatient()
    {
        var session = MakeSession();
        var gdt = new GdtExporter().ExportSessions([session], new ExportConfiguration { PdfPath = "r.pdf" });

        var imported = new GDTImporter(gdt).ConvertToPatient().Patient;
        AssertSamePatient(session.Patient, imported);
        Assert.Equal("P001", imported.InteroperabilityId);
        // FEV1 of the best trial: 8420 measured, 8460 predicted, 8461 % of predicted (2.91 / 3.0 = 97 %), each field
        // led by its record length (3 + 4 + value + 2)
        var lines = gdt.Split(Environment.NewLine);
        // Every line except the last element of the split must start with a three-digit length
        // equal to its own length plus 2; e.g. "0138410FEV1" has 11 characters, so its prefix is
        // 013.
        Assert.All(lines[..^1], line => Assert.Equal(line.Length + 2, int.Parse(line[..3])));
        // Locates the FEV1 block by its name line; the checked lines sit at offsets 1, 3 and 4
        // after it, skipping offset 2.
        var fev1 = Array.IndexOf(lines, "0138410FEV1");
        // Predicted 3.0 is written as 3, and the percent 2.91/3.0 as the whole number 97.
        Assert.Equal(["01384202.91", "01084603", "011846197"], new[] { lines[fev1 + 1], lines[fev1 + 3], lines[fev1 + 4] });
        // The second line holds the total text length in five digits. The expected value replaces
        // that line with a placeholder of the same length, so the count includes the length field
        // itself.
        Assert.Equal($"0148100{gdt.Replace(lines[1], "0148100XXXXX").Length:00000}", lines[1]);
    }

    [Fact]
    public void GdtPostExportOfASessionWithoutPostTrialsIsEmpty()
    {
        // With IsPost set and only a pre trial in the session, the export writes nothing at all.
        Assert.Equal(string.Empty, new GdtExporter().ExportSessions([MakeSession()], new ExportConfiguration { IsPost = true }));
    }

    [Fact]
    public void GdtRequestFileIsReadIntoAPatient()
    {
        // Each request line follows the same length rule as the export: "0143000P001" has 11
        // characters plus 2, giving 014. The empty final element makes the joined text end with
        // CRLF.
        var request = string.Join("\r\n", "01380006302", "0143000P001", "0143101Rossi", "0133102Anna", "017310315031980",
            "0103110" + "2", "0123622165", "011362360", "0316227EthnicOrigin=1", "0256227Smoker=1", "");

        var xPatient = new GDTImporter(request).ConvertToPatient();

        AssertSamePatient(MakeSession().Patient, xPatient.Patient);
        Assert.Equal(("P001", EthnicCode.Caucasian, SmokingStatus.Smoker), (xPatient.Patient.InteroperabilityId, xPatient.Patient.Ethnicity, xPatient.Patient.SmokingStatus));
        // A request like this holds no session time, so none is read.
        Assert.Null(xPatient.SessionDateAndTime);
        Assert.Equal(ProtocolSpecificProvider.None, xPatient.ImportProcedureNotes.SpecificProvider);
        Assert.True(xPatient.ImportProcedureNotes.SmokerFieldPresentInPatientRepresentation);
    }

    [Fact]
    public void GdtRequestWithoutBirthDateGetsTodayAndItsGender()
    {
        // With only an id and a gender field, the missing birth date falls back to today and the
        // missing height to 0.
        var patient = new GDTImporter("0143000P002\r\n01031101\r\n").ConvertToPatient().Patient;
        Assert.Equal((DateTime.Today, GenderCode.Male, 0d), (patient.DateOfBirth, patient.Gender, patient.Height));
    }

    /// <summary>
    /// The [Header] ID must be ignored in favour of the [Identification] one. Height uses a decimal
    /// comma (172,5), which must be read as 172.5 under the invariant culture. The birth date is
    /// read day first, as the expected DateTime in the next test shows.
    /// </summary>
    private const string WxpPatientFile = "[Header]\r\nID=ignored\r\n[Identification]\r\nID=W42\r\nLastName=Neri\r\nFirstName=Paolo\r\n" +
        "BirthDate=01/02/1960\r\nGender=0\r\nEthnicGroup=11\r\nHeight=172,5\r\nWeight=80\r\nSmoke=1\r\nMainId=1\r\n" +
        "SessionDate=03/04/2024\r\nSessionTime=09:15:00\r\n";

    [Fact]
    public void ExchangeProtocolPatientFileIsReadForTests()
    {
        // In PERFORM_TESTS mode the session date and time lines are not taken, so
        // SessionDateAndTime stays null.
        var xPatient = new WxpImporter(WxpPatientFile, ZalvaZa.Enums.XProtocolMode.PERFORM_TESTS).ConvertToPatient();

        var p = xPatient.Patient;
        Assert.Equal(("W42", "Neri", "Paolo", new DateTime(1960, 2, 1), GenderCode.Male, 172.5, 80d),
            (p.InteroperabilityId, p.LastName, p.FirstName, p.DateOfBirth, p.Gender, p.Height, p.Weight));
        Assert.Equal((EthnicCode.AfricanAmerican, SmokingStatus.Former_Smoker), (p.Ethnicity, p.SmokingStatus));
        Assert.Null(xPatient.SessionDateAndTime);
        Assert.True(xPatient.ImportProcedureNotes.SmokerFieldPresentInPatientRepresentation);
        Assert.Equal(ProtocolExportedMainId.InteroperabilityId, xPatient.ImportProcedureNotes.MainId);
    }

    [Fact]
    public void ExchangeProtocolPatientFileIsReadForASession()
    {
        // With MainId 0 and READ_SESSION mode the session date and time are read. The main id
        // becomes Code, and the height is expected to stay 0.
        var xPatient = new WxpImporter(WxpPatientFile.Replace("MainId=1", "MainId=0"), ZalvaZa.Enums.XProtocolMode.READ_SESSION).ConvertToPatient();

        Assert.Equal(new DateTime(2024, 4, 3, 9, 15, 0), xPatient.SessionDateAndTime);
        Assert.Equal((0d, ProtocolExportedMainId.Code), (xPatient.Patient.Height, xPatient.ImportProcedureNotes.MainId));
    }

    [Fact]
    public void CurvePointsAreCompressedAsBigEndianHundredthsAndMilliseconds()
    {
        var start = new DateTime(2024, 5, 6, 10, 21, 0);
        // Each value is scaled by 100, or taken as milliseconds from start, and written as a
        // big-endian two-byte signed number. For example, -50 in 16-bit two's complement is
        // 0xFFCE.
        var bytes = ZalvaZa.Utilities.ImportCurvePointsUtility.CompressCurvePointSpiro(
            [new CurvePointSpiro(1.5, 0.25, start.AddSeconds(0.01)), new CurvePointSpiro(-0.5, 3.0, start.AddSeconds(1))], start);

        // header 255 and endianness 0, then flow 150, volume 25, 10 ms; flow -50, volume 300, 1000 ms
        Assert.Equal(new byte[] { 255, 0, 0x00, 0x96, 0x00, 0x19, 0x00, 0x0A, 0xFF, 0xCE, 0x01, 0x2C, 0x03, 0xE8 }, bytes);
    }

    [Fact]
    public void CsvExportHoldsThePatientAndTrialValues()
    {
        var csv = new CsvExporter([ParameterCode.FVC, ParameterCode.FEV1]).ExportSessions([MakeSession()]);

        var lines = csv.Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(2, lines.Length);
        // Pairs each header name with the field at the same position in the single data row, so
        // columns are checked by name regardless of order.
        var row = lines[0].Split(';').Zip(lines[1].Split(';')).ToDictionary(p => p.First, p => p.Second);
        Assert.Equal(("P001", "Rossi", "Anna", "15/03/1980", "F", "165", "60"),
            (row["Code"], row["LastName"], row["Name"], row["BirthDate"], row["Gender"], row["Height_cm"], row["Weight_kg"]));
        // Predicted 3.0 prints as 3 under the invariant culture; X marks the best trial and yes
        // follows from the former-smoker status.
        Assert.Equal(("3.52", "3.6", "2.91", "3", "X", "yes"), (row["FVC"], row["FVC_PRED"], row["FEV1"], row["FEV1_PRED"], row["BestTrial"], row["ExSmoker"]));
    }

    [Fact]
    public void CsvExportOfASessionWithoutPatientIdIsAnError()
    {
        var session = MakeSession();
        session.PatientId = null;
        var exporter = new CsvExporter([ParameterCode.FVC]);

        // Only the header line remains once the session is rejected, and exactly one error is
        // recorded.
        Assert.Single(exporter.ExportSessions([session]).Split('\n', StringSplitOptions.RemoveEmptyEntries));
        Assert.Contains("CSV", Assert.Single(exporter.Errors).Message);
    }

    [Fact]
    public void AtsExportWritesARecordATrialWithPatientAndMeasuredValues()
    {
        var exporter = new ATSExporter();
        // One trial gives exactly one non-empty record line.
        var record = Assert.Single(exporter.ExportSessions([MakeSession()]).Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));

        Assert.Empty(exporter.Errors);
        // FVC measured, no IVC: effort code SPES; trial 0, age 44 at the session, race 1 (Caucasian)
        Assert.StartsWith("P001,Anna Rossi,SPES,", record);
        Assert.Contains(",0,44,165.00,60.00,F,1,15/03/1980,GLI,0.90,", record);
        // FVC, extrapolated volume, FEV1, FEV6, PEF in litres and litres/s
        Assert.Contains(",Pre,3.52,0.00,2.91,0.00,6.40,", record);
    }

    [Theory]
    [InlineData(PredictedValuesProvider.GLI, EthnicCode.MiddleEastern, "0.85")]
    [InlineData(PredictedValuesProvider.NHANESIII, EthnicCode.MULTIRACIAL, "0.88")]
    [InlineData(PredictedValuesProvider.GLI, EthnicCode.Japanese, "1.00")]
    [InlineData(PredictedValuesProvider.Pereira, EthnicCode.Caucasian, "1.00")]
    public void AtsExportCorrectsReferenceValuesByProviderAndRace(PredictedValuesProvider provider, EthnicCode race, string factor)
    {
        var session = MakeSession();
        session.Patient.Ethnicity = race;
        session.SpirometryDetails.PrimaryPredictedProvider = provider;

        // The factor is written with two decimals right after the birth date and the provider
        // name. The four cases give 0.85, 0.88 and two results of 1.00.
        Assert.Contains($",15/03/1980,{provider},{factor},", new ATSExporter().ExportSessions([session]));
    }

    [Fact]
    public void AtsExportOfAnOximetrySessionIsAnError()
    {
        var exporter = new ATSExporter();

        // A non-spirometry session yields empty output and one recorded error instead of an
        // exception.
        Assert.Equal(string.Empty, exporter.ExportSessions([new SessionOxi()]));
        Assert.StartsWith("ATS: unexpected not spirometry session", Assert.Single(exporter.Errors).Message);
    }

    [Fact]
    public void WxpExportHoldsTheBestValuesWithPredictedAndPercent()
    {
        // One result set for the one exported session; ResultsPostBd stays empty because the
        // session holds no post trials.
        var files = Assert.Single(new WXPExporter().ExportSessions([MakeSession()]));

        // Lines are tab-separated key and value pairs ending in CRLF, with the date written day
        // first.
        Assert.Contains("SESSIONDATE\t06/05/2024\r\n", files.Results);
        // 3.52 / 3.6 = 97.78 % and 2.91 / 3.0 = 97 % of predicted
        Assert.Equal(["3.52", "3.6", "97.78"], Line(files.Results, "SESSIONBESTFVC").Skip(2));
        Assert.Equal(["2.91", "3", "97"], Line(files.Results, "SESSIONBESTFEV1").Skip(2));
        Assert.Equal(string.Empty, files.ResultsPostBd);

        // Finds the single line that starts with the key and a tab, then splits it; Skip(2) drops
        // the first two fields, leaving measured, predicted and percent.
        static string[] Line(string text, string key)
            => text.Split("\r\n").Single(l => l.StartsWith(key + "\t")).Split('\t');
    }

    [Fact]
    public void OmronCsvExportWritesOneRecordATrial()
    {
        // A unique temporary path for each run, deleted in finally even when an assertion fails.
        var path = Path.Combine(Path.GetTempPath(), $"omron-{Guid.NewGuid():N}.csv");
        try
        {
            new ValneviaOmronExporter(path).ExportSessions([MakeSession()]);

            var lines = File.ReadAllLines(path);
            Assert.Equal(2, lines.Length);
            var row = lines[0].Split(',').Zip(lines[1].Split(',')).ToDictionary(p => p.First, p => p.Second);
            // Predicted FVC is written with two decimals here (3.60), unlike the 3.6 of the
            // semicolon CSV export.
            Assert.Equal(("1", "FVC", "Pre", "3.52", "3.60", "2.91"),
                (row["Protocol"], row["TrialType"], row["PrePostTrial"], row["MeasuredFvc"], row["PredictedFvc"], row["MeasuredFev1"]));
        }
        finally
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Fields are an id, a name, gender, a yyyyMMdd birth date, height and weight. The name field
    /// is split after its first character into last and first name, as both cases show, and height
    /// may carry decimals.
    /// </summary>
    [Theory]
    [InlineData("X,AB,1,19800315,165,60", "A", "B", GenderCode.Female)]
    [InlineData("X,RAnna,0,19800315,165.5,60", "R", "Anna", GenderCode.Male)]
    public void OmronFileIsReadIntoAPatient(string content, string lastName, string firstName, GenderCode gender)
    {
        var patient = Assert.Single(new ValneviaOmronImporter(new FileInfo(WriteTemp(content))).ConvertToPatients(out var count));
        Assert.Equal((1, lastName, firstName, gender, new DateTime(1980, 3, 15)), (count, patient.LastName, patient.FirstName, patient.Gender, patient.DateOfBirth));
    }

    /// <summary>
    /// Each case breaks one field of a valid line: a missing weight, a one-character name, a gender
    /// value of 2, a slashed date, or a non-numeric height.
    /// </summary>
    [Theory]
    [InlineData("X,AB,1,19800315,165")]
    [InlineData("X,A,1,19800315,165,60")]
    [InlineData("X,AB,2,19800315,165,60")]
    [InlineData("X,AB,1,15/03/1980,165,60")]
    [InlineData("X,AB,1,19800315,tall,60")]
    public void MalformedOmronFileIsRejected(string content)
    {
        Assert.Throws<ArgumentException>(() => new ValneviaOmronImporter(new FileInfo(WriteTemp(content))).ConvertToPatients(out _));
    }

    /// <summary>
    /// Two patients. The first has an FVC test with best values, two ranked trials and a DLCO test;
    /// the second has no tests. The trial ranked 1, listed second, is expected to become the best
    /// trial, and the DLCO_SB value is expected to be dropped.
    /// </summary>
    private const string NddXml = """
        <ndd Version="1">
          <Patients>
            <Patient ID="A23">
              <LastName>Bianchi</LastName>
              <FirstName>Luca</FirstName>
              <PatientDataAtPresent>
                <DateOfBirth>1975-07-01</DateOfBirth>
                <Gender>Male</Gender>
                <Height>180</Height>
                <Weight>82.5</Weight>
                <Ethnicity><Code>Asian</Code></Ethnicity>
              </PatientDataAtPresent>
              <Intervals><Interval><Tests>
                <Test TypeOfTest="FVC">
                  <TestDate>2023-11-20T09:30:00</TestDate>
                  <BestValues>
                    <ResultParameter ID="FEV1"><DataValue>3.8</DataValue><PredictedValue>3.9</PredictedValue></ResultParameter>
                    <ResultParameter ID="FEV1_FVC"><DataValue>79.2</DataValue></ResultParameter>
                    <ResultParameter ID="DLCO_SB"><DataValue>1</DataValue></ResultParameter>
                  </BestValues>
                  <Trials>
                    <Trial><Date>2023-11-20T09:31:00</Date><Rank>2</Rank><Accepted>false</Accepted>
                      <ResultParameters><ResultParameter ID="FEV1"><DataValue>3.5</DataValue></ResultParameter></ResultParameters></Trial>
                    <Trial><Date>2023-11-20T09:32:00</Date><Rank>1</Rank><Accepted>true</Accepted>
                      <ResultParameters><ResultParameter ID="FEV1"><DataValue>3.8</DataValue></ResultParameter>
                        <ResultParameter ID="FVC"><DataValue>4.8</DataValue></ResultParameter></ResultParameters></Trial>
                  </Trials>
                </Test>
                <Test TypeOfTest="DLCO"><TestDate>2023-11-20T09:40:00</TestDate></Test>
              </Tests></Interval></Intervals>
            </Patient>
            <Patient ID="B7"><LastName>Verdi</LastName><FirstName>Sara</FirstName>
              <PatientDataAtPresent><DateOfBirth>1990-01-02</DateOfBirth><Gender>Female</Gender></PatientDataAtPresent>
            </Patient>
          </Patients>
        </ndd>
        """;

    /// <summary>
    /// Writes the XML to a temp file and starts the import. It waits up to 20 seconds for the
    /// completion event, whose args carry the result. The handler is attached before StartImport,
    /// so an early completion is not missed. A plain SynchronizationContext is installed meanwhile;
    /// the previous context is restored and the file deleted in finally.
    /// </summary>
    private static GetArchiveFromXmlCompleteArgs ImportNdd(string xml)
    {
        var path = WriteTemp(xml);
        var import = new ImportXmlManager().GetXml(XmlType.NDD, path);
        GetArchiveFromXmlCompleteArgs result = null;
        using var done = new ManualResetEventSlim();
        import.OnGetArchiveFromXmlComplete += (_, e) => { result = e; done.Set(); };
        var previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        try
        {
            import.StartImport();
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)));
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
            File.Delete(path);
        }
        return result;
    }

    [Fact]
    public void NddXmlFileIsImportedIntoPatientsAndSessions()
    {
        var result = ImportNdd(NddXml);

        Assert.Equal(ImportStatus.CompleteSuccefully, result.Status);
        Assert.Null(result.Exception);
        Assert.Equal(["CodIdFromDevice", "DateOfBirth"], result.Archive.UniqueCriteria);
        // Only the FVC test becomes a session; the DLCO test does not add one.
        var session = Assert.IsType<SessionSpiro>(Assert.Single(result.Archive.Sessions));
        var patient = session.Patient;
        Assert.Equal(("A23", "Bianchi", "Luca", new DateTime(1975, 7, 1), GenderCode.Male, 180d, 82.5, EthnicCode.Asian),
            (patient.CodIdFromDevice, patient.LastName, patient.FirstName, patient.DateOfBirth, patient.Gender, patient.Height, patient.Weight, patient.Ethnicity));
        Assert.Equal(new DateTime(2023, 11, 20, 9, 30, 0), session.DateAndTime);
        // FEV1_FVC maps to FEV1FVC with predicted 0 when none is given, and DLCO_SB is left out.
        Assert.Equal([(ParameterCode.FEV1, 3.8, 3.9), (ParameterCode.FEV1FVC, 79.2, 0)],
            session.SpirometryDetails.BestAndPredictedValues.Select(p => (p.Code, p.MeasuredValue, p.PredictedValue)));
        var best = session.GetBestTrial(TrialTypeCode.FVC);
        // The rank-1 trial, second in the file, is the best one and carries FVC 4.8.
        Assert.Equal((new DateTime(2023, 11, 20, 9, 32, 0), true, 4.8), (best.DateAndTime, best.IsAcceptable, best.GetParamaterMeasuredValue(ParameterCode.FVC, null)));
        Assert.Equal(2, session.Trials.Count);
        // The patient without tests is kept apart, with height 0 since none was given.
        var alone = Assert.Single(result.Archive.PatientsWithoutSessions);
        Assert.Equal(("B7", GenderCode.Female, 0d), (alone.CodIdFromDevice, alone.Gender, alone.Height));
    }

    [Fact]
    public void MalformedNddFileIsRejected()
    {
        // The Patient element is never closed, so the XML is malformed. The failure is reported
        // through the event's status and exception, with an empty archive, rather than thrown to
        // the caller.
        var result = ImportNdd("<ndd><Patients><Patient ID=\"1\"></Patients></ndd>");

        Assert.Equal(ImportStatus.StoppedByError, result.Status);
        Assert.IsType<XmlException>(result.Exception);
        Assert.Empty(result.Archive.Sessions);
    }

    [Fact]
    public void Hl7FileWithCurveArraysOfDifferentLengthsIsRejected()
    {
        var session = MakeSession();
        // Inserts three curve arrays after the quality code field: two x values, one y value and
        // two timestamps, so their lengths disagree.
        var hl7 = new HL7Exporter().ExportSessions([session]).Replace("|QualityCode||1|",
            "|QualityCode||1|\nOBX|9|NA|FlowVolumeXvalues||0.1~0.2|\nOBX|10|NA|FlowVolumeYvalues||1.0|\nOBX|11|NA|TimeStamps||2024-05-06T10:21:00~2024-05-06T10:21:01|");

        // ToList enumerates the whole result, so any deferred conversion runs inside the Throws
        // lambda.
        Assert.Throws<InvalidOperationException>(() => new HL7Importer(hl7).ConvertToPatients(out _).ToList());
    }

    private static string WriteTemp(string content)
    {
        // Each call writes a new uniquely named file in the temp folder; the caller owns it.
        var path = Path.Combine(Path.GetTempPath(), $"zalvaza-{Guid.NewGuid():N}.txt");
        File.WriteAllText(path, content);
        return path;
    }

    [Fact]
    public void Hl7ExportIsImportedBackWithDecimalHeightAndWeightOnACommaDecimalSystem()
    {
        var session = MakeSession();
        session.Patient.Height = 172.5;
        session.Patient.Weight = 60.5;
        var hl7 = new HL7Exporter().ExportSessions([session]);

        // Export ran under the invariant culture; only import runs under it-IT, where the dot is a
        // group separator. A parse using the current culture would therefore not give 172.5.
        CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("it-IT");
        var patient = Assert.Single(new HL7Importer(hl7).ConvertToPatients(out _));

        Assert.Equal((172.5, 60.5), (patient.Height, patient.Weight));
    }
}
