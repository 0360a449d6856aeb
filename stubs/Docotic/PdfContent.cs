// Stand-in for BitMiracle.Docotic.Pdf's page content types: only the members PdfParser calls.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Drawing;
using Pig = UglyToad.PdfPig;

namespace BitMiracle.Docotic.Pdf
{
    public abstract class PdfPageObject
    {
        public abstract PdfPageObjectType Type { get; }
    }

    /// <summary> A piece of text: a word, a character, or a word with the space after it </summary>
    public class PdfTextData : PdfPageObject
    {
        internal PdfTextData(string text, PdfRectangle bounds, PdfMatrix matrix, PdfFont font, double fontSize, IList<PdfTextData> characters)
        {
            Text = text;
            Bounds = bounds;
            TransformationMatrix = matrix;
            Font = font;
            FontSize = fontSize;
            this.characters = characters ?? new PdfTextData[0];
        }

        public override PdfPageObjectType Type
        {
            get { return PdfPageObjectType.Text; }
        }

        public string Text { get; private set; }

        public PdfRectangle Bounds { get; internal set; }

        public PdfMatrix TransformationMatrix { get; private set; }

        public PdfFont Font { get; private set; }

        public double FontSize { get; private set; }

        public PdfCollection<PdfTextData> GetCharacters()
        {
            return new PdfCollection<PdfTextData>(characters);
        }

        private readonly IList<PdfTextData> characters;
    }

    public class PdfFont
    {
        internal PdfFont(string name, bool bold, bool italic, bool underline, bool strikeout)
        {
            Name = name;
            Bold = bold;
            Italic = italic;
            Underline = underline;
            Strikeout = strikeout;
        }

        public string Name { get; private set; }

        public bool Bold { get; private set; }

        public bool Italic { get; private set; }

        public bool Underline { get; private set; }

        public bool Strikeout { get; private set; }

        /// <summary>
        /// The height of its text's top above the baseline, in em: the one the text read in this
        /// font was measured with, else that of the standard PDF font of its name; null for other
        /// fonts, whose text is drawn with the ascent of the face that draws it.
        /// </summary>
        internal double? Ascent { get; set; }

        /// <summary> The PDFsharp font to draw with; DebianFontResolver finds its face </summary>
        internal XFont ToXFont(double size)
        {
            var style = (Bold ? XFontStyleEx.Bold : 0) | (Italic ? XFontStyleEx.Italic : 0)
                | (Underline ? XFontStyleEx.Underline : 0) | (Strikeout ? XFontStyleEx.Strikeout : 0);
            return new XFont(Name, size, style);
        }
    }

    /// <summary> An image held as PNG, to be painted on pages </summary>
    public class PdfImage
    {
        internal PdfImage(byte[] png)
        {
            Png = png;
        }

        internal byte[] Png { get; private set; }

        /// <summary> One PDFsharp image, so that painting it again reuses it </summary>
        internal XImage XImage
        {
            get
            {
                if (xImage == null)
                {
                    xImage = XImage.FromStream(new MemoryStream(Png));
                }

                return xImage;
            }
        }

        /// <summary>
        /// The image with its alpha scaled to the opacity in percent. PDFsharp sets an opaque fill
        /// before each image it paints, so the opacity goes into the image's own soft mask. The
        /// pixels are copied to 32 bpp with alpha first: libgdiplus scales the colour, not the
        /// alpha, of a source without an alpha channel.
        /// </summary>
        internal XImage Faded(int opacity)
        {
            using (var stored = new Bitmap(new MemoryStream(Png)))
            using (var source = new Bitmap(stored))
            using (var faded = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb))
            using (var stream = new MemoryStream())
            {
                using (var graphics = Graphics.FromImage(faded))
                using (var attributes = new ImageAttributes())
                {
                    attributes.SetColorMatrix(new ColorMatrix { Matrix33 = opacity / 100f });
                    graphics.DrawImage(source, new Rectangle(0, 0, source.Width, source.Height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel, attributes);
                }

                faded.Save(stream, ImageFormat.Png);
                return XImage.FromStream(new MemoryStream(stream.ToArray()));
            }
        }

        private XImage xImage;
    }

    public class PdfPaintedImage
    {
        internal PdfPaintedImage(PdfRectangle bounds, Pig.Content.IPdfImage image, RotateFlipType painted)
        {
            Bounds = bounds;
            this.painted = painted;
            byte[] png;
            if (!image.TryGetPng(out png))
            {
                // Not a sample format that PdfPig turns into PNG; a JPEG is decoded here.
                using (var decoded = System.Drawing.Image.FromStream(new MemoryStream(image.RawMemory.ToArray())))
                using (var stream = new MemoryStream())
                {
                    decoded.Save(stream, ImageFormat.Png);
                    png = stream.ToArray();
                }
            }

            Image = new PdfImage(png);
        }

        public PdfRectangle Bounds { get; private set; }

        public PdfImage Image { get; private set; }

        /// <summary> Writes the image's pixels turned and flipped as the page paints them </summary>
        public void SaveAsPainted(Stream stream, PdfExtractedImageFormat format)
        {
            using (var bitmap = new Bitmap(new MemoryStream(Image.Png)))
            {
                bitmap.RotateFlip(painted);
                bitmap.Save(stream, ImageFormat.Png);
            }
        }

        private readonly RotateFlipType painted;
    }
}
