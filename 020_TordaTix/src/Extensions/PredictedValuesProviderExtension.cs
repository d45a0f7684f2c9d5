/*
 * Turns a chosen set of predicted-value equations into a concrete calculator object, maps a
 * calculator back to its enum value, and groups enum values into three standards.
 * GetCorrectProvider first narrows the NHANESIII and GLI families to an ethnicity-specific variant
 * using the patient's ethnicity. It then resolves an optional secondary provider the same way and
 * builds the calculator through an integer switch. GetPredictedEnumElementFromProvider does the
 * reverse step: it reads the built calculator's runtime type, so the variant actually chosen can
 * be stored in place of the family value that was requested.
 */
using BradeRio;

namespace TordaTix.Extensions;

public static class PredictedValuesProviderExtension
{
    /// <summary>
    /// Only the NHANESIII and GLI families are narrowed by ethnicity; any other provider passes
    /// through as its own integer value. The secondary provider, if any, is built for the same
    /// patient and reference date.
    /// </summary>
    internal static BasePredicted GetCorrectProvider(this PredictedValuesProvider provider, Patient patient, DateTime? predictedReferenceDate = null, PredictedValuesProvider? secondaryProvider = null)
    {
        // Ethnicity maps to a family variant, and the default arm catches every ethnicity not
        // listed. For example, under NHANESIII the values NorthEastAsian, SouthEastAsian and
        // Others all become NHANESIII_Asian, and any remaining ethnicity becomes NHANESIII_Others.
        // Under GLI, Others is not listed, so it falls to GLI_Other.
        var providerValue = provider switch
        {
            PredictedValuesProvider.NHANESIII => patient.Ethnicity switch
            {
                EthnicCode.Caucasian => (int)PredictedValuesProvider.NHANESIII,
                EthnicCode.AfricanAmerican or EthnicCode.AfricanDescent => (int)PredictedValuesProvider.NHANESIII_AfricanAmerican,
                EthnicCode.MexicanAmerican => (int)PredictedValuesProvider.NHANESIII_MexicanAmerican,
                EthnicCode.NorthEastAsian or EthnicCode.SouthEastAsian or EthnicCode.Others => (int)PredictedValuesProvider.NHANESIII_Asian,
                _ => (int)PredictedValuesProvider.NHANESIII_Others
            },
            PredictedValuesProvider.GLI => patient.Ethnicity switch
            {
                EthnicCode.Caucasian => (int)PredictedValuesProvider.GLI,
                EthnicCode.AfricanAmerican or EthnicCode.AfricanDescent => (int)PredictedValuesProvider.GLI_AfricanDescendent,
                EthnicCode.NorthEastAsian => (int)PredictedValuesProvider.GLI_NorthEastAsia,
                EthnicCode.SouthEastAsian => (int)PredictedValuesProvider.GLI_SouthEastAsia,
                _ => (int)PredictedValuesProvider.GLI_Other
            },
            _ => (int)provider,
        };

        // The secondary is resolved recursively with a null secondary of its own, so the chain is
        // at most two calculators deep. Its ethnicity narrowing follows the same rules as the
        // primary.
        BasePredicted? providerSecondary = secondaryProvider != null ? secondaryProvider.Value.GetCorrectProvider(patient, predictedReferenceDate, null) : null;

        // A provider whose integer value is 0 yields null instead of a calculator. Callers use
        // null-conditional calls on the result for this reason.
        return providerValue == 0
            ? null
            : GetPredictedProvider(predictedCode: providerValue, patient: patient, predictedReferenceDate: predictedReferenceDate, secondaryPredicted: providerSecondary);
    }

