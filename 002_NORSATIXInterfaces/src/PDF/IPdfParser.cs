using NORSATIX.Interfaces.Document;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace NORSATIX.Interfaces.PDF
{
    /// <summary>
    /// Parses arbitrary pdf document and builds the model
    /// </summary>
    public interface IPdfParser
    {
        /// <summary> On any parser state changed </summary>
        event StateChangedEventHandler StateChanged;

        /// <summary>
        /// Finalizer working on the copy of the document this parser loaded or created.
        /// </summary>
        IFinalizer Finalizer { get; }

        /// <summary>
        /// Loads document with all content
        /// </summary>
        /// <param name="filename">Path to the document</param>
        /// <returns>Document model</returns>
        IDocumentModel Load(string filename);

        /// <summary>
        /// Loads a TIFF through a temporary file path and returns the same document model as Load.
        /// </summary>
        IDocumentModel LoadFromTiff(string filename, string tmpFilename);

        /// <summary>
        /// Converts a TIFF file to a PDF file on disk without building a model.
        /// </summary>
        void SaveTiffToPdf(string tiffFileName, string pdfFileName);

        /// <summary>
        /// Creates a single-page empty document
        /// </summary>
        /// <returns>Document model</returns>
        IDocumentModel Create(string pdfFilePath);

        /// <summary> Perform OCR </summary>
        void RunOCR(IPageModel pageModel);

        /// <summary>
        ///  Scaled preview page width
        /// </summary>
        int ScaledPreviewSize { get; set; }

        /// <summary> Find indexes of found text </summary>
        /// <param name="text"> Text to search in </param>
        /// <param name="pattern"> Text/Wildcards pattern search </param>
        /// <param name="patternSearch"> True if search is pattern search, False if search is exact </param>
        /// <param name="wholeWordMatch"> True whole word match, false otherwise </param>
        /// <param name="caseSensitive"> True if match case, false otherwise </param>
        /// <returns> List if indexes </returns>
        List<int> FindTextIndexes(string text, string pattern, bool patternSearch, bool wholeWordMatch, bool caseSensitive);

        /// <summary> Find next indexes of found text </summary>
        /// <param name="index"> From character index </param>
        /// <param name="text"> Text to search in </param>
        /// <param name="pattern"> Text/wildcards to search </param>
        /// <param name="patternSearch"> True if search is pattern search, False if search is exact </param>
        /// <param name="wholeWordMatch"> True whole word match, false otherwise </param>
        /// <param name="caseSensitive"> True if match case, false otherwise </param>
        /// <returns> List of indexes </returns>
        List<int> FindTextIndexesNext(int index, string text, string pattern, bool patternSearch, bool wholeWordMatch, bool caseSensitive);

        /// <summary> Find previous indexes of found text </summary>
        /// <param name="index"> From character index </param>
        /// <param name="text"> Text to search in </param>
        /// <param name="pattern"> Text/wildcards to search </param>
        /// <param name="patternSearch"> True if search is pattern search, False if search is exact </param>
        /// <param name="wholeWordMatch"> True whole word match, false otherwise </param>
        /// <param name="caseSensitive"> True if match case, false otherwise </param>
        /// <returns> List of indexes </returns>
        List<int> FindTextIndexesPrevious(int index, string text, string pattern, bool patternSearch, bool wholeWordMatch, bool caseSensitive);

        /// <summary>
        /// Renders a page for on-screen display; lowQuality defaults to true for fast previews, so
        /// pass false for full quality.
        /// </summary>
        BitmapSource GetRenderedPage(IPageModel page, double zoomFactor, bool lowQuality = true);

		/// <summary>
		/// Get Bitmap of selected page
		/// </summary>
		/// <param name="path">File path</param>
		/// <param name="pageNumber">Page number</param>
		/// <param name="zoomFactor">Zoom factor</param>
		/// <returns>Bitmap</returns>
		Bitmap GetRenderedPage(string path, int pageNumber, double zoomFactor);

        /// <summary>
        /// Same page rendering as the BitmapSource overload but returns a System.Drawing bitmap,
        /// and has no quality switch.
        /// </summary>
        Bitmap GetRenderedPage(IPageModel page, double zoomFactor);
    }
}
