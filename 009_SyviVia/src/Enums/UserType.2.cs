namespace SyviVia.Enums
{
    public enum UserType
    {
        Admin = 0,
        User = 1
    }
}
