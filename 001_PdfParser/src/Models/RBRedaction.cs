/*
 * A redaction box with opacity, color, comment, optional overlay text, an optional reason code and
 * group, and the text it covers. The constructor sets empty strings, turns the overlay off and
 * creates a new RBFormattedText, so Comment, RedactedText and OverlayText start non-null. Text is
 * not set there.
 */
namespace PdfParser.Models
{
	using System;
	using System.Drawing;
	using System.Windows;
	using System.Windows.Media;
	using NORSATIX.Interfaces;

	public class RBRedaction : RBGlyphBase, NORSATIX.Interfaces.IRedactionGlyph
	{
		public RBRedaction(RectangleF location, double opacity, System.Windows.Media.Color color)
		: base(location.X, location.Y, location.Width, location.Height)
		{
			RedactedText = String.Empty;
			this.Comment = string.Empty;
			this.AddOverlayText = false;
			this.OverlayText = new RBFormattedText();

			this.opacity = opacity;
			this.color = color;
		}

		public double Opacity
		{
			get
			{
				return opacity;
			}

			set
			{
				opacity = value;
			}
		}

		public System.Windows.Media.Color Color
		{
			get
			{
				return color;
			}

			set
			{
				color = value;
			}
		}

		public String Comment
		{
			get;
			set;
		}

		public Boolean AddOverlayText
		{
			get;
			set;
		}

		public RBFormattedText OverlayText
		{
			get;
			set;
		}

		public string Text { get; set; }
		public OverlayTextType OverlayTextType { get; set; }
		const ushort defaultFontSize = 20;
		#region ICloneable Members

		/// <summary>
		/// Rebuilds the box through the constructor; RectangleF holds floats, so the double
		/// coordinates are narrowed on the way. OverlayText is cloned and must not be null here,
		/// while Code and Group are shared as references.
		/// </summary>
		public object Clone()
		{
			RectangleF tempLocation = new RectangleF((float)this.X, (float)this.Y, (float)this.Width, (float)this.Height);
			RBRedaction redaction = new RBRedaction(tempLocation, opacity, color){
				Comment = Comment, AddOverlayText = AddOverlayText, OverlayText = (RBFormattedText)OverlayText.Clone(), IsSpecifyCode = IsSpecifyCode, Code = Code, Group = Group, RedactedText = RedactedText,PageAngleWhenCreated = PageAngleWhenCreated };
			return redaction;
		}

		#endregion ICloneable Members

		public bool IsSpecifyCode { get; set; }

		public NORSATIX.Interfaces.IReasonCode Code { get; set; }

		public NORSATIX.Interfaces.IReasonGroup Group { get; set; }

		public string RedactedText { get; set; }

		private System.Windows.Media.Color color;
		private double opacity = 1.0;
	}
}
