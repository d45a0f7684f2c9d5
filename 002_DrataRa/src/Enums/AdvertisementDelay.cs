/*
 * Named delay values for advertisements: free users 10, platinum users 0.
 */
namespace DrataRa.Enums
{
    public enum AdvertisementDelay
    {
        FreeUserDelay = 10,
        PlatinumUserDelay = 0
    }
}
