// Stand-in for BitMiracle.Docotic.Pdf's outline (bookmarks) and go-to actions: only the members
// PdfParser calls. Bookmarks are read by PdfPig and written into the document by PDFsharp.
using System.Collections.Generic;
using PdfSharp.Pdf;
using UglyToad.PdfPig.Outline;

namespace BitMiracle.Docotic.Pdf
{
    public class PdfOutlineItem
    {
        private PdfOutlineItem(PdfDocument owner, string title, PdfAction action)
        {
            this.owner = owner;
            Title = title;
            Action = action;
        }

        public string Title { get; private set; }

        /// <summary> A PdfGoToAction for entries that go to a page, else null </summary>
        public PdfAction Action { get; private set; }

        public PdfCollection<PdfOutlineItem> Children
        {
            get { return new PdfCollection<PdfOutlineItem>(children); }
        }

        public PdfOutlineItem AddChild(string title)
        {
            return Add(title, null);
        }

        /// <summary> An entry that goes to the top of the page at the index </summary>
        public PdfOutlineItem AddChild(string title, int pageIndex)
        {
            return Add(title, new PdfGoToAction(owner.Pages[pageIndex], 0, 0));
        }

        /// <summary>
        /// An entry with the action; a go-to action read from another document goes to the page
        /// with the same index here, at the same Left and Top.
        /// </summary>
        public PdfOutlineItem AddChild(string title, PdfAction action)
        {
            var goTo = action as PdfGoToAction;
            if (goTo != null && goTo.View.Page != null && goTo.View.Page.Owner != owner)
            {
                action = new PdfGoToAction(owner.Pages[goTo.View.Page.Index], goTo.View.Left, goTo.View.Top);
            }

            return Add(title, action);
        }

        public void RemoveAllChildren()
        {
            children.Clear();
            owner.OutlinesChanged();
        }

        /// <summary> The document's bookmarks as PdfPig reads them </summary>
        internal static PdfOutlineItem ReadRoot(PdfDocument owner)
        {
            var root = new PdfOutlineItem(owner, null, null);
            Bookmarks bookmarks;
            if (owner.Reader.TryGetBookmarks(out bookmarks))
            {
                root.Read(bookmarks.Roots);
            }

            return root;
        }

        /// <summary> Replaces PDFsharp's outlines with these children </summary>
        internal void Write(PdfOutlineCollection outlines)
        {
            outlines.Clear();
            foreach (var child in children)
            {
                var goTo = child.Action as PdfGoToAction;
                var outline = new PdfOutline { Title = child.Title, Opened = true };
                if (goTo != null && goTo.View.Page != null)
                {
                    var page = goTo.View.Page;
                    outline.DestinationPage = page.Inner;
                    outline.PageDestinationType = PdfPageDestinationType.Xyz;
                    outline.Left = page.Inner.MediaBox.X1 + goTo.View.Left;
                    outline.Top = page.Inner.MediaBox.Y2 - goTo.View.Top;
                }

                outlines.Add(outline);
                child.Write(outline.Outlines);
            }
        }

        private void Read(IEnumerable<BookmarkNode> nodes)
        {
            foreach (var node in nodes)
            {
                PdfAction action = null;
                var target = node as DocumentBookmarkNode;
                if (target != null && target.PageNumber >= 1 && target.PageNumber <= owner.PageCount)
                {
                    var page = owner.Pages[target.PageNumber - 1];
                    var media = page.Inner.MediaBox;
                    var coordinates = target.Destination.Coordinates;
                    action = new PdfGoToAction(page, (coordinates.Left ?? media.X1) - media.X1, media.Y2 - (coordinates.Top ?? media.Y2));
                }

                var item = new PdfOutlineItem(owner, node.Title, action);
                children.Add(item);
                item.Read(node.Children);
            }
        }

        private PdfOutlineItem Add(string title, PdfAction action)
        {
            var item = new PdfOutlineItem(owner, title, action);
            children.Add(item);
            owner.OutlinesChanged();
            return item;
        }

        private readonly PdfDocument owner;
        private readonly List<PdfOutlineItem> children = new List<PdfOutlineItem>();
    }

    public class PdfAction
    {
    }

    public class PdfGoToAction : PdfAction
    {
        internal PdfGoToAction(PdfPage page, double left, double top)
        {
            View = new PdfView(page, left, top);
        }

        public PdfView View { get; private set; }
    }

    /// <summary> Where a go-to action goes: a page, and Left and Top from the page's top-left </summary>
    public class PdfView
    {
        internal PdfView(PdfPage page, double left, double top)
        {
            Page = page;
            Left = left;
            Top = top;
        }

        public PdfPage Page { get; private set; }

        public double Left { get; private set; }

        public double Top { get; private set; }
    }
}
