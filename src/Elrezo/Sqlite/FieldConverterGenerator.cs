/*
 * Maps a class's public instance fields to a SQLite table by reflection. FieldConverterGenerator
 * hands out a FieldTableConverter, whose constructor reads the attributes once and fills two
 * parallel arrays, fields and columns, so index i of each describes the same field. FromRow, ToRow
 * and SetAutoIncrementKey walk those arrays in step, which is why ToRow's values follow the order
 * of Columns. Text and numbers cross as SQLite values, enums as integers and DateTime as text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Elrezo.Sqlite
{
    /// <summary>
    /// 公開フィールドを列とする変換オブジェクトを生成する。
    /// The table is ClassInfoAttribute.TableName or the class name; IgnoreAttribute.IgnoreInDB leaves
    /// a field out and FieldInfoAttirbute.NameForDB renames its column. The primary key is the field
    /// marked Key(IsPrimary = true), else a field named id.
    /// </summary>
    public class FieldConverterGenerator : ConverterGenerator
    {
        ConverterRepository repository;

        public void SetConverterRepository(ConverterRepository repo)
        {
            this.repository = repo;
        }

        /// <summary>
        /// Each call builds a new converter and so reads the attributes again.
        /// </summary>
        public TableConverter<T> GenerateConverter<T>()
        {
            return new FieldTableConverter<T>();
        }
    }

    public class FieldTableConverter<T> : TableConverter<T>
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        readonly string tableName;
        readonly TableColumn[] columns;
        readonly FieldInfo[] fields;

        public FieldTableConverter()
        {
            var type = typeof(T);
            var classInfo = (ClassInfoAttribute)Attribute.GetCustomAttribute(type, typeof(ClassInfoAttribute));
            tableName = classInfo != null && !string.IsNullOrEmpty(classInfo.TableName) ? classInfo.TableName : type.Name;

            var fieldList = new List<FieldInfo>();
            var columnList = new List<TableColumn>();
            var all = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            // This is computed before the loop because once any field carries Key(IsPrimary =
            // true), a field named id is no longer a key by default.
            bool hasKey = all.Any(f => {
                var k = (KeyAttribute)Attribute.GetCustomAttribute(f, typeof(KeyAttribute));
                return k != null && k.IsPrimary;
            });
            foreach (var field in all)
            {
                var ignore = (IgnoreAttribute)Attribute.GetCustomAttribute(field, typeof(IgnoreAttribute));
                if (ignore != null && ignore.IgnoreInDB)
                {
                    continue;
                }
                var info = (FieldInfoAttirbute)Attribute.GetCustomAttribute(field, typeof(FieldInfoAttirbute));
                var name = info != null && !string.IsNullOrEmpty(info.NameForDB) ? info.NameForDB : field.Name;
                var key = (KeyAttribute)Attribute.GetCustomAttribute(field, typeof(KeyAttribute));
                // The fallback compares the C# field name, not the renamed column, and without a
                // Key attribute the column can't be auto-increment.
                bool primary = hasKey ? key != null && key.IsPrimary : field.Name == "id";
                bool autoIncrement = primary && key != null && key.AutoIncrement;
                fieldList.Add(field);
                // An ignored field is skipped before this point, so its type never needs a SQLite
                // mapping; any other unmapped type makes the constructor throw.
                columnList.Add(new TableColumn(name, SqlType(field.FieldType), primary, autoIncrement));
            }
            fields = fieldList.ToArray();
            columns = columnList.ToArray();
        }

        public string TableName
        {
            get { return tableName; }
        }

        public TableColumn[] Columns
        {
            get { return columns; }
        }

        static string SqlType(Type t)
        {
            // Nullable fields map as their underlying type, so int? is INTEGER like int.
            t = Nullable.GetUnderlyingType(t) ?? t;
            if (t.IsEnum || t == typeof(long) || t == typeof(int) || t == typeof(short) || t == typeof(byte)
                || t == typeof(sbyte) || t == typeof(uint) || t == typeof(ushort) || t == typeof(ulong) || t == typeof(bool))
            {
                return "INTEGER";
            }
            if (t == typeof(double) || t == typeof(float) || t == typeof(decimal))
            {
                return "REAL";
            }
            if (t == typeof(string) || t == typeof(DateTime))
            {
                return "TEXT";
            }
            if (t == typeof(byte[]))
            {
                return "BLOB";
            }
            throw new NotSupportedException("No SQLite column type for " + t + " in " + typeof(T));
        }

        /// <summary>
        /// Columns missing from the row leave the field as the constructor set it.
        /// </summary>
        public T FromRow(DataRow row)
        {
            // T needs a parameterless constructor. Holding the new instance as object keeps one
            // boxed copy when T is a struct, so each SetValue changes that copy and the cast at
            // the end returns the filled value.
            var obj = (object)Activator.CreateInstance<T>();
            for (int i = 0; i < fields.Length; i++)
            {
                if (!row.HasColumn(columns[i].Name))
                {
                    continue;
                }
                fields[i].SetValue(obj, FromColumn(fields[i].FieldType, row.GetValue(columns[i].Name)));
            }
            return (T)obj;
        }

        static object FromColumn(Type t, object v)
        {
            var underlying = Nullable.GetUnderlyingType(t);
            if (v == null)
            {
                // A SQL NULL becomes the default of a plain value type, such as 0 for an int
                // field, and null for a reference or Nullable field.
                return t.IsValueType && underlying == null ? Activator.CreateInstance(t) : null;
            }
            t = underlying ?? t;
            if (t == typeof(string))
            {
                return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
            if (t == typeof(bool))
            {
                return v is string ? bool.Parse((string)v) : Convert.ToInt64(v, CultureInfo.InvariantCulture) != 0;
            }
            if (t.IsEnum)
            {
                return Enum.ToObject(t, Convert.ToInt64(v, CultureInfo.InvariantCulture));
            }
            if (t == typeof(DateTime))
            {
                return DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            if (t == typeof(byte[]))
            {
                return v as byte[];
            }
            // The remaining numeric types go through ChangeType, so an INTEGER read as long 5
            // becomes int 5 for an int field.
            return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        public object[] ToRow(T obj)
        {
            var values = new object[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                var v = fields[i].GetValue(obj);
                if (v is Enum)
                {
                    v = Convert.ToInt64(v, CultureInfo.InvariantCulture);
                }
                else if (v is DateTime)
                {
                    // Written as invariant text with DateFormat, which keeps whole seconds only;
                    // FromColumn reads it back with DateTime.Parse.
                    v = ((DateTime)v).ToString(DateFormat, CultureInfo.InvariantCulture);
                }
                values[i] = v;
            }
            return values;
        }

        public void SetAutoIncrementKey(T obj, long rowId)
        {
            for (int i = 0; i < fields.Length; i++)
            {
                if (columns[i].AutoIncrement)
                {
                    // The row id is converted to the field's own type, so an int key receives the
                    // long id narrowed by ChangeType, which throws when it does not fit.
                    fields[i].SetValue(obj, Convert.ChangeType(rowId, fields[i].FieldType, CultureInfo.InvariantCulture));
                }
            }
        }
    }
}
