/*
 * Initializes the menu, resolves its view model through the dependency injector as DataContext,
 * and closes the menu whenever the view model raises CloseMenu.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa;

namespace DrataRa.Views
{
    public partial class ValneviaMainContextMenu : BaseContextMenu, IApplicationEventResponder<Enums.DesertEvent>
    {
        public ValneviaMainContextMenu()
        {
            InitializeComponent();
            ViewModels.ValneviaMainContextMenuViewModel _vm = DrataRaDependencyInjector.Instance.Resolve<ViewModels.ValneviaMainContextMenuViewModel>();

            DataContext = _vm;
            _vm.CloseMenu += () => CloseMenu();
        }
    }
}
