/*
 * Holds one outline entry as a node in a tree: a title, a target page and position, a destination
 * string, a removal flag and an untyped slot for the source outline object, with Parent and
 * Children linking the nodes together.
 */
namespace PdfParser.Models
{
	using System;
	using System.Collections.Generic;
	using NORSATIX.Interfaces.Document;

	public class RBBookmark : NORSATIX.Interfaces.Document.IBookmarkModel
	{
		public RBBookmark()
		{
		}

		public string BookmarkName
		{
			get
			{
				return name;
			}

			set
			{
				name = value;
			}
		}

		public IPageModel Page
		{
			get
			{
				return page;
			}

			set
			{
				page = value;
			}
		}

		public IBookmarkModel Parent
		{
			get
			{
				return parent;
			}

			set
			{
				parent = value;
			}
		}

		/// <summary>
		/// The property is read-only. The list is made when the object is created and is never
		/// replaced, so it is never null. Children are added straight into it, as the parser's
		/// makeBookmark does.
		/// </summary>
		public IList<IBookmarkModel> Children
		{
			get
			{
				return children;
			}
		}

		public string Destination
		{
			get
			{
				return dest;
			}

			set
			{
				dest = value;
			}
		}

		public Tuple<double, double> Location
		{
			get
			{
				return location;
			}

			set
			{
				location = value;
			}
		}

		public bool IsRemoved
		{
			get
			{
				return isRemoved;
			}

			set
			{
				isRemoved = value;
			}
		}

		public object PdfOutline
		{
			get; set;
		}

		private IPageModel page;
		private IBookmarkModel parent;

		private string name = string.Empty;
		private List<IBookmarkModel> children = new List<IBookmarkModel>();
		private string dest = string.Empty;
		private Tuple<double, double> location;
		private bool isRemoved;
	}
}
