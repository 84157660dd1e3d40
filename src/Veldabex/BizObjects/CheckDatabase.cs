using System.Data;

namespace Veldabex.BizObjects
{
    public static class CheckDatabase
    {
        /// <summary>
        /// The version recorded in the database.
        /// </summary>
        public static string DBVersion
        {
            get
            {
                DataRow row = DataAccess.FirstRow("SELECT version FROM dbversion");
                return row?["version"].ToString();
            }
        }
    }
}
