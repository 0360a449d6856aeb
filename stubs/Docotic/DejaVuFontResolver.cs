// Part of the BitMiracle.Docotic.Pdf stand-in: PDFsharp finds no fonts of its own here, so every
// family resolves to the matching face of Debian's fonts-dejavu-core. That package has no italic
// faces, so PDFsharp slants the upright one.
using System.IO;
using PdfSharp.Fonts;

namespace BitMiracle.Docotic.Pdf
{
    internal class DejaVuFontResolver : IFontResolver
    {
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string name = familyName.ToLowerInvariant();
            string face = name.Contains("courier") || name.Contains("mono") ? "DejaVuSansMono"
                : !name.Contains("sans") && (name.Contains("times") || name.Contains("serif") || name.Contains("roman")) ? "DejaVuSerif"
                : "DejaVuSans";
            return new FontResolverInfo(face + (isBold ? "-Bold" : string.Empty) + ".ttf", false, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(FontFolder, faceName));
        }
    }
}
