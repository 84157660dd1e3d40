/*
 * Runs the built reporter.exe under mono as a separate process and checks its exit codes, console
 * output and output files, against rows the static constructor loads into the database that
 * reporter.exe's own config names. Arguments are an optional "-c" for CSV, mandator, codekey,
 * output file, then inline parameters or a parameter set name and an optional "-encoding=". Each
 * test writes its own temp file, so tests share only the seeded rows.
 */
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ClosedXML.Excel;
using Npgsql;
using Veldabex.BizObjects;
using Veldabex.Export;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built reporter.exe with its own config against the database that .ci/run creates.
    /// </summary>
    public class ReporterTests
    {
        /// <summary>
        /// OpenExeConfiguration reads the ".config" file beside this path, so the tests seed the
        /// same database the reporter uses.
        /// </summary>
        private static readonly string Reporter = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "reporter.exe");

        // tenantA has a user and the reports; tenantB has a user and a report of its own; tenantC has no user.
        private const string Data = @"
TRUNCATE mandator, appuser, report, report_parameter, parameter_set, parameter_set_value;
DROP TABLE IF EXISTS person;
CREATE TABLE person (name text, born date);
INSERT INTO person VALUES ('Anna Müller', '1990-05-01'), ('Bernd Groß', '1985-11-30');
INSERT INTO mandator VALUES ('a0000000-0000-0000-0000-000000000000', 'tenantA'), ('b0000000-0000-0000-0000-000000000000', 'tenantB'),
    ('c0000000-0000-0000-0000-000000000000', 'tenantC');
INSERT INTO appuser (mandator_id, logon) VALUES ('a0000000-0000-0000-0000-000000000000', 'Administrator'), ('b0000000-0000-0000-0000-000000000000', 'Administrator');
INSERT INTO report (id, mandator_id, codekey, sql, exportMultipleTablesToSheets) VALUES
    ('a0000000-0000-0000-0000-000000000001', 'a0000000-0000-0000-0000-000000000000', 'people',
     'SELECT name, born FROM person WHERE name LIKE @name AND born >= CAST(@from AS date) ORDER BY name', 0),
    ('a0000000-0000-0000-0000-000000000002', 'a0000000-0000-0000-0000-000000000000', 'sheets', 'SELECT name FROM person ORDER BY name; SELECT count(*) AS total FROM person', 1),
    ('a0000000-0000-0000-0000-000000000003', 'a0000000-0000-0000-0000-000000000000', 'sheet', 'SELECT name FROM person ORDER BY name; SELECT count(*) AS total FROM person', 0),
    ('b0000000-0000-0000-0000-000000000001', 'b0000000-0000-0000-0000-000000000000', 'other', 'SELECT 1 AS one', 0);
