/*
 * Runs a database import as a producer and consumer over a blocking collection. The database
 * raises events, and its packets are queued as they are read. A consumer loop on the thread pool
 * takes them one at a time, interprets and saves each, and advances the progress bar. The
 * completion event decides how the loop ends: success marks reading complete and closes the queue,
 * a read error closes it without that mark, and a stop or password problem cancels the shared
 * token. Subclasses hook in through HandlePacket, OnPacketCorrectlySaved and OnImportSuccessful.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using SyviVia.Interfaces.UnitOfWork;
using BradeRio;
using SeltaVel;
using ZalvaZa;
using VeldaTia;
using ValneviaUtilities;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Helper.Utilities;
using DrataRa.Services;
using DrataRa.Services.DbAppContextFactory.Interface;
using DrataRa.Views;
using AppResources = DrataRa.Properties.AppResources;
using AppResources1 = DrataRa.Properties.AppResources1;
using UserMessages = DrataRa.Properties.UserMessages;

namespace DrataRa.ViewModels
{
    public abstract class ZalvaZaDatabaseOverlayViewModel : ArchiveImportOverlayViewModel
    {
        private bool _isCancelButtonEnabled;

        /// <summary>
        ///     ShowPopUp
        ///     Defines if show the popup or not at the end of the import
        /// </summary>
        private bool ShowPopUp { get; set; } = true;

        /// <summary>
        ///     SelectedDatabase
        /// </summary>
        protected abstract IDatabase SelectedDatabase { get; }

        /// <summary>
        ///     DataPackets
        /// </summary>
        protected BlockingCollection<DatabasePacket> DataPackets { get; } = new();

        /// <summary>
        ///     TokenSource
        /// </summary>
        protected CancellationTokenSource TokenSource { get; } = new();

        /// <summary>
        ///     DbReadingCompleted
        /// </summary>
        private bool DbReadingCompleted { get; set; }

        /// <summary>
        ///     CancelCommand
        /// </summary>
        /// <value>The button command.</value>
        public SimpleCommand CancelCommand => new SimpleCommand(OnStopPressed);

        /// <summary>
        ///     ConfirmCommand
        /// </summary>
        /// <value>The button command.</value>
        public new SimpleCommand ConfirmCommand => new SimpleCommand(() => { PopupUtility.ClosePopup(false); });

        /// <summary>
        ///     TakenPacket
        /// </summary>
        protected int TakenPacket { get; set; }

        /// <summary>
        ///     TotalPacketNumber
        /// </summary>
        protected int TotalPacketNumber { get; set; }

        public bool IsCancelButtonEnabled
        {
            get => _isCancelButtonEnabled;
            set => ChangeProperty(ref _isCancelButtonEnabled, value);
        }


        /// <summary>
        ///     Starts the operation.
        /// </summary>
        internal virtual Task StartOperation(bool withPopUp = true)
        {
            // ShowPopUp only controls the success popup; failure and cancel outcomes are always
            // shown. Handlers are subscribed and the consumer is started before StartImport, so no
            // early event or packet is missed.
            ShowPopUp = withPopUp;
            SelectedDatabase.OnDatabaseImportStart += OnDatabaseImportStart;
            SelectedDatabase.OnDatabasePacketImported += OnDatabasePacketImported;
            SelectedDatabase.OnDatabaseImportComplete += OnDatabaseImportComplete;
            SelectedDatabase.OnDatabasePacketProgress += OnDatabasePacketProgress;
            SelectedDatabase.OnDatabaseImportStoppedAtStart += OnDatabaseImportStoppedAtStart;
            _ = Task.Run(SaveImportedDatabasePackets);
            SelectedDatabase.StartImport();
            return Task.CompletedTask;
        }

        /// <summary>
        ///     On stop pressed.
        /// </summary>
        protected void OnStopPressed()
        {
            // Cancelling the token first makes a consumer that is blocked in TryTake throw
            // OperationCanceledException, which ends the loop with the cancelled outcome; the
            // database is then told to stop reading.
            TokenSource.Cancel();
            SelectedDatabase.StopImport();
            PopupUtility.ClosePopup(false);
        }

        /// <summary>
        ///     On database import start.
        /// </summary>
        protected virtual void OnDatabaseImportStart(object sender, DatabaseImportStartInfo e)
        {
            // PacketsToImport is the number of packets still to read, and HandlePacket uses it in
            // its progress formula; cancelling is allowed only from this point on.
            TotalPacketNumber = e.PacketsToImport;
            IsCancelButtonEnabled = true;
        }

        /// <summary>
        ///     On database packet imported.
        /// </summary>
        protected virtual void OnDatabasePacketImported(object sender, DatabasePacket e)
        {
            // Once the queue has been closed and drained, any further packets are dropped.
            if (DataPackets.IsCompleted == false) DataPackets.Add(e);
        }

        /// <summary>
        ///     On database import complete.
        /// </summary>
        protected virtual void OnDatabaseImportComplete(object sender, DatabaseImportCompleteInfo e)
        {
            switch (e.ImportCompleteStatus)
            {
                // A password problem cancels the consumer and shows an attention message.
                case ImportStatus.InvalidPasswordBoundary:
                    TokenSource.Cancel();
                    ManageOutcome(OutcomeType.ATTENTION, AppResources1.ImportDbMothintToImport);
                    break;
                // A read error closes the queue without setting DbReadingCompleted, so after the
                // queued packets are saved the loop reports failure.
                case ImportStatus.StoppedByError:
                    DataPackets.CompleteAdding();
                    break;
                case ImportStatus.CompleteSuccefully:
                    // The flag is set before CompleteAdding so the consumer already sees it when
                    // its loop ends.
                    DbReadingCompleted = true;
                    DataPackets.CompleteAdding();
                    UpdateOximetryTrialToNewVersion();
                    break;
                case ImportStatus.StoppedByUser:
                    TokenSource.Cancel();
                    break;
                case ImportStatus.None:
                default:
                    break;
            }
        }

        private static void UpdateOximetryTrialToNewVersion()
        {
            // The oximetry upgrade is queued on the UI dispatcher and not awaited, so the consumer
            // does not wait for it.
            Application.Current.Dispatcher.BeginInvoke(async () =>
            {
                await StartupExtensions.UpgradeOximetryTestToNewVersion(DrataRaDependencyInjector.Instance.Resolve<IAppContextFactory>().GetAppContext(), true);
            });
        }

        protected virtual void OnDatabasePacketProgress(object sender, DatabasePacketProgress e)
        {
        }

        protected virtual void OnDatabaseImportStoppedAtStart(object sender, DatabaseImportStoppedAtStart e)
        {
            // The import never started, so the failure popup replaces the progress overlay.
            ManageOutcome(OutcomeType.FAILURE, UserMessages.Database_Version_Error);
        }

        /// <summary>
        ///     Savings the data to database.
        /// </summary>
        protected virtual async void SaveImportedDatabasePackets()
        {
            // After five seconds the bar is raised to 2 if it is still lower, so a slow first
            // packet still shows some progress; a higher value is left alone.
            _ = Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(5));
                _ = AsyncUtility.DoOnMainThread(() =>
                {
                    if (ProgressBarValue < 2)
                        ProgressBarValue = 2;
                });
            });
            while (!DataPackets.IsCompleted)
            {
                try
                {
                    // With a timeout of -1, TryTake waits without limit. It returns a packet,
                    // returns false once the queue is closed and empty, or throws on cancellation.
                    // Packets are handled strictly one after another.
                    if (DataPackets.TryTake(out var currPacket, -1, TokenSource.Token))
                        await HandlePacket(currPacket);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation ends the loop at once and leaves any queued packets unsaved.
                    // The signal and navigation views are refreshed before the cancelled popup.
                    Console.WriteLine("Operation aborted");
                    _ = AsyncUtility.DoOnMainThread(() =>
                    {
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OXIMETRY_SIGNAL_CHANGED);
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SPIRAL_SIGNAL_CHANGED);
                        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(
                            DesertEvent.NAVIGATION_BUTTONS_CHANGED, true);
                    });
                    ManageOutcome(OutcomeType.CANCELLED, AppResources.ProcessCancelByTheUser);
                    return;
                }
                catch (Exception exception)
                {
                    // Other errors are reported and the loop moves on to the next packet, so one
                    // failed packet neither stops the import nor advances the progress bar.
                    ValneviaExceptionHandler.ManageException(exception, true);
                }
            }

            // Reached only when the queue is closed and empty; the views are told to refresh in
            // every case.
            _ = AsyncUtility.DoOnMainThread(() =>
            {
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.OXIMETRY_SIGNAL_CHANGED);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SPIRAL_SIGNAL_CHANGED);
                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.NAVIGATION_BUTTONS_CHANGED,
                    true);
            });
            // Success requires the completion flag, so a read error reports failure even if many
            // packets were saved. The success hook runs on the thread pool and is awaited before
            // the popup appears.
            if (DbReadingCompleted)
            {
                await Task.Run(OnImportSuccessful);
                if (ShowPopUp)
                {
                    ManageOutcome(OutcomeType.SUCCESS,
                        AppResources1.ImportDbCompleted
                        + "\n\r"
                        + AppResources.NowSearchNewPatientOrTestInTheList);
                }
            }
            else
            {
                ManageOutcome(OutcomeType.FAILURE, AppResources1.ImportDbError);
            }
        }

        /// <summary>
        ///     Handles the packet.
        /// </summary>
        /// <param name="currPacket">Curr packet.</param>
        protected virtual async Task HandlePacket(DatabasePacket currPacket)
        {
            // StartPacketId is converted to an int through its string form; a non-numeric value
            // throws here, before anything is saved.
            var startPacket = Convert.ToInt32($"{currPacket.StartPacketId}");

            var config = DeviceAndInterpretationUtility.GetInterpretationConfiguration(false, AtsStandard.ATS_2015);

            // Interpretation runs on the whole packet before it is saved.
            await new VeldaTiaService(currPacket.ArchivePacket, null, null, config)
                .GetSessionsInterpretationAsync(true);
            // A new unit of work is resolved for each packet and disposed in finally, whatever the
            // outcome.
            var dbArchiveWorkerService = DrataRaDependencyInjector.Instance.Resolve<IArchiveUnitOfWork>();
            try
            {
                // Only a positive result from SaveArchive counts as saved and lets a subclass
                // record the resume point. Memory cleanup and progress run either way, unless the
                // save throws.
                if (await dbArchiveWorkerService.SaveArchive(currPacket.ArchivePacket, OriginType.ImportedFromLegacyWinspiroPro) > 0)
                {
                    OnPacketCorrectlySaved(currPacket);
                }

                CleanMemory(currPacket);

                // Progress counts the packets done before this run as already finished. Example:
                // resuming at packet 10 with 40 still to import, after 5 packets the bar is
                // (10+5)/(10+40)*100 = 30; starting at 0 with 4 packets, each packet adds 25.
                TakenPacket++;
                // TotalPacketNumber corrisponde al numero di pacchetti da importare 
                ProgressBarValue = (int)((startPacket + TakenPacket) / (double)(startPacket + TotalPacketNumber) * 100);
            }
            finally
            {
                dbArchiveWorkerService?.Dispose();
            }
        }

        /// <summary>
        /// Called when packet correctly saved.
        /// </summary>
        /// <param name="currPacket">The curr packet.</param>
        protected virtual void OnPacketCorrectlySaved(DatabasePacket currPacket)
        {
        }

        protected virtual void OnImportSuccessful()
        {
        }

        private void ManageOutcome(OutcomeType outcome, string text)
        {
            // On the UI thread, the outcome view is built, the current popup is closed and the
            // outcome is shown in its place.
            AsyncUtility.DoOnMainThread(() =>
            {
                OutcomePopupViewModel outcomePopupViewModel = new(outcome,
                    AppResources.ImportDBFromFile,
                    text);
                var outCome = new OutcomePopup { DataContext = outcomePopupViewModel };
                PopupUtility.ClosePopup(false);
                PopupUtility.ShowNewPopup(outCome, PopupType.GENERAL_POPUP);
            });
        }

        private void CleanMemory(DatabasePacket currPacket)
        {
            // Empties the curve points, the trials and the patient link of every session once the
            // packet has been saved, so it no longer holds large data; the packet must not be used
            // afterwards.
            foreach (var s in currPacket.ArchivePacket.Sessions)
            {
                foreach (var t in s.Trials)
                {
                    t.CurvePoints.Clear();
                    t.CurvePoints = null;
                }

                s.Trials.Clear();
                s.Trials = null;
                s.Patient = null;
            }
        }
    }
}
