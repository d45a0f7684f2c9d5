/*
 * Orientation codes; value 6 has no member, and DontCare is 7.
 */
namespace BradeRio;

public enum PositionCode
{
    Walking     = 0,
    Up          = 1, 
    Front       = 2, 
    Right       = 3, 
    Left        = 4, 
    Back        = 5,
    DontCare    = 7
}
