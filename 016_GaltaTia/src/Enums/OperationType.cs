#pragma warning disable CA1707 // Remove underscores from enuum names

namespace GaltaTia.Enums
{
    public enum OperationType
    {
        GET_PATIENTS,
        GET_WORKLIST,
        SEARCH_PATIENTS,
        GET_OBSERVATIONS,
        POST_TEST_RESULTS,
        Undefined, Unknown = Undefined // the DrataRa connection screens tag a configuration with it
    }
}
#pragma warning restore CA1707
