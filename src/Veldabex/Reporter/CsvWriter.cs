/*
 * Writes a report's result DataSet to a CSV file. The constructor reads the multiple-sheets flag
 * and result format from the report row. WriteDataTables stores the data, and Save builds a CSV
 * file handler from the stored state and copies its stream to disk, so WriteDataTables must come
 * before Save.
 */
using System;
using System.Data;
using System.Text;
using Veldabex.Export;

namespace Veldabex.Reporter
{
	public class CsvWriter : IDataWriter
	{
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region constructors
        /// <summary>
        /// Any missing column, DBNull value or null row leaves that setting at its default: false,
        /// or the enum's default value.
        /// </summary>
        public CsvWriter(DataRow report, Encoding encoding)
        {
            _encoding = encoding;
            if (report != null && report.Table.Columns.Contains("exportMultipleTablesToSheets") && report["exportMultipleTablesToSheets"] != DBNull.Value)
            {
                // Only the exact text "1" enables multiple sheets; "true" or "2" leave it false.
                _multiPages = report["exportMultipleTablesToSheets"].ToString().Equals("1");
            }
            if (report != null && report.Table.Columns.Contains("format_id") && report["format_id"] != DBNull.Value)
            {
                try
                {
                    // An unboxing cast fails unless the stored value's type matches the enum's
                    // underlying type; any failure is swallowed and the default format remains.
                    _resultFormat = (Veldabex.BizObjects.BOReports.ResultFormat)report["format_id"];
                }
                catch(System.Exception)
                {
                }
            }
        }
        #endregion

        #region IDataWriter implementation
        public void Save(string filename)
		{
            // _data is null here if WriteDataTables was never called or was given only null or
            // empty sets.
            IFileHandler fileHandler = FileHandlerFactory.GetObject(Helper.ExportFormat.CSV, _data, _resultFormat, _multiPages, _encoding);

			// Save file to disk
			using (System.IO.Stream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
			{
				// FileMode.Create overwrites any existing file at that path.
				fileHandler.DataStream.WriteTo(fileStream);
				fileStream.Flush();
				fileStream.Close();
			}
        }

        public void WriteDataTables(DataSet dataSet)
        {
            // A null or table-less DataSet is ignored and does not clear previously stored data.
            if (dataSet == null || dataSet.Tables.Count < 1)
            {
                return;
            }
            _data = dataSet;
        }
        #endregion
        private DataSet _data;
        private BizObjects.BOReports.ResultFormat _resultFormat;
        private bool _multiPages;
        private Encoding _encoding = Encoding.UTF8;
    }
}
