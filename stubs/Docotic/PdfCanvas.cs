// Stand-in for BitMiracle.Docotic.Pdf's canvas and XObjects: only the members PdfParser calls.
// A page's canvas draws on the page through PDFsharp's XGraphics, top-left origin, Y down; an
// XObject's canvas records its drawing, which DrawXObject replays on the page.
using System;
using System.Collections.Generic;
using System.Drawing;
using PdfSharp.Drawing;

namespace BitMiracle.Docotic.Pdf
{
    public class PdfCanvas
    {
        internal PdfCanvas(PdfPage page)
            : this()
        {
            this.page = page;
        }

        internal PdfCanvas(PdfXObject xObject)
            : this()
        {
            this.xObject = xObject;
        }

        private PdfCanvas()
        {
            Brush = new PdfBrush();
            Pen = new PdfPen();
            FontSize = 12;
        }

        public PdfBrush Brush { get; private set; }

        public PdfPen Pen { get; private set; }

        public PdfFont Font { get; set; }

        public double FontSize { get; set; }

        public void DrawRectangle(RectangleF rect, PdfDrawMode mode)
        {
            if (mode == PdfDrawMode.Fill)
            {
                XBrush brush = Brush.ToXBrush();
                Paint(g => g.DrawRectangle(brush, rect.X, rect.Y, rect.Width, rect.Height));
            }
            else
            {
                XPen pen = Pen.ToXPen();
                Paint(g => g.DrawRectangle(pen, rect.X, rect.Y, rect.Width, rect.Height));
            }
        }

        /// <summary>
        /// Draws the text with its top-left corner at the point: its baseline lies the font's
        /// ascent below, so text read off a page and drawn back in its font stands where it was read.
        /// </summary>
        public void DrawString(PdfPoint point, string text)
        {
            XFont font = CurrentFont();
            XBrush brush = Brush.ToXBrush();
            double? ascent = Font == null ? null : Font.Ascent;
            double y = point.Y + (ascent ?? 0) * FontSize;
            Paint(g => g.DrawString(text, font, brush, point.X, y, ascent.HasValue ? XStringFormats.BaseLineLeft : XStringFormats.TopLeft));
        }

