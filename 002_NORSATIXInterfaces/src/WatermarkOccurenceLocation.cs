using NORSATIX.Interfaces.Document;

namespace NORSATIX.Interfaces
{
    /// <summary> Describes watermark placement at the page seen on device screen </summary>
    public class WatermarkOccurenceLocation
    {
        /// <summary> Watermark X coordinate of center </summary>
        public double CenterX { get; set; }

        /// <summary> Watermark Y coordinate of center </summary>
        public double CenterY { get; set; }

        /// <summary> Watermark scale according to page </summary>
        public double Scale { get; set; }

        /// <summary> Angle in degrees </summary>
        public int CurrentAngle { get; set; }
    }
}
