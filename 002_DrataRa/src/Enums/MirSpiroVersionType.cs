namespace DrataRa.Enums
{
    internal enum MirSpiroVersionType
    {
        Gold,
        Platinum
    }
}
