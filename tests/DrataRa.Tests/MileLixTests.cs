/*
 * Builds spirometry and oximetry sessions in memory, turns them into PDF reports through Print,
 * PrintUtility and the print preview view model, and checks the result in one of two ways: through
 * the PDF's document information entries, read back with PdfSharp, or through the page text that
 * the external pdftotext program extracts. MileLixTests holds the session builders and text helper
 * that PrintPreviewTests also uses. PrintPreviewTests starts the application's services on a
 * SQLite database file before each test and deletes that file afterwards. Every session starts at
 * T0, so the report times asserted below are T0 plus each trial's minute.
 */
using System.Reflection;
using BradeRio;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper.Utilities;
using DrataRa.Services;
using DrataRa.ViewModels.Prints;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using MileLix;
using PelnoRia.DbContexts;
using SyviVia;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace DrataRa.Tests;

public class MileLixTests
{
    /// <summary>
    /// Start of every session, trial and curve here; the preview tests expect 10:00:00 for the PRE
    /// trial and 10:10:00 to 10:30:00 for trials added at minutes 10 to 30.
    /// </summary>
    private static readonly DateTime T0 = new(2024, 3, 5, 10, 0, 0);

    /// <summary>
    /// Built anew on each call, so a session and its PatientDetails get separate Patient objects
    /// with equal values; the tests look for the last name and code in the reports and metadata.
    /// </summary>
    private static Patient Jane() => new() { FirstName = "Jane", LastName = "Rossi", Code = "P-17", DateOfBirth = new DateTime(1970, 5, 1), Gender = GenderCode.Female };

