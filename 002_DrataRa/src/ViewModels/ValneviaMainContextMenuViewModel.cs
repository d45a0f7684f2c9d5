/*
 * Drives the main hamburger menu. Each command usually raises CloseMenu and then opens a popup, a
 * dialog or a longer flow such as backup, interoperability, logout or switching between net and
 * local mode. Which entries show is held in the *Hidden properties. These are recomputed from the
 * net user's admin rights or from the customization file, at construction and whenever a
 * custom-file change arrives through the app event or CustomizationService's static event. The
 * version switch and logout flows persist state first and restart the application only when that
 * succeeded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using SyviVia;
using SyviVia.Enums;
using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Helpers.Utilities;
using DrataRa.Interfaces;
using DrataRa.Properties;
using DrataRa.Services;
using DrataRa.Services.Customization;
using DrataRa.Views;
using DrataRa.ViewModels.Backup;
using DrataRa.ViewModels.Login;
using AboutUserControl = DrataRa.Views.AboutUserControl;
using System.Threading.Tasks;
using DrataRa.Helper.Utilities;
using DrataRa.Helper.GlobalVariables;
using DrataRa.Views.Interoperability;
using Input = System.Windows.Input;
using GaltaTia.Enums;
using System.Diagnostics;
using PelnoRia.DbContexts;
using PelnoRia.Models;
using DrataRa.Views.UserAgreement;
using DrataRa.Views.Feedback;

namespace DrataRa.ViewModels
{
  internal class ValneviaMainContextMenuViewModel : DesertViewModel
  {
    #region Constructor  
    /// <summary>
    /// Order matters here. UpdateMenuContentVisibility may set SwitchVersionHidden from
    /// customization, but CheckForSwitchNetLocalVisibility runs last and overwrites it, so right
    /// after construction that flag depends only on IsPlatinumVersion. The static
    /// CustomFileObjectChanged handler attached here is removed again in OnViewUnloaded.
    /// </summary>
    public ValneviaMainContextMenuViewModel(IDesertWebApiService webService)
    {
      _webService = webService;
      AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.MENU_BUTTON_VALIDATE_CHANGED, this);
      AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.HELP_COMMAND, this);
      AppEventsNotificationCenter<DesertEvent>.SubscribeToEvent(DesertEvent.CUSTOM_FILE_OBJECT_CHANGED, this);
      CustomizationService.CustomFileObjectChanged += CustomFileObjectChangedHandler;
      UpdateMenuContentVisibility();
      // The label offers the opposite of the running mode; for example, a net instance shows the
      // switch-to-local text.
      SwitchVersionLabel = VersionUtility.IsNetVersion ? AppResources4.SwitchToLocalVersion : AppResources4.SwitchToNetVersion;
      CheckForSwitchNetLocalVisibility();
    }
    #endregion

    #region Events
    /// <summary>
    /// Raised by most actions before they open anything (OpenMyValnevia raises it last) so the view
    /// can collapse the menu; it is null when nobody listens, hence the ?.Invoke calls.
    /// </summary>
    public event Action CloseMenu;
    #endregion

    #region Commands
    /// <summary>
    /// Every getter builds a fresh command object on each read. RelayCommand variants pass the
    /// bound command parameter to their action, while SimpleCommand variants take none.
    /// </summary>
    public RelayCommand ChangeAccountCommand
    {
      get { return new RelayCommand(ChangeAccount); }
    }

    public SimpleCommand InteroperabilityCommand
    {
      get { return new SimpleCommand(Interoperability); }
    }

    public SimpleCommand SwitchNetLocalVersionCommand
    {
      get { return new SimpleCommand(SwitchNetLocalVersion); }
    }

    public SimpleCommand BackupCommand
    {
      get { return new SimpleCommand(Backup); }
    }

    public SimpleCommand RestoreCommand
    {
      get { return new SimpleCommand(Restore); }
    }

    public SimpleCommand ImportArchiveCommand
    {
      get { return new SimpleCommand(ImportArchive); }
    }

    public SimpleCommand ExportArchiveCommand
    {
      get { return new SimpleCommand(ExportArchive); }
    }

    public SimpleCommand FeedBackCommand
    {
      get { return new SimpleCommand(FeedBack); }
    }

    public SimpleCommand AboutCommand
    {
      get { return new SimpleCommand(About); }
    }

    public SimpleCommand CheckForUpdatesCommand
    {
      get { return new SimpleCommand(CheckForUpdates); }
    }

    public RelayCommand CloseCommand
    {
      get { return new RelayCommand(Close); }
    }

    public SimpleCommand InsertLicenseCommand
    {
      get { return new SimpleCommand(InsertLicense); }
    }

    public SimpleCommand GoPlatinumCommand
    {
      get { return new SimpleCommand(BuyPlatinum); }
    }

    public SimpleCommand IsSecondOpinionAvailableCommand
    {
      // Runs the second-opinion account status check without raising CloseMenu.
      get { return new SimpleCommand(async () => await SecondOpinionVariables.CheckSecondOpinionAccountStatus()); }
    }

    public SimpleCommand RecoveryPatientsAndSessionsCommand
    {
      get { return new SimpleCommand(RecoveryPatientsAndSessions); }
    }   

    public SimpleCommand LogOutCommand
    {
      get { return new SimpleCommand(LogOut); }
    }  

    public SimpleCommand OpenMyValneviaAccountCommand
    {
      get { return new SimpleCommand(OpenMyValnevia); }
    }
    
    public SimpleCommand ShowValneviaSpiroNetSuperAdminHelpCommand
    {
      get { return new SimpleCommand(ShowValneviaSpiroNetSuperAdminHelp); }
    }
    #endregion

    #region Application Events Change Handling  
    /// <summary>
    /// Base handling runs first. The HELP_COMMAND case casts parameter to KeyEventArgs, so that
    /// event must carry one. It also requires Control alone: Ctrl+F1 opens the assistance chooser,
    /// while Ctrl+Shift+F1 or plain F1 does nothing.
    /// </summary>
    public override void OnEventChanged(DesertEvent appEvent, object parameter)
    {
      base.OnEventChanged(appEvent, parameter);
      switch (appEvent)
      {
        case DesertEvent.MENU_BUTTON_VALIDATE_CHANGED:
          CheckForSwitchNetLocalVisibility();
          break;
        case DesertEvent.CUSTOM_FILE_OBJECT_CHANGED:
          UpdateMenuContentVisibility();
          break;

        case DesertEvent.HELP_COMMAND:
          if (((KeyEventArgs)parameter).Key == Input.Key.F1 && Input.Keyboard.Modifiers == ModifierKeys.Control)
          {
            PopupUtility.ShowNewPopup(new AssistanceChooseOption(), PopupType.GENERAL_POPUP);
          }

          break;
      }
    }
    #endregion

    #region Admin management

    /// <summary>
    /// True for admin-type users and for super users of any type. It is read live from UserService
    /// on each access, but the visibility flags computed from it change only when they are
    /// recomputed.
    /// </summary>
    public bool IsAdmin => UserService.Instance.User.UserType == UserType.Admin || UserService.Instance.User.IsSuperUser;

    #endregion

    public bool IsPlatinumVersion => VersionUtility.IsPlatinumVersion;

    /// <summary>
    /// Constant false, so the !IsDevelopingMode defaults below always hide the Artiq and
    /// second-opinion entries in local mode.
    /// </summary>
    public bool IsDevelopingMode => false;

    #region Actions

    /// <summary>
    /// With password protection active, the login flow runs, the archive menu item is selected and
    /// the current popup is closed. Otherwise the user is asked to turn protection on. On consent
    /// the setting is saved first, then the same login and archive steps run without closing a
    /// popup; on refusal nothing else happens.
    /// </summary>
    private void ChangeAccount(object param)
    {
      CloseMenu?.Invoke();

      if (SettingService.GetBoolean(SettingKey.Is_Password_Protected_Mode_Active, false))
      {
        LoginWindowsManager.ManageUserLogin();
        AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SELECT_MENU_ITEM, MainMenuItem.ARCHIVE);
        PopupUtility.ClosePopup();
      }
      else
      {
        if (ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources.NoPasswordProtectionDoYouWantActivate, AppResources.Activate))
        {
          SettingService.UpdateSetting(SettingKey.Is_Password_Protected_Mode_Active, true, true);
          LoginWindowsManager.ManageUserLogin();
          AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.SELECT_MENU_ITEM, MainMenuItem.ARCHIVE);
        }
      }
    }

    /// <summary>
    /// Opens the recovery sessions popup.
    /// </summary>
    private void RecoveryPatientsAndSessions()
    {
      CloseMenu?.Invoke();
      PopupUtility.ShowNewPopup(new RecoveryPatientsUserControl(), PopupType.CENTER_WINDOW);
    }

    /// <summary>
    /// Opens the editor matching the saved connection's provider; a stored id of 0 or less skips
    /// the database entirely. HL7 connections qualify only if created after 2019. One created in
    /// 2019 matches none of the checks and ends in the generic EHR manager, as do unknown providers
    /// and an id with no row. Only on that fall-through path are the tracked entities cleared and
    /// the context handed to EnqueueDbContext before the manager opens.
    /// </summary>
    private void Interoperability()
    {
      CloseMenu?.Invoke();
      var connectionId = SettingService.GetSingleInteger(SettingKey.Interoperability_Connection_Id);
      if (connectionId > 0)
      {
        var context = DrataRaDependencyInjector.Instance.Resolve<ValneviaDbContext>();
        var connection = context.InteroperabilityConnections.Find(connectionId);
        if (connection?.Provider == ValneviaSupportedProvider.VALNEVIA_HL7 && connection.CreationDate.Year > 2019)
        {
          PopupUtility.PushPopup(new CustomInteroperabilityUserControl(connectionId), PopupType.GENERAL_POPUP);
          return;
        }
        if (connection?.Provider == ValneviaSupportedProvider.ATHENA_HEALTH)
        {
          PopupUtility.PushPopup(new EHRConnectionUserControl(connectionId), PopupType.GENERAL_POPUP);
          return;
        }
        if (connection?.Provider == ValneviaSupportedProvider.DDS)
        {
          PopupUtility.PushPopup(new DDSConnectionUserControl(connectionId), PopupType.GENERAL_POPUP);
          return;
        }
        if (connection?.Provider == ValneviaSupportedProvider.DORTARIO)
        {
          PopupUtility.PushPopup(new DortarioConnectionUserControl(connectionId), PopupType.GENERAL_POPUP);
          return;
        }

        context.ChangeTracker.Clear();
        DrataRaDependencyInjector.Instance.EnqueueDbContext(context);

      }
      PopupUtility.PushPopup(new EHRManagerUserControl(), PopupType.GENERAL_POPUP);
    }

    /// <summary>
    /// Admins start the backup flow. Other users get an empty general popup opened around the
    /// no-privileges modal, and it is closed again once ShowModal returns.
    /// </summary>
    private void Backup()
    {
      CloseMenu?.Invoke();
      if (IsAdmin)
      {
        new BackupRestoreViewModel().LaunchBackup();
      }
      else
      {
        PopupUtility.ShowNewPopup(null, PopupType.GENERAL_POPUP);
        ValneviaMessageBox.Instance.ShowModal(AppResources.NoPrivilegesNeedAdmin);
        PopupUtility.ClosePopup();
      }
    }

    /// <summary>
    /// Uses the same admin gate and refusal path as Backup, but starts the restore flow instead.
    /// </summary>
    private void Restore()
    {
      CloseMenu?.Invoke();
      if (IsAdmin)
      {
        new BackupRestoreViewModel().LaunchRestore();
      }
      else
      {
        PopupUtility.ShowNewPopup(null, PopupType.GENERAL_POPUP);
        ValneviaMessageBox.Instance.ShowModal(AppResources.NoPrivilegesNeedAdmin);
        PopupUtility.ClosePopup();
      }
    }

    private void ImportArchive()
    {
      CloseMenu?.Invoke();
      PopupUtility.ShowNewPopup(new ImportDatabaseChoiceUserControl(), PopupType.IMPORTDATABASE_POPUP);
    }

    /// <summary>
    /// The wizard is constructed before the check reads the static WizardPopup.ViewModel. A null
    /// session list and an empty one both make the condition false, and a warning is shown instead
    /// of the popup.
    /// </summary>
    private void ExportArchive()
    {
      CloseMenu?.Invoke();
      var exportPopup = new WizardPopup();
      if (WizardPopup.ViewModel.AllSessions?.Count > 0)
      {
        PopupUtility.ShowNewPopup(exportPopup, PopupType.EXPORTDATABASE_POPUP);
      }
      else
      {
        ValneviaMessageBox.Instance.ShowWarningMessage(ExportResources.Wizard_NoSessions_Error_Message);
      }
    }

    private void FeedBack()
    {
      CloseMenu?.Invoke();
      PopupUtility.ShowNewPopup(new FeedbackUserControl(), PopupType.FEEDBACK_POPUP);
    }

    private void About()
    {
      CloseMenu?.Invoke();
      PopupUtility.ShowNewPopup(new AboutUserControl(), PopupType.GENERAL_POPUP);
    }

    private void CheckForUpdates()
    {
      CloseMenu?.Invoke();
      StartupCheckUtility.LaunchCheckForUpdatesView();
    }

    /// <summary>
    /// The parameter must be the string "True" or "False"; bool.Parse ignores case. Any other
    /// value, or a non-string, throws before the menu closes. "True" additionally closes the
    /// current popup.
    /// </summary>
    private void Close(object parameter)
    {
      var closePopup = bool.Parse((string)parameter);
      CloseMenu?.Invoke();
      if (closePopup)
        PopupUtility.ClosePopup();
    }

    private void InsertLicense()
    {
      CloseMenu?.Invoke();
      VersionUtility.ShowPlatinumActivationWindow();
    }

    private void BuyPlatinum()
    {
      CloseMenu?.Invoke();
      AdvertisementService.ShowPopupToBuyPlatinum();
    }


    /// <summary>
    /// Nothing happens unless the user confirms. The refresh token is deleted through the web
    /// service first; if that fails, local settings stay untouched and a communication error is
    /// shown. The application restarts only after the settings have been reset for logout.
    /// </summary>
    private async Task LogOut()
    {
      var result = ValneviaMessageBox.Instance.AskForConfirmationDialog(AppResources4.ConfirmLogOut, AppResources.Yes, AppResources.No);
      if (result)
      {
        var logOutResult = await ResetSettingsLogOut();
        if (logOutResult)
        {
          await ApplicationUtility.Restart();
        }
        else
        {
          ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.EHRDDSCommunicationError);
        }
      }
    }

    /// <summary>
    /// Requests a one-time token URL and opens it through the shell, so the system's default
    /// handler launches it. A null response or an empty URL falls back to the fixed account
    /// address. The menu closes only after the launch call.
    /// </summary>
    private async Task OpenMyValnevia()
    {
      var response = await DrataRaWebApiService.Instance.GetOneTimeTokenToOpenMyVALNEVIA(OneTimeTokenType.OpenMyVALNEVIA);

      if (response != null && !string.IsNullOrEmpty(response.Url))
      {
        var psi = new System.Diagnostics.ProcessStartInfo
        {
          FileName = response.Url,
          UseShellExecute = true
        };
        Process.Start(psi);
      }
      else
      {
        var psi = new System.Diagnostics.ProcessStartInfo
        {
          FileName = "https://account.vendor.example",
          UseShellExecute = true
        };
        Process.Start(psi);
      }
      CloseMenu?.Invoke();
    }
    #endregion

    #region Visibility management

    /// <summary>
    /// Used only by ResetSettingsLogOut to delete the refresh token.
    /// </summary>
    private readonly IDesertWebApiService _webService;

    private bool _interoperabilityHidden;
    public bool InteroperabilityHidden
    {
      get { return _interoperabilityHidden; }
      set { ChangeProperty(ref _interoperabilityHidden, value); }
    }

    private bool _backupDataHidden;
    public bool BackupDataHidden
    {
      get { return _backupDataHidden; }
      set { ChangeProperty(ref _backupDataHidden, value); }
    }

    /// <summary>
    /// Unlike the *Hidden flags, this one is positive (true shows the entry), and both visibility
    /// methods set it to false.
    /// </summary>
    private bool _isSuperAdminHelpVisible;
    public bool IsSuperAdminHelpVisible
    {
      get { return _isSuperAdminHelpVisible; }
      set
      {
        ChangeProperty(ref _isSuperAdminHelpVisible, value);
      }
    }

    private bool _restoreDataHidden;
    public bool RestoreDataHidden
    {
      get { return _restoreDataHidden; }
      set { ChangeProperty(ref _restoreDataHidden, value); }
    }

    private bool _exportHidden;
    public bool ExportHidden
    {
      get { return _exportHidden; }
      set { ChangeProperty(ref _exportHidden, value); }
    }

    private bool _helpHidden;
    public bool HelpHidden
    {
      get { return _helpHidden; }
      set { ChangeProperty(ref _helpHidden, value); }
    }

    private bool _feedbackHidden;
    public bool FeedbackHidden
    {
      get { return _feedbackHidden; }
      set { ChangeProperty(ref _feedbackHidden, value); }
    }

    private bool _checkUpdatesHidden;
    public bool CheckUpdatesHidden
    {
      get { return _checkUpdatesHidden; }
      set { ChangeProperty(ref _checkUpdatesHidden, value); }
    }

    private bool _aboutHidden;
    public bool AboutHidden
    {
      get { return _aboutHidden; }
      set { ChangeProperty(ref _aboutHidden, value); }
    }

    private bool _valneviaAssistanceHidden;
    public bool ValneviaAssistanceHidden
    {
      get { return _valneviaAssistanceHidden; }
      set { ChangeProperty(ref _valneviaAssistanceHidden, value); }
    }

    private bool _importHidden;
    public bool ImportHidden
    {
      get { return _importHidden; }
      set { ChangeProperty(ref _importHidden, value); }
    }

    private bool _recoverySessionsHidden;
    public bool RecoverySessionsHidden
    {
      get { return _recoverySessionsHidden; }
      set { ChangeProperty(ref _recoverySessionsHidden, value); }
    }

    private bool _secondOpinionHidden;
    public bool SecondOpinionHidden
    {
      get { return _secondOpinionHidden; }
      set { ChangeProperty(ref _secondOpinionHidden, value); }
    }

    private bool _logOutHidden;
    public bool LogOutHidden
    {
      get { return _logOutHidden; }
      set { ChangeProperty(ref _logOutHidden, value); }
    }

    private bool _artiqHidden;
    public bool ArtiqHidden
    {
      get { return _artiqHidden; }
      set { ChangeProperty(ref _artiqHidden, value); }
    }

    private bool _switchVersionHidden;
    public bool SwitchVersionHidden
    {
      get { return _switchVersionHidden; }
      set { ChangeProperty(ref _switchVersionHidden, value); }
    }

    private string _switchVersionLabel;
    public string SwitchVersionLabel
    {
      get { return _switchVersionLabel; }
      set { ChangeProperty(ref _switchVersionLabel, value); }
    }

    /// <summary>
    /// Routes CustomizationService's static event into the same recompute used for the
    /// CUSTOM_FILE_OBJECT_CHANGED app event.
    /// </summary>
    private void CustomFileObjectChangedHandler(object sender, EventArgs e)
    {
      UpdateMenuContentVisibility();
    }

    /// <summary>
    /// Net mode ignores the customization file entirely; local mode reads it for every entry.
    /// </summary>
    private void UpdateMenuContentVisibility()
    {
      if (VersionUtility.IsNetVersion)
      {
        UpdateVisibilityBasedOnNetUserType();
      }
      else
      {
        UpdateVisibilityBasedOnCustomFileObject();
      }
    }

    /// <summary>
    /// Sets a fixed layout for net mode. Only check-updates, export and import depend on IsAdmin,
    /// so a non-admin loses exactly those three while help, about, assistance and recovery stay
    /// visible. SwitchVersionHidden is not touched here and keeps its current value.
    /// </summary>
    private void UpdateVisibilityBasedOnNetUserType()
    {
      AboutHidden = false;
      ArtiqHidden = true;
      BackupDataHidden = true;
      CheckUpdatesHidden = !IsAdmin;
      ExportHidden = !IsAdmin;
      FeedbackHidden = true;
      HelpHidden = false;
      ImportHidden = !IsAdmin;
      InteroperabilityHidden = true;
      ValneviaAssistanceHidden = false;
      RestoreDataHidden = true;
      RecoverySessionsHidden = false;
      SecondOpinionHidden = true;
      IsSuperAdminHelpVisible = false;
      LogOutHidden = true;
    }

    /// <summary>
    /// An entry is hidden when the customization says so or when defaultValue is true, so a true
    /// default cannot be overridden by customization.
    /// </summary>
    private bool ShouldHide(CustomizationItem item, bool defaultValue = false)
      => CustomizationService.Instance.MustBeHidden(item) || defaultValue;

    /// <summary>
    /// For example, on a non-platinum install the switch entry is hidden even if customization
    /// leaves it visible, while on platinum it follows customization. Log out is always shown in
    /// local mode.
    /// </summary>
    private void UpdateVisibilityBasedOnCustomFileObject()
    {
      AboutHidden = ShouldHide(CustomizationItem.HamburgerAbout);
      ArtiqHidden = ShouldHide(CustomizationItem.HamburgerArtiq, !IsDevelopingMode);
      BackupDataHidden = ShouldHide(CustomizationItem.HamburgerBackupData);
      CheckUpdatesHidden = ShouldHide(CustomizationItem.HamburgerCheckUpdates);
      ExportHidden = ShouldHide(CustomizationItem.HamburgerExportData);
      FeedbackHidden = ShouldHide(CustomizationItem.HamburgerFeedback);
      HelpHidden = ShouldHide(CustomizationItem.HamburgerHelp);
      ImportHidden = ShouldHide(CustomizationItem.HamburgerImportData);
      InteroperabilityHidden = ShouldHide(CustomizationItem.HamburgerInteroperability);
      ValneviaAssistanceHidden = ShouldHide(CustomizationItem.HamburgerValneviaAssistance);
      RestoreDataHidden = ShouldHide(CustomizationItem.HamburgerRestoreData);
      RecoverySessionsHidden = ShouldHide(CustomizationItem.HamburgerRecoveryPatientsSessions);
      SecondOpinionHidden = ShouldHide(CustomizationItem.HamburgerHasSecondOpinion, !IsDevelopingMode);
      SwitchVersionHidden = ShouldHide(CustomizationItem.HamburgerSwitchNetLocalVersion, !VersionUtility.IsPlatinumVersion);
      IsSuperAdminHelpVisible = false;
      LogOutHidden = false;
    }

    /// <summary>
    /// Detaches the static event so CustomizationService no longer holds a delegate to this
    /// instance after the view unloads.
    /// </summary>
    public override void OnViewUnloaded()
    {
      base.OnViewUnloaded();
        CustomizationService.CustomFileObjectChanged -= CustomFileObjectChangedHandler;
    }
    #endregion

    private void ShowValneviaSpiroNetSuperAdminHelp()
    {
      CloseMenu?.Invoke();
      PopupUtility.ShowNewPopup(new SuperAdminHelpWindow(), PopupType.CENTER_WINDOW);
    }

    /// <summary>
    /// Asks for confirmation, sets the state of the core to net or local in the db, and restarts the app.
    /// </summary>
    private async Task SwitchNetLocalVersion()
    {
      string message = VersionUtility.IsNetVersion
        ? AppResources4.AreYouSureToSwitchToLocalVersion
        : AppResources4.AreYouSureToSwitchToNetVersion;

      if (ValneviaMessageBox.Instance.AskForConfirmationDialog(message))
      {
        // Going from net to local needs no agreement. The flag is written as false, and the app
        // restarts only if the save succeeded; on failure the method just returns.
        if (VersionUtility.IsNetVersion)
        {
          if (SetValneviaSpiroNetVersionInDb(!VersionUtility.IsNetVersion))
          {
            await ApplicationUtility.Restart();
          }

          return;
        }

        // Going from local to net requires the agreement window, shown modally over the main
        // window while the main window is dimmed to half opacity.
        var userAgreementWindow = new UserAgreementWindow();
        userAgreementWindow.Owner = Application.Current.MainWindow;
        Application.Current.MainWindow.Opacity = 0.5;
        // The save runs only after the user accepts, because && short-circuits. The acceptance
        // date is recorded only when that save succeeded. Declining, or a failed save, restores
        // full opacity.
        if (userAgreementWindow.ShowDialog() == true && SetValneviaSpiroNetVersionInDb(!VersionUtility.IsNetVersion))
        {
          SettingService.UpdateSetting(SettingKey.NetVersionAcceptingDate, true, DateTime.Now);
          await ApplicationUtility.Restart();
          return;
        }

        Application.Current.MainWindow.Opacity = 1;
      }
    }

    /// <summary>
    /// Works on the first StartupSettings row only and creates it when the table is empty. It
    /// succeeds only if SaveChanges reports exactly one row written. Zero rows shows the saving
    /// error, and an exception shows it with the exception message; both return false.
    /// </summary>
    private bool SetValneviaSpiroNetVersionInDb(bool netVersion)
    {
      using var startupDb = new StartupDbContext();
      var startupSetting = startupDb.StartupSettings.FirstOrDefault();

      if (startupSetting == null)
      {
        startupSetting = new StartupSetting
        {
          IsNetVersion = netVersion
        };
        startupDb.StartupSettings.Add(startupSetting);
      }
      else
      {
        startupSetting.IsNetVersion = netVersion;
        startupDb.StartupSettings.Update(startupSetting);
      }

      try
      {
        var result = startupDb.SaveChanges();
        if (result == 0)
        {
          ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.SavingError);
        }

        return result == 1;
      }
      catch (Exception ex)
      {
        ValneviaMessageBox.Instance.ShowErrorMessage(AppResources4.SavingError + ": " + ex.Message);
      }

      return false;
    }

    /// <summary>
    /// Returns false only when token deletion fails; the settings reset that follows has no result
    /// checked.
    /// </summary>
    private async Task<bool> ResetSettingsLogOut()
    {
      if (!await _webService.DeleteRefreshToken())
      {
        return false;
      }

      await SettingService.ResetSettingToDefaultForMyValneviaLogoutAsync();

      return true;
    }

    /// <summary>
    /// Shows the switch between net and local version only in the platinum version.
    /// </summary>
    private void CheckForSwitchNetLocalVisibility()
    {
      // Called at construction and on MENU_BUTTON_VALIDATE_CHANGED. It replaces any
      // customization-based value set by UpdateVisibilityBasedOnCustomFileObject.
      SwitchVersionHidden = !VersionUtility.IsPlatinumVersion;
    }
  }
}
