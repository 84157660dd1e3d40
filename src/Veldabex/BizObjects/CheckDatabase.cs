using System;
using System.Data;

namespace Veldabex.BizObjects
{
    public static class CheckDatabase
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The version recorded in the database; null when it can't be read.
        /// </summary>
        public static string DBVersion
        {
            get
            {
                try
                {
                    DataRow row = DataAccess.FirstRow("SELECT version FROM dbversion");
                    return row?["version"].ToString();
                }
                catch (Exception e)
                {
                    log.Error("Failed to read the database version.", e);
                    return null;
                }
            }
        }
    }
}
