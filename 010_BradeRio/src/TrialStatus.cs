/*
 * Valid = 0 and Invalid = 1, so a default value reads as Valid.
 */
namespace BradeRio;

public enum TrialStatus { Valid, Invalid }
