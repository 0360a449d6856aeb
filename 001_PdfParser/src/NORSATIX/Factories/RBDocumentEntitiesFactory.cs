/*
 * Turns each creation request of the document entities factory interface into a new instance of
 * the matching RB-prefixed model, filling in any properties passed as arguments. Apart from the
 * parameterless image-glyph method, which throws, each call returns a fresh object, and the
 * factory keeps no state between calls.
 */
using NORSATIX.Interfaces.Document;
using PdfParser.Models;
using System;
using System.Windows.Media;
using System.Drawing;

namespace NORSATIX.Factories
{
 

	/// <summary>
	/// Creates the concrete NORSATIX models behind the document interfaces.
	/// </summary>
	public class RBDocumentEntitiesFactory : IDocumentEntitiesFactory
	{
		public IDocumentModel CreateDocument()
		{
			return new RBDocument();
		}

		public IPageModel CreatePage()
		{
			return new RBPage();
		}

		public IBookmarkModel CreateBookmark(string name, IPageModel page)
		{
			return new RBBookmark()
			{
				BookmarkName = name,
				Page = page
			};
		}

		public IImageGlyphModel CreateImageGlyph(double width, double height, double x, double y, System.Windows.Media.ImageSource image, Double opacity = 1.0)
		{
			// Parameters arrive as width, height, x, y but the RBImage constructor takes x, y,
			// width, height, so they are reordered when passed on; opacity defaults to fully
			// opaque.
			return new RBImage(x, y, width, height, image) { Opacity = opacity };
		}

		public NORSATIX.Interfaces.IRedactionGlyph CreateRedactionGlyph(System.Drawing.RectangleF location, System.Windows.Media.Color color, double opacity)
		{
			return new RBRedaction(location, opacity, color);
		}

		public NORSATIX.Interfaces.IRedactionGlyph CreateRedactionGlyph()
		{
			// Default redaction: an empty rectangle at the origin, opacity 1.0 and black.
			return new RBRedaction(new RectangleF(0, 0, 0, 0), 1.0, System.Windows.Media.Colors.Black);
		}

		public NORSATIX.Interfaces.IPhraseModel CreatePhrase()
		{
			return new RBPhraseModel();
		}

		public NORSATIX.Interfaces.IReasonCode CreateReasonCode(string reason, string title, string description)
		{
			return new RBReasonCode(reason, title, description);
		}

		public NORSATIX.Interfaces.IReasonGroup CreateReasonGroup(string name)
		{
			return new RBReasonGroup(name);
		}


		public NORSATIX.Interfaces.Document.IImageGlyphModel CreateImageGlyph()
		{
			// No parameterless image glyph can be made; callers must use the overload that
			// supplies size, position and image.
			throw new NotSupportedException();
		}

		public NORSATIX.Interfaces.IHighlightGlyph CreateHighlightGlyph(System.Drawing.RectangleF location, System.Windows.Media.Color color)
		{
			return new RBHighlight(location) { FillColor = color };
		}


		public NORSATIX.Interfaces.IHighlightGlyph CreateHighlightGlyph()
		{

			// Default highlight is an empty rectangle at the origin, and its fill colour is left
			// to RBHighlight's own default.
			return new RBHighlight(new RectangleF(0, 0, 0, 0));
		}


		public NORSATIX.Interfaces.IStampGlyph CreateStampGlyph()
		{
			return new RBStamp();
		}


		public NORSATIX.Interfaces.IWatermarkModel CreateWatermarkGlyph()
		{
			return new RBWatermark();
		}


		public NORSATIX.Interfaces.ITextModel CreateTextModel()
		{
			return new RBText();
		}
	}
}
