/*
 * An image glyph: a box plus an ImageSource, with a rotation that starts at 0 and an opacity that
 * starts at 1.0.
 */
namespace PdfParser.Models
{
	using System.Windows.Media;

	public class RBImage : RBGlyphBase, NORSATIX.Interfaces.Document.IImageGlyphModel
	{
		public RBImage(double x, double y, double width, double height, ImageSource image)
			: base(x, y, width, height)
		{
			this.image = image;
			angle = 0;
		}

		/// <summary>
		/// The constructor stores whatever source it is given without checking it, so Content may
		/// be null.
		/// </summary>
		public ImageSource Content
		{
			get
			{
				return image;
			}

			set
			{
				image = value;
			}
		}

		public double GlyphRotation
		{
			get
			{
				return angle;
			}

			set
			{
				angle = value;
			}
		}

		public double Opacity
		{
			get
			{
				return opacity;
			}

			set
			{
				opacity = value;
			}
		}

		private double angle;
		private ImageSource image;
		private double opacity = 1.0;
	}
}
