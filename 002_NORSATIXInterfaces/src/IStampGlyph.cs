using System.Windows.Media.Imaging;
using NORSATIX.Interfaces.Document;

namespace NORSATIX.Interfaces
{
	/// <summary> Stamp model </summary>
    public interface IStampGlyph : IGlyphModel
	{
		/// <summary> Use text or image </summary>
		bool UseText { get; set; }

		/// <summary> Image opacity </summary>
		double Opacity { get; set; }

		/// <summary> Border thickness </summary>
		double BorderThickness { get; set; }

		/// <summary> Image content </summary>
		BitmapSource Image { get; set; }

		/// <summary> Text formatting model </summary>
		RBFormattedText Text { get; set; }
    }
}
