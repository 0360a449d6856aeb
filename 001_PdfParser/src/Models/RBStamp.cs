/*
 * A stamp glyph with an image, formatted text and a UseText flag. It starts as an all-zero box
 * with no image, a new RBFormattedText, UseText false, opacity 1.0 and a border thickness of 2.0.
 */
namespace PdfParser.Models
{
	using System.Windows.Media.Imaging;

	public class RBStamp : RBGlyphBase, NORSATIX.Interfaces.IStampGlyph
	{
		public RBStamp()
			: base(0, 0, 0, 0)
		{
			Opacity = 1.0;
			Image = null;
			Text = new NORSATIX.Interfaces.RBFormattedText();
			UseText = false;
			BorderThickness = 2.0;
		}

		public bool UseText { get; set; }

		public double Opacity { get; set; }

		public double BorderThickness { get; set; }

		public BitmapSource Image { get; set; }

		public NORSATIX.Interfaces.RBFormattedText Text { get; set; }
	}
}
