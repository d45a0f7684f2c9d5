using BradeRio;

namespace SymeTro.DataTypes.Enums.Spiro
{
    /// <summary>
    /// Device types the spirometry reports single out.
    /// </summary>
    public static class DeviceCode
    {
        public const DeviceType BabyBody = DeviceType.BabyBody;
    }
}
