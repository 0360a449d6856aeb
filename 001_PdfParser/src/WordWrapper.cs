/*
 * Groups a word's text with its overall rectangle and one rectangle per character.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace PdfParser
{
    struct WordWrapper
    {
        public String Text { get; set; }
        public RectangleF Location { get; set; }
        public List<RectangleF> CharsLocations { get; set; }
    }
}
