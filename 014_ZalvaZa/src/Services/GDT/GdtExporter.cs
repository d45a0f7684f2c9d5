/*
 * Builds GDT text records from spirometry sessions, one record per session, all joined into one
 * string. ExportSessions loops over the sessions, reports progress after each record, and adds any
 * per-session exception to Errors instead of stopping. GetGdtString picks the best FVC, VC and MVV
 * trials for the Pre or Post phase. It then writes fixed header lines, patient and device fields,
 * a block of result fields for each entry in _parameters, and free-text 8470 notes. Variable
 * fields use FormatField's length-prefixed layout, and the record's total length is patched into
 * the header placeholder as the last step.
 */
using BradeRio;
using ZalvaZa.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BradeRio.Models.Base;

namespace ZalvaZa.Services.GDT;

public class GdtExporter : MellaLorer<string>
{
    /// <summary>
    /// en-US makes every number written below use '.' as the decimal separator, whatever the
    /// machine culture.
    /// </summary>
    private readonly IFormatProvider _cultureFormat = CultureInfo.CreateSpecificCulture("en-US");
    
    /// <summary>
    /// Result blocks are written in the order of this array; each entry maps a domain parameter
    /// code to the test name written in field 8410.
    /// </summary>
    private readonly GdtParameter[] _parameters =
    [
        new GdtParameter {ValneviaParameterCode = ParameterCode.MVV, GdtParameterCode = "MVV"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.VC, GdtParameterCode = "VC"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FVC, GdtParameterCode = "FVC"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FEV1, GdtParameterCode = "FEV1"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FEV1VC, GdtParameterCode = "FEV1/VC"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FEV1FVC, GdtParameterCode = "FEV1%"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.PEF, GdtParameterCode = "PEF"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FEF2575, GdtParameterCode = "FEF2575"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.ELA, GdtParameterCode = "ELA"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FET, GdtParameterCode = "FET"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FEF25, GdtParameterCode = "FEF25"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FEF50, GdtParameterCode = "FEF50"},
        new GdtParameter {ValneviaParameterCode = ParameterCode.FEF75, GdtParameterCode = "FEF75"}
    ];

    public override string ExportSessions(List<Session> sessions, bool anonymousUser = false)
    {
        return ExportSessions(sessions,
            new ExportConfiguration(anonymousUser));
    }

    /// <summary>
    /// A session that throws is skipped after an error is added, including the InvalidCastException
    /// when it is not a SessionSpiro. The result can therefore hold fewer records than there are
    /// sessions.
    /// </summary>
    public string ExportSessions(List<Session> sessions, ExportConfiguration exportConfiguration)
    {
        var i = 0;

        var gdt = new StringBuilder();
        foreach (var session in sessions)
        {
            try
            {
                gdt.Append(GetGdtString((SessionSpiro)session, exportConfiguration));
                // Progress is a percentage of the list: with 4 sessions the first success reports
                // 25. i only advances on success, so if any session fails the last report stays
                // below 100.
                NotifyProgressChanged((i + 1) * 100 / (double)sessions.Count);
                i++;
            }
            catch (Exception ex) 
            {
                Errors.Add(new MellaLoringException(null,"ExportSessions", ex, ExportingExceptionCategory.None));
            }
        }

        // An empty list gives an empty string without reaching the division above, and a null
        // returned by GetGdtString appends nothing.
        return gdt.ToString();
    }

