/*
 * Base for the glyph models: it holds a box as X, Y, Width and Height and records the page angle
 * at the time the glyph was created, which starts at 0.
 */
namespace PdfParser.Models
{
	using NORSATIX.Interfaces.Document;

	public abstract class RBGlyphBase : NORSATIX.Interfaces.Document.IGlyphModel
	{
		protected RBGlyphBase()
		{
			PageAngleWhenCreated = 0;
		}

		protected RBGlyphBase(double x, double y, double width, double height)
		{
			this.x = x;
			this.y = y;
			this.height = height;
			this.width = width;

			PageAngleWhenCreated = 0;
		}

		/// <summary>
		/// The chained four-value constructor resets the angle to 0, so the angle has to be copied
		/// afterwards in this body.
		/// </summary>
		protected RBGlyphBase(RBGlyphBase glyph)
		: this(glyph.X, glyph.Y, glyph.Width, glyph.Height)
		{
			PageAngleWhenCreated = glyph.PageAngleWhenCreated;
		}

		public double Height
		{
			get
			{
				return height;
			}

			set
			{
				height = value;
			}
		}

		public double Width
		{
			get
			{
				return width;
			}

			set
			{
				width = value;
			}
		}

		public double X
		{
			get
			{
				return x;
			}

			set
			{
				x = value;
			}
		}

		public double Y
		{
			get
			{
				return y;
			}

			set
			{
				y = value;
			}
		}

		public int PageAngleWhenCreated
		{ get; set; }

		protected double height;
		protected double width;
		protected double x;
		protected double y;
	}
}
