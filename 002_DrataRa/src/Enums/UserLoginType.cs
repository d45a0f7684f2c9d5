/*
 * Login situations, covering first use, free users with or without days left, and a repeated
 * login.
 */
namespace DrataRa.Enums
{
    public enum UserLoginType
    {
        First_User,
        Free_User_Days_Left,
        Free_User_No_Days_Left,
        Log_Again_User
    }
}
