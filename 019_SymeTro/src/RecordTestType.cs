/*
 * Zero, the default for an unset field, means unknown.
 */
namespace SymeTro
{
    internal enum RecordTestType
    {
        unknown = 0,
        Spirometry = 1,
        Oximetry = 2
    }
}
