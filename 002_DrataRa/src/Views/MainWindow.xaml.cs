/*
 * Hosts the application's main shell. On load it centers itself, shows the main user control, sets
 * the title and greets network users. It also shuts down when a provider-specific build runs
 * outside single-patient mode. Popups sit in one popupControl over the main content, behind a
 * dimming transparency rectangle: ShowPopup and ClosePopup handle a single popup, while Push and
 * Pop keep earlier popup contents on a stack so nested popups unwind in order. Title refreshes
 * arrive through the UPDATE_WINDOW_TITLE event, and closing waits in a nested dispatcher frame for
 * application-wide closing work.
 */
using ValneviaUtilities;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helpers.Services;
using DrataRa.Interfaces.Models;
using DrataRa.Models;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Startup;
using DrataRa.ViewModels;

namespace DrataRa.Views;

public partial class MainWindow : IApplicationEventResponder<DesertEvent>, IMainWindow
{
    private const string AssemblyName = "Valnevia Spiro";

    /// <summary>
    /// Holds earlier popup contents only; the visible one stays in popupControl.Content, so the
    /// stack is one item shorter than the number of nested popups.
    /// </summary>
    private Stack<FrameworkElement> UserControlStackList = new Stack<FrameworkElement>();

    /// <summary>
    /// Resolved from the injector when the class's static state is first initialized; the overlay
    /// click handler clears focus on this instance rather than on the sender.
    /// </summary>
    internal static MainWindow Instance { get; } = DrataRaDependencyInjector.Instance.Resolve<MainWindow>();

