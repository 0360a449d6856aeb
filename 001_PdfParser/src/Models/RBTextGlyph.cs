/*
 * A run of extracted text that keeps one x offset, one width and one availability flag per
 * character, while sharing the glyph's Y and Height. SetCharsLocation must supply one rectangle
 * per character before GetCharLocation or Append read those arrays. Append joins another run after
 * an extra gap character.
 */
namespace PdfParser.Models
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Text;

	public class RBTextGlyph : RBGlyphBase, NORSATIX.Interfaces.Document.ITextGlyphModel
	{
		public RBTextGlyph()
			: base(0, 0, 0, 0)
		{}

		public string Text
		{
			get
			{
				return text;
			}

			set
			{
				text = value;
				// A null value throws on text.Length. The position arrays are not resized here, so
				// they only match the new text after SetCharsLocation is called.
				charAvailableMask = Enumerable.Repeat(true, text.Length).ToArray();
			}
		}

		/// <summary>
		/// A character whose flag is false comes back as '\0', so the result always has the same
		/// length as Text.
		/// </summary>
		public string RedactedText
		{
			get
			{
				var builder = new StringBuilder();
				for (int i = 0; i < text.Length; ++i)
				{
					builder.Append(charAvailableMask[i] ? text[i] : '\0');
				}

				return builder.ToString();
			}
		}

		public double FontSize
		{
			get
			{
				return fontSize;
			}

			set
			{
				fontSize = value;
			}
		}

		public string FontFamily
		{
			get
			{
				return fontFamily;
			}

			set
			{
				fontFamily = value;
			}
		}

		public void SetCharsLocation(ICollection<RectangleF> locations)
		{
			// Height only grows: it ends as the larger of its old value and the tallest rectangle
			// given.
			var count = locations.Count;
			charsX = new float[count];
			charsWidth = new float[count];

			for (int i = 0; i < count; ++i)
			{
				charsX[i] = locations.ElementAt(i).X;
				charsWidth[i] = locations.ElementAt(i).Width;
				Height = Math.Max(Height, locations.ElementAt(i).Height);
			}
		}

		public RectangleF GetCharLocation(int index)
		{
			// Valid indexes run from 0 to Text.Length-1. The box combines the character's own x
			// and width with the glyph's shared Y and Height.
			if (index < 0 || index > Text.Length - 1)
			{
				throw new IndexOutOfRangeException();
			}

			var location = new RectangleF(charsX[index], (float)Y, charsWidth[index], (float)Height);

			return location;
		}

		bool[] NORSATIX.Interfaces.Document.ITextGlyphModel.IsCharAvailable
		{
			get
			{
				return charAvailableMask;
			}
		}

		/// <summary>
		/// Adds a space slot between the two runs. Example: "ab" at x 0 and 5, each 5 wide, joined
		/// with "c" at x 14, width 6. The gap slot sits at index 2 at x 10 with width 14-10=4, and
		/// "c" moves to index 3. Text becomes "ab c" and Width becomes 14-0+6=20.
		/// </summary>
		public void Append(RBTextGlyph glyph)
		{
			if (glyph.Text.Length == 0)
			{
				return;
			}

			// A glyph with no text yet has no last character to span a space from, so it takes the
			// other glyph's characters and box as they are.
			if (text.Length == 0)
			{
				text = glyph.text;
				charsX = (float[])glyph.charsX.Clone();
				charsWidth = (float[])glyph.charsWidth.Clone();
				charAvailableMask = (bool[])glyph.charAvailableMask.Clone();
				X = glyph.X;
				Y = glyph.Y;
				Width = glyph.Width;
				Height = glyph.Height;
				return;
			}

			Y = Math.Min(Y, glyph.Y);
			Height = Math.Max(Height, glyph.Height);

			var newSize = text.Length + glyph.Text.Length + 1;
			Array.Resize(ref charsX, newSize);
			Array.Resize(ref charsWidth, newSize);
			Array.Resize(ref charAvailableMask, newSize);

			for (int i = 0; i < glyph.Text.Length; ++i)
			{
				charsX[text.Length + 1 + i] = glyph.charsX[i];
				charsWidth[text.Length + 1 + i] = glyph.charsWidth[i];
				charAvailableMask[text.Length + 1 + i] = glyph.charAvailableMask[i];
			}

			charsX[text.Length] = charsX[text.Length - 1] + charsWidth[text.Length - 1];
			charsWidth[text.Length] = glyph.charsX[0] - charsX[text.Length];
			charAvailableMask[text.Length] = true;

			text += " " + glyph.text;
			Width = charsX[newSize - 1] - X + charsWidth[newSize - 1];
		}

		private double fontSize;
		private string fontFamily;
		private string text = string.Empty;
		private float[] charsX;
		private float[] charsWidth;
		private bool[] charAvailableMask;
	}
}
