/*
 * Reads one row's values by column name. DataRow builds every typed getter on the abstract
 * GetValue, so a subclass only supplies the lookup and HasColumn; MemoryDataRow does both with a
 * dictionary, and DataTable collects rows. The getters turn null into 0, 0.0, false or null rather
 * than throwing, while a missing column still throws through GetValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Elrezo.Sqlite
{
    /// <summary>
    /// 1行分の値を列名で読む。値は SQLite のまま long, double, string, byte[] か null。
    /// A column that the row does not have throws ArgumentException.
    /// </summary>
    public abstract class DataRow
    {
        public abstract object GetValue(string column);

        public abstract bool HasColumn(string column);

        public bool IsNull(string column)
        {
            return GetValue(column) == null;
        }

        public string GetAsString(string column)
        {
            var v = GetValue(column);
            return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public long GetAsLong(string column)
        {
            var v = GetValue(column);
            // Convert rounds a REAL to the nearest even integer, so 2.5 gives 2 and 3.5 gives 4; a
            // numeric string such as "12" parses to 12.
            return v == null ? 0L : Convert.ToInt64(v, CultureInfo.InvariantCulture);
        }

        public int GetAsInt(string column)
        {
            return (int)GetAsLong(column);
        }

        public double GetAsDouble(string column)
        {
            var v = GetValue(column);
            return v == null ? 0.0 : Convert.ToDouble(v, CultureInfo.InvariantCulture);
        }

        public float GetAsFloat(string column)
        {
            return (float)GetAsDouble(column);
        }

        public bool GetAsBool(string column)
        {
            var v = GetValue(column);
            // Text is parsed by bool.Parse, so "True" or "false" work but "1" throws; any other
            // value counts as true when its integer value is nonzero.
            if (v is string)
            {
                return bool.Parse((string)v);
            }
            return GetAsLong(column) != 0;
        }

        public byte[] GetAsBytes(string column)
        {
            return GetValue(column) as byte[];
        }
    }

    /// <summary>
    /// A row whose values are held in memory.
    /// </summary>
    public class MemoryDataRow : DataRow
    {
        readonly Dictionary<string, object> values;

        public MemoryDataRow(Dictionary<string, object> values)
        {
            // The dictionary is kept, not copied, so later changes to it show in the row.
            this.values = values;
        }

        public override bool HasColumn(string column)
        {
            return values.ContainsKey(column);
        }

        public override object GetValue(string column)
        {
            object v;
            if (!values.TryGetValue(column, out v))
            {
                throw new ArgumentException("No column " + column + " in the row");
            }
            return v;
        }
    }

    /// <summary>
    /// 問い合わせ結果。
    /// </summary>
    public class DataTable
    {
        public readonly List<DataRow> Rows = new List<DataRow>();
    }
}
