/*
 * Quality grades; E = 6 comes after F = 5, so value order is not letter order.
 */
namespace BradeRio;

public enum QualityControlGradeCode
{
    UNKNOWN   = 0,
    A     = 1,
    B     = 2,
    C     = 3,
    D     = 4,
    F     = 5,
    E     = 6,
    U     =7
}
