/*
 * Checks the display text of StateChangedEventArgs and the per-character geometry of RBTextGlyph:
 * joining two glyphs, reading character boxes and blanking unavailable characters.
 */
using System;
using System.Drawing;
using NORSATIX.Interfaces.Document;
using NORSATIX.Interfaces.PDF;
using PdfParser.Models;
using Xunit;

namespace PdfParser.Tests
{
    public class ModelTests
    {
        [Fact]
        public void StateChangedTextDependsOnStatusAndPage()
        {
            string nl = Environment.NewLine;
            // Done shows only the status word. The message and page number are not shown.
            Assert.Equal("Done", new StateChangedEventArgs(State.Done, "ignored", 2).ToString());
            // Error puts the message after "Error: " on the same line. A page of -1 adds nothing.
            Assert.Equal("Error: Wrong file name", new StateChangedEventArgs(State.Error, "Wrong file name", -1).ToString());
            // In-process text puts status, message and "Page number N" on separate lines joined
            // with Environment.NewLine. A page of -1 drops the last line.
            Assert.Equal("Processing" + nl + "Extracting text" + nl + "Page number 3", new StateChangedEventArgs(State.InPocess, "Extracting text", 3).ToString());
            Assert.Equal("Processing" + nl + "Openning document", new StateChangedEventArgs(State.InPocess, "Openning document", -1).ToString());
        }

        /// <summary>
        /// Builds a glyph at Y 10 and height 12, giving each character a 5-wide box starting at the
        /// matching x.
        /// </summary>
        private static RBTextGlyph Glyph(string text, float x, params float[] charXs)
        {
            var glyph = new RBTextGlyph { Text = text, X = x, Y = 10, Height = 12 };
            var boxes = new RectangleF[charXs.Length];
            for (int i = 0; i < charXs.Length; i++)
            {
                boxes[i] = new RectangleF(charXs[i], 10, 5, 12);
            }

            glyph.SetCharsLocation(boxes);
            return glyph;
        }

        [Fact]
        public void AppendJoinsWithASpaceThatSpansTheGap()
        {
            // "ab" ends at 15+5=20 and "cd" starts at 28. Append inserts a space at index 2 that
            // spans 20 to 28, width 8. So 'd' is at index 4, the whole glyph runs from 10 to 38
            // (width 28), and index 5 throws.
            var glyph = Glyph("ab", 10, 10, 15);
            glyph.Append(Glyph("cd", 28, 28, 33));

            Assert.Equal("ab cd", glyph.Text);
            Assert.Equal(new RectangleF(20, 10, 8, 12), glyph.GetCharLocation(2));
            Assert.Equal(new RectangleF(33, 10, 5, 12), glyph.GetCharLocation(4));
            Assert.Equal(28, glyph.Width);
            Assert.Throws<IndexOutOfRangeException>(() => glyph.GetCharLocation(5));

            // Appending to an empty glyph adds no leading space, so 'd' sits at index 1.
            var line = new RBTextGlyph();
            line.Append(Glyph("cd", 28, 28, 33));
            Assert.Equal("cd", line.Text);
            Assert.Equal(new RectangleF(33, 10, 5, 12), line.GetCharLocation(1));
        }

        [Fact]
        public void RedactedTextBlanksUnavailableCharacters()
        {
            // IsCharAvailable is reached through the interface cast, and index 1 ('b') is marked
            // unavailable.
            var glyph = Glyph("abc", 0, 0, 5, 10);
            ((ITextGlyphModel)glyph).IsCharAvailable[1] = false;

            // RedactedText puts '\0' where a character is unavailable, while Text keeps the
            // original characters.
            Assert.Equal("a\0c", glyph.RedactedText);
            Assert.Equal("abc", glyph.Text);
        }
    }
}
