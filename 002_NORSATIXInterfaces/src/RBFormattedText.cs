/*
 * Holds overlay text with its font, style, color and alignment, as used by the redaction, stamp
 * and text glyph models, and copies all nine settings through Clone.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace NORSATIX.Interfaces
{
    public class RBFormattedText : ICloneable
    {
        #region Constants

        public const double DefaultFontSize = 12;
        public const double MaxFontSize = 10000;
        public const double MinFontSize = 1;
        public const double Epsilon = 0.1;

        #endregion Constants

        #region Properties

        public String Text { get; set; }

        public bool IsBold { get; set; }

        public bool IsItalic { get; set; }

        public bool IsUnderlined { get; set; }

        public bool IsCrossed { get; set; }

        public Color FontColor { get; set; }

        public double FontSize { get; set; }

        public FontFamily FontFamily { get; set; }

        public TextAlignment TextAlignment { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Starts as empty white 12-point text; the font is the first system family whose name
        /// contains "Tah", and First throws InvalidOperationException when no installed family
        /// matches.
        /// </summary>
        public RBFormattedText()
        {
            Text = string.Empty;
            FontSize = DefaultFontSize;
            FontColor = Colors.White;
            FontFamily = Fonts.SystemFontFamilies.First(e => e.ToString().Contains("Tah"));
        }

        #endregion Constructor

        #region Utility

        /// <summary>
        /// Copies each property in turn: the FontFamily reference is shared, not duplicated, and
        /// the copy runs the constructor's font lookup before that value is overwritten.
        /// </summary>
        public object Clone()
        {
            return new RBFormattedText
            {
                Text = this.Text,
                IsBold = this.IsBold,
                IsItalic = this.IsItalic,
                IsUnderlined = this.IsUnderlined,
                IsCrossed = this.IsCrossed,
                FontColor = this.FontColor,
                FontSize = this.FontSize,
                FontFamily = this.FontFamily,
                TextAlignment = this.TextAlignment
            };
        }

        #endregion Utility
    }
}
