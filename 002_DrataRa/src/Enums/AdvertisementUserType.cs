namespace DrataRa.Enums
{
    public enum AdvertisementUserType
    {
        Free = 0,
        Platinum = 1,

        // other names of the values above
        BASIC = Free,
        UNLOCK = Platinum
    }
}
