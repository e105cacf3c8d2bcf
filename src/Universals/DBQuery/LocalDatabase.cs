using Microsoft.Data.Sqlite;
using System.IO;

namespace MeetingBar.Universals.DBQuery
{
    /// <summary>
    /// The client's local SQLite database (MeetingBar.db under Utility.LocalDataDir); each wrapper opens
    /// its own connection and closes it in Dispose.
    /// </summary>
    public abstract class LocalDatabase
    {
        protected SqliteConnection connection;

        static LocalDatabase()
        {
            SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
        }

        protected LocalDatabase(string createTable)
        {
            connection = new SqliteConnection("Data Source=" + Path.Combine(Utility.LocalDataDir, "MeetingBar.db"));
            connection.Open();
            Execute(createTable);
        }

        protected SqliteCommand Command(string sql, params object[] values)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? (object)System.DBNull.Value);
            }
            return cmd;
        }

        /// <summary>
        /// The column's text, or null for a NULL.
        /// </summary>
        protected static string Text(SqliteDataReader reader, int column)
        {
            return reader.IsDBNull(column) ? null : reader.GetString(column);
        }

        protected void Execute(string sql, params object[] values)
        {
            using (var cmd = Command(sql, values))
            {
                cmd.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            connection?.Dispose();
            connection = null;
        }
    }
}
