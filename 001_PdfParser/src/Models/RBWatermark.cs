/*
 * A stamp used as a watermark that adds position, angle, scaling, a per-page mask and per-page
 * occurrence locations. It starts at position Middle with angle 0, autoscaled at 1.0 and drawn on
 * the background, with a null mask and an empty location map.
 */
namespace PdfParser.Models
{
	using System.Collections.Generic;
	using NORSATIX.Interfaces;
	using NORSATIX.Interfaces.Document;

	public class RBWatermark : RBStamp, NORSATIX.Interfaces.IWatermarkModel
	{
		public RBWatermark()
			: base()
		{
			Position = WatermarkPosition.Middle;
			Angle = 0;
			IsAutoscale = true;
			Scale = 1.0;
			PagesMask = null;
			DrawOnBackground = true;
			OccurencesLocations = new Dictionary<IPageModel, WatermarkOccurenceLocation>();
		}

		public WatermarkPosition Position
		{ get; set; }

		public double Angle
		{ get; set; }

		public bool IsAutoscale
		{ get; set; }

		public double Scale
		{ get; set; }

		public bool[] PagesMask
		{ get; set; }

		public bool DrawOnBackground
		{ get; set; }

		public Dictionary<IPageModel, WatermarkOccurenceLocation> OccurencesLocations
		{ get; private set; }
	}
}
