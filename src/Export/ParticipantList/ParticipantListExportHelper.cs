/*
 * Builds participant-list export files from a headline, sub-headline, footer and a participants
 * table. GetExporterForMandator reads the mandator's configured format and sends the call to the
 * Excel or Excel-PDF handler. Both handlers first call GetDataSetToExport, which puts text tables
 * and the participants table into one DataSet, tagged with "NiceFormat" and "IncludeHeaders"
 * extended properties. The handler then loads that DataSet into its own in-memory stream.
 * HandleCSVExport is a separate path that writes the same sections line by line through an
 * Exporter instead of a DataSet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Veldabex.BizObjects;
using Veldabex.Core.Enums;
using Veldabex.Export;

namespace Export.ParticipantList
{
    public class ParticipantListExportHelper
    {
        public static IUploadableFileHandler GetExporterForMandator(Mandator mandator, string headline, string subHeadline,
            string footer, string exportFileName, DataTable participants)
        {
            var format = mandator.VeldabexSettings.Features.Trainings.MailSettings.GetParticipantListExportFormat();
            switch (format)
            {
                case ExportFormat.EXCEL:
                    return HandleExcelExport(headline, subHeadline, footer, exportFileName, participants);
                case ExportFormat.EXCEL_PDF:
                    return HandleExcelPdfExport(headline, subHeadline, footer, exportFileName, participants);
            }

            // Any format value other than EXCEL and EXCEL_PDF falls out of the switch and throws
            // here.
            throw new NotImplementedException($@"The export format '{format}' is not yet supported for participant list export.");
        }

        public static ExcelFileHandler HandleExcelExport(string headline, string subHeadline,
          string footer, string exportFileName, DataTable participants)
        {
            // Builds the DataSet first; this detaches the caller's participants table from any
            // DataSet it was in.
            DataSet dataSetToExport = GetDataSetToExport(headline, subHeadline, footer, participants);

            ExcelFileHandler excelExporter = new ExcelFileHandler(new MemoryStream())
            {
                ResultFormat = BOReports.ResultFormat.TableResult
            };

            // An extension is appended only when the name has none. For "Participants", the
            // extension of the handler's default FileName is added. For "course.a", GetExtension
            // returns ".a", so nothing is appended.
            if (string.IsNullOrEmpty(Path.GetExtension(exportFileName)))
            {
                exportFileName += Path.GetExtension(excelExporter.FileName);
            }
            excelExporter.FileName = exportFileName;
            // LoadData writes the DataSet into the handler's own DataStream, so the returned
            // handler already holds the file content.
            excelExporter.LoadData(dataSetToExport, excelExporter.DataStream);

            return excelExporter;
        }

        public static ExcelPdfFileHandler HandleExcelPdfExport(string headline, string subHeadline,
          string footer, string exportFileName, DataTable participants, bool printLandscape = true)
        {
            DataSet dataSetToExport = GetDataSetToExport(headline, subHeadline, footer, participants);

            var excelExporter = new ExcelPdfFileHandler(new MemoryStream())
            {
                ResultFormat = BOReports.ResultFormat.TableResult,
                PrintLandscape = printLandscape
            };

            if (string.IsNullOrEmpty(Path.GetExtension(exportFileName)))
            {
                exportFileName += Path.GetExtension(excelExporter.FileName);
            }
            excelExporter.FileName = exportFileName;
            excelExporter.LoadData(dataSetToExport, excelExporter.DataStream);

            return excelExporter;
        }

        private static DataSet GetDataSetToExport(string headline, string subHeadline,
          string footer, DataTable participants)
        {
            // Table order in the result is FooterTable (only when a footer is given), then the
            // headline text table, then participants.
            var exportData = new DataSet();

            //Creating DataTable for further use
            var stringTable = new DataTable();
            stringTable.Columns.Add(new DataColumn("text", typeof(string)));
            // The text table has NiceFormat false and IncludeHeaders false, so its single "text"
            // column is emitted without a header row.
            SetNiceFormat(stringTable, false); //The style must be formated left instead of having Excel to format it
            SetIncludeHeaders(stringTable, false); //The text in the table does not need column headers.

            //Headline to DataSet
            var headlineRow = stringTable.NewRow();
            headlineRow["text"] = headline;
            stringTable.Rows.Add(headlineRow);


            // Subheadlines to DataSet
            if (!string.IsNullOrEmpty(subHeadline))
            {
                // Each sub-headline line becomes its own row under the headline row.
                foreach (string subHeadlineRow in SplitAndTrimLines(subHeadline))
                {
                    var sub = stringTable.NewRow();
                    sub["text"] = subHeadlineRow;
                    stringTable.Rows.Add(sub);
                }
            }

            // Footers to DataSet
            if (!string.IsNullOrEmpty(footer))
            {
                // Clone copies the one-column schema but none of the headline rows, so the footer
                // gets an empty table of the same shape.
                DataTable footerTable = stringTable.Clone();
                footerTable.TableName = "FooterTable";

                foreach (string footerTxt in SplitAndTrimLines(footer))
                {
                    var footerRow = footerTable.NewRow();
                    footerRow["text"] = footerTxt;
                    footerTable.Rows.Add(footerRow);
                }
                // The footer table is added before the headline table.
                exportData.Tables.Add(footerTable);
            }

            // Add headline as table
            exportData.Tables.Add(stringTable);

            // This writes into the caller's table's ExtendedProperties, so the change remains
            // visible to the caller after the export.
            SetNiceFormat(participants, true); // Make sure everything is nice-formated for this table.
            // A DataTable can belong to only one DataSet, and Tables.Add throws otherwise.
            // Removing it here also takes it out of the caller's DataSet.
            if (participants.DataSet != null)
            {
                // Prevents Participant table exeption -  Table participant already belongs to another DataSet
                participants.DataSet.Tables.Remove(participants); 
            }
            exportData.Tables.Add(participants);
            return exportData;
        }

        private static IEnumerable<string> SplitAndTrimLines(string textToSplit)
        {
            // Splits on '\n' and strips a trailing '\r', so "A\r\nB" gives "A" and "B". Blank
            // lines are kept: "A\n\nB" gives three entries, and a trailing newline yields a final
            // empty entry.
            return string.IsNullOrEmpty(textToSplit) ? Enumerable.Empty<string>() : textToSplit.Split('\n').Select(s => s.TrimEnd('\r'));
        }

        private static void SetNiceFormat(DataTable tableToReceiveSetting, bool isNiceFormat)
        {
            // Setting by key when the key exists avoids Add, which throws on a duplicate key if
            // the same table is formatted twice.
            if (tableToReceiveSetting.ExtendedProperties.ContainsKey("NiceFormat"))
            {
                tableToReceiveSetting.ExtendedProperties["NiceFormat"] = isNiceFormat;
            }
            else
            {
                tableToReceiveSetting.ExtendedProperties.Add("NiceFormat", isNiceFormat);
            }
        }

        private static void SetIncludeHeaders(DataTable tableToReceiveSetting, bool doIncludeHeaders)
        {
            if (tableToReceiveSetting.ExtendedProperties.ContainsKey("IncludeHeaders"))
            {
                tableToReceiveSetting.ExtendedProperties["IncludeHeaders"] = doIncludeHeaders;
            }
            else
            {
                tableToReceiveSetting.ExtendedProperties.Add("IncludeHeaders", doIncludeHeaders);
            }
        }

        /// <summary>
        /// Writes sections separated by blank lines, in this order: headline, sub-headline rows,
        /// list name, the user table, then an optional footer. A new Exporter is created here
        /// regardless of the csvExporter passed in.
        /// </summary>
        public static Exporter HandleCSVExport(Exporter csvExporter, System.Web.HttpContext context, System.Web.UI.Page page, AppUser appUser, string exportFileName,
          string headline, System.Text.StringBuilder subHeadline, string pageFooter, string listName, DataTable dtUsers)
        {
            csvExporter = new Exporter(context, page, appUser);
            // Creates the target file with a ".csv" extension before any line is written.
            csvExporter.CreateUniqueFile(exportFileName, ".csv");

            // Create Headline (i.e. List of al participants in. ..)
            csvExporter.WriteLine(headline);

            csvExporter.WriteLine("");

            //Create Subhead lines (i.e. - Account, Period, Date, etc..)
            foreach (string row in subHeadline.ToString().Split(new[] { "\\n" }, StringSplitOptions.None))
            {
                // Rows are split on the two-character text backslash-n, not on a real newline. So
                // "Account: X\nPeriod: Y" written with a literal backslash gives two rows, while
                // real newlines stay inside one row.
                csvExporter.WriteLine(row);
            }
            csvExporter.WriteLine("");

            //create left alignt text if a table is to follow (i.e. Participants)
            csvExporter.WriteLine(listName);
            csvExporter.WriteLine("");

            //Create table.
            csvExporter.WriteDataTable(dtUsers, 0);

            //Add footer text
            if (!string.IsNullOrEmpty(pageFooter))
            {
                // The footer is surrounded by blank lines and is written only when it is
                // non-empty.
                csvExporter.WriteLine("");
                csvExporter.WriteLine(pageFooter);
                csvExporter.WriteLine("");
            }

            return csvExporter;
        }
    }
}
