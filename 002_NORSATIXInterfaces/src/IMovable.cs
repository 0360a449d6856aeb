using System.Drawing;

namespace NORSATIX.Interfaces
{
    /// <summary> Model of object wich could be moved </summary>
    public interface IMovable
    {
        /// <summary> Coordinates of origin (case 1) or some other point (case 2) </summary>
        PointF CurrentPosition { get; }

        /// <summary> Method to call when mouse moves (with mousepressed) </summary>
        /// <param name="startPoint"> (A) Start point of mouse move </param>
        /// <param name="finishPoint"> (B) Original mouse position </param>
        /// <param name="pageWidth"> Right bound </param>
        /// <param name="pageHeight"> Top bound </param>
        void Move(PointF startPoint, PointF finishPoint, double pageWidth, double pageHeight);
    }
}