    public MainWindow()
    {
        InitializeComponent();
        SourceInitialized += delegate
        {
            InvalidateVisual();
        };
        Loaded += delegate
        {
            this.DrataRaCenterInScreen();
            ChangeContent(new MainUserControl());
            SetWindowTitle();
            ShowWelcomeMessage();
            ZalvaZa.ProtocolSpecificProvider currentSpecificProvider = VersionUtility.CurrentSpecificProvider;
            IAppConfiguration appConfiguration = DrataRaDependencyInjector.Instance.Resolve<IAppConfiguration>();
            // Any provider value other than the enum's zero value, combined with multi-patient
            // mode, shows a modal message and then ends the application.
            if (currentSpecificProvider != 0 && !appConfiguration.IsSinglePatientMode)
            {
                ValneviaMessageBox.Instance.ShowModal(string.Format(AppResources4.SoftwareCannotBeUsedStandalone, currentSpecificProvider.GetName()));
                Application.Current.Shutdown();
            }
        };
        // Subscribing here lets OnEventChanged refresh the title whenever another part of the app
        // raises UPDATE_WINDOW_TITLE.
        AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.UPDATE_WINDOW_TITLE, this);
    }

    internal void DisableMainWindow(bool isDisabled)
    {
        // Only toggles visibility and leaves the current opacity, unlike SetOpacity, which sets
        // both.
        transparencyRectangle.Visibility = ((!isDisabled) ? Visibility.Collapsed : Visibility.Visible);
    }

    public void ShowPopup(FrameworkElement content, PopupType popupType)
    {
        // Disabling the grid blocks input to the main content while the popup is open; ClosePopup
        // re-enables it.
        mainContentGrid.IsEnabled = false;
        SetOpacity(enable: true);
        SetPopupControl(popupType);
        popupControl.Content = content;
    }

    internal void SetOpacity(bool enable)
    {
        transparencyRectangle.Opacity = (enable ? 0.3 : 0.0);
        transparencyRectangle.Visibility = (enable ? Visibility.Visible : Visibility.Collapsed);
    }

    public void ClosePopup()
    {
        mainContent.Effect = null;
        popupControl.Content = null;
        mainContentGrid.IsEnabled = true;
        // Opacity 0 and Collapsed remove the dim overlay so the rectangle stops catching clicks.
        SetOpacity(enable: false);
    }

    public void ShowSpinner(bool show)
    {
        base.Cursor = ((!show) ? Cursors.Arrow : Cursors.Wait);
        // Disabling the whole window, not just the grid, prevents input everywhere while the wait
        // cursor shows.
        base.IsEnabled = !show;
    }

    internal void Push(FrameworkElement content, PopupType popupType)
    {
        // The overlay is set up whenever the stack is empty, which includes the second push,
        // because the first content is stacked only then. Example: Push A leaves content A and an
        // empty stack; Push B stacks A and shows B.
        if (UserControlStackList.Count == 0)
        {
            mainContentGrid.IsEnabled = false;
            SetOpacity(enable: true);
            SetPopupControl(popupType);
        }
        if (popupControl.Content != null)
        {
            UserControlStackList.Push(popupControl.Content as FrameworkElement);
        }
        popupControl.Content = content;
    }

    internal void Pop()
    {
        // With nothing stacked, popping closes the popup entirely. Example: after Push A and Push
        // B, the first Pop shows A and the second calls ClosePopup.
        if (UserControlStackList.Count == 0)
        {
            ClosePopup();
            return;
        }
        popupControl.Content = UserControlStackList.Pop();
    }

    public void ResetBlur()
    {
        // The blur target is the popup content when one is shown, otherwise the main content; the
        // radius is zeroed only when its effect is a BlurEffect.
        FrameworkElement frameworkElement = ((popupControl.Content != null) ? (popupControl.Content as FrameworkElement) : (mainContent.Content as FrameworkElement));
        if (frameworkElement != null && frameworkElement.Effect is BlurEffect blurEffect)
        {
            blurEffect.Radius = 0.0;
        }
    }

    internal async Task ShowSplashScreenBackground(bool value)
    {
        if (value)
        {
            splashComponent.IncrementLogoSize();
            splashComponent.Visibility = Visibility.Visible;
            return;
        }
        // Each 25 ms step lowers opacity by 0.05, so a fade from 1.0 takes about 20 steps, roughly
        // half a second; the final reset to 1.0 makes the next show fully opaque.
        int interval = 25;
        do
        {
            splashComponent.Opacity -= 0.05;
            await Task.Delay(interval);
        }
        while (splashComponent.Opacity > 0.0);
        splashComponent.Visibility = Visibility.Collapsed;
        splashComponent.Opacity = 1.0;
    }

    private void SetPopupControl(PopupType popupType)
    {
        switch (popupType)
        {
            case PopupType.GROUP_MANAGEMENT_POPUP:
                popupControl.Margin = new Thickness(464.0, 150.0, 0.0, 0.0);
                popupControl.HorizontalAlignment = HorizontalAlignment.Left;
                break;
            case PopupType.QUALITY_GRADE_FROM_MAIN_LIST:
                popupControl.HorizontalAlignment = HorizontalAlignment.Right;
                popupControl.VerticalAlignment = VerticalAlignment.Center;
                popupControl.Margin = new Thickness(0.0, 150.0, 140.0, 0.0);
                break;
            case PopupType.QUALITY_GRADE_FROM_TEST:
                popupControl.HorizontalAlignment = HorizontalAlignment.Right;
                popupControl.VerticalAlignment = VerticalAlignment.Center;
                popupControl.Margin = new Thickness(0.0, 80.0, 430.0, 0.0);
                break;
            // The default case resets the margin and both alignments to a centered popup.
            default:
                popupControl.Margin = new Thickness(0.0);
                popupControl.HorizontalAlignment = HorizontalAlignment.Center;
                popupControl.VerticalAlignment = VerticalAlignment.Center;
                break;
        }
    }

    private void TransparencyRectangleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        FocusManager.SetFocusedElement(Instance, null);
        // The false parameter goes to listeners of CloseNotificationCenter when the dimmed area is
        // clicked.
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.CloseNotificationCenter, false);
    }

    private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.HostSizeChanged);
    }

    protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
    {
        DesertUserControl content = new DesertUserControl
        {
            Content = new ValneviaUtilities.Views.LoadingSpinner
            {
                FillColor = ResourcesUtility.MainBrush
            }
        };
        // The spinner popup stays visible while closing work runs.
        ShowPopup(content, PopupType.CENTER_WINDOW);
        if (!VersionUtility.IsPlatinumOptionDisabled)
        {
            if (!VersionUtility.IsNetVersion)
            {
                bool isPlatinumVersion = VersionUtility.IsPlatinumVersion;
                // Non-platinum users, or platinum users the service says should be advertised, get
                // the action popup. If it returns true, closing is cancelled.
                if ((!isPlatinumVersion || AdvertisementService.PlatinumUserShouldBeAdvertised(false)) && AdvertisementService.ShowActionPopup(isPlatinumVersion ? AdvertisementUserType.UNLOCK : AdvertisementUserType.BASIC, false))
                {
                    e.Cancel = true;
                    return;
                }
            }
        }
        System.Windows.Threading.DispatcherFrame closingFrame = new System.Windows.Threading.DispatcherFrame();
        // PushFrame runs a nested message loop so the UI stays responsive; the continuation ends
        // that loop once the async closing task finishes, and only then does base.OnClosing run.
        ApplicationNotificationCenter.ApplicationClosingAsync().ContinueWith(_ => closingFrame.Continue = false, TaskScheduler.Default);
        System.Windows.Threading.Dispatcher.PushFrame(closingFrame);
        base.OnClosing(e);
    }

    private void SetWindowTitle()
    {
        if (StartupConfigurationService.IsNetVersion())
        {
            // Example: "Valnevia Spiro NET <version> - User: <name>"; a null user leaves the name
            // empty.
            base.Title = "Valnevia Spiro NET " + VersionUtility.ProductVersionComplete() + " - " + AppResources4.User + ": " + UserService.Instance.User?.Username;
        }
        else
        {
            base.Title = "Valnevia Spiro " + VersionUtility.ProductVersionComplete();
        }
        if (VersionUtility.IsOfflineVersion())
        {
            // The offline suffix is appended after either variant.
            base.Title = base.Title + " - " + AppResources4.OfflineVersion;
        }
    }

    private void ShowWelcomeMessage()
    {
        // Only network builds with a logged-in user who is not a super user get the greeting.
        if (StartupConfigurationService.IsNetVersion() && UserService.Instance.User != null && !UserService.Instance.User.IsSuperUser)
        {
            ValneviaMessageBox.Instance.ShowInfoMessage(AppResources4.WelcomeInValneviaSpiro + " " + UserService.Instance.User?.Username);
        }
    }

    private void ChangeContent(DesertUserControl userControl)
    {
        mainContent.Content = userControl;
    }

    public void OnEventChanged(DesertEvent appEvent, object parameter)
    {
        if (appEvent == DesertEvent.UPDATE_WINDOW_TITLE)
        {
            SetWindowTitle();
        }
    }
}
