/*
 * Writes a report's result DataSet to an Excel file. The constructor takes the multiple-sheets
 * flag and result format from the report row. WriteDataTables keeps the data, and Save asks the
 * factory for an Excel handler over it, then copies that handler's stream to the given file. Save
 * depends on WriteDataTables having been called first with a non-empty set.
 */
using System;
using System.Data;

using Veldabex.Export;
using static Veldabex.BizObjects.BOReports;

namespace Veldabex.Reporter
{
    public class ExcelWriter : IDataWriter
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #region constructors
        public ExcelWriter(DataRow report)
        {
            // Multiple sheets are enabled only when the column holds exactly the text "1".
            if (report != null && report.Table.Columns.Contains("exportMultipleTablesToSheets") && report["exportMultipleTablesToSheets"] != DBNull.Value)
            {
                _multiPages = report["exportMultipleTablesToSheets"].ToString().Equals("1");
            }
            if (report != null && report.Table.Columns.Contains("format_id") && report["format_id"] != DBNull.Value)
            {
                try
                {
                    // If the stored value cannot be unboxed to the enum, the exception is
                    // swallowed and the format keeps its default value.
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
            // Unlike the CSV writer, no encoding is passed to the factory here.
            IFileHandler fileHandler = FileHandlerFactory.GetObject(Helper.ExportFormat.EXCEL, _data, _resultFormat, _multiPages);
            // Save file to disk		
            using (System.IO.Stream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create))
            {
                // The file is created or overwritten even if the handler's stream is empty.
                fileHandler.DataStream.WriteTo(fileStream);
                fileStream.Flush();
                fileStream.Close();
            }
        }

        public void WriteDataTables(DataSet dataSet)
        {
            // Null or empty input keeps whatever _data held before, which is null on a fresh
            // instance.
            if (dataSet == null || dataSet.Tables.Count < 1)
            {
                return;
            }
            _data = dataSet;
        }
        #endregion

        private DataSet _data;
        private ResultFormat _resultFormat;
        private bool _multiPages;
    }
}
