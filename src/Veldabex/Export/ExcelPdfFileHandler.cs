using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Writer;

namespace Veldabex.Export
{
    /// <summary>
    /// Prints the rows of the Excel layout as a PDF on A4 pages, continued on a new page when full.
    /// </summary>
    public class ExcelPdfFileHandler : ExcelFileHandler
    {
        private const double FontSize = 9;
        private const double LineHeight = 13;
        private const double Margin = 40;
        private const double ColumnGap = 10;
        // A TrueType font prints umlauts and 'ß', which the standard PDF fonts refuse.
        private const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        public ExcelPdfFileHandler(MemoryStream stream) : base(stream)
        {
            FileName = "Export.pdf";
        }

        public bool PrintLandscape { get; set; }

        public override void LoadData(DataSet data, Stream stream)
        {
            List<string[]> rows = new List<string[]>();
            using (XLWorkbook workbook = CreateWorkbook(data))
            {
                foreach (IXLWorksheet sheet in workbook.Worksheets)
                {
                    int lastColumn = sheet.LastColumnUsed().ColumnNumber();
                    for (int row = 1; row <= sheet.LastRowUsed().RowNumber(); row++)
                    {
                        rows.Add(Enumerable.Range(1, lastColumn).Select(column => sheet.Cell(row, column).GetFormattedString()).ToArray());
                    }
                }
            }
            PdfDocumentBuilder builder = new PdfDocumentBuilder();
            PdfDocumentBuilder.AddedFont font = builder.AddTrueTypeFont(File.ReadAllBytes(FontFile));
            PdfPageBuilder page = builder.AddPage(PageSize.A4, !PrintLandscape);
            // Each column starts after the widest text of the one before; as in Excel, a text followed by
            // an empty cell runs on into it and doesn't widen its column.
            double[] left = new double[rows.Max(cells => cells.Length) + 1];
            left[0] = Margin;
            foreach (string[] cells in rows)
            {
                for (int column = 0; column < cells.Length; column++)
                {
                    if (column == cells.Length - 1 || cells[column + 1].Length > 0)
                    {
                        IReadOnlyList<Letter> letters = page.MeasureText(cells[column], FontSize, new PdfPoint(0, 0), font);
                        double width = letters.Count == 0 ? 0 : letters.Last().EndBaseLine.X + ColumnGap;
                        left[column + 1] = System.Math.Max(left[column + 1], width);
                    }
                }
            }
            for (int column = 1; column < left.Length; column++)
            {
                left[column] += left[column - 1];
            }
            double y = page.PageSize.Height - Margin;
            foreach (string[] cells in rows)
            {
                if (y < Margin)
                {
                    page = builder.AddPage(PageSize.A4, !PrintLandscape);
                    y = page.PageSize.Height - Margin;
                }
                for (int column = 0; column < cells.Length; column++)
                {
                    page.AddText(cells[column], FontSize, new PdfPoint(left[column], y), font);
                }
                y -= LineHeight;
            }
            byte[] pdf = builder.Build();
            stream.Write(pdf, 0, pdf.Length);
        }
    }
}
