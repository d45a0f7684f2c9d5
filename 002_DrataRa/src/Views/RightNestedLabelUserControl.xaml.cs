namespace DrataRa.Views
{
    public partial class RightNestedLabelUserControl : BaseDesertNestedLabelUserControl
    {
        public RightNestedLabelUserControl()
        {
            InitializeComponent();
        }
    }
}
