using System;
using System.Text;
using System.Text.RegularExpressions;

namespace torneTec.SetupGen.MasterSetup.Helper.Extensions
{
    /// <summary>
    /// Marks the hits of a search term (a pattern, case ignored) in BBCode texts, outside their tags.
    /// </summary>
    public static class SearchTermExtensions
    {
        private const string HitColor = "[color=#FF8C00]";

        private static readonly Regex BBTag = new Regex(@"\[/?(b|i|u|color|url)(=[^\]]*)?\]", RegexOptions.IgnoreCase);

        /// <summary>
        /// False when the term is no valid pattern, for example "(" or "C++".
        /// </summary>
        public static bool TryHighlightSearchTerm(this string[] texts, string term)
        {
            try
            {
                texts.HighlightSearchTerm(term, 0, false);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Colours every hit. Hits are numbered from 1 through the texts in order; if
        /// <paramref name="selected"/>, hit number <paramref name="index"/> is the current one and is
        /// also underlined, the only underline added.
        /// </summary>
        public static string[] HighlightSearchTerm(this string[] texts, string term, int index, bool selected)
        {
            return Highlight(texts, term, index, selected, out _);
        }

        /// <summary>
        /// The number of hits HighlightSearchTerm marks; 0 when the term is no valid pattern.
        /// </summary>
        public static int CountSearchTerm(this string[] texts, string term)
        {
            try
            {
                Highlight(texts, term, 0, false, out int hits);
                return hits;
            }
            catch (ArgumentException)
            {
                return 0;
            }
        }

        private static string[] Highlight(string[] texts, string term, int index, bool selected, out int hits)
        {
            var pattern = new Regex(term, RegexOptions.IgnoreCase);
            int hit = 0;
            MatchEvaluator mark = m =>
            {
                if (m.Length == 0)
                {
                    return m.Value;
                }
                hit++;
                return selected && hit == index ? "[u]" + HitColor + m.Value + "[/color][/u]" : HitColor + m.Value + "[/color]";
            };

            var result = new string[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                if (texts[i] == null)
                {
                    continue;
                }
                var text = new StringBuilder();
                int position = 0;
                foreach (Match tag in BBTag.Matches(texts[i]))
                {
                    text.Append(pattern.Replace(texts[i].Substring(position, tag.Index - position), mark)).Append(tag.Value);
                    position = tag.Index + tag.Length;
                }
                result[i] = text.Append(pattern.Replace(texts[i].Substring(position), mark)).ToString();
            }
            hits = hit;
            return result;
        }
    }
}
