using System;
using System.Data;
using System.Data.SQLite;

namespace TorreLor.Dapper
{
    /// <summary>
    /// One SQLite connection, opened by the constructor and kept open until Dispose.
    /// </summary>
    public class DbBase : IDisposable
    {
        public DbBase(string dbConnectionString)
        {
            var conn = new SQLiteConnection(dbConnectionString);
            conn.Open();
            DbConnecttion = conn;
        }

        public IDbConnection DbConnecttion { get; private set; }

        public void Dispose()
        {
            DbConnecttion.Dispose();
        }
    }
}
