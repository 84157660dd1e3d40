using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace Veldabex.Export
{
    /// <summary>
    /// Writes tables as CSV, one after another with an empty line between.
    /// </summary>
    public class CsvFileHandler : IFileHandler
    {
        private const char Separator = ';';
        private static readonly char[] CharsToQuote = { Separator, '"', '\r', '\n' };

        public CsvFileHandler(DataSet data, Encoding encoding)
        {
            using (StreamWriter writer = new StreamWriter(DataStream, encoding, 1024, true))
            {
                for (int i = 0; i < data.Tables.Count; i++)
                {
                    if (i > 0)
                    {
                        writer.WriteLine();
                    }
                    WriteTable(writer, data.Tables[i], 0);
                }
            }
        }

        public MemoryStream DataStream { get; } = new MemoryStream();

        /// <summary>
        /// Writes a header line of the column names, then the rows, from the given column on.
        /// </summary>
        internal static void WriteTable(TextWriter writer, DataTable table, int firstColumn)
        {
            writer.WriteLine(Line(table.Columns.Cast<DataColumn>().Skip(firstColumn).Select(column => column.ColumnName)));
            foreach (DataRow row in table.Rows)
            {
                writer.WriteLine(Line(row.ItemArray.Skip(firstColumn)));
            }
        }

        /// <summary>
        /// Joins the values; one holding the separator, a quote or a line break is quoted, its quotes doubled.
        /// </summary>
        private static string Line(IEnumerable<object> values)
        {
            return string.Join(Separator.ToString(), values.Select(value => Convert.ToString(value)).Select(text =>
                text.IndexOfAny(CharsToQuote) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\""));
        }
    }
}
