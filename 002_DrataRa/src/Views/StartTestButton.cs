/*
 * Start-test button that is visible only when the app configuration allows real-time tests. It
 * recolors its border to follow test-session events from its base. The border turns primary when a
 * session opens, secondary when a download starts and dark green when the download completes.
 */
using System.Windows;
using DrataRa.Enums;
using DrataRa.Interfaces.Models;

namespace DrataRa.Views;

public partial class StartTestButton : DesertUserControl
{
    public StartTestButton() : base(DesertEvent.TESTSESSION_OPENED, DesertEvent.TESTSESSION_DOWNLOAD_STARTED, DesertEvent.TESTSESSION_DOWNLOAD_COMPLETED)
    {
        InitializeComponent();
        IAppConfiguration appConfiguration = DrataRaDependencyInjector.Instance.Resolve<IAppConfiguration>();
        // Configuration is resolved from the dependency injector once, in the constructor.
        button.Visibility = appConfiguration.CanPerformRealTimeTests ? Visibility.Visible : Visibility.Collapsed;
    }

    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        base.OnEventChanged(appEvent, parameter);
        switch (appEvent)
        {
            case DesertEvent.TESTSESSION_DOWNLOAD_STARTED:
            case DesertEvent.TESTSESSION_OPENED:
                // Both events share this branch, and the brush depends on which one arrived. The
                // colour still changes while the button is collapsed.
                button.ExternalBorder.Background = appEvent == DesertEvent.TESTSESSION_DOWNLOAD_STARTED
                    ? ResourcesUtility.SecondaryBrush
                    : ResourcesUtility.PrimaryBrush;
                break;
            case DesertEvent.TESTSESSION_DOWNLOAD_COMPLETED:
                button.ExternalBorder.Background = ResourcesUtility.DarkGreenAcceptabilityBrush;
                break;
            default:
                break;
        }
    }
}
