/*
 * Builds the patient list from an HL7 file in a configured folder and writes session results back
 * to that folder as HL7 and PDF files. Each patient-list request re-reads Patient.HL7, stores
 * patients not yet known locally, and replaces the cached interoperability ids that restrict the
 * search. SaveResults loads a session through a separate database context, removes the patient's
 * previous output files and writes new ones by session type. The closing hook registered in the
 * constructor exports pending sessions at shutdown, and output paths are checked so that no file
 * is deleted or written outside the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Exceptions;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using GaltaTia.Enums;
using ValneviaUtilities;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models;
using DrataRa.Properties;
using DrataRa.Services.DataServices;
using DrataRa.Services.HL7;
using DrataRa.ViewModels.PatientList;
using DrataRa.Helper.Utilities;
using ZalvaZa.Services;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;

namespace DrataRa.Services.UnitsOfWork.SinglePatient;

public class ValneviaHl7FileSystemPatientUnitOfWork : PatientListUnitOfWork, IPatientListUnitOfWork
{
    private readonly IHL7FileService _hl7FileService;
    private readonly IHL7ParserBase _hl7Parser;
    private readonly ValneviaDbContext _dbContext;
    public readonly string FileSystemPath;
    private readonly List<string> _patientsInteroperabilityIds = new List<string>();

    public ValneviaHl7FileSystemPatientUnitOfWork(
        string fileSystemPath,
        HL7Standard hl7Standard,
        IHL7FileService hl7FileService,
        ValneviaDbContext dbContext,
        ILogEntryRepository logEntryRepository)
        : base(dbContext, logEntryRepository)
    {
        _hl7FileService = hl7FileService;
        // Every standard other than Hl7Version251 uses the patient parser; only version 2.5.1 uses
        // the standard parser.
        _hl7Parser = hl7Standard != HL7Standard.Hl7Version251
            ? DrataRaDependencyInjector.Instance.Resolve<IHL7PatientParser>()
            : DrataRaDependencyInjector.Instance.Resolve<IStandardHl7Parser>();
        FileSystemPath = fileSystemPath;
        _dbContext = dbContext;
        ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(ExportSessionsWhenClosingSoftware);
    }

    /// <summary>
    /// Offers the same choice as the DDS variant for two or more pending sessions, but each
    /// SaveResults result is ignored, so a failed export neither stops the loop nor shows a
    /// message. With fewer pending sessions, or after No, only the first pending session or else
    /// the current one is exported.
    /// </summary>
    private async Task ExportSessionsWhenClosingSoftware()
    {
        if (NewSessionsNotSentYet.Count > 1)
        {
            var response = MessageBox.Show(
                string.Format(AppResources4.InteroperabilitySessionsPendingQuestion, NewSessionsNotSentYet.Count),
                AppResources4.InteroperabilitySessionsPendingQuestionTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (response == DialogResult.Yes)
            {
                foreach (var sessionId in NewSessionsNotSentYet)
                    await SaveResults(sessionId);
                return;
            }
        }

        await SaveResults(NewSessionsNotSentYet.Count > 0 ? NewSessionsNotSentYet[0] : Session?.Id);
    }

    private void GetPatientFromHl7File()
    {
        var fileName = Path.Combine(FileSystemPath, "Patient.HL7");
        // The read sits outside the try, so its exceptions reach the caller unchanged instead of
        // as PatientNotFoundException.
        var file = _hl7FileService.ReadHL7File(fileName);

        try
        {
            // The id list is rebuilt on every read, so patients removed from the file also drop
            // out of the search filter.
            _patientsInteroperabilityIds.Clear();
            foreach (var patient in _hl7Parser.ParsePatientsFromHl7String(file))
            {
                if (_dbContext.Patients.Count(p => !p.Deleted && p.InteroperabilityId == patient.InteroperabilityId) == 0)
                {
                    // A new patient without a code gets its interoperability id as its code.
                    patient.Code ??= patient.InteroperabilityId;
                    _dbContext.Patients.Add(patient);
                }
                _patientsInteroperabilityIds.Add(patient.InteroperabilityId);
            }
            _dbContext.SaveChangesAsync().Wait();
        }
        catch (HL7ParsingException ex)
        {
            throw new PatientNotFoundException(ex.Message);
        }
        catch (Exception e)
        {
            throw new PatientNotFoundException(string.Format(AppResources2.HL7PatientParsingError, e.GetType()));
        }
    }

    public new List<PatientListElementViewModel> GetPatientsList(int page, int quantityPerPage, PatientSearchConfiguration searchConfiguration, bool isSuggestions = false)
    {
        GetPatientFromHl7File();
        searchConfiguration.InteroperabilityIds = _patientsInteroperabilityIds;
        return base.GetPatientsList(page, quantityPerPage, searchConfiguration, isSuggestions);
    }

    public new Patient ExistingPatientByCode(string code)
    {
        return base.ExistingPatientByCode(code);
    }

    public new Task<PatientListElementViewModel> GetPatientsListElementViewModel(int patientId)
    {
        return base.GetPatientsListElementViewModel(patientId);
    }

    public override async Task<bool> SaveResults(int? sessionId)
    {
        if (sessionId == null)
            return false;

        // We are using the db context within a new instance because we need to maintain the new created session with the initial one
        var newDbContext = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        var session = await newDbContext.Sessions.Include(s => s.Patient).SingleOrDefaultAsync(s => s.Id == sessionId);
        if (session == null)
        {
            return false;
        }
        // The lookup above ignores Deleted, but this list keeps at most the one loaded session and
        // none if it is marked deleted. In that case no file is written, yet the old files are
        // still removed and true is returned.
        var sessions = newDbContext.Sessions.Where(s => !s.Deleted && s.PatientId == session.Patient.Id && s.Id == sessionId).OrderBy(s => s.DateAndTime).AsEnumerable().ToList();

        // For interoperability id 12, the four names are SPIRO_12.HL7, SPIRO_12.PDF, OXI_12.HL7
        // and OXI_12.PDF inside the folder.
        var spiroFilePath = Path.Combine(FileSystemPath, "SPIRO_" + session.Patient.InteroperabilityId + ".HL7");
        var spiroPdfPath = Path.Combine(FileSystemPath, "SPIRO_" + session.Patient.InteroperabilityId + ".PDF");
        var oxiFilePath = Path.Combine(FileSystemPath, "OXI_" + session.Patient.InteroperabilityId + ".HL7");
        var oxiPdfPath = Path.Combine(FileSystemPath, "OXI_" + session.Patient.InteroperabilityId + ".PDF");

        // All four paths are checked before any delete, so one path resolving outside the folder
        // leaves every file untouched.
        if (!IsInsideFileSystemPath(spiroFilePath) || !IsInsideFileSystemPath(spiroPdfPath)
            || !IsInsideFileSystemPath(oxiFilePath) || !IsInsideFileSystemPath(oxiPdfPath))
        {
            return false;
        }

        // All of the patient's outputs are removed first, so exporting a spirometry session also
        // removes an older oximetry file for the same patient.
        _hl7FileService.DeleteFile(spiroFilePath);
        _hl7FileService.DeleteFile(spiroPdfPath);
        _hl7FileService.DeleteFile(oxiFilePath);
        _hl7FileService.DeleteFile(oxiPdfPath);

        using var exporter = new HL7Exporter();

        var spirometrySessions = sessions.Where(s => s.SessionType == SessionType.Spirometry).ToList();
        if (spirometrySessions.Count > 0)
        {
            var spirometry = await exporter.ExportSessionsAsync(spirometrySessions, false);
            _hl7FileService.SaveResultsToFileSystem(spiroFilePath, spirometry);

            try
            {
                // A PDF failure is swallowed, leaving the HL7 file written without its PDF. Only
                // the first session of each type is printed.
                var spiroPrintData = await PrintUtility.GeneratePdfStream((SessionSpiro)spirometrySessions[0]);
                _hl7FileService.SavePdfToFileSystem(spiroPdfPath, spiroPrintData);
            }
            catch (Exception) { }
        }

        var oximetrySessions = sessions.Where(s => s.SessionType == SessionType.Oximetry).ToList();
        if (oximetrySessions.Count > 0)
        {
            var oximetry = await exporter.ExportSessionsAsync(oximetrySessions, false);
            _hl7FileService.SaveResultsToFileSystem(oxiFilePath, oximetry);

            try
            {
                var oxiPrintData = await PrintUtility.GeneratePdfStream((SessionOxi)oximetrySessions[0]);
                _hl7FileService.SavePdfToFileSystem(oxiPdfPath, oxiPrintData);
            }
            catch (Exception) { }
        }

        // Reached only after the files are written; the early false returns leave the session
        // pending.
        RemoveSessionToExport(sessionId.Value);
        return true;
    }

    /// <summary>
    /// Resolves both paths and accepts the target only when its path relative to the folder neither
    /// climbs out nor is rooted; an empty folder setting means the current directory. With base
    /// C:\hl7, C:\hl7\SPIRO_12.HL7 gives SPIRO_12.HL7 and passes, while C:\evil.HL7 gives
    /// ..\evil.HL7 and fails. A path on another drive comes back rooted and also fails.
    /// </summary>
    private bool IsInsideFileSystemPath(string path)
    {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(FileSystemPath) ? "." : FileSystemPath);
        var relative = Path.GetRelativePath(basePath, Path.GetFullPath(path));
        return relative != ".."
            && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
            && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar)
            && !Path.IsPathRooted(relative);
    }
}
