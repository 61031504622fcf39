/*
 * Reads a CSV file one physical line at a time and splits each line into a CsvRow of string
 * fields. ReadRow clears and refills the row the caller passes, and returns false at end of file.
 * A quoted field cannot span lines, because each call reads exactly one line.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace General
{
    public class CsvRow : List<string>
    {
    }

    public class CsvFileReader : StreamReader
    {
        public CsvFileReader(string path, Encoding encoding) : base(path, encoding)
        {
        }

        // Fields separated by commas; a quoted field may hold commas, and "" inside it is one quote.
        public bool ReadRow(CsvRow row)
        {
            string line = ReadLine();
            if (line == null)
            {
                // At end of file the row keeps its previous contents.
                return (false);
            }

            row.Clear();
            StringBuilder field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                // This case is tested before the plain quote case. Inside quotes, a doubled quote
                // appends one quote, and i++ skips its partner.
                if (line[i] == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (line[i] == '"')
                {
                    // Quotes are never stored. In ab"c the quote only switches the mode.
                    quoted = !quoted;
                }
                else if (line[i] == ',' && !quoted)
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(line[i]);
                }
            }
            // The last field is added after the loop, so an empty line gives one empty field and a
            // trailing comma gives a final "".
            row.Add(field.ToString());

            return (true);
        }
    }
}
