// Stand-in for BitMiracle.Docotic.Pdf's outline (bookmarks) and go-to actions: only the members
// PdfParser calls. Bookmarks are read from PDFsharp's outline of the document, every entry in the
// file's order and nesting, and written back into it by PDFsharp. An entry goes to a page when
// PDFsharp finds one (a destination array, or a go-to action with an array or a name), or when its
// destination is a name that the catalog's name tree or /Dests dictionary gives a page.
using System.Collections.Generic;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;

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
        /// here that was read from the same page of the same file, wherever it stands now, at the
        /// same Left and Top, and nowhere when no page here was.
        /// </summary>
        public PdfOutlineItem AddChild(string title, PdfAction action)
        {
            var goTo = action as PdfGoToAction;
            if (goTo != null && goTo.View.Page != null && goTo.View.Page.Owner != owner)
            {
                var page = owner.Pages.FirstOrDefault(p => p.Source != null && p.Source == goTo.View.Page.Source);
                action = page == null ? null : new PdfGoToAction(page, goTo.View.Left, goTo.View.Top);
            }

            return Add(title, action);
        }

        public void RemoveAllChildren()
        {
            children.Clear();
            owner.OutlinesChanged();
        }

        /// <summary> The document's bookmarks as PDFsharp reads them </summary>
        internal static PdfOutlineItem ReadRoot(PdfDocument owner)
        {
            var root = new PdfOutlineItem(owner, null, null);
            root.Read(owner.Inner.Outlines);
            return root;
        }

        /// <summary> Entries of PDFsharp's outlines that go to the page go nowhere from now on </summary>
        internal static void Unlink(PdfOutlineCollection outlines, PdfPage page)
        {
            foreach (var outline in outlines)
            {
                var target = Resolved(outline, page.Owner).DestinationPage;
                if (target != null && target.Reference == page.Inner.Reference)
                {
                    outline.DestinationPage = null;
                    outline.Elements.Remove("/Dest");
                    outline.Elements.Remove("/A");
                }

                Unlink(outline.Outlines, page);
            }
        }

        /// <summary> Replaces PDFsharp's outlines with these children; one to a removed page goes nowhere </summary>
        internal void Write(PdfOutlineCollection outlines)
        {
            outlines.Clear();
            foreach (var child in children)
            {
                var goTo = child.Action as PdfGoToAction;
                var outline = new PdfOutline { Title = child.Title, Opened = true };
                if (goTo != null && goTo.View.Page != null && goTo.View.Page.Index >= 0)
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

        private void Read(PdfOutlineCollection outlines)
        {
            foreach (var outline in outlines)
            {
                PdfAction action = null;
                var destination = Resolved(outline, owner);
                var target = destination.DestinationPage;
                var page = target == null ? null : owner.Pages.FirstOrDefault(p => p.Inner.Reference == target.Reference);
                if (page != null)
                {
                    var media = page.Inner.MediaBox;
                    action = new PdfGoToAction(page, (destination.Left ?? media.X1) - media.X1, media.Y2 - (destination.Top ?? media.Y2));
                }

                var item = new PdfOutlineItem(owner, outline.Title, action);
                children.Add(item);
                item.Read(outline.Outlines);
            }
        }

        /// <summary>
        /// The entry, or where its /Dest is a name, an outline that PDFsharp reads from the
        /// destination that name stands for; the entry itself when the name is not found
        /// </summary>
        private static PdfOutline Resolved(PdfOutline outline, PdfDocument owner)
        {
            var name = outline.Elements.GetValue("/Dest");
            if (outline.DestinationPage != null || !(name is PdfString || name is PdfName))
            {
                return outline;
            }

            string key = name is PdfName ? ((PdfName)name).Value.Substring(1) : ((PdfString)name).Value;
            var catalog = owner.Inner.Internals.Catalog.Elements;
            var names = catalog.GetDictionary("/Names");
            var dests = catalog.GetDictionary("/Dests");
            var destination = Find(names == null ? null : names.Elements.GetDictionary("/Dests"), key)
                ?? (dests == null ? null : dests.Elements["/" + key]);
            if (destination is PdfReference)
            {
                destination = ((PdfReference)destination).Value;
            }

            var array = destination is PdfDictionary ? ((PdfDictionary)destination).Elements.GetArray("/D") : destination as PdfArray;
            if (array == null)
            {
                return outline;
            }

            var entry = new PdfDictionary(owner.Inner);
            entry.Elements["/Dest"] = array;
            return new PdfOutline(entry);
        }

        /// <summary> The value of the key in the name tree under the node, through its /Kids </summary>
        private static PdfItem Find(PdfDictionary node, string key)
        {
            var names = node == null ? null : node.Elements.GetArray("/Names");
            for (int i = 0; names != null && i + 1 < names.Elements.Count; i += 2)
            {
                if (names.Elements.GetString(i) == key)
                {
                    return names.Elements[i + 1];
                }
            }

            var kids = node == null ? null : node.Elements.GetArray("/Kids");
            for (int i = 0; kids != null && i < kids.Elements.Count; i++)
            {
                var value = Find(kids.Elements.GetDictionary(i), key);
                if (value != null)
                {
                    return value;
                }
            }

            return null;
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
