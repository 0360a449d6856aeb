using System.Windows.Media;
using NORSATIX.Interfaces.Document;

namespace NORSATIX.Interfaces
{
	/// <summary> Highlight glyph </summary>
    public interface IHighlightGlyph : IGlyphModel
	{
		/// <summary> Highlight fill opacity </summary>
		double Opacity { get; set; }

		/// <summary> Fill color </summary>
		Color FillColor { get; set; }

        /// <summary> Should highlight be drawn under the content? </summary>
        bool DrawOnBackground { get; set; }
	}
}
