using System.Data;

namespace Veldabex.BizObjects
{
    public class AppUser
    {
        private AppUser(string logon)
        {
            Logon = logon;
        }

        /// <summary>
        /// The logon with its mandator, e.g. "tenantA\Administrator".
        /// </summary>
        public string Logon { get; }

        /// <summary>
        /// Gets the user from "mandator\logon"; null when that mandator has no such user.
        /// </summary>
        public static AppUser Get(string logon)
        {
            string[] parts = logon.Split(new[] { '\\' }, 2);
            DataRow row = DataAccess.FirstRow("SELECT u.id FROM appuser u JOIN mandator m ON m.id = u.mandator_id WHERE m.name = @mandator AND u.logon = @logon",
                "@mandator", parts[0], "@logon", parts[1]);
            return row == null ? null : new AppUser(logon);
        }
    }
}
