/*
 * Holds one opened PDF file from construction until ReleaseDocument and draws a requested page
 * onto a Graphics surface.
 */
using BitMiracle.Docotic.Pdf;
using NORSATIX.Interfaces.PDF;

namespace PdfParser
{
    public class RBPrinter : IPdfPrinter
    {
        PdfDocument document = null;
        public RBPrinter(string path)
        {
            document = new PdfDocument(path);
        }

        public void Draw(System.Drawing.Graphics graphics, int pageIndex)
        {
            document.Pages[pageIndex].Draw(graphics);
        }

        public void ReleaseDocument()
        {
            // The null check makes a second release do nothing.
            if (document != null)
            {
                document.Dispose();
                document = null;
            }
        }
    }
}
