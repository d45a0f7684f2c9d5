/*
 * Two-way flag with PLATEAU = 0, so a default value reads as PLATEAU.
 */
namespace BradeRio;

public enum PlateauOrFet15Indicator
    {
        PLATEAU = 0, FET15 = 1
    }
