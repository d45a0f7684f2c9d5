/*
 * Opens an image file picker through an IFileDialogService and can enforce a maximum file size.
 * The shorter overloads fill in the missing arguments with null and pass them on to the full one.
 * After each pick that is too large the dialog shows an error and opens again, until the user
 * picks an acceptable file or cancels.
 */
using ValneviaUtilities;
using DrataRa.Interfaces.Services;
using DrataRa.Model.Services;
using DrataRa.Properties;
using DrataRa.Views;

namespace DrataRa.Helpers
{
    /// <summary>
    /// For more information on common file dialogs, refer to
    /// https://learn.microsoft.com/en-us/dotnet/desktop/wpf/app-development/wpf-common-dialog-boxes
    /// </summary>
    static class FileDialogUtility
    {
        internal static bool OpenImageFile(out FileDialogResult result, IFileDialogService service)
        {
            return OpenImageFile(out result, service, default);
        }

        internal static bool OpenImageFile(out FileDialogResult result, IFileDialogService service, float? maxSizeInMegabytes)
        {
            return OpenImageFile(out result, service, maxSizeInMegabytes, null);
        }

        internal static bool OpenImageFile(out FileDialogResult result, IFileDialogService service, float? maxSizeInMegabytes, string imagePath)
        {
            return OpenImageFile(out result, service, maxSizeInMegabytes, imagePath, null);
        }

        internal static bool OpenImageFile(out FileDialogResult result, IFileDialogService service, float? maxSizeInMegabytes, string imagePath, string dialogTitle)
        {
            // A null path starts the dialog in the shared images folder.
            imagePath ??= ValneviaFilePaths.ImagesFolderPath;

            var dialogFilter = new FileDialogFilter(AppResources.Images, "png", "jpg", "bmp");

            while (true)
            {
                result = service.OpenFile(imagePath, dialogFilter, dialogTitle, false);

                // A null result from the service means the user cancelled; result is then null and
                // the method returns false.
                if (result is null) { return false; }

                if (maxSizeInMegabytes.HasValue)
                {
                    // Loads the whole file content to measure it; for example, 3,145,728 bytes is
                    // 3.0 MB, which a limit of 2 rejects.
                    float selectedFileSizeInMegabytes = result.GetFileContent().Length / 1024f / 1024f;

                    if (selectedFileSizeInMegabytes > maxSizeInMegabytes)
                    {
                        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources.SelectedFileTooLarge, null);
                        continue;
                    }
                }
                break;
            }

            return true;
        }
    }
}
