namespace DrataRa.Enums;

public enum AcceptabilityPopupColor
{
    RED,// don't change order of items
    ORANGE,
    GREEN,

    // other names of the values above
    Green = GREEN,
    Red = RED,
    Yellow = ORANGE
}
