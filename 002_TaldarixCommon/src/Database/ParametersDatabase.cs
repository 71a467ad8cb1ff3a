/*
 * Resolves the path of the SQLite parameters file and hands out open connections to it, plus a
 * static check that a file holds the Board230Parameters table. The path comes from the constructor
 * when that file exists; otherwise it is the SonoLab10 directory joined with
 * DEFAULT_DATABASE_FILENAME. The connection string is built from that path on first use and then
 * cached. Initialize runs once per instance to turn on foreign keys and create a view.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Security.Principal;


using Taldarix.Common.Interfaces;

namespace Taldarix.Common.Database
{
    public class ParametersDatabase
    {
        #region CTOR's

        private readonly ILogger _logger = LoggerManager.GetLogger();

        public ParametersDatabase(string path = "")
        {
            if (string.IsNullOrEmpty(path))
            {
                // use the default path
                _sqliteFilePath = Taldarix.Common.Standards.Instance.SonoLab10Directory + @"\" + DEFAULT_DATABASE_FILENAME;
            }
            else
            {
                // A given path that does not exist is only logged. _sqliteFilePath stays empty, so
                // SQLiteFilePath later falls back to the default location.
                if (File.Exists(path)) 
                {
                    _sqliteFilePath = path;
                }
                else
                {
                    _logger.Info($"File specified for parameters database not found: {path}");
                }
            }
        }
        #endregion // CTOR's

        #region public properties

        private string _connectionString;

        public static string DEFAULT_DATABASE_FILENAME = @"TaldarixParams.sqlite";

        private string ConnectionString
        {
            get
            {
                // Built on first access and reused afterwards.
                if (_connectionString == null)
                {
                    _connectionString = UNCSafeConnectionString(SQLiteFilePath);
                }
                return (_connectionString);
            }
        }

        private string _sqliteFilePath = string.Empty;

        public string SQLiteFilePath
        {
            get {
                if (string.IsNullOrEmpty(_sqliteFilePath)) 
                {
                    _sqliteFilePath = Taldarix.Common.Standards.Instance.SonoLab10Directory + @"\" + DEFAULT_DATABASE_FILENAME;
                }
                return (_sqliteFilePath); }
 
        }
        #endregion // public properties

        #region public methods

        /// <summary>
        /// Returns an already open connection, which the caller owns and must dispose.
        /// </summary>
        public SQLiteConnection OpenConnection()
        {
            SQLiteConnection cxn = new SQLiteConnection(ConnectionString);
            cxn.Open();

            return (cxn);
        }

        /// <summary>
        /// Returns true only when sqlite_master lists a Board230Parameters table. A NotADb error
        /// raised by the query gives false. Errors from Open, and any other kind, propagate.
        /// </summary>
        static public bool IsValidParametersDatabase(string path)
        {
            using (SQLiteConnection cxn = new SQLiteConnection(UNCSafeConnectionString(path)))
            using (SQLiteCommand command = cxn.CreateCommand())
            {
                cxn.Open();
                command.CommandText = "SELECT * FROM sqlite_master WHERE type = 'table' AND name = 'Board230Parameters'";
                try
                {
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        return (reader.Read());
                    }
                }
                catch (SQLiteException ex) when (ex.ResultCode == SQLiteErrorCode.NotADb)
                {
                    return false;
                }
            }
        }

        static public string UNCSafeConnectionString(String path)
        {
            // A path starting with \\ gets two more backslashes in front, so \\srv\p.sqlite
            // becomes Data Source=\\\\srv\p.sqlite;Version=3.
            return (path.StartsWith(@"\\")) ? "Data Source=\\\\" + path + ";Version=3" : "Data Source=" + path + ";Version=3";
        }

        bool _isInitialized = false;

        public void Initialize()
        {
            if (_isInitialized) return;
            // The flag is set before the work, so a failure in EnableConstraints or CreateViews is
            // not retried by a later call.
            _isInitialized = true;

            using (var cxn = OpenConnection())
            {
                EnableConstraints(cxn);
                CreateViews(cxn);
            }
        }

        #endregion // public methods

        #region implementation

        /// <summary>
        /// Virtual so a subclass can supply other views. Any exception while creating the view is
        /// swallowed.
        /// </summary>
        protected virtual void CreateViews(SQLiteConnection cxn)
        {
            try
            {
                using (SQLiteCommand command = cxn.CreateCommand())
                {
                    string viewName = "viewCurrentSession";
                    // The view lists parameter number, value and timestamp for the operations of
                    // the highest-keyed session, ordered by timestamp and then by parameter
                    // number.
                    command.CommandText = "CREATE VIEW IF NOT EXISTS " + viewName + " AS " + 
                                    "SELECT ParamNumber, ParamValue, TimeStamp FROM Board230Parameters, ParamOperation op " +
                                        " WHERE fkOperation = op.pkParamOperation AND fkOperation IN " +
                                            "    (SELECT pkParamOperation FROM ParamOperation op " +
                                            "     WHERE fkSession IN(SELECT MAX(pkSession) FROM Session) " +
                                            " ) ORDER BY TimeStamp, ParamNumber";
                   command.ExecuteScalar();
                }
            }
            catch (Exception) {
            }
        }


        private static void EnableConstraints(SQLiteConnection cxn)
        {
            using (SQLiteCommand c = cxn.CreateCommand())
            {
                c.CommandText = "PRAGMA foreign_keys = ON;";
                c.ExecuteNonQuery();
            }
        }



        #endregion // implementation
    }
}
