/*
 * Runs the last step of an export wizard and reports how it ended. ExecuteExport starts an
 * ExecuteExportViewModel, hooks its background worker's progress and completion events, and makes
 * that view model the DataContext, which every later handler reads back. On completion the outcome
 * comes from a fatal message, a worker error, or a save step chosen by the selected file format:
 * MoveCreatedFile copies the export database, and DownloadFile writes PDF or text content.
 * SetTitles splits a resource sentence around link tags and stores the log folder that the
 * hyperlink click opens. An OutcomePopup then shows the result and this control hides itself.
 */
using SeltaVel;
using ValneviaUtilities;
using PdfiumViewer;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels;
using Control = System.Windows.Forms.Control;
using DialogResult = System.Windows.Forms.DialogResult;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for ExecutingExportStep.xaml
    /// </summary>
    public partial class ExecutingExportStep : DesertUserControl
    {

        private const string NOTEPAD_FILENAME = "notepad.exe";
        /// <summary>
        /// Markers inside resource sentences; SetTitles uses the text between them as the hyperlink
        /// label and the text around them as plain detail text.
        /// </summary>
        private const string HYPERLINK_BEGIN_TAG = "<link>";
        private const string HYPERLINK_END_TAG = "</link>";
        /// <summary>
        /// Set only in SetTitles, at the same moment the link panel is made visible, so the details
        /// hyperlink is reachable only after a folder has been stored here.
        /// </summary>
        public string LogDirectoryPath { get; set; }

        public ExecutingExportStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks the most recently written file in the folder, or null when the folder does not
        /// exist. An empty folder also gives null, because FirstOrDefault never runs its predicate,
        /// so Max is not reached. When several files share the newest time, the first one
        /// enumerated wins.
        /// </summary>
        private string GetLogFile(string directory)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            if (!dirInfo.Exists)
                return null;
            return dirInfo.GetFiles().FirstOrDefault(x => x.LastWriteTime == dirInfo.GetFiles().Max(f => f.LastWriteTime))?.FullName;
        }

        /// <summary>
        /// Opens the newest file from LogDirectoryPath in notepad. Disposing the Process object
        /// only releases the handle and leaves notepad running.
        /// </summary>
        private void hlExportDetails_Click(object sender, RoutedEventArgs e)
        {
            using Process p = new Process();
            p.StartInfo.FileName = NOTEPAD_FILENAME;
            p.StartInfo.Arguments = this.GetLogFile(LogDirectoryPath);
            p.Start();
        }

        public void CloseWizard()
        {
            Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// DataContext here is still the wizard's ExportViewModel; ExecuteExport replaces it, so
        /// this handler only makes sense before the first export.
        /// </summary>
        private void DesertHorizontalButton_MouseLeftButtonDown()
        {
            var viewModel = DataContext as ExportViewModel;
            this.ExecuteExport(viewModel);
        }

        /// <summary>
        /// Hides the confirm/cancel buttons so the export cannot be started twice from this step.
        /// </summary>
        public void ExecuteExport(ExportViewModel ViewModel)
        {
            confirmCancelButtons.Visibility = Visibility.Collapsed;
            ExecuteExportViewModel execExportViewModel = new ExecuteExportViewModel();
            execExportViewModel.ExportingBackgroundWorker.ProgressChanged += ExportingBackgroundWorker_ProgressChanged;
            execExportViewModel.ExportingBackgroundWorker.RunWorkerCompleted += ExportingBackgroundWorker_RunWorkerCompleted;
            execExportViewModel.Export(ViewModel.Info, ViewModel.ExportingSessions);
            // The completion handler, DownloadFile, MoveCreatedFile and LogExportingError all cast
            // DataContext to ExecuteExportViewModel. This assignment must therefore be in place
            // before the worker's completed event is handled.
            DataContext = execExportViewModel;
        }

        private void ExportingBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Each progress report also resets the state line to the "creating" sentence,
            // overwriting whatever was there.
            tbExportState.Text = ExportResources.FinalStep_ResultCreatingSentence;
            SetProgressBar(e.ProgressPercentage);
        }

        /// <summary>
        /// Priority order: a non-empty FatalErrorMessage wins over a worker exception, and only a
        /// clean run reaches the save step. Both error paths keep the FAILURE default and skip the
        /// save dialog.
        /// </summary>
        private void ExportingBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var ViewModel = DataContext as ExecuteExportViewModel;
            OutcomeType outcomeType = OutcomeType.FAILURE;
            string output;

            // A fatal message is logged wrapped in a new Exception and shown to the user as it
            // stands.
            if (!string.IsNullOrEmpty(ViewModel.FatalErrorMessage))
            {
                ValneviaLogger.WriteErrorLog(new Exception($"FatalErrorMessage: {ViewModel.FatalErrorMessage}"));
                output = ViewModel.FatalErrorMessage;
            }    
            else if (e.Error != null)
            {
                ValneviaLogger.WriteErrorLog(e.Error);
                // The raw exception goes only to the log; the user sees a generic resource
                // message.
                output = ExportResources.Export_Fatal_Error_Message;
            }    
            else
            {
                (outcomeType, output) = WizardPopup.ViewModel.Info.SelectedExportFileFormat switch
                {
                    ExportFileFormats.MIRDB => MoveCreatedFile(ViewModel.WarningErrorsMessage),                
                    _ => DownloadFile(ViewModel.WarningErrorsMessage)
                };            
            }

            // Maps each outcome to its popup title; any other value gets an empty title.
            string title = outcomeType switch
            {
                OutcomeType.SUCCESS => ExportResources.Export_Completed,
                OutcomeType.FAILURE => ExportResources.Export_Failed,
                OutcomeType.ATTENTION => ExportResources.Export_CompletedWithErrors,
                OutcomeType.CANCELLED => ExportResources.Export_Cancelled,
                _ => string.Empty //cannot be the case
            };

            var outcomePopup = new OutcomePopup();
            var outcomeViewModel = new OutcomePopupViewModel(outcomeType, title, output);
            outcomePopup.DataContext = outcomeViewModel;
            // The wizard step is hidden before the popup opens, so the popup is the only visible
            // result.
            CloseWizard();
            PopupUtility.ShowNewPopup(outcomePopup, PopupType.GENERAL_POPUP);            
        }

        void SetProgressBar(int value)
        {
            pbExport.Value = value;
            // For example, 42 becomes "42%" next to a bar whose value is also 42.
            tbExport.Text = string.Format($"{value}%");
        }

        /// <summary>
        /// Asks where to save, then writes the content. A PDF stream takes priority, then text
        /// content. When neither exists, diagnostics are logged and a plain Exception is thrown
        /// into the catch below, giving FAILURE. Declining the dialog gives CANCELLED with an empty
        /// message.
        /// </summary>
        public Tuple<OutcomeType, string> DownloadFile(string warningErrorsMessage)
        {
            var retData = DialogResult.None;
            var feViewModel = this.DataContext as ExecuteExportViewModel;
            SaveFileDialog saveFileDialog = PrepareDialogWindow();
            try
            {
                retData = saveFileDialog.ShowDialog(Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle));
                // Both OK and Yes count as confirmed; any other result leads to the CANCELLED
                // return below.
                feViewModel.IsDownloaded = retData == DialogResult.OK || retData == DialogResult.Yes;

                if (feViewModel.IsDownloaded)
                {
                    var isHKDR = feViewModel.FileContent == null;
                    // The PDF is loaded into a viewer only to use its SaveAs. This branch returns
                    // SUCCESS even when warnings exist.
                    if (feViewModel.PdfStream != null)
                    {
                        using PdfDocument document = PdfDocument.Load(feViewModel.PdfStream);
                        using PdfViewer viewer = new PdfViewer
                        {
                            Document = document
                        };
                        viewer.SaveAs(saveFileDialog.FileName);
                    }
                    else if (!isHKDR)
                    {
                        File.WriteAllText(saveFileDialog.FileName, feViewModel.FileContent);
                        // Warnings turn a written text file into ATTENTION. SetTitles must run
                        // first, because the returned message is tbExportDetails.Text, the part of
                        // the sentence before the link.
                        if (!string.IsNullOrEmpty(feViewModel.WarningErrorsMessage))
                        {
                            SetTitles(
                                ExportResources.FinalStep_ResultCreatedSentence,
                                ExportResources.FinalStep_WarningsResultCreatedSentenceDetails,
                                string.Format(ValneviaFilePaths.ValneviaSpiroDebugLogFolder ?? ""));
                            // If the debug log folder is null, SetTitles receives an empty path
                            // and the link panel is not shown.
                            return Tuple.Create(OutcomeType.ATTENTION, tbExportDetails.Text);
                        }
                    }
                    else
                    {
                        LogExportingError(warningErrorsMessage);
                        throw new Exception();
                    }
                    return Tuple.Create(OutcomeType.SUCCESS, ExportResources.FinalStep_ResultCreatedSentence);
                }
                return Tuple.Create(OutcomeType.CANCELLED, string.Empty); // Download is not confirmed - which means action was cancelled
            }
 
            catch (IOException ioEx)
            {
                // For this specific HResult the user gets the "file opened" message with no
                // logging and no SetTitles call.
                if (ioEx.HResult == -2147024864)
                    return Tuple.Create(OutcomeType.FAILURE, ExportResources.ExportFileOpened);
                ValneviaLogger.WriteErrorLog(ioEx);
                // Logs the IOException wrapped in an ArgumentException holding the dialog's file
                // name, ClientGuid and filter, plus session and patient counts and the selected
                // date range; missing collections count as 0.
                ValneviaLogger.WriteErrorLog(new ArgumentException($"InputOutputException: FileName -> {saveFileDialog?.FileName}; ClientGuid -> {saveFileDialog?.ClientGuid.ToString()}; Filter -> {saveFileDialog?.Filter};", $"exporting session count: {(WizardPopup.ViewModel.ExportingSessions != null ? WizardPopup.ViewModel.ExportingSessions.Count : 0)}; exporting patient count: {(WizardPopup.ViewModel.Info.ExportingItems != null ? WizardPopup.ViewModel.Info.ExportingItems.Count : 0)}; exporting max date: {(WizardPopup.ViewModel.Info.SelectedMaxDateTime != null ? WizardPopup.ViewModel.Info.SelectedMaxDateTime.Value.ToShortDateString() : null)}; exporting min date: {(WizardPopup.ViewModel.Info.SelectedMinDateTime != null ? WizardPopup.ViewModel.Info.SelectedMinDateTime.Value.ToShortDateString() : null)}", ioEx));
                SetTitles(ExportResources.FinalStep_ErroneousResultCreatedSentence,
                     ExportResources.FinalStep_ErroneousResultCreatedSentenceDetails,
                    string.Format(ValneviaFilePaths.ValneviaSpiroErrorLogFolder ?? ""));
                return Tuple.Create(OutcomeType.FAILURE, tbExportDetails.Text);
            }
            catch (Exception ex)
            {
                // Also catches the plain Exception thrown deliberately above when there is nothing
                // to write.
                ValneviaLogger.WriteErrorLog(ex);
                SetTitles(ExportResources.FinalStep_ErroneousResultCreatedSentence,
                     ExportResources.FinalStep_ErroneousResultCreatedSentenceDetails,
                    string.Format(ValneviaFilePaths.ValneviaSpiroErrorLogFolder ?? ""));
                return Tuple.Create(OutcomeType.FAILURE, tbExportDetails.Text);
            }
        }

        /// <summary>
        /// Same dialog and outcome rules as DownloadFile, but the content is the export database
        /// file. It is copied only when GlobalValneviaDbFileContent is non-null and the file exists
        /// at ValneviaSpiroExportDatabaseFilePath; otherwise diagnostics are logged and the throw
        /// leads to FAILURE.
        /// </summary>
        public Tuple<OutcomeType, string> MoveCreatedFile(string warningErrorsMessage)
        {
            DialogResult retData = DialogResult.None;
            var feViewModel = DataContext as ExecuteExportViewModel;
            var saveFileDialog = PrepareDialogWindow();
            try
            {
                retData = saveFileDialog.ShowDialog(Control.FromHandle(Process.GetCurrentProcess().MainWindowHandle));
                feViewModel.IsDownloaded = retData == DialogResult.OK || retData == DialogResult.Yes;
                if (feViewModel.IsDownloaded)
                {
                    if (feViewModel.GlobalValneviaDbFileContent != null && File.Exists(ValneviaFilePaths.ValneviaSpiroExportDatabaseFilePath))
                    {
                        // File.Copy without the overwrite flag throws IOException when the target
                        // exists, so an existing file chosen in the dialog is deleted first.
                        if (File.Exists(saveFileDialog.FileName))
                        {
                            File.Delete(saveFileDialog.FileName);
                        }
                        File.Copy(ValneviaFilePaths.ValneviaSpiroExportDatabaseFilePath, saveFileDialog.FileName);

                        if (!string.IsNullOrEmpty(feViewModel.WarningErrorsMessage))
                        {
                            SetTitles(
                                ExportResources.FinalStep_ResultCreatedSentence,
                                ExportResources.FinalStep_WarningsResultCreatedSentenceDetails,
                                string.Format(ValneviaFilePaths.ValneviaSpiroDebugLogFolder ?? ""));
                            return Tuple.Create(OutcomeType.ATTENTION, tbExportDetails.Text);
                        }
                    }
                    else
                    {
                        LogExportingError(warningErrorsMessage);
                        throw new Exception();
                    }
                    return Tuple.Create(OutcomeType.SUCCESS, ExportResources.FinalStep_ResultCreatedSentence);
                }
                return new Tuple<OutcomeType, string>(OutcomeType.CANCELLED, string.Empty); // Download is not confirmed - which means action was cancelled
            }      
            catch (IOException ioEx)
            {
                if (ioEx.HResult == -2147024864)
                    return Tuple.Create(OutcomeType.FAILURE, ExportResources.ExportFileOpened);
                ValneviaLogger.WriteErrorLog(ioEx);
                ValneviaLogger.WriteErrorLog(new ArgumentException($"InputOutputException: FileName -> {saveFileDialog?.FileName}; ClientGuid -> {saveFileDialog?.ClientGuid.ToString()}; Filter -> {saveFileDialog?.Filter};", $"exporting session count: {(WizardPopup.ViewModel.ExportingSessions != null ? WizardPopup.ViewModel.ExportingSessions.Count : 0)}; exporting patient count: {(WizardPopup.ViewModel.Info.ExportingItems != null ? WizardPopup.ViewModel.Info.ExportingItems.Count : 0)}; exporting max date: {(WizardPopup.ViewModel.Info.SelectedMaxDateTime != null ? WizardPopup.ViewModel.Info.SelectedMaxDateTime.Value.ToShortDateString() : null)}; exporting min date: {(WizardPopup.ViewModel.Info.SelectedMinDateTime != null ? WizardPopup.ViewModel.Info.SelectedMinDateTime.Value.ToShortDateString() : null)}", ioEx));
                SetTitles(ExportResources.FinalStep_ErroneousResultCreatedSentence,
                     ExportResources.FinalStep_ErroneousResultCreatedSentenceDetails,
                    string.Format(ValneviaFilePaths.ValneviaSpiroErrorLogFolder ?? ""));
                return Tuple.Create(OutcomeType.FAILURE, tbExportDetails.Text);
            }
            catch (Exception ex)
            {
                ValneviaLogger.WriteErrorLog(ex);
                SetTitles(ExportResources.FinalStep_ErroneousResultCreatedSentence,
                     ExportResources.FinalStep_ErroneousResultCreatedSentenceDetails,
                    string.Format(ValneviaFilePaths.ValneviaSpiroErrorLogFolder ?? ""));
                return Tuple.Create(OutcomeType.FAILURE, tbExportDetails.Text);
            }
        }

        /// <summary>
        /// Example: "See &lt;link&gt;log&lt;/link&gt; for details." has start 4 and end tag at 13,
        /// so the length is 13-4+7=16 and linkText is "&lt;link&gt;log&lt;/link&gt;". The details
        /// text becomes "See ", the second part " for details.", and the label "log". The begin tag
        /// must come before the end tag, or Substring gets a negative length and throws.
        /// </summary>
        public void SetTitles(string main, string secondary = null, string uriContent = null)
        {        
            string linkText = null;
            tbExportState.Text = main;
            if (!string.IsNullOrEmpty(secondary)) {
                if (secondary.Contains(HYPERLINK_BEGIN_TAG) && secondary.Contains(HYPERLINK_END_TAG))
                {
                    int start = secondary.IndexOf(HYPERLINK_BEGIN_TAG);
                    linkText = secondary.Substring(start, secondary.IndexOf(HYPERLINK_END_TAG) - start + HYPERLINK_END_TAG.Length);
                    tbExportDetails.Text = secondary.Substring(0, secondary.IndexOf(linkText));
                    tbExportDetailsSecondPart.Text = secondary.Substring(secondary.IndexOf(linkText) + linkText.Length);
                    linkText = linkText.Remove(linkText.IndexOf(HYPERLINK_BEGIN_TAG), HYPERLINK_BEGIN_TAG.Length);
                    linkText = linkText.Remove(linkText.IndexOf(HYPERLINK_END_TAG), HYPERLINK_END_TAG.Length);
                }
                else 
                {
                    // With only one tag present, that tag is removed, the second part is cleared
                    // and linkText stays null, so the link panel is not shown.
                    if (secondary.Contains(HYPERLINK_BEGIN_TAG))
                    {
                        tbExportDetails.Text = secondary.Remove(secondary.IndexOf(HYPERLINK_BEGIN_TAG), HYPERLINK_BEGIN_TAG.Length);
                        tbExportDetailsSecondPart.Text = null;    
                    }
                    else if (secondary.Contains(HYPERLINK_END_TAG))
                    {
                        tbExportDetails.Text = secondary.Remove(secondary.IndexOf(HYPERLINK_END_TAG), HYPERLINK_END_TAG.Length);
                        tbExportDetailsSecondPart.Text = null;
                    }
                    else
                    {
                        // A sentence with no tags shows no detail text at all; the second part
                        // keeps its previous value.
                        tbExportDetails.Text = string.Empty;
                    }
                }

                // The panel is only ever made visible here, and only when both a label and a
                // folder exist.
                if (!string.IsNullOrEmpty(linkText) && !string.IsNullOrEmpty(uriContent))
                {
                    LogDirectoryPath = uriContent;
                    spExportDetails.Visibility = Visibility.Visible;
                }    
            }    
        }

        private SaveFileDialog PrepareDialogWindow()
        {
            var saveFileDialog = new SaveFileDialog();         
            saveFileDialog.AddExtension = true;
            // Default name is the local time joined by underscores without zero padding, so the
            // fifth month appears as "5", not "05".
            saveFileDialog.FileName = string.Format($"{DateTime.Now.Year}_{DateTime.Now.Month}_{DateTime.Now.Day}_{DateTime.Now.Hour}_{DateTime.Now.Minute}_{DateTime.Now.Second}_{DateTime.Now.Millisecond}");
            saveFileDialog.DefaultExt = WizardPopup.ViewModel.Info.SelectedFileExtension;
            saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            saveFileDialog.Title = ExportResources.FinalStep_SaveDialogTitle;
            saveFileDialog.CreatePrompt = false;
            // Existence checks are off so the user can type a new file name or folder; only name
            // validity is enforced.
            saveFileDialog.CheckFileExists = false;
            saveFileDialog.CheckPathExists = false;
            saveFileDialog.ShowHelp = false;
            saveFileDialog.SupportMultiDottedExtensions = false;
            saveFileDialog.ValidateNames = true;
            saveFileDialog.Filter = WizardPopup.ViewModel.Info.SelectedFileFilter;
            saveFileDialog.AutoUpgradeEnabled = true;
            return saveFileDialog;
        }

        private void LogExportingError(string warningErrorsMessage)
        {
            // A compact, unpadded timestamp used to bracket this group of debug lines, so they can
            // be found together in the log.
            var exportDate = string.Format($"{DateTime.Now.Year}{DateTime.Now.Month}{DateTime.Now.Day}{DateTime.Now.Hour}{DateTime.Now.Minute}{DateTime.Now.Second}");
            var feViewModel = this.DataContext as ExecuteExportViewModel;

            ValneviaLogger.WriteDebugLog(exportDate + ": start no data export info");
            // The same selection details as the IOException log, written as separate debug lines
            // together with all three warning and error messages.
            ValneviaLogger.WriteDebugLog($"exporting session count: {(WizardPopup.ViewModel.ExportingSessions != null ? WizardPopup.ViewModel.ExportingSessions.Count : 0)}");
            ValneviaLogger.WriteDebugLog($"exporting patient count: {(WizardPopup.ViewModel.Info.ExportingItems != null ? WizardPopup.ViewModel.Info.ExportingItems.Count : 0)}");
            ValneviaLogger.WriteDebugLog("exporting max date: " + (WizardPopup.ViewModel.Info.SelectedMaxDateTime != null ? WizardPopup.ViewModel.Info.SelectedMaxDateTime.Value.ToShortDateString() : null));
            ValneviaLogger.WriteDebugLog("exporting min date: " + (WizardPopup.ViewModel.Info.SelectedMinDateTime != null ? WizardPopup.ViewModel.Info.SelectedMinDateTime.Value.ToShortDateString() : null));
            ValneviaLogger.WriteDebugLog("warning error message: " + warningErrorsMessage);
            ValneviaLogger.WriteDebugLog("view model warning error message: " + feViewModel.WarningErrorsMessage);
            ValneviaLogger.WriteDebugLog("view model fatal error message: "  + feViewModel.FatalErrorMessage);
            ValneviaLogger.WriteDebugLog(exportDate + ": end no data export info");
        }
    }
}
