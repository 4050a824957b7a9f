using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Elrezo.Sqlite
{
    /// <summary>
    /// An open SQLite connection. The values given after the SQL are bound to @p0, @p1, ... in
    /// order.
    /// </summary>
    public class Database
    {
        SqliteConnection connection;

        public Database(string path)
        {
            var dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            var builder = new SqliteConnectionStringBuilder();
            builder.DataSource = path;
            builder.Pooling = false;
            connection = new SqliteConnection(builder.ToString());
            connection.Open();
        }

        SqliteCommand Command(string sql, object[] parameters)
        {
            if (connection == null)
            {
                throw new InvalidOperationException("The database is closed");
            }
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < parameters.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, parameters[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// A reader over the result; Next moves to each row in turn. Dispose it when done.
        /// </summary>
        public DataReader ExecuteQuery(string sql, params object[] parameters)
        {
            var command = Command(sql, parameters);
            return new DataReader(command, command.ExecuteReader());
        }

        /// <summary>
        /// The whole result read into a table.
        /// </summary>
        public DataTable ExecuteQuery2(string sql, params object[] parameters)
        {
            var table = new DataTable();
            using (var reader = ExecuteQuery(sql, parameters))
            {
                while (reader.Next())
                {
                    table.Rows.Add(reader.ToRow());
                }
            }
            return table;
        }

        /// <summary>
        /// Runs a statement and gives the number of rows it changed.
        /// </summary>
        public int ExecuteNonQuery(string sql, params object[] parameters)
        {
            using (var command = Command(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        public long LastInsertRowId
        {
            get
            {
                using (var command = Command("SELECT last_insert_rowid()", new object[0]))
                {
                    return (long)command.ExecuteScalar();
                }
            }
        }

        public void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection.Dispose();
                connection = null;
            }
        }
    }
}
