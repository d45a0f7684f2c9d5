/*
 * Contract for open and save file dialogs, each returning a FileDialogResult. Both have overloads
 * that add arguments step by step: initial directory, then filter, then title. Open can also allow
 * selecting several files, and save can also propose a file name.
 */
using DrataRa.Model.Services;

namespace DrataRa.Interfaces.Services
{
    public interface IFileDialogService
    {
        FileDialogResult OpenFile();

        FileDialogResult OpenFile(string initialDirectory);

        FileDialogResult OpenFile(string initialDirectory, FileDialogFilter fileNameFilter);

        /// <summary>
        /// multiSelect defaults to false, so a single file is picked unless asked otherwise.
        /// </summary>
        FileDialogResult OpenFile(string initialDirectory,
                                  FileDialogFilter fileNameFilter,
                                  string dialogTitle,
                                  bool multiSelect = false);

        FileDialogResult SaveFile();

        FileDialogResult SaveFile(string initialDirectory);

        FileDialogResult SaveFile(string initialDirectory,
                                  FileDialogFilter fileNameFilter);

        FileDialogResult SaveFile(string initialDirectory,
                                  FileDialogFilter fileNameFilter,
                                  string dialogTitle);

        /// <summary>
        /// fileName gives the name proposed in the save dialog.
        /// </summary>
        FileDialogResult SaveFile(string initialDirectory,
                                  FileDialogFilter fileNameFilter,
                                  string dialogTitle,
                                  string fileName);
    }
}
