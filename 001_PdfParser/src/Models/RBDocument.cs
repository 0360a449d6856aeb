/*
 * Collects the pages and top-level bookmarks of one loaded document; both lists are created in the
 * constructor and are only exposed, never replaced.
 */
namespace PdfParser.Models
{
	using System.Collections.Generic;
	using System.Security.AccessControl;
	using NORSATIX.Interfaces;
	using NORSATIX.Interfaces.Document;

	public class RBDocument : NORSATIX.Interfaces.Document.IDocumentModel
	{
		public RBDocument()
		{
			pages = new List<IPageModel>();
			bookmarks = new List<IBookmarkModel>();
		}

		public IList<IPageModel> Pages
		{
			get
			{
				return pages;
			}
		}

		public IList<IBookmarkModel> Bookmarks
		{
			get
			{
				return bookmarks;
			}
		}

		/// <summary>
		/// Only appends to the list; it does not set or check the page's number.
		/// </summary>
		public void AddPage(IPageModel page)
		{
			pages.Add(page);
		}

		private List<IPageModel> pages
		{ get; set; }
		private List<IBookmarkModel> bookmarks
		{ get; set; }
	}
}
