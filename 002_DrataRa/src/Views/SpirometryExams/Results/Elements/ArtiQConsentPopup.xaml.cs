// Consent asked before a session is sent to ArtiQ (DataContext: ArtiQConsentViewModel for the kind of sending).
using DrataRa.ViewModels;

namespace DrataRa.Views.SpirometryExams.Results.Elements;

public partial class ArtiQConsentPopup : DesertUserControl
{
    public ArtiQConsentPopup(ArtiQSendingSessionType sendingType)
    {
        InitializeComponent();
        DataContext = new ArtiQConsentViewModel { SessionType = sendingType };
    }
}
