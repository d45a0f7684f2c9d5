/*
 * Code-behind for a WPF view that takes its view model from the dependency injector and turns the
 * sort combo box's selection into an ordering request on it. Each selection change maps the
 * selected index to an order event and a direction, then passes both to the view model.
 */
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.ViewModels;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para WorkListMainUserControl.xaml
    /// </summary>
    public partial class WorkListMainUserControl : DesertUserControl
    {
        public WorkListMainUserControl()
        {
            InitializeComponent();
            // The selection handler reads this with a cast, so if it is not a
            // WorklistMainViewModel the order request is skipped.
            DataContext = DrataRaDependencyInjector.Instance.Resolve<WorklistMainViewModel>();
        }

        private void cmbOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // These defaults mean any index outside 0–3, such as -1 with nothing selected, sends
            // document-id ascending; index 3 sends ExecutionDateOrderEvent with ascending false.
            DesertEvent currentEvent = DesertEvent.DocumentIdOrderEvent;
            bool ascending = true;
            switch (cmbOrder.SelectedIndex)
            {
                case 0:
                    currentEvent = DesertEvent.DocumentIdOrderEvent;
                    ascending = true;
                    break;
                case 1:
                    currentEvent = DesertEvent.DocumentIdOrderEvent;
                    ascending = false;
                    break;
                case 2:
                    currentEvent = DesertEvent.ExecutionDateOrderEvent;
                    ascending = true;
                    break;
                case 3:
                    currentEvent = DesertEvent.ExecutionDateOrderEvent;
                    ascending = false;
                    break;
                default:
                    break;
            }

            (DataContext as WorklistMainViewModel)?.OnEventChanged(currentEvent, ascending);
        }
    }
}
