// Stand-in for BitMiracle.Docotic.Pdf's PdfPage: only the members PdfParser calls. Its size,
// rotation and boxes live in PDFsharp's page; its text and images are read by PdfPig; it is drawn
// by the MoonPdfLib stand-in (mutool).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MoonPdfLib.MuPdf;
using Pig = UglyToad.PdfPig;
using Sharp = PdfSharp.Pdf;

namespace BitMiracle.Docotic.Pdf
{
    public class PdfPage
    {
        internal PdfPage(PdfDocument owner, Sharp.PdfPage inner)
        {
            this.owner = owner;
            Inner = inner;
            Canvas = new PdfCanvas(this);
        }

        public double Width
        {
            get
            {
                return MediaRect.Width;
            }

            set
            {
                var media = MediaRect;
                SetMedia(media.X1, media.Y1, media.X1 + value, media.Y2);
            }
        }

        public double Height
        {
            get
            {
                return MediaRect.Height;
            }

            set
            {
                var media = MediaRect;
                SetMedia(media.X1, media.Y1, media.X2, media.Y1 + value);
            }
        }

        public PdfSize Size
        {
            get
            {
                return new PdfSize(Width, Height);
            }

            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public PdfRotation Rotation
        {
            get
            {
                return (PdfRotation)((Inner.Rotate % 360 + 360) % 360 / 90);
            }

            set
            {
                Inner.Rotate = (int)value * 90;
                owner.Changed();
            }
        }

        /// <summary> Portait when the height is at least the width; setting the other one swaps them </summary>
        public PdfPaperOrientation Orientation
        {
            get
            {
                return Height >= Width ? PdfPaperOrientation.Portait : PdfPaperOrientation.Landscape;
            }

            set
            {
                if (value != Orientation)
                {
                    Size = new PdfSize(Height, Width);
                }
            }
        }

        public PdfBox MediaBox
        {
            get { return GetBox("/MediaBox"); }
            set { SetBox("/MediaBox", value); }
        }

        public PdfBox CropBox
        {
            get { return GetBox("/CropBox"); }
            set { SetBox("/CropBox", value); }
        }

        public PdfBox ArtBox
        {
            get { return GetBox("/ArtBox"); }
            set { SetBox("/ArtBox", value); }
        }

        public PdfBox BleedBox
        {
            get { return GetBox("/BleedBox"); }
            set { SetBox("/BleedBox", value); }
        }

        public PdfCanvas Canvas { get; private set; }

        /// <summary> One PdfTextData a word, with one for each of its characters </summary>
        public PdfCollection<PdfTextData> GetWords()
        {
            var page = PigPage;
            var topLeft = TopLeft(page);
            return new PdfCollection<PdfTextData>(ReadWords(page).Select(word => Text(word.Text, word.Letters, topLeft)).ToList());
        }

        /// <summary>
        /// The page's text pieces: a word and the space that follows it on its line. Pieces of one
        /// line in one font share Top and Bottom.
        /// </summary>
        public PdfCollection<PdfPageObject> GetObjects()
        {
            return new PdfCollection<PdfPageObject>(ReadPieces().SelectMany(line => line).ToList<PdfPageObject>());
        }

        /// <summary> The lines of GetObjects, each the concatenation of its pieces </summary>
        public string GetText()
        {
            return string.Join("\n", ReadPieces().Select(line => string.Concat(line.Select(piece => piece.Text))));
        }

        public PdfCollection<PdfPaintedImage> GetPaintedImages()
        {
            var page = PigPage;
            var topLeft = TopLeft(page);
            var images = page.GetImages().Select(image => new PdfPaintedImage(topLeft(image.BoundingBox), image)).ToList();
            return new PdfCollection<PdfPaintedImage>(images);
        }

        /// <summary> Draws the page as mutool renders it, at its size, at the origin of graphics </summary>
        public void Draw(Graphics graphics)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pdf");
            try
            {
                File.WriteAllBytes(file, owner.Snapshot());
                float dpi = Math.Max(72f, graphics.DpiX);
                using (var bitmap = MuPdfWrapper.ExtractPage(new FileSource(file), owner.IndexOf(this) + 1, dpi / 72f))
                {
                    var state = graphics.Save();
                    graphics.PageUnit = GraphicsUnit.Point;
                    graphics.PageScale = 1;
                    graphics.DrawImage(bitmap, new RectangleF(0, 0, bitmap.Width * 72f / dpi, bitmap.Height * 72f / dpi));
                    graphics.Restore(state);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        internal Sharp.PdfPage Inner { get; set; }

        internal PdfDocument Owner
        {
            get { return owner; }
        }

        internal int Index
        {
            get { return owner.IndexOf(this); }
        }

        private Sharp.PdfRectangle MediaRect
        {
            get { return Inner.MediaBox; }
        }

        private Pig.Content.Page PigPage
        {
            get { return owner.Reader.GetPage(Index + 1); }
        }

        /// <summary>
        /// Turns PdfPig's rectangles (from the crop box's bottom-left, Y up, as the page is shown)
        /// into ones from the media box's top-left, Y down.
        /// </summary>
        private Func<Pig.Core.PdfRectangle, PdfRectangle> TopLeft(Pig.Content.Page page)
        {
            var crop = CropBox;
            return rect => new PdfRectangle(rect.Left + crop.X, page.Height - rect.Top + crop.Y, rect.Width, rect.Height);
        }

        private void SetMedia(double x1, double y1, double x2, double y2)
        {
            Inner.MediaBox = new Sharp.PdfRectangle(new PdfSharp.Drawing.XPoint(x1, y1), new PdfSharp.Drawing.XPoint(x2, y2));
            owner.Changed();
        }

        /// <summary> A box as PDF states it; a missing one is the crop box, and that is the media box </summary>
        private PdfBox GetBox(string key)
        {
            var media = MediaRect;
            var box = Inner.Elements.GetRectangle(key);
            if (box.IsZero)
            {
                return key == "/CropBox" || key == "/MediaBox" ? new PdfBox(0, 0, media.Width, media.Height) : CropBox;
            }

            return new PdfBox(box.X1 - media.X1, media.Y2 - box.Y2, box.Width, box.Height);
        }

        private void SetBox(string key, PdfBox box)
        {
            if (key == "/MediaBox")
            {
                SetMedia(0, 0, box.Width, box.Height);
                return;
            }

            var media = MediaRect;
            double left = media.X1 + box.X;
            double top = media.Y2 - box.Y;
            Inner.Elements.SetRectangle(key, new Sharp.PdfRectangle(new PdfSharp.Drawing.XPoint(left, top - box.Height), new PdfSharp.Drawing.XPoint(left + box.Width, top)));
            owner.Changed();
        }

        private static List<Pig.Content.Word> ReadWords(Pig.Content.Page page)
        {
            return page.GetWords().Where(word => !string.IsNullOrWhiteSpace(word.Text)).ToList();
        }

        /// <summary> The words grouped into lines, top to bottom, each line left to right </summary>
        private List<List<PdfTextData>> ReadPieces()
        {
            var page = PigPage;
            var topLeft = TopLeft(page);
            var lines = new List<List<Pig.Content.Word>>();
            foreach (var word in ReadWords(page).OrderByDescending(w => w.Letters[0].StartBaseLine.Y))
            {
                var last = lines.LastOrDefault();
                double baseline = word.Letters[0].StartBaseLine.Y;
                if (last != null && Math.Abs(last[0].Letters[0].StartBaseLine.Y - baseline) < word.BoundingBox.Height / 2)
                {
                    last.Add(word);
                }
                else
                {
                    lines.Add(new List<Pig.Content.Word> { word });
                }
            }

            var result = new List<List<PdfTextData>>();
            foreach (var line in lines)
            {
                var words = line.OrderBy(w => w.BoundingBox.Left).ToList();
                var pieces = words.Select((w, i) => Text(i < words.Count - 1 ? w.Text + " " : w.Text, w.Letters, topLeft)).ToList();
                foreach (var sameFont in pieces.GroupBy(p => p.Font))
                {
                    double top = sameFont.Min(p => p.Bounds.Top);
                    double bottom = sameFont.Max(p => p.Bounds.Bottom);
                    foreach (var piece in sameFont)
                    {
                        piece.Bounds = new PdfRectangle(piece.Bounds.Left, top, piece.Bounds.Width, bottom - top);
                    }
                }

                result.Add(pieces);
            }

            return result;
        }

        /// <summary>
        /// Text from PdfPig's letters. Each character's box is the letter's loose box, which has
        /// the font's ascent and descent, so letters of one font on one line share top and bottom.
        /// </summary>
        private PdfTextData Text(string text, IReadOnlyList<Pig.Content.Letter> letters, Func<Pig.Core.PdfRectangle, PdfRectangle> topLeft)
        {
            // The direction of the baseline: M12 is 0 for upright text only.
            var first = letters[0];
            double dx = first.EndBaseLine.X - first.StartBaseLine.X;
            double dy = first.EndBaseLine.Y - first.StartBaseLine.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length == 0)
            {
                dx = 1;
                length = 1;
            }

            var origin = topLeft(new Pig.Core.PdfRectangle(first.StartBaseLine, first.StartBaseLine));
            var matrix = new PdfMatrix(dx / length, -dy / length, dy / length, dx / length, origin.Left, origin.Top);

            var characters = letters.Select(letter => new PdfTextData(letter.Value, topLeft(letter.GlyphRectangleLoose), matrix, Font(letter), letter.PointSize, null)).ToList();
            double left = characters.Min(c => c.Bounds.Left);
            double top = characters.Min(c => c.Bounds.Top);
            var bounds = new PdfRectangle(left, top, characters.Max(c => c.Bounds.Right) - left, characters.Max(c => c.Bounds.Bottom) - top);
            return new PdfTextData(text, bounds, matrix, Font(first), first.PointSize, characters);
        }

        private PdfFont Font(Pig.Content.Letter letter)
        {
            string name = letter.FontName ?? string.Empty;
            bool bold = letter.FontDetails != null && letter.FontDetails.IsBold || name.Contains("Bold");
            bool italic = letter.FontDetails != null && letter.FontDetails.IsItalic || name.Contains("Italic") || name.Contains("Oblique");
            return owner.AddFont(name, bold, italic, false, false);
        }

        private readonly PdfDocument owner;
    }
}
