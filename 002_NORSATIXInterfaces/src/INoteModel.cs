using NORSATIX.Interfaces.Document;

namespace NORSATIX.Interfaces
{
	/// <summary> Note entity </summary>
    public interface INoteModel : IGlyphModel
	{
		/// <summary> X coordinate of the glyph tip </summary>
		double PointerX { get; set; }

		/// <summary> Y coordinate of the glyph tip </summary>
		double PointerY { get; set; }

		/// <summary> Note text </summary>
		string Text { get; set; }
	}
}
