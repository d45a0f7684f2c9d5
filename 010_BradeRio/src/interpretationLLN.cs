/*
 * LLN_Obs = 70 and LLN_Rest = 80; the default value 0 has no name.
 */
namespace BradeRio;

public enum interpretationLLN
    {
        LLN_Obs = 70,
        LLN_Rest = 80

    }
