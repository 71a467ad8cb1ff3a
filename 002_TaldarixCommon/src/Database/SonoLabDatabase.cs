using System;
using System.Data.SQLite;
using System.IO;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// The SonoLab database file (SonoLab.sqlite in the SonoLab 10 folder) that holds the key/value, Dosage and
    /// ConsumableUsageCount tables. Each call opens its own connection; calls are serialized.
    /// </summary>
    public static class SonoLabDatabase
    {
        public const string DATABASE_FILENAME = "SonoLab.sqlite";

        private static readonly object _lockObject = new object();

        public static string SQLiteFilePath { get; set; } = Path.Combine(Standards.Instance.SonoLab10Directory, DATABASE_FILENAME);

        public static void Execute(Action<SQLiteConnection> action)
        {
            Execute<object>(cxn =>
            {
                action(cxn);
                return null;
            });
        }

        public static T Execute<T>(Func<SQLiteConnection, T> function)
        {
            lock (_lockObject)
            {
                using (var cxn = new SQLiteConnection(ParametersDatabase.UNCSafeConnectionString(SQLiteFilePath)))
                {
                    cxn.Open();
                    return function(cxn);
                }
            }
        }
    }
}
