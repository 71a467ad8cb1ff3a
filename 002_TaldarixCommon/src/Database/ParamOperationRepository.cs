/*
 * Records parameter operations as rows of a SQLite table, using SQL text the caller supplies. The
 * constructor checks every argument and tries once to create the table. StartParamOperation fills
 * the insert template with the context, the current time, the note and the session key from the
 * getCurrSessionPK callback, and Get_PK_CurrentOperation runs the caller's key query. Both public
 * methods open a new connection under one lock object and re-run table creation if it has not yet
 * succeeded. ExcessiveDurationHelper times them against MAX_EXPECTED_DURATION.
 */
using Taldarix.Common.Interfaces;
using System;
using System.Data.SQLite;
using System.Reflection;

namespace Taldarix.Common.Database
{
    public class ParamOperationRepository : IParamOperationRepository, INormalizedDatabase
    {
        /// <summary>
        /// Threshold handed to ExcessiveDurationHelper by both public methods.
        /// </summary>
        private const int MAX_EXPECTED_DURATION = 10000;

        private const string TABLE_NAME = "ParamOperation";
        private const string PK_COLUMN_NAME = "pk";
        private const string CONTEXT_COLUMN_NAME = "Context";
        private const string TIMESTAMP_COLUMN_NAME = "TimeStamp";
        private const string NOTE_COLUMN_NAME = "Note";
        private const string FK_SESSION_COLUMN_NAME = "fkSession";
        private ParametersDatabase _dbFile;
        private readonly ILogger _logger = LoggerManager.GetLogger();
        /// <summary>
        /// Set only after the create-table command succeeds, so a failed attempt is repeated on the
        /// next call.
        /// </summary>
        private bool _tableEnsured = false;
        /// <summary>
        /// Keeps threads that use this instance from interleaving the connection work and the
        /// _tableEnsured check.
        /// </summary>
        private object _lockObject = new object();
        private string _createTableQuery = string.Empty;
        private string _startOperationSql;
        private string _getParamOperationPkSql;
        private Func<int> _getCurrSessionPK = null;
        public ParamOperationRepository(ParametersDatabase dbFile, string createTableQuery, string startOperationSql, string getParamOperationPkSql, Func<int> getCurrSessionPK)
        {
            _logger.Info("ParamOperationRepository ctor");
            if (dbFile == null) throw new ArgumentNullException("dbFile", "No parameters database provided to manage param operations repository");
            if (string.IsNullOrEmpty(createTableQuery)) throw new ArgumentNullException("createTableQuery", "No create table query provided to param operations repository");
            if (string.IsNullOrEmpty(startOperationSql)) throw new ArgumentNullException("startOperationSql", "No SQL to start a new parameter operation provided to param operations repository");
            if (string.IsNullOrEmpty(getParamOperationPkSql)) throw new ArgumentNullException("getParamOperationPkSql", "No get param operation primary key SQL provided to param operations repository");
            if (getCurrSessionPK == null) throw new ArgumentNullException("getCurrSessionPK", "No access to session primeary key provided to manage param operations repository");

            _dbFile = dbFile;
            _createTableQuery = createTableQuery;
            _startOperationSql = startOperationSql;
            _getParamOperationPkSql = getParamOperationPkSql;
            _getCurrSessionPK = getCurrSessionPK;

            // Table creation errors are logged rather than thrown, so construction still succeeds
            // and EnsureTablesExist tries again on first use.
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
        /// Runs the caller's create-table SQL until it succeeds once for this instance. Callers
        /// hold _lockObject, except the constructor, which runs before any other caller can reach
        /// the instance.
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

        #region ParamOperation table management
        /*
            Example: end user updates Stopping Frequency from 29 to 30 kHz
            -> Used: StartParamOperation(ParameterOperationContext.OnDemand)
            
            Example: Method load: StopFreqMax=13 -> StartParamOperation(ParameterOperationContext.MethodLoad)
                     Start stop: StopFreqMax=12 -> *** NO PARAM OPERATION ***
                     Pause: StopFreqMax=13      -> StartParamOperation(ParameterOperationContext.System_ProtocolParameters)
                     Resume: StopFreqMax=12     -> *** NO PARAM OPERATION ***
            
            Example: Method load: StopFreqMax=13  -> StartParamOperation(ParameterOperationContext.MethodLoad)
                     Scan: StopFreqMax=14         -> StartParamOperation(ParameterOperationContext.Scan)
                     Start stop: StopFreqMax=11   -> *** NO PARAM OPERATION ***
                     Pause: StopFreqMax=14        -> StartParamOperation(ParameterOperationContext.System_ProtocolParameters)
                     Resume: StopFreqMax=11       -> *** NO PARAM OPERATION ***                     
        */
        public void StartParamOperation(ParameterOperationContext context, string onDemandNote = "")
        {
            // The name given to the helper is ReflectedType.Name, then ".", then the method name,
            // e.g. "ParamOperationRepository.StartParamOperation".
            MethodBase method = MethodInfo.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection cxn = _dbFile.OpenConnection())
                    {
                        EnsureTablesExist(cxn);

                        // Single quotes are doubled so the note can sit inside a quoted SQL
                        // literal. A null note becomes an empty string, and "it's" becomes
                        // "it''s".
                        string safeNote = (onDemandNote ?? "").Replace("'", "''");
                        using (SQLiteCommand command = cxn.CreateCommand())
                        {
                            // The template receives {0} the context as its integer value, {1} the
                            // local time in the sortable "s" form yyyy-MM-ddTHH:mm:ss, {2} the
                            // escaped note and {3} the session key, read from the callback at this
                            // moment.
                            command.CommandText = string.Format(_startOperationSql,
                                Convert.ToInt32(context),
                                DateTime.Now.ToString("s"),
                                safeNote,
                                _getCurrSessionPK());
                            int rowsAffected = command.ExecuteNonQuery();
                            // The insert must affect exactly one row; any other count throws.
                            if (rowsAffected != 1) throw new Exception(string.Format("Unexpected number of affected rows: {0}", rowsAffected));
                        }
                    }
                }
            }, method.ReflectedType.Name + "." + method.Name, _logger, MAX_EXPECTED_DURATION);
        }
        #endregion ParamOperation table management

        public int Get_PK_CurrentOperation()
        {
            // Starts at -1 and is assigned inside the lambda from the first column of the first
            // row the key query returns.
            int lastOperationPk = -1;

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
                            command.CommandText = _getParamOperationPkSql;
                            lastOperationPk = Convert.ToInt32(command.ExecuteScalar());
                        }
                    }
                }
            }, method.ReflectedType.Name + "." + method.Name, _logger, MAX_EXPECTED_DURATION);

            return lastOperationPk;
        }

        /// <summary>
        /// These names are fixed constants and are not taken from the supplied SQL.
        /// </summary>
        public string TableName => TABLE_NAME;
        public string PrimaryKey => PK_COLUMN_NAME;
    }
}
