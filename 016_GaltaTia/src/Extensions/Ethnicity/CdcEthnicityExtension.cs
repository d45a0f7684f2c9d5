using BradeRio;
using BradeRio.Utilities;

namespace GaltaTia.Extensions.Ethnicity
{
    public static class CdcEthnicityExtension
    {
        public static (string code, string display) GetCdcCodeAndDisplay(this EthnicCode ethnicCode)
        {
            string code = "UNK";
            string display = "Unknown";

            switch (ethnicCode)
            {
                case EthnicCode.Caucasian:
                    code = "2106-3";
                    display = "White";
                    break;

                case EthnicCode.Mongoloid:
                case EthnicCode.Malagasy:
                case EthnicCode.Hindu:
                case EthnicCode.Peruvian:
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

                case EthnicCode.Malay:
                    code = "2078-4";
                    display = "Polynesian";
                    break;

                case EthnicCode.Lapp:
                case EthnicCode.Ainu:
                    code = "2029-7";
                    display = "Asian Indian";
                    break;

                case EthnicCode.Pakistani:
                    code = "2044-6";
                    display = "Pakistani";
                    break;

                case EthnicCode.Negrid:
                    code = "2060-2";
                    display = "African";
                    break;

                case EthnicCode.Congolais:
                    code = "2058-6";
                    display = "African American";
                    break;

                case EthnicCode.Inca:
                    code = "1072-8";
                    display = "Mexican American Indian";
                    break;

                case EthnicCode.Mexican:
                    code = "1074-4";
                    display = "Spanish American Indian";
                    break;

                case EthnicCode.Central_American:
                    display = "Central American";
                    break;

                case EthnicCode.Cuban:
                    display = "Cuban";
                    break;

                case EthnicCode.Dominican:
                    display = "Domenican";
                    break;

                case EthnicCode.Mexican_American:
                    display = "Mexican";
                    break;

                case EthnicCode.Puerto_Rican:
                    display = "Puerto Rican";
                    break;

                case EthnicCode.South_American:
                    display = "South American";
                    break;

                case EthnicCode.Other_or_Mixed:
                    display = "Other or mixed";
                    break;

                case EthnicCode.Unknown:
                    break;
                default:
                    break;
            }

            return (code, display);
        }

        public static EthnicCode GetEthnicCodeFromCdcCode(string code)
        {
            if (code != null)
            {
                foreach (EthnicCode ethnicCode in EnumUtility<EthnicCode>.GetEnumerable())
                {
                    if (ethnicCode.GetCdcCodeAndDisplay().code == code)
                    {
                        return ethnicCode;
                    }
                }  
            }

            return EthnicCode.No_Info;
        }

    }
}
