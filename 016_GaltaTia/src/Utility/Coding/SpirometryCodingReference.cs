/*
 * Holds three concept names for one spirometry value: the measured, predicted and personal-best
 * variants. Reading a property resolves its name to a ValneviaCodeableConcept through
 * CodeableConceptDictionary.GetKey.
 */
using GaltaTia.Models.Coding;

namespace GaltaTia.Utility.Coding;

public class SpirometryCodingReference
{
    public SpirometryCodingReference(string measuredName, string predictedName, string personalBestName)
    { 
        MeasuredName = measuredName;
        PredictedName = predictedName;
        PersonalBestName = personalBestName;
    }
    
    /// <summary>
    /// These names are set only by the constructor and are reached solely through the concept
    /// properties.
    /// </summary>
    private string MeasuredName
    {
        get;
        set;
    }
    
    private string PredictedName
    {
        get;
        set;
    }
    
    private string PersonalBestName
    {
        get;
        set;
    }

    public ValneviaCodeableConcept MeasuredCodeableConcept
    {
        get
        {
            // The lookup runs anew on every read, and nothing is cached in this class.
            return CodeableConceptDictionary.GetKey(MeasuredName);
        }
        
    }
    
    public ValneviaCodeableConcept PredictedCodeableConcept
    {
        get
        {
            return CodeableConceptDictionary.GetKey(PredictedName);
        }
    }
    
    public ValneviaCodeableConcept PersonalBestCodeableConcept
    {
        get
        {
            return CodeableConceptDictionary.GetKey(PersonalBestName);
        }
    }
}
