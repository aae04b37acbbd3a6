/*
 * String extension helpers that parse numbers with the invariant culture, read loose boolean
 * words, and join whitespace-separated words into camel case.
 */
using System;
using System.Globalization;

namespace Fennevo.Utils
{
    public static class StringParser
    {
        public static int ToInt(this string str)
        {
            // Throws on text that is not a whole number or lies outside the Int32 range.
            return Int32.Parse(str, CultureInfo.InvariantCulture);
        }

        public static float ToFloat(this string str)
        {
            return Single.Parse(str, CultureInfo.InvariantCulture);
        }

        public static bool ToBool(this string str)
        {
            // True for "1" or, ignoring case, for "true" or "yes"; any other text gives false.
            return (str.Equals("1") || str.ToLowerInvariant().Equals("true") || str.ToLowerInvariant().Equals("yes"));
        }

        public static string ToCamelCase(this string str)
        {
            if (str == null || str.Length < 2)
            {
                return str;
            }

            // An empty separator array splits on whitespace. Example: "Hello big world" gives
            // "helloBigWorld", and later words keep the case of their remaining letters.
            string[] words = str.Split(new char[0], StringSplitOptions.RemoveEmptyEntries);

            string result = words[0].ToLower();
            for (int i = 1; i < words.Length; i++)
            {
                result = $"{result}{words[i].Substring(0, 1).ToUpper()}{words[i].Substring(1)}";
            }

            return result;
        }

        private static string StringFormat(string str, params object[] args)
        {
            try
            {
                str = string.Format(str, args);
            }
            catch (FormatException)
            {
            }

            return str;
        }
    }
}
