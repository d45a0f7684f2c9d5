/*
 * Loads one patient from a source that subclasses supply, reconciles it with the stored patients,
 * and prepares follow-up work. Initialize drives the whole path: it gets the patient and import
 * notes from GetInitialPatientFromSource, then calls SynchronizeWithDatabase. That step either
 * inserts the patient under a code that no other stored patient has, or copies the imported fields
 * onto the stored row matched by interoperability id. While the fields are copied,
 * SetIfSessionsMustBeRecalculated sets a flag that Initialize reads afterwards, so recent
 * spirometry sessions are reinterpreted only after the mapping has run. The sequence ends with
 * setup that applies only to one external provider.
 */
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using SyviVia.Model;
using BradeRio;
using ZalvaZa;
using ZalvaZa.Enums;
using ZalvaZa.Models;
using ValneviaUtilities;
using DrataRa.Enums;
using DrataRa.Exceptions;
using DrataRa.Helper.Utilities;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models.Customization;
using DrataRa.Services.Customization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace DrataRa.Services.UnitsOfWork;

public abstract class SinglePatientUnitOfWork : BaseDesertUnitOfWork, ISinglePatientUnitOfWork
{
    /// <summary>
    /// Comes from a shared instance manager when the object is created; it is used only to fetch
    /// and recalculate spirometry sessions.
    /// </summary>
    private readonly ISpirometryUnitOfWork _spirometryUnitOfWork = SpirometryUnitOfWorkInstanceManager.Instance;
    /// <summary>
    /// Written only while an existing patient is being mapped and read by Initialize afterwards.
    /// When a new patient is inserted, no mapping runs, so the flag keeps its earlier value, which
    /// is false on a fresh instance.
    /// </summary>
    private bool _sessionsMustBeRecalculated;

    protected SinglePatientUnitOfWork(ValneviaDbContext dbContext,
                                      ILogEntryRepository logEntryRepository) : base(dbContext,
                                                                                     logEntryRepository)
    {
    }

    /// <summary>
    /// Settable from outside; subclasses read it later, for example when exporting results at
    /// application close.
    /// </summary>
    public Session? Session { get; set; }

    /// <summary>
    /// Holds null until Initialize has run; after synchronization it refers to the stored entity
    /// instead of the imported one.
    /// </summary>
    public Patient Patient { get; private set; } = null!;

    public ImportProcedureNotes ImportProcedureNotes { get; private set; } = null!;

    /// <summary>
    /// The order of steps matters: Patient must be assigned before synchronization, which reads it,
    /// and the recalculation flag is only meaningful once synchronization has mapped the fields.
    /// </summary>
    public virtual async Task Initialize()
    {
        (Patient patient, ImportProcedureNotes importProcedureNotes) = await GetInitialPatientFromSource();
        Patient = patient;
        // A failed save stops initialization with an IOException, so ImportProcedureNotes stays
        // unset and no session recalculation or provider setup takes place.
        if (!SynchronizeWithDatabase(importProcedureNotes))
        {
            throw new IOException("Failed synchronization with the database");
        }

        ImportProcedureNotes = importProcedureNotes;

        if (_sessionsMustBeRecalculated)
        {
            // Patient.Id is the stored row's id at this point, because SynchronizeWithDatabase
            // replaces Patient with the database entity.
            await UpdatePatientSessions(Patient.Id);
        }

        if (importProcedureNotes.SpecificProvider != ProtocolSpecificProvider.None)
        {
            StartSoftwareAsExternalProvider(importProcedureNotes.SpecificProvider);
        }
    }

    /// <summary>
    /// The flag is reset first so that a true left over from an earlier run does not carry over.
    /// After that, a difference in any one of date of birth, weight, height, gender or ethnicity
    /// turns it on; for example, a stored height of 170 against an incoming 172 is enough.
    /// </summary>
    private void SetIfSessionsMustBeRecalculated(Patient? importedPatient,
                                                 Patient dbPatient)
    {
        _sessionsMustBeRecalculated = false;

        if (importedPatient is null)
        {
            _sessionsMustBeRecalculated = true;
        }

        if (dbPatient.DateOfBirth != importedPatient!.DateOfBirth)
        {
            _sessionsMustBeRecalculated = true;
        }

        if (dbPatient.Weight != importedPatient.Weight)
        {
            _sessionsMustBeRecalculated = true;
        }

        if (dbPatient.Height != importedPatient.Height)
        {
            _sessionsMustBeRecalculated = true;
        }

        if (dbPatient.Gender != importedPatient.Gender)
        {
            _sessionsMustBeRecalculated = true;
        }

        if (dbPatient.Ethnicity != importedPatient.Ethnicity)
        {
            _sessionsMustBeRecalculated = true;
        }
    }

