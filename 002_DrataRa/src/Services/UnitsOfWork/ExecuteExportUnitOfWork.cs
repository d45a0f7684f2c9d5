/*
 * Turns a list of sessions into export output: a text string for ATS, CSV, GDT or HL7 through
 * exporter objects, or a PDF stream through the export view model. Progress and failures reach
 * callers through the Progress and ExportingEnd events instead of exceptions. A failing export
 * raises ExportingEnd and returns null, or the type's default value. The CSV path changes the
 * caller's list: it removes trials and sessions that fall outside the selected options.
 */
using System.IO;
using System.Collections.ObjectModel;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Models.EventArgs;
using DrataRa.Services.PDF;
using DrataRa.ViewModels;
using SyviVia;
using SyviVia.Enums;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using ZalvaZa.Services;
using ZalvaZa.Services.GDT;

namespace DrataRa.Services.UnitsOfWork
{
    public class ExecuteExportUnitOfWork : BaseDesertUnitOfWork, ITextFileExportUnitOfWork
    {
        #region Public events

        public event EventHandler<ExportEventArgs> Progress;
        public event EventHandler<ExportProcessEndEventArgs> ExportingEnd;

        #endregion

        #region Public properties
        /// <summary>
        /// The rounding uses Math.Round's default to-even mode, so 42.5 is reported as 42 and 42.6
        /// as 43.
        /// </summary>
        public Action<double> ReportProgress { get; private set; }

        #endregion

        #region Private members
        /// <summary>
        /// Set only in OnExportingSuccess. GetContent sends it along with the exporter's error
        /// list, so it holds whatever the last success stored, or its default.
        /// </summary>
        private ExecutionPhases _exportingExecutionPhases;

        #endregion

