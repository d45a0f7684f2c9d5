/*
 * Chooses between the default application mode and interoperability mode.
 */
namespace SyviVia.Enums
{
    public enum ApplicationMode
    {
        Default,
        Interoperability
    }
}
