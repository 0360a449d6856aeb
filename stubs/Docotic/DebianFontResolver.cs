// Part of the BitMiracle.Docotic.Pdf stand-in: PDFsharp finds no fonts of its own here, so each
// family resolves to a face of Debian's font packages. Helvetica and Arial, Times and Times New
// Roman, Courier and Courier New resolve to their metric-compatible faces of fonts-liberation2
// (Liberation Sans, Serif and Mono, with their bold and italic faces); every other family to the
// matching face of fonts-dejavu-core, which has no italic faces, so PDFsharp slants the upright one.
using System.IO;
using PdfSharp.Fonts;

namespace BitMiracle.Docotic.Pdf
{
    internal class DebianFontResolver : IFontResolver
    {
        private const string FontFolder = "/usr/share/fonts/truetype/dejavu";

        private const string LiberationFolder = "/usr/share/fonts/truetype/liberation2";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string name = familyName.ToLowerInvariant();
            string liberation = name.Contains("helvetica") || name.Contains("arial") ? "LiberationSans"
                : name.Contains("times") ? "LiberationSerif"
                : name.Contains("courier") ? "LiberationMono"
                : null;
            if (liberation != null)
            {
                string style = isBold && isItalic ? "-BoldItalic" : isBold ? "-Bold" : isItalic ? "-Italic" : "-Regular";
                return new FontResolverInfo(liberation + style + ".ttf");
            }

            string face = name.Contains("mono") ? "DejaVuSansMono"
                : !name.Contains("sans") && (name.Contains("serif") || name.Contains("roman")) ? "DejaVuSerif"
                : "DejaVuSans";
            return new FontResolverInfo(face + (isBold ? "-Bold" : string.Empty) + ".ttf", false, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(Path.Combine(faceName.StartsWith("Liberation") ? LiberationFolder : FontFolder, faceName));
        }
    }
}