    /// <summary>
    /// Returns the enum value that matches the runtime type of the calculator. The requested value
    /// only matters for UNKNOWN and for the NHANESIII_Asian special case.
    /// </summary>
    internal static PredictedValuesProvider GetPredictedEnumElementFromProvider(this BasePredicted provider, PredictedValuesProvider currentPredictedValueProvider)
    {
        // This is the fallback result when the calculator is non-null but matches none of the
        // listed types.
        PredictedValuesProvider predictedValuesProvider = PredictedValuesProvider.Knudson_Knudson;

        // Clearing the local provider means none of the type tests below can match, so UNKNOWN
        // survives to the return. The NHANESIII_Asian test is also skipped, because UNKNOWN is
        // neither of the values it checks.
        if (currentPredictedValueProvider == PredictedValuesProvider.UNKNOWN)
        {
            provider = null;
            predictedValuesProvider = PredictedValuesProvider.UNKNOWN;
        }

        // No calculator type maps to NHANESIII_Asian, so this case is detected from the requested
        // value instead. The Knudson check covers a NHANESIII request that produced a Knudson
        // calculator. For example, a request of NHANESIII_Asian returns NHANESIII_Asian whatever
        // the calculator is.
        if (currentPredictedValueProvider == PredictedValuesProvider.NHANESIII_Asian ||
           (currentPredictedValueProvider == PredictedValuesProvider.NHANESIII &&
            provider is Knudson))
        {
            return PredictedValuesProvider.NHANESIII_Asian;
        }

        // The first matching type wins, so a type that derives from another listed type takes the
        // earlier branch's value. Several names differ between the class and the enum value, for
        // example Hong_Kong maps to HongKongThoracicSociety.
        if (provider is Knudson) predictedValuesProvider = PredictedValuesProvider.Knudson_Knudson;
        else if (provider is ERS_Knudson) predictedValuesProvider = PredictedValuesProvider.ERS_ECCS;
        else if (provider is Crapo_Knudson) predictedValuesProvider = PredictedValuesProvider.CrapoBass;
        else if (provider is ERS_Zapletal) predictedValuesProvider = PredictedValuesProvider.ERS_ECCS_Zapletal;
        else if (provider is Barcellona_Zapletal) predictedValuesProvider = PredictedValuesProvider.Barcelona_Zapletal;
        else if (provider is Pneumobill_Knudson) predictedValuesProvider = PredictedValuesProvider.Pneumobill;
        else if (provider is Forche2001_Knudson) predictedValuesProvider = PredictedValuesProvider.Forche2001;
        else if (provider is Hedenstrom_Solymar) predictedValuesProvider = PredictedValuesProvider.Hedenström_Solymar;
        else if (provider is Hong_Kong) predictedValuesProvider = PredictedValuesProvider.HongKongThoracicSociety;
        else if (provider is Nhanes_III_Wang_Caucasian) predictedValuesProvider = PredictedValuesProvider.NHANESIII;
        else if (provider is Nhanes_III_Wang_African_American) predictedValuesProvider = PredictedValuesProvider.NHANESIII_AfricanAmerican;
        else if (provider is Nhanes_III_Wang_Mexican_American) predictedValuesProvider = PredictedValuesProvider.NHANESIII_MexicanAmerican;
        else if (provider is Nhanes_III_Wang_Others) predictedValuesProvider = PredictedValuesProvider.NHANESIII_Others;
        else if (provider is Pereira) predictedValuesProvider = PredictedValuesProvider.Pereira;
        else if (provider is Japan) predictedValuesProvider = PredictedValuesProvider.JapanRespiratotySociety;
        else if (provider is Ceca_1971) predictedValuesProvider = PredictedValuesProvider.CECA1971;
        else if (provider is GLI_Caucasian) predictedValuesProvider = PredictedValuesProvider.GLI;
        else if (provider is GLI_African_Descendent) predictedValuesProvider = PredictedValuesProvider.GLI_AfricanDescendent;
        else if (provider is GLI_North_East_Asia) predictedValuesProvider = PredictedValuesProvider.GLI_NorthEastAsia;
        else if (provider is GLI_South_East_Asia) predictedValuesProvider = PredictedValuesProvider.GLI_SouthEastAsia;
        else if (provider is GLI_Other) predictedValuesProvider = PredictedValuesProvider.GLI_Other;
        else if (provider is South_Korean) predictedValuesProvider = PredictedValuesProvider.SouthKorean;
        else if (provider is Chile_2014) predictedValuesProvider = PredictedValuesProvider.Chile_2014;
        else if (provider is Thailand) predictedValuesProvider = PredictedValuesProvider.Thailand;
        else if (provider is Perez_Padilla) predictedValuesProvider = PredictedValuesProvider.Perez_Padilla;
        else if (provider is Hispanic) predictedValuesProvider = PredictedValuesProvider.HCHS_SOL_Hispanic;
        else if (provider is Brazil_Children_White) predictedValuesProvider = PredictedValuesProvider.Brazil_Children_White_Jones;
        else if (provider is Brazil_Children_Black) predictedValuesProvider = PredictedValuesProvider.Brazil_Children_Black_Jones;
        else if (provider is Prata_Brasil_Negros) predictedValuesProvider = PredictedValuesProvider.Prata_Brasil_Negros;
        else if (provider is GLI_Race_Neutral) predictedValuesProvider = PredictedValuesProvider.GLI_Race_Neutral;

        // A null calculator with a requested value other than UNKNOWN also reaches this line still
        // holding Knudson_Knudson.
        return predictedValuesProvider;
    }