        /// <summary>
        /// Wraps the words inside rect and draws the lines that fit. Returns the number of
        /// characters drawn: 0 when not even the first line fits.
        /// </summary>
        public int DrawText(string text, RectangleF rect, PdfTextAlign align, PdfVerticalAlign verticalAlign)
        {
            XFont font = CurrentFont();
            XBrush brush = Brush.ToXBrush();
            double lineHeight = font.GetHeight();
            var lines = new List<string>();
            var widths = new List<double>();
            int position = 0;
            using (var measure = XGraphics.CreateMeasureContext(new XSize(rect.Width, rect.Height), XGraphicsUnit.Point, XPageDirection.Downwards))
            {
                while (position < text.Length && (lines.Count + 1) * lineHeight <= rect.Height)
                {
                    int end = text.IndexOf('\n', position);
                    if (end < 0)
                    {
                        end = text.Length;
                    }

                    // The longest run of whole words from position that fits the width.
                    int consumed = -1;
                    double width = 0;
                    for (int i = position; i <= end; i++)
                    {
                        if (i < end && text[i] != ' ')
                        {
                            continue;
                        }

                        double trial = measure.MeasureString(text.Substring(position, i - position), font).Width;
                        if (trial > rect.Width)
                        {
                            break;
                        }

                        consumed = i;
                        width = trial;
                    }

                    if (consumed < 0)
                    {
                        break;
                    }

                    lines.Add(text.Substring(position, consumed - position));
                    widths.Add(width);
                    position = consumed < text.Length ? consumed + 1 : consumed;
                }
            }

            Paint(g =>
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    double x = align == PdfTextAlign.Left ? rect.X
                        : align == PdfTextAlign.Right ? rect.Right - widths[i]
                        : rect.X + (rect.Width - widths[i]) / 2;
                    g.DrawString(lines[i], font, brush, x, rect.Y + i * lineHeight, XStringFormats.TopLeft);
                }
            });
            return position;
        }

        /// <summary> Draws the image at its own size, one pixel to one point </summary>
        public void DrawImage(PdfImage image, PdfPoint point)
        {
            DrawImage(image, point.X, point.Y);
        }

        public void DrawImage(PdfImage image, double x, double y)
        {
            DrawImage(image, x, y, image.XImage.PixelWidth, image.XImage.PixelHeight, 0);
        }

        public void DrawImage(PdfImage image, PdfPoint point, PdfSize size, double angle)
        {
            DrawImage(image, point.X, point.Y, size.Width, size.Height, angle);
        }

        /// <summary>
        /// Draws the image with its top-left at x, y, turned counterclockwise about that point, with
        /// the brush's opacity
        /// </summary>
        public void DrawImage(PdfImage image, double x, double y, double width, double height, double angle)
        {
            XImage xImage = Brush.Opacity < 100 ? image.Faded(Math.Max(0, Brush.Opacity)) : image.XImage;
            Paint(g =>
            {
                var state = g.Save();
                g.TranslateTransform(x, y);
                g.RotateTransform(-angle);
                g.DrawImage(xImage, 0, 0, width, height);
                g.Restore(state);
            });
        }

        /// <summary>
        /// Places the XObject with its top-left at x, y, turned counterclockwise by angle degrees
        /// about that point. An XObject whose size was never set clips nothing.
        /// </summary>
        public void DrawXObject(PdfXObject xObject, double x, double y, double angle)
        {
            var operations = xObject.Operations.ToArray();
            double width = xObject.Width;
            double height = xObject.Height;
            Paint(g =>
            {
                var state = g.Save();
                g.TranslateTransform(x, y);
                g.RotateTransform(-angle);
                if (width > 0 && height > 0)
                {
                    g.IntersectClip(new XRect(0, 0, width, height));
                }

                foreach (var operation in operations)
                {
                    operation(g);
                }

                g.Restore(state);
            }, xObject.DrawOnBackground);
        }

        public void DrawXObject(PdfXObject xObject, PointF point)
        {
            DrawXObject(xObject, point.X, point.Y, 0);
        }

        private XFont CurrentFont()
        {
            return (Font ?? new PdfFont("Helvetica", false, false, false, false)).ToXFont(FontSize);
        }

        /// <summary> Draws on the page now, under its content when asked; an XObject records it </summary>
        private void Paint(Action<XGraphics> operation, bool background = false)
        {
            if (xObject != null)
            {
                xObject.Operations.Add(operation);
                return;
            }

            var options = background ? XGraphicsPdfPageOptions.Prepend : XGraphicsPdfPageOptions.Append;
            using (var graphics = XGraphics.FromPdfPage(page.Inner, options))
            {
                // XGraphics takes the media box to start at 0, 0; this moves it to the real origin.
                var media = page.Inner.MediaBox;
                graphics.TranslateTransform(media.X1, -media.Y1);
                operation(graphics);
            }

            page.Owner.Changed();
        }

        private readonly PdfPage page;
        private readonly PdfXObject xObject;
    }

    public class PdfBrush
    {
        internal PdfBrush()
        {
            Color = new PdfRgbColor(0, 0, 0);
            Opacity = 100;
        }

        public PdfRgbColor Color { get; set; }

        /// <summary> 0 (clear) to 100 (opaque) </summary>
        public int Opacity { get; set; }

        internal XBrush ToXBrush()
        {
            int alpha = Math.Max(0, Math.Min(100, Opacity)) * 255 / 100;
            return new XSolidBrush(XColor.FromArgb(alpha, Color.Red, Color.Green, Color.Blue));
        }
    }

    public class PdfPen
    {
        internal PdfPen()
        {
            Color = new PdfRgbColor(0, 0, 0);
            Width = 1;
        }

        public PdfRgbColor Color { get; set; }

        public double Width { get; set; }

        internal XPen ToXPen()
        {
            return new XPen(XColor.FromArgb(Color.Red, Color.Green, Color.Blue), Width);
        }
    }

    public class PdfXObject
    {
        internal PdfXObject()
        {
            Operations = new List<Action<XGraphics>>();
            Canvas = new PdfCanvas(this);
        }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary> Drawn under the page's existing content </summary>
        public bool DrawOnBackground { get; set; }

        public PdfCanvas Canvas { get; private set; }

        internal List<Action<XGraphics>> Operations { get; private set; }
    }
}
