/*
 * Static holder for the currently selected patient and session. Setting a patient clears the
 * session when the patient changes or becomes null, then broadcasts SELECTED_PATIENT_CHANGED with
 * the new value on every set. The session setter refuses to keep a session while no patient is
 * selected.
 */
using BradeRio;
using DrataRa.Enums;
using DrataRa.Services;

namespace DrataRa.Services
{
    internal static class SelectedPatientUtility
    {
        private static Patient _currentSelectedPatient;

        internal static Patient CurrentSelectedPatient
        {
            get { return _currentSelectedPatient; }
            set
            {
                // The null case is handled separately, so a null-to-null assignment still clears
                // the session.
                if (value == null)
                    CurrentSelectedSession = null;
                if (value != _currentSelectedPatient)
                    CurrentSelectedSession = null;

                // The session is cleared before the new patient is stored.
                _currentSelectedPatient = value;

                AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SELECTED_PATIENT_CHANGED, value);
            }
        }

        internal static bool IsMultiSelection { get; set; }

        private static Session _currentSelectedSession;
        internal static Session CurrentSelectedSession
        {
            get
            {
                return _currentSelectedSession;
            }
            set
            {
                // Returns early only when both sessions exist with the same Id, keeping the
                // existing object. Null to null falls through and assigns null, and null against a
                // session counts as a change.
                if (!(_currentSelectedSession == null && value == null) && _currentSelectedSession?.Id == value?.Id)
                    return;

                _currentSelectedSession = value;

                // non è possibile selezionare una sessione senza un paziente
                // dunque azzero la sessione
                if (value != null && CurrentSelectedPatient == null)
                    _currentSelectedSession = null;
            }


        }
    }
}
