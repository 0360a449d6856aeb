// Stand-in for the Tesseract .NET wrapper, which no registry serves. Only the members that
// PdfParser calls, handed on to Debian's libtesseract5 through its C API.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;

namespace Tesseract
{
    public enum EngineMode
    {
        Default = 3
    }

    /// <summary> Values of Tesseract's TessPageIteratorLevel </summary>
    public enum PageIteratorLevel
    {
        Block,
        Para,
        TextLine,
        Word,
        Symbol
    }

    /// <summary> A box in the image's pixels; X1, Y1 is its top-left corner </summary>
    public struct Rect
    {
        public Rect(int x, int y, int width, int height)
            : this()
        {
            X1 = x;
            Y1 = y;
            Width = width;
            Height = height;
        }

        public int X1 { get; private set; }

        public int Y1 { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }
    }

    public class TesseractEngine : IDisposable
    {
        public TesseractEngine(string datapath, string language, EngineMode engineMode)
        {
            handle = Native.TessBaseAPICreate();
            if (Native.TessBaseAPIInit2(handle, datapath, language, (int)engineMode) != 0)
            {
                Dispose();
                // Init failure throws InvalidOperationException here, while the real wrapper
                // throws its own TesseractException.
                throw new InvalidOperationException("Tesseract found no '" + language + "' data in " + datapath);
            }
        }

        /// <summary> Sets the bitmap as the image to recognise; inputName, when given, names it </summary>
        public Page Process(Bitmap image, string inputName)
        {
            // The real wrapper throws InvalidOperationException when a page from an earlier
            // Process call is still undisposed; this stub does not check, and sets the new image
            // on the same handle.
            if (inputName != null)
            {
                Native.TessBaseAPISetInputName(handle, inputName);
            }

            int width = image.Width;
            int height = image.Height;
            var pixels = new byte[width * height * 4];
            using (var argb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                using (var graphics = Graphics.FromImage(argb))
                {
                    graphics.DrawImage(image, 0, 0, width, height);
                }

                BitmapData data = argb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width * 4, width * 4);
                }
                argb.UnlockBits(data);
            }

            // One grey byte a pixel, transparent pixels taken as white paper.
            var grey = new byte[width * height];
            // Tesseract is given only this grey image here, while the real wrapper hands it the
            // bitmap as a colour Pix.
            for (int i = 0; i < grey.Length; i++)
            {
                int b = pixels[i * 4], g = pixels[i * 4 + 1], r = pixels[i * 4 + 2], a = pixels[i * 4 + 3];
                int luma = (r * 299 + g * 587 + b * 114) / 1000;
                grey[i] = (byte)(255 - a * (255 - luma) / 255);
            }