    // three FVC trials (best first) and best values with predicted, LLN and ULN
    internal static SessionSpiro SpiroSession()
    {
        var session = new SessionSpiro(Jane(), T0) { PatientDetails = new PatientDetails(Jane()) { Height = 165, Weight = 60, Position = PatientPosition.Sitting } };
        // Trial i is scaled by f = 1, 0.98 and 0.96, so BestOrder 1 carries the largest values,
        // for example FVC 3.5, 3.43 and 3.36 L.
        for (var i = 0; i < 3; i++)
        {
            var f = 1 - 0.02 * i;
            // Each curve has 60 points 100 ms apart (6 s). The first value decays from 7·f and the
            // second rises toward 3.5·f, reaching about 99.3% of it at the last point since 1 −
            // e^(−59/12) ≈ 0.993.
            session.AddTrial(new TrialSpiro
            {
                TrialType = TrialTypeCode.FVC, PrePostTrial = PrePostTrialCode.Pre, BestOrder = i + 1, IsAcceptable = true, DateAndTime = T0.AddMinutes(i),
                Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.FVC, 3.5 * f), new ParameterSpiro(ParameterCode.FEV1, 2.8 * f), new ParameterSpiro(ParameterCode.FEV1FVC, 80.0), new ParameterSpiro(ParameterCode.PEF, 7.0 * f) },
                CurvePoints = Enumerable.Range(0, 60).Select(k => (CurvePoint)new CurvePointSpiro(7 * f * Math.Exp(-k / 12.0), 3.5 * f * (1 - Math.Exp(-k / 12.0)), T0.AddMilliseconds(k * 100))).ToList()
            });
        }
        // The best values equal trial 1's. The limits are fixed fractions of the predicted value,
        // so FVC predicted 3.4 gives an LLN of 2.72 and a ULN of 4.08; the metadata tests expect
        // the FVC 3.5 and FEV1/FVC 80 given here.
        foreach (var (code, best, pred) in new[] { (ParameterCode.FVC, 3.5, 3.4), (ParameterCode.FEV1, 2.8, 2.9), (ParameterCode.FEV1FVC, 80.0, 82.0), (ParameterCode.PEF, 7.0, 6.8) })
            session.SpirometryDetails.AddBestAndPredictedValue(new ParameterSpiro(code, best) { PredictedValue = pred, LlnValue = pred * 0.8, UlnValue = pred * 1.2 });
        return session;
    }

    // an FVC trial at the given minute whose values are the best PRE values times f
    private static TrialSpiro Fvc(PrePostTrialCode prePost, int minute, double f, float? dose = null) => new()
    {
        TrialType = TrialTypeCode.FVC, PrePostTrial = prePost, BestOrder = 1, IsAcceptable = true, DateAndTime = T0.AddMinutes(minute), BcAgentDosage = dose,
        Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.FVC, 3.5 * f), new ParameterSpiro(ParameterCode.FEV1, 2.8 * f), new ParameterSpiro(ParameterCode.PEF, 7.0 * f), new ParameterSpiro(ParameterCode.FEF2575, 3.0 * f) },
        CurvePoints = Enumerable.Range(0, 60).Select(k => (CurvePoint)new CurvePointSpiro(7 * f * Math.Exp(-k / 12.0), 3.5 * f * (1 - Math.Exp(-k / 12.0)), T0.AddMilliseconds(k * 100))).ToList()
    };

    // the PRE trials, the diluent and two doses of the challenge agent, then the POST trial
    internal static SessionSpiro BronchialChallengeSession()
    {
        // Starts from the three PRE trials, whose best FEV1 of 2.8 L is the baseline the step rows
        // are compared with.
        var session = SpiroSession();
        // The diluent step has dose 0 at minute 10, and the two agent doses follow at minutes 15
        // and 20. FEV1 becomes 2.8 × 0.99 = 2.772, 2.52 and 2.10 L.
        session.AddTrial(Fvc(PrePostTrialCode.BRCH, 10, 0.99, 0));
        session.AddTrial(Fvc(PrePostTrialCode.BRCH, 15, 0.9, 0.1f));
        session.AddTrial(Fvc(PrePostTrialCode.BRCH, 20, 0.75, 0.4f));
        // The POST trial at 0.98 of PRE closes the sequence at minute 30.
        session.AddTrial(Fvc(PrePostTrialCode.Post, 30, 0.98));
        return session;
    }

    // methacholine: the diluent, then 0.5 / 1 / 2 mg/mL (0.1 / 0.2 / 0.4 mg) with FEV1 3.55, 3.40, 3.10, 2.70 L of a PRE 3.63 L, then the POST trial
    internal static SessionSpiro MethacholineChallengeSession()
    {
        var session = SpiroSession();
        // One agent instance is shared by all four steps, and the preview test expects its
        // description after the response curve heading.
        var agent = new BcAgent { Description = "Methacholine", IsMethacoline = true };
        foreach (var (minute, fev1, dose, concentration) in new[] { (10, 3.55, 0f, 0f), (15, 3.40, 0.1f, 0.5f), (20, 3.10, 0.2f, 1f), (25, 2.70, 0.4f, 2f) })
        {
            // Scaling by fev1 / 3.63 keeps each step's ratio to PRE. With the PRE FEV1 of 2.8 L
            // the steps get about 2.74, 2.62, 2.39 and 2.08 L, which are falls of 2.2, 6.3, 14.6
            // and 25.6%.
            var step = Fvc(PrePostTrialCode.BRCH, minute, fev1 / 3.63, dose);
            step.BcAgent = agent;
            // Concentration (mg/mL) and dose (mg) double from one agent step to the next: 0.5, 1,
            // 2 and 0.1, 0.2, 0.4.
            step.BcAgentConcentration = concentration;
            session.AddTrial(step);
        }
        session.AddTrial(Fvc(PrePostTrialCode.Post, 30, 0.98));
        return session;
    }

    // the PRE trials and one POST trial after the bronchodilator, with its best values
    internal static SessionSpiro PrePostSession()
    {
        var session = SpiroSession();
        // POST values are 1.1 times the PRE best, so FEV1 is 3.08 against 2.80, as the POST column
        // test expects.
        var post = Fvc(PrePostTrialCode.Post, 30, 1.1);
        session.AddTrial(post);
        // The POST trial's parameters also become the best POST values; the cast holds because Fvc
        // builds only ParameterSpiro entries.
        post.Parameters.ForEach(p => session.SpirometryDetails.AddBestPostValue((ParameterSpiro)p));
        return session;
    }

    // the FVC session with two slow vital capacity trials
    internal static SessionSpiro FvcAndSvcSession()
    {
        // The VC trials start at minute 10, after the FVC trials at minutes 0 to 2.
        var session = SpiroSession();
        for (var i = 0; i < 2; i++)
            session.AddTrial(new TrialSpiro
            {
                TrialType = TrialTypeCode.VC, PrePostTrial = PrePostTrialCode.Pre, BestOrder = i + 1, IsAcceptable = true, DateAndTime = T0.AddMinutes(10 + i),
                Parameters = new List<Parameter> { new ParameterSpiro(ParameterCode.EVC, 3.6 - 0.1 * i), new ParameterSpiro(ParameterCode.IVC, 3.4), new ParameterSpiro(ParameterCode.IC, 2.4), new ParameterSpiro(ParameterCode.ERV, 1.2), new ParameterSpiro(ParameterCode.TV, 0.6) },
                CurvePoints = Enumerable.Range(0, 100).Select(k => (CurvePoint)new CurvePointSpiro(0, 3.6 * Math.Sin(k / 100.0 * Math.PI), T0.AddMilliseconds(k * 100))).ToList()
            });
        // Only EVC gets a best value, with no ULN; the FVC/SVC preview test expects "EVC(L)"
        // followed by 3.60.
        session.SpirometryDetails.AddBestAndPredictedValue(new ParameterSpiro(ParameterCode.EVC, 3.6) { PredictedValue = 3.5, LlnValue = 2.8 });
        return session;
    }

    // the text of a PDF as poppler's pdftotext reads it, in its layout
    internal static string Text(Stream pdf)
    {
        // pdftotext reads a file path, so the stream is copied to a temporary file first; the
        // program must be on PATH for the text tests to run.
        var file = Path.GetTempFileName();
        // Rewinds first, since the stream may be left at its end by whoever wrote it.
        pdf.Position = 0;
        using (var output = File.Create(file)) pdf.CopyTo(output);
        // "-layout" keeps a table row on one text line, which the regex asserts rely on to match a
        // time, title and values together; "-" sends the text to standard output.
        using var pdftotext = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", $"-layout {file} -") { RedirectStandardOutput = true });
        // Reading all output before WaitForExit keeps the child from blocking on a full output
        // pipe.
        var text = pdftotext.StandardOutput.ReadToEnd();
        pdftotext.WaitForExit();
        File.Delete(file);
        return text;
    }

    // one hour of oximetry at 96% / 70 bpm with one dip to 88%, analysed as the program does on import
    internal static SessionOxi OxiSession()
    {
        // Uses one-second samples over 3600 s with a distance of 450, and Phases starts as an
        // empty list.
        var trial = new TrialOxi { TrialType = TrialTypeCode.Oximetry, TimeStep_sec = 1, DateAndTime = T0, Distance = 450, Phases = new List<TrialOxiPhase>() };
        // Seconds 600 to 619 (20 samples) read 88% and all others 96%, with a heart rate of 70
        // throughout. Seconds 0–119 are baseline, 120–479 walk and the rest recovery, so the dip
        // falls in recovery.
        trial.CurvePoints = Enumerable.Range(0, 3600).Select(s => (CurvePoint)new CurvePointOxi(T0.AddSeconds(s), (byte)(s is >= 600 and < 620 ? 88 : 96), 70)
            { PhaseType = s < 120 ? PhaseType.Baseline : s < 480 ? PhaseType.Walk : PhaseType.Recovery }).ToList();
        // The analysis runs on the trial before it joins the session; the oximetry tests expect
        // the dip's 88 as the minimum SpO2 in the metadata.
        new ObreVan.GenericOximetry().GenericOximetryAnalysis(trial);
        var session = new SessionOxi(Jane(), T0) { PatientDetails = new PatientDetails(Jane()) { Height = 165, Weight = 60 } };
        session.AddTrial(trial);
        return session;
    }

    /// <summary>
    /// Sets A4 with default metadata on, so the tests can read patient and parameter entries back
    /// from the document information; two curve colours are given.
    /// </summary>
    private static PrintConfiguration Config(PrintType printType) =>
        new() { PrintType = printType, PaperSize = PaperSize.A4, SoftwareName = "DrataRa", SoftwareVersion = "1.0", AddDefaultMetadata = true, CurvesColors = new() { System.Drawing.Color.Gray, System.Drawing.Color.Blue } };

    /// <summary>
    /// Import mode opens the stream for reading pages and document information, without saving back
    /// to it.
    /// </summary>
    private static PdfDocument Open(Stream pdf) => PdfReader.Open(pdf, PdfDocumentOpenMode.Import);

    /// <summary>
    /// Makes a PDF of empty pages for the merge test; after Save the stream is left positioned at
    /// its end.
    /// </summary>
    private static Stream BlankPdf(int pages)
    {
        var document = new PdfDocument();
        for (var i = 0; i < pages; i++) document.AddPage();
        var stream = new MemoryStream();
        document.Save(stream);
        return stream;
    }

    /// <summary>
    /// Each spirometry layout must yield at least one page and write the last name and best FVC
    /// into the document information.
    /// </summary>
    [Theory]
    [InlineData(PrintType.FVC_ATS_STANDARD)]
    [InlineData(PrintType.FVC_SVC_ATS_STANDARD)]
    [InlineData(PrintType.FVC_NIOSH_OSHA_STAGGERED)]
    [InlineData(PrintType.FVC_WINSPIROPRO_CLASSIC)]
    [InlineData(PrintType.SA_FVC_WINSPIROPRO_CLASSIC)]
    [InlineData(PrintType.FVC_CRONOLOGY)]
    public void SpirometryLayoutMakesAPdfWithPatientAndValue(PrintType printType)
    {
        using var document = Open(Print.CreatePdfReportFromSession(SpiroSession(), Config(printType)));

        Assert.True(document.PageCount >= 1);
        // Info keys are the metadata names with a leading slash.
        Assert.Equal("Rossi", document.Info.Elements.GetString("/PatientLastName"));
        Assert.Equal("3.5", document.Info.Elements.GetString("/FVC"));
    }

    /// <summary>
    /// Each oximetry layout gets the same checks, with the minimum SpO2 of the single 20 s dip as
    /// its value.
    /// </summary>
    [Theory]
    [InlineData(PrintType.OXI_SLEEP)]
    [InlineData(PrintType.OXI_6MWT)]
    [InlineData(PrintType.OXI_HOLTER)]
    public void OximetryReportMakesAPdfWithPatientAndValue(PrintType printType)
    {
        using var document = Open(Print.CreatePdfReportFromSession(OxiSession(), Config(printType)));

        Assert.True(document.PageCount >= 1);
        Assert.Equal("Jane", document.Info.Elements.GetString("/PatientFirstName"));
        Assert.Equal("88", document.Info.Elements.GetString("/OXI_GENERIC_SPO2MIN"));
    }

    [Fact]
    public void MvvReportOfASessionWithoutMvvTrialsIsRefused()
    {
        // The session has only FVC trials and so no MVV curve points; this layout throws a plain
        // Exception with exactly this message.
        var error = Assert.Throws<Exception>(() => Print.CreatePdfReportFromSession(SpiroSession(), Config(PrintType.MVV_STANDARD)));
        Assert.Equal("Cannot print MVV curve without at least one point.", error.Message);
    }

    [Fact]
    public void ExportMergesReportsAndWritesEachSessionsMetadata()
    {
        // Two blank pages and one blank page merge into three.
        var merged = Print.MergeDocumentStreams(new List<Stream> { BlankPdf(2), BlankPdf(1) });
        var spiro = SpiroSession();
        // Metadata is given per merged report, in order. The keys come back with the report's
        // 1-based index appended, so the first report's FEV1 becomes "FEV11" and the second
        // report's last name becomes "PatientLastName2".
        var withMetadata = Print.SaveMetadataToPDFStream(merged, new List<Dictionary<string, string>> { Print.GetDefaultPDFMetadata(spiro), new() { ["PatientLastName"] = "Doe" } });

        using var document = Open(withMetadata);
        Assert.Equal(3, document.PageCount);
        Assert.Equal("Rossi", document.Info.Elements.GetString("/PatientLastName1"));
        Assert.Equal("2.8", document.Info.Elements.GetString("/FEV11"));
        Assert.Equal("Doe", document.Info.Elements.GetString("/PatientLastName2"));
    }

    [Fact]
    public void DefaultMetadataHoldsPatientAndBestValues()
    {
        // Values are strings: the session time in ISO 8601 with no fraction or zone, and FEV1/FVC
        // 80.0 as "80".
        var metadata = Print.GetDefaultPDFMetadata(SpiroSession());

        Assert.Equal("P-17", metadata["PatientCode"]);
        Assert.Equal("2024-03-05T10:00:00", metadata["SessionDate"]);
        Assert.Equal("Spirometry", metadata["SessionType"]);
        Assert.Equal("80", metadata["FEV1FVC"]);
    }

    [Theory]
    [InlineData(PrintOption.HEADER, null, true)]
    [InlineData(PrintOption.LLN_ULN, null, true)]
    [InlineData(PrintOption.ShowInterpretation, null, false)]
    [InlineData(PrintOption.HEADER, false, false)]
    public void PrintOptionIsTheSetValueElseItsDefault(PrintOption option, bool? set, bool expected)
    {
        // A fresh configuration holds no entries, so each option falls back to its default: HEADER
        // and LLN_ULN on, ShowInterpretation off. A value set in the dictionary wins.
        var configuration = new PrintConfiguration();
        if (set.HasValue) configuration.PrintOptionDictionary[option] = set.Value;

        Assert.Equal(expected, configuration.GetOptionValue(option));
    }

    /// <summary>
    /// Pins the session type that each of these three print types maps to.
    /// </summary>
    [Theory]
    [InlineData(PrintType.OXIMETRY, SessionType.Oximetry)]
    [InlineData(PrintType.H_MINUTE_OXIMETRY, SessionType.Spirometry)]
    [InlineData(PrintType.OXI_SLEEP, SessionType.Spirometry)]
    public void PrintTypeGivesItsSessionType(PrintType printType, SessionType expected) =>
        Assert.Equal(expected, new PrintConfiguration { PrintType = printType }.SessionType);

    [Fact]
    public void ParametersToPrintDefaultByPrintTypeUnlessSet()
    {
        // FVC_ATS_STANDARD defaults to these six codes in this order, starting with ESI;
        // H_MINUTE_OXIMETRY_VM defaults to ODI alone.
        Assert.Equal(new[] { ParameterCode.ESI, ParameterCode.FVC, ParameterCode.FEV1, ParameterCode.FEV1FVC, ParameterCode.PEF, ParameterCode.FEF2575 },
            new PrintConfiguration { PrintType = PrintType.FVC_ATS_STANDARD }.ParametersCodeToPrintOrdered);
        Assert.Equal(new[] { ParameterCode.ODI }, new PrintConfiguration { PrintType = PrintType.H_MINUTE_OXIMETRY_VM }.ParametersCodeToPrintOrdered);
        // A list set explicitly replaces the default for that print type.
        Assert.Equal(new[] { ParameterCode.VC }, new PrintConfiguration { PrintType = PrintType.H_MINUTE_OXIMETRY, ParametersCodeToPrintOrdered = new[] { ParameterCode.VC } }.ParametersCodeToPrintOrdered);
    }

    [Fact]
    public void PreOnlyFvcReportHasNoPostColumn()
    {
        // With only PRE trials the text must contain no "POST" anywhere, headings included.
        var text = Text(Print.CreatePdfReportFromSession(SpiroSession(), Config(PrintType.FVC_ATS_STANDARD)));

        Assert.Contains("Rossi", text);
        Assert.DoesNotContain("POST", text);
    }

    [Theory]
    [InlineData(PrintType.FVC_NIOSH_OSHA_STAGGERED)]
    [InlineData(PrintType.FVC_ATS_STANDARD)]
    [InlineData(PrintType.FVC_WINSPIROPRO_CLASSIC)]
    [InlineData(PrintType.SA_FVC_WINSPIROPRO_CLASSIC)]
    public void SpirometryReportWithNoParameterChosenIsMade(PrintType printType)
    {
        // An empty parameter list must still give a report in each of these layouts.
        var configuration = Config(printType);
        configuration.ParametersCodeToPrintOrdered = Array.Empty<ParameterCode>();

        Assert.Contains("Rossi", Text(Print.CreatePdfReportFromSession(SpiroSession(), configuration)));
    }

    // the FVC, FEV1 and FEV1/FVC pictograms with only some of them printed, PRE and POST
    [Theory]
    [InlineData(ParameterCode.FVC)]
    [InlineData(ParameterCode.PEF)]
    public void PrePostFvcReportPrintingFewOfThePictogramParametersIsMade(ParameterCode printed)
    {
        // Prints just one parameter, FVC (one of the pictogram parameters) or PEF (none of them),
        // on a session that has both PRE and POST values.
        var configuration = Config(PrintType.FVC_ATS_STANDARD);
        configuration.ParametersCodeToPrintOrdered = new[] { printed };

        Assert.Contains("Rossi", Text(Print.CreatePdfReportFromSession(PrePostSession(), configuration)));
    }
}

