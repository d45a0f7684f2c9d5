/*
 * Patient view groupings: groups, symptoms and risk factors.
 */
namespace DrataRa.Enums
{
    public enum ViewTypes
    {
        Groups,
        Symtomps,
        RiskFactor
    }
}
