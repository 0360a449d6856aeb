using System.Drawing;

namespace NORSATIX.Interfaces.PDF
{
	/// <summary> Parses selected document and draws it graphcics </summary>
	public interface IPdfPrinter
	{
		/// <summary> Draws one pdf page to the graphics </summary>
		void Draw(Graphics graphics, int pageIndex);

		/// <summary> If for some reason (like no memory) it was need to release document, method could be used </summary>
		void ReleaseDocument();
	}
}
