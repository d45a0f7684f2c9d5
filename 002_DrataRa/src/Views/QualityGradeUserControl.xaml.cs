/*
 * Shows a session's quality grade through a QualityGradeViewModel. Unless showArtiQQcg is set and
 * whenever the session's grade version is not ATS_2021, loading hides two grid columns and
 * relabels the remaining ones PRE and POST.
 */
using BradeRio;
using System.Windows;
using DrataRa.ViewModels.Elements;

namespace DrataRa.Views
{
    /// <summary>
    /// Interaction logic for QualityGradeUserControl.xaml
    /// </summary>
    public partial class QualityGradeUserControl : DesertUserControl
    {
        public QualityGradeUserControl(SessionSpiro session, bool showArtiQQcg = false)
        {
            InitializeComponent();
            DataContext = new QualityGradeViewModel(session, showArtiQQcg);

            Loaded += (a, b) =>
            {
                if(!showArtiQQcg)
                    if (session.SpirometryDetails.QualityControlGradeVersion != QualityControlGradeVersion.ATS_2021)
                    {
                        // mainGrid needs at least four column definitions. Columns 2 and 3 shrink
                        // to zero, and the width drops by 90 × 2 = 180 to match.
                        var gridLenght = 90;
                        mainGrid.ColumnDefinitions[2].Width = new System.Windows.GridLength(0);
                        mainGrid.ColumnDefinitions[3].Width = new System.Windows.GridLength(0);
                        lblFirst.Text = Properties.AppResources.PRE;
                        lblSecond.Text = Properties.AppResources.POST;
                        Width -= gridLenght * 2;
                    }
            };
        }
    }
}
