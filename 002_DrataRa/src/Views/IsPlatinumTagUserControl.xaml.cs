/*
 * Code-behind for a tag that pairs a crown icon with a patient-file caption; hovering the icon
 * shows the premium-account tip.
 */
using System.Windows;

namespace DrataRa.Views;
/// <summary>
/// Interaction logic for IsPlatinumTagUserControl.xaml
/// </summary>
public partial class IsPlatinumTagUserControl : DesertUserControl
{
    #region Constructors
    public IsPlatinumTagUserControl()
    {
        this.InitializeComponent();
    }
    #endregion // Constructors
}
