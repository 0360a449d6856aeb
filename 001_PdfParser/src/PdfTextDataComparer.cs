/*
 * Orders extracted text pieces by their left edge alone, so pieces starting at the same x compare
 * equal.
 */
using System;
using System.Collections.Generic;
using BitMiracle.Docotic.Pdf;

namespace PdfParser
{
    class PdfTextDataComparer : IComparer<PdfTextData>
    {
        public int Compare(PdfTextData x, PdfTextData y)
        {
            var yBounds = y.Bounds;
            var xBounds = x.Bounds;
            return xBounds.Left.CompareTo(yBounds.Left);
        }
    }
}
