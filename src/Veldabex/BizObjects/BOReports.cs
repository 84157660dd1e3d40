using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Veldabex.BizObjects
{
    /// <summary>
    /// Stored reports: a report row holds its SQL, whose result sets are the report's tables.
    /// </summary>
    public static class BOReports
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public enum ResultFormat
        {
            TableResult
        }

        /// <summary>
        /// The mandator's report with this codekey; null when the mandator has none.
        /// </summary>
        public static DataRow SelectReport(string codekey, Guid mandatorId)
        {
            return DataAccess.FirstRow("SELECT * FROM report WHERE codekey = @codekey AND mandator_id = @mandator", "@codekey", codekey, "@mandator", mandatorId);
        }

        public static DataRow SelectReport(Guid id)
        {
            return DataAccess.FirstRow("SELECT * FROM report WHERE id = @id", "@id", id);
        }

        /// <summary>
        /// Executes the mandator's report with the parameters written as "@name=value" items joined by "~",
        /// which override the report's stored values; null when the report is not found or fails.
        /// </summary>
        public static DataSet ExecuteReport(string codekey, string mandator, AppUser user, string parameters)
        {
            Guid mandatorId = BOMandator.MandantId(mandator);
            DataRow report = SelectReport(codekey, mandatorId);
            if (report == null)
            {
                return null;
            }
            IList<ReportParameter> reportParameters = ReportParameter.GetParameters(report);
            foreach (string item in parameters.Split(new[] { '~' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = item.IndexOf('=');
                if (equals > 0)
                {
                    ReportParameter.Set(reportParameters, item.Substring(0, equals).Trim(), item.Substring(equals + 1).Trim());
                }
            }
            return ExecuteReport(mandatorId, user, (Guid)report["id"], reportParameters);
        }

        /// <summary>
        /// Executes the report's SQL with each parameter bound as a command parameter; one table per result set.
        /// </summary>
        public static DataSet ExecuteReport(Guid mandatorId, AppUser user, Guid reportId, IList<ReportParameter> parameters)
        {
            DataRow report = DataAccess.FirstRow("SELECT sql FROM report WHERE id = @id AND mandator_id = @mandator", "@id", reportId, "@mandator", mandatorId);
            if (report == null)
            {
                return null;
            }
            log.InfoFormat("Executing report {0} as '{1}'.", reportId, user.Logon);
            try
            {
                return DataAccess.Fill(report["sql"].ToString(), parameters.SelectMany(p => new object[] { p.Name, p.Value }).ToArray());
            }
            catch (DbException e)
            {
                log.Error("The report's SQL failed.", e);
                return null;
            }
        }

        /// <summary>
        /// The id of the report's parameter set with this name; Guid.Empty when there is none.
        /// </summary>
        public static Guid GetParameterSetId(Guid reportId, Guid mandatorId, string name)
        {
            DataRow row = DataAccess.FirstRow("SELECT id FROM parameter_set WHERE report_id = @report AND mandator_id = @mandator AND name = @name",
                "@report", reportId, "@mandator", mandatorId, "@name", name);
            if (row == null)
            {
                log.WarnFormat("Parameter set '{0}' not found.", name);
                return Guid.Empty;
            }
            return (Guid)row["id"];
        }

        /// <summary>
        /// Sets the parameters to the values that the parameter set stores.
        /// </summary>
        public static void ApplyParameterSet(Guid parameterSetId, IList<ReportParameter> parameters)
        {
            foreach (DataRow row in DataAccess.Fill("SELECT name, value FROM parameter_set_value WHERE parameter_set_id = @id", "@id", parameterSetId).Tables[0].Rows)
            {
                ReportParameter.Set(parameters, row["name"].ToString(), row["value"] as string);
            }
        }
    }
}