    public override string ExportPatients(List<Patient> patients)
    {
        // Only session export is supported; patient-only export always throws.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Returns one complete GDT record for the session, or null when IsPost is set and the session
    /// has no Post trials of any of the three types.
    /// </summary>
    private string GetGdtString(SessionSpiro session, ExportConfiguration exportConfiguration)
    {
        var gdt = new StringBuilder();
        var patient = session.Patient;

        // TRIALS (BEST)
        var atsTrials = exportConfiguration.IsPost
            ? session.GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.Post, true)
            : session.GetTrialsOrderedByBest(TrialTypeCode.FVC, PrePostTrialCode.Pre, true);
        var eccsTrials = exportConfiguration.IsPost
            ? session.GetTrialsOrderedByBest(TrialTypeCode.VC, PrePostTrialCode.Post, true)
            : session.GetTrialsOrderedByBest(TrialTypeCode.VC, PrePostTrialCode.Pre, true);
        var otherTrials = exportConfiguration.IsPost
            ? session.GetTrialsOrderedByBest(TrialTypeCode.MVV, PrePostTrialCode.Post, true)
            : session.GetTrialsOrderedByBest(TrialTypeCode.MVV, PrePostTrialCode.Pre, true);
        
        // If the TestBD has no POST trials, do not generate the GDT file.
        // Use case: a VALNEVIA TestBD transferred to a health insurance workstation does not have a postbd trial
        if (exportConfiguration.IsPost && atsTrials.Count == 0 && eccsTrials.Count == 0 && otherTrials.Count == 0)
            return null;

        // The head of each ordered list is used as its trial; it is null when the list is empty,
        // and later lookups fall back from FVC to VC to MVV.
        var atsTrialsBest = atsTrials.FirstOrDefault();
        var eccsTrialsBest = eccsTrials.FirstOrDefault();
        var otherTrialsBest = otherTrials.FirstOrDefault();

        // HEADER LINES
        gdt.AppendLine("01380006310");
        // The five X characters are replaced at the end by the record's total length. They must
        // stay exactly five characters and be the first XXXXX in the record, which holds because
        // no user data comes before this line.
        gdt.AppendLine("0148100XXXXX"); // Record length
        gdt.AppendLine("0178316MIRWPRO1");
        gdt.AppendLine("01092062"); // GDT File Type
        gdt.AppendLine("014921802.10"); // GDT Version
        gdt.AppendLine("0170102VALNEVIA"); // Sender: VALNEVIA
        gdt.AppendLine("0200103winspiroPRO"); // Which system sent the GDT
        gdt.AppendLine("0120132x.x"); // Character set

        // Patient data
        if (patient.Code != null)
            gdt.AppendLine(FormatField("3000", patient.Code.Replace("\r", "").Replace("\n", ""))); // Patient Id
        // Anonymous export drops names and, below, ethnicity, but still writes the patient code
        // when it is present.
        if (!exportConfiguration.AnonymousUser)
        {
            // CR and LF are stripped so a value cannot break the one-field-per-line layout.
            gdt.AppendLine(FormatField("3101", patient.LastName.Replace("\r", "").Replace("\n", ""))); // Last name
            gdt.AppendLine(FormatField("3102", patient.FirstName.Replace("\r", "").Replace("\n", ""))); // First name
        }

        // MinValue and MaxValue are treated as unset and the field is skipped; the 017 prefix is 9
        // plus the 8 characters of ddMMyyyy.
        if (patient.DateOfBirth != DateTime.MinValue && patient.DateOfBirth != DateTime.MaxValue)
            // Date of birth ddMMyyyy
            gdt.AppendLine($"0173103{patient.DateOfBirth:ddMMyyyy}");

        // Gender: 1 male, 2 female (as GDTImporter reads field 3110)
        gdt.AppendLine(FormatField("3110", patient.Gender == GenderCode.Male ? "1" : "2"));

        // Rounded to a whole number with Math.Round's default to-even rule, so 172.5 becomes 172
        // and 172.6 becomes 173.
        var height = Math.Round(patient.Height).ToString(_cultureFormat);
        gdt.AppendLine(FormatField("3622", $"{height}")); // Height in  cms

        var weight = Math.Round(patient.Weight).ToString(_cultureFormat);
        gdt.AppendLine(FormatField("3623", $"{weight}")); // Weight in kgs

        if (!exportConfiguration.AnonymousUser)
            gdt.AppendLine(FormatField("3626", $"{patient.Ethnicity.ToCustomString()}")); // Ethnicity

        // Technician ID
        gdt.AppendLine("0158402LUFU00");

        // Device information
        try
        {
            // The device comes from the first best trial present, checked in FVC, VC, MVV order;
            // with none, 8441 is still written as Unknown.
            var device = atsTrialsBest?.Device ?? eccsTrialsBest?.Device ?? otherTrialsBest?.Device;
            var deviceName = device?.Name ?? "Unknown";
            gdt.AppendLine(FormatField("8441", deviceName));
            if (!string.IsNullOrEmpty(device?.SerialNumber))
            {
                gdt.AppendLine(FormatField("8442", device.SerialNumber));
            }
            if (!string.IsNullOrEmpty(device?.FirmwareVersion))
            {
                var firmware = $"Device Firmware: {device.FirmwareVersion}";
                gdt.AppendLine(FormatField("8470", firmware));
            }
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, "Device information", ex, ExportingExceptionCategory.None));
        }

        // Both end-of-exam fields are skipped together for MinValue or MaxValue; 015 is 9 plus the
        // six HHmmss digits.
        if (session.DateAndTime != DateTime.MinValue && session.DateAndTime != DateTime.MaxValue)
        {
            gdt.AppendLine($"0176200{session.DateAndTime:ddMMyyyy}"); //Fecha, fin del examen
            gdt.AppendLine($"0156201{session.DateAndTime:HHmmss}"); //Hora, fin del examen
        }

        // Each parameter writes six fields in a fixed order (8410 name, 8420 value, 8421 unit,
        // 8460 predicted, 8461 percent, 8465 z-score), or none if no best trial carries it.
        foreach (var gdtParameter in _parameters)
        {
            try
            {
                // The first match wins: FVC best trial, then VC, then MVV.
                var parameterSpiro =
                    GetParameter(gdtParameter.ValneviaParameterCode, atsTrialsBest) ??
                    GetParameter(gdtParameter.ValneviaParameterCode, eccsTrialsBest) ??
                    GetParameter(gdtParameter.ValneviaParameterCode, otherTrialsBest);

                if (parameterSpiro == null)
                    continue;

                gdt.AppendLine(FormatField("8410", gdtParameter.GdtParameterCode));
                // Two decimals with a '.' separator: 3.456 becomes 3.46.
                var measured = Math.Round(parameterSpiro.MeasuredValue, 2).ToString(_cultureFormat);
                gdt.AppendLine(FormatField("8420", $"{measured}"));
                // The unit is the enum member's name; a value with no named member gives an empty
                // field.
                var unitCode = Enum.GetName(typeof(MeasureUnitCode), parameterSpiro.MeasureUnit) ?? string.Empty;
                gdt.AppendLine(FormatField("8421", $"{unitCode}"));

                // The predicted value always comes from BestAndPredictedValues, even for Post
                // export. SingleOrDefault throws when two entries share the code, and the loop's
                // catch records that.
                var referenceParameter = session?.SpirometryDetails?.BestAndPredictedValues
                    .SingleOrDefault(p => p.Code == gdtParameter.ValneviaParameterCode);

                var predicted = referenceParameter != null
                    ? Math.Round(referenceParameter.PredictedValue, 2).ToString(_cultureFormat)
                    : "0";
                gdt.AppendLine(FormatField("8460", $"{predicted}"));
                var percentPredicted = 0d;
                // A zero or missing predicted value leaves the percent at 0 rather than dividing
                // by zero; measured 3.2 against predicted 4.0 gives 80.
                if (referenceParameter != null && referenceParameter.PredictedValue != 0)
                {
                    percentPredicted =
                        parameterSpiro.MeasuredValue / referenceParameter.PredictedValue * 100;
                }

                gdt.AppendLine(FormatField("8461", $"{Math.Round(percentPredicted, 1).ToString(_cultureFormat)}"));

                var zScore = 0d;
                // Unlike the predicted value, the z-score switches to BestPostValues for Post
                // export; a missing entry writes 0.
                var zScoreParameter = !exportConfiguration.IsPost
                    ? session?.SpirometryDetails?.BestAndPredictedValues
                        .SingleOrDefault(p => p.Code == gdtParameter.ValneviaParameterCode)
                    : session?.SpirometryDetails?.BestPostValues
                        .SingleOrDefault(p => p.Code == gdtParameter.ValneviaParameterCode);
                if (zScoreParameter != null)
                    zScore = zScoreParameter.zScoreValue;

                gdt.AppendLine(FormatField("8465", $"{Math.Round(zScore, 2).ToString(_cultureFormat)}"));
            }
            catch (Exception ex)
            {
                // A failing parameter is recorded and the loop moves to the next one; fields
                // already appended for it stay in the record.
                Errors.Add(new MellaLoringException(null, "GetGDTstring - parameters loop", ex, ExportingExceptionCategory.None));
            }
        }

        // Quality grades are written only when an FVC trial exists, using the POST grades for Post
        // export.
        if (atsTrialsBest != null)
        {
            try
            {
                if (exportConfiguration.IsPost)
                {
                    gdt.AppendLine(FormatField("8470",
                        $"Quality Grade FVC: {session.SpirometryDetails.FvcQualityControlGradePOST}"));
                    gdt.AppendLine(FormatField("8470",
                        $"Quality Grade FEV1: {session.SpirometryDetails.Fev1QualityControlGradePOST}"));
                }
                else
                {
                    gdt.AppendLine(FormatField("8470",
                        $"Quality Grade FVC: {session.SpirometryDetails.FvcQualityControlGrade}"));
                    gdt.AppendLine(FormatField("8470",
                        $"Quality Grade FEV1: {session.SpirometryDetails.Fev1QualityControlGrade}"));
                }
            }
            catch (Exception ex)
            {
                Errors.Add(new MellaLoringException(null, "Quality Control Grade", ex, ExportingExceptionCategory.None));
            }
        }

        // Each 8470 note has its own try block, so one failing lookup, such as a null
        // SpirometryDetails, does not stop the remaining notes.
        try
        {
            var predictedSource = $"Predicted: {session.SpirometryDetails.PrimaryPredictedProvider.ToCustomString()}";
            gdt.AppendLine(FormatField("8470", predictedSource));
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, "Predicted Source", ex, ExportingExceptionCategory.None));
        }


        try
        {
            var interpr = $"Interpretation: {(exportConfiguration.IsPost ? session.SpirometryDetails.InterpretationPostBd.ToCustomString() : session.SpirometryDetails.InterpretationPre.ToCustomString())}";
            gdt.AppendLine(
                FormatField("8470", interpr));
        }
        catch (Exception ex)
        {
            Errors.Add(new MellaLoringException(null, "Interpretation", ex, ExportingExceptionCategory.None));
        }

        // Bronchodilatation analysis is written only for Post export.
        if (exportConfiguration.IsPost)
        {
            try
            {
                var broncho = $"Bronchodilatation analysis: {session.SpirometryDetails.BronchoDilatationAnalysis.ToCustomString()}";
                gdt.AppendLine(
                    FormatField("8470", broncho));
            }
            catch (Exception ex)
            {
                Errors.Add(new MellaLoringException(null, "Bronchodilatation analysis", ex, ExportingExceptionCategory.None));
            }
        }

        if (!string.IsNullOrEmpty(session.MedicalReport))
        {
            // CR is removed and LF becomes a space, so a multi-line report stays on one field
            // line.
            var medicalReport = session.MedicalReport.Replace("\r", "").Replace("\n", " ");
            gdt.AppendLine(FormatField("8470", $"Medical Report: {medicalReport}"));
        }

        var pdfPath = exportConfiguration.PdfPath ?? "";
        // Same length rule as FormatField: 7 for length and code plus 2 for the line break. A
        // 20-character path gives 029, and an empty path gives 009.
        var reportRootLength = 7 + pdfPath.Length + 2;

        gdt.AppendLine(
            $"{reportRootLength:D3}8470{pdfPath}"); //Subprocedimiento de informe de texto: acotado entre el reporte automático con el médico
        gdt.AppendLine($"{reportRootLength:D3}6305{pdfPath}"); //Fecha de impresion de informe: nombre del archivo informe PDF generado

        // The length is taken with the placeholder still in place; the 5 digits replace 5
        // characters, so the count stays correct. For example, 1234 characters gives 01234.
        var gdtLength = gdt.Length;
        var gdtLengthString = $"{gdtLength:00000}";
        var gdtText = gdt.ToString();
        var lengthIndex = gdtText.IndexOf("XXXXX", StringComparison.Ordinal);
        return gdtText.Remove(lengthIndex, 5).Insert(lengthIndex, gdtLengthString);
    }

    /// <summary>
    /// The 3-digit prefix is 9 plus the value length: code 3110 with value 1 gives 01031101.
    /// </summary>
    private string FormatField(string code, string value)
    {
        // 3 chars for the length, 4 for the code, 2 for the \r\n
        return $"{9 + value.Length:D3}{code}{value}";
    }
    
    /// <summary>
    /// Returns the first parameter with the code that is a ParameterSpiro. A null trial or no match
    /// gives null, which lets callers chain lookups with ??.
    /// </summary>
    private ParameterSpiro GetParameter(ParameterCode parameterCode, TrialSpiro trialSpiro)
    {
        if (trialSpiro != null)
        {
            foreach (Parameter parameterSpiro in trialSpiro.Parameters)
            {
                if (parameterSpiro.Code == parameterCode && parameterSpiro is ParameterSpiro spiro)
                {
                    return spiro;
                }
            }
        }

        return null;
    }
}

/// <summary>
/// Pairs a domain parameter code with the test name written to field 8410.
/// </summary>
internal class GdtParameter
{
    public ParameterCode ValneviaParameterCode;
    public string GdtParameterCode;
}
