using BradeRio;
using TordaTix.Base;

namespace TordaTix.Extensions;

public static class PredictedValuesProviderExtension
{
    internal static BasePredicted GetCorrectProvider(this PredictedValuesProvider provider, Patient patient, DateTime? predictedReferenceDate = null, PredictedValuesProvider? secondaryProvider = null)
    {
        var providerValue = provider switch
        {
            PredictedValuesProvider.NhanesIIIWangCaucasian => patient.Ethnicity switch
            {
                EthnicCode.NhanesIIIWangCaucasian => (int)PredictedValuesProvider.NhanesIIIWangCaucasian,
                EthnicCode.NhanesIIIWangAfricanAmerican or EthnicCode.NhanesIIIWangAfroDescendant => (int)PredictedValuesProvider.NhanesIIIWangAfricanAmerican,
                EthnicCode.NhanesIIIWangMexican => (int)PredictedValuesProvider.NhanesIIIWangMexicanAmerican,
                EthnicCode.NhanesIIIWangIndian or EthnicCode.NhanesIIIWangAsian or EthnicCode.NhanesIIIWangOthers => (int)PredictedValuesProvider.NhanesIIIWangRaceNeutral,
                _ => (int)PredictedValuesProvider.NhanesIIIWangOthers
            },
            PredictedValuesProvider.GLICaucasian => patient.Ethnicity switch
            {
                EthnicCode.NhanesIIIWangCaucasian => (int)PredictedValuesProvider.GLICaucasian,
                EthnicCode.NhanesIIIWangAfricanAmerican or EthnicCode.NhanesIIIWangAfroDescendant => (int)PredictedValuesProvider.GLIAfricanDescendent,
                EthnicCode.NhanesIIIWangIndian => (int)PredictedValuesProvider.GLINorthEastAssia,
                EthnicCode.NhanesIIIWangAsian => (int)PredictedValuesProvider.GLISouthEastAsia,
                _ => (int)PredictedValuesProvider.GLIOthers
            },
            _ => (int)provider,
        };

        BasePredicted? providerSecondary = secondaryProvider != null ? secondaryProvider.Value.GetCorrectProvider(patient, predictedReferenceDate, null) : null;

        return providerValue == 0
            ? null
            : GetPredictedProvider(predictedCode: providerValue, patient: patient, predictedReferenceDate: predictedReferenceDate, secondaryPredicted: providerSecondary);
    }

