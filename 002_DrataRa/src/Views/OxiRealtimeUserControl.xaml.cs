// Real-time oximetry test: the oximeter's signal and pulse, shown where the oximetry results stood.
namespace DrataRa.Views;

public partial class OxiRealtimeUserControl : DesertUserControl
{
    public OxiRealtimeUserControl()
    {
        InitializeComponent();
    }
}
