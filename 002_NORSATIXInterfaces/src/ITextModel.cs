using System.Windows.Media;
using NORSATIX.Interfaces.Document;
using System;

namespace NORSATIX.Interfaces
{
	/// <summary> Content glyph </summary>
    public interface ITextModel : IGlyphModel, ICloneable
	{
		/// <summary> Background color </summary>
		Color BackgroundColor { get; set; }

		/// <summary> Text model </summary>
		RBFormattedText Data { get; set; }
	}
}
