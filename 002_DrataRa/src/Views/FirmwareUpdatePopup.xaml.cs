/*
 * Popup that runs a firmware update. Once it is loaded it builds the update view model from the
 * file bytes, password and file name, binds it, and starts the operation from its initial status.
 */
using System.Windows;
using AlvaRo;
using DrataRa.ViewModels.Device;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for FirmwareUpdatePopup.xaml
/// </summary>
public partial class FirmwareUpdatePopup : DesertUserControl
{
    public FirmwareUpdatePopup(byte[] updateFile, string password, string fileName = "")
    {
        InitializeComponent();
        // The view model is built and started inside Loaded, so the update begins only after the
        // visual tree exists.
        Loaded += (_, _) =>
        {
            FirmwareUpdateViewModel viewModel = new()
            {
                UpdateFile = updateFile,
                Password = password,
                FileName = fileName
            };

            DataContext = viewModel;

            viewModel.StartOperation(FwUpdateUserStatus.INITIAL_VALUE);
        };
    }

    /// <summary>
    /// Same as the main constructor, with an empty password.
    /// </summary>
    public FirmwareUpdatePopup(byte[] UpdateFile, string fileName) : this(UpdateFile, string.Empty, fileName)
    {
    }
}
