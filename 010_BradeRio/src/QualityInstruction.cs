/*
 * Two byte-backed enums of coaching text for a blow. QualityInstruction runs 0–9, and
 * QualityMessage uses 0–11 plus a second set from 100. The byte backing limits any added value to
 * 0–255.
 */
namespace BradeRio;

public enum QualityInstruction : byte
{
    None = 0,
    RelaxButKeepPushing = 1,
    DrinkWaterBeforeNextBlow = 2,
    KeepGoingUntilCompletelyEmpty = 3,
    BlastOutImmediatelyWhenCompletelyFull = 4,
    BlastOutWhenCompletelyFull = 5,
    BreathInFasterBeforeBlastingOut = 6,
    BreathInBackToTheTopAfterEmptyingYourLungs = 7,
    FillLungsCompletelyBeforeBlastingOut = 8,
    TakeDeepestBreathPossibleAndKeepGoingUntilEmpty = 9
}

/// <summary>
/// There is no None member here; DontHesitate = 0 is the default value.
/// </summary>
public enum QualityMessage : byte
{
    DontHesitate = 0,
    BlowOutFaster = 1,
    BlowOutLonger = 2,
    AbruptEnd = 3,
    GoodBlow = 4,
    DontStartTooEarly = 5,
    AvoidCoughing = 6,
    HesitationAtMaxVolume = 7,
    SlowFilling = 8,
    LowFinalInspiration = 9,
    IncompleteInspirationPriorToFvc = 10,
    LowForcedExpirationVolume = 11,

    RepeatTestAndStartFaster = 100,
    ExhaleAllAirInTheLungs = 101,
    ExhaleForALongerTime = 102,
    RepeatAvoidingCoughing = 103
}
