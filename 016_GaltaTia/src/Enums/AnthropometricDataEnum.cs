/*
 * Identifies the two anthropometric quantities, weight in kilograms and height in centimetres.
 */
namespace GaltaTia.Enums
{
    public enum AnthropometricDataEnum
    {
        WEIGHT_KG = 0,
        HEIGHT_CM = 1
    }
}
