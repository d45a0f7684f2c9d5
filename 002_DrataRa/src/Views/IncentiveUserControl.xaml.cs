/*
 * Shows an incentive picture and slides a curtain image across it as the device reports expiratory
 * progress, with an inspiratory panel hosted in row 1 of the grid. When loaded, it uses the custom
 * background from the stored path if that file exists, otherwise the bundled "IncentiveImage"
 * resource, and then installs a new Pacman panel. Device incentive events are handled only while
 * the view is loaded, and each one becomes a left margin for the curtain.
 */
using SyviVia.Enums;
using MidaVik;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    public partial class IncentiveUserControl : DesertUserControl
    {
        private bool _started = false;
        /// <summary>
        /// Read once, when the instance is constructed, so a path saved later is seen only by a new
        /// instance.
        /// </summary>
        private string _customIncentiveImagePath = SettingService.GetString(SettingKey.Custom_Incentive_Background_Path, false);
        private Views.InspiratoryIncentiveUserControl _incentiveUserControl;
        public IncentiveUserControl()
        {
            InitializeComponent();
            MouseDown += (sender, e) =>
            {

            };
            Loaded += (sender, e) =>
            {
                if(_customIncentiveImagePath != null && File.Exists(_customIncentiveImagePath))
                {
                    incentiveImage.Source = new BitmapImage(new Uri(_customIncentiveImagePath)) ?? ValneviaUtilities.ResourcesUtility.GetByName<BitmapImage>("IncentiveImage");
                }
                else
                {
                    incentiveImage.Source = ValneviaUtilities.ResourcesUtility.GetByName<BitmapImage>("IncentiveImage");
                }
                // Each Loaded builds a fresh panel, and the setter removes any earlier one from
                // the grid first.
                InspiratoryIncentiveUserControl = new PacmanInspiratoryIncentivePanel();
            };
        }

        private ValneviaDevice Device => MainUserControlViewModel.Instance?.ConnectedDevice;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (this.Device != null)
            {
                this.Device.OnIncentiveChanged += OnIncentiveValueChanged;
            }
        }
        protected override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            if (this.Device != null)
            {
                this.Device.OnIncentiveChanged -= OnIncentiveValueChanged;
            }
        }

        internal InspiratoryIncentiveUserControl InspiratoryIncentiveUserControl
        {
            get
            {
                return _incentiveUserControl;
            }
            private set
            {
                _incentiveUserControl = value;
                // ToList takes a snapshot, so removing children does not change the sequence being
                // enumerated.
                foreach (InspiratoryIncentiveUserControl component in mainGrid.Children.OfType<InspiratoryIncentiveUserControl>().ToList())
                    mainGrid.Children.Remove(component);

                mainGrid.Children.Add(value);
                Grid.SetRow(value, 1);
            }
        }

        private void OnIncentiveValueChanged(object sender, IncentiveArgs args)
        {

            // Values above 1 are capped, so the curtain stops at the control's width; for example,
            // Value 0.5 with ActualWidth 400 gives 200 pixels.
            double newPixelsToMove = ((args.Value <= 1 ? args.Value : 1) * ActualWidth);
            var increment = new Thickness(newPixelsToMove, 0, 0, 0);

            // The curtain goes back to zero only on the first expiratory event after a
            // non-expiratory one, so each new exhalation starts from the left edge.
            if (!_started && args.IsExpiratory)
            {
                CurtainsImage.Margin = new Thickness(0);
            }
            _started = args.IsExpiratory;

            if (_started)
            {
                // Within one exhalation the margin only grows; a smaller later value leaves the
                // curtain where it is.
                if (CurtainsImage.Margin.Left < increment.Left)
                {
                    CurtainsImage.Margin = increment;
                }
            }
        }
    }
}
