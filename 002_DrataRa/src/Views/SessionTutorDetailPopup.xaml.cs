/*
 * Detail popup for an FVC physiopathological condition. It binds to a new view model built from
 * the condition and the pre/post flag.
 */
using System.Windows;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for SessionTutorDetailPopup.xaml
    /// </summary>
    public partial class SessionTutorDetailPopup : DesertUserControl
    {
        public SessionTutorDetailPopup(BradeRio.FVCPhysiopatologicalCondition condition, bool isPost)
        {
            InitializeComponent();
            DataContext = new SessionTutorDetailViewModel(condition, isPost);
        }
    }
}
