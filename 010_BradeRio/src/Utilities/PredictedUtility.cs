/*
 * Turns a prediction-model key into a readable label for printing, optionally prefixed with " - ".
 * One switch compares the key exactly and case-sensitively against each known key and returns its
 * label. "UNKNOWN", any unlisted key and null all give an empty string with no dash, so callers
 * can append the result without checking it first.
 */
namespace BradeRio.Utilities;

/// <summary>
/// Predicted data utiliy.
/// </summary>
public static class PredictedUtility
{
    /// <summary>
    /// Creates readable name for Predicted Name.
    /// </summary>
    /// <param name="predicted">Name of the model.</param>
    /// <param name="dash">Add -.</param>
    /// <returns>A string ready to print containing n0_ model.</returns>
    public static string ToStringPredicted(this string predicted, bool dash = false)
    {
        // Minus between n_01 - and model
        string dashString = "";
        // The dash is only added inside matched cases. For example, ("ERS_ECCS", true) gives " -
        // ERS ECCS", while ("UNKNOWN", true) still gives "".
        if (dash) dashString = " - ";
        switch (predicted)
        {
            case "UNKNOWN":
                return "";
            // Labels are not built from the keys by a rule. Spacing, casing and spelling differ
            // case by case, so each new key needs its own case.
            case "Knudson_Knudson":
                return dashString + "Knudson";
            case "ERS_ECCS":
                return dashString + "ERS ECCS";
            case "CrapoBass":
                return dashString + "CrapoBass";
            case "ERS_ECCS_Zapletal":
                return dashString + "ERS ECCS Zapletal";
            case "Barcelona_Zapletal":
                return dashString + "Barcelona Zapletal";
            case "Pneumobill":
                return dashString + "Pneumobill";
            case "Forche2001":
                return dashString + "Forche 2001";
            // The key contains a non-ASCII character and must match it exactly.
            case "Hedenström_Solymar":
                return dashString + "Hedenström Solymar";
            case "HongKongThoracicSociety":
                return dashString + "Hong Kong Thoracic Society";
            case "NHANESIII":
                return dashString + "NHANES III";
            case "NHANESIII_AfricanAmerican":
                return dashString + "NHANES III African American";
            case "NHANESIII_MexicanAmerican":
                return dashString + "NHANES III Mexican American";
            case "NHANESIII_Others":
                return dashString + "NHANES III Others";
            case "NHANESIII_Asian":
                return dashString + "NHANES III Asian";
            case "Pereira":
                return dashString + "Pereira";
            // The key is matched exactly as written here. The label's spelling does not depend on
            // it.
            case "JapanRespiratotySociety":
                return dashString + "Japan Respiratory Society";
            case "CECA1971":
                return dashString + "CECA 1971";
            case "GLI":
                return dashString + "GLI";
            case "GLI_AfricanDescendent":
                return dashString + "GLI African Descendent";
            case "GLI_NorthEastAsia":
                return dashString + "GLI North East Asia";
            case "GLI_SouthEastAsia":
                return dashString + "GLI South East Asia";
            case "GLI_Other":
                return dashString + "GLI Other";
            case "SouthKorean":
                return dashString + "South Korean";
            case "Chile_2014":
                return dashString + "Chile 2014";
            case "Thailand":
                return dashString + "Thailand";
            case "Perez_Padilla":
                return dashString + "Perez Padilla";
            case "HCHS_SOL_Hispanic":
                return dashString + "HCHS SOL Hispanic";
            case "Brazil_Black":
                return dashString + "Brazil Black";
            case "Brazil_Children_White_Jones":
                return dashString + "Brazil Children white Jones";
            case "Brazil_Children_Black_Jones":
                return dashString + "Brazil Children black Jones";
            case "GLI_Race_Neutral":
                return dashString + "GLI Race Neutral";

            // A null key also lands here, because no case matches null.
            default:
                return "";
        }
    }
}
