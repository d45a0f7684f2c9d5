/*
 * Switches the main window content to a session's result screen, setting the selected patient
 * first. The one-argument overload picks the trial type to show, and both overloads end in
 * LoadSession. LoadSession resolves the spirometry or oximetry views from the dependency injector,
 * loads them by session id and hands them to MainUserControl.
 */
using BradeRio;
using System.Linq;
using DrataRa.Enums;
using DrataRa.Services;

namespace DrataRa.Helper.Utilities
{
    public static class SessionLoadUtility
    {
        public static void LoadSessionDetailsScreen(Session sessionToLoad)
        {
            // Oximetry is the fallback for every non-spirometry session. Spirometry picks BT, then
            // FVC, then VC, checking the whole Trials collection, so a session with no trials
            // gets VC.
            TrialTypeCode trialTypeCodeToLoad = TrialTypeCode.Oximetry;

            if (sessionToLoad.SessionType == SessionType.Spirometry)
            {
                if (sessionToLoad.Trials.Any(t => t.TrialType == TrialTypeCode.BT))
                {
                    trialTypeCodeToLoad = TrialTypeCode.BT;
                }
                else if (sessionToLoad.Trials.Any(t => t.TrialType == TrialTypeCode.FVC))
                {
                    trialTypeCodeToLoad = TrialTypeCode.FVC;
                }
                else
                {
                    trialTypeCodeToLoad = TrialTypeCode.VC;
                }
            }

            LoadSession(sessionToLoad, trialTypeCodeToLoad);
        }

        public static void LoadSessionDetailsScreen(Session sessionToLoad, TrialTypeCode trialType)
        {
            LoadSession(sessionToLoad, trialType);
        }

        private static void LoadSession(Session sessionToLoad, TrialTypeCode trialType)
        {
            SelectedPatientUtility.CurrentSelectedPatient = sessionToLoad.Patient!;
            // The event is raised with true for every session, and only the oximetry branch raises
            // it again with false, so after a spirometry load it stays true.
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IgnoreLastEventForDisconnectedDevicePopupClosing, true);

            switch (sessionToLoad.SessionType)
            {
                case BradeRio.SessionType.Spirometry:

                    // Data is loaded into each view before it becomes the main content. A session
                    // type other than these two changes no screen but still sets the patient and
                    // raises the event.
                    var spiroUserControl = DrataRaDependencyInjector.Instance.Resolve<Views.SpirometryUserControl>();

                    spiroUserControl.LoadData(trialType, sessionToLoad.Id);

                    Views.MainUserControl.Instance.ChangeMainContent(spiroUserControl);

                    break;

                case BradeRio.SessionType.Oximetry:

                    var oxiResultsUserControl = DrataRaDependencyInjector.Instance.Resolve<Views.OxiResultsUserControl>();

                    oxiResultsUserControl.InitializeData(sessionToLoad.Id);

                    var oximetryUserControl = DrataRaDependencyInjector.Instance.Resolve<Views.OximetryUserControl>();

                    oximetryUserControl.SetContent(oxiResultsUserControl);

                    Views.MainUserControl.Instance.ChangeMainContent(oximetryUserControl);

                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.IgnoreLastEventForDisconnectedDevicePopupClosing, false);

                    break;
            }
        }
    }
}
