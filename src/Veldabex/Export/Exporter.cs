using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using Veldabex.BizObjects;

namespace Veldabex.Export
{
    /// <summary>
    /// Writes a CSV file line by line into the temp folder, for the calling page to send.
    /// </summary>
    public class Exporter
    {
        private readonly Encoding _encoding;

        /// <summary>
        /// The file is written in the encoding of the response that sends it.
        /// </summary>
        public Exporter(HttpContext context, Page page, AppUser appUser)
        {
            _encoding = context.Response.ContentEncoding;
        }

        /// <summary>
        /// The path of the file.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Creates a new, empty file whose name starts with the given one and ends with the extension.
        /// </summary>
        public void CreateUniqueFile(string name, string extension)
        {
            FileName = Path.Combine(Path.GetTempPath(), name + "_" + Guid.NewGuid().ToString("N") + extension);
            File.Create(FileName).Dispose();
        }

        public void WriteLine(string text)
        {
            File.AppendAllText(FileName, text + Environment.NewLine, _encoding);
        }

        /// <summary>
        /// Appends the table as CSV from the given column on, 0 for all.
        /// </summary>
        public void WriteDataTable(DataTable table, int firstColumn)
        {
            StringWriter writer = new StringWriter();
            CsvFileHandler.WriteTable(writer, table, firstColumn);
            File.AppendAllText(FileName, writer.ToString(), _encoding);
        }
    }
}
