/*
 * A text glyph with formatted content and a background color.
 */
namespace PdfParser.Models
{
	using System.Windows.Media;

	public class RBText : RBGlyphBase, NORSATIX.Interfaces.ITextModel
	{
		public RBText()
			: base(0, 0, 0, 0)
		{
			Data = new NORSATIX.Interfaces.RBFormattedText();
		}

		/// <summary>
		/// Used only by Clone. It copies the box and angle through the base copy constructor and
		/// stores a clone of Data rather than the same object, so Data must not be null.
		/// </summary>
		private RBText(RBText text)
			: base(text)
		{
			BackgroundColor = text.BackgroundColor;
			Data = (NORSATIX.Interfaces.RBFormattedText)text.Data.Clone();
		}

		public NORSATIX.Interfaces.RBFormattedText Data
		{ get; set; }

		public Color BackgroundColor
		{ get; set; }

		public object Clone()
		{
			return new RBText(this);
		}
	}
}
