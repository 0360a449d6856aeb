/*
 * Round-trips phrase and reason-group lists through CSVParser's save and load methods, and checks
 * which hand-written lines the loaders drop. Xunit builds a new instance for each test, so every
 * test gets its own empty temp file, which Dispose deletes afterwards. The round-trip tests write
 * with the Save methods and read back, while the other tests write raw semicolon-separated text.
 */
using System;
using System.IO;
using System.Linq;
using NORSATIX.Interfaces;
using PdfParser.Models;
using Xunit;

namespace PdfParser.Tests
{
    public class CSVParserTests : IDisposable
    {
        /// <summary>
        /// Path.GetTempFileName creates a zero-byte file and returns its path, so the file exists
        /// before any test writes to it.
        /// </summary>
        private readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void PhrasesLoadBackAsSaved()
        {
            // The second phrase holds both a double quote and the semicolon separator, so the
            // round trip only passes if saving escapes them and loading undoes that.
            var phrases = new IPhraseModel[]
            {
                new RBPhraseModel("John Smith", true, false),
                new RBPhraseModel("say \"hi\"; bye", false, true)
            };

            CSVParser.SavePhrases(file, phrases);
            var loaded = CSVParser.LoadPhrases(file);

            Assert.Equal(new[] { "John Smith", "say \"hi\"; bye" }, loaded.Select(p => p.Content));
            Assert.Equal(new[] { true, false }, loaded.Select(p => p.WholeWord));
            Assert.Equal(new[] { false, true }, loaded.Select(p => p.CaseSensitive));
        }

        [Fact]
        public void PhraseLinesWithUnclosedQuoteOrBlankAreSkipped()
        {
            // Three lines: one opening with a quote that never closes, one blank, and an unquoted
            // row. Only the last loads, which also shows that unquoted fields are accepted.
            File.WriteAllText(file, "\"broken;1;0\n\nplain;0;1\n");

            var loaded = CSVParser.LoadPhrases(file);

            Assert.Equal("plain", Assert.Single(loaded).Content);
        }

        [Fact]
        public void GroupsLoadBackWithDescriptions()
        {
            var privacy = new RBReasonGroup("Privacy");
            privacy.Codes.Add(new RBReasonCode("b6", "Privacy", "Personal info"));
            // The constructor order is reason, title, description, as the assertions below read
            // back. This title has quotes and this description has the separator.
            privacy.Codes.Add(new RBReasonCode("b7", "\"C\" law", "Law; enforcement"));

            CSVParser.SaveGroups(file, new IReasonGroup[] { privacy });
            var group = Assert.Single(CSVParser.LoadGroups(file));

            Assert.Equal("Privacy", group.Name);
            Assert.Equal(new[] { "b6", "b7" }, group.Codes.Select(c => c.Reason));
            Assert.Equal(new[] { "Privacy", "\"C\" law" }, group.Codes.Select(c => c.Title));
            Assert.Equal(new[] { "Personal info", "Law; enforcement" }, group.Codes.Select(c => c.Description));
        }

        [Fact]
        public void GroupRowsMergeByNameAndUnclosedQuoteAndShortLinesAreSkipped()
        {
            // Row by row: A/1 and B/2 load; A/3 has an unclosed quote before d3; the blank line is
            // skipped; "A;5;t5" is short; "A";"6";"t6" is short too; A/4 loads.
            File.WriteAllText(file,
                "\"A\";\"1\";\"t1\";\"d1\";\n" +
                "\"B\";\"2\";\"t2\";\"d2\";\n" +
                "\"A\";\"3\";\"t3\";\"d3;\n" +
                "\n" +
                "A;5;t5\n" +
                "\"A\";\"6\";\"t6\";\n" +
                "\"A\";\"4\";\"t4\";\"d4\";\n");

            var groups = CSVParser.LoadGroups(file);

            // Groups come back in first-appearance order, and the later A row is appended to the
            // existing A group instead of making a second one.
            Assert.Equal(new[] { "A", "B" }, groups.Select(g => g.Name));
            Assert.Equal(new[] { "1", "4" }, groups[0].Codes.Select(c => c.Reason));
        }
    }
}
