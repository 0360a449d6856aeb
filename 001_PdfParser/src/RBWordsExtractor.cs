/*
 * Turns one page's words into text glyphs on a page model, taken either from the PDF's embedded
 * text or from Tesseract OCR of a rendered bitmap. SetTextPdf reads word and character boxes
 * straight from the page, shifts them to the art box origin and passes them to doSetText in the
 * order GetWords returns them. SetTextOCR walks Tesseract's block, line, word and symbol levels
 * into per-block queues of lines. ProcessOCRResult flattens those queues, sorts the lines by top
 * edge and groups vertically overlapping ones into rows, sending each row to doSetText. doSetText
 * adds each glyph to the page's OCR or PDF collection or appends it to the previous one; no state
 * outlives a call.
 */
namespace PdfParser
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing;
    using BitMiracle.Docotic.Pdf;
    using NORSATIX.Interfaces.Document;
    using Models;
    using Tesseract;

    internal static class RBWordsExtractor
    {
        public static void SetTextPdf(PdfPage pdfPage, IPageModel rbPage)
        {
            List<WordWrapper> words = new List<WordWrapper>();
            foreach (PdfTextData word in pdfPage.GetWords())
            {
                // Words whose transformation matrix has a nonzero M12 entry, as rotated or skewed
                // text can have, are skipped entirely.
                if (word.TransformationMatrix.M12 == 0)
                {
                    WordWrapper wordw = new WordWrapper {
                        Text = word.Text
                    };
                    var wordBounds = word.Bounds.ToRectangleF();
                    var pdfPageArtBox = pdfPage.ArtBox;
                    // Both the word box and every character box below subtract the same art box
                    // offset, so character boxes stay inside their word's box.
                    wordw.Location = new RectangleF(
                        (float)(wordBounds.X - pdfPageArtBox.X),
                        (float)(wordBounds.Y - pdfPageArtBox.Y),
                        wordBounds.Width,
                        wordBounds.Height);

                    wordw.CharsLocations = word.GetCharacters().Select(delegate(PdfTextData ch) {
                        RectangleF rect = ch.Bounds.ToRectangleF();
                        rect.X -= (float)pdfPageArtBox.X;
                        rect.Y -= (float)pdfPageArtBox.Y;
                        return rect;
                    }).ToList<RectangleF>();
                    words.Add(wordw);
                }
            }
            doSetText(words, rbPage, TextLayerType.PdfEmbedded);
        }

        public static void SetTextOCR(Bitmap image, float zoomFactor, IPageModel rbPage)
        {
            List<WordWrapper> wordWrappers = new List<WordWrapper>();
            Queue<List<WordWrapper>> queueByLines = new Queue<List<WordWrapper>>();
            List<Queue<List<WordWrapper>>> blocks = new List<Queue<List<WordWrapper>>>();
            // A new engine is built on every call from the tessdata folder relative to the working
            // directory, using the English model.
            using (TesseractEngine tessEngine = new TesseractEngine("./tessdata", "eng", EngineMode.Default))
            {
                using (Page page = tessEngine.Process(image, null))
                {
                    page.AnalyseLayout();
                    using (ResultIterator iter = page.GetIterator())
                    {
                        iter.Begin();
                        while (true)
                        {
                            WordWrapper wordw = new WordWrapper
                            {
                                Text = iter.GetText(PageIteratorLevel.Word)
                            };

                            // Whitespace-only words read no symbol boxes, but the iterator still
                            // moves on to the next word below.
                            if (!string.IsNullOrWhiteSpace(wordw.Text))
                            {
                                Rect bound;
                                iter.TryGetBoundingBox(PageIteratorLevel.Word, out bound);
                                var charsLocs = new List<RectangleF>();
                                // Next(Word, Symbol) steps through the symbols of the current word
                                // and returns false at the word's end, so the iterator stays on
                                // its last symbol for the word-level step below.
                                do
                                {
                                    iter.TryGetBoundingBox(PageIteratorLevel.Symbol, out bound);
                                    charsLocs.Add(toRectangleF(bound, zoomFactor));
                                } while (iter.Next(PageIteratorLevel.Word, PageIteratorLevel.Symbol));
                                wordw.Location = coverRectangle(charsLocs);
                                wordw.CharsLocations = charsLocs;
                                wordWrappers.Add(wordw);
                            }
                            // Each Next call moves at its first level while still inside the
                            // second: the next word in the line, then the next line in the block,
                            // then the next block. A false result means the enclosing unit has
                            // ended, so the collected line or block is saved first.
                            if (iter.Next(PageIteratorLevel.TextLine, PageIteratorLevel.Word))
                            {
                                continue;
                            }
                            // Empty lines are never queued, so every line handed on holds at least
                            // one word and coverRectangle can take it.
                            if (wordWrappers.Count > 0)
                            {
                                queueByLines.Enqueue(wordWrappers);
                            }
                            wordWrappers = new List<WordWrapper>();
                            if (iter.Next(PageIteratorLevel.Block, PageIteratorLevel.TextLine))
                            {
                                continue;
                            }
                            blocks.Add(queueByLines);
                            queueByLines = new Queue<List<WordWrapper>>();
                            if (!iter.Next(PageIteratorLevel.Block))
                            {
                                break;
                            }
                        }
                    }
                }
            }
            ProcessOCRResult(blocks, rbPage);
        }

        private static void ProcessOCRResult(List<Queue<List<WordWrapper>>> blocks, IPageModel rbPage)
        {
            List<List<WordWrapper>> mergedParagraphs = new List<List<WordWrapper>>();
            List<List<WordWrapper>> allLines = new List<List<WordWrapper>>();
            bool hasChanges = true;
            while (hasChanges)
            {
                // Dequeue empties every block's queue, so the blocks passed in are consumed and
                // the flat list holds each line once.
                allLines.Clear();
                foreach (Queue<List<WordWrapper>> linesByBlock in blocks)
                {
                    while (linesByBlock.Count > 0)
                    {
                        allLines.Add(linesByBlock.Dequeue());
                    }
                }
                hasChanges = false;
                var comparer = new LinesComparerY();
                allLines.Sort(comparer);

                List<WordWrapper> currentMergedLine = new List<WordWrapper>();
                // The extra pass with i equal to Count flushes the last group. The first line
                // always joins, because isMerge accepts any line into an empty group.
                for (int i = 0; i <= allLines.Count; i++)
                {
                    bool mergeRes = false;
                    if (i < allLines.Count)
                    {
                        mergeRes = isMerge(currentMergedLine, allLines[i]);
                        if (mergeRes)
                        {
                            currentMergedLine.AddRange(allLines[i]);
                        }
                    }
                    if ((!mergeRes && (currentMergedLine.Count > 0)))
                    {
                        // A finished group is sorted left to right by word X before it is stored,
                        // so words from different Tesseract blocks that share a row interleave
                        // correctly.
                        currentMergedLine.Sort(new LinesComparerX());
                        mergedParagraphs.Add(currentMergedLine);
                        if (i < allLines.Count)
                        {
                            currentMergedLine = new List<WordWrapper>(allLines[i]);
                        }
                    }
                }
            }

            mergedParagraphs.Sort(new LinesComparerY());
            foreach (List<WordWrapper> par in mergedParagraphs)
            {
                doSetText(par, rbPage, TextLayerType.OCR);
            }
        }

        private static bool isMerge(List<WordWrapper> currentMergedLine, List<WordWrapper> line)
        {
            double overlapping = 0.45;
            if (currentMergedLine.Count == 0)
            {
                return true;
            }
            RectangleF current_rec = coverRectangle(currentMergedLine.Select(w => w.Location).ToList());
            RectangleF line_rec    = coverRectangle(line.Select(w => w.Location).ToList());

            bool ans = true;
            double y_common = SegmentsCommonPart(current_rec.Y, (current_rec.Y + current_rec.Height), line_rec.Y, (line_rec.Y + line_rec.Height));
            ans &= (y_common / current_rec.Height > overlapping);
            return ans;
        }

        /// <summary>
        /// Returns the length of the intersection of [x1, x2] and [y1, y2], or 0 when they are
        /// disjoint; segments that only touch also give 0.
        /// </summary>
        private static double SegmentsCommonPart(double x1, double x2, double y1, double y2)
        {
            double start = System.Math.Max(x1, y1);
            double end = System.Math.Min(x2, y2);
            if (start > end)
            {
                return 0.0;
            }
            return end - start;
        }

        /// <summary>
        /// Orders two word lists by a value taken from each list's covering rectangle, so neither
        /// list may be empty.
        /// </summary>
        private static int doCompare(List<WordWrapper> a, List<WordWrapper> b, System.Func<RectangleF, double> getter)
        {
            RectangleF aC = coverRectangle(a.Select(s => s.Location).ToList());
            RectangleF bC = coverRectangle(b.Select(s => s.Location).ToList());

            if (getter(aC) < getter(bC))
            {
                return -1;
            }
            if (getter(aC) > getter(bC))
            {
                return 1;
            }
            return 0;
        }

        

        /// <summary>
        /// Sorts lines or groups by the top edge of their covering rectangle.
        /// </summary>
        private class LinesComparerY : IComparer<List<WordWrapper>>
        {
            public int Compare(List<WordWrapper> a, List<WordWrapper> b)
            {
                return doCompare(a, b, r => r.Y);
            }
        }

        /// <summary>
        /// Sorts words by their left edge.
        /// </summary>
        private class LinesComparerX : IComparer<WordWrapper>
        {
            public int Compare(WordWrapper a, WordWrapper b)
            {
                if (a.Location.X < b.Location.X)
                {
                    return -1;
                }
                if (a.Location.X > b.Location.X)
                {
                    return 1;
                }
                return 0;
            }
        }

        private static void doSetText(IEnumerable<WordWrapper> words, IPageModel rbPage, TextLayerType textType = TextLayerType.PdfEmbedded)
        {
            RBTextGlyph lastWord = null;
            foreach (WordWrapper word in words)
            {
                RBTextGlyph gl = new RBTextGlyph();
                RectangleF location = word.Location;
                gl.X = location.X;
                gl.Y = location.Y;
                gl.Width = location.Width;
                gl.Height = location.Height;
                gl.Text = word.Text;
                List<RectangleF> charsLocations = word.CharsLocations;
                // When there are fewer character boxes than letters, the last box is repeated
                // shifted right by its own width. Example: text "abc" with one box at X 10, width
                // 5 gives boxes at X 10, 15 and 20. The word's own list is extended in place.
                while (charsLocations.Count < gl.Text.Length)
                {
                    RectangleF last = charsLocations[charsLocations.Count - 1];
                    last.X += last.Width;
                    charsLocations.Add(last);
                }
                gl.SetCharsLocation(charsLocations);

                // Empty text is skipped only after SetCharsLocation, and such a glyph never
                // becomes lastWord.
                if (gl.Text.Length == 0)
                {
                    continue;
                }

                // A glyph bound to the last stored glyph is passed to its Append instead of being
                // stored. lastWord only resets per doSetText call, so for OCR each row starts
                // fresh.
                if (!isBoundToPrevious(lastWord, gl, textType))
                {
                    switch (textType)
                    {
                        case TextLayerType.OCR:
                            rbPage.OCRTextCollection.Add(gl);
                            break;
                        case TextLayerType.PdfEmbedded:
                            rbPage.PdfTextCollection.Add(gl);
                            break;
                    }
                    lastWord = gl;
                }
                else
                {
                    lastWord.Append(gl);
                }
            }
        }

        private static RectangleF toRectangleF(Rect rect, float zoomFactor)
        {
            // Converts Tesseract pixel coordinates back to page units by dividing by the zoom,
            // after moving the top up one pixel and growing the height by two. Example: zoom 2,
            // box X1 100, Y1 50, width 20, height 10 gives (50, 24.5, 10, 6).
            return new RectangleF(rect.X1 / zoomFactor, (rect.Y1 - 1) / zoomFactor, rect.Width / zoomFactor, (rect.Height + 2) / zoomFactor);
        }

        /// <summary>
        /// Throws on an empty list, because Aggregate needs at least one element.
        /// </summary>
        private static RectangleF coverRectangle(List<RectangleF> rects)
        {
            // Left and Top are the smallest X and Y; Width is the largest X plus the width of the
            // list's last rectangle, minus Left; Height is the lowest bottom edge minus Top.
            // Example: (10,0,5,8) and (20,2,6,8) give (10, 0, 16, 10).
            float Left   = rects.Aggregate((best, cur) => (cur.X < best.X) ? cur : best).X;
            float Top    = rects.Aggregate((best, cur) => (cur.Y < best.Y) ? cur : best).Y;
            float Width  = rects.Aggregate((best, cur) => (cur.X > best.X) ? cur : best).X + rects.Last().Width - Left;
            float Height = rects.Aggregate((best, cur) => (cur.Y + cur.Height > best.Y + best.Height) ? cur : best).Y + rects.Aggregate((best, cur) => (cur.Y + cur.Height > best.Y + best.Height) ? cur : best).Height - Top;
            return new RectangleF(Left, Top, Width, Height);
        }

        private static bool isBoundToPrevious(RBTextGlyph previous, RBTextGlyph current, TextLayerType type)
        {
            if (previous == null)
            {
                return false;
            }
            bool mergeRes = true;
            double maxScaleDiff = 10;
            switch (type)
            {
                case TextLayerType.PdfEmbedded:
                    // PDF words join when their tops differ by at most one unit: Y 100.0 and 100.8
                    // join, 100.0 and 101.5 do not.
                    bool differentYs = System.Math.Abs(previous.Y - current.Y) > 1;
                    if (differentYs)
                    {
                        mergeRes = false;
                    }
                    break;
                case TextLayerType.OCR:
                    // OCR words join unless one is more than ten times taller than the other:
                    // heights 30 and 2 give a scale of 15 and stay separate.
                    double scale = previous.Height / current.Height;
                    if (scale > maxScaleDiff || 1.0 / scale > maxScaleDiff)
                    {
                        mergeRes = false;
                    }
                    break;
            }
            return mergeRes;
        }
    }
}
