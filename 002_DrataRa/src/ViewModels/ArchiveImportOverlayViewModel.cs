using System.Linq;
using ZalvaZa;
using DrataRa.Model.Services;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Views;
using ValneviaUtilities;

namespace DrataRa.ViewModels
{
    /// <summary>
    /// Base of the overlays that import an archive from another database: the chosen file, the progress bar and the
    /// outcome popup that replaces the overlay at the end.
    /// </summary>
    public abstract class ArchiveImportOverlayViewModel : DesertViewModel
    {
        private int _progressBarValue;

        /// <summary>The database file the user chose.</summary>
        public FileDialogResult ImportFileChoiceResult { get; set; }

        public int ProgressBarValue
        {
            get => _progressBarValue;
            set => ChangeProperty(ref _progressBarValue, value);
        }

        public SimpleCommand ConfirmCommand => new SimpleCommand(() => PopupUtility.ClosePopup(true));

        /// <summary>Closes the progress overlay and shows the outcome of the import.</summary>
        protected void ManageOutcome(OutcomeType outcome, string text)
        {
            _ = AsyncUtility.DoOnMainThread(() =>
            {
                var popup = new OutcomePopup { DataContext = new OutcomePopupViewModel(outcome, AppResources.ImportArchive, text) };
                PopupUtility.ClosePopup();
                PopupUtility.ShowNewPopup(popup);
            });
        }

        /// <summary>Drops the curves of a saved packet, so that a long import does not keep every curve in memory.</summary>
        protected static void CleanMemory(DatabasePacket packet)
        {
            foreach (var trial in packet.ArchivePacket.Sessions.SelectMany(s => s.Trials))
            {
                trial.CurvePoints?.Clear();
            }
            packet.ArchivePacket.Sessions.Clear();
        }
    }
}
