/*
 * Border control that shows an oximetry trial sub type as upper-case text. Setting the SubTypeCode
 * dependency property runs a change callback, which writes the code's custom string, upper-cased,
 * into the inner text element.
 */
namespace DrataRa.Views
{
  using BradeRio;
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Box showing the sub type of an oximetry trial.
  /// </summary>
  public partial class OximetryTrialBox : Border
  {
    public TrialSubTypeCode SubTypeCode
    {
      get { return (TrialSubTypeCode)GetValue(SubTypeCodeProperty); }
      set { SetValue(SubTypeCodeProperty, value); }
    }

    public static readonly DependencyProperty SubTypeCodeProperty =
        DependencyProperty.Register("SubTypeCode", typeof(TrialSubTypeCode), typeof(OximetryTrialBox),
            new PropertyMetadata(TrialSubTypeCode.OxiMonitor, OnSubTypeCodeChanged));

    private static void OnSubTypeCodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if (d is OximetryTrialBox b)
      {
        if (e.NewValue is TrialSubTypeCode n)
        {
          b.text.Text = n.ToCustomString().ToUpper();
        }
      }
    }

    public OximetryTrialBox()
    {
      InitializeComponent();
    }
  }
}
