using System.IO;
using SQLite;

namespace Library.SelveTor.Shared.SqlLite
{
    /// <summary>
    /// A table of the app's database, a file in the device's data folder; each table is made on
    /// first use.
    /// </summary>
    public abstract class SqlBase<T> where T : new()
    {
        public const string DatabaseFileName = "selvetor.db3";

        private static readonly object connectionLock = new();
        private static SQLiteConnection connection;

        /// <summary>
        /// One connection, opened again when the data folder changes (another device).
        /// </summary>
        protected static SQLiteConnection Connection
        {
            get
            {
                string path = Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, DatabaseFileName);
                lock (connectionLock)
                {
                    if (connection?.DatabasePath != path)
                    {
                        connection = new SQLiteConnection(path);
                    }
                    return connection;
                }
            }
        }

        protected SqlBase()
        {
            Connection.CreateTable<T>();
        }

        protected TableQuery<T> Table => Connection.Table<T>();

        protected void Save(T row) => Connection.InsertOrReplace(row);

        protected void DeleteAll() => Connection.DeleteAll<T>();
    }

    /// <summary>
    /// A table that holds one date (row 1).
    /// </summary>
    public abstract class SqlSingleDate<T> : SqlBase<T> where T : Portable.Models.SqlLite.AppReviewDateModel, new()
    {
        public T GetRecord() => Table.FirstOrDefault(x => x.Id == 1);

        public void Set(System.DateTime value) => Save(new T { Id = 1, Value = value });
    }
}
