/*
 * Main menu and toolbar commands; UNKNOWN is first, so it is the default value of the enum.
 */
namespace DrataRa.Enums
{
    public enum MainMenuItem
    {
        UNKNOWN,
        ARCHIVE,
        WORKLIST,
        FVC_TEST,
        SVC_TEST,
        MVV_TEST,
        OXI_TEST,
        CALIBRATION,
        DEVICE,
        SETTINGS,
        HELP,
        MORE_OPTIONS,
        FVC_HISTORY,
        NOTIFICATION,
        DELETE,
        ADD_PATIENT,
        SEND_TO,
        EXPORT_EXCEL,
        PRINT
    }
}
