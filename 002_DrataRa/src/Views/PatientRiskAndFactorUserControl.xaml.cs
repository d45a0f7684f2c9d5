/*
 * Sizes the risk and symptom list views to their item counts and keeps the notes box positioned at
 * its end. Both item collections share one change handler, which recomputes the height of
 * whichever list changed.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for PatientRiskAndFactorUserControl.xaml
    /// </summary>
    public partial class PatientRiskAndFactorUserControl : DesertUserControl
    {
        private readonly int MinListViewHeight = 2;

        public PatientRiskAndFactorUserControl() 
        {
            InitializeComponent();
            ((INotifyCollectionChanged)listViewRisk.Items).CollectionChanged += ListView_CollectionChanged;
            ((INotifyCollectionChanged)listViewSymptom.Items).CollectionChanged += ListView_CollectionChanged;
        }

        /// <summary>
        /// Each list's height is 71 per item plus MinListViewHeight, so three items give 215.
        /// </summary>
        private void ListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if(sender == null)
                return;

            if((sender as ItemCollection) == listViewRisk.Items)
                listViewRisk.Height = (listViewRisk.Items.Count * 71) + MinListViewHeight;

            if ((sender as ItemCollection) == listViewSymptom.Items)
                listViewSymptom.Height = (listViewSymptom.Items.Count * 71) + MinListViewHeight;
        }

        /// <summary>
        /// Moves the scroll position and caret to the end of the notes, so that typing appends to
        /// the existing text.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            txtNotes.ScrollToEnd();
            txtNotes.CaretIndex = txtNotes.Text.Length;
        }
    }
}
