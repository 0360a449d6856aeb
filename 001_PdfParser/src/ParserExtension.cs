/*
 * Extension helpers that convert between Docotic PDF geometry types and System.Drawing types, and
 * summarise a collection of extracted text pieces by its combined bounds, first font, first font
 * size and joined text.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using BitMiracle.Docotic.Pdf;
using NORSATIX.Interfaces.PDF;


namespace PdfParser
{
    internal static class ParserExtension
    {
        public static RectangleF ToRectangleF(this PdfRectangle r)
        {
            // Doubles are narrowed to float, so very large or very precise coordinates lose
            // precision.
            return new RectangleF((float)r.Left, (float)r.Top, (float)r.Width, (float)r.Height);
        }

        public static PdfRectangle ToPdfRectangle(this RectangleF r)
        {
            return new PdfRectangle(r.Left,r.Top,r.Width,r.Height);
        }

        public static PdfRectangle Bounds(this ObservableCollection<PdfTextData> l)
        {
            // Top and left start at the largest double and bottom and right at the smallest, so
            // the first item replaces them all; an empty collection leaves them unchanged.
            Double t = Double.MaxValue;
            Double b = Double.MinValue;
            Double le = Double.MaxValue;
            Double ri = Double.MinValue;


            foreach (PdfTextData s in l)
            {
                t = Math.Min(t, s.Bounds.Top);
                b = Math.Max(b, s.Bounds.Bottom);
                le = Math.Min(le, s.Bounds.Left);
                ri = Math.Max(ri, s.Bounds.Right);
            }
            // Example: items at (0,0,10,5) and (8,2,4,6) as left, top, width, height give left 0,
            // top 0, right 12, bottom 8, so the result is (0,0,12,8).
            return new PdfRectangle(le, t, ri - le, b - t);
        }

        public static PdfFont GetPdfFont(this ObservableCollection<PdfTextData> l)
        {
            // Only the first item is consulted; the result is null when the collection is empty.
            PdfTextData item = l.FirstOrDefault();
            if (item != null)
                return item.Font;
            return null;

        }


        public static Double GetPdfFontSize(this ObservableCollection<PdfTextData> l)
        {
            PdfTextData item = l.FirstOrDefault();
            if (item != null)
                return item.FontSize;
            return 0;
        }

        public static String GetString(this ObservableCollection<PdfTextData> l)
        {
            StringBuilder str = new StringBuilder();
            // Texts are joined in collection order with no separator between pieces.
            foreach (String s in l.Select(x => x.Text))
            {
                str.Append(s);
            }
            return str.ToString();
        }

        public static Matrix ToMatrix(this PdfMatrix m)
        {
            return new Matrix((float)m.M11, (float)m.M12, (float)m.M21, (float)m.M22,
                (float)m.OffsetX, (float)m.OffsetY);
        }
    }
}
