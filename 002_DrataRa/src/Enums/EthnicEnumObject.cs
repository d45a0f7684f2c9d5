/*
 * Wraps every EthnicCode value with a display text and a highlight flag. The flag marks the codes
 * in the set chosen for the predicted-values provider passed to GetAll. The provider last passed
 * in is kept in a static field shared by all callers.
 */
using BradeRio;
using BradeRio.Utilities;
using DrataRa.Enums;

namespace DrataRa.Enums;

public class EthnicEnumObject : EnumObject<EthnicCode>
{
    public EthnicEnumObject(EthnicCode enumElement, bool isHighlighted = false) : base(enumElement)
    {
        IsHighlighted = isHighlighted;
    }

    public bool IsHighlighted { get; set; }

    /// <summary>
    /// Set only when enumeration of GetAll starts, not when GetAll is called, because GetAll is an
    /// iterator.
    /// </summary>
    internal static PredictedValuesProvider? _lastProviderUsed = null;
    internal static IEnumerable<EthnicEnumObject> GetAll(PredictedValuesProvider primaryPredicted)
    {
        _lastProviderUsed = primaryPredicted;

        // NHANESIII and GLI have their own sets; any other provider uses _othersHighlighted.
        EthnicCode[] highlightedEthnicCodes = primaryPredicted switch
            {
                PredictedValuesProvider.NHANESIII => _nhanesHighlighted,
                PredictedValuesProvider.GLI => _gliHighlighted,
                _ => _othersHighlighted
            };
        
        foreach (var ethnicCode in EnumUtility<EthnicCode>.GetEnumerable())
        {
            // One object per EthnicCode value, in enumeration order; the description comes from
            // ToCustomString, not from a resource.
            yield return new EthnicEnumObject(ethnicCode, highlightedEthnicCodes.Contains(ethnicCode))
            {
                LocalizedDescription = ethnicCode.ToCustomString()
            };
        }
    }
    
    private static readonly EthnicCode[] _nhanesHighlighted = new[]
    {
        EthnicCode.MexicanAmerican,
        EthnicCode.Caucasian,
        EthnicCode.AfricanAmerican,
        EthnicCode.US_MEXICAN,
    };
    
    private static readonly EthnicCode[] _gliHighlighted= new[]
    {
        EthnicCode.Caucasian,
        EthnicCode.LatinAmerican,
        EthnicCode.MiddleEastern,
        EthnicCode.SouthEastAsian
    };
    
    private static readonly EthnicCode[] _othersHighlighted= new[]
    {
        EthnicCode.Caucasian,
        EthnicCode.AfricanDescent,
        EthnicCode.Otherormixed,
        EthnicCode.Chinese
    };
}
