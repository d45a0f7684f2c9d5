/*
 * Hosts the archive area and switches its content between the patient list panel and the selected
 * patient's test list. A two-option toggle drives the switch indirectly: changing it broadcasts
 * ShowPatientList or SelectActivePatient through the app event center, and this control,
 * subscribed to those events, swaps the content in OnEventChanged. Other events move the toggle to
 * one side with its handler detached. PatientSelected enables the toggle only while a patient is
 * selected.
 */
using DrataRa.ViewModels;
using DrataRa.Enums;
using DrataRa.Services;
using System.Windows;
using System.Threading.Tasks;

namespace DrataRa.Views
{
    /// <summary>
    /// Lógica de interacción para ArchiveUserControl.xaml
    /// </summary>
    public partial class ArchiveUserControl : DesertUserControl
    {
        private static ArchiveUserControl _instance;
        /// <summary>
        /// Created on first access and reused afterwards, separately from any instance built
        /// through the public constructor.
        /// </summary>
        internal static ArchiveUserControl Instance => _instance ?? (_instance = new ArchiveUserControl());

        public ArchiveUserControl()
        {
            InitializeComponent();
            DataContext = DrataRaDependencyInjector.Instance.Resolve<ArchiveViewModel>();

            // On every load the content follows the toggle, and a null selection counts as the
            // left option, the patient list.
            Loaded += async (a, b) =>
            {
                if (doubleButton.LeftOptionSelected ?? true)
                {
                    var panel = await PatientListManagerUserControl.GetInstance();
                    ChangeContent(panel);
                }
                else
                {
                    ChangeContent(TestListUserControl.Instance);
                }
            };

            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ShowPatientList, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.SelectActivePatient, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.ShowFullTestList, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PatientSelected, this);
            AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.PasteOneItem, this);

            this.doubleButton.OnSelectionChanged += OnDoubleButtonSelectionChanged;
            // Stays disabled until a PatientSelected event finds a selected patient.
            this.doubleButton.IsEnabled = false;
        }

        /// <summary>
        /// Disables the toggle, waits 50 ms and then broadcasts the event for the chosen side,
        /// which OnEventChanged turns into a content change. Passing false for reenableDoubleButton
        /// leaves the toggle disabled afterwards.
        /// </summary>
        private async void OnDoubleButtonSelectionChanged(bool selectPatientList, bool reenableDoubleButton = true)
        {
            doubleButton.IsEnabled = false;
            await Task.Delay(50);
            var eventToNotify = selectPatientList ? DesertEvent.ShowPatientList : DesertEvent.SelectActivePatient;
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(eventToNotify, null);

            if (reenableDoubleButton)
            {
                doubleButton.IsEnabled = true;
            }
        }

        public override async void OnEventChanged(DesertEvent appEvent, object parameter = null)
        {
            base.OnEventChanged(appEvent, parameter);

            switch (appEvent)
            {
                case DesertEvent.ShowPatientList:
                    var panel = await PatientListManagerUserControl.GetInstance();
                    ChangeContent(panel);
                    break;
                case DesertEvent.SelectActivePatient:
                    // Without a selected patient the current content is kept.
                    if (SelectedPatientUtility.CurrentSelectedPatient == null)
                    {
                        return;
                    }

                    ChangeContent(TestListUserControl.Instance);
                    //Workaround
                    if (SelectedPatientUtility.CurrentSelectedPatient != null)
                    {
                        TestListUserControl.Instance.LoadSelectedPatient();
                    }
                    else
                    {
                        TestListUserControl.Instance.ResetList();
                    }
                    break;
                case DesertEvent.ShowFullTestList:
                    if (SelectedPatientUtility.CurrentSelectedPatient == null)
                    {
                        return;
                    }
                    // The handler is detached while the toggle moves to the test list side, so
                    // this change cannot broadcast another event; the content is switched directly
                    // instead.
                    doubleButton.OnSelectionChanged -= OnDoubleButtonSelectionChanged;
                    doubleButton.LeftOptionSelected = false;
                    ChangeContent(TestListUserControl.Instance);
                    TestListUserControl.Instance.LoadSelectedPatient();
                    doubleButton.OnSelectionChanged += OnDoubleButtonSelectionChanged;
                    break;
                case DesertEvent.PatientSelected:
                    doubleButton.IsEnabled = !(SelectedPatientUtility.CurrentSelectedPatient == null);
                    break;
                case DesertEvent.PasteOneItem:
                    // The handler is called directly to broadcast ShowPatientList while leaving
                    // the toggle disabled. The call is not awaited, so it returns at its 50 ms
                    // delay. The toggle is then moved to the patient list side and the handler is
                    // reattached before the broadcast goes out.
                    doubleButton.OnSelectionChanged -= OnDoubleButtonSelectionChanged;
                    OnDoubleButtonSelectionChanged(true, false);
                    doubleButton.LeftOptionSelected = true;
                    doubleButton.OnSelectionChanged += OnDoubleButtonSelectionChanged;
                    break;
            }
        }

        private void ChangeContent(DesertUserControl content)
        {
            archiveContent.Content = content;
        }
    }
}
