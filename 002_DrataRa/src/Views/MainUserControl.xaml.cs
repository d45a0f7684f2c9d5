/*
 * Main view that holds one swappable child control. It registers itself in a static Instance so
 * other code can change that child.
 */
using SyviVia.Enums;
using System.Windows;
using System.Windows.Controls;
using DrataRa.Helpers.Services;
using DrataRa.Views;

namespace DrataRa.Views
{
    public partial class MainUserControl : DesertUserControl
    {
        internal static MainUserControl Instance { get; private set; }

        #region #constructor
        public MainUserControl()
        {
            InitializeComponent();
            // Each new instance overwrites Instance, so it always points at the most recently
            // constructed control.
            Instance = this;
            this.DataContext = DrataRaDependencyInjector.Instance.Resolve<ViewModels.MainUserControlViewModel>();
        }

        #endregion

        /// <summary>
        /// Replaces whatever child control is currently shown.
        /// </summary>
        internal void ChangeMainContent(DesertUserControl userControl)
        {
            this.mainContent.Content = userControl;
        }
    }
}
