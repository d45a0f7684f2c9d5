/*
 * Advertisement content kinds: file-based (0) or HTML-based (1).
 */
namespace DrataRa.Enums
{
    public enum AdvertisementType
    {
        WithFile = 0,
        WithHtml = 1
    }
}
