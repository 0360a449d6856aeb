/*
 * Checks RBTextFinder's search over plain strings. The flags after the text and search term are
 * pattern, case-sensitive and whole-word, in that order. FindText returns a flat list of character
 * indexes with -1 after each hit, while FindTextNext and FindTextPrevious return the indexes of
 * one hit.
 */
using Xunit;

namespace PdfParser.Tests
{
    public class RBTextFinderTests
    {
        [Fact]
        public void ExactSearchMarksEachHitAndEndsItWithMinusOne()
        {
            // Hits at 0 and 3 each give two indexes followed by -1. This exact search also ends
            // with one more -1.
            Assert.Equal(new[] { 0, 1, -1, 3, 4, -1, -1 }, RBTextFinder.FindText("ab ab", "ab", false, false, false));
        }

        [Fact]
        public void WholeWordSkipsHitsInsideWords()
        {
            // The "cat" at index 3 inside "concat" is skipped, while the one at 7 counts because a
            // '.' follows it.
            var hits = RBTextFinder.FindText("concat cat.", "cat", false, false, true);

            Assert.Equal(new[] { 7, 8, 9 }, hits.FindAll(i => i != -1));
        }

        [Fact]
        public void CaseSensitiveSearchSkipsOtherCase()
        {
            Assert.Equal(new[] { 4, 5, 6 }, RBTextFinder.FindText("Cat cat", "cat", false, true, false).FindAll(i => i != -1));
            Assert.Equal(new[] { 0, 1, 2, 4, 5, 6 }, RBTextFinder.FindText("Cat cat", "cat", false, false, false).FindAll(i => i != -1));
        }

        [Fact]
        public void PatternSearchUsesRegularExpressions()
        {
            // "c.t" matches both "cat" and "cot", and here the list ends with a single -1.
            Assert.Equal(new[] { 0, 1, 2, -1, 4, 5, 6, -1 }, RBTextFinder.FindText("cat cot", "c.t", true, false, false));
        }

        [Fact]
        public void NextAndPreviousReturnTheNearestSingleHit()
        {
            const string text = "one two one two";

            // The hit at index 0 starts before 1, so the next one, at 8, is returned.
            Assert.Equal(new[] { 8, 9, 10 }, RBTextFinder.FindTextNext(1, text, "one", false, false, false));
            // Starting at 0 still returns the hit at 8, so a hit that begins at the start index is
            // not counted.
            Assert.Equal(new[] { 8, 9, 10 }, RBTextFinder.FindTextNext(0, text, "o.e", true, false, false));
            // The hit that begins at 12 is excluded, so the one at 4 comes back.
            Assert.Equal(new[] { 4, 5, 6 }, RBTextFinder.FindTextPrevious(12, text, "two", false, false, false));
            Assert.Equal(new[] { 0, 1, 2 }, RBTextFinder.FindTextPrevious(8, text, "o.e", true, false, false));
            // From index 9 no later "one" exists, so the result is empty.
            Assert.Empty(RBTextFinder.FindTextNext(9, text, "one", false, false, false));
        }
    }
}
