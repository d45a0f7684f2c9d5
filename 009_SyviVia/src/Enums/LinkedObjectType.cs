/*
 * Kind of object a notification links to, where Unknown is 0.
 */
namespace SyviVia.Enums
{
    public enum LinkedObjectType : int
    {
        Unknown = 0,
        SecondOpinion
    }
}
