/*
 * Hands out parsers and printers; GetDefaultParser returns one RBParser shared by every factory
 * instance, while CreateParser builds a new one per call.
 */
using NORSATIX.Interfaces.PDF;

namespace PdfParser
{
    public class PdfParserFactory : IPdfParserFactory
    {
        static IPdfParser defaultParser = new RBParser();

        public IPdfParser CreateParser()
        {
            return new RBParser();
        }

        public IPdfParser GetDefaultParser()
        {
            return defaultParser;
        }

        public IPdfPrinter CreatePrinter(string path)
        {
            return new RBPrinter(path);
        }
    }
}
