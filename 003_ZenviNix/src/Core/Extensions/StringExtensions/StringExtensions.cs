/*
 * Extension methods that clean a string into a usable file name, by dropping or replacing the
 * characters the platform rejects, and that cut a string to a maximum length.
 */
using System;
using System.IO;
using System.Linq;

namespace ZenviNix.Core.Extensions.StringExtensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Converts a string to a file system valid file name.
        /// </summary>
        /// <param name="value">String to normalize</param>
        /// <param name="invalidCharacterReplacement">Character to replace invalid characters in the string</param>
        /// <param name="defaultName">Name returned when no valid file name can be built</param>
        /// <returns>Clean file name</returns>
        public static string ToFileName(this string value, char? invalidCharacterReplacement = null, string defaultName = null)
        {
            // Null or empty input returns defaultName, and throws when there is no defaultName;
            // the same rule applies again below when cleaning leaves nothing.
            if (string.IsNullOrEmpty(value))
            {
                if (defaultName == null)
                    throw new ArgumentException("Cannot convert empty string to a file name.", nameof(value));

                return defaultName;
            }

            // The selector's own comparison rejects every control character below space, so only
            // the printable invalid characters need the list lookup.
            var invalidChars = Path.GetInvalidFileNameChars().Where(c => c >= ' ');
            Func<char, bool> invalidCharSelector = c => c < ' '  || invalidChars.Contains(c);

            System.Collections.Generic.IEnumerable<char> chars = null;

            if (invalidCharacterReplacement.HasValue)
            {
                // A replacement that is itself invalid would leave the name invalid, so it is
                // refused before any character is mapped.
                if (invalidCharSelector(invalidCharacterReplacement.Value))
                    throw new ArgumentException("The invalid character replacement character is invalid.");

                // With '_' as the replacement, "a/b" becomes "a_b"; the branch below drops the
                // character instead and gives "ab".
                chars = value.Select(c => invalidCharSelector(c) ? invalidCharacterReplacement.Value : c);
            }
            else
            {
                chars = value.Where(c => !invalidCharSelector(c));
            }

            if (!chars.Any())
            {
                if (defaultName == null)
                    throw new ArgumentException("The specified string contains no valid file name characters.", nameof(value));

                return defaultName;
            }

            return new string(chars.ToArray());
        }

        public static string Truncate(this string value, int maxLength)
        {
            if (value == null)
            {
                return null;
            }

            // A string no longer than maxLength comes back unchanged; "abcdef" with maxLength 3
            // gives "abc".
            if (value.Length <= maxLength)
            {
                return value;
            }

            return value.Substring(0, maxLength);
        }
    }
}