INSERT INTO report_parameter VALUES ('a0000000-0000-0000-0000-000000000001', '@name', '%'), ('a0000000-0000-0000-0000-000000000001', '@from', '1900-01-01');
INSERT INTO parameter_set VALUES ('a0000000-0000-0000-0000-000000000004', 'a0000000-0000-0000-0000-000000000001', 'a0000000-0000-0000-0000-000000000000', 'bernd');
INSERT INTO parameter_set_value VALUES ('a0000000-0000-0000-0000-000000000004', '@name', 'Bernd%');";

        /// <summary>
        /// A static constructor runs once, before the first test of the class; the script truncates
        /// the tables it fills and recreates person, so every run starts from the same rows.
        /// </summary>
        static ReporterTests()
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(Reporter);
            using (NpgsqlConnection connection = new NpgsqlConnection(config.ConnectionStrings.ConnectionStrings["DefaultDB"].ConnectionString))
            using (NpgsqlCommand command = new NpgsqlCommand(Data, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        private static int Run(out string output, params string[] args)
        {
            // Each argument is wrapped in double quotes so one holding spaces stays a single
            // argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", string.Join(" ", new[] { Reporter }.Concat(args).Select(arg => "\"" + arg + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string OutputFile(string extension)
        {
            // A new GUID name means the file doesn't exist yet, which the failure test relies on.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        private static string Rows(IXLWorksheet sheet)
        {
            // Reads column 1 up to the last used row; an empty row gives an empty string, so "||"
            // marks the blank row between stacked tables.
            return string.Join("|", Enumerable.Range(1, sheet.LastRowUsed().RowNumber()).Select(row => sheet.Cell(row, 1).GetString()));
        }

        [Fact]
        public void WritesTheReportAsExcelWithASheetPerTableOnlyWhenFlagged()
        {
            string file = OutputFile(".xlsx");
            Assert.Equal(0, Run(out _, "tenantA", "people", file));
            using (XLWorkbook workbook = new XLWorkbook(file))
            {
                IXLWorksheet sheet = workbook.Worksheets.Single();
                Assert.Equal("name|Anna Müller|Bernd Groß", Rows(sheet));
                // The date column arrives as a real date cell, not text.
                Assert.Equal(new DateTime(1990, 5, 1), sheet.Cell(2, 2).GetDateTime());
            }
            // The same path is overwritten; 'sheets' has exportMultipleTablesToSheets 1 and gets a
            // sheet per result set, while 'sheet' with 0 stacks both on one sheet.
            Assert.Equal(0, Run(out _, "tenantA", "sheets", file));
            using (XLWorkbook workbook = new XLWorkbook(file))
            {
                Assert.Equal(new[] { "name|Anna Müller|Bernd Groß", "total|2" }, workbook.Worksheets.Select(Rows));
            }
            Assert.Equal(0, Run(out _, "tenantA", "sheet", file));
            using (XLWorkbook workbook = new XLWorkbook(file))
            {
                Assert.Equal("name|Anna Müller|Bernd Groß||total|2", Rows(workbook.Worksheets.Single()));
            }
        }

        [Fact]
        public void WritesCsvInTheGivenEncodingElseUtf8()
        {
            string file = OutputFile(".csv");
            // The raw bytes are checked, then decoded as code page 1252, so the text matches only
            // if written in that encoding; "\n" line ends follow from WriteLine where the newline
            // is "\n".
            Assert.Equal(0, Run(out _, "-c", "tenantA", "people", file, "-encoding=1252"));
            byte[] bytes = File.ReadAllBytes(file);
            Assert.Contains((byte)0xFC, bytes);
            Assert.StartsWith("name;born\nAnna Müller;", Encoding.GetEncoding(1252).GetString(bytes));
            Assert.Equal(0, Run(out _, "-c", "tenantA", "people", file));
            // Without "-encoding" the file must be valid UTF-8, which the strict decoder enforces;
            // a leading byte-order mark is ignored.
            Assert.StartsWith("name;born\nAnna Müller;", File.ReadAllText(file, new UTF8Encoding(false, true)).TrimStart('\uFEFF'));
        }

        [Fact]
        public void InlineParametersFilterAndAValueWithSpacesArrivesWhole()
        {
            string file = OutputFile(".csv");
            // The name value arrives as two arguments; the single matching row shows they are
            // joined again with a space, and LIKE without a wildcard then matches the full name
            // exactly.
            Assert.Equal(0, Run(out _, "-c", "tenantA", "people", file, "@from=1980-01-01~@name=Anna", "Müller"));
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("Anna Müller;", lines[1]);
            // Only @from is given, so @name keeps its stored default '%' and the later date alone
            // leaves header and one row.
            Assert.Equal(0, Run(out _, "-c", "tenantA", "people", file, "@from=1989-01-01"));
            Assert.Equal(2, File.ReadAllLines(file).Length);
        }

        [Fact]
        public void AParameterSetRunsTheReportWithItsStoredValues()
        {
            string file = OutputFile(".csv");
            // A trailing argument without "=" names a stored parameter set, which overrides @name
            // with a prefix pattern while @from keeps its default.
            Assert.Equal(0, Run(out _, "-c", "tenantA", "people", file, "bernd"));
            string[] lines = File.ReadAllLines(file);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("Bernd Groß;", lines[1]);
        }

        [Fact]
        public void BadArgumentsExitWithOneAndWhatIsNotFoundWithTwo()
        {
            string file = OutputFile(".xlsx");
            // Exit 1: output file missing, an unknown option before the mandator, or one after the
            // file.
            Assert.Equal(1, Run(out _, "tenantA", "people"));
            Assert.Equal(1, Run(out _, "-x", "tenantA", "people", file));
            Assert.Equal(1, Run(out _, "tenantA", "people", file, "-unknown"));
            // Exit 2 with the reason on standard output: unknown mandator, a mandator without a
            // user, or a codekey that exists only for another mandator, since reports are looked
            // up by codekey and mandator together.
            Assert.Equal(2, Run(out string output, "nobody", "people", file));
            Assert.Contains("Mandator 'nobody' not found.", output);
            Assert.Equal(2, Run(out output, "tenantC", "people", file));
            Assert.Contains("Failed to instantiate an AppUser object", output);
            Assert.Equal(2, Run(out output, "tenantA", "other", file));
            Assert.Contains("Report with codekey 'other' for mandator 'tenantA' not found.", output);
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void CsvQuotesValuesHoldingTheSeparatorAQuoteOrALineBreak()
        {
            DataTable table = new DataTable();
            foreach (string column in new[] { "a", "b", "c", "d" })
            {
                table.Columns.Add(column);
            }
            table.Rows.Add("x;y", "say \"hi\"", "two\nlines", "plain");
            DataSet data = new DataSet();
            data.Tables.Add(table);
            // With no encoding the factory falls back to UTF-8, whose StreamWriter starts the
            // empty stream with a byte-order mark.
            IFileHandler handler = FileHandlerFactory.GetObject(Helper.ExportFormat.CSV, data, BOReports.ResultFormat.TableResult, false);
            // Worked case: x;y is quoted for its separator, say "hi" becomes "say ""hi""" with
            // quotes doubled, the line break is quoted, plain stays bare.
            Assert.Equal("\uFEFFa;b;c;d\n\"x;y\";\"say \"\"hi\"\"\";\"two\nlines\";plain\n", Encoding.UTF8.GetString(handler.DataStream.ToArray()));
        }
    }
}
