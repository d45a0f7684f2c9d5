/*
 * A collapsible header control that exposes its text, text colour, text alignment and a selected
 * flag as dependency properties, so the parent can bind them. A left-button release on the grid
 * flips the flag, and ChangeState sets it from code. Either path then plays a storyboard chosen by
 * the new state, so the visual always follows the flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;
using DrataRa.Views;

namespace DrataRa.Views;

public partial class AccordionUserControl : DesertUserControl
{
    /// <summary>
    /// Registered with a literal name rather than nameof, so the string must stay equal to the
    /// ControlText property name.
    /// </summary>
    public static readonly DependencyProperty ControlTextProperty = DependencyProperty.Register("ControlText", typeof(string), typeof(AccordionUserControl), new PropertyMetadata(""));
    public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(AccordionUserControl), new PropertyMetadata(false));
    public static readonly DependencyProperty TextForegroundProperty = DependencyProperty.Register(nameof(TextForeground), typeof(Brush), typeof(AccordionUserControl), new PropertyMetadata(Brushes.Black));
    public static readonly DependencyProperty HorizontalAlignmentTextProperty = DependencyProperty.Register(nameof(HorizontalAlignmentText), typeof(TextAlignment), typeof(AccordionUserControl), new PropertyMetadata(TextAlignment.Left));

    public AccordionUserControl() => InitializeComponent();

    public string ControlText
    {
        get { return (string)GetValue(ControlTextProperty); }
        set { SetValue(ControlTextProperty, value); }
    }

    public bool IsSelected
    {
        get { return (bool)GetValue(IsSelectedProperty); }
        set { SetValue(IsSelectedProperty, value); }
    }

    public Brush TextForeground
    {
        get { return (Brush)GetValue(TextForegroundProperty); }
        set { SetValue(TextForegroundProperty, value); }
    }

    public TextAlignment HorizontalAlignmentText
    {
        get { return (TextAlignment)GetValue(HorizontalAlignmentTextProperty); }
        set { SetValue(HorizontalAlignmentTextProperty, value); }
    }

    private void Grid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // The flag is flipped before ApplyAnimation runs, so the storyboard picked matches the new
        // state.
        IsSelected = !IsSelected;
        ApplyAnimation();
    }

    public void ChangeState(bool SelectedState)
    {
        // Returning early when the state is unchanged stops the storyboard from replaying when a
        // caller repeats the current state.
        if (IsSelected == SelectedState)
            return;
        IsSelected = SelectedState;
        ApplyAnimation();
    }

    private void ApplyAnimation()
    {
        // The storyboard is looked up on mainGrid by key; FindResource throws if the key cannot be
        // resolved.
        Storyboard storyboard = (Storyboard)(IsSelected ? mainGrid.FindResource("selectRotate") : mainGrid.FindResource("deselectRotate"));
        storyboard.Begin();
    }
}
