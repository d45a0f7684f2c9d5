/*
 * Popup whose view model receives the key from ChangeSelection: the compacted lowercase device
 * name followed by a "?codProt=" query.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.ViewModels;
using DrataRa.ViewModels.Device;
using BradeRio;
using MidaVik;

namespace DrataRa.Views
{
    /// <summary>
    /// Logica di interazione per DownloadDeviceManual.xaml
    /// </summary>
    public partial class DownloadDeviceManual : DesertUserControl
    {
      
        public DownloadDeviceManual(string deviceName)
        {
            InitializeComponent();
            DataContext =  new DownloadManualViewModel(deviceName);
        }

    }
}
