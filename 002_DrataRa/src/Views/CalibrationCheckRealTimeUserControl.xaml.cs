/*
 * Hosts real-time calibration checking with no code beyond loading its markup.
 */
#nullable disable
namespace DrataRa.Views;

public partial class CalibrationCheckRealTimeUserControl : DesertUserControl
{
  public CalibrationCheckRealTimeUserControl() => this.InitializeComponent();
}
