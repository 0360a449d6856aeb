// Stand-in for BitMiracle.Docotic.Pdf's enums and geometry types: only the members PdfParser calls.
// Coordinates are PDF points with the origin at the page's top-left and Y growing down.
using System.Collections;
using System.Collections.Generic;

namespace BitMiracle.Docotic.Pdf
{
    public enum PdfRotation { Rotate0, Rotate90, Rotate180, Rotate270 }

    public enum PdfPaperOrientation { Portrait, Landscape }

    public enum PdfDrawMode { Fill, Stroke }

    public enum PdfTextAlign { Left, Right, Center }

    public enum PdfVerticalAlign { Top }

    public enum PdfPageMode { UseOutlines }

    public enum PdfPageObjectType { Text }

    public enum PdfExtractedImageFormat { Png }

    public class PdfCollection<T> : IEnumerable<T>
    {
        internal PdfCollection(IList<T> items)
        {
            this.items = items;
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly IList<T> items;
    }

    public struct PdfPoint
    {
        public PdfPoint(double x, double y)
            : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct PdfSize
    {
        public PdfSize(double width, double height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class PdfRectangle
    {
        public PdfRectangle(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        public double Left { get; private set; }

        public double Top { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }

        public double Right
        {
            get { return Left + Width; }
        }

        public double Bottom
        {
            get { return Top + Height; }
        }

        public PdfPoint Location
        {
            get { return new PdfPoint(Left, Top); }
        }

        public PdfSize Size
        {
            get { return new PdfSize(Width, Height); }
        }
    }

    /// <summary> A page box; X and Y are its offset from the media box's top-left corner </summary>
    public class PdfBox
    {
        internal PdfBox(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; private set; }

        public double Y { get; private set; }

        public double Width { get; private set; }

        public double Height { get; private set; }
    }

    public class PdfMatrix
    {
        internal PdfMatrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        {
            M11 = m11;
            M12 = m12;
            M21 = m21;
            M22 = m22;
            OffsetX = offsetX;
            OffsetY = offsetY;
        }

        public double M11 { get; private set; }

        public double M12 { get; private set; }

        public double M21 { get; private set; }

        public double M22 { get; private set; }

        public double OffsetX { get; private set; }

        public double OffsetY { get; private set; }
    }

    public class PdfRgbColor
    {
        public PdfRgbColor(int red, int green, int blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        internal int Red { get; private set; }

        internal int Green { get; private set; }

        internal int Blue { get; private set; }
    }
}
