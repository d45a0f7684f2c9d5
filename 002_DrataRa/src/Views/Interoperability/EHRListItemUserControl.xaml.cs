/*
 * Raises OnItemSelected with the Id of the bound EHRListItemViewModel whenever the item's outer
 * border gets a mouse-up.
 */
using DrataRa.ViewModels.Interoperability;
using System.Windows.Input;

namespace DrataRa.Views.Interoperability;

/// <summary>
/// Interaction logic for EHRListItemUserControl.xaml
/// </summary>
public partial class EHRListItemUserControl : DesertUserControl
{
    public event Action<int>? OnItemSelected;
    public EHRListItemUserControl()
    {
        InitializeComponent();
    }

    private void ExternalBorder_MouseUp(object sender, MouseButtonEventArgs e)
    {
        // The DataContext must be an EHRListItemViewModel, or reading Id throws.
        EHRListItemViewModel ehrListItemViewModel = (DataContext as EHRListItemViewModel)!;
        int id = ehrListItemViewModel!.Id;
        // Does nothing when no handler is subscribed.
        OnItemSelected?.Invoke(id);
    }
}
