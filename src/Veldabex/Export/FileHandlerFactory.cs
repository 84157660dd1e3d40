using System.Data;
using System.IO;
using System.Text;
using Veldabex.BizObjects;

namespace Veldabex.Export
{
    public static class FileHandlerFactory
    {
        /// <summary>
        /// Returns the handler for the format with the data already written into its DataStream; the
        /// encoding is for CSV, UTF-8 when none is given.
        /// </summary>
        public static IFileHandler GetObject(Helper.ExportFormat format, DataSet data, BOReports.ResultFormat resultFormat, bool multiPages, Encoding encoding = null)
        {
            if (format == Helper.ExportFormat.CSV)
            {
                return new CsvFileHandler(data, encoding ?? Encoding.UTF8);
            }
            ExcelFileHandler handler = new ExcelFileHandler(new MemoryStream())
            {
                ResultFormat = resultFormat,
                MultiPages = multiPages
            };
            handler.LoadData(data, handler.DataStream);
            return handler;
        }
    }
}
