/*
 * Chart legend that passes two kinds of user input on to whatever hosts it. A click on the zoom
 * element runs the ZoomClick action, which is supplied through a dependency property. Selection
 * changes in the embedded SwitchDoubleButton are raised again as OnSwitchChanged.
 * ChartLegendMargin exposes a bindable margin that defaults to 25,10,25,0.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace DrataRa.Views;

public partial class ChartLegendZoomIn : BaseChartLegend
{
    public static readonly DependencyProperty ChartLegendMarginProperty = DependencyProperty.Register("ChartLegendMargin", typeof(Thickness), typeof(ChartLegendZoomIn), new PropertyMetadata(new Thickness(25, 10, 25, 0)));

    /// <summary>
    /// Null by default, so zoom clicks do nothing until a host assigns an action.
    /// </summary>
    public static readonly DependencyProperty ZoomClickProperty = DependencyProperty.Register("ZoomClick", typeof(Action), typeof(ChartLegendZoomIn), new PropertyMetadata(null));
    public Thickness ChartLegendMargin
    {
        get { return (Thickness)GetValue(ChartLegendMarginProperty); }
        set { SetValue(ChartLegendMarginProperty, value); }
    }
    public Action ZoomClick
    {
        get { return (Action)GetValue(ZoomClickProperty); }
        set { SetValue(ZoomClickProperty, value); }
    }
    public event Action<bool, bool> OnSwitchChanged;
    public ChartLegendZoomIn()
    {
        InitializeComponent();
        // Hooked once at construction so that the switch's selection reaches subscribers of
        // OnSwitchChanged.
        SwitchDoubleButton.OnSelectionChanged += OnSwitchButtonSelect;
    }
    private void OnZoomClick(object sender, MouseButtonEventArgs e)
    {
        ZoomClick?.Invoke();
    }

    private void OnSwitchButtonSelect(bool leftButtonSelected,bool noParam)
    {
        OnSwitchChanged?.Invoke(leftButtonSelected, noParam);
    }
}
