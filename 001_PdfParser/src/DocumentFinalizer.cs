/*
 * Applies a user's edits to a PDF read from disk, then writes the result to a file or returns it
 * as bytes. The constructor loads the file. Callers then remove, filter, rotate or clone pages,
 * draw redactions, highlights, text, stamps and watermarks, rebuild the outline from a bookmark
 * model or append another file, and finally call Save or GetDocument. Most overlays are drawn into
 * a form XObject sized to the glyph's box turned by its creation angle, then placed at a corner
 * chosen by that angle. All methods share the loaded document, an image cache tied to it and a
 * flag for a placeholder page; Reopen resets all three from the same file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BitMiracle.Docotic.Pdf;
using NORSATIX.Interfaces;
using NORSATIX.Interfaces.Document;
using MoonPdfLib.MuPdf;
using ColorConverter = System.Drawing.ColorConverter;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using NORSATIX.Interfaces.Rendering;
using System.Windows.Documents;

namespace PdfParser
{
    /// <summary>
    /// Holds one open PDF per instance, with fileName kept so Reopen and the ClonePage raster
    /// fallback can read the unedited source again.
    /// </summary>
    public class DocumentFinalizer : NORSATIX.Interfaces.PDF.IFinalizer
    {
        PdfDocument document = null;
        String fileName = String.Empty;
        /// <summary>
        /// Owner password written by every Save call, whatever password the caller passes.
        /// </summary>
        String defaultPassword = "OWNER_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Caches each WPF image already embedded, so a stamp or watermark used on many pages is
        /// added to the PDF once; the entries belong to the current document and are cleared on
        /// Reopen.
        /// </summary>
        Dictionary<ImageSource, PdfImage> documentImages = null;
        /// <summary>
        /// Maps font names found in page text to the names passed to AddFont when ClonePage redraws
        /// that text; names not listed are reused as the page font itself.
        /// </summary>
        Dictionary<String, String> fontsChange = new Dictionary<string, string>() {{"Times-Roman", "Times New Roman"}, {"Symbol", "Symbol"}};

        /// <summary>
        /// Set when a blank page was added so the last real page could be removed; AddPages drops
        /// it again after appending.
        /// </summary>
        bool hasFakePage = false;

        /// <summary>
        /// Fails early with FileNotFoundException rather than letting the PDF library report a
        /// missing path.
        /// </summary>
        public DocumentFinalizer(String fileName)
        {
            if (!File.Exists(fileName))
            { 
                throw new FileNotFoundException();
            }

            document = new PdfDocument(fileName);
            documentImages = new Dictionary<ImageSource, PdfImage>();
            this.fileName = fileName;
        }

        /// <summary>
        /// A null password leaves the user password unchanged, so the file opens without one unless
        /// one was already set; the owner password and the copy restriction are applied either way.
        /// </summary>
        public void Save(String outputFileName, String password)
        {
            if (document == null)
            {
                throw new ArgumentNullException();
            }

            document.OwnerPassword = defaultPassword;
            document.Permissions.CopyContents = false;
            if (password != null)
            {
                document.UserPassword = password;
            }

            document.Save(outputFileName);
        }

        /// <summary>
        /// Serialises the current state to memory without touching the source file, so further
        /// edits remain possible afterwards.
        /// </summary>
        public byte[] GetDocument()
        {
            if (document == null)
            {
                throw new ArgumentNullException();
            }

            byte[] result = null;

            using (MemoryStream ms = new MemoryStream())
            {
                document.Save(ms);
                result = ms.ToArray();
            }

            return result;
        }

        /// <summary>
        /// Removing the only page would leave an empty document, so a blank page is appended first
        /// and flagged; with three pages and index 0 the blank page is not added.
        /// </summary>
        public void RemovePage(int indx)
        {
            if (document.PageCount == 1 && indx == 0)
            {
                document.AddPage();
                hasFakePage = true;
            }

            document.RemovePage(indx);
        }
        
        /// <summary>
        /// Walks from the end so removing page i does not shift the indices of pages not yet
        /// visited; a mask of all false on a one-page document leaves only the placeholder page.
        /// </summary>
        public void FilterPages(bool[] mask)
        {
            for (int i = mask.Length - 1; i >= 0; i--)
            {
                if (!mask[i])
                {
                    RemovePage(i);
                }
            }
        }

        /// <summary>
        /// Only 0, 90, 180 and 270 are matched; any other value, including -90 or 450, falls
        /// through and sets no rotation.
        /// </summary>
        public void SetPageRotation(int indx, int angle)
        {
            PdfRotation rotation = PdfRotation.Rotate0;
            switch (angle)
            {
                case 0:
                    rotation = PdfRotation.Rotate0;
                    break;
                case 90:
                    rotation = PdfRotation.Rotate90;
                    break;
                case 180:
                    rotation = PdfRotation.Rotate180;
                    break;
                case 270:
                    rotation = PdfRotation.Rotate270;
                    break;
            }

            document.Pages[indx].Rotation = rotation;
        }

        /// <summary>
        /// The image cache is cleared because its PdfImage entries belong to the disposed document
        /// and cannot be drawn into the new one.
        /// </summary>
        public void Reopen()
        { 
            ReleaseDocument();
            document = new PdfDocument(fileName);
            documentImages.Clear();
            hasFakePage = false;
        }

        /// <summary>
        /// Fills the glyph's page rectangle with solid colour, then optionally lays its text on top
        /// in an XObject turned by the angle the page had when the glyph was made.
        /// </summary>
        public void DrawRedaction(int pageIndx, NORSATIX.Interfaces.IRedactionGlyph glyph, bool isGrayscale, bool addText = true)
        {
            PdfPage page = document.Pages[pageIndx];
            PdfCanvas pageCanvas = page.Canvas;

            if (isGrayscale)
            {
                // Grayscale is the plain average of the channels, so (200, 100, 0) becomes (100,
                // 100, 100).
                int gray = (glyph.Color.R + glyph.Color.G + glyph.Color.B) / 3;
                pageCanvas.Brush.Color = new PdfRgbColor(gray, gray, gray);
            }
            else
            {
                pageCanvas.Brush.Color = new PdfRgbColor(glyph.Color.R, glyph.Color.G, glyph.Color.B);
            }

            // Opacity is in percent here, as elsewhere in the file where a 0.35 opacity becomes
            // 35.
            pageCanvas.Brush.Opacity = 100;
            RectangleF rect = getGlyphRectangle(glyph);
            pageCanvas.DrawRectangle(rect, PdfDrawMode.Fill);
            
            if (addText)
            {
                // Text is drawn only when the glyph asks for overlay text and has a non-empty
                // string; that string is passed in place of the overlay model's own text.
                String text = glyph.Text;
                if (glyph.AddOverlayText && text != null && text.Length > 0)
                {
                    PdfXObject xo = document.CreateXObject();
                    // The XObject gets the box's size after rotation, so a 100 by 40 box created
                    // at 90 degrees gives a 40 by 100 drawing area.
                    RectangleF size = transformRectangle(getGlyphRectangle(glyph), glyph.PageAngleWhenCreated);
                    xo.Width = size.Width;
                    xo.Height = size.Height;

                    RectangleF origin = new RectangleF(0, 0, size.Width, size.Height);
                    DrawFormattedText(xo.Canvas, glyph.OverlayText, origin, FitStrategy.AdjustSize, text);
                    // The XObject origin goes to the corner of the box that matches the creation
                    // angle, so the rotated content lands inside the filled rectangle.
                    PointF initialPoint = InitialXObjectPoint(glyph, glyph.PageAngleWhenCreated);
                    pageCanvas.DrawXObject(xo, initialPoint.X, initialPoint.Y, glyph.PageAngleWhenCreated);
                }
            }
        }

        /// <summary>
        /// Each highlight gets its own XObject so its opacity and background setting apply to it
        /// alone; the rectangle keeps page coordinates and the XObject is placed at the page
        /// origin.
        /// </summary>
        public void DrawHighlights(int pageIndx, IEnumerable<NORSATIX.Interfaces.IHighlightGlyph> glyphs)
        {
            PdfPage page = document.Pages[pageIndx];
            PdfCanvas pageCanvas = page.Canvas;

            foreach (NORSATIX.Interfaces.IHighlightGlyph g in glyphs)
            {
                RectangleF rect = getGlyphRectangle(g);
                PdfXObject xo = document.CreateXObject();
                xo.DrawOnBackground = g.DrawOnBackground;               
                // Highlights drawn on the background are forced opaque, since the page content
                // covers them anyway; others use Opacity scaled to percent.
                xo.Canvas.Brush.Opacity = g.DrawOnBackground? 100 : (int)(g.Opacity * 100);
                xo.Canvas.Brush.Color = new PdfRgbColor(g.FillColor.R, g.FillColor.G, g.FillColor.B);
                xo.Canvas.DrawRectangle(rect, PdfDrawMode.Fill);
                pageCanvas.DrawXObject(xo, new PointF(0, 0));
            }
        }

        /// <summary>
        /// An optional opaque background rectangle is drawn straight on the page, then the
        /// formatted text goes into a rotated XObject placed the same way as redaction text.
        /// </summary>
        public void DrawText(int pageIndx, NORSATIX.Interfaces.ITextModel text)
        {
            PdfPage page = document.Pages[pageIndx];
            PdfCanvas pageCanvas = page.Canvas;
            // Any non-zero alpha draws the background, and it is drawn fully opaque because only
            // R, G and B reach the PDF colour.
            bool drawBackground = text.BackgroundColor.A != Colors.Transparent.A;
            RectangleF rect = getGlyphRectangle(text);
            if (drawBackground)
            {
                pageCanvas.Brush.Color = new PdfRgbColor(text.BackgroundColor.R, text.BackgroundColor.G, text.BackgroundColor.B);
                pageCanvas.Brush.Opacity = 100;
                pageCanvas.DrawRectangle(rect, PdfDrawMode.Fill);
            }

            // Uses the AdjustSize strategy, so the box widens until the text fits instead of the
            // font shrinking.
            PdfXObject xo = document.CreateXObject();
            RectangleF size = transformRectangle(getGlyphRectangle(text), text.PageAngleWhenCreated);
            xo.Width = size.Width;
            xo.Height = size.Height;
            RectangleF origin = new RectangleF(0, 0, size.Width, size.Height);
            DrawFormattedText(xo.Canvas, text.Data, origin, FitStrategy.AdjustSize);
            PointF initialPoint = InitialXObjectPoint(text, text.PageAngleWhenCreated);
            pageCanvas.DrawXObject(xo, initialPoint.X, initialPoint.Y, text.PageAngleWhenCreated);
        }

        /// <summary>
        /// A stamp is either bordered text or an image, always drawn in front of the page content
        /// at the stamp's opacity.
        /// </summary>
        public void DrawStamp(int pageIndx, NORSATIX.Interfaces.IStampGlyph stamp)
        {
            PdfPage page = document.Pages[pageIndx];
            PdfCanvas pageCanvas = page.Canvas;

            PdfXObject xo = document.CreateXObject();
            // Brush opacity is set before any drawing, so both the text and the image inherit it.
            xo.DrawOnBackground = false;
            xo.Canvas.Brush.Opacity = (int)(stamp.Opacity * 100);
            RectangleF size = transformRectangle(getGlyphRectangle(stamp), stamp.PageAngleWhenCreated);
            xo.Width = size.Width;
            xo.Height = size.Height;
            if (stamp.UseText)
            {
                RectangleF origin = new RectangleF(0, 0, size.Width, size.Height);
                DrawFormattedText(xo.Canvas, stamp.Text, origin, FitStrategy.AdjustSize);
                // The border is stroked in the font colour at BorderThickness around the whole
                // XObject area, after the text is drawn.
                xo.Canvas.Pen.Color = new PdfRgbColor(stamp.Text.FontColor.R, stamp.Text.FontColor.G, stamp.Text.FontColor.B);
                xo.Canvas.Pen.Width = stamp.BorderThickness;
                xo.Canvas.DrawRectangle(new RectangleF(0, 0, size.Width, size.Height), PdfDrawMode.Stroke);
            }
            else
            {
                // The image goes through the per-document cache and is stretched to the rotated
                // box size.
                PdfImage image = AddImage(stamp.Image as BitmapSource);
                xo.Canvas.DrawImage(image, 0, 0, size.Width, size.Height, 0);
            }

            PointF initialPoint = InitialXObjectPoint(stamp, stamp.PageAngleWhenCreated);

            pageCanvas.DrawXObject(xo, initialPoint.X, initialPoint.Y, stamp.PageAngleWhenCreated);
        }

        /// <summary>
        /// Draws the watermark at the location's centre, scale and angle; the XObject is a square
        /// with sides equal to the page's longer side, so the content stays inside it at any angle.
        /// </summary>
        public void DrawWatermark(int pageIndx, NORSATIX.Interfaces.IWatermarkModel watermark, WatermarkOccurenceLocation location)
        {
            PdfPage page = document.Pages[pageIndx];
            PdfCanvas pageCanvas = page.Canvas;
            PdfXObject xo = document.CreateXObject();
            // For a 612 by 792 page the XObject is 792 by 792.
            xo.Height = Math.Max(page.Height, page.Width);
            xo.Width = xo.Height;
            xo.DrawOnBackground = watermark.DrawOnBackground;
            // Half the scaled size, negated and rotated by the location angle, offsets the XObject
            // origin from the centre so the content ends up centred on CenterX, CenterY.
            PointF initialPoint = new PointF((float)-(watermark.Width * location.Scale / 2), (float)-(watermark.Height * location.Scale / 2));
            PointF point = RotateVector(initialPoint, location.CurrentAngle);

            xo.Canvas.Brush.Opacity = (int)(watermark.Opacity * 100);
            if (watermark.UseText)
            {
                RectangleF origin = new RectangleF(0, 0, (float)(watermark.Width * location.Scale), (float)(watermark.Height * location.Scale));
                DrawFormattedText(xo.Canvas, watermark.Text, origin, FitStrategy.AdjustSize, null, watermark.Text.FontSize * location.Scale);
            }
            else
            { 
                PdfImage image = AddImage(watermark.Image as BitmapSource);
                xo.Canvas.DrawImage(image, 0, 0, watermark.Width * location.Scale, watermark.Height * location.Scale, 0);                
            }

            // The XObject is turned by the negated angle; the offset above was rotated by the
            // positive one.
            pageCanvas.DrawXObject(xo, point.X + location.CenterX, point.Y + location.CenterY, -location.CurrentAngle);
        }

        /// <summary>
        /// The parameter shadows the PDF field, so this.document is the output PDF while plain
        /// document, including inside the lambdas below, is the bookmark model.
        /// </summary>
        public void SaveBookmars(IDocumentModel document)
        {
            IList<IBookmarkModel> bookmarks = document.Bookmarks;
            this.document.PageMode = PdfPageMode.UseOutlines;
            this.document.OutlineRoot.RemoveAllChildren();
            
                    
            // Any exception while reading an existing outline item's action is swallowed and
            // yields null, so that bookmark is written as a plain title with no target.
            Func<IBookmarkModel, PdfAction> getBookmarkAction = (b) =>
            {
                PdfAction action = null;
                try
                {  
                    action = ((PdfOutlineItem)b.PdfOutline).Action;
                }
                catch (Exception) { action = null; }
                return action;
            };

            // A one-element array lets the lambda call itself recursively, since a local delegate
            // cannot refer to itself while it is being declared.
            Action<IBookmarkModel, PdfOutlineItem>[] addBookmarks = { null };
            addBookmarks[0] = (bookmark, outline) =>
            {
                foreach (IBookmarkModel child in bookmark.Children)
                {
                    PdfOutlineItem pdfChild = null;
                    // Bookmarks taken from the source outline keep their original action; new ones
                    // link to a page found by its position in the model's page list.
                    if (child.PdfOutline is PdfOutlineItem)
                    {
                        PdfAction action = getBookmarkAction(child);
                        pdfChild = action != null ? outline.AddChild(child.BookmarkName, action) : outline.AddChild(child.BookmarkName);
                    }
                    else
                    {
                        // A page missing from the model gives -1, and the bookmark is then added
                        // without a destination.
                        int pageIndex = document.Pages.IndexOf(child.Page);
                        if (pageIndex != -1)
                        {
                            pdfChild = outline.AddChild(child.BookmarkName, pageIndex);
                        }
                        else
                        {
                            pdfChild = outline.AddChild(child.BookmarkName);
                        }                        
                    }

                    addBookmarks[0](child, pdfChild);
                }
            };

            // Top-level bookmarks follow the same rules as children, then their subtrees are added
            // depth-first.
            foreach (IBookmarkModel bookmark in bookmarks)
            {
                PdfOutlineItem item = null;
                if (bookmark.PdfOutline is PdfOutlineItem)
                {
                    PdfAction action = getBookmarkAction(bookmark);
                    item = action != null ? this.document.OutlineRoot.AddChild(bookmark.BookmarkName, action) : this.document.OutlineRoot.AddChild(bookmark.BookmarkName);
                }
                else
                {
                    int pageIndex = document.Pages.IndexOf(bookmark.Page);
                    if (pageIndex != -1)
                    {
                        item = this.document.OutlineRoot.AddChild(bookmark.BookmarkName, pageIndex);
                    }
                    else
                    {
                        item = this.document.OutlineRoot.AddChild(bookmark.BookmarkName);
                    }                    
                }

                addBookmarks[0](bookmark, item);
            }
        }
        
        /// <summary>
        /// Appended pages follow the existing ones, so the placeholder page, when present, is still
        /// at index 0 and is removed here.
        /// </summary>
        public void AddPages(string filePath)
        {
            document.Append(filePath);
            if (hasFakePage)
            {
                document.RemovePage(0);
                hasFakePage = false;
            }
        }

        #region private functions

        /// <summary>
        /// AdjustSize grows the text box, AdjustFont shrinks the font, and AdjustFontAndSize does
        /// both on each pass of DrawFormattedText.
        /// </summary>
        internal enum FitStrategy
        {
            AdjustFont,
            AdjustSize,
            AdjustFontAndSize
        }


        /// <summary>
        /// Rotates counter-clockwise by an angle in degrees in the usual mathematical sense; (1, 0)
        /// at 90 becomes about (0, 1).
        /// </summary>
        PointF RotateVector (PointF point, double angle)
        {
            angle = Math.PI * angle / 180.0;
            double x = point.X * Math.Cos(angle) - point.Y * Math.Sin(angle);
            double y = point.X * Math.Sin(angle) + point.Y * Math.Cos(angle);

            return new PointF ((float)x, (float)y);
        }

        /// <summary>
        /// Picks the box corner where a rotated XObject's origin must go; at 0 it is (X, Y), at 90
        /// (X, Y+Height), at 180 (X+Width, Y+Height), at 270 (X+Width, Y).
        /// </summary>
        PointF InitialXObjectPoint(NORSATIX.Interfaces.Document.IGlyphModel glyph, int angle)
        {
            // Adding 3600 before the modulo turns negative angles down to -3600 into 0 to 359, so
            // -90 becomes 270.
            angle = (angle + 3600) % 360;
            double x = glyph.X;
            double y = glyph.Y;

            if (angle == 90)
            {
                y += glyph.Height;
            }
            if (angle == 180)
            {
                x += glyph.Width;
                y += glyph.Height;
            }
            if (angle == 270)
            {
                x += glyph.Width;
            }

            return new PointF((float)x, (float)y);            
        }

        /// <summary>
        /// An explicit text replaces the model's text, and a fontSize of -1 means using the model's
        /// size; nothing is drawn for null or empty text.
        /// </summary>
        void DrawFormattedText(PdfCanvas canvas, NORSATIX.Interfaces.RBFormattedText model, RectangleF location, FitStrategy strategy = FitStrategy.AdjustSize, String text = null, double fontSize = -1)
        {
            String t = text != null ? text : model.Text;
            if (String.IsNullOrEmpty(t))
            {
                return;
            }

            // The watermark passes a size already scaled by the location, which is why the model
            // size is only a fallback.
            if (fontSize == -1)
            {
                fontSize = model.FontSize;
            }
            canvas.Brush.Color = new PdfRgbColor(model.FontColor.R, model.FontColor.G, model.FontColor.B);
            PdfTextAlign align = PdfTextAlign.Left;

            switch (model.TextAlignment)
            {
                case TextAlignment.Right:
                    align = PdfTextAlign.Right;
                    break;
                case TextAlignment.Center:
                    align = PdfTextAlign.Center;
                    break;
                default:
                    break;
            }

            // The font is added from the model's family name and style flags, so each call may add
            // a font entry to the document.
            canvas.Font = document.AddFont(model.FontFamily.ToString(), model.IsBold, model.IsItalic, model.IsUnderlined, model.IsCrossed);
            canvas.FontSize = fontSize;
            int offset = 0;
            float scaleStep = 1.05f;
            // The box starts 5 percent taller than asked, giving the first line some room before
            // any retry.
            location.Height *= scaleStep;
            // Redraws until DrawText returns non-zero; with AdjustSize a 100 by 20 box grows to
            // 105 wide and 22.05 tall after the first retry.
            while (offset == 0)
            {
                offset = canvas.DrawText(t, location, align, PdfVerticalAlign.Top);

                if (strategy == FitStrategy.AdjustSize || strategy == FitStrategy.AdjustFontAndSize)
                {
                    if (model.TextAlignment == TextAlignment.Right)
                    {
                        // For right-aligned text the box moves left by the width it gains, so the
                        // right edge stays put: X 0 and width 100 become -5 and 105.
                        location.X -= location.Width * (scaleStep - 1);
                    }
                    location.Height = location.Height * scaleStep;
                    location.Width = location.Width * scaleStep;
                }

                if (strategy == FitStrategy.AdjustFont || strategy == FitStrategy.AdjustFontAndSize)
                {
                    // Shrinks the font by 5 percent per pass, so 12 becomes 11.4 and then 10.83.
                    fontSize -= (fontSize * (scaleStep - 1));
                    canvas.FontSize = fontSize;
                }
            }
        }

        /// <summary>
        /// The JPEG round trip yields a System.Drawing bitmap, the type passed to AddImage here;
        /// the cache keeps one PdfImage per source image.
        /// </summary>
        PdfImage AddImage(BitmapSource image)
        {
            if (!documentImages.ContainsKey(image))
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // Encodes as JPEG, so transparency is lost.
                    JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
                    jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(image));
                    jpegBitmapEncoder.Save(memoryStream);
                    memoryStream.Seek(0, SeekOrigin.Begin);

                    System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(memoryStream);
                    documentImages[image] = document.AddImage(bmp);
                }
            }

            return documentImages[image];
        }

        /// <summary>
        /// Narrows the glyph's double coordinates to float for the PDF and GDI+ rectangle types.
        /// </summary>
        private RectangleF getGlyphRectangle(NORSATIX.Interfaces.Document.IGlyphModel glyph)
        {
            return new RectangleF((float)glyph.X, (float)glyph.Y, (float)glyph.Width, (float)glyph.Height);
        }

        /// <summary>
        /// Swaps width and height for quarter turns while keeping the centre fixed, so the rotated
        /// box occupies the same area.
        /// </summary>
        private RectangleF transformRectangle(RectangleF rect, int angle)
        {            
            // Only quarter turns of 90 and 270 (or -90 and -270) swap the sides; 0 and 180 keep the
            // box as it is.
            bool toRotate = Math.Abs(angle % 180) == 90;
            float width = toRotate? rect.Height : rect.Width;
            float height = toRotate? rect.Width : rect.Height;
            float x = rect.X;
            float y = rect.Y;
            if (toRotate)
            {
                // For a 100 by 40 box at (10, 20) this gives 40 by 100 at (40, -10); both boxes
                // are centred at (60, 40).
                x += (rect.Width - rect.Height) / 2;
                y += (rect.Height - rect.Width) / 2;
            }
            return new RectangleF(x, y, width, height);
        }
        #endregion

        /// <summary>
        /// After this, Save and GetDocument throw ArgumentNullException until Reopen loads the file
        /// again.
        /// </summary>
        public void ReleaseDocument()
        {
            if (document != null)
            {
                document.Dispose();
                document = null;
            }
        }


        /// <summary>
        /// Replaces a page with a copy that holds only its text and images outside the redaction
        /// glyphs, or a raster of it with those areas painted white.
        /// </summary>
        public void ClonePage(int index, IEnumerable<NORSATIX.Interfaces.IRedactionGlyph> glyphs)
        {
            PdfPage page = document.Pages[index];
            // The copy is inserted in front, so the original moves to index + 1 and page still
            // refers to it.
            PdfPage newPage = document.InsertPage(index);
            try
            {
                // Page geometry and all boxes are copied so the rebuilt content lines up with the
                // original coordinates.
                newPage.Height = page.Height;
                newPage.Width = page.Width;
                newPage.Size = page.Size;
                newPage.Rotation = page.Rotation;
                newPage.Orientation = page.Orientation;
                newPage.MediaBox = page.MediaBox;
                newPage.ArtBox = page.ArtBox;
                newPage.BleedBox = page.BleedBox;
                newPage.CropBox = page.CropBox;

                // Text and image copying share one fallback: any exception from either switches to
                // rasterising the page.
                try
                {
                    copyText(glyphs, page, newPage);
                    copyImages(glyphs, page, newPage);
                }
                catch (Exception)
                {
                    // Renders page index + 1 (the renderer counts pages from 1) of the file on
                    // disk, so the result only matches the current page while pages before it
                    // have not been added or removed since it was opened.
                    Bitmap bitmap = MuPdfWrapper.ExtractPage(new FileSource(fileName), index + 1, 1f);
                    // Glyph coordinates are used unchanged as pixel positions on the bitmap
                    // rendered at scale 1.
                    Graphics g = Graphics.FromImage(bitmap);
                    IEnumerable<GlyphRectangle<IRedactionGlyph, RectangleF>> rects = glyphs.Select(gr => new GlyphRectangle<IRedactionGlyph, RectangleF> (gr, new RectangleF((float)gr.X, (float)gr.Y, (float)gr.Width, (float)gr.Height)));
                    foreach (GlyphRectangle<IRedactionGlyph, RectangleF> r in rects)
                    {
                        g.FillRectangle(System.Drawing.Brushes.White, r.Rect);
                    }
                    g.Dispose();

                    using (MemoryStream ms = new MemoryStream())
                    {
                        bitmap.Save(ms, ImageFormat.Tiff);
                        bitmap.Dispose();
                        ms.Seek(0, SeekOrigin.Begin);

                        System.Drawing.Image tiffImage = System.Drawing.Image.FromStream(ms);
                        // Throws NotSupportedException when no installed encoder's codec name
                        // contains tiff.
                        ImageCodecInfo codecInfo = ImageCodecInfo.GetImageEncoders()
                                                                 .Where(enc => enc.CodecName.ToLower().Contains("tiff"))
                                                                 .FirstOrDefault();

                        if (codecInfo == null)
                        {
                            throw new NotSupportedException();
                        }

                        PdfImage pdfImage = document.AddImage(tiffImage);

                        // Throws away the partly filled copy only now, so a failure above leaves it
                        // for the outer catch to remove; the original is back at index, so the
                        // fallback's own insert puts the new page before it again.
                        document.RemovePage(index);
                        newPage = document.InsertPage(index);
                        newPage.Height = page.Height;
                        newPage.Width = page.Width;
                        newPage.Size = page.Size;
                        newPage.Rotation = page.Rotation;
                        newPage.Orientation = page.Orientation;
                        newPage.MediaBox = page.MediaBox;
                        newPage.ArtBox = page.ArtBox;
                        newPage.BleedBox = page.BleedBox;
                        newPage.CropBox = page.CropBox;

                        // The raster is drawn at the page origin at its natural size.
                        newPage.Canvas.DrawImage(pdfImage, 0, 0);
                        tiffImage.Dispose();
                    }
                }
            }
            catch (Exception) 
            {
                // Any failure, including in the image fallback, drops the inserted copy so the
                // original page stays unchanged at its index, and is passed on to the caller.
                document.RemovePage(index);
                throw;
            }
            // On success the original, now after the copy, is removed, so the copy takes its
            // index.
            document.RemovePage(index + 1);
        }

        /// <summary>
        /// Rebuilds the page's text as runs of pieces that share line and font, aligns them with
        /// the lines of the extracted page text, then redraws only pieces outside every glyph
        /// rectangle.
        /// </summary>
        private void copyText(IEnumerable<NORSATIX.Interfaces.IRedactionGlyph> glyphs, PdfPage oldPage, PdfPage newPage)
        {
            
            // A page with no text objects gets no text on the copy.
            IEnumerable<PdfPageObject> textObjects = oldPage.GetObjects().Where(x => x.Type == PdfPageObjectType.Text);
            if (textObjects.Count() == 0)
            {
                return;
            }

            // Extracted text is split into non-blank lines, used below to cut the runs at real
            // line breaks.
            String text = oldPage.GetText();
            List<String> textArr = text.Split(new []{ '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries).ToList<String>();
            foreach (String s in textArr.Where(x => String.IsNullOrWhiteSpace(x)).ToArray())
            {
                textArr.Remove(s);
            }

            // The second OrderBy is a stable sort, so pieces end up ordered by Top, with ties
            // ordered by Left.
            List<PdfTextData> textDatas = textObjects.OfType<PdfTextData>().OrderBy(x => x.Bounds.Left).OrderBy(x => x.Bounds.Top).ToList<PdfTextData>();
            List<PdfTextDataList> separateLines = new List<PdfTextDataList>();
            // A piece joins the current run only if its Top, Bottom, font size and font match the
            // run's first piece; anything else starts a new run.
            foreach (PdfTextData data in textDatas)
            {
                bool startsNewLine = true;
                if (separateLines.Count != 0)
                {
                    PdfTextDataList line = separateLines[separateLines.Count - 1];
                    PdfTextData one = line[0];
                    if (one.Bounds.Top == data.Bounds.Top && one.Bounds.Bottom == data.Bounds.Bottom && one.FontSize == data.FontSize && one.Font == data.Font)
                    {
                        line.Add(data);
                        startsNewLine = false;
                    }
                }

                if (startsNewLine)
                {
                    separateLines.Add(new PdfTextDataList(){data});
                }
            }


            // Shorter lines are matched first, so a short line claims the run it begins before a
            // longer string is tried.
            textArr.Sort((a, b) => a.Length.CompareTo(b.Length));
            List<PdfTextDataList> fixedLines = new List<PdfTextDataList>();
            // Whitespace-only runs skip matching and go straight to the output list.
            PdfTextDataList[] spaces = separateLines.Where(x => String.IsNullOrWhiteSpace(x.GetString())).ToArray();
            fixedLines.AddRange(spaces);
            foreach (PdfTextDataList space in spaces)
            {
                separateLines.Remove(space);
            }

            List<String> searchStrings = new List<string>();
            while (textArr.Count != 0)
            {
                // Runs beginning with the current line are tried with the fewest pieces first;
                // only the first one is used.
                IOrderedEnumerable<PdfTextDataList> lineResults = separateLines.Where(item => item.GetString().StartsWith(textArr[0])).OrderBy(item => item.Count);
                if (lineResults.Count() == 0)
                {
                    searchStrings.Add(textArr[0]);
                }
                foreach (PdfTextDataList lineResult in lineResults)
                {
                    // A longer run has pieces moved off its front until their text is exactly as
                    // long as the line.
                    if (lineResult.GetString().Length != textArr[0].Length)
                    {
                        PdfTextDataList line = new PdfTextDataList();
                        while (line.GetString().Length != textArr[0].Length)
                        {
                            PdfTextData t = lineResult[0];
                            lineResult.RemoveAt(0);
                            line.Add(t);
                        }

                        // Only the split-off head is kept here; the rest stays in separateLines so
                        // later strings or the final AddRange can still place it.
                        fixedLines.Add(line);
                        break;
                    }
                    fixedLines.Add(lineResult);
                    separateLines.Remove(lineResult);
                    break;
                }

                textArr.RemoveAt(0);
            }

            // Runs no line matched, and the remains of split runs, are still drawn.
            fixedLines.AddRange(separateLines);
            List<PdfTextDataList> removeLines = new List<PdfTextDataList>();
            PdfCanvas pageCanvas = newPage.Canvas;
            
            IEnumerable<RectangleF> rects = glyphs.Select(g => new RectangleF((float)g.X, (float)g.Y, (float)g.Width, (float)g.Height));
            // Each run is cut at pieces touching a glyph: for pieces A, B, C, D with C covered,
            // the segments are [A, B] and [D].
            foreach (PdfTextDataList line in fixedLines)
            {
                PdfTextDataList smallLine = new PdfTextDataList();
                bool first = true;
                foreach (PdfTextData text1 in line)
                {
                    // A covered piece closes the current segment only if it holds pieces; runs of
                    // covered pieces therefore add nothing.
                    if (rects.Where(r => r.IntersectsWith(text1.Bounds.ToRectangleF())).Count() != 0)
                    {
                        if (!first)
                        {
                            removeLines.Add(smallLine);
                            smallLine = new PdfTextDataList();
                            first = true;
                        }
                    }
                    else
                    {
                        smallLine.Add(text1);
                        first = false;
                    }
                }

                // The segment still open at the end of a run is always added, even when empty.
                removeLines.Add(smallLine);
            }

            foreach (PdfTextDataList line in removeLines)
            {
                // Empty segments from runs that end or consist entirely of covered pieces are
                // skipped here.
                if (line.Count == 0)
                {
                    continue;
                }
                // The font name of the segment is looked up in fontsChange; a match adds a fresh
                // font with the same style flags, otherwise the segment's own font is reused.
                if (fontsChange.ContainsKey(line.GetPdfFont().Name))
                {
                    PdfFont oldFont = line.GetPdfFont();
                    String name = fontsChange[oldFont.Name];
                    PdfFont newFont = document.AddFont(name, oldFont.Bold, oldFont.Italic, oldFont.Underline, oldFont.Strikeout);
                    pageCanvas.Font = newFont;
                }
                else
                {
                    pageCanvas.Font = line.GetPdfFont();
                }
                
                double fontSize = line.GetPdfFontSize();
                pageCanvas.FontSize = fontSize;
                pageCanvas.DrawString(line.Bounds().Location, line.GetString());
            }
        }

        /// <summary>
        /// Copies every painted image, drawing images clear of all glyphs as they are and covered
        /// ones as a modified copy.
        /// </summary>
        private void copyImages(IEnumerable<NORSATIX.Interfaces.IRedactionGlyph> glyphs, PdfPage oldPage, PdfPage newPage)
        {
            PdfCanvas pageCanvas = newPage.Canvas;
            IEnumerable<PdfPaintedImage> images = oldPage.GetPaintedImages();
            IEnumerable<GlyphRectangle<IRedactionGlyph, RectangleF>> glyphRectangles = glyphs.Select(g => new GlyphRectangle<IRedactionGlyph, RectangleF> (g, new RectangleF((float)g.X, (float)g.Y, (float)g.Width, (float)g.Height)));
            foreach (PdfPaintedImage image in images)
            {
                System.Drawing.RectangleF imageRect = image.Bounds.ToRectangleF();
                IEnumerable<GlyphRectangle<IRedactionGlyph, RectangleF>> intersectingGlyphs = glyphRectangles.Where(gr => gr.Rect.IntersectsWith(imageRect));
                // No intersecting glyph means the image object is reused unchanged at its painted
                // position and size.
                if (intersectingGlyphs.Count() == 0)
                {
                    pageCanvas.DrawImage(image.Image, image.Bounds.Location, image.Bounds.Size, 0);
                }
                else
                {
                    MemoryStream ms = new MemoryStream();
                    image.SaveAsPainted(ms, PdfExtractedImageFormat.Png);
                    ms.Seek(0, SeekOrigin.Begin);

                    System.Drawing.Image originalImage = System.Drawing.Image.FromStream(ms);
                    Graphics originalImageGraphics = Graphics.FromImage(originalImage);

                    // Factors map page units to image pixels: a 400 by 200 pixel image painted 200
                    // by 100 gives 2 in both directions.
                    float wFactor = (float)(originalImage.Width / image.Bounds.Width);
                    float hFactor = (float)(originalImage.Height / image.Bounds.Height);

                    foreach (var ig in intersectingGlyphs)
                    {
                        // With that image at (50, 50), an intersection (100, 60, 20, 10) becomes
                        // (50, 10, 20, 10) in the image and then (100, 20, 40, 20) in pixels.
                        RectangleF intersection = RectangleF.Intersect(ig.Rect, imageRect);
                        RectangleF translated = new RectangleF(intersection.X, intersection.Y, intersection.Width, intersection.Height);
                        translated.Offset(-imageRect.Left, -imageRect.Top);
                        translated.X *= wFactor;
                        translated.Width *= wFactor;
                        translated.Y *= hFactor;
                        translated.Height *= hFactor;

                        // The fill uses the glyph colour with its alpha, so a translucent glyph
                        // only tints that area of the image.
                        Color cl = ig.Glyph.Color;
                        System.Drawing.Color color = System.Drawing.Color.FromArgb(cl.A, cl.R, cl.G, cl.B);
                        System.Drawing.Brush brush = new SolidBrush(color);
                        
                        originalImageGraphics.FillRectangle(brush, translated);
                        brush.Dispose();
                    }

                    // Every changed image is added as a new PdfImage; the painted bounds of the
                    // original are kept.
                    PdfImage modifiedImage = document.AddImage(originalImage);
                    pageCanvas.DrawImage(modifiedImage, image.Bounds.Location, image.Bounds.Size, 0);
                    originalImageGraphics.Dispose();
                    originalImage.Dispose();
                    ms.Dispose();
                }                
            }
        }
    }
}
