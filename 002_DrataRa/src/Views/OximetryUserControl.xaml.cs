/*
 * Wraps oximetry content under an injected OximetryViewModel. It hides the right menu while a
 * real-time test runs and replaces the content with session results when a trial changes.
 */
using System.Windows;
using System.Windows.Controls;
using DrataRa.Enums;
using DrataRa.Services;
using DrataRa.Utilities;
using DrataRa.ViewModels;
using DrataRa.ViewModels.OximetryExam;

namespace DrataRa.Views;

public partial class OximetryUserControl : DesertUserControl
{
    /// <summary>
    /// The two events passed to the base constructor are the ones OnEventChanged handles.
    /// </summary>
    public OximetryUserControl()
        : base(DesertEvent.TRIAL_SPEECH_CHANGED, DesertEvent.TEST_IN_EXECUTION_CHANGED)
    {
        InitializeComponent();
    }

    public OximetryUserControl(ContentControl content)
        : base(DesertEvent.TRIAL_SPEECH_CHANGED, DesertEvent.TEST_IN_EXECUTION_CHANGED)
    {
        InitializeComponent();
        SetContent(content);
    }

    public void SetContent(ContentControl content)
    {
        // A view model is resolved on every call, so each new content gets a fresh DataContext
        // from the injector.
        base.DataContext = DrataRaDependencyInjector.Instance.Resolve<OximetryViewModel>();
        mainContent.Content = content;
    }

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
        switch (appEvent)
        {
            case DesertEvent.TEST_IN_EXECUTION_CHANGED:
                {
                    RealTimeTestStatusArgs realTimeTestStatusArgs = (RealTimeTestStatusArgs)parameter;
                    // Comparing with true treats a null status as not executing, which keeps the
                    // menu visible.
                    RightMenu.Visibility = ((realTimeTestStatusArgs.IsInExecution == true) ? Visibility.Collapsed : Visibility.Visible);
                    break;
                }
            case DesertEvent.TRIAL_SPEECH_CHANGED:
                {
                    // A null parameter falls back to session id 0.
                    int sessionId = 0;
                    if (parameter != null)
                    {
                        sessionId = (parameter as TrialManipulationArgs).SessionId;
                    }
                    // The selected session is cleared before the results view for the trial's
                    // session is built.
                    SelectedPatientUtility.CurrentSelectedSession = null;
                    mainContent.Content = new OxiResultsUserControl(sessionId, lastTest: false);
                    RightMenu.Visibility = Visibility.Visible;
                    break;
                }
        }
    }
}
