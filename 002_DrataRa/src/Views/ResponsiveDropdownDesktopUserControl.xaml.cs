/*
 * Desktop layout of the responsive dropdown. After loading its XAML it passes itself and its
 * suggestionList to the base class, whose focus, search and key handlers depend on both.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for ResponsiveDropdownDesktopUserControl.xaml
    /// </summary>
    public partial class ResponsiveDropdownDesktopUserControl : ResponsiveDropdownUserControl
    {
        public ResponsiveDropdownDesktopUserControl()
        {
            InitializeComponent();
            _control = this;
            _list = suggestionList;
        }
    }
}
