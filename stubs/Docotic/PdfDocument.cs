// Stand-in for BitMiracle.Docotic.Pdf's PdfDocument: only the members PdfParser calls. PDFsharp
// holds the document for editing and saving; PdfPig reads a snapshot of it as it stands.
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using PdfSharp.Fonts;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using Pig = UglyToad.PdfPig;
using Sharp = PdfSharp.Pdf;

namespace BitMiracle.Docotic.Pdf
{
    public class PdfDocument : IDisposable
    {
        static PdfDocument()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new DebianFontResolver();
            }
        }

        /// <summary> A new document with one empty page </summary>
        public PdfDocument()
        {
            inner = Uncompressed(new Sharp.PdfDocument());
            Permissions = new PdfPermissions();
            AddPage();
        }

        public PdfDocument(string path)
        {
            bytes = File.ReadAllBytes(path);
            inner = Open(bytes);
            Permissions = new PdfPermissions();
            foreach (Sharp.PdfPage page in inner.Pages)
            {
                pages.Add(new PdfPage(this, page) { Source = SourceOf(path, pages.Count) });
            }
        }

        public PdfCollection<PdfPage> Pages
        {
            get { return new PdfCollection<PdfPage>(pages); }
        }

        public int PageCount
        {
            get { return pages.Count; }
        }

        /// <summary> The bookmarks, read from the document on first use </summary>
        public PdfOutlineItem OutlineRoot
        {
            get
            {
                if (outlineRoot == null)
                {
                    outlineRoot = PdfOutlineItem.ReadRoot(this);
                }

                return outlineRoot;
            }
        }

        public PdfPageMode PageMode
        {
            get
            {
                return pageMode;
            }

            set
            {
                pageMode = value;
                inner.PageMode = Sharp.PdfPageMode.UseOutlines;
                Changed();
            }
        }

        public string OwnerPassword { get; set; }

        public string UserPassword { get; set; }

        public PdfPermissions Permissions { get; private set; }

        public PdfPage AddPage()
        {
            return InsertPage(pages.Count);
        }

        /// <summary> Inserts a new empty page at the index and returns it </summary>
        public PdfPage InsertPage(int index)
        {
            var page = new PdfPage(this, inner.InsertPage(index));
            pages.Insert(index, page);
            Changed();
            return page;
        }

        /// <summary> Removes the page; the document's own bookmarks that went to it go nowhere </summary>
        public void RemovePage(int index)
        {
            PdfOutlineItem.Unlink(inner.Outlines, pages[index]);
            inner.Pages.RemoveAt(index);
            pages.RemoveAt(index);
            Changed();
        }

        /// <summary> Adds every page of another file at the end </summary>
        public void Append(string path)
        {
            using (var other = PdfReader.Open(path, PdfDocumentOpenMode.Import))
            {
                for (int i = 0; i < other.PageCount; i++)
                {
                    pages.Add(new PdfPage(this, inner.AddPage(other.Pages[i])) { Source = SourceOf(path, i) });
                }
            }

            Changed();
        }

        public PdfImage AddImage(System.Drawing.Image image)
        {
            using (var png = new MemoryStream())
            {
                image.Save(png, ImageFormat.Png);
                return new PdfImage(png.ToArray());
            }
        }

        /// <summary> One PdfFont for each name and style, so a font compares equal to itself </summary>
        public PdfFont AddFont(string name, bool bold, bool italic, bool underline, bool strikeout)
        {
            string key = string.Join("|", name, bold, italic, underline, strikeout);
            PdfFont font;
            if (!fonts.TryGetValue(key, out font))
            {
                font = new PdfFont(name, bold, italic, underline, strikeout);
                var metrics = Standard14.GetAdobeFontMetrics(name.Replace(" ", string.Empty));
                font.Ascent = metrics == null ? (double?)null : metrics.Ascender / 1000;
                fonts[key] = font;
            }

            return font;
        }

        public PdfXObject CreateXObject()
        {
            return new PdfXObject();
        }

        public void Save(string path)
        {
            using (var file = File.Create(path))
            {
                Save(file);
            }
        }

        /// <summary> Writes the document; the passwords and permissions become its standard security </summary>
        public void Save(Stream stream)
        {
            byte[] current = Snapshot();
            if (OwnerPassword == null && UserPassword == null && Permissions.CopyContents)
            {
                stream.Write(current, 0, current.Length);
                return;
            }

            using (var secured = Open(current))
            {
                secured.SecuritySettings.OwnerPassword = OwnerPassword ?? UserPassword ?? string.Empty;
                secured.SecuritySettings.UserPassword = UserPassword ?? string.Empty;
                secured.SecuritySettings.PermitExtractContent = Permissions.CopyContents;
                secured.Save(stream, false);
            }
        }

        public void Dispose()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }

            inner.Dispose();
        }

        internal Sharp.PdfDocument Inner
        {
            get { return inner; }
        }

        internal int IndexOf(PdfPage page)
        {
            return pages.IndexOf(page);
        }

        /// <summary> Marks the document as edited, so the next reading takes a new snapshot </summary>
        internal void Changed()
        {
            bytes = null;
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }

        internal void OutlinesChanged()
        {
            outlinesEdited = true;
            Changed();
        }

        /// <summary> PdfPig's view of the document as it stands </summary>
        internal Pig.PdfDocument Reader
        {
            get
            {
                if (reader == null)
                {
                    reader = Pig.PdfDocument.Open(Snapshot());
                }

                return reader;
            }
        }

        /// <summary>
        /// The document's bytes as it stands. PDFsharp saves a document only once, so after each
        /// save the document is opened again from its bytes and the pages are bound to the new one.
        /// </summary>
        internal byte[] Snapshot()
        {
            if (bytes == null)
            {
                if (outlinesEdited)
                {
                    OutlineRoot.Write(inner.Outlines);
                    outlinesEdited = false;
                }

                // PDFsharp writes no outline object without entries, but the catalog still names
                // it: a document without bookmarks is written without an outline.
                if (inner.Outlines.Count == 0)
                {
                    inner.Internals.Catalog.Elements.Remove("/Outlines");
                }

                using (var stream = new MemoryStream())
                {
                    inner.Save(stream, false);
                    bytes = stream.ToArray();
                }

                inner.Dispose();
                inner = Open(bytes);
                for (int i = 0; i < pages.Count; i++)
                {
                    pages[i].Inner = inner.Pages[i];
                }
            }

            return bytes;
        }

        /// <summary> Names a page of a file, so that documents opened from the same file can match their pages </summary>
        private static string SourceOf(string path, int index)
        {
            return Path.GetFullPath(path) + "#" + index;
        }

        private static Sharp.PdfDocument Open(byte[] pdf)
        {
            return Uncompressed(PdfReader.Open(new MemoryStream(pdf), PdfDocumentOpenMode.Modify));
        }

        /// <summary>
        /// Under Mono, PDFsharp's compressed streams lack their end (mutool warns of a premature
        /// end of the flate data), so content streams are left uncompressed. Images, which PDFsharp
        /// always compresses, keep the warning but hold all their data.
        /// </summary>
        private static Sharp.PdfDocument Uncompressed(Sharp.PdfDocument document)
        {
            document.Options.NoCompression = true;
            document.Options.CompressContentStreams = false;
            return document;
        }

        private Sharp.PdfDocument inner;
        private Pig.PdfDocument reader;
        private byte[] bytes;
        private PdfOutlineItem outlineRoot;
        private bool outlinesEdited;
        private PdfPageMode pageMode;
        private readonly List<PdfPage> pages = new List<PdfPage>();
        private readonly Dictionary<string, PdfFont> fonts = new Dictionary<string, PdfFont>();
    }

    public class PdfPermissions
    {
        internal PdfPermissions()
        {
            CopyContents = true;
        }

        /// <summary> False forbids copying the text </summary>
        public bool CopyContents { get; set; }
    }
}
