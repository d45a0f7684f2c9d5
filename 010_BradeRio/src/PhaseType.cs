namespace BradeRio;

public enum PhaseType {
    Noone = 0,
    // no phase read yet (the upgrade of old oximetry tests starts from it)
    Unknown = -1,
    Baseline = 1,
    Walk = 2,
    Recovery = 3,
    Exercise = 4,
    Awake = 5,
    Sleep = 6,
    Oxygen = 7,

    FakeUsedToUpgradePurpose = 10,

    Custom = 11,
    // names the device parsers (SymeTro) use
    Warm = 20
}
