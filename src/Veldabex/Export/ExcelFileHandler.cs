using System;
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Veldabex.BizObjects;

namespace Veldabex.Export
{
    /// <summary>
    /// Writes tables into an Excel workbook, one below another on one sheet with an empty row between,
    /// or one sheet per table with MultiPages.
    /// </summary>
    public class ExcelFileHandler : IUploadableFileHandler
    {
        private const string FooterTableName = "FooterTable";

        public ExcelFileHandler(MemoryStream stream)
        {
            DataStream = stream;
            FileName = "Export.xlsx";
        }

        public MemoryStream DataStream { get; }
        public string FileName { get; set; }
        public BOReports.ResultFormat ResultFormat { get; set; }
        public bool MultiPages { get; set; }

        public virtual void LoadData(DataSet data, Stream stream)
        {
            using (XLWorkbook workbook = CreateWorkbook(data))
            {
                workbook.SaveAs(stream);
            }
        }

        /// <summary>
        /// Lays the tables out, the footer table last. A table's extended property IncludeHeaders false
        /// writes no header row; NiceFormat false writes every cell as left-aligned text, else the values
        /// keep their types, the header row is bold and the columns fit.
        /// </summary>
        protected XLWorkbook CreateWorkbook(DataSet data)
        {
            XLWorkbook workbook = new XLWorkbook();
            IXLWorksheet sheet = null;
            int row = 1;
            foreach (DataTable table in data.Tables.Cast<DataTable>().OrderBy(table => table.TableName == FooterTableName))
            {
                if (sheet == null || MultiPages)
                {
                    sheet = workbook.AddWorksheet("Sheet" + (workbook.Worksheets.Count + 1));
                    row = 1;
                }
                else
                {
                    row++;
                }
                int firstRow = row;
                int columns = table.Columns.Count;
                bool niceFormat = !false.Equals(table.ExtendedProperties["NiceFormat"]);
                if (!false.Equals(table.ExtendedProperties["IncludeHeaders"]))
                {
                    for (int column = 0; column < columns; column++)
                    {
                        sheet.Cell(row, column + 1).Value = table.Columns[column].ColumnName;
                    }
                    sheet.Range(row, 1, row, columns).Style.Font.Bold = niceFormat;
                    row++;
                }
                foreach (DataRow dataRow in table.Rows)
                {
                    for (int column = 0; column < columns; column++)
                    {
                        sheet.Cell(row, column + 1).Value = niceFormat ? XLCellValue.FromObject(dataRow[column]) : Convert.ToString(dataRow[column]);
                    }
                    row++;
                }
                if (!niceFormat)
                {
                    sheet.Range(firstRow, 1, row - 1, columns).Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Left;
                    continue;
                }
                // Fitting only widens, so that the tables above keep their fit.
                foreach (IXLColumn sheetColumn in sheet.Columns(1, columns))
                {
                    double width = sheetColumn.Width;
                    sheetColumn.AdjustToContents(firstRow, row - 1);
                    sheetColumn.Width = Math.Max(width, sheetColumn.Width);
                }
            }
            return workbook;
        }
    }
}