    /// <summary>
    /// Codes are matched as plain integers taken from the enum values. Codes 10 and 17 both build
    /// Nhanes_III_Wang_Caucasian, and any code outside 1 to 31 builds Knudson.
    /// </summary>
    private static BasePredicted GetPredictedProvider(int predictedCode, Patient patient, DateTime? predictedReferenceDate, BasePredicted? secondaryPredicted)
    {
        // ERS_Knudson is the only constructor here given a fourth argument, true.
        return predictedCode switch
        {
            1 => new Knudson(patient, predictedReferenceDate, secondaryPredicted),
            2 => new ERS_Knudson(patient, predictedReferenceDate, secondaryPredicted, true),
            3 => new Crapo_Knudson(patient, predictedReferenceDate, secondaryPredicted),
            4 => new ERS_Zapletal(patient, predictedReferenceDate, secondaryPredicted),
            5 => new Barcellona_Zapletal(patient, predictedReferenceDate, secondaryPredicted),
            6 => new Pneumobill_Knudson(patient, predictedReferenceDate, secondaryPredicted),
            7 => new Forche2001_Knudson(patient, predictedReferenceDate, secondaryPredicted),
            8 => new Hedenstrom_Solymar(patient, predictedReferenceDate, secondaryPredicted),
            9 => new Hong_Kong(patient, predictedReferenceDate, secondaryPredicted),
            10 => new Nhanes_III_Wang_Caucasian(patient, predictedReferenceDate, secondaryPredicted),
            11 => new Nhanes_III_Wang_African_American(patient, predictedReferenceDate, secondaryPredicted),
            12 => new Nhanes_III_Wang_Mexican_American(patient, predictedReferenceDate, secondaryPredicted),
            13 => new Nhanes_III_Wang_Others(patient, predictedReferenceDate, secondaryPredicted),
            14 => new Pereira(patient, predictedReferenceDate, secondaryPredicted),
            15 => new Japan(patient, predictedReferenceDate, secondaryPredicted),
            16 => new Ceca_1971(patient, predictedReferenceDate, secondaryPredicted),
            17 => new Nhanes_III_Wang_Caucasian(patient, predictedReferenceDate, secondaryPredicted),
            18 => new GLI_Caucasian(patient, predictedReferenceDate, secondaryPredicted),
            19 => new GLI_African_Descendent(patient, predictedReferenceDate, secondaryPredicted),
            20 => new GLI_North_East_Asia(patient, predictedReferenceDate, secondaryPredicted),
            21 => new GLI_South_East_Asia(patient, predictedReferenceDate, secondaryPredicted),
            22 => new GLI_Other(patient, predictedReferenceDate, secondaryPredicted),
            23 => new South_Korean(patient, predictedReferenceDate, secondaryPredicted),
            24 => new Chile_2014(patient, predictedReferenceDate, secondaryPredicted),
            25 => new Thailand(patient, predictedReferenceDate, secondaryPredicted),
            26 => new Perez_Padilla(patient, predictedReferenceDate, secondaryPredicted),
            27 => new Hispanic(patient, predictedReferenceDate, secondaryPredicted),
            28 => new Prata_Brasil_Negros(patient, predictedReferenceDate, secondaryPredicted),
            29 => new Brazil_Children_White(patient, predictedReferenceDate, secondaryPredicted),
            30 => new Brazil_Children_Black(patient, predictedReferenceDate, secondaryPredicted),
            31 => new GLI_Race_Neutral(patient, predictedReferenceDate, secondaryPredicted),
            _ => new Knudson(patient, predictedReferenceDate, secondaryPredicted),
        };
    }

    /// <summary>
    /// Collapses every NHANESIII variant into NHANESIII_Standard and every GLI variant, including
    /// the race-neutral one, into GLI_Standard. Every other value, UNKNOWN included, falls into
    /// ERS_Standard.
    /// </summary>
    public static PredictedProviderStandard GetPredictedProviderStandard(this PredictedValuesProvider provider)
        => provider switch
        {
            PredictedValuesProvider.NHANESIII or
            PredictedValuesProvider.NHANESIII_AfricanAmerican or
            PredictedValuesProvider.NHANESIII_MexicanAmerican or
            PredictedValuesProvider.NHANESIII_Others or
            PredictedValuesProvider.NHANESIII_Asian => PredictedProviderStandard.NHANESIII_Standard,

            PredictedValuesProvider.GLI or
            PredictedValuesProvider.GLI_AfricanDescendent or
            PredictedValuesProvider.GLI_NorthEastAsia or
            PredictedValuesProvider.GLI_SouthEastAsia or
            PredictedValuesProvider.GLI_Other or
            PredictedValuesProvider.GLI_Race_Neutral => PredictedProviderStandard.GLI_Standard,

            _ => PredictedProviderStandard.ERS_Standard
        };
}
