using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Services;
using DrataRa.ViewModels.Import;
using SyviVia.Enums;
using DrataRa.Views.Import;

namespace DrataRa.ViewModels
  {
    public class ImportDatabaseQuestionViewModel : DesertViewModel
      {
        // the variable _doNotAskAgain stored the setting for this window for user
        // this setting is stored with the invert value. Cause the message say
        // NADB (Not Ask Again Database). Thus the operator "!" during get/set
        private bool _doNotAskAgain = !SettingService.GetBoolean (SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import, false);
        // but the visual checkbox toggle the correct one
        public bool DoNotAskAgain
          {
            get => _doNotAskAgain;
            set
              {
                ChangeProperty(ref _doNotAskAgain, value);
                SettingService.UpdateSettingAsync(SettingKey.Ask_For_WinspiroPro_Legacy_Database_Import, true, !value); // change the db Not Ask Again Database
              }
          }

        #region Commands


        public SimpleCommand CheckCommand => new SimpleCommand
          (
          () =>
          {
              DoNotAskAgain = !DoNotAskAgain; // toggle the checkbox's state
          }
          );

        public SimpleCommand ExitCommand => new SimpleCommand
          (
          () =>
          {
              // close the current popup window
              PopupUtility.ClosePopup (false);
          }
          );

        public SimpleCommand StartImportCommand => new SimpleCommand
          (
          () =>
          {

              var importUserControl = new ImportDatabaseInfoChoiceUserControl ();

              // create a new instance of the database manager list 
              importUserControl.DataContext = new ImportDbListViewModel ()
                {
                  IsStartupDbImport = true,
                };

              // close the current popup window  
              PopupUtility.ClosePopup (false); // if a popup is open it is closed  

              // if a popup is open it is closed and replaced with the new one
              PopupUtility.ShowNewPopup (importUserControl, PopupType.IMPORTDATABASE_POPUP);
          }
          );

          #endregion
  }
}
