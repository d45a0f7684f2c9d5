/*
 * Loads its XAML layout and exposes LabelTextValue, which reads and writes the inherited LabelText
 * directly and keeps no state of its own.
 */
namespace DrataRa.Views
{
    public partial class RightNestedLabelUserControl : BaseDesertNestedLabelUserControl
    {
        public RightNestedLabelUserControl()
        {
            InitializeComponent();
        }

        // the label text, as TrialTutorPopup.xaml sets it
        public string LabelTextValue
        {
            get => LabelText;
            set => LabelText = value;
        }
    }
}
