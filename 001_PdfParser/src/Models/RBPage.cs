/*
 * Holds one page's size, rotation, number and orientation, along with three separate lists: drawn
 * glyphs, text taken from the PDF and text taken from OCR. In the parser, Load sets the size,
 * number, orientation and ArtBoxShift, swapping width and height for pages rotated by 90 or 270
 * degrees. RunOCR sets IsOCRAvailable before passing the page to the OCR extractor.
 */
namespace PdfParser.Models
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Remoting.Messaging;
	using NORSATIX.Interfaces.Document;

	public class RBPage : NORSATIX.Interfaces.Document.IPageModel
	{
		public RBPage()
		{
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

		public double PageAngle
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

		public IList<IGlyphModel> Glyphs
		{
			get
			{
				return glyphs;
			}
		}

		public IList<ITextGlyphModel> PdfTextCollection
		{
			get
			{
				return pdfText;
			}
		}

		public IList<ITextGlyphModel> OCRTextCollection
		{
			get
			{
				return ocrText;
			}
		}

		public bool IsOCRAvailable
		{
			get
			{
				return isOCRAvailable;
			}

			set
			{
				isOCRAvailable = value;
			}
		}

		/// <summary>
		/// Defaults to (0, 0). The parser stores the art box offset here, with X and Y swapped on
		/// pages rotated by 90 or 270 degrees.
		/// </summary>
		public Tuple<double, double> ArtBoxShift
		{
			get
			{
				return artBoxShift;
			}

			set
			{
				artBoxShift = value;
			}
		}

		public int PageNumber
		{
			get
			{
				return pageNumber;
			}

			set
			{
				pageNumber = value;
			}
		}

		public Orientation PageOrientation
		{
			get
			{
				return pageOrientation;
			}

			set
			{
				pageOrientation = value;
			}
		}

		private bool isOCRAvailable;
		private double width;
		private double height;
		private double angle;
		private int pageNumber;
		/// <summary>
		/// The three lists are exposed through read-only properties; they are created here and
		/// never replaced.
		/// </summary>
		private List<IGlyphModel> glyphs = new List<IGlyphModel>();
		private List<ITextGlyphModel> pdfText = new List<ITextGlyphModel>();
		private List<ITextGlyphModel> ocrText = new List<ITextGlyphModel>();
		private Tuple<double, double> artBoxShift = new Tuple<double, double>(0, 0);
		private Orientation pageOrientation = Orientation.Portrait;
	}
}
