/*
 * Holds one systolic and diastolic pair, both kept as strings.
 */
namespace ELLERA
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public interface IBloodPressure
    {
        string Systolic { get; set; }

        string Diastolic { get; set; }
    }
}
