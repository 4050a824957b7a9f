/*
 * Wraps a SqliteDataReader and the command that produced it, and reads the current row's columns
 * by name. Column names are mapped to ordinals once, ignoring case. Next advances to the next row,
 * GetValue reads from the current row, and ToRow copies that row into a MemoryDataRow that
 * outlives the reader. Dispose releases both the reader and the command.
 */
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;

namespace Elrezo.Sqlite
{
    /// <summary>
    /// 問い合わせ結果を1行ずつ読む。Next で次の行に進み、その行の値を列名で読む。
    /// </summary>
    public class DataReader : DataRow, IDisposable
    {
        readonly SqliteCommand command;
        readonly SqliteDataReader reader;
        readonly Dictionary<string, int> ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public DataReader(SqliteCommand command, SqliteDataReader reader)
        {
            this.command = command;
            this.reader = reader;
            for (int i = 0; i < reader.FieldCount; i++)
            {
                var name = reader.GetName(i);
                // When two result columns share a name, ignoring case, the first one wins. In a
                // join that returns two Id columns, GetValue("id") reads the earlier one.
                if (!ordinals.ContainsKey(name))
                {
                    ordinals[name] = i;
                }
            }
        }

        /// <summary>
        /// Moves to the next row; false when there is none.
        /// </summary>
        public bool Next()
        {
            return reader.Read();
        }

        public override bool HasColumn(string column)
        {
            return ordinals.ContainsKey(column);
        }

        public override object GetValue(string column)
        {
            int i;
            if (!ordinals.TryGetValue(column, out i))
            {
                throw new ArgumentException("No column " + column + " in the result");
            }
            // A database NULL becomes C# null rather than DBNull. Reading before the first Next,
            // or after Next has returned false, throws from the underlying reader.
            return reader.IsDBNull(i) ? null : reader.GetValue(i);
        }

        /// <summary>
        /// The current row's values, kept after the reader moves on.
        /// </summary>
        public DataRow ToRow()
        {
            var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in ordinals)
            {
                // Only the first column of each name is copied, matching what GetValue reads.
                values[pair.Key] = reader.IsDBNull(pair.Value) ? null : reader.GetValue(pair.Value);
            }
            return new MemoryDataRow(values);
        }

        public void Dispose()
        {
            // The reader is disposed before the command that produced it.
            reader.Dispose();
            command.Dispose();
        }
    }
}
