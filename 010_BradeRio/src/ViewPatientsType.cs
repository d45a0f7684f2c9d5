/*
 * Patient list layout; List = 0 is the default value.
 */
namespace BradeRio;

public enum ViewPatientsType
{
    List,
    Grid,
}
