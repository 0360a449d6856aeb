// Stand-in for BitMiracle.Docotic.Pdf's page content types: only the members PdfParser calls.
using System.Collections.Generic;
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

        /// <summary> The PDFsharp font to draw with; DejaVuFontResolver finds its face </summary>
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

        private XImage xImage;
    }

    public class PdfPaintedImage
    {
        internal PdfPaintedImage(PdfRectangle bounds, Pig.Content.IPdfImage image)
        {
            Bounds = bounds;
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

        public void SaveAsPainted(Stream stream, PdfExtractedImageFormat format)
        {
            stream.Write(Image.Png, 0, Image.Png.Length);
        }
    }
}
