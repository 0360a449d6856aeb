using System.Windows.Media;
using NORSATIX.Interfaces;

namespace NORSATIX.Interfaces.Document
{
    /// <summary> Visual collapsable glyphs </summary>
    public interface IImageGlyphModel : IGlyphModel
    {
        /// <summary> Image itself </summary>
        ImageSource Content { get; set; }

        /// <summary> Image opacity </summary>
        double Opacity { get; set; }
    }
}
