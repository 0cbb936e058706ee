using System;
using System.Collections.Generic;
using System.Text;

namespace ObvaTro
{
    public static class CSVReader
    {
        /// <summary>
        /// Splits CSV text into a grid indexed [column, line]. Commas separate cells and line breaks
        /// lines; a quoted cell may hold commas and line breaks, and "" stands for a quote. Each size
        /// is one more than the content (that last column and line stay null), because CSVData reads
        /// the columns below GetUpperBound(0) and the lines below GetUpperBound(1).
        /// </summary>
        public static string[,] SplitCsvGrid(string csvText)
        {
            List<List<string>> lines = new List<List<string>>();
            List<string> line = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool bQuoted = false;

            for (int i = 0; i < csvText.Length; ++i)
            {
                char c = csvText[i];
                if (bQuoted)
                {
                    if (c != '"')
                        cell.Append(c);
                    else if (i + 1 < csvText.Length && csvText[i + 1] == '"')
                        cell.Append(csvText[++i]);
                    else
                        bQuoted = false;
                }
                else if (c == '"')
                    bQuoted = true;
                else if (c == ',' || c == '\n')
                {
                    line.Add(cell.ToString());
                    cell.Length = 0;
                    if (c == '\n')
                    {
                        lines.Add(line);
                        line = new List<string>();
                    }
                }
                else if (c != '\r')
                    cell.Append(c);
            }

            // The last line counts unless the text ends with a line break.
            if (cell.Length > 0 || line.Count > 0)
            {
                line.Add(cell.ToString());
                lines.Add(line);
            }

            int width = 0;
            foreach (List<string> cells in lines)
                width = Math.Max(width, cells.Count);

            string[,] grid = new string[width + 1, lines.Count + 1];
            for (int y = 0; y < lines.Count; ++y)
                for (int x = 0; x < lines[y].Count; ++x)
                    grid[x, y] = lines[y][x];

            return grid;
        }
    }
}
