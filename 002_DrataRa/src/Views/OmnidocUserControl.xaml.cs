/*
 * Code-behind adding no logic beyond building its XAML-defined content.
 */
namespace DrataRa.Views
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for OmnidocUserControl.xaml
    /// </summary>
    public partial class OmnidocUserControl : DesertUserControl
    {
        public OmnidocUserControl()
        {
            // Without this call the markup is never loaded.
            this.InitializeComponent();
        }
    }
}