    /// <summary>
    /// Takes the patient's spirometry sessions dated strictly before now and less than three hours
    /// old. For example, at 14:00 a session from 11:30 (2.5 h) is kept, while one from 10:30 (3.5
    /// h) or one dated in the future is dropped. Each kept session is recalculated in turn with its
    /// predicted values overridden, and all of them are saved in one batch.
    /// </summary>
    protected async Task UpdatePatientSessions(int patientId)
    {
        List<SessionSpiro> todaySessions = _spirometryUnitOfWork.GetSpiroSessionsByPatientId(patientId)
                                                                .Where(s => DateTime.Now > s.DateAndTime &&
                                                                            (DateTime.Now - s.DateAndTime).TotalHours < 3)
                                                                .ToList();
        var modifiedSessions = new List<Session>();

        for (int i = 0; i < todaySessions.Count; i++)
        {
            SessionSpiro session = todaySessions[i];
            Session recalculatedSession = await _spirometryUnitOfWork.RecalculateSessionInterpretation(session.Id, overrideSessionPredicted: true);
            modifiedSessions.Add(recalculatedSession);
        }

        if (modifiedSessions.Count > 0)
        {
            // Every recalculated session is stamped with the patient-data-change status just
            // before the single save; when no session qualifies, nothing is written.
            modifiedSessions.ForEach(session => { session.Status = SessionStatus.RECALC_FOR_PATIENT_DATA_CHANGE; });
            await _spirometryUnitOfWork.SaveMultipleEntities(modifiedSessions);
        }
    }

    /// <summary>
    /// The comparison runs before any field is overwritten, because once the values are copied the
    /// two records would be equal and no change would be detected. Smoking status is copied only
    /// when the import notes say the source carries that field; otherwise the stored value is kept.
    /// </summary>
    protected virtual void MapPatientFromExternalSourceToPatientFromDatabase(Patient patientFromExternalSource,
                                                                             Patient patientFromDatabase,
                                                                             ImportProcedureNotes importProcedureNotes)
    {
        SetIfSessionsMustBeRecalculated(patientFromDatabase,
                                        patientFromExternalSource);

        patientFromDatabase.InteroperabilityId = patientFromExternalSource.InteroperabilityId;
        patientFromDatabase.LastName = patientFromExternalSource.LastName;
        patientFromDatabase.FirstName = patientFromExternalSource.FirstName;
        patientFromDatabase.DateOfBirth = patientFromExternalSource.DateOfBirth;
        patientFromDatabase.Gender = patientFromExternalSource.Gender;
        patientFromDatabase.Height = patientFromExternalSource.Height;
        patientFromDatabase.Weight = patientFromExternalSource.Weight;
        patientFromDatabase.Ethnicity = patientFromExternalSource.Ethnicity;
        if (importProcedureNotes.SmokerFieldPresentInPatientRepresentation)
        {
            patientFromDatabase.SmokingStatus = patientFromExternalSource.SmokingStatus;
        }
    }

    private bool SynchronizeWithDatabase(ImportProcedureNotes importProcedureNotes)
    {
        Patient? patientFromDatabase = FindMatchingPatientInDatabase(Patient);
        SaveActionResult saveResult;

        if (patientFromDatabase is null)
        {
            // A new patient first takes its interoperability id as its code. Only if another
            // stored patient already uses that code is a random code generated against the full
            // list of existing codes.
            Patient.Code = Patient.InteroperabilityId;
            if (Set<Patient>()
               .Any(p => p.Code == Patient.Code))
            {
                IEnumerable<string> existingPatientCodes = Set<Patient>()
                   .Select(p => p.Code);
                Patient.Code = BradeRio.Utils.GenerateRandomPatientCode(existingPatientCodes);
            }

            saveResult = SaveEntityInternal(Patient, true, null);
            return saveResult.IsSuccessful;
        }

        // Id and Sessions are captured before the mapping and put back afterwards, so an
        // overriding mapping cannot change which row is saved or detach its sessions.
        int id = patientFromDatabase.Id;
        List<Session> sessions = patientFromDatabase.Sessions;

        MapPatientFromExternalSourceToPatientFromDatabase(Patient,
                                                          patientFromDatabase,
                                                          importProcedureNotes);
        patientFromDatabase.Id = id;
        patientFromDatabase.Sessions = sessions;

        saveResult = SaveEntityInternal(patientFromDatabase, true, null);
        // From here on Patient is the tracked database entity, so later reads of Patient.Id and
        // reloads refer to the stored row.
        Patient = patientFromDatabase;
        return saveResult.IsSuccessful;
    }

