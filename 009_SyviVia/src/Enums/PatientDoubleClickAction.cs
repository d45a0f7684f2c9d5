/*
 * Chooses what a double-click on a patient opens: results or details.
 */
namespace SyviVia.Enums
{
    public enum PatientDoubleClickAction : int
    {
        Open_Patient_Results = 0,
        Open_Patient_Details = 1
    }
}
