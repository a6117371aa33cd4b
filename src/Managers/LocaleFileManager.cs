using FS.Managers;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace MatchThree.Managers
{
    /// <summary>
    /// Reads localised strings from a spreadsheet exported as CSV: the header row names the
    /// languages (as SystemLanguage values) after the code column, and every other row is a code
    /// followed by its text in each of those languages.
    /// </summary>
    public class LocaleFileManager : AbstractManager
    {
        private TextAsset file;
        private SystemLanguage defaultLanguage;

        /// <summary>
        /// Column of each language in the rows, the code column being 0.
        /// </summary>
        private Dictionary<SystemLanguage, int> languageColumns = new Dictionary<SystemLanguage, int>();
        private Dictionary<string, List<string>> rows = new Dictionary<string, List<string>>();

        public LocaleFileManager(TextAsset file, SystemLanguage defaultLanguage)
        {
            this.file = file;
            this.defaultLanguage = defaultLanguage;
        }

        public void ParseFile()
        {
            string[] lines = file.text.Split('\n');
            List<string> header = SplitLine(lines[0]);
            for (int i = 1; i < header.Count; i++)
            {
                SystemLanguage language;
                if (Enum.TryParse(header[i].Trim(), out language))
                {
                    languageColumns[language] = i;
                }
            }

            for (int i = 1; i < lines.Length; i++)
            {
                // Blank lines, such as the trailing newline of the export, carry no entry.
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                List<string> cells = SplitLine(lines[i]);
                rows[cells[0].Trim()] = cells;
            }
        }

        /// <summary>
        /// The text for code in language; a language without a column or an empty cell falls back
        /// to the default language, and an unknown code is returned as it is so a miss shows on
        /// screen.
        /// </summary>
        public string GetString(SystemLanguage language, string code)
        {
            List<string> cells;
            if (!rows.TryGetValue(code, out cells))
            {
                return code;
            }
            string text = GetCell(cells, language);
            return string.IsNullOrEmpty(text) ? GetCell(cells, defaultLanguage) : text;
        }

        private string GetCell(List<string> cells, SystemLanguage language)
        {
            int column;
            if (!languageColumns.TryGetValue(language, out column) || column >= cells.Count)
            {
                return null;
            }
            return cells[column];
        }

        /// <summary>
        /// Splits one CSV line on commas; a cell in double quotes may hold commas, and "" inside it
        /// stands for one quote.
        /// </summary>
        private static List<string> SplitLine(string line)
        {
            List<string> cells = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            line = line.TrimEnd('\r');
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    cell.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    cells.Add(cell.ToString());
                    cell.Clear();
                }
                else
                {
                    cell.Append(c);
                }
            }
            cells.Add(cell.ToString());
            return cells;
        }
    }
}
