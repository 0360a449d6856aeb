/*
 * A search phrase with whole-word and case-sensitive flags, both off unless given. Content is an
 * empty string rather than null by default.
 */
namespace PdfParser.Models
{
	using System;
	using NORSATIX.Interfaces;

	public class RBPhraseModel : IPhraseModel, ICloneable
	{
		public RBPhraseModel()
		{
		}

		public RBPhraseModel(string text, bool wholeWord = false, bool caseSensitive = false)
		{
			content = text;
			this.wholeWord = wholeWord;
			this.caseSensitive = caseSensitive;
		}

		public string Content
		{
			get
			{
				return content;
			}

			set
			{
				content = value;
			}
		}

		public bool WholeWord
		{
			get
			{
				return wholeWord;
			}

			set
			{
				wholeWord = value;
			}
		}

		public bool CaseSensitive
		{
			get
			{
				return caseSensitive;
			}

			set
			{
				caseSensitive = value;
			}
		}

		/// <summary>
		/// Builds a new phrase from the three fields. The only reference it shares is the immutable
		/// string, so changing the copy never changes the original.
		/// </summary>
		public object Clone()
		{
			return new RBPhraseModel(content, wholeWord, caseSensitive);
		}

		private bool wholeWord;
		private bool caseSensitive;
		private string content = string.Empty;
	}
}
