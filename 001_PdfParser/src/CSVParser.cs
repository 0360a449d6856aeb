using PdfParser.Models;
using NORSATIX.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace PdfParser
{
    /// <summary>
    ///     Format is: [PHRASE] ; [WHOLE WORD] ; [CASE SENSITIVE]
    /// </summary>
    public static class CSVParser
    {
        #region Static Fields

        private static System.Text.StringBuilder logBuilder = new System.Text.StringBuilder();

        private static readonly  string            userId;

        private static int                         recordsCount = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// The user ID is computed once per process, when the class is first used.
        /// </summary>
        static CSVParser()
        {
            userId = GetCurrentUserId();
        }

        #endregion

        #region Public Methods

        #region Saving and loading
        /// <summary>
        /// Saves specified collection of phrases to file using ';' delimiters.
        /// </summary>
        /// <param name="fileName">Full name of file where phrases will be saved.</param>
        /// <param name="phrases"></param>
        public static void SavePhrases(string fileName, IEnumerable<IPhraseModel> phrases)
        {
            StringBuilder builder = new StringBuilder();
            foreach (var phrase in phrases)
            {
                // First column is phrase:
                builder.Append(createCell(phrase.Content));

                // Second column is boolean value of 'whole word':
                builder.Append(phrase.WholeWord ? "1; " : "0; ");

                // Third column is boolean value of 'case sensitive':
                builder.Append(phrase.CaseSensitive ? "1;\n" : "0;\n");
            }

            // An existing file is overwritten.
            using(var sw = new StreamWriter(fileName))
            {
                sw.Write(builder);
            }
        }
        
        /// <summary>
        ///     Loads phrases from CSV file.
        /// </summary>
        /// <param name="fileName">
        ///     Full name of file to load.
        /// </param>
        /// <returns>
        ///     Correct phrases from specified file.
        /// </returns>
        public static List<IPhraseModel> LoadPhrases(string fileName)
        {
            List<IPhraseModel> models = new List<IPhraseModel>();
            using (var sr = new StreamReader(fileName))
            {
                while (true)
                {
                    if (sr.EndOfStream)
                    {
                        break;
                    }
                    
                    IPhraseModel model = new RBPhraseModel();
                    var line = sr.ReadLine();
                    var newLine = line.Replace("\"\"", "\"");
                    var cells = newLine.Split(new []{ ';' });

                    // Indexer of cell with boolean attribute (hoe boolean parametere are situated in file):
                    var ind = 1;
                    // If we have quotes in first cell:
                    if (line.Length > 0 && line[0] == '\"')
                    {
                        // Get whole first cell:
                        var s = line.Substring(1, line.Length - 1).Replace("\"\"", "a");
                        // s starts after the opening quote. Doubled quotes are replaced by one
                        // character, and newLine has also shrunk each pair to one character, so
                        // index k in s matches index k + 1 in newLine. Substring(1, k) then takes
                        // exactly the quoted content.
                        var closingLetterIndex = s.IndexOf("\"", 1);
                        if (closingLetterIndex == -1) // If there aren't closing quote in first cell:
                        {
                            // A quoted first cell with no closing quote makes the whole line
                            // unusable, so it is skipped.
                            continue;
                        }

                        model.Content = newLine.Substring(1, closingLetterIndex);
                        // Semicolons inside a quoted phrase split it into extra cells, which
                        // shifts the flag columns right. For example, "a;b";1;0 gives cells
                        // ["\"a", "b\"", "1", "0"], so ind becomes 2.
                        ind += model.Content.Count(ch => ch == ';');
                    }
                    else // If first cell isn't quoted:
                    {
                        model.Content = cells[0];
                    }

                    // Convert two bool's (that still have string type) to normal bool's:
                    int flag = 0;
                    // Both flag cells must exist before they are indexed. Quotes are stripped so
                    // that "1" from a quoted cell still parses. Any nonzero number counts as true.
                    if (ind + 2 <= cells.Length && int.TryParse(cells[ind].Replace("\"", ""), out flag))
                    {
                        model.WholeWord = flag == 0 ? false : true;
                        if (int.TryParse(cells[ind + 1].Replace("\"", ""), out flag))
                        {
                            model.CaseSensitive = flag == 0 ? false : true;

                            // If content of phrase is correct we add it to result collection:
                            if (!string.IsNullOrWhiteSpace(model.Content))
                            {
                                models.Add(model);
                            }
                        }
                    }
                }
            }

            return models;
        }
        
        /// <summary>
        ///     Saves specified collection of redaction codes to file.
        /// </summary>
        /// <param name="fileName">
        ///     Full name of file to save.
        /// </param>
        /// <param name="groups">
        ///     Redaction code groups to save.
        /// </param>
        public static void SaveGroups(string fileName, IEnumerable<IReasonGroup> groups)
        {
            StringBuilder builder = new StringBuilder();

            // Adding reason groups to CSV file:
            foreach (var group in groups)
            {
                // One line is written per code, and the group name is repeated on each line. A
                // group with no codes writes nothing.
                foreach (var code in group.Codes)
                {
                    builder.Append(createCell(group.Name));
                    builder.Append(createCell(code.Reason));
                    builder.Append(createCell(code.Title));
                    builder.Append(createCell(code.Description));
                    builder.Append("\n");
                }
            }

            using (StreamWriter sw = new StreamWriter(fileName))
            {
                sw.Write(builder);
            }
        }

        /// <summary>
        ///     Loads redaction code groups from CSV file.
        /// </summary>
        /// <param name="fileName">
        ///     Full name of file to load.
        /// </param>
        /// <returns>
        ///     Correct redactions from specified file.
        /// </returns>
        public static List<IReasonGroup> LoadGroups(string fileName)
        {
            Dictionary<string, IReasonGroup> groupsData = new Dictionary<string, IReasonGroup>();

            using (StreamReader sr = new StreamReader(fileName))
            {
                // Reading CSV file:
                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();
                    bool corrupted = false;
                    List<string> cells = new List<string>();

                    // If we still have data: a line used up before its fourth cell is dropped by
                    // the count check below.
                    while (!corrupted && cells.Count < 4 && line.Length > 0)
                    {
                        string cell = string.Empty;

                        // If cell isn't quoted:
                        if (line[0] != '\"')
                        {
                            // An unquoted cell runs to the next ';' or to the end of the line. At
                            // the end, line becomes empty for the next pass.
                            int tempInd = line.IndexOf(';');
                            if (tempInd == -1)
                            {
                                tempInd = line.Length;
                            }
                            cell = line.Substring(0, tempInd);
                            line = tempInd < line.Length ? line.Substring(tempInd + 1) : "";
                        }
                        else
                        {
                            // The opening quote is left out of the search, and each doubled quote
                            // after it becomes two characters, so indexes stay aligned with line.
                            // Only a single quote closes the cell.
                            int tempInd = ("a" + line.Substring(1).Replace("\"\"", "aa")).IndexOf('\"');
                            if (tempInd == -1)
                            {
                                // A missing closing quote ends cell scanning for this line, and
                                // the line is then dropped by the count check.
                                corrupted = true;
                            }
                            else
                            {
                                cell = line.Substring(1, tempInd - 1).Replace("\"\"", "\"");

                                // Need to point on last symbol (to next): 
                                int lngth = 1;
                                // This steps past the ';' delimiter and any spaces after the
                                // closing quote, so the next cell starts at its own opening quote.
                                // For example, "x"; "y" leaves "y".
                                while (tempInd + lngth < line.Length && (line[tempInd + lngth] == ';' || line[tempInd + lngth] == ' '))
                                {
                                    lngth++;
                                }
                                line = line.Substring(tempInd + lngth);
                            }
                        }

                        if (!corrupted)
                        {
                            cells.Add(cell);
                        }
                    }

                    // Only lines yielding exactly four cells are used. Short or corrupted lines
                    // are skipped silently.
                    if (cells.Count != 4)
                    {
                        continue;
                    }

                    // Adding cell's data to resultList:
                    if (!groupsData.ContainsKey(cells[0]))
                    {
                        // Rows with the same group name are merged into one group, so one group
                        // spans many lines.
                        groupsData[cells[0]] = new RBReasonGroup(cells[0]);
                    }
                    groupsData[cells[0]].Codes.Add(new RBReasonCode(cells[1], cells[2], cells[3]));
                }
            }

            return groupsData.Values.ToList();
        }
        #endregion

        /// <summary>
        /// This clears rows and restarts numbering, then writes the header row. Call it before the
        /// first AddToLog so the saved log has column titles.
        /// </summary>
        public static void ResetLog()
        {
            logBuilder.Clear();
            recordsCount = 0;
            logBuilder.Append(createCell("Row number"));
            logBuilder.Append(createCell("Page number"));
            logBuilder.Append(createCell("Text Redacted"));
            logBuilder.Append(createCell("Redaction code"));
            logBuilder.Append(createCell("User Notes"));
            logBuilder.Append(createCell("User ID"));
            logBuilder.Append("\n");
        }

        public static void AddToLog(
            IRedactionGlyph redaction, 
            int pageNumber)
        {
            if (redaction == null)
            {
                throw new ArgumentNullException();
            }
            // Row numbers start at 1 after a reset and count up across all pages.
            recordsCount++;
            logBuilder.Append(createCell(recordsCount.ToString()));
            logBuilder.Append(createCell(pageNumber.ToString()));
            logBuilder.Append(createCell(redaction.RedactedText));
            // The reason is left empty when there is no code or when the user chose not to specify
            // one.
            logBuilder.Append(createCell((redaction.Code == null || !redaction.IsSpecifyCode) ? "" : redaction.Code.Reason));
            logBuilder.Append(createCell(redaction.Comment));
            // The same machine-derived ID is written on every row.
            logBuilder.Append(createCell(userId));
            logBuilder.Append("\n");
        }

        public static void SaveLog(string fileName)
        {
            // This writes the header and all rows collected since the last reset. The log is not
            // cleared by saving.
            using (var sw = new StreamWriter(fileName))
            {
                sw.Write(logBuilder.ToString());
            }
        }
        
        #endregion Public Methods
        #region Private Methods

        /// <summary>
        /// Every cell is quoted, inner quotes are doubled, and a ';' is appended. For example, ab"c
        /// becomes "ab""c"; which is the form LoadGroups reads back.
        /// </summary>
        private static string createCell(string str)
        {
            string result = "\"";
            result += str.Replace("\"", "\"\"");
            result += "\";";
            return result;
        }

        private static string GetCurrentUserId()
        {
            var networkCards = NetworkInterface.GetAllNetworkInterfaces();
            string result = string.Empty;
            foreach (var card in networkCards)
            {
                // The first adapter with a non-empty physical address is used. If none has one,
                // the empty string is still hashed.
                result = card.GetPhysicalAddress().ToString();
                if (result != string.Empty)
                {
                    break;
                }
            }
            // The hash is stored instead of the raw address.
            return result.GetHashCode().ToString();
        }

        #endregion Private Methods
    }
}