    /// <summary>
    /// Matches on interoperability id only and returns the first hit when several rows share it, or
    /// null when none does.
    /// </summary>
    private Patient? FindMatchingPatientInDatabase(Patient patient)
    {
        return Set<Patient>()
            .FirstOrDefault(p => p.InteroperabilityId == patient.InteroperabilityId);
    }

    /// <summary>
    /// Clearing the change tracker makes the query read current database values rather than return
    /// the already tracked instance. Single throws when no row has that id.
    /// </summary>
    public Patient ReloadPatientFromDatabase()
    {
        dbContext.ChangeTracker.Clear();
        Patient = Set<Patient>()
                 .Single(p => p.Id == Patient.Id);

        return Patient;
    }

    /// <summary>
    /// Subclasses read the patient and the notes that control mapping, id export and provider
    /// setup.
    /// </summary>
    protected abstract Task<(Patient, ImportProcedureNotes)> GetInitialPatientFromSource();

    /// <summary>
    /// Only one provider value triggers setup; any other value leaves the settings untouched.
    /// </summary>
    private static void StartSoftwareAsExternalProvider(ProtocolSpecificProvider specificProvider)
    {
        if (specificProvider is ProtocolSpecificProvider.Norav)
        {
            StartSoftwareWithLanriviaConstraints();
        }
    }

    /// <summary>
    /// Writes a fixed group of settings, marks the version as offline, copies a splash image into
    /// the interoperability app-data folder, registers allowed device serials or hides items, and
    /// finally sets the version type and saves it in the database.
    /// </summary>
    private static void StartSoftwareWithLanriviaConstraints()
    {
        SettingService.UpdateSetting(SettingKey.IsExternalHardware,
                                     false,
                                     ProtocolSpecificProvider.Norav);
        SettingService.UpdateSetting(SettingKey.Spirometry_User_Email,
                                     false,
                                     "support@device-oem.example");
        SettingService.UpdateSetting(SettingKey.AutogeneratePatientCodeEnabled,
                                     false,
                                     false);
        SettingService.UpdateSetting(SettingKey.ExportPatientUponSessionCreationEnabled,
                                     false,
                                     false);
        SettingService.UpdateSetting(SettingKey.Spirometry_User_Email,
                                     true,
                                     "support@device-oem.example");
        VersionUtility.SetOfflineVersion(true);

        string splashScreenTargetFilePath = Path.Combine(ValneviaFilePaths.ValneviaSpiroInteroperabilityMainAppDataFolder2x,
                                                         "Images",
                                                         "splashscreen.png");

        string splashScreenSourceFilePath = Path.Combine(ValneviaFilePaths.ValneviaSpiroInstallationPathDirectory,
                                                         "Content",
                                                         "Images",
                                                         "Logo",
                                                         "lanrivia-splashscreen.png");

        // The image is copied only when the target is missing and the source exists. Any exception
        // from creating the folder or copying is ignored, so the rest of the setup still runs.
        if (!File.Exists(splashScreenTargetFilePath))
        {
            if (File.Exists(splashScreenSourceFilePath))
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(splashScreenTargetFilePath)!);
                    File.Copy(splashScreenSourceFilePath,
                              splashScreenTargetFilePath);
                }
                catch (Exception e)
                {
                }
            }
        }

        var lanrivia = new AllowedSerialNumbers
                    {
                        SerialNumber = "000000",
                        Pid = 0x75
                    };

        var allowedSerialNumbers = new[]
                                   {
                                       lanrivia
                                   };

        // The allowed serial list is registered only when no configuration file exists yet; when
        // one exists, the customization service is asked to hide items instead.
        if (!File.Exists(ValneviaFilePaths.ValneviaSpiroConfigurationFilePath))
        {
            CustomizationService.Instance.AddAllowedDeviceSerialNumbers(allowedSerialNumbers);
        }
        else
        {
            CustomizationService.Instance.SetItemsToHide();
        }

        VersionUtility.SetVersion(ValneviaSpiroVersionType.Gold,
                                  saveInDb: true);
    }
}
