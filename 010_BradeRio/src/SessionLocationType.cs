/*
 * Implicit values Local = 0 and HomeCare = 1; Local is the default value.
 */
namespace BradeRio;

public enum SessionLocationType {
    Local,
    HomeCare
}
