/*
 * Masks listed words in text with a case-insensitive regex alternation. InitializeFilter must run
 * before ApplyFilter, which replaces each match with the mask.
 */
using System.Text.RegularExpressions;

namespace Util
{
    public class ProfanityFilter
    {
        private const char wordSeparator = ' ';

        private string mask;
        private Regex wordsRegex;

        public ProfanityFilter()
        {
        }

        public void InitializeFilter(string[] words, string filterMask = "***")
        {
            mask = filterMask;
            var joinedWords = string.Join("|", words);
            // The regex is built only on the first call, so later calls change the mask but keep
            // the first word list.
            if (wordsRegex == null)
            {
                wordsRegex = new Regex("(" + joinedWords + ")", RegexOptions.IgnoreCase);
            }
        }

        public string ApplyFilter(string text)
        {
            text = wordsRegex.Replace(text, mask);
            // Only trailing spaces are removed, such as those left when a masked word ended the
            // text.
            return text.TrimEnd(wordSeparator);
        }
    }
}
