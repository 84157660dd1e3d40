/*
 * Checks the participant-list export by reading the produced bytes back: ClosedXML opens the
 * workbook, PdfPig reads the PDF's text and word positions, and CSV is checked through the
 * Exporter's temp file. Participants builds the input and Export puts the format on a fresh
 * Mandator before calling the helper with fixed heading, sub-heading and footer texts.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using ClosedXML.Excel;
using Export.ParticipantList;
using UglyToad.PdfPig;
using Veldabex.BizObjects;
using Veldabex.Core.Enums;
using Veldabex.Export;
using Xunit;

namespace Tests
{
    public class ParticipantListExportTests
    {
        private static DataTable Participants(int count = 2)
        {
            DataTable table = new DataTable("Participants");
            table.Columns.Add("Name");
            table.Columns.Add("Age", typeof(int));
            table.Rows.Add("Müller", 30);
            // With the default count of 2 the loop adds one row, unnumbered and aged 41; with 80
            // the names carry suffixes 2 to 79 and the last age is 119.
            for (int i = 1; i < count; i++)
            {
                table.Rows.Add("Groß" + (i > 1 ? i.ToString() : ""), 40 + i);
            }
            return table;
        }

        private static IUploadableFileHandler Export(ExportFormat format, DataTable participants)
        {
            Mandator mandator = new Mandator();
            mandator.VeldabexSettings.Features.Trainings.MailSettings.ParticipantListExportFormat = format;
            // The sub-heading breaks with "\r\n" and the footer with "\n"; the tests expect each
            // part on its own row, so both styles must split.
            return ParticipantListExportHelper.GetExporterForMandator(mandator, "Heading of the list", "SubA\r\nSubB", "FootA\nFootB", "participants", participants);
        }

        private static void AssertInOrder(string text, params string[] parts)
        {
            // Only first occurrences count, -1 marking a missing part; the sorted comparison then
            // needs every part present and in the given order.
            int[] positions = parts.Select(part => text.IndexOf(part, StringComparison.Ordinal)).ToArray();
            Assert.DoesNotContain(-1, positions);
            Assert.Equal(positions.OrderBy(p => p), positions);
        }

        [Fact]
        public void ExcelExportReadsHeadingTableAndFooterTopToBottom()
        {
            IUploadableFileHandler handler = Export(ExportFormat.EXCEL, Participants());
            Assert.IsType<ExcelFileHandler>(handler);
            Assert.Equal("participants.xlsx", handler.FileName);
            using (XLWorkbook workbook = new XLWorkbook(new MemoryStream(handler.DataStream.ToArray())))
            {
                IXLWorksheet sheet = workbook.Worksheets.Single();
                // RowsUsed skips empty rows, so blank spacer rows don't show here; the file name
                // gets ".xlsx" added to the base name passed in.
                Assert.Equal(new[] { "Heading of the list", "SubA", "SubB", "Name|Age", "Müller|30", "Groß|41", "FootA", "FootB" },
                    sheet.RowsUsed().Select(row => string.Join("|", row.CellsUsed().Select(cell => cell.GetString()))));
                IXLCell heading = sheet.Cell(1, 1);
                Assert.False(heading.Style.Font.Bold);
                Assert.Equal(XLAlignmentHorizontalValues.Left, heading.Style.Alignment.Horizontal);
                IXLCell header = sheet.RowsUsed().ElementAt(3).Cell(1);
                Assert.True(header.Style.Font.Bold);
                // The cell right of the one below the header is the first participant's age, which
                // must stay a number rather than text.
                Assert.Equal(XLDataType.Number, header.CellBelow().CellRight().DataType);
            }
        }

        [Fact]
        public void ExcelPdfExportPrintsTheSameTextLandscapeOrPortraitOnAsManyPagesAsNeeded()
        {
            IUploadableFileHandler handler = Export(ExportFormat.EXCEL_PDF, Participants());
            Assert.IsType<ExcelPdfFileHandler>(handler);
            Assert.Equal("participants.pdf", handler.FileName);
            using (PdfDocument pdf = PdfDocument.Open(handler.DataStream.ToArray()))
            {
                UglyToad.PdfPig.Content.Page page = pdf.GetPage(1);
                Assert.True(page.Width > page.Height);
                AssertInOrder(page.Text, "Heading", "SubA", "SubB", "Name", "Age", "Müller", "30", "Groß", "41", "FootA", "FootB");
                // The column starts after the widest name, but the heading's text doesn't widen it.
                double ageLeft = page.GetWords().Single(word => word.Text == "Age").BoundingBox.Left;
                Assert.InRange(ageLeft, page.GetWords().Single(word => word.Text == "Müller").BoundingBox.Right, page.GetWords().Single(word => word.Text == "list").BoundingBox.Right);
            }
            // Portrait A4 is about 842 points high; rows print from y = 802 down to 48 in 13-point
            // steps, so a page holds 59 and the 80 participants plus heading and header spill onto
            // page 2, where suffix 79 lands.
            handler = ParticipantListExportHelper.HandleExcelPdfExport("Heading", null, null, "participants.pdf", Participants(80), false);
            using (PdfDocument pdf = PdfDocument.Open(handler.DataStream.ToArray()))
            {
                Assert.Equal(2, pdf.NumberOfPages);
                Assert.True(pdf.GetPage(1).Height > pdf.GetPage(1).Width);
                Assert.Contains("Groß79", pdf.GetPage(2).Text);
            }
        }

        [Fact]
        public void OtherFormatsAreNotSupported()
        {
            // The message is expected to name the rejected format in single quotes.
            NotImplementedException exception = Assert.Throws<NotImplementedException>(() => Export(ExportFormat.CSV, Participants()));
            Assert.Contains("'CSV'", exception.Message);
        }

        [Fact]
        public void CsvExportWritesHeadlineSubHeadlinesListTableAndFooter()
        {
            // An in-memory request and response suffice, since the Exporter constructor reads only
            // the response's content encoding.
            HttpContext context = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()));
            Exporter exporter = ParticipantListExportHelper.HandleCSVExport(null, context, new Page(), null, "participants",
                "Heading", new StringBuilder("SubA\\nSubB"), "Foot", "All participants", Participants());
            Assert.EndsWith(".csv", exporter.FileName);
            // Heading, sub-headings and title are each followed by an empty line, then the table,
            // an empty line, the footer and a final empty line.
            Assert.Equal(new[] { "Heading", "", "SubA", "SubB", "", "All participants", "", "Name;Age", "Müller;30", "Groß;41", "", "Foot", "" },
                File.ReadAllLines(exporter.FileName));
        }

        [Fact]
        public void ATableOfAnotherDataSetIsExportedAllTheSame()
        {
            DataTable participants = Participants();
            // A DataTable can belong to only one DataSet, so this table already has an owner; the
            // export is expected to succeed anyway.
            new DataSet().Tables.Add(participants);
            ExcelFileHandler handler = ParticipantListExportHelper.HandleExcelExport("Heading", null, null, "participants", participants);
            using (XLWorkbook workbook = new XLWorkbook(new MemoryStream(handler.DataStream.ToArray())))
            {
                // The last used row is expected to be the last participant's, so the whole table
                // was written.
                Assert.Equal("Groß", workbook.Worksheet(1).LastRowUsed().Cell(1).GetString());
            }
        }
    }
}
