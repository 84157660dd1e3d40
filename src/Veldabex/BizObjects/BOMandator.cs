using System;
using System.Data;

namespace Veldabex.BizObjects
{
    public static class BOMandator
    {
        /// <summary>
        /// The id of the mandator with this name; Guid.Empty when there is none.
        /// </summary>
        public static Guid MandantId(string name)
        {
            DataRow row = DataAccess.FirstRow("SELECT id FROM mandator WHERE name = @name", "@name", name);
            return row == null ? Guid.Empty : (Guid)row["id"];
        }
    }
}
