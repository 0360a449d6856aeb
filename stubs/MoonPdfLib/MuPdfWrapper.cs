// Stand-in for MoonPdfLib's MuPdf wrapper, which no registry serves. Only the members that
// PdfParser calls; each page is rendered by Debian's mupdf-tools (`mutool draw`).
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace MoonPdfLib.MuPdf
{
    /// <summary> A PDF file on disk </summary>
    public class FileSource
    {
        public FileSource(string filename)
        {
            Filename = filename;
        }

        public string Filename { get; private set; }
    }

    public static class MuPdfWrapper
    {
        /// <summary>
        /// Renders page pageNumber (counted from 1) at 72 x zoomFactor dpi. The bitmap holds no
        /// file open; a page that does not exist throws.
        /// </summary>
        public static Bitmap ExtractPage(FileSource source, int pageNumber, float zoomFactor)
        {
            // mutool draws its last page for a number past the end, and names the file after the
            // page it drew: a file with another number means the page does not exist.
            string prefix = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string output = prefix + pageNumber + ".png";
            try
            {
                string dpi = (72 * zoomFactor).ToString(CultureInfo.InvariantCulture);
                var info = new ProcessStartInfo("mutool")
                {
                    Arguments = string.Format("draw -q -r {0} -o \"{1}%d.png\" \"{2}\" {3}", dpi, prefix, source.Filename, pageNumber),
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                string errors;
                using (var process = Process.Start(info))
                {
                    errors = process.StandardError.ReadToEnd();
                    process.WaitForExit();
                }

                if (pageNumber < 1 || !File.Exists(output))
                {
                    throw new ArgumentOutOfRangeException("pageNumber", pageNumber, "No such page in " + source.Filename + ". " + errors);
                }

                using (var image = Image.FromFile(output))
                {
                    return new Bitmap(image);
                }
            }
            finally
            {
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(prefix), Path.GetFileName(prefix) + "*.png"))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
