using NORSATIX.Interfaces.PDF;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace NORSATIX.Interfaces.Document
{
    /// <summary> Holder for page collection and bookmarks collection model </summary>
    public interface IDocumentModel
    {
        /// <summary> Pages collection </summary>
        IList<IPageModel> Pages { get; }

        /// <summary> Bookmarks </summary>
        IList<IBookmarkModel> Bookmarks { get; }

        /// <summary> Add new page </summary>
        /// <param name="page"> Created page </param>
        void AddPage(IPageModel page);
    }

    /// <summary> Constructor of all other Interfaces </summary>
    public interface IDocumentEntitiesFactory
    {
        /// <summary> Creates IDocumentModel </summary>
        IDocumentModel CreateDocument();

        /// <summary> Creates IPageModel </summary>
        IPageModel CreatePage();

        /// <summary> Creates IBookmarkModel </summary>
        IBookmarkModel CreateBookmark(string name, IPageModel page);

        /// <summary> Creates IImageGlyphModel with params </summary>
        IImageGlyphModel CreateImageGlyph(double width, double height, double x, double y, ImageSource image, double opacity = 1);

        /// <summary> Creates IRedactionGlyph with params </summary>
        IRedactionGlyph CreateRedactionGlyph(System.Drawing.RectangleF location, System.Windows.Media.Color color, double opacity);

        /// <summary> Creates IRedactionGlyph </summary>
        IRedactionGlyph CreateRedactionGlyph();

        /// <summary> Create phrase model </summary>
        IPhraseModel CreatePhrase();

        /// <summary> Creates ResonCode </summary>
        IReasonCode CreateReasonCode(string reason, string title, string description);

        /// <summary> Creates Reason Groupt </summary>
        IReasonGroup CreateReasonGroup(string name);

        /// <summary> Creates IImageGlyphModel </summary>
        IImageGlyphModel CreateImageGlyph();

        /// <summary> Creates IHighlightGlyph with params </summary>
        /// <param name="location"> Rectangle model </param>
        /// <param name="color"> Color model </param>
        IHighlightGlyph CreateHighlightGlyph(System.Drawing.RectangleF location, System.Windows.Media.Color color);

        /// <summary> Creates IHighlightGlyph </summary>
        IHighlightGlyph CreateHighlightGlyph();

        /// <summary> Create stamp model </summary>
        IStampGlyph CreateStampGlyph();

        /// <summary> Create watermark model </summary>
        IWatermarkModel CreateWatermarkGlyph();

        /// <summary> Create text model </summary>
        ITextModel CreateTextModel();
    }

    /// <summary> Pdf document row structure model </summary>
    public interface IBookmarkModel
    {
        /// <summary> Bookmark name </summary>
        string BookmarkName { get; set; }

        /// <summary> Nevigates to page </summary>
        IPageModel Page { get; set; }

        /// <summary> Could be null if top element </summary>
        IBookmarkModel Parent { get; set; }

        /// <summary> Children bookmark collection </summary>
        IList<IBookmarkModel> Children { get; }

        /// <summary> Location </summary>
        Tuple<double, double> Location { get; set; }

        /// <summary> Is removed from TreeView </summary>
        bool IsRemoved { get; set; }

        /// <summary> PDF outline object </summary>
        object PdfOutline { get; set; }
    }
}
