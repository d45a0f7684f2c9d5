namespace SymeTro
{
    /// <summary>
    /// Protocol byte that heads the device raw info.
    /// </summary>
    internal enum DeviceProtocol : byte
    {
        Ats2004 = 0,
        ValneviaMicroDevice = 1
    }
}
