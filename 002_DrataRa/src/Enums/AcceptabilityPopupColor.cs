namespace DrataRa.Enums;

public enum AcceptabilityPopupColor
{
    RED,// don't change order of items
    ORANGE,
    GREEN
    
}
