namespace AlvaRo;

public class Stm32UpdateOptions
{
    /// <summary>
    /// The default mode for a productive environment 
    /// </summary>
    public bool MustVerifyFlash { get; set; } = true;

    public Stm32UpdateOptions(bool mustVerifyFlash)
    {
        MustVerifyFlash = mustVerifyFlash;
    }
}
