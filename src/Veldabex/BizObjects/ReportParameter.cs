using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Veldabex.BizObjects
{
    /// <summary>
    /// A report parameter, named as the report's SQL uses it (e.g. "@from"), with its value as text.
    /// </summary>
    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; set; }

        /// <summary>
        /// The parameters stored for the report, with their default values.
        /// </summary>
        public static IList<ReportParameter> GetParameters(DataRow report)
        {
            return DataAccess.Fill("SELECT name, value FROM report_parameter WHERE report_id = @id", "@id", (Guid)report["id"]).Tables[0].Rows
                .Cast<DataRow>().Select(row => new ReportParameter(row["name"].ToString(), row["value"] as string)).ToList();
        }

        /// <summary>
        /// Sets the value of the parameter with this name, in any case, or adds the parameter when the list has none.
        /// </summary>
        internal static void Set(IList<ReportParameter> parameters, string name, string value)
        {
            ReportParameter parameter = parameters.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (parameter == null)
            {
                parameters.Add(new ReportParameter(name, value));
            }
            else
            {
                parameter.Value = value;
            }
        }
    }
}
