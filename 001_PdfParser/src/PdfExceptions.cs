/*
 * Parameterless exception types separating failures in parsing a PDF file, rendering a file and
 * rendering a page.
 */
using System;

namespace PdfParser
{
    public class ParsePdfFileException : Exception
    {
        public ParsePdfFileException() { }
    }

    public class RenderPdfFileException : Exception
    {
        public RenderPdfFileException() { }
    }

    public class RenderPdfPageException : Exception
    {
        public RenderPdfPageException() { }
    }
}
