/*
 * Manages rows of a SQLite session table, using SQL text the caller supplies. The constructor only
 * checks and stores the arguments; the table is created on the first call to any public method.
 * AddNewSession inserts a row stamped with the current time and reads back its key, and
 * Get_PK_CurrentSession reruns that key query. UpdateInstrumentSerialNumber writes a serial
 * through its template, and DeleteDataOlderThan removes rows before a cutoff. Each public method
 * opens its own connection under one lock object and is timed by ExcessiveDurationHelper.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.Reflection;

namespace Taldarix.Common.Database
{
    public class SessionRepository : ISessionRepository, INormalizedDatabase
    {
        /// <summary>
        /// Threshold passed to ExcessiveDurationHelper by all four public methods.
        /// </summary>
        private const int MAX_EXPECTED_DURATION = 10000;

        private const string TABLE_NAME = "Session";
        private const string PK_COLUMN_NAME = "pk";

        private ParametersDatabase _dbFile;
        private readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Becomes true only after the create-table SQL has run without throwing, so the next call
        /// retries after a failure.
        /// </summary>
        private bool _tableEnsured = false;
        private string _createTableQuery = string.Empty;
        private string _insertSessionQuery = string.Empty;
        private string _getSessionPkSql = string.Empty;
        /// <summary>
        /// Guards _tableEnsured and the connection work, so two threads cannot interleave an insert
        /// with the key read that follows it.
        /// </summary>
        private object _lockObject = new object();
        private string _updateInstrumentSerialNumberSql;
        private string _deleteIfOlderSql = string.Empty;

        /// <summary>
        /// The table and key column names are fixed constants, not taken from the supplied SQL.
        /// </summary>
        public string TableName => TABLE_NAME;
        public string PrimaryKey => PK_COLUMN_NAME;

        public SessionRepository(ParametersDatabase dbFile, string createTableQuery, string insertSessionSql, string getSessionPkSql, string updateInstrumentSerialNumberSql, string deleteIfOlderSql)
        {
            _logger.Info("SessionRepository ctor");
            if (dbFile == null) throw new ArgumentNullException("dbFile", "No parameters database provided to manage session repository");
            if (string.IsNullOrEmpty(createTableQuery)) throw new ArgumentNullException("createTableQuery", "No create table SQL provided to session repository");
            if (string.IsNullOrEmpty(insertSessionSql)) throw new ArgumentNullException("insertSessionSql", "No insert session SQL provided to session repository");
            if (string.IsNullOrEmpty(getSessionPkSql)) throw new ArgumentNullException("getSessionPkSql", "No get session primary key SQL provided to session repository");
            if (string.IsNullOrEmpty(updateInstrumentSerialNumberSql)) throw new ArgumentNullException("updateInstrumentSerialNumberSql", "No SQL to update serial number provided to session repository");
            if (string.IsNullOrEmpty(deleteIfOlderSql)) throw new ArgumentNullException("deleteIfOlderSql", "No delete-if-older SQL provided to session repository");

            _dbFile = dbFile;
            _createTableQuery = createTableQuery;
            _insertSessionQuery = insertSessionSql;
            _getSessionPkSql = getSessionPkSql;
            _updateInstrumentSerialNumberSql = updateInstrumentSerialNumberSql;
            _deleteIfOlderSql = deleteIfOlderSql;
        }
        /// <summary>
        /// Must be called under _lockObject; every caller in this class does so before it runs its
        /// own SQL.
        /// </summary>
        private void EnsureTablesExist(SQLiteConnection cxn)
        {
            // only run this if it hasn't been run previously
            if (!_tableEnsured)
            {
                using (SQLiteCommand command = cxn.CreateCommand())
                {
                    command.CommandText = _createTableQuery;
                    command.ExecuteNonQuery();
                    _tableEnsured = true;
                }
            }
        }
        #region Session table management
        //Open new app
        //  Access DB
        //      Insert new session with default field values
        //          Save Session PK
        // [UI Serial number shows its default "unknown (since last session"]
        // Change screen
        // Change screen
        // Dial device
        // EditSerialNumber 
        //      Access DB
        //      Access Session table line with PK saved
        //      Update Instrument serial number
        //Set status
        //Start job
        //Set status
        //Change screen
        //Change screen
        //Close app
        //Reopen app
        //Read serial number as "unknown (since last session)"
        public int AddNewSession()
        {
            // Measures the whole call, including the wait for the lock, and writes the total to
            // Trace after the helper returns.
            var allTime = Stopwatch.StartNew();

            int pkSession = -1;

            MethodBase method = MethodInfo.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection cxn = _dbFile.OpenConnection())
                    {
                        EnsureTablesExist(cxn);
                        using (SQLiteCommand command = cxn.CreateCommand())
                        {
                            // The insert template gets only {0}, the local time in the sortable
                            // "s" form yyyy-MM-ddTHH:mm:ss.
                            command.CommandText = string.Format(_insertSessionQuery, DateTime.Now.ToString("s"));
                            int rowsAffected = command.ExecuteNonQuery();
                            if (rowsAffected != 1) throw new Exception(string.Format("Unexpected number of affected rows: {0}", rowsAffected));
                        }

                        // The key is read on the same connection and under the same lock as the
                        // insert, so no other call on this instance can insert in between.
                        using (SQLiteCommand command = cxn.CreateCommand())
                        {
                            command.CommandText = _getSessionPkSql;
                            object o = command.ExecuteScalar();
                            // If the result does not parse as an int, TryParse sets pkSession to 0
                            // rather than leaving it at -1.
                            int.TryParse(o.ToString(), out pkSession);
                        }
                    }
                }
            }, method.ReflectedType.Name + "." + method.Name, _logger, MAX_EXPECTED_DURATION);

            Trace.WriteLine($"AddNewSession Elapsed={allTime.Elapsed}");

            return pkSession;
        }

        /// <summary>
        /// Runs the same key query that AddNewSession reads right after its insert, but inserts
        /// nothing.
        /// </summary>
        public int Get_PK_CurrentSession()
        {
            // Replaced by the first column of the first row of the key query, converted with
            // Convert.ToInt32.
            int lastSessionPk = -1;

            MethodBase method = MethodInfo.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection cxn = _dbFile.OpenConnection())
                    {
                        EnsureTablesExist(cxn);
                        using (var command = cxn.CreateCommand())
                        {
                            command.CommandText = _getSessionPkSql;
                            lastSessionPk = Convert.ToInt32(command.ExecuteScalar());
                        }
                    }
                }
            }, method.ReflectedType.Name + "." + method.Name, _logger, MAX_EXPECTED_DURATION);

            return lastSessionPk;
        }

        /// <summary>
        /// The template fills only {0}, and the supplied SQL decides which session row it updates.
        /// Exactly one row must change, or an exception is thrown.
        /// </summary>
        public void UpdateInstrumentSerialNumber(string serial)
        {
            var allTime = Stopwatch.StartNew();

            MethodBase method = MethodInfo.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection cxn = _dbFile.OpenConnection())
                    {
                        EnsureTablesExist(cxn);
                        // A null serial becomes empty, and single quotes are doubled for the
                        // quoted SQL literal, e.g. "A'1" becomes "A''1".
                        string safeSerial = (serial ?? string.Empty).Replace("'", "''");
                        using (SQLiteCommand command = cxn.CreateCommand())
                        {
                            command.CommandText = string.Format(_updateInstrumentSerialNumberSql, safeSerial);
                            int rowsAffected = command.ExecuteNonQuery();
                            if (rowsAffected != 1) throw new Exception(string.Format("Unexpected number of affected rows: {0}", rowsAffected));
                        }
                    }
                }
            }, method.ReflectedType.Name + "." + method.Name, _logger, MAX_EXPECTED_DURATION);

            Trace.WriteLine($"UpdatedInstrumentSerialNumber Elapsed={allTime.Elapsed}");
        }

        /// <summary>
        /// The cutoff is formatted with "s" as yyyy-MM-ddTHH:mm:ss, with no time-zone conversion,
        /// so the SQL compares against the time exactly as the caller passed it.
        /// </summary>
        public void DeleteDataOlderThan(DateTime cutoff)
        {
            var stopwatch = Stopwatch.StartNew();

            MethodBase method = MethodInfo.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection cxn = _dbFile.OpenConnection())
                    {
                        EnsureTablesExist(cxn);
                        using (SQLiteCommand command = cxn.CreateCommand())
                        {
                            command.CommandText = string.Format(_deleteIfOlderSql, cutoff.ToString("s"));
                            // ExecuteScalar returns the first column of the first row, so the
                            // logged count is whatever the delete SQL selects. If it selects
                            // nothing, a null is interpolated and the number in the log is empty.
                            object numberOfRowsDeleted = command.ExecuteScalar();
                            _logger.Info($"Deleted {numberOfRowsDeleted} sessions from database");
                        }
                    }
                }
            }, method.ReflectedType.Name + "." + method.Name, _logger, MAX_EXPECTED_DURATION);

            Trace.WriteLine($"DeleteDataOlderThan Elapsed={stopwatch.Elapsed}");
        }

        #endregion Session table management
    }
}
