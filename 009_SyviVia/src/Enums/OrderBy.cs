/*
 * Sort orders for lists, where the descending variants use values 4 and 5.
 */
namespace SyviVia.Enums
{
    public enum OrderBy
    {
        None = 0,
        Surname = 1,
        CreationDate = 2,
        Last_Trial = 3,
        SurnameDesc=4,
        CreationDateDesc=5,
    }
}
