namespace Elrezo.Sqlite
{
    /// <summary>
    /// オブジェクトとテーブルの行との変換。
    /// </summary>
    public interface TableConverter<T>
    {
        string TableName { get; }

        /// <summary>
        /// The table's columns; ToRow gives the values in this order.
        /// </summary>
        TableColumn[] Columns { get; }

        T FromRow(DataRow row);

        object[] ToRow(T obj);

        /// <summary>
        /// Sets the auto-increment key of obj to the row id that an insert gave it.
        /// </summary>
        void SetAutoIncrementKey(T obj, long rowId);
    }

    /// <summary>
    /// A column's name, SQLite type and key.
    /// </summary>
    public class TableColumn
    {
        public readonly string Name;
        public readonly string SqlType;
        public readonly bool IsPrimary;
        public readonly bool AutoIncrement;

        public TableColumn(string name, string sqlType, bool isPrimary, bool autoIncrement)
        {
            this.Name = name;
            this.SqlType = sqlType;
            this.IsPrimary = isPrimary;
            this.AutoIncrement = autoIncrement;
        }
    }
}
