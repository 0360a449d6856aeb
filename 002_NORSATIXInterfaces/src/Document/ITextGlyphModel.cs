using NORSATIX.Interfaces;
using System.Drawing;

namespace NORSATIX.Interfaces.Document
{
    /// <summary> Saved PDF Text model </summary>
    public interface ITextGlyphModel : IGlyphModel
    {
        /// <summary> Text </summary>
        string Text { get; set; }

        /// <summary>
        /// Read-only text as it reads after redaction.
        /// </summary>
        string RedactedText { get; }

        /// <summary> Font size </summary>
        double FontSize { get; set; }

        /// <summary> Font family </summary>
        string FontFamily { get; set; }

        /// <summary> Index (coursor position)-related location </summary>
        /// <param name="index">Can be from 0 to </param>
        RectangleF GetCharLocation(int index);

        /// <summary> Array charAvailable(ex. deleted or replaced with space) </summary>
        bool[] IsCharAvailable { get; }
    }
}
