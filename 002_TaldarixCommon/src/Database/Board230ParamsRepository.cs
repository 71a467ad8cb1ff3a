/*
 * Stores board 230 parameter values in the SQLite parameters database and reads back the values
 * recorded for an instrument's most recent session. A ParametersDatabase supplies the connections.
 * The create-table SQL, the insert format string and a delegate that yields the current operation
 * key come in through the constructor. Every written row is tagged with that operation key, so the
 * ParamOperation and Session tables must already hold matching rows before the read query's joins
 * can find them. Both public methods take one lock per instance and run inside
 * ExcessiveDurationHelper.LogIfExcessiveDuration with MAX_EXPECTED_DURATION.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Reflection;
using Taldarix.Common.Exceptions;


namespace Taldarix.Common.Database
{
    public class Board230ParamsRepository : IBoard230ParamsRepository, INormalizedDatabase
    {
        private const int MAX_EXPECTED_DURATION = 10000;  // ten seconds

        private readonly ILogger _logger = LoggerManager.GetLogger();

        #region Constants

        private const string TABLE_NAME = "Board230Parameters";
        /// <summary>
        /// Set once the create-table SQL has succeeded. Until then every method that uses a
        /// connection retries the creation, so a failed attempt in the constructor is repeated on
        /// the next call.
        /// </summary>
        private bool _tableEnsured = false;
        private const string PK_COLUMN_NAME = "pk";
        private const string PARAM_NUMBER_COLUMN_NAME = "ParamNumber";
        private const string PARAM_NAME_COLUMN_NAME = "ParamName";
        private const string PARAM_VALUE_COLUMN_NAME = "ParamValue";
        private const string FK_OPERATION_COLUMN_NAME = "fkOperation";

        #endregion // Constants

        // SQL 
        private const string INSERT_PARAMETER_SQL =
          "INSERT INTO Board230Parameters(" +
                                PARAM_NUMBER_COLUMN_NAME + ", " +
                                PARAM_NAME_COLUMN_NAME + ", " +
                                PARAM_VALUE_COLUMN_NAME + ", " +
                                FK_OPERATION_COLUMN_NAME +
          ") VALUES ({0}, '{1}', '{2}', {3})";

        /// <summary>
        /// Selects every stored parameter joined to its operation and session, limited to the
        /// session with the highest pk for the given serial number. The numeric op.Context becomes
        /// a label: 0 gives 'Session Start', 3 gives 'On-Demand', and any value outside 0 to 3
        /// gives '???'.
        /// </summary>
        private const string SELECT_PARAMETERS_FROM_LATEST_SESSION_SQL =
           "SELECT s.InstrumentSerialNumber, s.SessionStart, " +
                "ParamNumber, ParamName, ParamValue, " +
                "op.TimeStamp AS DateTime,  " +
                  " CASE op.Context " +
                  "    WHEN 0 THEN 'Session Start' " +
                  "    WHEN 1 THEN 'Method Start' " +
                  "    WHEN 2 THEN 'Method End' " +
                  "    WHEN 3 THEN 'On-Demand' " +
                  "    ELSE '???' " +
                  "  END AS Context, op.Note " +
            "FROM Board230Parameters bp " +
            "JOIN ParamOperation op ON (bp.fkOperation = op.pk) JOIN Session s ON(op.fkSession = s.pk)  " +
           "WHERE s.pk = (SELECT MAX(pk) FROM Session s WHERE S.InstrumentSerialNumber = @InstrumentSerialNumber)";


        #region ICB230ParamsRepository implementation

        /// <summary>
        /// Throws ArgumentNullException for a null database, a null delegate or null/empty SQL,
        /// then tries to create the table once. A failure there is only logged, so the object is
        /// still built and _tableEnsured stays false for a later retry.
        /// </summary>
        public Board230ParamsRepository(ParametersDatabase dbFile, string createTableQuery, string insertParamValueSql, Func<int> getCurrOperationPK)
        {
            _logger.Info("Board230ParamsRepository ctor");

            if (dbFile == null) throw new ArgumentNullException(nameof(dbFile), "No parameters database provided to manage board 230 params repository");
            if (string.IsNullOrEmpty(createTableQuery)) throw new ArgumentNullException(nameof(createTableQuery), "No create table query provided to board 230 params repository");
            if (string.IsNullOrEmpty(insertParamValueSql)) throw new ArgumentNullException(nameof(insertParamValueSql), "No SQL to insert a new parameter value provided to board 230 params repository");
            if (getCurrOperationPK == null) throw new ArgumentNullException(nameof(getCurrOperationPK), "No access to param operation primeary key provided to board 230 params repository");


            _dbFile = dbFile;
            _createTableQuery = createTableQuery;
            _insertParamValueSql = insertParamValueSql;
            _getCurrOperationPK = getCurrOperationPK;


            // Make sure that table exists
            try
            {
                using (SQLiteConnection cxn = _dbFile.OpenConnection())
                {
                    EnsureTablesExist(cxn);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Exception while creating tables in parameters database", ex);
            }
        }

        /// <summary>
        /// Shared by SaveParameterValues and GetParamsForCurrentSession, so one instance runs only
        /// one of them at a time.
        /// </summary>
        private readonly object _lockObject = new object();

        #region IDBManager implementation

        public string TableName => TABLE_NAME;

        public string PrimaryKey => PK_COLUMN_NAME;

        #endregion

        #endregion // INormalizedDatabase implementation

        #region Implementation


        private ParametersDatabase _dbFile;
        private string _createTableQuery = string.Empty;
        private string _insertParamValueSql;
        private Func<int> _getCurrOperationPK = null;

        /// <summary>
        /// Runs the injected create-table SQL on the caller's open connection at most once per
        /// instance. If ExecuteNonQuery throws, the flag stays unset and the exception reaches the
        /// caller.
        /// </summary>
        private void EnsureTablesExist(SQLiteConnection cxn)
        {
            if (!_tableEnsured)
            {
                using (SQLiteCommand c = cxn.CreateCommand())
                {
                    c.CommandText = _createTableQuery;
                    c.ExecuteNonQuery();
                    _tableEnsured = true;
                }
            }
        }

        /// <summary>
        /// Writes all values in one transaction under the current operation key. Any exception,
        /// including an insert that affects other than one row, rolls the whole batch back and then
        /// propagates. An empty sequence still opens and ends a transaction but writes nothing.
        /// </summary>
        public void SaveParameterValues(IEnumerable<Board230ParamValue> paramValues)
        {
            MethodBase thisMethod = MethodBase.GetCurrentMethod();

            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
                {
                    lock (_lockObject)
                    {

                        // Read once before the loop, so every row in this batch gets the same
                        // fkOperation value.
                        int currOperationPK = _getCurrOperationPK();
                        using (SQLiteConnection cxn = _dbFile.OpenConnection())
                        {
                            using (SQLiteCommand c = cxn.CreateCommand())
                            {
                                EnsureTablesExist(cxn);

                                // Plain 'begin' text opens the transaction on this connection. The
                                // finally block closes it with 'end' or 'rollback'.
                                c.CommandText = "begin";
                                c.ExecuteNonQuery();
                                bool completed = false;

                                try
                                {
                                    // insert parameter value rows
                                    foreach (Board230ParamValue pv in paramValues)
                                    {
                                        // The injected format string receives three arguments: {0}
                                        // is the parameter ID, {1} its value and {2} the operation
                                        // key.
                                        c.CommandText = string.Format(_insertParamValueSql, pv.ID, pv.Value, currOperationPK);
                                        int rows = c.ExecuteNonQuery();
                                        if (rows != 1)
                                        {
                                            throw new Exception(string.Format("Unexpected number of affected rows: {0}", rows));
                                        }
                                    }
                                    completed = true;
                                }
                                finally
                                {
                                    // completed becomes true only after the last insert succeeds,
                                    // so 'end' commits every row and 'rollback' discards a partly
                                    // written batch.
                                    c.CommandText = completed ? "end" : "rollback";
                                    c.ExecuteNonQuery();
                                }
                            }
                        }
                    }
                }, thisMethod.ReflectedType.Name + "." + thisMethod.Name, _logger, MAX_EXPECTED_DURATION);
        }

        /// <summary>
        /// Builds one record per row of the latest-session query. The list is filled inside the
        /// timed, locked closure and returned afterwards. Database exceptions are not caught here
        /// and reach the caller.
        /// </summary>
        public IEnumerable<IParamOperationsRecord> GetParamsForCurrentSession(string instrumentSerialNumber)
        {
            MethodBase thisMethod = MethodBase.GetCurrentMethod();

            List<IParamOperationsRecord> records = new List<IParamOperationsRecord>();

            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {

                    using (SQLiteConnection cxn = _dbFile.OpenConnection())
                    {
                        EnsureTablesExist(cxn);

                        using (SQLiteCommand c = cxn.CreateCommand())
                        {

                            c.CommandText = SELECT_PARAMETERS_FROM_LATEST_SESSION_SQL;
                            // A null serial number is bound as an empty string, which matches only
                            // sessions stored with an empty serial.
                            c.Parameters.AddWithValue("@InstrumentSerialNumber", instrumentSerialNumber ?? string.Empty);
                            using (SQLiteDataReader r = c.ExecuteReader())
                            {
                                while (r.Read())
                                {
                                    object sn = r.GetValue(0);
                                    object sessionStart = r.GetValue(1);
                                    // Column positions follow the SELECT list: 0 serial, 1 session
                                    // start, 2 number, 3 name, 4 value, 5 operation timestamp, 6
                                    // context label, 7 note.
                                    int paramNumber = Convert.ToInt32(r.GetValue(2));
                                    object paramName = r.GetValue(3);
                                    object paramValue = r.GetValue(4);
                                    object opTimeStamp = r.GetValue(5);
                                    object opName = r.GetValue(6);
                                    object note = r.GetValue(7);


                                    DateTime sessionStartDateTime;
                                    // TryParse results are ignored, so an unparseable timestamp
                                    // leaves DateTime's default value in the record instead of
                                    // failing the read.
                                    DateTime.TryParse(sessionStart.ToString(), out sessionStartDateTime);

                                    DateTime opTimeStampDateTime;
                                    DateTime.TryParse(opTimeStamp.ToString(), out opTimeStampDateTime);

                                    // The stored parameter number is cast to Acoustic230Commands,
                                    // and that value's ToCategory() result becomes the record's
                                    // parameter category.
                                    Acoustic230Commands cmd = (Acoustic230Commands)Convert.ToUInt64(paramNumber);

                                    records.Add(new ParamOperationsRecord(sn.ToString(), sessionStartDateTime, paramNumber,
                                                                   paramName.ToString(), paramValue.ToString(),
                                                                   cmd.ToCategory(), opTimeStampDateTime, opName.ToString(), note.ToString()));
                                }
                            }
                        }
                    }
                }
            }, thisMethod.ReflectedType.Name + "." + thisMethod.Name, _logger, MAX_EXPECTED_DURATION);

            return records;
        }

        #endregion
    }
}
