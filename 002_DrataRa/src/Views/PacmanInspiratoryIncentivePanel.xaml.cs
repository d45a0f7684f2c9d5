/*
 * Inspiratory panel where the Pacman image moves by its right margin, fruits it passes are hidden,
 * and its mouth toggles between open and closed pictures during a breath. Movement start launches
 * a background loop that swaps the image every 300 ms until _stopped is set by reset or unload.
 * Reset also shows the fruits again, and fruit positions are measured once and cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrataRa.Views
{
    public partial class PacmanInspiratoryIncentivePanel : InspiratoryIncentiveUserControl
    {
        /// <summary>
        /// Set by reset or unload and read by the background animation loop to end it.
        /// </summary>
        private bool _stopped;
        private List<Image> _fruitsPanelImages;
        private readonly Dictionary<Visual, double> _xPositions = new Dictionary<Visual, double>();

        public PacmanInspiratoryIncentivePanel()
        {
            InitializeComponent();
        }

        internal override FrameworkElement[] MainElementsToMove => new FrameworkElement[] { Pacman };

        /// <summary>
        /// Built on first use from the Image children of FruitsPanel and reused afterwards.
        /// </summary>
        private List<Image> FruitsPanelImages => _fruitsPanelImages ??= FruitsPanel.Children.OfType<Image>().ToList();

        internal override double MaxRightMargin => base.MaxRightMargin;

        protected override void OnViewUnloaded()
        {
            // Set before the base unload so the animation loop ends along with the view.
            _stopped = true;
            base.OnViewUnloaded();
        }

        internal override void MoveMainElements(double newRightMargin)
        {
            base.MoveMainElements(newRightMargin);

            // Check if an image is beneath the pacman
            FruitsPanelImages.ForEach(i =>
            {
                // A fruit is hidden once the margin exceeds the control width minus the fruit's X
                // plus 40; for example, width 500 and fruit X 300 give 160, so a margin of 170
                // hides it.
                if(i.Visibility == Visibility.Visible && newRightMargin > ActualWidth - (GetXPosition(i) + 40))
                {
                    i.Visibility = Visibility.Hidden;
                }
            });
        }

        internal override void OnMovementStart()
        {
            base.OnMovementStart();
            _stopped = false;

            // Open-close pacman mouth
            bool mouthOpen = true;
            // The loop waits with Task.Delay off the UI thread and passes each image change to
            // DoOnMainThread, because the Image is a WPF element.
            Task.Run(async () =>
            {
                while (!_stopped)
                {
                    ValneviaUtilities.AsyncUtility.DoOnMainThread(() =>
                    {
                        // Change Image:
                        if (mouthOpen)
                            Pacman.Source = ValneviaUtilities.ResourcesUtility.GetByName<BitmapImage>("PacmanClosed");
                        else
                            Pacman.Source = ValneviaUtilities.ResourcesUtility.GetByName<BitmapImage>("PacmanOpen");
                    });

                    mouthOpen = !mouthOpen;
                    // sleep:
                    await Task.Delay(300);
                }
            });
        }

        internal override void ResetIncentive()
        {
            base.ResetIncentive();
            FruitsPanelImages.ForEach(i => i.Visibility = Visibility.Visible);
            _stopped = true;
        }

        /// <summary>
        /// X is measured relative to this panel on the first request for an element and cached, so
        /// later calls skip the transform.
        /// </summary>
        private double GetXPosition(Visual element)
        {
            if (!_xPositions.ContainsKey(element))
            {
                var transform = element.TransformToAncestor(this);
                var position = transform.Transform(new Point(0, 0));
                _xPositions[element] = position.X;
            }

            return _xPositions[element];
        }
    }
}
