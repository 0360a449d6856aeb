/*
 * A note glyph with text and a pointer point; its box starts at all zeros.
 */
namespace PdfParser.Models
{
	public class RBNote : RBGlyphBase, NORSATIX.Interfaces.INoteModel
	{
		public RBNote()
		{
		}

		public double PointerX
		{ get; set; }

		public double PointerY
		{ get; set; }

		public string Text
		{ get; set; }
	}
}
