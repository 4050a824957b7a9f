using System;
using System.Globalization;
using System.Linq;

namespace Elrezo.Sqlite
{
    public static class SQLStringExtension
    {
        /// <summary>
        /// Formats the values into the SQL as literals: NULL, numbers as they are, booleans as 1 or 0,
        /// anything else as a quoted string with its quotes doubled.
        /// </summary>
        public static string SQLFormat(this string sql, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, sql, args.Select(ToSQLLiteral).ToArray());
        }

        static object ToSQLLiteral(object v)
        {
            if (v == null)
            {
                return "NULL";
            }
            if (v is bool)
            {
                return (bool)v ? "1" : "0";
            }
            if (v is Enum)
            {
                return Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture);
            }
            if (v is sbyte || v is byte || v is short || v is ushort || v is int || v is uint || v is long || v is ulong
                || v is float || v is double || v is decimal)
            {
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            return "'" + Convert.ToString(v, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }
    }
}