        #region Constructor
        public ExecuteExportUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
        {
            ReportProgress = (double value) => OnProgress(new ExportEventArgs((int)Math.Round(value)));
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Any format without a case, including ones a caller may pass by mistake, throws
        /// NotImplementedException rather than raising ExportingEnd.
        /// </summary>
        public string Export(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            string exportContent;

            switch (exportInfo.SelectedExportFileFormat)
            {
                case ExportFileFormats.ATS:
                    exportContent = this.GetAtsFileContent(sessions);
                    break;
                case ExportFileFormats.CSV:
                    exportContent = this.GetCsvFileContent(exportInfo, sessions);
                    break;
                case ExportFileFormats.GDT:
                    exportContent = this.GetGdtFileContent(sessions);
                    break;
                case ExportFileFormats.HL7:
                    exportContent = this.GetHl7FileContent(sessions);
                    break;
                default:
                    throw new NotImplementedException();
            }

            return exportContent;
        }

        public Stream GetPdfStream(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            try
            {
                // An unchecked section yields an empty list, whatever its parameters are marked as
                // selected.
                List<ParameterCode> fvcPropertiesName = this.GetSelectedParameters(exportInfo.IsFvcChecked, exportInfo.FvcParameterList);
                List<ParameterCode> svcPropertiesName = this.GetSelectedParameters(exportInfo.IsSvcChecked, exportInfo.SvcParameterList);
                List<ParameterCode> mvvPropertiesName = this.GetSelectedParameters(exportInfo.IsMvvChecked, exportInfo.MvvParameterList);

                #region export PDF

                ExportPdfDTO exportPdfDTO = new(
                    sessions,
                    exportInfo.IsFvcChecked,
                    exportInfo.IsSvcChecked,
                    exportInfo.IsMvvChecked,
                    exportInfo.IsOxiExporting,
                    fvcPropertiesName,
                    svcPropertiesName,
                    mvvPropertiesName,
                    exportInfo.ExportPdfFvcPrintTypeSelected.EnumElement

                   );

                // Passing ReportProgress lets PDF generation raise Progress with rounded integer
                // values.
                return exportInfo.GetPdfStreamFromMultiSessions(exportPdfDTO, ReportProgress);
                #endregion
            }
            catch (Exception e)
            {
                // Callers must handle a null stream; the exception is reported only through
                // ExportingEnd.
                this.OnExportingFailOver(new ExportProcessEndEventArgs(e));
                return null;
            }
        }
        #endregion

        #region Private methods
        private string GetGdtFileContent(List<Session> sessions)
            => this.GetContent(new GdtExporter(), sessions);

        private string GetAtsFileContent(List<Session> sessions)
            => this.GetContent(new ATSExporter(), sessions);

        private string GetHl7FileContent(List<Session> sessions)
            => this.GetContent(new HL7Exporter(), sessions);

        /// <summary>
        /// Oximetry parameters are appended in full, after the checked sections' selected codes,
        /// whenever oximetry is exported. The session list is filtered before export, so the
        /// exporter only sees matching trials.
        /// </summary>
        private string GetCsvFileContent(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            List<ParameterCode> selectedParameters = GetParameters(exportInfo);

            if (exportInfo.IsOxiExporting)
            {
                selectedParameters.AddRange(ParameterType.TestOxi.GetAllParameters());
            }

            this.FilterSessionByOptions(exportInfo, sessions);

            return this.GetContent(new CsvExporter(selectedParameters), sessions);
        }
        
        /// <summary>
        /// For each session, collects the trials of unchecked types and then removes them from its
        /// Trials collection, outside the loop that reads them. Trials marked Deleted are never
        /// collected here. A session that still holds only deleted trials therefore has a nonzero
        /// count and is kept.
        /// </summary>
        private void FilterSessionByOptions(ExportInfoViewModel exportInfo, List<Session> sessions)
        {
            foreach (Session item in sessions)
            {
                List<Trial> trialToRemove = new();

                // Each trial matches at most one type, so it is added to trialToRemove at most
                // once.
                List<Trial> itemTrials = item.Trials.ToList().Where(t => !t.Deleted).ToList();
                foreach (Trial trial in itemTrials)
                {
                    if (trial.TrialType == TrialTypeCode.FVC && !exportInfo.IsFvcChecked)
                    {
                        trialToRemove.Add(trial);
                    }

                    if (trial.TrialType == TrialTypeCode.VC && !exportInfo.IsSvcChecked)
                    {
                        trialToRemove.Add(trial);
                    }

                    if (trial.TrialType == TrialTypeCode.MVV && !exportInfo.IsMvvChecked)
                    {
                        trialToRemove.Add(trial);
                    }

                    if (trial.TrialType == TrialTypeCode.Oximetry && !exportInfo.IsOxiExporting)
                    {
                        trialToRemove.Add(trial);
                    }
                }

                foreach (Trial trialValue in trialToRemove)
                {
                    item.Trials.Remove(trialValue);
                }
            }

            //Remove session with no trial
            foreach (Session session in sessions.ToList().Where(s => s.Trials.Count == 0))
            {
                // The loop walks a ToList copy, so removing from sessions here does not break
                // enumeration.
                sessions.Remove(session);
            }
        }

        #region Content creation methods

        /// <summary>
        /// Progress from the exporter is rounded the same way as ReportProgress. The header setting
        /// is read on every call. A non-empty Errors list raises ExportingEnd, but the content
        /// produced is still returned. An exception returns default, which is null for string.
        /// </summary>
        private T GetContent<T>(MellaLorer<T> mellaLorer, List<Session> sessions)
        {
            T exportedContent = default;
            try
            {
                // Each shown caller passes a newly created exporter, so the subscription is made
                // once per export.
                mellaLorer.SubscribeToProgressChanged((progressValue) => this.OnProgress(new ExportEventArgs((int)Math.Round(progressValue))));
                bool getHeaderFromSession = SettingService.GetBoolean(SettingKey.GetHeaderInformationFromSessionExport);
                exportedContent = mellaLorer.ExportSessions(sessions, getHeaderFromSession);
                if (mellaLorer.Errors != null &&  mellaLorer.Errors.Any())
                {
                    this.OnExportingFailOver(new ExportProcessEndEventArgs(mellaLorer.Errors, _exportingExecutionPhases));
                }
            }
            catch (Exception ex)
            {
                this.OnExportingFailOver(new ExportProcessEndEventArgs(ex));
            }

            return exportedContent;
        }

        #endregion

        #region Getters
        /// <summary>
        /// Codes are appended in FVC, SVC, MVV order and duplicates are kept. For example, checked
        /// FVC with two selected codes plus unchecked SVC gives a list of two.
        /// </summary>
        private static List<ParameterCode> GetParameters(ExportInfoViewModel exportInfo)
        {
            List<ParameterCode> parameters = new();

            if (exportInfo.IsFvcChecked)
            {
                parameters.AddRange(exportInfo.FvcParameterList.Where(p => p.IsSelected).Select((p) => p.Code));
            }

            if (exportInfo.IsSvcChecked)
            {
                parameters.AddRange(exportInfo.SvcParameterList.Where(p => p.IsSelected).Select((p) => p.Code));
            }

            if (exportInfo.IsMvvChecked)
            {
                parameters.AddRange(exportInfo.MvvParameterList.Where(p => p.IsSelected).Select((p) => p.Code));
            }

            return parameters;
        }
        /// <summary>
        /// Unlike GetParameters, this keeps each section in its own list for the PDF data object.
        /// </summary>
        private List<ParameterCode> GetSelectedParameters(bool isChecked, ObservableCollection<ExportParameter> parameterList)
            => !isChecked ? new() : parameterList.Where(p => p.IsSelected).Select((p) => p.Code).ToList();
        #endregion

        #region Event methods

        public virtual void OnProgress(ExportEventArgs e)
        {
            Progress?.Invoke(this, e);
        }

        public void OnExportingFailOver(ExportProcessEndEventArgs e)
        {
            ExportingEnd?.Invoke(this, e);
        }

        /// <summary>
        /// The event is raised before the phases are stored, so handlers of this event still see
        /// the earlier value.
        /// </summary>
        protected virtual void OnExportingSuccess(object o, ExportProcessEndEventArgs e)
        {
            ExportingEnd?.Invoke(this, e);
            this._exportingExecutionPhases = e.ExportingPhases;
        }
        #endregion

        #endregion
    }
}
