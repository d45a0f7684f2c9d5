/*
 * Screen for picking which kind of database to import. It resolves its view model from the
 * dependency injector and builds one item control per import file. A click on an item marks the
 * matching file as selected and stores it in the view model. Mouse-downs on the button border are
 * forwarded to the scroll viewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DrataRa.ViewModels;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for ImportDatabaseChoiceUserControl.xaml
/// </summary>
public partial class ImportDatabaseChoiceUserControl : DesertUserControl
{
    private ImportDatabaseChoiceViewModel vm = null!;

    public ImportDatabaseChoiceUserControl()
    {
        InitializeComponent();
        vm = DrataRaDependencyInjector.Instance.Resolve<ImportDatabaseChoiceViewModel>();
        DataContext = vm;

        // Removes any children declared in XAML so the list holds only the generated items.
        DbTypeButtons.Children.Clear();

        // The first item and the last item get edge styling. With a single file only IsFirstItem
        // runs, because the i == 0 check comes first.
        for (var i = 0; i < vm.ImportFiles.Length; i++)
        {
            DBImportItemUserControl mb = new();
            mb.DataContext = vm.ImportFiles[i];
            mb.Height = 60;
            mb.MouseUp += ChangeMenu;

            if (i == 0)
            {
                mb.IsFirstItem();
            }
            else if (i == vm.ImportFiles.Length - 1)
            {
                mb.IsLastItem();
            }

            DbTypeButtons.Children.Add(mb);
        }
    }

    private void ChangeMenu(object sender, MouseButtonEventArgs e)
    {
        var userConrol = (DBImportItemUserControl)sender;
        foreach (var item in vm.ImportFiles)
        {
            // Selection compares FileType values, so every file sharing the clicked item's type
            // becomes selected. When several match, the last one becomes SelectedImportFiles.
            item.IsSelected = item.FileType == (userConrol.DataContext as DrataRa.Models.Import.ImportFileItem).FileType;
            if (item.IsSelected)
            {
                vm.SelectedImportFiles = item;
            }
        }
    }

    private void borderButtons1_MouseDown(object sender, MouseButtonEventArgs e)
    {
        buttonsScrollView.RaiseEvent(e);
        // First raises the original event on the scroll viewer, then raises a fresh MouseDown copy
        // whose source is the scroll viewer itself.
        buttonsScrollView.RaiseEvent(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, e.ChangedButton) { RoutedEvent = MouseDownEvent, Source = buttonsScrollView });
    }
}
