/*
 * Holds the state of a turbine selection popup. Choosing any TestTurbine value enables Confirm.
 * Confirm saves the choice, closes the popup and broadcasts two events, while Cancel only closes
 * the popup.
 */
using DrataRa.Helpers.Services;
using DrataRa.Services;
using DrataRa.Enums;
using SyviVia.Enums;

namespace DrataRa.ViewModels
{
    public class TurbineSelectionPopupViewModel : DesertViewModel
    {
        #region Private fields
        bool isConfirmEnabled;
        bool? _testTurbine;
        #endregion

        #region Public Properties
        public bool IsConfirmEnabled
        {
            get => isConfirmEnabled;
            set => ChangeProperty(ref isConfirmEnabled, value);
        }
        public bool? TestTurbine
        {
            get => _testTurbine;
            set
            {
                _testTurbine = value;
                // Any assignment enables confirmation, including null.
                IsConfirmEnabled = true;
            }
        }

        public bool IsRFIDDevice { get; }

        public bool IsRFIDTurbine { get; }
        #endregion

        #region Commands
        public SimpleCommand ConfirmCommand
        {
            get
            {
                // A new command is created on every read of the property.
                return new SimpleCommand(() =>
                {
                    // The stored value is the negation of TestTurbine: true saves false, false
                    // saves true, and null stays null.
                    SettingService.UpdateSetting(SettingKey.Selected_Turbine, true, TestTurbine != null ? !TestTurbine : null);
                    PopupUtility.ClosePopup();
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.ADD_SESSION_SHOW_TURBINE_COMPATIBILITY, null);
                    AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.RESET_LINEAR_GRAPH, true);
                });
            }
        }

        public SimpleCommand CancelCommand
        {
            get
            {
                return new SimpleCommand(() =>
                {
                    PopupUtility.ClosePopup();
                });
            }
        }

        public bool IsCancelEnabled { get; } = true;
        #endregion
    }

}
