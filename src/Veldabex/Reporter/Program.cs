/*
 * Command-line tool that runs one report for a mandator and saves the result as an Excel file, or
 * as CSV when "-c" is given. Main parses an optional switch argument, the three required
 * positional arguments and any "-encoding=" options, then joins the rest into either inline report
 * parameters or a parameter-set name. It resolves the mandator, the reporting user and the UI
 * culture, loads the report row, executes the report and passes the result to a writer. Exit code
 * 1 marks argument errors and 2 marks lookup or execution failures; success and the help screen
 * leave 0.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Data;

using Veldabex.BizObjects;

using Veldabex.Reporter;
using Veldabex.Export;

namespace Veldabex.Reporter
{
    class Program
    {
		private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        static void Help()
        {
            Console.WriteLine("Reporter: Executes VELDABEX reports and stores the result into an output file.");
            Console.WriteLine("");
            Console.WriteLine("Usage:");
            Console.WriteLine("\treporter [-c] mandator codekey outputfile [-encoding=xxx] [parameterset]");
            Console.WriteLine("");
            Console.WriteLine("\t-c: create csv files, xsl is default");
            Console.WriteLine("\tmandator: mandator name");
            Console.WriteLine("\tcodekey: codekey of the report");
            Console.WriteLine("\toutputfile: filename of the output");
            Console.WriteLine("\t-encoding=xxx, xxx is either the codepage or encoding name");
            Console.WriteLine("\tparameterset: name of the parameter set to be executed");
            Console.WriteLine("");
            // Help always sets exit code 0; error paths set 1 after calling it.
            Environment.ExitCode = 0;
        }

        static void Main(string[] args)
        {
			log.InfoFormat("Reporter version {0} started.", System.Reflection.Assembly.GetCallingAssembly().GetName().Version.ToString());
			log.InfoFormat("Database ({0}) has version {1}", System.Configuration.ConfigurationManager.ConnectionStrings["DefaultDB"]?.Name, BizObjects.CheckDatabase.DBVersion);
            string commandLine = null;
            // The joined command line is used only for the log entry below.
            foreach (string arg in args)
            {
                if (commandLine == null)
                {
                    commandLine = arg;
                }
                else
                {
                    commandLine += " " + arg;
                }
            }
            log.InfoFormat("Command line is '{0}'", commandLine);
            #region Setup parameters.
            bool isCSV = false;
            Encoding csvEncoding = Encoding.UTF8;
            if (args.GetLength(0) == 0)
            {
                Help();
                return;
            }
            // Mandator, codekey and output file are required, so fewer than three arguments is an
            // error.
            if (args.GetLength(0) < 3)
            {
				log.InfoFormat("Too few command line arguments."); 
				Help();
                Environment.ExitCode = 1;
                return;
            }
            int index = 0;
            // Only the first argument is examined for switches; when present, it shifts the
            // positional arguments by one, so four are needed.
            if (args[index].StartsWith("-"))
            {
                if (args.GetLength(0) < 4)
                {
					log.InfoFormat("Too few command line arguments."); 
					Help();
                    Environment.ExitCode = 1;
                    return;
                }
                // Each character after the dash is a separate switch, so "-cc" is accepted but
                // "-cx" fails on 'x'.
                string switcharg = args[0].Substring(1);
                if (switcharg == string.Empty)
                {
					log.InfoFormat("empty switches list."); 
					Help();
                    Environment.ExitCode = 1;
                    return;
                }
                foreach (char switchChar in switcharg)
                {
                    switch (switchChar)
                    {
                    case 'c':
                        isCSV = true;
                        break;
                    default:
						log.InfoFormat("unknown switch '{0}'", switchChar); 
						Help();
                        Environment.ExitCode = 1;
                        return;
                    }
                }
                index++;
            }
            string mandator = args[index++];
            string report = args[index++];
            string outputfile = args[index++];
            // Dash options are read only directly after the output file; the first non-dash
            // argument ends this loop.
            while (index < args.GetLength(0) && args[index].StartsWith("-"))
            {
                string optionvalue = args[index++];
                // The prefix check ignores case, but the value is taken from the original text.
                // The encoding is ignored entirely unless CSV output was chosen.
                if (optionvalue.ToLower().StartsWith("-encoding="))
                {
                    if (isCSV)
                    {
                        string value = optionvalue.Substring("-encoding=".Length);
                        try
                        {
                            // The value is tried first as a code page, for example "1252", and
                            // then, if int.Parse fails, as a name such as "utf-8". A failure in
                            // the name lookup is not caught.
                            csvEncoding = Encoding.GetEncoding(int.Parse(value));
                        }
                        catch
                        {
                            csvEncoding = Encoding.GetEncoding(value);
                        }
                    }
                }
                else
                {
                    // Unknown options go to the console without the help text and exit with code
                    // 1.
                    Console.WriteLine("Unknown parameter {0}", optionvalue);
                    Environment.ExitCode = 1;
                    return;
                }
            }
            #endregion
            string reportParams = string.Empty;
            string paramSetName = null;

            while (index < args.GetLength(0))
            {
                if (reportParams != string.Empty)
                    reportParams += " ";
                // All remaining arguments are joined with single spaces into one parameter string.
                reportParams += args[index++];
            }
            // Text without '@' or '~' is taken as a parameter-set name. An empty string also lands
            // here, but IsNullOrEmpty below still sends it down the inline-parameter path.
            if(!reportParams.Contains("@") && !reportParams.Contains("~"))
            {
                // Only a parameter exist
                paramSetName = reportParams;
            }
            #region Load mandator
			log.InfoFormat("Loading mandator '" + mandator + "'.");
            // Guid.Empty signals that no mandator matched the name.
            Guid mandatorId = BOMandator.MandantId(mandator);
            if (mandatorId.Equals(Guid.Empty))
            {
                log.InfoFormat("Mandator '{0}' not found.", mandator);
                Environment.ExitCode = 2;
                return;
            }
            #endregion
            #region Load user
			// The logon is built as mandator, a backslash, then the configured user, falling back
			// to "Administrator".
			string user = System.Configuration.ConfigurationManager.AppSettings["ReportingUserLogon"] ?? "Administrator";
            AppUser appUser;
            try
            {          
                appUser = BizObjects.AppUser.Get(mandator + "\\" + user);
                if (appUser == null)
                {
					log.ErrorFormat("Failed to instantiate an AppUser object for '{0}'", user);
                    Environment.ExitCode = 2;           
                    return;
                }
            }
            catch (Exception e)
            {
                log.Error("Exception occurred when trying to retrieve user '" + user + "'" , e);
                Environment.ExitCode = 2;           
                return;
            }
            try
            {
                // The culture is taken as a numeric culture id from "languageId". A missing key or
                // a bad number is swallowed, and the current culture remains.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(int.Parse(System.Configuration.ConfigurationManager.AppSettings["languageId"]));
            }
            catch
            {
            }
            #endregion
            #region Load report
			log.InfoFormat("Loading report '{0}'.", report);
            DataRow reportRow = BOReports.SelectReport(report, mandatorId);
            if (reportRow == null)
            {
                log.InfoFormat("Report with codekey '{0}' for mandator '{1}' not found.", report, mandator);
                Environment.ExitCode = 2;
                return;
            }
            // The row found by codekey is reloaded by its id, and later steps use this reloaded
            // row; its result is not checked for null.
            reportRow = BOReports.SelectReport(new Guid(reportRow["id"].ToString()));
            #endregion
            #region Run report
            DataSet res = null;
            if (string.IsNullOrEmpty(paramSetName))
            {
				log.InfoFormat("Executing report '{0}' with parameters: {1}.", report, reportParams);
                res = BOReports.ExecuteReport(report, mandator, appUser, reportParams);
            }
            else
            {
				log.InfoFormat("Executing report '{0}' with parameter set: {1}.", report, paramSetName);
                // This direct cast requires the "id" column to hold a Guid, unlike the string
                // parse above.
                Guid id = (Guid)reportRow["id"];
                IList<ReportParameter> parameters = ReportParameter.GetParameters(reportRow);
                // The named set's values are applied to the parameter list read from the report
                // row, and that same list is then executed.
                BOReports.ApplyParameterSet(BOReports.GetParameterSetId(id, mandatorId, paramSetName), parameters);
                res = BOReports.ExecuteReport(mandatorId, appUser, id, parameters);
            }
            #endregion
            if (res == null)
            {
                log.InfoFormat("Report with codekey '{0}' for mandator '{1}' not executed.", report, mandator);
                Environment.ExitCode = 2;
                return;
            }
            // A result with no tables is logged only, and the exit code stays 0.
            if (res.Tables.Count > 0)
            {
				log.InfoFormat("Writing report to file '{0}'", outputfile); 
				IDataWriter writer;
                if (isCSV)
                {
                    writer = new CsvWriter(reportRow, csvEncoding);
                }
                else
                {
                    writer = new ExcelWriter(reportRow);
                }

                // Data must be stored before Save, because Save builds the file from the stored
                // DataSet.
                writer.WriteDataTables(res);
                writer.Save(outputfile);
            }
            else
            {
                log.Info("The report returned no result.");
            }
            log.InfoFormat("Done.");
        }
    }
}
