/*
 * Part of a static factory: a private helper that builds a new Holder on every call.
 */
using System.Data.SqlClient;
using System.Data.Common;
using App.Factories;

namespace App.Factories
{
    internal static partial class ObjectFactory
    {
        private static Holder CreateHolder()
        {
            return new Holder();
        }
    }
}
