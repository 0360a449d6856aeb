/*
 * Searches a string for a literal phrase or a regular expression and reports matches as lists of
 * character positions in that string. FindText collects all matches, FindTextNext the first after
 * a given position and FindTextPrevious the last before it; each forwards to a regex variant when
 * patternSearch is set and to a literal variant otherwise. Whole-word matching applies only to the
 * literal variants. An empty list means nothing was found.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NORSATIX.Interfaces.Document;
using NORSATIX.Interfaces.PDF;


namespace PdfParser
{
    static class RBTextFinder
    {
        public static List<int> FindText(string text, string pattern, bool patternSearch, bool caseSensitive, bool wholeWordMatch)
        {
            if (patternSearch)
                return FindPattern(text, pattern, caseSensitive);
            else
                return FindMatch(text, pattern, wholeWordMatch, caseSensitive);
        }

        public static List<int> FindTextNext(int indx, string text, string pattern, bool patternSearch, bool caseSensitive, bool wholeWordMatch)
        {
            if (patternSearch)
                return FindPatternNext(indx, text, pattern, caseSensitive);
            else
                return FindMatchNext(indx, text, pattern, wholeWordMatch, caseSensitive);
        }

        public static List<int> FindTextPrevious(int indx, string text, string pattern, bool patternSearch, bool caseSensitive, bool wholeWordMatch)
        {
            if (patternSearch)
                return FindPatternPrevious(indx, text, pattern, caseSensitive);
            else
                return FindMatchPrevious(indx, text, pattern, wholeWordMatch, caseSensitive);
        }

        private static List<int> FindPattern(string text, string pattern, bool caseSensitive)
        {
            List<int> l = new List<int>();
            // Each match contributes the positions of all its characters followed by a -1
            // separator; for example "ab" in "ab ab" gives 0, 1, -1, 3, 4, -1.
            MatchCollection mc = Regex.Matches(text, pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

            foreach (Match m in mc)
            {
                for (int i = 0; i < m.Length; i++)
                {
                    l.Add(m.Index + i);
                }
                l.Add(-1);
            }

            return l;
        }

        private static List<int> FindPatternNext(int indx, string text, string pattern, bool caseSensitive)
        {
            List<int> l = new List<int>();
            MatchCollection mc = Regex.Matches(text, pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

            foreach (Match m in mc)
            {
                // Strictly greater: a match starting exactly at indx is skipped, so searching
                // again from the current match's start moves on to the next one.
                if (m.Index > indx)
                {
                    for (int i = 0; i < m.Length; i++)
                    {
                        l.Add(m.Index + i);
                    }
                    break;
                }
            }                     
            return l;
        }

        private static List<int> FindPatternPrevious(int indx, string text, string pattern, bool caseSensitive)
        {
            List<int> l = new List<int>();
            MatchCollection mc = Regex.Matches(text, pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);

            foreach (Match m in mc)
            {
                // Matches come in order of position, so each earlier one replaces the last via
                // Clear and the loop stops at the first starting at or after indx, leaving the
                // nearest preceding match.
                if (m.Index >= indx)
                    break;
                l.Clear();
                for (int i = 0; i < m.Length; i++)
                {
                    l.Add(m.Index + i);
                }
            }
            return l;
        }
        

        private static List<int> FindMatch(string text, string pattern, bool wholeWordMatch, bool caseSensitive)
        {
            List<int> l = new List<int>();
            if (!caseSensitive)
            {
                text = text.ToLower();
                pattern = pattern.ToLower();
            }
            int i = 0;

            while (i != -1 && i < text.Length)
            {
                i = text.IndexOf(pattern, i);
                
                if (i != -1)
                {
                    // Without whole-word matching any hit counts; with it, the characters just
                    // before and after the hit must be a text boundary or not a letter or digit.
                    // Example: "cat" in "concat cat" is rejected at 3 because 'n' precedes it and
                    // accepted at 7, giving 7, 8, 9.
                    if (wholeWordMatch == false 
                        ||
                        (i == 0 || !Char.IsLetterOrDigit(text[i - 1]))
                        && 
                        (i + pattern.Length == text.Length || !Char.IsLetterOrDigit(text[i + pattern.Length]))
                    )
                    {
                        for (int j = i; j < i + pattern.Length; j++)
                        {
                            l.Add(j);
                        }
                    }
            
                    // Resuming one position after the hit start lets overlapping occurrences be
                    // found; for example "aa" in "aaa" is found at 0 and 1.
                    i++;
                }
                // A -1 is appended after every pass of the loop, including the last pass when
                // IndexOf finds nothing.
                l.Add(-1);
            }
            return l;
        }

        private static List<int> FindMatchNext(int indx, string text, string pattern, bool wholeWordMatch, bool caseSensitive)
        {
            List<int> l = new List<int>();
            if (!caseSensitive)
            {
                text = text.ToLower();
                pattern = pattern.ToLower();
            }
            // The literal search begins at indx itself, so unlike the regex variant a match
            // starting exactly at indx is returned.
            int i = indx;

            while (i != -1 && i < text.Length)
            {
                i = text.IndexOf(pattern, i);

                if (i != -1)
                {
                    if (wholeWordMatch == false
                        ||
                        (i == 0 || !Char.IsLetterOrDigit(text[i - 1]))
                        &&
                        (i + pattern.Length == text.Length || !Char.IsLetterOrDigit(text[i + pattern.Length]))
                    )
                    {
                        for (int j = i; j < i + pattern.Length; j++)
                        {
                            l.Add(j);
                        }
                        // Stops at the first qualifying hit, so the list holds one match's
                        // positions with no -1 separator.
                        break;
                    }
                    i++;
                }
            }
            return l;
        }

        private static List<int> FindMatchPrevious(int indx, string text, string pattern, bool wholeWordMatch, bool caseSensitive)
        {
            List<int> l = new List<int>();
            if (!caseSensitive)
            {
                text = text.ToLower();
                pattern = pattern.ToLower();
            }
            // Scans from the start of the text, keeping only the latest qualifying hit that begins
            // before indx.
            int i = 0;

            while (i != -1 && i < text.Length)
            {
                i = text.IndexOf(pattern, i);

                if (i != -1)
                {
                    if (wholeWordMatch == false
                        ||
                        (i == 0 || !Char.IsLetterOrDigit(text[i - 1]))
                        &&
                        (i + pattern.Length == text.Length || !Char.IsLetterOrDigit(text[i + pattern.Length]))
                    )
                    {
                        // Because hits are found in increasing order, the first qualifying one at
                        // or after indx ends the search.
                        if (i >= indx)
                            break;
                        l.Clear();
                        for (int j = i; j < i + pattern.Length; j++)
                        {
                            l.Add(j);
                        }
                    }
                    i++;
                }
            }
            return l;
        }
    }
}
