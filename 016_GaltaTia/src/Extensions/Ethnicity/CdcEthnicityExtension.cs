/*
 * Translates between EthnicCode values and coded race/ethnicity entries with display text.
 * GetCdcCodeAndDisplay holds the only mapping. GetEthnicCodeFromCdcCode inverts it by running
 * every enum value back through that method, so any edit to the forward mapping also changes the
 * reverse lookup.
 */
using BradeRio;
using BradeRio.Utilities;

namespace GaltaTia.Extensions.Ethnicity
{
    public static class CdcEthnicityExtension
    {
        public static (string code, string display) GetCdcCodeAndDisplay(this EthnicCode ethnicCode)
        {
            // These defaults are returned unchanged for NotSpecified, for any unlisted value, and
            // for the later cases that set only a display.
            string code = "UNK";
            string display = "Unknown";

            switch (ethnicCode)
            {
                case EthnicCode.Caucasian:
                    code = "2106-3";
                    display = "White";
                    break;

                // Several source values collapse onto one code, so the reverse lookup cannot tell
                // them apart.
                case EthnicCode.Oriental:
                case EthnicCode.NorthEastAsian:
                case EthnicCode.SouthEastAsian:
                case EthnicCode.Asian:
                    code = "2028-9";
                    display = "Asian";
                    break;

                case EthnicCode.Chinese:
                    code = "2034-7";
                    display = "Chinese";
                    break;

                case EthnicCode.Japanese:
                    code = "2039-6";
                    display = "Japanese";
                    break;

                case EthnicCode.Polynesian:
                    code = "2078-4";
                    display = "Polynesian";
                    break;

                case EthnicCode.NorthIndian:
                case EthnicCode.SouthIndian:
                    code = "2029-7";
                    display = "Asian Indian";
                    break;

                case EthnicCode.Pakistan:
                    code = "2044-6";
                    display = "Pakistani";
                    break;

                case EthnicCode.AfricanDescent:
                    code = "2060-2";
                    display = "African";
                    break;

                case EthnicCode.AfricanAmerican:
                    code = "2058-6";
                    display = "African American";
                    break;

                case EthnicCode.Aboriginal:
                    code = "1072-8";
                    display = "Mexican American Indian";
                    break;

                case EthnicCode.Mexican:
                    code = "1074-4";
                    display = "Spanish American Indian";
                    break;

                // From here down only the display changes and the code stays UNK, so these values
                // share their code with NotSpecified.
                case EthnicCode.CentralAmerican:
                    display = "Central American";
                    break;

                case EthnicCode.Cuban:
                    display = "Cuban";
                    break;

                case EthnicCode.Dominican:
                    display = "Domenican";
                    break;

                case EthnicCode.MexicanAmerican:
                    display = "Mexican";
                    break;

                case EthnicCode.PuertoRican:
                    display = "Puerto Rican";
                    break;

                case EthnicCode.SouthAmerican:
                    display = "South American";
                    break;

                case EthnicCode.Otherormixed:
                    display = "Other or mixed";
                    break;

                case EthnicCode.NotSpecified:
                    break;
                default:
                    break;
            }

            return (code, display);
        }

        /// <summary>
        /// Returns the first value the enumeration yields whose forward code equals the input; with
        /// several matches the earliest one wins. For example, 2028-9 gives whichever of Oriental,
        /// NorthEastAsian, SouthEastAsian or Asian comes first.
        /// </summary>
        public static EthnicCode GetEthnicCodeFromCdcCode(this string code)
        {
            // A null code skips the scan and falls through to NotSpecified.
            if (code != null)
            {
                foreach (EthnicCode ethnicCode in EnumUtility<EthnicCode>.GetEnumerable())
                {
                    // The string comparison is ordinal and case-sensitive, so "unk" matches
                    // nothing. Input "UNK" matches the first value whose code stayed at the
                    // default, which need not be NotSpecified.
                    if (ethnicCode.GetCdcCodeAndDisplay().code == code)
                    {
                        return ethnicCode;
                    }
                }  
            }

            // Reached on null input or when no value maps to the given code.
            return EthnicCode.NotSpecified;
        }

    }
}
