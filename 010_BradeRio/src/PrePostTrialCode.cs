/*
 * Three trial-timing codes numbered 0–2; Pre is the default value.
 */
namespace BradeRio;

public enum PrePostTrialCode
{
    Pre = 0,
    Post = 1,
    BRCH = 2
}
