/*
 * Represents one patient row in a list as plain settable properties for the patient and the
 * session. Four commands each raise a matching event carrying the row's Id, so a subscriber
 * decides what deleting, opening the last test or moving the row means.
 */
using System;

namespace DrataRa.ViewModels.PatientList {
    public class SelectedItem : DesertViewModel
    {
        public int Id { get; set; }
        public string CompleteName { get; set; } = string.Empty;

        public string CompleteNameAsInDatabase { get; set; } = string.Empty;

        public string SessionInfo { get; set; } = string.Empty;

        public string NameIntitials { get; set; } = string.Empty;

        public string Gender { get; set; } = string.Empty;

        public string Code { get; set; } = string.Empty;

        public string YearsOld { get; set; } = string.Empty;

        public string Company { get; set; } = string.Empty;

        public int SessionId { get; set; }

        public bool IsTestView { get; set; }
        public int Order { get; set; }
        public DateTime DateOfBirth { get; set; }

        public string DateOfBirthText {
            get {
                // Uses the current culture's short date pattern; an unset DateOfBirth is
                // DateTime's default in year 1.
                return DateOfBirth.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
            }
        }

        public bool ShowThreePointMenu { get; set; }

        /// <summary>
        /// Each read builds a new SimpleCommand bound to Delete.
        /// </summary>
        public SimpleCommand DeleteCommand {
            get {
                return new SimpleCommand(Delete);
            }
        }

        public SimpleCommand GotoLastTestCommand {
            get {
                return new SimpleCommand(GotoLastTest);
            }
        }

        public SimpleCommand MoveForwardCommand {
            get {
                return new SimpleCommand(MoveForward);
            }
        }

        public SimpleCommand MoveBackwardCommand {
            get {
                return new SimpleCommand(MoveBackward);
            }
        }

        /// <summary>
        /// The events pass only Id, so a handler must find the row itself.
        /// </summary>
        public event Action<int> OnDelete;
        public event Action<int> OnGotoLastTest;
        public event Action<int> OnMoveForward;
        public event Action<int> OnMoveBackward;

        /// <summary>
        /// With no subscriber the null-conditional invoke does nothing, and the same holds for the
        /// other three handlers.
        /// </summary>
        private void Delete() {
            OnDelete?.Invoke(Id);
        }

        private void GotoLastTest() {
            OnGotoLastTest?.Invoke(Id);
        }

        private void MoveForward() {
            OnMoveForward?.Invoke(Id);
        }

        private void MoveBackward() {
            OnMoveBackward?.Invoke(Id);
        }
    }
}
