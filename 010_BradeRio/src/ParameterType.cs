/*
 * Groups parameters by test kind; NotDefined = 0 is the default value.
 */
namespace BradeRio;

public enum ParameterType
{
    NotDefined = 0,

    TestFvc = 1,
    TestVc = 2,
    TestMvv = 3,
    TestOxi = 4,

    Antropomethric = 5
}
