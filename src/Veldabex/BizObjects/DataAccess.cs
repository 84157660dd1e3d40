using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace Veldabex.BizObjects
{
    /// <summary>
    /// Runs SQL on the DefaultDB connection through the provider that its connection string names.
    /// </summary>
    internal static class DataAccess
    {
        /// <summary>
        /// Fills one table per result set; the parameters are given as name, value, name, value, ...
        /// </summary>
        internal static DataSet Fill(string sql, params object[] parameters)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings["DefaultDB"];
            DbProviderFactory factory = DbProviderFactories.GetFactory(settings.ProviderName);
            using (DbConnection connection = factory.CreateConnection())
            using (DbCommand command = connection.CreateCommand())
            using (DbDataAdapter adapter = factory.CreateDataAdapter())
            {
                connection.ConnectionString = settings.ConnectionString;
                command.CommandText = sql;
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = (string)parameters[i];
                    parameter.Value = parameters[i + 1] ?? DBNull.Value;
                    command.Parameters.Add(parameter);
                }
                adapter.SelectCommand = command;
                DataSet result = new DataSet();
                adapter.Fill(result);
                return result;
            }
        }

        /// <summary>
        /// The first row of the first result set, or null when it has none.
        /// </summary>
        internal static DataRow FirstRow(string sql, params object[] parameters)
        {
            DataTable table = Fill(sql, parameters).Tables[0];
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }
    }
}
