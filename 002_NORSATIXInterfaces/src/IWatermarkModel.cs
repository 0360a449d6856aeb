using System.Collections.Generic;
using NORSATIX.Interfaces.Document;

namespace NORSATIX.Interfaces
{
	/// <summary>
	/// Where a watermark is placed; Top and Bottom apply to one page only, the others to every
	/// page.
	/// </summary>
	public enum WatermarkPosition
	{
		/// <summary> Top only on the first page </summary>
		Top = 0,

		/// <summary> Middle on each page </summary>
		Middle = 1,

		/// <summary> Bottom only on the last page </summary>
		Bottom = 2,

		/// <summary> Down on each page </summary>
		Down = 3,

		/// <summary> Up on each page </summary>
		Up = 4
	};

	/// <summary> Redact watermark model </summary>
    public interface IWatermarkModel : IStampGlyph
	{
		/// <summary> Position of the stamp on each page </summary>
		WatermarkPosition Position { get; set; }

		/// <summary> Stamp angle </summary>
		double Angle { get; set; }

		/// <summary> Mask which pages should be drawn </summary>
		bool[] PagesMask { get; set; }

		/// <summary> Should watermark be auto-scaled to a page </summary>
		bool IsAutoscale { get; set; }

		/// <summary> Scale of the watermark in % </summary>
		double Scale { get; set; }

        /// <summary> Should watermark be drawn under the content? </summary>
        bool DrawOnBackground { get; set; }

        /// <summary>
        /// Per-page on-screen placement, keyed by page model instance and passed to DrawWatermark.
        /// </summary>
        Dictionary<IPageModel, WatermarkOccurenceLocation> OccurencesLocations { get; }
	}
}
