/*
 * Holds the content of an outcome popup: the caller-supplied title and texts, plus a fill brush,
 * an icon border brush and an icon. These three are chosen once in the constructor from the
 * outcome type. A command closes the popup through PopupUtility.
 */
namespace DrataRa.ViewModels
{
    using System.Windows.Media;

    using DrataRa.Services;
    using DrataRa.Views;

    public class OutcomePopupViewModel : DesertViewModel
    {
        /// <summary>
        /// Builds a popup with an empty title and text and no secondary text, so only the outcome
        /// colours and icon are set.
        /// </summary>
        public OutcomePopupViewModel(OutcomeType outcomeType)
            : this(outcomeType, string.Empty, string.Empty, null)
        {
        }

        public OutcomePopupViewModel(OutcomeType outcomeType, string title, string text, string secondaryText = null)
        {
            this.Title = title;
            this.Text = text;
            this.SecondaryText = secondaryText;
            (Brush popupBrush, Brush borderBrush, ImageSource imageSource) = this.InitializeProperties(outcomeType);
            this.PopupBrush = popupBrush;
            this.ImageBorderBrush = borderBrush;
            this.ImageSource = imageSource;
        }

        /// <summary>
        /// Maps outcome types to brush and icon resources. SUCCESS and FIRMWARE_UPDATE share the
        /// success look, CANCELLED and ATTENTION share the attention look, and FAILURE has its own.
        /// </summary>
        private (Brush, Brush, ImageSource) InitializeProperties(OutcomeType outcomeType)
        {
            switch (outcomeType)
            {
                case OutcomeType.SUCCESS:
                case OutcomeType.FIRMWARE_UPDATE:
                    return (ResourcesUtility.FirstStatusBrush,
                            ResourcesUtility.FirstStatusBrush10,
                            ResourcesUtility.GetResource<ImageSource>("SuccessOutcome_MaterialDesign"));
                case OutcomeType.FAILURE:
                    return (ResourcesUtility.SecondStatusBrush,
                            ResourcesUtility.SecondStatusBrush10,
                            ResourcesUtility.GetResource<ImageSource>("FailureOutcome_MaterialDesign"));
                case OutcomeType.CANCELLED:
                case OutcomeType.ATTENTION:
                    return (ResourcesUtility.ThirdStatusBrush,
                            ResourcesUtility.ThirdStatusBrush10,
                            ResourcesUtility.GetResource<ImageSource>("AttentionOutcome_MaterialDesign"));
                // Any other outcome type gets transparent brushes and no icon.
                default:
                    return (Brushes.Transparent,
                            Brushes.Transparent,
                            null);
            }
        }

        public string Title { get; set; }

        public string Text { get; set; }

        public string SecondaryText { get; set; }

        public Brush PopupBrush { get; private set; }

        public Brush ImageBorderBrush { get; private set; }

        public ImageSource ImageSource { get; private set; }

        /// <summary>
        /// A new command is created on each read, and executing it closes the popup through
        /// PopupUtility.
        /// </summary>
        public SimpleCommand CloseCommand => new SimpleCommand(() =>
        {
            PopupUtility.ClosePopup();
        });
    }
}
