using NORSATIX.Interfaces;

namespace NORSATIX.Interfaces.Document
{
    /// <summary> Some PDF Sharp Glyph object model. This model should be extended </summary>
    public interface IGlyphModel
    {
        /// <summary> Struct height </summary>
        double Height { get; set; }

        /// <summary>Struct width</summary>
        double Width { get; set; }

        /// <summary>Struct coordinate x</summary>
        double X { get; set; }

        /// <summary>Struct coordinate y</summary>
        double Y { get; set; }

        /// <summary> Page angle when element was created (to export correctly) </summary>
        int PageAngleWhenCreated { get; set; }
    }
}
