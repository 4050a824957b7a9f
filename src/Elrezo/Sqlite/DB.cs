using System.IO;

namespace Elrezo.Sqlite
{
    /// <summary>
    /// SQLiteファイル1つへの接続。テーブルごとの操作は GetOperation で得る。
    /// The file is opened as it is: the SQLite build used here has no encryption, so a password
    /// given to the constructor is kept and not applied.
    /// </summary>
    public class DB
    {
        readonly string path;
        readonly string password;
        readonly ConverterRepository converters;
        Database database;

        public DB(string path) : this(path, null)
        {
        }

        public DB(string path, string password)
        {
            this.path = path;
            this.password = password;
            this.converters = new ConverterRepository(new FieldConverterGenerator());
            Reopen();
        }

        public string Path
        {
            get { return path; }
        }

        public ConverterRepository Converters
        {
            get { return converters; }
        }

        /// <summary>
        /// The open connection; after Close it opens the file again.
        /// </summary>
        public Database Database
        {
            get
            {
                if (database == null)
                {
                    database = new Database(path);
                }
                return database;
            }
        }

        public TableOperation<T> GetOperation<T>()
        {
            return new TableOperation<T>(this, converters.GetConverter<T>());
        }

        /// <summary>
        /// Closes the connection, if open, and opens the file again.
        /// </summary>
        public void Reopen()
        {
            Close();
            database = new Database(path);
        }

        public void Close()
        {
            if (database != null)
            {
                database.Close();
                database = null;
            }
        }

        public void DeleteDBFile()
        {
            Close();
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
