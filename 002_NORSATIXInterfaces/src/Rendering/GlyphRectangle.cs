namespace NORSATIX.Interfaces.Rendering
{
    /// <summary> Pairs a glyph with the rectangle it covers </summary>
    public class GlyphRectangle<TGlyph, TRect>
    {
        public GlyphRectangle(TGlyph glyph, TRect rect)
        {
            Glyph = glyph;
            Rect = rect;
        }

        /// <summary> The glyph </summary>
        public TGlyph Glyph { get; private set; }

        /// <summary> The rectangle the glyph covers </summary>
        public TRect Rect { get; private set; }
    }
}