            Native.TessBaseAPISetImage(handle, grey, width, height, 1, width);
            int dpi = (int)image.HorizontalResolution;
            if (dpi > 0)
            {
                Native.TessBaseAPISetSourceResolution(handle, dpi);
            }
            return new Page(handle);
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                Native.TessBaseAPIDelete(handle);
                handle = IntPtr.Zero;
            }
        }

        private IntPtr handle;
    }

    public class Page : IDisposable
    {
        internal Page(IntPtr api)
        {
            this.api = api;
        }

        /// <summary> Runs Tesseract's layout analysis over the image </summary>
        public void AnalyseLayout()
        {
            // The real Page.AnalyseLayout returns a PageIterator to walk the layout; this one
            // deletes the iterator at once and returns nothing.
            IntPtr iterator = Native.TessBaseAPIAnalyseLayout(api);
            if (iterator != IntPtr.Zero)
            {
                Native.TessPageIteratorDelete(iterator);
            }
        }

        /// <summary> Recognises the image and walks Tesseract's result iterator over it </summary>
        public ResultIterator GetIterator()
        {
            // Recognition runs again on every GetIterator call here, while the real Page
            // recognises once and reuses the result for later calls.
            if (Native.TessBaseAPIRecognize(api, IntPtr.Zero) != 0)
            {
                throw new InvalidOperationException("Tesseract could not recognise the image.");
            }

            return new ResultIterator(Native.TessBaseAPIGetIterator(api));
        }

        public void Dispose()
        {
            Native.TessBaseAPIClear(api);
        }

        private readonly IntPtr api;
    }

    public class ResultIterator : IDisposable
    {
        internal ResultIterator(IntPtr handle)
        {
            this.handle = handle;
            pageIterator = handle == IntPtr.Zero ? IntPtr.Zero : Native.TessResultIteratorGetPageIterator(handle);
        }

        public void Begin()
        {
            if (pageIterator != IntPtr.Zero)
            {
                Native.TessPageIteratorBegin(pageIterator);
            }
        }

        public string GetText(PageIteratorLevel level)
        {
            if (handle == IntPtr.Zero)
            {
                return null;
            }

            IntPtr text = Native.TessResultIteratorGetUTF8Text(handle, (int)level);
            if (text == IntPtr.Zero)
            {
                return null;
            }

            int length = 0;
            while (Marshal.ReadByte(text, length) != 0)
            {
                length++;
            }
            var bytes = new byte[length];
            Marshal.Copy(text, bytes, 0, length);
            Native.TessDeleteText(text);
            return Encoding.UTF8.GetString(bytes);
        }

        public bool TryGetBoundingBox(PageIteratorLevel level, out Rect bounds)
        {
            int left, top, right, bottom;
            if (pageIterator != IntPtr.Zero && Native.TessPageIteratorBoundingBox(pageIterator, (int)level, out left, out top, out right, out bottom) != 0)
            {
                bounds = new Rect(left, top, right - left, bottom - top);
                return true;
            }

            bounds = new Rect();
            return false;
        }

        /// <summary> Moves to the next unit of the level </summary>
        public bool Next(PageIteratorLevel level)
        {
            return pageIterator != IntPtr.Zero && Native.TessPageIteratorNext(pageIterator, (int)level) != 0;
        }

        /// <summary> Moves to the next element only while it stays inside the current level unit </summary>
        public bool Next(PageIteratorLevel level, PageIteratorLevel element)
        {
            if (pageIterator == IntPtr.Zero || Native.TessPageIteratorIsAtFinalElement(pageIterator, (int)level, (int)element) != 0)
            {
                return false;
            }

            return Next(element);
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                Native.TessResultIteratorDelete(handle);
                handle = IntPtr.Zero;
                pageIterator = IntPtr.Zero;
            }
        }

        private IntPtr handle;
        private IntPtr pageIterator;
    }

    internal static class Native
    {
        private const string Library = "libtesseract.so.5";

        [DllImport(Library)]
        public static extern IntPtr TessBaseAPICreate();

        [DllImport(Library)]
        public static extern void TessBaseAPIDelete(IntPtr handle);

        [DllImport(Library)]
        public static extern int TessBaseAPIInit2(IntPtr handle, string datapath, string language, int oem);

        [DllImport(Library)]
        public static extern void TessBaseAPISetInputName(IntPtr handle, string name);

        [DllImport(Library)]
        public static extern void TessBaseAPISetImage(IntPtr handle, byte[] imagedata, int width, int height, int bytesPerPixel, int bytesPerLine);

        [DllImport(Library)]
        public static extern void TessBaseAPISetSourceResolution(IntPtr handle, int ppi);

        [DllImport(Library)]
        public static extern IntPtr TessBaseAPIAnalyseLayout(IntPtr handle);

        [DllImport(Library)]
        public static extern int TessBaseAPIRecognize(IntPtr handle, IntPtr monitor);

        [DllImport(Library)]
        public static extern IntPtr TessBaseAPIGetIterator(IntPtr handle);

        [DllImport(Library)]
        public static extern void TessBaseAPIClear(IntPtr handle);

        [DllImport(Library)]
        public static extern void TessResultIteratorDelete(IntPtr handle);

        [DllImport(Library)]
        public static extern IntPtr TessResultIteratorGetPageIterator(IntPtr handle);

        [DllImport(Library)]
        public static extern IntPtr TessResultIteratorGetUTF8Text(IntPtr handle, int level);

        [DllImport(Library)]
        public static extern void TessDeleteText(IntPtr text);

        [DllImport(Library)]
        public static extern void TessPageIteratorDelete(IntPtr handle);

        [DllImport(Library)]
        public static extern void TessPageIteratorBegin(IntPtr handle);

        [DllImport(Library)]
        public static extern int TessPageIteratorNext(IntPtr handle, int level);

        [DllImport(Library)]
        public static extern int TessPageIteratorIsAtFinalElement(IntPtr handle, int level, int element);

        [DllImport(Library)]
        public static extern int TessPageIteratorBoundingBox(IntPtr handle, int level, out int left, out int top, out int right, out int bottom);
    }
}
