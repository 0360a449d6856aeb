using NORSATIX.Interfaces;
using System;
using System.Collections.Generic;

namespace NORSATIX.Interfaces.Document
{
	/// <summary>
	/// Page orientation as stored on the page model.
	/// </summary>
	public enum Orientation { Landscape, Portrait }

	/// <summary>
	/// Says whether page text comes from the PDF itself or from OCR, matching PdfTextCollection and
	/// OCRTextCollection.
	/// </summary>
	public enum TextLayerType { PdfEmbedded, OCR }

	/// <summary> Pages collection and page size holder model </summary>
    public interface IPageModel
    {
        /// <summary> Width of original PDF file and should be 1:1 </summary>
         double Width { get; set; }

		/// <summary> Height of original PDF file and should be 1:1 </summary>
        double Height { get; set; }

        /// <summary>
        /// Page angle
        /// </summary>
        double PageAngle { get; set; }

        /// <summary> Glyphs collection </summary>
        IList<IGlyphModel> Glyphs { get; }

        /// <summary> Embedded to PDF text </summary>
         IList<ITextGlyphModel> PdfTextCollection { get; }

        /// <summary> OCR text </summary>
         IList<ITextGlyphModel> OCRTextCollection { get; }

        /// <summary> OCR available </summary>
         bool IsOCRAvailable { get; set; }

        /// <summary> 
        /// Represents difference in page size (between mediaBoxSize and artBoxSize).
        /// If there is need to shift positions of glyphs than this is expected that shift will be added to glyphs' coordinates.
        /// </summary>
        Tuple<double, double> ArtBoxShift { get; set; }

        /// <summary> Page number </summary>
        int PageNumber { get; set; }

        /// <summary> Portrait or landscape </summary>
        Orientation PageOrientation { get; set; }
    }
}
