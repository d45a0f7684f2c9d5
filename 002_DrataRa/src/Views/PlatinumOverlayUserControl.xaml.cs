/*
 * Overlay for features locked to the Platinum tier. Dependency properties let the host set the
 * background, corner radius, lock display mode, tooltip visibility and tooltip text. The inner
 * element gets its own view model. The defaults are a transparent background, a corner radius of
 * 20, both lock flags off, the tooltip shown, and a tooltip made of two resource strings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DrataRa.ViewModels.Elements;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for PlatinumOverlayUserControl.xaml
/// </summary>
public partial class PlatinumOverlayUserControl : DesertUserControl
{
    #region Dependency Properties

    // Dependency Property for OverlayBackground
    public static readonly DependencyProperty OverlayBackgroundProperty =
        DependencyProperty.Register(
            nameof(OverlayBackground),
            typeof(Brush),
            typeof(PlatinumOverlayUserControl),
            new PropertyMetadata(Brushes.Transparent));

    // Dependency Property for BorderCornerRadius
    public static readonly DependencyProperty BorderCornerRadiusProperty =
        DependencyProperty.Register(
            nameof(BorderCornerRadius),
            typeof(CornerRadius),
            typeof(PlatinumOverlayUserControl),
            new PropertyMetadata(new CornerRadius(20)));

    // Dependency Property for IsLockTypeOverlay
    public static readonly DependencyProperty IsLockTypeOverlayProperty =
        DependencyProperty.Register(
            nameof(IsLockTypeOverlay),
            typeof(bool),
            typeof(PlatinumOverlayUserControl),
            new PropertyMetadata(false));

    // Dependency Property for IsLockAndTextOverlay
    public static readonly DependencyProperty IsLockAndTextProperty =
        DependencyProperty.Register(
            nameof(IsLockAndTextOverlay),
            typeof(bool),
            typeof(PlatinumOverlayUserControl),
            new PropertyMetadata(false));

    // Dependency Property for IsTooltipVisible
    public static readonly DependencyProperty IsTooltipVisibleProperty =
        DependencyProperty.Register(
            nameof(IsTooltipVisible),
            typeof(bool),
            typeof(PlatinumOverlayUserControl),
            new PropertyMetadata(true));

    // Dependency Property for TooltipText
    public static readonly DependencyProperty TooltipTextProperty =
        DependencyProperty.Register(
            nameof(TooltipText),
            typeof(string),
            typeof(PlatinumOverlayUserControl),
            new PropertyMetadata(Properties.AppResources2.PlatinumFunctionLocked + " \n\r" + Properties.AppResources2.PlatinumDiscoverAndActivateMsg));

    #endregion

    #region Wrapper Properties

    /// <summary>
    /// CLR wrapper over the dependency property, so XAML bindings and styles reach the same stored
    /// value. Default is a transparent brush.
    /// </summary>
    public Brush OverlayBackground
    {
        get => (Brush)GetValue(OverlayBackgroundProperty);
        set => SetValue(OverlayBackgroundProperty, value);
    }

    /// <summary>
    /// Defaults to a uniform radius of 20 on all four corners.
    /// </summary>
    public CornerRadius BorderCornerRadius
    {
        get => (CornerRadius)GetValue(BorderCornerRadiusProperty);
        set => SetValue(BorderCornerRadiusProperty, value);
    }

    /// <summary>
    /// Defaults to false.
    /// </summary>
    public bool IsLockTypeOverlay
    {
        get => (bool)GetValue(IsLockTypeOverlayProperty);
        set => SetValue(IsLockTypeOverlayProperty, value);
    }

    /// <summary>
    /// Backed by IsLockAndTextProperty, which is registered under the name IsLockAndTextOverlay.
    /// Defaults to false.
    /// </summary>
    public bool IsLockAndTextOverlay
    {
        get => (bool)GetValue(IsLockAndTextProperty);
        set => SetValue(IsLockAndTextProperty, value);
    }

    /// <summary>
    /// Defaults to true, so the tooltip shows unless the host turns it off.
    /// </summary>
    public bool IsTooltipVisible
    {
        get => (bool)GetValue(IsTooltipVisibleProperty);
        set => SetValue(IsTooltipVisibleProperty, value);
    }

    /// <summary>
    /// Defaults to the locked-function message and the discover-and-activate message, joined by a
    /// space and a line break.
    /// </summary>
    public string TooltipText
    {
        get { return (string)GetValue(TooltipTextProperty); }
        set { SetValue(TooltipTextProperty, value); }
    }
    #endregion

    public PlatinumOverlayUserControl()
    {
        InitializeComponent();
        // The view model is set only on the named inner element, so the control's own DataContext
        // is still inherited from its parent. Bindings the host places on these properties
        // therefore resolve against the parent's context.
        platinumOverlayMainUserControl.DataContext = new PlatinumOverlayViewModel();
    }
}
