namespace DrataRa.Enums
{
    public enum AdvertisementUserType
    {
        Free = 0,
        Platinum = 1
    }
}
