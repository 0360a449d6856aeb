/*
 * A reason code holding a reason, a title and a description, all set at construction and writable
 * later.
 */
namespace PdfParser.Models
{
	using System;
	using System.Windows;

	public class RBReasonCode : NORSATIX.Interfaces.IReasonCode
	{
		public RBReasonCode(string reason, string title, string description)
		{
			Reason = reason;
			Title = title;
			Description = description;
		}

		public string Reason { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }

		#region ICloneable Members

		/// <summary>
		/// Copies the three strings into a new code.
		/// </summary>
		public object Clone()
		{
			return new RBReasonCode(Reason, Title, Description);
		}

		#endregion ICloneable Members
	}
}
