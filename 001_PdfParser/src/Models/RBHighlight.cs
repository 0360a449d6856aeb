/*
 * A highlight box built from a RectangleF, set to 0.2 opacity and drawn on the background;
 * FillColor keeps its default value until it is set.
 */
namespace PdfParser.Models
{
	using System.Drawing;
	using System.Windows.Media;

	public class RBHighlight : RBGlyphBase, NORSATIX.Interfaces.IHighlightGlyph
	{
		public RBHighlight(RectangleF location)
		: base(location.X, location.Y, location.Width, location.Height)
		{
			Opacity = 0.2;
			DrawOnBackground = true;
		}

		public double Opacity
		{ get; set; }

		public System.Windows.Media.Color FillColor
		{ get; set; }

		public bool DrawOnBackground
		{ get; set; }
	}
}
