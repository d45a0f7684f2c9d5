/*
 * Names the measurement kinds a decimal-to-text conversion can target, with None first.
 */
namespace DrataRa.ViewModels.PatientList
{
    public enum DecimalToTextType
    {
        None,
        SpO2,
        Pulsation,
        Fev1,
        Fvc,
        Temperature,
        BTPS,
        Fev1Decrease,
        LungAge
    };
}
