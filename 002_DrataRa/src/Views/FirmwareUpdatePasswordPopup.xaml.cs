/*
 * Popup whose DataContext is the firmware password view model resolved from the dependency
 * injector.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.ViewModels.Device;
using DrataRa.ViewModels;
using BradeRio;
using DrataRa.Services;
using DrataRa.Enums;

namespace DrataRa.Views
{
    /// <summary>
    /// Logica di interazione per FirmwareUpdatePasswordPopup.xaml
    /// </summary>
    public partial class FirmwareUpdatePasswordPopup : DesertUserControl
    {

        public FirmwareUpdatePasswordPopup()
        {
            InitializeComponent();

            DataContext = DrataRaDependencyInjector.Instance.Resolve<FirmwarePasswordUpdateViewModel>();
        }
    }
}
