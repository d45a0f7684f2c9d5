/*
 * Settings view that lists users as DetailUserManager rows in the UserList grid. The constructor
 * binds a new UsersSettingsViewModel and subscribes LoadUsers to its OnUsersChanged event. On
 * Loaded it awaits LoadUsersAsync and then sends FocusIn. LoadUsers rebuilds every row from
 * context.Users and enables the delete (left) and modify (right) buttons per user.
 */
using System.Windows;
using System.Windows.Controls;

using DrataRa.Enums;
using DrataRa.Helpers.Services;
using DrataRa.Services;
using DrataRa.ViewModels.Settings.Content;

namespace DrataRa.Views;

/// <summary>
/// Interaction logic for UsersSettingsUserControl.xaml.
/// </summary>
public partial class UsersSettingsUserControl : DesertUserControl
{
    #region Constructors
    public UsersSettingsUserControl()
    {
        InitializeComponent();

        DataContext = new UsersSettingsViewModel();

        // Removes any children declared in markup, so the grid holds only generated rows.
        UserList.Children.Clear();
        ( (UsersSettingsViewModel)DataContext ).OnUsersChanged += LoadUsers;

        Loaded += async ( sender, e ) =>
        {
            await ( (UsersSettingsViewModel)DataContext ).LoadUsersAsync();
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged( DesertEvent.FocusIn, false );
        };
    }
    #endregion

    #region Methods
    private void LoadUsers()
    {
        // Both the children and the row definitions are reset, so repeated change events do not
        // stack stale rows.
        UserList.Children.Clear();
        UserList.RowDefinitions.Clear();

        UsersSettingsViewModel context = (UsersSettingsViewModel)DataContext;
        var loggedInUser = UserService.Instance.User;
        foreach ( var user in context.Users )
        {
            DetailUserManager detailUserManager = new()
            {
                UserNameText = user.Username,
                UserNameInitialText = user.Username.Substring( 0, 1 ),
                UserRoleText = EnumHelper.GetItemFromList( user.UserType )!.LocalizedDescription,
                ButtonsFontSize = 14
            };

            // In the Net build, a super user can delete anyone except other super users and can
            // modify anyone. Other users can delete no one and can modify only themselves.
            if ( VersionUtility.IsNetVersion )
            {
                if ( loggedInUser.IsSuperUser )
                {
                    detailUserManager.LeftButtonIsEnabled = user.IsSuperUser is false;
                    detailUserManager.RightButtonIsEnabled = true;
                }
                else
                {
                    detailUserManager.LeftButtonIsEnabled = false;
                    detailUserManager.RightButtonIsEnabled = loggedInUser.Id == user.Id;
                }
            }
            else
            {
                // Otherwise, super users cannot be deleted and can be modified only by themselves.
                // Other users can be deleted by their creator, and modified by their creator or
                // themselves.
                if ( user.IsSuperUser )
                {
                    detailUserManager.LeftButtonIsEnabled = false;
                    detailUserManager.RightButtonIsEnabled = user.Id == UserHelper.SelectedUserID;
                }
                else
                {
                    detailUserManager.LeftButtonIsEnabled = user.CreatorId == UserHelper.SelectedUserID;
                    detailUserManager.RightButtonIsEnabled = detailUserManager.LeftButtonIsEnabled || user.Id == UserHelper.SelectedUserID;
                }
            }


            // The user object is passed as the command parameter, so the view model's commands
            // receive the clicked entry.
            detailUserManager.LeftButtonCommand = context.DeleteUserCommand;
            detailUserManager.LeftButtonCommandParameter = user;

            detailUserManager.RightButtonCommand = context.ModifyUserCommand;
            detailUserManager.RightButtonCommandParameter = user;

            UserList.RowDefinitions.Add( new() );
            UserList.Children.Add( detailUserManager );
            // Each row takes the index of the newest definition, Count - 1, so the third user goes
            // on row 2.
            Grid.SetRow( detailUserManager, UserList.RowDefinitions.Count - 1 );
        }
    }
    #endregion
}
