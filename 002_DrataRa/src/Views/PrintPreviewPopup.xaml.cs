/*
 * Shows a printable PDF in a window owned by and sized to the main window, with print, save, zoom
 * and DICOM export. While loaded it opens a general popup and listens for print-stream and key
 * events: a stream is opened in pdfViewer, and a null stream or Escape closes the window. DICOM
 * export chains external tools through Exited handlers: the click saves a temporary PDF and starts
 * a PDF-to-JPG conversion, its handler starts the JPG-to-DICOM tool, and that tool's handler
 * deletes the temporary folder and reports success. A wait cursor covers the chain.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ValneviaUtilities;
using DrataRa.Enums;
using DrataRa.Services;
using DrataRa.ViewModels.Prints;
using FileDialog = System.Windows.Forms.FileDialog;
using CommonDialog = System.Windows.Forms.CommonDialog;
using CommonDialogResult = System.Windows.Forms.DialogResult;
namespace DrataRa.Views
{
    public partial class PrintPreviewPopup : Window, IApplicationEventResponder<DesertEvent>
    {
        /// <summary>
        /// Both tool executables are resolved under a Dicom folder beside the application's base
        /// directory.
        /// </summary>
        private const string DicomDirectoryName = "Dicom";
        private const string DicomGdcmimgExe = "gdcmimg.exe";
        private const string DicomConvertExt = "convert.exe";
        private const string DicomFileExtension = "Dicom files (.dcm)|*.dcm";
        /// <summary>
        /// Search pattern used to collect the converted JPG files from the temporary DICOM folder.
        /// </summary>
        private const string JpgExtension = "*.jpg";
        /// <summary>
        /// Chosen .dcm target, set by the export click and read later by the JPG-to-DICOM step on
        /// the process exit thread.
        /// </summary>
        private string _dcmFileNameWithPath;
        /// <summary>
        /// Each export step's Process is kept in a field so the Closed handler can dispose it if
        /// the window closes during an export.
        /// </summary>
        private Process _processPdfToJpg;
        private Process _processJpgToDicom;

        /// <summary>
        /// PrintPreviewPopup popup c-tor.
        /// </summary>
        public PrintPreviewPopup()
        {
            InitializeComponent();

            Owner = MainWindow.Instance;

            Width = Owner.ActualWidth;
            Height = Owner.ActualHeight;
            // Subscriptions start on Loaded and end on Unloaded, so events only reach the window
            // while it is in the visual tree; the signature check runs only when the DataContext
            // is a SessionPrintPreviewViewModel.
            Loaded += async (a, b) =>
            {
                PopupUtility.ShowNewPopup(null, PopupType.GENERAL_POPUP);
                AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PRINT_STREAM_CREATED, this);
                AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.KEY_PRESSED, this);
                if (DataContext is SessionPrintPreviewViewModel vm)
                {
                    await vm.CheckForSignaturesAsync();
                }
            };
            Unloaded += (a, b) =>
            {
                PopupUtility.ClosePopup(false);
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.PRINT_STREAM_CREATED, this);
                AppEventsNotificationCenter<DesertEvent>.UnsubscribeToEvent(DesertEvent.KEY_PRESSED, this);

            };
            // Closing disposes the view model if it is disposable, any export processes still
            // referenced, and the viewer's document.
            Closed += (a, b) =>
            {
                (DataContext as IDisposable)?.Dispose();
                _processPdfToJpg?.Dispose();
                _processJpgToDicom?.Dispose();
                pdfViewer.DeleteDocument();
            };
        }
        /// <inheritdoc />
        public void OnEventChanged(DesertEvent appEvent, object parameter)
        {
            switch (appEvent)
            {
                case DesertEvent.PRINT_STREAM_CREATED:
                    // A null stream is treated as nothing to show and closes the window instead of
                    // opening a document.
                    if (parameter is null)
                    {
                        CloseWindow();
                        return;
                    }
                    PdfStreamCreated((Stream)parameter);
                    break;
                case DesertEvent.KEY_PRESSED:
                    if (parameter is KeyEventArgs keyEvent && keyEvent.Key == Key.Escape)
                    {
                        CloseWindow();
                    }
                    break;
            }
        }

        private void PdfStreamCreated(Stream stream)
        {
            pdfViewer.OpenPDF(stream);
        }
        private void Print_Click(object obj, MouseButtonEventArgs args)
        {
            pdfViewer.PerformPrint();
        }

        private void Save_Click(object obj, MouseButtonEventArgs args)
        {
            pdfViewer.PerformSave();
        }

        private void DicomExport_Click(object obj, MouseButtonEventArgs args)
        {
            using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                saveFileDialog.DefaultExt = ".dcm";
                saveFileDialog.Filter = DicomFileExtension;
                saveFileDialog.RestoreDirectory = true;
                saveFileDialog.FileName = $"Document.dcm";
                var dialog = saveFileDialog.ShowDialog();
                if (dialog != CommonDialogResult.OK)
                {
                    return;
                }

                _dcmFileNameWithPath = saveFileDialog.FileName;

                // Create PDF
                if (!pdfViewer.PerformSaveAs(ValneviaFilePaths.DicomTemporaryPdfPath))
                {
                    // A failed save of the temporary PDF ends the export without a message, before
                    // the wait cursor is set.
                    return;
                }

                // Create JPG
                SetLoadingMousePointer(true);
                try
                {
                    // The process is only started here; the export continues in
                    // ProcessPdfToJpg_Exited, which is raised only because EnableRaisingEvents is
                    // set.
                    _processPdfToJpg = new Process();
                    _processPdfToJpg.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DicomDirectoryName, DicomConvertExt);
                    // Renders the temporary PDF at density 600 on a white background with alpha
                    // removed, writing to the temporary JPG path; both paths are quoted so spaces
                    // in them survive.
                    _processPdfToJpg.StartInfo.Arguments = "-density 600 -background white -alpha remove -alpha off \"" + ValneviaFilePaths.DicomTemporaryPdfPath + "\" \"" + ValneviaFilePaths.DicomTemporaryJpgPath + "\"";
                    _processPdfToJpg.EnableRaisingEvents = true;
                    _processPdfToJpg.StartInfo.CreateNoWindow = true;
                    _processPdfToJpg.StartInfo.UseShellExecute = false;
                    _processPdfToJpg.Exited += ProcessPdfToJpg_Exited;
                    _processPdfToJpg.Start();
                }
                catch (Exception ex)
                {
                    // A start failure, such as a missing executable, resets the cursor and shows
                    // the exception message under the main window's title.
                    SetLoadingMousePointer(false);
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        return System.Windows.Forms.MessageBox.Show(ex.Message, Application.Current.MainWindow?.Title);
                    });
                }
            }
        }

        private void ProcessPdfToJpg_Exited(object sender, EventArgs e)
        {
            // The exit code is read before disposing, and only code 0 lets the DICOM step run; any
            // other code becomes an exception handled by the shared error path below.
            var exitCode = ((Process)sender).ExitCode;
            _processPdfToJpg?.Dispose();

            try
            {
                if (exitCode != 0)
                {
                    throw new InvalidOperationException($"{DicomConvertExt} exited with code {exitCode}.");
                }
                // GDCMIMG doesn't accept directory reference and it's required to pass all the .jpg file paths.
                var filePaths = Directory.GetFiles(ValneviaFilePaths.DicomTemporaryFolderPath, JpgExtension).AsEnumerable().OrderBy(i => i.Length).ThenBy(i => i);
                var filePathsString = string.Empty;
                foreach (var filePath in filePaths)
                {
                    // Each file becomes its own quoted -i option, and the chosen .dcm path is
                    // appended last as the -o option.
                    filePathsString = filePathsString + " -i \"" + filePath + "\"";
                }
                filePathsString = filePathsString + " -o \"" + _dcmFileNameWithPath + "\"";
                _processJpgToDicom = new Process();
                _processJpgToDicom.StartInfo.FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DicomDirectoryName, DicomGdcmimgExe);
                _processJpgToDicom.StartInfo.Arguments = filePathsString;
                _processJpgToDicom.EnableRaisingEvents = true;
                _processJpgToDicom.StartInfo.CreateNoWindow = true;
                _processJpgToDicom.StartInfo.UseShellExecute = false;
                _processJpgToDicom.Exited += ProcessJpgToDicom_Exited;
                _processJpgToDicom.Start();
                // WaitForExit blocks this Exited handler's thread until the DICOM tool ends; the
                // completion work still happens in ProcessJpgToDicom_Exited.
                _processJpgToDicom.WaitForExit();
            }
            catch (Exception ex)
            {
                // This handler runs off the UI thread, which is why the cursor reset and the
                // message box go through the dispatcher.
                SetLoadingMousePointer(false);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return System.Windows.Forms.MessageBox.Show(ex.Message, Application.Current.MainWindow?.Title);
                });
            }
        }

        private void ProcessJpgToDicom_Exited(object sender, EventArgs e)
        {
            var exitCode = ((Process)sender).ExitCode;
            _processJpgToDicom?.Dispose();
            try
            {
                if (exitCode != 0)
                {
                    throw new InvalidOperationException($"{DicomGdcmimgExe} exited with code {exitCode}.");
                }
                // The temporary folder and all files in it are removed recursively only after a
                // zero exit code, before the cursor is reset and success is reported.
                Directory.Delete(ValneviaFilePaths.DicomTemporaryFolderPath, true);
                SetLoadingMousePointer(false);
                System.Windows.Forms.MessageBox.Show(Properties.AppResources4.FileCreatedCorrectly, Application.Current.MainWindow?.Title);
            }
            catch (Exception ex)
            {
                SetLoadingMousePointer(false);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    return System.Windows.Forms.MessageBox.Show(ex.Message, Application.Current.MainWindow?.Title);
                });
            }
        }

        private void ZoomIn_Click(object obj, MouseButtonEventArgs args)
        {
            pdfViewer.PerformZoomIn();
        }

        private void ZoomOut_Click(object obj, MouseButtonEventArgs args)
        {
            pdfViewer.PerformZoomOut();
        }

        private void CloseMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CloseWindow();
        }

        private void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Cursor changes are marshalled with Dispatcher.Invoke because this is called from process
        /// Exited handlers as well as from the UI thread; setting OverrideCursor to null restores
        /// each element's own cursor.
        /// </summary>
        private void SetLoadingMousePointer(bool loading)
        {
            if (loading)
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    var c = Cursors.Wait;
                    Mouse.OverrideCursor = c;
                    return c;
                });
            }
            else
            {
                Application.Current.Dispatcher.Invoke(delegate
                {
                    Mouse.OverrideCursor = null;
                    return (Cursor)null;
                });
            }
        }
    }
}
