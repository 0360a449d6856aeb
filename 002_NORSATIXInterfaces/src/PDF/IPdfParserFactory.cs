/*
 * Supplies PDF parsers, new or default, and printers for a path.
 */
namespace NORSATIX.Interfaces.PDF
{
    public interface IPdfParserFactory
    {
        IPdfParser CreateParser();

        IPdfParser GetDefaultParser();

        IPdfPrinter CreatePrinter(string path);
    }
}
