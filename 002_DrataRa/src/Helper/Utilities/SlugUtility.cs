/*
 * Turns text into a lowercase slug of only a-z, 0-9 and single inner hyphens, so "Café Déjà Vu!"
 * becomes "cafe-deja-vu".
 */
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace DrataRa.Helper.Utilities
{
    internal class SlugUtility
    {
        public static string GenerateSlug(string input)
        {
            // Convert to lowercase
            input = input.ToLowerInvariant();

            // Transliterate non-Latin characters to Latin equivalents
            input = TransliterateToLatin(input);

            // Replace spaces with hyphens
            input = input.Replace(" ", "-");

            // Remove invalid characters (keep only a-z, 0-9, hyphens)
            input = Regex.Replace(input, @"[^a-z0-9\-]", "");

            // Replace multiple consecutive hyphens with a single hyphen
            input = Regex.Replace(input, @"-+", "-");

            // Trim hyphens from the beginning and end of the string
            input = input.Trim('-');

            // Characters with no Latin base letter are removed entirely, so input made only of
            // them yields an empty string.
            return input;
        }

        private static string TransliterateToLatin(string input)
        {
            // FormD splits accented letters into a base letter plus combining marks, such as é
            // into e and an acute mark; dropping NonSpacingMark keeps the base letter, and FormC
            // recomposes what is left.
            string normalized = input.Normalize(NormalizationForm.FormD);

            StringBuilder sb = new StringBuilder();

            foreach (char c in normalized)
            {
                UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(c);
                if (category != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