    internal static PredictedValuesProvider GetPredictedEnumElementFromProvider(this BasePredicted provider, PredictedValuesProvider currentPredictedValueProvider)
    {
        PredictedValuesProvider predictedValuesProvider = PredictedValuesProvider.Knudson;

        if (currentPredictedValueProvider == PredictedValuesProvider.NoPredictValues)
        {
            provider = null;
            predictedValuesProvider = PredictedValuesProvider.NoPredictValues;
        }

        if (currentPredictedValueProvider == PredictedValuesProvider.NhanesIIIWangRaceNeutral ||
           (currentPredictedValueProvider == PredictedValuesProvider.NhanesIIIWangCaucasian &&
            provider is Knudson))
        {
            return PredictedValuesProvider.NhanesIIIWangRaceNeutral;
        }

        if (provider is Knudson) predictedValuesProvider = PredictedValuesProvider.Knudson;
        else if (provider is ERS_Knudson) predictedValuesProvider = PredictedValuesProvider.ERSKnudson;
        else if (provider is Crapo_Knudson) predictedValuesProvider = PredictedValuesProvider.CrapoKnudson;
        else if (provider is ERS_Zapletal) predictedValuesProvider = PredictedValuesProvider.ERS_Zapletal;
        else if (provider is Barcellona_Zapletal) predictedValuesProvider = PredictedValuesProvider.BarcellonaZapletal;
        else if (provider is Pneumobill_Knudson) predictedValuesProvider = PredictedValuesProvider.PneumobillKnudson;
        else if (provider is Forche2001_Knudson) predictedValuesProvider = PredictedValuesProvider.Forche2001Knudson;
        else if (provider is Hedenstrom_Solymar) predictedValuesProvider = PredictedValuesProvider.HedenstromSolymar;
        else if (provider is Hong_Kong) predictedValuesProvider = PredictedValuesProvider.HongKong;
        else if (provider is Nhanes_III_Wang_Caucasian) predictedValuesProvider = PredictedValuesProvider.NhanesIIIWangCaucasian;
        else if (provider is Nhanes_III_Wang_African_American) predictedValuesProvider = PredictedValuesProvider.NhanesIIIWangAfricanAmerican;
        else if (provider is Nhanes_III_Wang_Mexican_American) predictedValuesProvider = PredictedValuesProvider.NhanesIIIWangMexicanAmerican;
        else if (provider is Nhanes_III_Wang_Others) predictedValuesProvider = PredictedValuesProvider.NhanesIIIWangOthers;
        else if (provider is Pereira) predictedValuesProvider = PredictedValuesProvider.Pereira;
        else if (provider is Japan) predictedValuesProvider = PredictedValuesProvider.Japan;
        else if (provider is Ceca_1971) predictedValuesProvider = PredictedValuesProvider.Ceca;
        else if (provider is GLI_Caucasian) predictedValuesProvider = PredictedValuesProvider.GLICaucasian;
        else if (provider is GLI_African_Descendent) predictedValuesProvider = PredictedValuesProvider.GLIAfricanDescendent;
        else if (provider is GLI_North_East_Asia) predictedValuesProvider = PredictedValuesProvider.GLINorthEastAssia;
        else if (provider is GLI_South_East_Asia) predictedValuesProvider = PredictedValuesProvider.GLISouthEastAsia;
        else if (provider is GLI_Other) predictedValuesProvider = PredictedValuesProvider.GLIOthers;
        else if (provider is South_Korean) predictedValuesProvider = PredictedValuesProvider.SouthKorean;
        else if (provider is Chile_2014) predictedValuesProvider = PredictedValuesProvider.Chile;
        else if (provider is Thailand) predictedValuesProvider = PredictedValuesProvider.Thailand;
        else if (provider is Perez_Padilla) predictedValuesProvider = PredictedValuesProvider.PerezPadilla;
        else if (provider is Brazil_Children_White) predictedValuesProvider = PredictedValuesProvider.BrazilChildrenWhite;
        else if (provider is Brazil_Children_Black) predictedValuesProvider = PredictedValuesProvider.BrazilChildrenBlack;
        else if (provider is Prata_Brasil_Negros) predictedValuesProvider = PredictedValuesProvider.PrataBrasilNegros;
        else if (provider is GLI_Race_Neutral) predictedValuesProvider = PredictedValuesProvider.GLIRaceNeutral;

        return predictedValuesProvider;
    }

    private static BasePredicted GetPredictedProvider(int predictedCode, Patient patient, DateTime? predictedReferenceDate, BasePredicted? secondaryPredicted)
    {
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

    public static PredictedProviderStandard GetPredictedProviderStandard(this PredictedValuesProvider provider)
        => provider switch
        {
            PredictedValuesProvider.NhanesIIIWangCaucasian or
            PredictedValuesProvider.NhanesIIIWangAfricanAmerican or
            PredictedValuesProvider.NhanesIIIWangMexicanAmerican or
            PredictedValuesProvider.NhanesIIIWangOthers or
            PredictedValuesProvider.NhanesIIIWangRaceNeutral => PredictedProviderStandard.NhanesIIIWang,

            PredictedValuesProvider.GLICaucasian or
            PredictedValuesProvider.GLIAfricanDescendent or
            PredictedValuesProvider.GLINorthEastAssia or
            PredictedValuesProvider.GLISouthEastAsia or
            PredictedValuesProvider.GLIOthers => PredictedProviderStandard.GLI,

            _ => PredictedProviderStandard.Knudson
        };
}
