/*
 * Names the main screens: patients, results, pre and post FVC and VC tests, oximetry, and
 * calibration.
 */
namespace DrataRa.Models.Device
{
    public enum MainUserControlEnum
    {
        Patients,
        Results,
        Result_Details,
        Test_Fvc_Pre,
        Test_Fvc_Post,
        Test_Vc_Pre,
        Test_Vc_Post,
        Test_Oximetry,
        Perform_Calibration,
        Calibration_List
    }
}
