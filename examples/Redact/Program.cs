// The library's one short example: the host application's part of redacting, in a PDF, every
// phrase of a CSV file, and logging the redactions. Under Mono it stops at the first WPF type;
// anywhere, RBParser's licence check stops it until a licensed Docotic.Pdf is in place.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media;
using NORSATIX.Factories;
using NORSATIX.Interfaces;
using NORSATIX.Interfaces.Document;
using NORSATIX.Interfaces.PDF;
using PdfParser;

internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 4)
        {
            Console.Error.WriteLine("usage: Redact.exe phrases.csv input.pdf output.pdf log.csv");
            return 2;
        }

        List<IPhraseModel> phrases = CSVParser.LoadPhrases(args[0]);
        IPdfParser parser = new PdfParserFactory().CreateParser();
        parser.StateChanged += (sender, e) => Console.WriteLine(e);
        IDocumentModel document = parser.Load(args[1]);

        CSVParser.ResetLog();
        for (int pageIndex = 0; pageIndex < document.Pages.Count; pageIndex++)
        {
            IPageModel page = document.Pages[pageIndex];
            List<IRedactionGlyph> redactions = FindRedactions(parser, page, phrases);
            parser.Finalizer.ClonePage(pageIndex, redactions);
            foreach (IRedactionGlyph redaction in redactions)
            {
                parser.Finalizer.DrawRedaction(pageIndex, redaction, false, false);
                CSVParser.AddToLog(redaction, page.PageNumber);
            }
        }

        parser.Finalizer.Save(args[2], null);
        CSVParser.SaveLog(args[3]);
        Console.WriteLine("Redacted " + args[1] + " into " + args[2] + "; log in " + args[3]);
        return 0;
    }

    /// <summary> A black redaction over the characters of each hit of each phrase </summary>
    private static List<IRedactionGlyph> FindRedactions(IPdfParser parser, IPageModel page, List<IPhraseModel> phrases)
    {
        var factory = new RBDocumentEntitiesFactory();
        var redactions = new List<IRedactionGlyph>();
        foreach (ITextGlyphModel line in page.PdfTextCollection)
        {
            foreach (IPhraseModel phrase in phrases)
            {
                var hit = new List<int>();
                foreach (int index in parser.FindTextIndexes(line.Text, phrase.Content, false, phrase.WholeWord, phrase.CaseSensitive))
                {
                    // The indexes of one hit end with -1.
                    if (index != -1)
                    {
                        hit.Add(index);
                        continue;
                    }

                    if (hit.Count == 0)
                    {
                        continue;
                    }

                    RectangleF area = line.GetCharLocation(hit[0]);
                    foreach (int character in hit)
                    {
                        area = RectangleF.Union(area, line.GetCharLocation(character));
                    }

                    IRedactionGlyph redaction = factory.CreateRedactionGlyph(area, Colors.Black, 1.0);
                    redaction.RedactedText = line.Text.Substring(hit[0], hit.Count);
                    redactions.Add(redaction);
                    hit.Clear();
                }
            }
        }

        return redactions;
    }
}
