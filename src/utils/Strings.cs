/*
 * Holds shared constant strings and a string extension that cuts text into consecutive chunks of a
 * given size.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace NorreNex.utils
{
    public class Strings
    {
        public const string Ok                      = "Ok";
        public const string PayAttention            = "Attenzione";
        public const string AppName                 = "NorreNex";
        public const string dravofenPrivacyPolicyURL    = "http://www.privacy-info.example/privacy.html";
    }

    public static class StringUtils {
        /// <summary>
        /// Keeps each index that is a multiple of size and takes size characters from it: "abcdefg"
        /// with size 3 gives "abc", "def", "g". An empty string gives an empty list, while size 0
        /// on non-empty text throws.
        /// </summary>
        public static List<string> SplitEvery(this string s, int size) {
            return s.Select((x, i) => i)
                .Where(i => i % size == 0)
                .Select(i => new string(s.Skip(i).Take(size).ToArray())).ToList();
        }
    }
}
