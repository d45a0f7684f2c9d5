/*
 * Timer command; Start = 0 is the default value and Reset = 1.
 */
namespace BradeRio;

public enum TimerAction
    {
        Start, Reset
    }
