/*
 * Shared helper that tests whether text is an optional minus sign followed by ASCII digits, with
 * no range limit.
 */
using System.Text.RegularExpressions;

namespace DrataRa.Helper
{
    class RegexService
    {
        public static RegexService Instance = new RegexService();

        public bool IsInteger(string text)
        {
            Regex regex = new Regex("^-?[0-9]+$");
            return regex.IsMatch(text);
        }
    }
}
