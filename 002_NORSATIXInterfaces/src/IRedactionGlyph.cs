using NORSATIX.Interfaces.Document;
using System;
using System.Windows.Media;
namespace NORSATIX.Interfaces
{
	/// <summary>
	/// Selects whether overlay text comes from custom text or a reason code.
	/// </summary>
	public enum OverlayTextType { CustomText, ReasonCode }

    /// <summary> Redaction model </summary>
    public interface IRedactionGlyph : IGlyphModel, ICloneable
	{
		/// <summary> Region fill opacity </summary>
		double Opacity { get; set; }

		/// <summary> Region seal color </summary>
		Color Color { get; set; }

		/// <summary> Note to the redaction </summary>
		string Comment { get; set; }
        
		/// <summary> Overlay text enabled? </summary>
		bool AddOverlayText { get; set; }

		/// <summary> Overlay text settings </summary>
		RBFormattedText OverlayText { get; set; }

		/// <summary> Text glyph reference </summary>
		string Text { get; set; }

		/// <summary>
		/// Source of the overlay text when AddOverlayText is true.
		/// </summary>
		OverlayTextType OverlayTextType { get; set; }

		/// <summary> Use pulic code or custom text </summary>
		bool IsSpecifyCode { get; set; }

		/// <summary> Public code specified </summary>
		IReasonCode Code { get; set; }

		/// <summary> Public codes group </summary>
		IReasonGroup Group { get; set; }

		/// <summary>
		/// Text covered by this redaction box.
		/// </summary>
		string RedactedText { get; set; }
	}
}
