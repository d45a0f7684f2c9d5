/*
 * Shows one spirometry trial as a bordered box whose look depends on whether the trial has a
 * pre/post code. Setting PrePostTrialCode runs a callback that passes the new value to UpdateUI.
 * With no code, UpdateUI greys the box, empties the label and disables the link; otherwise it
 * whites the box, labels it and enables the link.
 */
#region Using Directives

using System.Windows;
using System.Windows.Controls;
using BradeRio;

#endregion


namespace DrataRa.Views;

/// <summary>
/// Interaction logic for SpirometryTrialBox.xaml
/// </summary>
public partial class SpirometryTrialBox : Border
{
    /// <summary>
    /// The registered name is TrialTypeText, matching the wrapper property, even though the field
    /// is called TextProperty.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
        nameof(TrialTypeText), typeof(string), typeof(SpirometryTrialBox), new PropertyMetadata(""));

    public static readonly DependencyProperty TrialTypeProperty = DependencyProperty.Register(
        nameof(TrialType), typeof(TrialTypeCode), typeof(SpirometryTrialBox));

    /// <summary>
    /// The default is null, and the callback runs only when the value changes, so a box never given
    /// a code keeps the look its XAML sets.
    /// </summary>
    public static readonly DependencyProperty PrePostTrialProperty = DependencyProperty.Register(
        nameof(PrePostTrialCode), typeof(PrePostTrialCode?), typeof(SpirometryTrialBox),
        new PropertyMetadata(null, OnPrePostTrialCodeChanged));

    public SpirometryTrialBox()
    {
        InitializeComponent();
    }

    public string TrialTypeText
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public TrialTypeCode TrialType
    {
        get => (TrialTypeCode)GetValue(TrialTypeProperty);
        set => SetValue(TrialTypeProperty, value);
    }

    public PrePostTrialCode? PrePostTrialCode
    {
        get => (PrePostTrialCode?)GetValue(PrePostTrialProperty);
        set => SetValue(PrePostTrialProperty, value);
    }

    private static void OnPrePostTrialCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is SpirometryTrialBox trialBox)
        {
            // The new value arrives boxed, and the nullable cast turns a cleared value into null,
            // which UpdateUI treats as no trial.
            trialBox.UpdateUI(e.NewValue as PrePostTrialCode?);
        }
    }

    private void UpdateUI(PrePostTrialCode? prePostTrialCode)
    {
        if (prePostTrialCode == null)
        {
            Background = ResourcesUtility.FirstSystemBrush;
            BorderBrush = ResourcesUtility.SecondSystemBrush;
            text.Foreground = ResourcesUtility.SecondSystemBrush;

            prePostText.Text = "";
            hyperLinkToTest.IsEnabled = false;
            return;
        }

        Background = ResourcesUtility.WhiteBrush;
        BorderBrush = ResourcesUtility.SecondSystemBrush;
        text.Foreground = ResourcesUtility.ThirdSystemBrush;

        // The label gets a leading space, so a Post trial shows a space followed by the POST
        // resource string.
        prePostText.Text = " " + prePostTrialCode switch
        {
            BradeRio.PrePostTrialCode.Pre => Properties.AppResources.PRE,
            BradeRio.PrePostTrialCode.Post => Properties.AppResources.POST,
            BradeRio.PrePostTrialCode.BRCH => Properties.AppResources4.BRCH
        };

        hyperLinkToTest.IsEnabled = true;
    }
}
