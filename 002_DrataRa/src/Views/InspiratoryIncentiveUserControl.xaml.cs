/*
 * Base class for panels that push elements by their right margin as the patient inhales. While
 * loaded, it listens to the connected device's incentive events. Inspiratory samples move the
 * elements forward, and the first expiratory sample after movement resets them. Subclasses supply
 * the elements, the margin limit, and hooks for start and reset; by default no elements move.
 */
using MidaVik;
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    public class InspiratoryIncentiveUserControl : DesertUserControl
    {
        /// <summary>
        /// True while idle. It flips to false at the first inspiratory sample, so OnMovementStart
        /// runs once per breath, and back to true on reset.
        /// </summary>
        private bool _isReset = true;

        public InspiratoryIncentiveUserControl()
        {
        }

        private ValneviaDevice Device => MainUserControlViewModel.Instance?.ConnectedDevice;
        internal virtual FrameworkElement[] MainElementsToMove => new FrameworkElement[] { };
        internal virtual double MaxRightMargin => this.ActualWidth;

        /// <summary>
        /// Furthest margin reached in the current breath; it only grows until ResetIncentive sets
        /// it back to zero.
        /// </summary>
        protected double CurrentRightMargin { get; private set; } = 0d;

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            if (this.Device != null)
            {
                this.Device.OnIncentiveChanged += OnIncentiveChanged;
            }
        }

        protected override void OnViewUnloaded()
        {
            base.OnViewUnloaded();
            if (this.Device != null)
            {
                this.Device.OnIncentiveChanged -= OnIncentiveChanged;
            }
        }

        private void OnIncentiveChanged(object sender, IncentiveArgs e)
        {
            if (e.IsExpiratory)
            {
                if (!_isReset)
                {
                    _isReset = true;
                    ResetIncentive();
                }
            }
            else
            {
                if (_isReset)
                {
                    _isReset = false;
                    OnMovementStart();
                }

                // For ActualWidth 300 and Value 0.4 this is 120. It is applied only if it is above
                // the current margin and below MaxRightMargin, so Value 1.0 (300, equal to the
                // default limit) is ignored.
                double newRightMargin = (e.Value * this.ActualWidth);
                if (CurrentRightMargin < newRightMargin && newRightMargin < this.MaxRightMargin)
                {
                    MoveMainElements(newRightMargin);
                    this.CurrentRightMargin = newRightMargin;
                }
            }
        }

        internal virtual void OnMovementStart()
        {
        }

        internal virtual void ResetIncentive()
        {
            foreach (FrameworkElement mainElement in MainElementsToMove)
            {
                ChangeRightMargin(mainElement, 0);
            }
            this.CurrentRightMargin = 0d;
        }

        internal virtual void MoveMainElements(double newRightMargin)
        {
            foreach (FrameworkElement mainElement in MainElementsToMove)
            {
                ChangeRightMargin(mainElement, newRightMargin);
            }
        }

        protected void ChangeRightMargin(FrameworkElement element, double value)
        {
            // Only the right side changes; the other three sides are kept from the current margin.
            element.Margin = new Thickness(element.Margin.Left, element.Margin.Top, value, element.Margin.Bottom);
        }
    }
}
