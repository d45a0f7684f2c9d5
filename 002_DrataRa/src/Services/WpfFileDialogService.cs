/*
 * Wraps the Win32 open and save dialogs behind IFileDialogService. The shorter overloads pass null
 * for each missing argument until they reach the full overload. That overload builds the dialog
 * and falls back to a resource title. It applies only the options that are not null, shows the
 * dialog modally, and returns the chosen path split into parts, or null when the user cancels.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using DrataRa.Interfaces.Services;
using DrataRa.Model.Services;
using DrataRa.Properties;

namespace DrataRa.Services
{
    public class WpfFileDialogService : IFileDialogService
    {
        public FileDialogResult OpenFile()
        {
            return OpenFile(null);
        }

        public FileDialogResult OpenFile(string initialDirectory)
        {
            return OpenFile(initialDirectory, null);
        }

        public FileDialogResult OpenFile(string initialDirectory, FileDialogFilter fileNameFilter)
        {
            return OpenFile(initialDirectory, fileNameFilter, null);
        }

        public FileDialogResult OpenFile(string initialDirectory, FileDialogFilter fileNameFilter, string dialogTitle, bool multiSelect = false)
        {
            var dialog = new OpenFileDialog
            {
                Title = dialogTitle ?? AppResources.Open,
                Multiselect = multiSelect
            };

            // Path.Exists is false for null and for missing paths, so the dialog keeps its default
            // folder. Only OpenFile checks this, and SaveFile passes its directory through
            // unchanged.
            if (!Path.Exists(initialDirectory))
            {
                initialDirectory = null;
            }

            SetFileDialogProperties(dialog, initialDirectory, ConvertToString(fileNameFilter), fileName: null);

            return GetDialogResult(dialog);
        }

        public FileDialogResult SaveFile()
        {
            return SaveFile(null);
        }

        public FileDialogResult SaveFile(string initialDirectory)
        {
            return SaveFile(initialDirectory, null);
        }

        public FileDialogResult SaveFile(string initialDirectory, FileDialogFilter fileNameFilter)
        {
            return SaveFile(initialDirectory, fileNameFilter, null);
        }

        public FileDialogResult SaveFile(string initialDirectory, FileDialogFilter fileNameFilter, string dialogTitle)
        {
            return SaveFile(initialDirectory, fileNameFilter, dialogTitle, null);
        }

        public FileDialogResult SaveFile(string initialDirectory, FileDialogFilter fileNameFilter, string dialogTitle, string fileName)
        {
            var dialog = new SaveFileDialog
            {
                Title = dialogTitle ?? AppResources.SaveCaps
            };

            SetFileDialogProperties(dialog, initialDirectory, ConvertToString(fileNameFilter), fileName);

            return GetDialogResult(dialog);
        }

        /// <summary>
        /// Extensions are given without a dot. Example: "Text" with ["txt", "csv"] gives "Text |
        /// *.txt; *.csv".
        /// </summary>
        private string ConvertToString(FileDialogFilter filter)
        {
            if (filter == null)
            {
                return null;
            }

            var clarifiedExtensions = filter.FileExtensions.Select(f => "*." + f);
            return $"{filter.Description} | {string.Join("; ", clarifiedExtensions)}";
        }

        /// <summary>
        /// A null argument leaves the dialog's own default for that property.
        /// </summary>
        private FileDialog SetFileDialogProperties(FileDialog dialog, string initialDirectory, string fileNameFilter, string fileName)
        {
            if (initialDirectory != null)
            {
                dialog.InitialDirectory = initialDirectory;
            }

            if (fileNameFilter != null)
            {
                dialog.Filter = fileNameFilter;
            }

            if (fileName != null)
            {
                dialog.FileName = fileName;
            }

            return dialog;
        }

        private FileDialogResult GetDialogResult(FileDialog dialog)
        {
            // ShowDialog returns a bool?. Only true counts as success, while false and null both
            // produce a null result.
            var result = dialog.ShowDialog();

            if (result.HasValue && result.Value)
            {
                var path = dialog.FileName;
                var extension = Path.GetExtension(path);
                var fileName = Path.GetFileName(path);
                // The path is cut at the last occurrence of the bare file name, so the directory
                // keeps its trailing separator. With multi-select, only FileName, the first
                // selection, is used here.
                var directory = path.Remove(path.LastIndexOf(dialog.SafeFileName));

                return new FileDialogResult(path, directory, fileName, extension);
            }

            return null;
        }
    }
}
