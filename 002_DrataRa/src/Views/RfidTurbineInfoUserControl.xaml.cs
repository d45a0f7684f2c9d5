/*
 * Wires the RFID turbine info view to a new RfidTurbineInfoViewModel as its data context once the
 * XAML components are initialized.
 */
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Logica di interazione per RfidTurbineInfoUserControl.xaml
    /// </summary>
    public partial class RfidTurbineInfoUserControl : DesertUserControl
    {
        public RfidTurbineInfoUserControl()
        {
            InitializeComponent();
            DataContext = new RfidTurbineInfoViewModel();
        }
    }
}
