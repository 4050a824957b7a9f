/*
 * Reads and writes one table's rows as objects of T, building SQL from the converter's TableName
 * and Columns and running it on the Database reached through db. Names are double-quoted, and
 * values are bound as @p0, @p1, ... in the order each method collects them. Insert and
 * UpdateOrInsert share Write, which leaves out an auto-increment key that is null or 0 and then
 * copies the new row id back into the object. Update and Delete match rows on every primary-key
 * column, while GetByPK compares only the first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Elrezo.Sqlite
{
    /// <summary>
    /// 1つのテーブルの読み書き。行とオブジェクトの変換は Converter が行う。
    /// Values always go to SQLite as parameters. An auto-increment key left at 0 is given by SQLite
    /// on insert and written back to the object.
    /// </summary>
    public class TableOperation<T>
    {
        readonly DB db;
        readonly TableConverter<T> converter;

        public TableOperation(DB db, TableConverter<T> converter)
        {
            this.db = db;
            this.converter = converter;
        }

        public TableConverter<T> Converter
        {
            get { return converter; }
        }

        string Table
        {
            get { return Quote(converter.TableName); }
        }

        static string Quote(string name)
        {
            // Embedded quotes are doubled, so a name my"t becomes "my""t".
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        TableColumn[] Keys
        {
            get
            {
                var keys = converter.Columns.Where(c => c.IsPrimary).ToArray();
                if (keys.Length == 0)
                {
                    throw new InvalidOperationException("No primary key in " + converter.TableName);
                }
                return keys;
            }
        }

        public void CreateTable()
        {
            var columns = converter.Columns;
            var keys = columns.Where(c => c.IsPrimary).ToArray();
            var definitions = columns.Select(c => {
                var d = Quote(c.Name) + " " + c.SqlType;
                // A single key is declared inline so that it can carry AUTOINCREMENT; several keys
                // become one table-level PRIMARY KEY clause, and a table with none gets no key.
                if (keys.Length == 1 && c.IsPrimary)
                {
                    d += " PRIMARY KEY";
                    if (c.AutoIncrement)
                    {
                        d += " AUTOINCREMENT";
                    }
                }
                return d;
            }).ToList();
            if (keys.Length > 1)
            {
                definitions.Add("PRIMARY KEY (" + string.Join(", ", keys.Select(c => Quote(c.Name))) + ")");
            }
            db.Database.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS " + Table + " (" + string.Join(", ", definitions) + ")");
        }

        public void DropTable()
        {
            db.Database.ExecuteNonQuery("DROP TABLE IF EXISTS " + Table);
        }

        /// <summary>
        /// The row whose primary key is pk, or null (the default of T) when there is none.
        /// </summary>
        public T GetByPK(object pk)
        {
            // Only the first primary-key column is compared, and Keys throws when the converter
            // has no key.
            var list = Select("SELECT * FROM " + Table + " WHERE " + Quote(Keys[0].Name) + " = @p0", pk);
            return list.Count > 0 ? list[0] : default(T);
        }

        public List<T> GetAll()
        {
            return Select("SELECT * FROM " + Table);
        }

        /// <summary>
        /// Runs the query and converts each row it gives.
        /// </summary>
        public List<T> Select(string sql, params object[] parameters)
        {
            var list = new List<T>();
            using (var reader = db.Database.ExecuteQuery(sql, parameters))
            {
                while (reader.Next())
                {
                    // FromRow skips columns the query did not return, so a narrower SELECT leaves
                    // those fields at their constructor values.
                    list.Add(converter.FromRow(reader));
                }
            }
            return list;
        }

        bool NeedsNewKey(TableColumn[] columns, object[] values, out int index)
        {
            index = Array.FindIndex(columns, c => c.AutoIncrement);
            // Only the first auto-increment column is checked; its key counts as unset when null
            // or 0, so an id of 0 asks SQLite for a new one, while 5 is written as 5.
            return index >= 0 && (values[index] == null || Convert.ToInt64(values[index], CultureInfo.InvariantCulture) == 0);
        }

        void Write(string verb, T obj)
        {
            var columns = converter.Columns;
            var values = converter.ToRow(obj);
            int keyIndex;
            bool newKey = NeedsNewKey(columns, values, out keyIndex);
            var names = new List<string>();
            var args = new List<object>();
            for (int i = 0; i < columns.Length; i++)
            {
                if (newKey && i == keyIndex)
                {
                    continue;
                }
                names.Add(Quote(columns[i].Name));
                args.Add(values[i]);
            }
            // Placeholders are numbered after the skip, so they match args one to one: with
            // columns id (new key), name and score the SQL is INSERT INTO "T" ("name", "score")
            // VALUES (@p0, @p1).
            var placeholders = Enumerable.Range(0, args.Count).Select(i => "@p" + i);
            db.Database.ExecuteNonQuery(verb + " INTO " + Table + " (" + string.Join(", ", names) + ") VALUES (" + string.Join(", ", placeholders) + ")", args.ToArray());
            if (newKey)
            {
                // This is read straight after the insert on the same connection, so it gives this
                // row's id.
                converter.SetAutoIncrementKey(obj, db.Database.LastInsertRowId);
            }
        }

        public void Insert(T obj)
        {
            Write("INSERT", obj);
        }

        /// <summary>
        /// Writes every column of the row that has obj's primary key; gives the number of rows
        /// changed.
        /// </summary>
        public int Update(T obj)
        {
            var columns = converter.Columns;
            var values = converter.ToRow(obj);
            var sets = new List<string>();
            var args = new List<object>();
            for (int i = 0; i < columns.Length; i++)
            {
                if (!columns[i].IsPrimary)
                {
                    // Set values take the first parameter numbers and key values follow, so id,
                    // name and score with key id give SET "name" = @p0, "score" = @p1 WHERE "id" =
                    // @p2.
                    sets.Add(Quote(columns[i].Name) + " = @p" + args.Count);
                    args.Add(values[i]);
                }
            }
            var wheres = new List<string>();
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i].IsPrimary)
                {
                    wheres.Add(Quote(columns[i].Name) + " = @p" + args.Count);
                    args.Add(values[i]);
                }
            }
            if (wheres.Count == 0)
            {
                throw new InvalidOperationException("No primary key in " + converter.TableName);
            }
            // The key check comes first, so a table without a key throws even when there is
            // nothing to set; a table of key columns only returns 0 without running SQL.
            if (sets.Count == 0)
            {
                return 0;
            }
            return db.Database.ExecuteNonQuery("UPDATE " + Table + " SET " + string.Join(", ", sets) + " WHERE " + string.Join(" AND ", wheres), args.ToArray());
        }

        /// <summary>
        /// Replaces the row with obj's primary key, or inserts it.
        /// </summary>
        public void UpdateOrInsert(T obj)
        {
            // With a key left at 0, Write drops it, and this inserts a new row instead of
            // replacing one.
            Write("INSERT OR REPLACE", obj);
        }

        public int Delete(T obj)
        {
            var columns = converter.Columns;
            var values = converter.ToRow(obj);
            var wheres = new List<string>();
            var args = new List<object>();
            for (int i = 0; i < columns.Length; i++)
            {
                if (columns[i].IsPrimary)
                {
                    wheres.Add(Quote(columns[i].Name) + " = @p" + args.Count);
                    args.Add(values[i]);
                }
            }
            if (wheres.Count == 0)
            {
                throw new InvalidOperationException("No primary key in " + converter.TableName);
            }
            // Gives the number of rows SQLite deleted, 0 when no row has obj's key.
            return db.Database.ExecuteNonQuery("DELETE FROM " + Table + " WHERE " + string.Join(" AND ", wheres), args.ToArray());
        }
    }
}
