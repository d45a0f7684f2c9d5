/*
 * Adds a Capitalize extension that puts the first character in upper case and the rest in lower
 * case.
 */
using System;

namespace DrataRa.Extensions
{
    public static class StringExtensions
    {
        public static string Capitalize(this string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return str;
            }

            // For example, "hELLO" becomes "Hello", and a single character is only upper-cased;
            // both case changes use the current culture.
            return $"{str[..1].ToUpper()}{str.AsSpan(1, str.Length - 1).ToString().ToLower()}";
        }
    }
}
