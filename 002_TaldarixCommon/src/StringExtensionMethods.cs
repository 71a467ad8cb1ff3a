/*
 * String helpers for null-tolerant trimming and comparison, parsing with a fallback value,
 * capitalising, removing whitespace, extracting parenthesised text, and a lazy sequence filter
 * that drops the last element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Taldarix.Common
{
    // generally text corresponds to characters or string data as our data model

    public static class StringExtensionMethods
    {
        public static string TrimIfNotNull(this string text) => text is null ? null : text.Trim();

        /// <summary>
        /// Each To... parser returns valueIfError for null, empty or unparsable text. The numeric
        /// TryParse calls use the current culture, so accepted separators and signs depend on the
        /// machine setting.
        /// </summary>
        public static int ToInt32(this string text, int valueIfError)
        {
            if (int.TryParse(text, out int value))
            {
                return value;
            }
            return valueIfError;
        }

        public static uint ToUInt32(this string text, uint valueIfError)
        {
            if (uint.TryParse(text, out uint value))
            {
                return value;
            }
            return valueIfError;
        }

        public static ushort ToUInt16(this string text, ushort valueIfError)
        {
            if (ushort.TryParse(text, out ushort value))
            {
                return value;
            }
            return valueIfError;
        }

        public static float ToSingle(this string text, float valueIfError)
        {
            if (float.TryParse(text, out float value))
            {
                return value;
            }
            return valueIfError;
        }

        public static bool ToBoolean(this string text, bool valueIfError)
        {
            if (bool.TryParse(text, out bool value))
            {
                return value;
            }
            return valueIfError;
        }

        /// <summary>
        /// Yields each element only after the next one has been read, so the final element is never
        /// returned. Example: 1, 2, 3 yields 1, 2; empty or one-element input yields nothing.
        /// </summary>
        public static IEnumerable<T> SkipLast<T>(this IEnumerable<T> source)
        {
            using (var e = source.GetEnumerator())
            {
                if (e.MoveNext())
                {
                    for (var value = e.Current; e.MoveNext(); value = e.Current)
                    {
                        yield return value;
                    }
                }
            }
        }

        /// <summary>
        /// Two nulls count as equal and one null as unequal; otherwise the comparison is ordinal
        /// and case-insensitive.
        /// </summary>
        public static bool CaseInsensitiveEquals(this string string1, string string2)
        {
            if (string1 == null && string2 == null)
            {
                return true;
            }
            if (string1 == null || string2 == null)
            {
                return false;
            }
            return string1.Equals(string2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Null and empty input both return an empty string, never null. Only the first character
        /// changes, using the current culture's upper-casing.
        /// </summary>
        public static string InitialCap(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            else if (text.Length == 1)
            {
                return char.ToUpper(text[0]).ToString();
            }
            else
            {
                return char.ToUpper(text[0]).ToString() + text.Substring(1);
            }
        }

        public static string RemoveWhiteSpace(this string text)
        {
            // A null text throws, because the query runs Where on it.
            return new string((from c in text
                               where !char.IsWhiteSpace(c)
                               select c).ToArray());
        }

        /// <summary>
        /// Example: "a (b) (c)" returns "b", and "f()" returns an empty string. Null comes back
        /// when there is no '(' or no ')' after it.
        /// </summary>
        public static string ExtractParenContents(this string text)
        {
            // the string may contain unrelated parens, fin the first '(' and the next ')' after that
            int openParen = text.IndexOf("(");
            if (openParen == -1)
            {
                return null;
            }
            // Moves past '(' so the search for ')' and the substring both start inside the
            // parentheses.
            openParen++;

            int closeParen = text.IndexOf(")", openParen);
            if (closeParen == -1)
            {
                return null;
            }

            return text.Substring(openParen, closeParen - openParen);
        }
    }
}
