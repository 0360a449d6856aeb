using System.Drawing;

namespace NORSATIX.Interfaces
{
    /// <summary> Model of object wich could be resized </summary>
    public interface IResizable
    {
        /// <summary> Is currently resized </summary>
        bool IsCurrent { get; set; }

        /// <summary> Method to call when mouse moves (with mousepressed) </summary>
        /// <param name="startPoint"> (A) Start point of mouse move </param>
        /// <param name="finishPoint"> (B) Original mouse position </param>
        void Resize(PointF startPoint, PointF finishPoint, ResizeType type, double pageWidth, double pageHeight);
    }

    /// <summary> X/Y direction resize deny and resize options </summary>
    public enum ResizeType
    {
        /// <summary>
        /// Only width may change.
        /// </summary>
        ResizeX,
        /// <summary>
        /// Only height may change.
        /// </summary>
        ResizeY,
        /// <summary>
        /// Width and height may both change.
        /// </summary>
        ResizeBoth,
        /// <summary>
        /// Size is fixed.
        /// </summary>
        NoResize
    }
}
