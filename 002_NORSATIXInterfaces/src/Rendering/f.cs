namespace NORSATIX.Interfaces.Rendering
{
    /// <summary> Pairs a glyph with the rectangle it covers </summary>
    public class f<TGlyph, TRect>
    {
        public f(TGlyph glyph, TRect rect)
        {
            Glyhp = glyph;
            Rect = rect;
        }

        /// <summary> The glyph, spelled as its callers spell it </summary>
        public TGlyph Glyhp { get; private set; }

        /// <summary> The rectangle the glyph covers </summary>
        public TRect Rect { get; private set; }
    }
}
