using NORSATIX.Interfaces.Document;
using System.Collections.Generic;

namespace NORSATIX.Interfaces.PDF
{
	/// <summary> 
	/// Finalizes all steps. It is the last step before exporting the file.
	/// DrawXXX() methods draw to some place copy of original PDF file, that means original file will not be damaged and it could be redrawn
	/// </summary>
	public interface IFinalizer
	{
		/// <summary>
		/// Writes the finished document to the given path; the password argument is passed through
		/// as given.
		/// </summary>
		void Save(string outputFileName, string password);
		/// <summary>
		/// Returns the current finished document as bytes instead of writing it to a file.
		/// </summary>
		byte[] GetDocument();

		/// <summary> Remove page by 0-base index </summary>
		void RemovePage(int indx);

		/// <summary> Mask of saving pages (bool[length - 1] of deleted pages) </summary>
		void FilterPages(bool[] mask);

		/// <summary> Set rotation </summary>
		/// <param name="angle"> Angle to be set in page </param>
		void SetPageRotation(int indx, int angle);

		/// <summary> Reopen the actual document </summary>
		void Reopen();

		/// <summary> Draws red-bordered black-filled rectangle (pdf header) with default watermark </summary>
		/// <param name="glyph"> Redaction glyph model containing location, color and watermark message </param>
		void DrawRedaction(int pageIndx, IRedactionGlyph glyph, bool isGrayscale, bool addText);

		/// <summary> Draws transparent-bordered and transparent-filled with provided color rectangles </summary>
		/// <param name="highlights"> Highlights' location and colors </param>
		void DrawHighlights(int pageIndx, IEnumerable<IHighlightGlyph> highlights);

		/// <summary>
		/// Draws a text glyph onto the page at the given 0-based index of the working copy.
		/// </summary>
		void DrawText(int pageIndx, ITextModel text);

		/// <summary>
		/// Draws a stamp glyph, text or image by its UseText flag, onto the given page.
		/// </summary>
		void DrawStamp(int pageIndx, IStampGlyph stamp);

		/// <summary>
		/// The location gives the on-screen center, scale and angle to use for this page.
		/// </summary>
		void DrawWatermark(int pageIndx, IWatermarkModel watermark, WatermarkOccurenceLocation location);

		/// <summary>
		/// Writes the document's bookmark tree into the output file.
		/// </summary>
		void SaveBookmars(IDocumentModel document);

		/// <summary>
		/// Appends the pages of another file at the given path to the working document.
		/// </summary>
		void AddPages(string filePath);

		/// <summary>
		/// Frees the working document, as the printer's method of the same name does.
		/// </summary>
		void ReleaseDocument();

		/// <summary>
		/// Copies the page at the index, with the given redaction glyphs applied to the copy.
		/// </summary>
		void ClonePage(int index, IEnumerable<IRedactionGlyph> glyphs);
	}
}
