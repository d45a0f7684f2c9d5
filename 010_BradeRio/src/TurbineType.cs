/*
 * Reusable = 0 is the default value; Disposable = 1.
 */
namespace BradeRio;

public enum TurbineType
{
    Reusable,
    Disposable
}
