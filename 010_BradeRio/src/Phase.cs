namespace BradeRio
{
    /// <summary>
    /// Exercise phases.
    /// </summary>
    public enum Phase
    {
        /// <summary>
        /// Undefined
        /// </summary>
        Noone,
        /// <summary>
        /// Personal conditions or spyrogram view
        /// </summary>
        Rest,
        /// <summary>
        /// Walk
        /// </summary>
        Walk,
        /// <summary>
        /// Recovery
        /// </summary>
        Recovery,
        /// <summary>
        /// Exercise
        /// </summary>
        Exercise,
        /// <summary>
        /// Personal conditions / Awake
        /// </summary>
        Awake,
        /// <summary>
        /// Sleep
        /// </summary>
        Sleep,
        /// <summary>
        /// Oxygen calibration
        /// </summary>
        Oxygen
    }
}
