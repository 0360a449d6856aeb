// Stand-in for BitMiracle.Docotic.Pdf's PdfPage: only the members PdfParser calls. Its size,
// rotation and boxes live in PDFsharp's page; its text and images are read by PdfPig; it is drawn
// by the MoonPdfLib stand-in (mutool).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MoonPdfLib.MuPdf;
using UglyToad.PdfPig.DocumentLayoutAnalysis.WordExtractor;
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

        /// <summary> Portrait when the height is at least the width; setting the other one swaps them </summary>
        public PdfPaperOrientation Orientation
        {
            get
            {
                return Height >= Width ? PdfPaperOrientation.Portrait : PdfPaperOrientation.Landscape;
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
            return new PdfCollection<PdfTextData>(ReadWords());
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
            var point = TopLeft(page);
            var images = page.GetImages().Select(image => new PdfPaintedImage(Rectangle(point, image.BoundingBox), image, Painted(point, image.BoundingBox))).ToList();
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
                using (var bitmap = MuPdfWrapper.ExtractPage(new FileSource(file), Index + 1, dpi / 72f))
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

        /// <summary> The file and page index it was read from; null for a page made here </summary>
        internal string Source { get; set; }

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
        /// Turns PdfPig's points (from the crop box's bottom-left as the page is shown, turned by
        /// its rotation, Y up) into points of the page unturned, from the media box's top-left,
        /// Y down: the space the canvas draws in.
        /// </summary>
        private Func<Pig.Core.PdfPoint, PdfPoint> TopLeft(Pig.Content.Page page)
        {
            var crop = CropBox;
            double width = crop.Width;
            double height = crop.Height;
            int rotation = page.Rotation.Value;
            return p =>
            {
                double x = rotation == 90 ? width - p.Y : rotation == 180 ? width - p.X : rotation == 270 ? p.Y : p.X;
                double y = rotation == 90 ? p.X : rotation == 180 ? height - p.Y : rotation == 270 ? height - p.X : p.Y;
                return new PdfPoint(crop.X + x, crop.Y + height - y);
            };
        }

        private static PdfRectangle Rectangle(Func<Pig.Core.PdfPoint, PdfPoint> point, Pig.Core.PdfRectangle rect)
        {
            var corners = new[] { rect.TopLeft, rect.TopRight, rect.BottomLeft, rect.BottomRight }.Select(point).ToList();
            double left = corners.Min(c => c.X);
            double top = corners.Min(c => c.Y);
            return new PdfRectangle(left, top, corners.Max(c => c.X) - left, corners.Max(c => c.Y) - top);
        }

        /// <summary>
        /// How an image's pixels are turned and flipped as painted on the page: its top-left,
        /// top-right and bottom-left pixels lie at the box's corners of the same names, as the
        /// image's space maps onto the page, which give the directions of its rows and columns.
        /// </summary>
        private static RotateFlipType Painted(Func<Pig.Core.PdfPoint, PdfPoint> point, Pig.Core.PdfRectangle box)
        {
            var topLeft = point(box.TopLeft);
            var topRight = point(box.TopRight);
            var bottomLeft = point(box.BottomLeft);
            double rowX = topRight.X - topLeft.X;
            double rowY = topRight.Y - topLeft.Y;
            double columnX = bottomLeft.X - topLeft.X;
            double columnY = bottomLeft.Y - topLeft.Y;
            if (Math.Abs(rowX) >= Math.Abs(rowY))
            {
                return rowX > 0
                    ? (columnY > 0 ? RotateFlipType.RotateNoneFlipNone : RotateFlipType.RotateNoneFlipY)
                    : (columnY > 0 ? RotateFlipType.RotateNoneFlipX : RotateFlipType.Rotate180FlipNone);
            }

            return rowY > 0
                ? (columnX < 0 ? RotateFlipType.Rotate90FlipNone : RotateFlipType.Rotate90FlipX)
                : (columnX > 0 ? RotateFlipType.Rotate270FlipNone : RotateFlipType.Rotate270FlipX);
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

        private List<PdfTextData> ReadWords()
        {
            var page = PigPage;
            var point = TopLeft(page);
            return page.GetWords(NearestNeighbourWordExtractor.Instance).Where(word => !string.IsNullOrWhiteSpace(word.Text)).Select(word => Text(word, point)).ToList();
        }

        /// <summary> The words grouped into lines by their baselines, top to bottom, each line left to right </summary>
        private List<List<PdfTextData>> ReadPieces()
        {
            var lines = new List<List<PdfTextData>>();
            foreach (var word in ReadWords().OrderBy(w => w.TransformationMatrix.OffsetY))
            {
                var last = lines.LastOrDefault();
                if (last != null && Math.Abs(last[0].TransformationMatrix.OffsetY - word.TransformationMatrix.OffsetY) < word.Bounds.Height / 2)
                {
                    last.Add(word);
                }
                else
                {
                    lines.Add(new List<PdfTextData> { word });
                }
            }

            var result = new List<List<PdfTextData>>();
            foreach (var line in lines)
            {
                var words = line.OrderBy(w => w.Bounds.Left).ToList();
                var pieces = words.Select((w, i) => new PdfTextData(i < words.Count - 1 ? w.Text + " " : w.Text, w.Bounds, w.TransformationMatrix, w.Font, w.FontSize, null)).ToList();
                foreach (var sameFont in pieces.GroupBy(p => new { p.Font, p.FontSize }))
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
        /// A word from PdfPig's letters. Each character's box is the letter's loose box, which has
        /// the font's ascent and descent, so letters of one font on one line share top and bottom.
        /// The matrix holds the baseline's direction, so M12 is 0 for upright text only, and its
        /// start.
        /// </summary>
        private PdfTextData Text(Pig.Content.Word word, Func<Pig.Core.PdfPoint, PdfPoint> point)
        {
            var first = word.Letters[0];
            var start = point(first.StartBaseLine);
            var end = point(first.EndBaseLine);
            double dx = end.X - start.X;
            double dy = end.Y - start.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length == 0)
            {
                dx = 1;
                length = 1;
            }

            var matrix = new PdfMatrix(dx / length, dy / length, -dy / length, dx / length, start.X, start.Y);
            var characters = word.Letters.Select(letter => new PdfTextData(letter.Value, Rectangle(point, letter.GlyphRectangleLoose), matrix, Font(letter), letter.PointSize, null)).ToList();
            if (dy == 0 && dx > 0 && first.PointSize > 0)
            {
                // Upright text: its font carries the ascent it was read with, for DrawString.
                characters[0].Font.Ascent = (start.Y - characters[0].Bounds.Top) / first.PointSize;
            }

            double left = characters.Min(c => c.Bounds.Left);
            double top = characters.Min(c => c.Bounds.Top);
            var bounds = new PdfRectangle(left, top, characters.Max(c => c.Bounds.Right) - left, characters.Max(c => c.Bounds.Bottom) - top);
            return new PdfTextData(word.Text, bounds, matrix, Font(first), first.PointSize, characters);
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
