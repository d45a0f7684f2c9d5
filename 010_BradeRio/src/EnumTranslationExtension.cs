/*
 * Looks up a localized label for any enum value under the key TypeName_Value, for example
 * PrintType_VC_STANDARD. If no resource exists, it falls back to the value's name.
 */
using System;
using BradeRio.Properties;

namespace BradeRio
{
    public static class EnumTranslationExtension
    {
        public static string ToCustomString<TEnum>(this TEnum enumElement) where TEnum : Enum
        {
            var resourceKey = enumElement.GetType().Name + "_" + enumElement.ToString();

            return EnumResources.ResourceManager.GetString(resourceKey) ?? enumElement.ToString();
        }
    }
}
