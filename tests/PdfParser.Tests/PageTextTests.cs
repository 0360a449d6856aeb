/*
 * Exercises the page-level jobs on a two-line sample PDF and on a drawn bitmap.
 * RBWordsExtractor.SetTextPdf fills an RBPage's PdfTextCollection from a Docotic page, RBPrinter
 * renders a page onto a Graphics, and RBWordsExtractor.SetTextOCR fills OCRTextCollection from an
 * image. Each check reads back the text and positions that land in the page model or the pixels
 * that get painted.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using BitMiracle.Docotic.Pdf;
using PdfParser.Models;
using Xunit;

namespace PdfParser.Tests
{
    /// <summary> The page jobs behind RBParser, whose licence check stops it here </summary>
    public class PageTextTests
    {
        /// <summary>
        /// The path is resolved against the test binary directory, so the sample PDF must be copied
        /// into a data folder in the build output.
        /// </summary>
        private static readonly string TwoLines = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "two-lines.pdf");

        [Fact]
        public void PdfTextLayerHasOneGlyphPerLine()
        {
            var page = new RBPage();
            using (var document = new PdfDocument(TwoLines))
            {
                // The document is disposed right after extraction, and the assertions below still
                // read the glyphs from the page model.
                RBWordsExtractor.SetTextPdf(document.Pages[0], page);
            }

            Assert.Equal(new[] { "The quick brown fox", "jumps over the lazy dog" }, page.PdfTextCollection.Select(g => g.Text));
            var line = page.PdfTextCollection[0];
            // Every character box in the first line must start to the right of the one before it.
            for (int i = 1; i < line.Text.Length; i++)
            {
                Assert.True(line.GetCharLocation(i).X > line.GetCharLocation(i - 1).X);
            }

            // The one-point range on each side allows for rounding in the extracted left edge.
            Assert.InRange(line.X, 71, 73);
            // The second line's Y is below the first line's vertical middle, which shows Y grows
            // down the page.
            Assert.True(page.PdfTextCollection[1].Y > line.Y + line.Height / 2);
        }

        /// <summary>
        /// Counts pixels in the area whose HSL brightness is under 0.5, looping over columns and
        /// then rows.
        /// </summary>
        private static int DarkPixels(Bitmap bitmap, Rectangle area)
        {
            int dark = 0;
            for (int x = area.Left; x < area.Right; x++)
            {
                for (int y = area.Top; y < area.Bottom; y++)
                {
                    if (bitmap.GetPixel(x, y).GetBrightness() < 0.5)
                    {
                        dark++;
                    }
                }
            }

            return dark;
        }

        [Fact]
        public void PrinterDrawsThePageText()
        {
            var printer = new RBPrinter(TwoLines);
            using (var bitmap = new Bitmap(612, 792))
            {
                bitmap.SetResolution(72, 72);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    // Draws page index 0 onto the white bitmap.
                    printer.Draw(graphics, 0);
                }

                // At 72 dpi one pixel is one point. The first line stands at 72, 62 to 200, 75.
                Assert.True(DarkPixels(bitmap, new Rectangle(72, 60, 130, 18)) > 50);
                // Rows 200 to 499 across the full width must stay white, so nothing is painted
                // below the text.
                Assert.Equal(0, DarkPixels(bitmap, new Rectangle(0, 200, 612, 300)));
            }

            // After ReleaseDocument, Draw is expected to throw NullReferenceException.
            printer.ReleaseDocument();
            Assert.Throws<NullReferenceException>(() => printer.Draw(null, 0));
        }

        [Fact]
        public void OcrLayerHoldsTheWordsInReadingOrder()
        {
            var page = new RBPage();
            // Two lines of 40-pixel black text are drawn at y 40 and y 160 on a white 1000 by 300
            // image.
            using (var bitmap = new Bitmap(1000, 300))
            {
                using (var graphics = Graphics.FromImage(bitmap))
                using (var font = new Font("DejaVu Sans", 40, GraphicsUnit.Pixel))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString("Redact this name", font, Brushes.Black, 40, 40);
                    graphics.DrawString("before sharing it", font, Brushes.Black, 40, 160);
                }

                RBWordsExtractor.SetTextOCR(bitmap, 2f, page);
            }

            // Joining the OCR glyphs with single spaces must give both drawn lines in order, the
            // upper line's words before the lower line's.
            Assert.Equal("Redact this name before sharing it", string.Join(" ", page.OCRTextCollection.Select(g => g.Text)));
            // A Y over 70 shows the last word came from the lower line, not the upper one.
            Assert.True(page.OCRTextCollection.Last().Y > 70);
        }
    }
}