/// <summary>
/// DrataRa's print preview and its report stream, on a migrated SQLite database with the units of work the start registers.
/// </summary>
[Collection("DrataRa dependency injector")]
public class PrintPreviewTests : IDisposable
{
    /// <summary>
    /// The context's database path, with backslashes turned into slashes so it also resolves off
    /// Windows, taken under the current directory.
    /// </summary>
    private readonly string dbPath = Path.Combine(Environment.CurrentDirectory, ValneviaDbContext.DbFileNameAndPath.Replace('\\', '/'));

    /// <summary>
    /// Each test starts the services on this file; the collection stops tests that share the
    /// dependency injector from running at the same time.
    /// </summary>
    public PrintPreviewTests() => DrataRaViewModelsTests.StartServices(dbPath);

    public void Dispose()
    {
        // Pooled SQLite connections keep the file open, so the pools are cleared first to let the
        // delete succeed.
        SqliteConnection.ClearAllPools();
        File.Delete(dbPath);
    }

    // the report the preview makes of its sessions, as its loading calls it (the loading itself shows WPF message boxes)
    private static Task<Stream> PrintStream(SessionPrintPreviewViewModel preview) =>
        (Task<Stream>)typeof(SessionPrintPreviewViewModel).GetMethod("GetPrintStream", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(preview, null);

    [Fact]
    public async Task PreviewOfAnFvcAndSvcSessionMakesTheFvcSvcReport()
    {
        var preview = new SessionPrintPreviewViewModel
        {
            ItemsToPrint = new List<BaseModel> { MileLixTests.FvcAndSvcSession() },
            PrintConfiguration = new PrintConfiguration { PrintType = PrintType.FVC_SVC_ATS_STANDARD }
        };

        // PrintStream calls the preview's non-public GetPrintStream by reflection with no
        // arguments, so renaming that method or adding a parameter makes these tests fail at run
        // time.
        var text = MileLixTests.Text(await PrintStream(preview));

        // the FVC report in the ATS layout, then the slow vital capacity report with its own parameters
        Assert.Contains("FVC(L)", text);
        // 3.60 is the EVC best value set on the session, printed with two decimals.
        Assert.Matches(@"EVC\(L\)\s+3\.60", text);
    }

    [Fact]
    public async Task PreviewOfABronchialChallengeMakesItsReportWithARowPerStep()
    {
        // Unlike the FVC/SVC and chronology tests, no PrintConfiguration is given here.
        var text = MileLixTests.Text(await PrintStream(new SessionPrintPreviewViewModel { ItemsToPrint = new List<BaseModel> { MileLixTests.BronchialChallengeSession() } }));

        // pre, diluent, two doses and post: time, dose, FEV1, its fall and change from PRE
        Assert.Matches(@"10:00:00.*Pre trial title", text);
        // Diluent row: dose 0 and FEV1 2.772, printed as 2.77.
        Assert.Matches(@"10:10:00.*Bronc trial title\s+0\s+2\.77", text);
        // 2.52 is a 10.0% fall from the PRE 2.80, not from the diluent's 2.77, which would give
        // −9.1.
        Assert.Matches(@"10:15:00.*Bronc trial title\s+0\.1\s+2\.52\s+-10\.0", text);
        // 2.10 is 25.0% below the PRE 2.80.
        Assert.Matches(@"10:20:00.*Bronc trial title\s+0\.4\s+2\.10\s+-25\.0", text);
        Assert.Matches(@"10:30:00.*Post trial title", text);
    }

    [Fact]
    public async Task SixMinuteWalkSessionGetsItsReport()
    {
        var session = MileLixTests.OxiSession();
        // GeneratePdfStream gets only the session, so the subtype set here is what should lead to
        // the six-minute-walk title expected below.
        session.TrialOxi.TrialSubType = TrialSubTypeCode.Oxi6MWT;

        var text = MileLixTests.Text(await PrintUtility.GeneratePdfStream(session));

        Assert.Contains("Six MWT", text);
        Assert.Contains("Rossi", text);
    }

    [Fact]
    public async Task PreviewOfAPrePostSessionMakesTheFvcReportWithItsPostColumn()
    {
        var text = MileLixTests.Text(await PrintStream(new SessionPrintPreviewViewModel { ItemsToPrint = new List<BaseModel> { MileLixTests.PrePostSession() } }));

        // The PRE and POST column headings sit on one line, as -layout keeps them.
        Assert.Matches(@"Parameters PRE .* POST ", text);
        // The PRE best FEV1 of 2.80 and the POST 2.8 × 1.1 = 3.08 appear on the same row.
        Assert.Matches(@"FEV1\(L\)\s+2\.80.*3\.08", text);
    }

    [Fact]
    public async Task PreviewOfTheChronologyLayoutMakesItsReport()
    {
        var preview = new SessionPrintPreviewViewModel
        {
            ItemsToPrint = new List<BaseModel> { MileLixTests.SpiroSession() },
            PrintConfiguration = new PrintConfiguration { PrintType = PrintType.FVC_CRONOLOGY }
        };

        var text = MileLixTests.Text(await PrintStream(preview));

        Assert.Contains("Forced vital capacity", text);
        // In the chronology layout the unit L stands in its own column between the name and the
        // value.
        Assert.Matches(@"FEV1\s+L\s+2\.8", text);
    }

    [Fact]
    public async Task PreviewOfABronchialChallengePrintsItsAgentPc20AndPd20()
    {
        var text = MileLixTests.Text(await PrintStream(new SessionPrintPreviewViewModel { ItemsToPrint = new List<BaseModel> { MileLixTests.MethacholineChallengeSession() } }));

        Assert.Matches(@"response curve\s+Methacholine", text);
        // This equals interpolating on the log of concentration between 1 and 2 mg/mL, at falls of
        // 14.6% and 25.6% from PRE: 2^((20 − 14.6)/(25.6 − 14.6)) = 2^0.49 ≈ 1.40.
        Assert.Contains("PC20 = 1.40 mg/mL", text);
        // The same fraction between the 0.2 and 0.4 mg doses gives 0.2 × 2^0.49 ≈ 0.28 mg.
        Assert.Contains("PD20 = 0.28 mg", text);
    }
}
