namespace PdfParser
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Media.Imaging;
	using BitMiracle.Docotic.Pdf;
	using MoonPdfLib.MuPdf;
	using NORSATIX.Interfaces;
	using NORSATIX.Interfaces.Document;
	using NORSATIX.Interfaces.PDF;
	using PdfParser.Models;

	internal class RBParser : NORSATIX.Interfaces.PDF.IPdfParser
	{
		public event NORSATIX.Interfaces.PDF.StateChangedEventHandler StateChanged;
		public const float DefaultOCRZoom = 3.0f;

		/// <summary>
		/// Initializes a new instance of <see cref="T:PdfParser.RBParser" /> class. License data is included. 
		/// Please, don't create new instance of <see cref="T:PdfParser.RBParser" /> in parallel.
		/// </summary>
		/// <exclude />
		static RBParser()
		{
			// Runs once per process, before any Docotic call made from this class.
			BitMiracle.Docotic.LicenseManager.AddLicenseData("DOCOTIC-LICENSE-KEY-PLACEHOLDER");
		}

		public int ScaledPreviewSize
		{
			get
			{
				return scaledPreviewSize;
			}

			set
			{
				scaledPreviewSize = value;
			}
		}

		public IFinalizer Finalizer
		{
			get
			{
				return finalizer;
			}
		}

		/// <summary>
		/// Loads PDF with specified PDF file path.
		/// </summary>
		/// <param name="pdfFilePath">Path to PDF file.</param>
		/// <returns> Loaded PDF document. </returns>
		public IDocumentModel Load(string pdfFilePath)
		{
			if (string.IsNullOrEmpty(pdfFilePath) || !File.Exists(pdfFilePath))
			{
				RaiseStateChanged(State.Error, "Wrong file name", -1);
				return null;
			}

			var document = new RBDocument();
			RaiseStateChanged(State.InPocess, "Openning document", -1);

			// Page and bookmark mapping must happen while the Docotic document is still open.
			using (var parser = new PdfDocument(pdfFilePath))
			{
				// The finalizer is created only once, for the first file loaded, and later loads
				// keep it.
				if (finalizer == null)
				{
					finalizer = new DocumentFinalizer(pdfFilePath);
				}

				var pageNumber = 1;

				foreach (var pdfPage in parser.Pages)
				{
					// Report
					RaiseStateChanged(NORSATIX.Interfaces.PDF.State.InPocess, "Extracting text", pageNumber);

					var page = new RBPage();

					bool isVertical = pdfPage.Rotation == PdfRotation.Rotate270 ||
						pdfPage.Rotation == PdfRotation.Rotate90;

					page.ArtBoxShift = new Tuple<double, double>(
						isVertical ? pdfPage.ArtBox.Y : pdfPage.ArtBox.X,
						isVertical ? pdfPage.ArtBox.X : pdfPage.ArtBox.Y);
					page.Height = isVertical ? pdfPage.ArtBox.Width : pdfPage.ArtBox.Height;
					page.Width = isVertical ? pdfPage.ArtBox.Height : pdfPage.ArtBox.Width;
					page.PageNumber = pageNumber++;
					page.PageOrientation = pdfPage.Orientation == PdfPaperOrientation.Portrait ? Orientation.Portrait : Orientation.Landscape;

					getText(pdfPage, page);

					document.Pages.Add(page);
					// Each page is linked to its file path, which rendering and OCR need to reopen
					// the file with MuPDF.
					pdfPaths.Add(page, pdfFilePath);
				}

				getBookmarks(parser, document);
			}

			RaiseStateChanged(State.Done, "", -1);
			
			return document;
		}

		/// <summary>
		/// The TIFF is first saved as a PDF at tmpFilename, and that file is then loaded. The
		/// temporary file must remain in place for later rendering.
		/// </summary>
		public IDocumentModel LoadFromTiff(string fileName, string tmpFilename)
		{
			SaveTiffToPdf(fileName, tmpFilename);
			return Load(tmpFilename);
		}

		public void SaveTiffToPdf(string tiffFileName, string pdfFileName)
		{
			RaiseStateChanged(State.InPocess, "Extracting tiff frames", -1);

			using (var newDoc = new PdfDocument())
			{
				List<Image> images = GetAllPagesFromTiff(tiffFileName);
				for (int i = 0; i < images.Count; ++i)
				{
					// A new document may start with one page, so a page is added only when one is
					// missing. The last page is always the one filled.
					if (i >= newDoc.PageCount)
					{
						newDoc.AddPage();
					}

					RaiseStateChanged(State.InPocess, "Extracting frame", i + 1);

					PdfPage pdfPage = newDoc.Pages[newDoc.PageCount - 1];
					// The page size equals the image size in pixels, so the frame fills the page
					// from the origin.
					pdfPage.Width = images[i].Width;
					pdfPage.Height = images[i].Height;
					PdfImage pdfImg = newDoc.AddImage(images[i]);
					pdfPage.Canvas.DrawImage(pdfImg, new PdfPoint(0, 0));
				}

				newDoc.Save(pdfFileName);
				images.ForEach(image => image.Dispose());
			}
		}

		/// <summary>
		/// IsOCRAvailable is set before rendering, so it stays true even if OCR throws. Rendering
		/// at 3x zoom gives Tesseract more pixels to work with.
		/// </summary>
		public void RunOCR(IPageModel pageModel)
		{
			pageModel.IsOCRAvailable = true;
			var path = pdfPaths[pageModel];
			float zoomOCR = DefaultOCRZoom;

			using (var bitmap = muPdfGetRenderedPage(path, pageModel.PageNumber, zoomOCR))
			{
				RBWordsExtractor.SetTextOCR(bitmap, zoomOCR, pageModel);
			}
		}

		/// <summary>
		/// Creates new empty PDF document.
		/// </summary>
		/// <param name="pdfFilePath">Path to file where PDF will be saved.</param>
		/// <returns> Created PDF document. </returns>
		public IDocumentModel Create(string pdfFilePath)
		{
			using (var document = new PdfDocument())
			{
				document.Save(pdfFilePath);
			}

			return Load(pdfFilePath);
		}

		/// <summary>
		/// Returns rendered <see cref="T:NORSATIX.Interfaces.Document.IPageModel"/> object.
		/// </summary>
		/// <param name="page">Page to render.</param>
		/// <param name="zoomFactor">The factor by which the image is zoomed.</param>
		/// <param name="lowQuality">Indicates whether the page should be rendered in low quality.</param>
		/// <returns>BitmapSource of rendered page.</returns>
		public BitmapSource GetRenderedPage(IPageModel page, double zoomFactor, bool lowQuality = true)
		{
			var image = new BitmapImage();
			double aspectRatio = 1;

			using (var bitmap = muPdfGetRenderedPage(pdfPaths[page], page.PageNumber, (float)zoomFactor))
			{
				using (var ms = new MemoryStream())
				{
					// GIF is smaller but limited to 256 colours, and is used only for low-quality
					// previews.
					bitmap.Save(ms, lowQuality ? ImageFormat.Gif : ImageFormat.Png);

					// Store the aspect ratio. Image resizing depends on it
					aspectRatio = (double)bitmap.Height / bitmap.Width;

					image.BeginInit();
					image.StreamSource = ms;
					// OnLoad decodes the image now, so the stream can be disposed when the block
					// ends. Freezing lets the image be used from other threads.
					image.CacheOption = BitmapCacheOption.OnLoad;

					// Previews are decoded at ScaledPreviewSize pixels wide with the height kept
					// in proportion. For example, 100 wide with a 1.3 ratio gives 130 high.
					if (lowQuality)
					{
						image.DecodePixelWidth = ScaledPreviewSize;
						image.DecodePixelHeight = (int)(aspectRatio * ScaledPreviewSize);
					}

					image.EndInit();
					image.Freeze();
				}

				bitmap.Dispose();
			}

			// Clear unused memory from interop calls
			System.GC.Collect();

			return image;
		}

		public Bitmap GetRenderedPage(string path, int pageNumber, double zoomFactor)
		{
			return muPdfGetRenderedPage(path, pageNumber, (float)zoomFactor);
		}

		public Bitmap GetRenderedPage(IPageModel page, double zoomFactor)
		{
			return muPdfGetRenderedPage(pdfPaths[page], page.PageNumber, (float)zoomFactor);
		}

		private Bitmap muPdfGetRenderedPage(string path, int pageNumber, float zoomFactor)
		{
			return MuPdfWrapper.ExtractPage(new FileSource(path), pageNumber, zoomFactor);
		}

		/// <summary>
		/// All indexes of pattern inside text.
		/// </summary>
		/// <param name="text">Specified source text.</param>
		/// <param name="pattern">Specified pattern to find in text.</param>
		/// <param name="patternSearch">Don't use pattern, if false.</param>
		/// <param name="wholeWordMatch">Search by whole word if true.</param>
		/// <param name="caseSensitive">Search case sensitive text if true.</param>
		/// <returns> List of indexes.</returns>
		public List<int> FindTextIndexes(string text, string pattern, bool patternSearch, bool wholeWordMatch, bool caseSensitive)
		{
			return RBTextFinder.FindText(text, pattern, patternSearch, caseSensitive, wholeWordMatch);
		}

		/// <summary>
		/// Indexes of next pattern occurrence
		/// </summary>
		/// <param name="index">Index to start searching.</param>
		/// <param name="text">Source text.</param>
		/// <param name="pattern">Specified pattern to search in text.</param>
		/// <param name="patternSearch">Don't use pattern, if false.</param>
		/// <param name="wholeWordMatch">Search by whole word if true.</param>
		/// <param name="caseSensitive">Search case sensitive text if true.</param>
		/// <returns> List of indexes. </returns>
		public List<int> FindTextIndexesNext(int index, string text, string pattern, bool patternSearch, bool wholeWordMatch, bool caseSensitive)
		{
			return RBTextFinder.FindTextNext(index, text, pattern, patternSearch, caseSensitive, wholeWordMatch);
		}

		/// <summary>
		/// Indexes of previous pattern occurence
		/// </summary>
		/// <param name="index">Index to start searching.</param>
		/// <param name="text">Source text.</param>
		/// <param name="pattern">Specified pattern to search in text.</param>
		/// <param name="patternSearch">Don't use pattern, if false.</param>
		/// <param name="wholeWordMatch">Search by whole word if true.</param>
		/// <param name="caseSensitive">Search case sensitive text if true.</param>
		/// <returns> List of indexes. </returns>
		public List<int> FindTextIndexesPrevious(int index, string text, string pattern, bool patternSearch, bool wholeWordMatch, bool caseSensitive)
		{
			return RBTextFinder.FindTextPrevious(index, text, pattern, patternSearch, caseSensitive, wholeWordMatch);
		}

		private void getText(PdfPage pdfPage, RBPage rbPage)
		{
			RBWordsExtractor.SetTextPdf(pdfPage, rbPage);
		}

		private void getBookmarks(PdfDocument document, RBDocument rbDocument)
		{
			// Store pdf - rb pages to a dictionary
			var pageMapping = new Dictionary<PdfPage, IPageModel>();

			// This assumes rbDocument.Pages is in the same order as document.Pages, as Load builds
			// it.
			int docIt = 0;
			foreach (var page in document.Pages)
			{
				pageMapping[page] = rbDocument.Pages[docIt++];
			}

			// Get root action
			foreach (var rootBookmark in document.OutlineRoot.Children)
			{
				// reproduce via recursion
				var rootRbBookmark = makeBookmark(pageMapping, rootBookmark);
				rbDocument.Bookmarks.Add(rootRbBookmark);
				AddBookmarks(pageMapping, rootBookmark.Children, rootRbBookmark);
			}
		}

		private RBBookmark makeBookmark(Dictionary<PdfPage, IPageModel> pdfPageToRBPage, PdfOutlineItem bookmark, RBBookmark parentBookmark = null)
		{
			var rbBookmark = new RBBookmark { BookmarkName = bookmark.Title, Parent = parentBookmark, PdfOutline = bookmark};

			if (bookmark.Action != null && bookmark.Action is PdfGoToAction)
			{
				var goAction = (PdfGoToAction)bookmark.Action;
				// A target page that is not in the mapping would throw KeyNotFoundException.
				rbBookmark.Page = goAction.View.Page != null ? pdfPageToRBPage[goAction.View.Page] : null;
				rbBookmark.Location = new Tuple<double, double>(goAction.View.Left, goAction.View.Top);
			}

			// Add child to parent
			if (parentBookmark != null)
			{
				parentBookmark.Children.Add(rbBookmark);
			}

			return rbBookmark;
		}

		/// <summary>
		/// Walks the outline depth-first, and makeBookmark attaches each child to its parent.
		/// </summary>
		private void AddBookmarks(Dictionary<PdfPage, IPageModel> pdfPageToRBPage, PdfCollection<PdfOutlineItem> bookmarks, RBBookmark parentBookmark)
		{
			foreach (var bookmark in bookmarks)
			{
				var rbBookmark = makeBookmark(pdfPageToRBPage, bookmark, parentBookmark);
				AddBookmarks(pdfPageToRBPage, bookmark.Children, rbBookmark);
			}
		}

		private void RaiseStateChanged(State status, string message, int pageNumber)
		{
			if (this.StateChanged != null)
			{
				this.StateChanged(this, new StateChangedEventArgs(status, message, pageNumber));
			}
		}

		private List<Image> GetAllPagesFromTiff(string file)
		{
			var result = new List<Image>();

			// Every frame is copied into its own image through a memory stream, because the source
			// bitmap shows only one active frame at a time.
			var bitmap = (Bitmap)Image.FromFile(file);
			int count = bitmap.GetFrameCount(FrameDimension.Page);

			for (int i = 0; i < count; ++i)
			{
				bitmap.SelectActiveFrame(FrameDimension.Page, i);
				MemoryStream mstream = new MemoryStream();
				bitmap.Save(mstream, ImageFormat.Tiff);
				mstream.Seek(0, SeekOrigin.Begin);
				result.Add(Image.FromStream(mstream));
			}
			bitmap.Dispose();

			return result;
		}

		private DocumentFinalizer finalizer;
		private int scaledPreviewSize = 100;
		private string status = string.Empty;

		Dictionary<IPageModel, string> pdfPaths = new Dictionary<IPageModel, string>();
	}
}
