using Taldarix.Common.Database;
using Taldarix.Common.Events;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Taldarix.Common
{
    public class ParamOperationsManager : IParamOperationsManager
    {
        private readonly ILogger _logger = LoggerManager.GetLogger();

        private const int MAX_EXPECTED_DURATION = 10000;      // In milliseconds

        private const string PARAM_230_CATEGORIES = "230ParamsGroups.txt";
        private const string IGNORE_GUIX_CATEGORY = "exclusion_list_always";
        private const string DONT_COLLECT_FOR_METHODS = "exclusion_list_methods";

        private IEventAggregator _eventAggregator;

        private IInstrument _instrument;
        private bool _connectedToAcoustics = false;

        private int _largestGuix = -1;
        private int _numParamsForStartupOrOnDemand = 0;
        private int _numParamsForMethod = 0;

        private bool _initialConnection = true;
        private bool _paramCategoriesLoaded = false;

        private Dictionary<int, List<string>> _230paramCategories = new Dictionary<int, List<string>>();
        private List<string> _categories = new List<string>();

        private StringBuilder _currentParameters = new StringBuilder();
        public string CurrentParameters => _currentParameters.ToString();

        // These DB objects are for accessing our "Parameters.sqlite" database which contains
        // saved 230 parameter values and data related to when the parameters were saved.
        // The key data that drives how this class operates is the parameter-category txt file.
        // Two objects are instantiated in this class, one for the current instrument database
        // located in the SL10 installation folder, and another one that may be created when
        // user selects a parameter database file to view that is not the instrument's file.
        //
        private IBoard230ParamsRepository _board230ParamsRepository;
        private IParamOperationRepository _paramOperationRepository;
        private ISessionRepository _sessionRepository;

        private ParametersDatabase _parametersDatabase_Instrument;  // Current instrument database 
        private ParametersDatabase _parametersDatabase_File;        // File-selectable database for viewing

        #region SessionRepository

        private object _lockObject = new object();
        private const string SESSION_TABLE_NAME = "Session";

        private const string SESSION_PK_COLUMN_NAME = "pkSession";
        private const string SESSION_DATETIME = "SessionStart";
        private const string SESSION_INST_SERIAL_NUMBER_COLUMN_NAME = "InstrumentSerialNumber";

        private const string CREATE_SESSION_TABLE_SQL =
            "CREATE TABLE IF NOT EXISTS " + SESSION_TABLE_NAME + "(" +
            SESSION_PK_COLUMN_NAME + " INTEGER NOT NULL PRIMARY KEY" +
            ", " + SESSION_DATETIME + " TEXT NOT NULL" +
            ", " + SESSION_INST_SERIAL_NUMBER_COLUMN_NAME + " TEXT DEFAULT 'Unknown' NOT NULL" +
            ")";

        private const string INSERT_SESSION_SQL = "INSERT INTO " + SESSION_TABLE_NAME + "(" + SESSION_DATETIME + ") VALUES ('{0}')";

        private const string SESSION_UPDATE_SERIAL_NUMBER_SQL = "UPDATE " + SESSION_TABLE_NAME +
                                        " SET " + SESSION_INST_SERIAL_NUMBER_COLUMN_NAME + " = '{0}' " +
                                        " WHERE " + SESSION_PK_COLUMN_NAME + " = " +
                                        "(SELECT Max(" + SESSION_PK_COLUMN_NAME + ") FROM " + SESSION_TABLE_NAME + ")";

        private const string SESSION_GET_CURRENT_PK = "SELECT Max(" + SESSION_PK_COLUMN_NAME + ") FROM " + SESSION_TABLE_NAME;

        private const string SESSION_GET_CURRENT_INSTRUMENT = "SELECT " + SESSION_INST_SERIAL_NUMBER_COLUMN_NAME + " FROM " + SESSION_TABLE_NAME + " " +
                                                              "WHERE " + SESSION_PK_COLUMN_NAME + " = " +
                                                              "(SELECT Max(" + SESSION_PK_COLUMN_NAME + ") FROM " + SESSION_TABLE_NAME + ")";

        private const string SESSION_DELETE_OLDER_THAN_SQL = "DELETE FROM " + SESSION_TABLE_NAME + " WHERE " + SESSION_DATETIME + " < '{0}'";
        #endregion

        #region ParameterOperationsRepository

        private const string PARAM_OPERATION_TABLE_NAME = "ParamOperation";

        private const string PARAM_OPERATION_PK_COLUMN_NAME = "pkParamOperation";
        private const string PARAM_OPERATION_CONTEXT_COLUMN_NAME = "Context";
        private const string PARAM_OPERATION_TIMESTAMP_COLUMN_NAME = "TimeStamp";
        private const string PARAM_OPERATION_NOTE_COLUMN_NAME = "Note";
        private const string PARAM_OPERATION_FK_SESSION_COLUMN_NAME = "fkSession";

        private const string CREATE_PARAM_OPS_TABLE_SQL =
        "CREATE TABLE IF NOT EXISTS " + PARAM_OPERATION_TABLE_NAME + "(" +
        PARAM_OPERATION_PK_COLUMN_NAME + " INTEGER NOT NULL PRIMARY KEY" +
        ", " + PARAM_OPERATION_CONTEXT_COLUMN_NAME + " INTEGER DEFAULT -1" +
        ", " + PARAM_OPERATION_TIMESTAMP_COLUMN_NAME + " TEXT NOT NULL" +
        ", " + PARAM_OPERATION_NOTE_COLUMN_NAME + " TEXT DEFAULT \"\"" +
        ", " + PARAM_OPERATION_FK_SESSION_COLUMN_NAME + " INTEGER" +
        ", FOREIGN KEY (" + PARAM_OPERATION_FK_SESSION_COLUMN_NAME + ")" +
        "    REFERENCES " + SESSION_TABLE_NAME + "(" + SESSION_PK_COLUMN_NAME + ") ON DELETE CASCADE" +
        ")";

        private const string START_PARAMETER_OPERATION_SQL =
            "INSERT INTO " + PARAM_OPERATION_TABLE_NAME + "(" +
                PARAM_OPERATION_CONTEXT_COLUMN_NAME + ", " +
                PARAM_OPERATION_TIMESTAMP_COLUMN_NAME + ", " +
                PARAM_OPERATION_NOTE_COLUMN_NAME + ", " +
                PARAM_OPERATION_FK_SESSION_COLUMN_NAME +
            ") VALUES ({0}, '{1}', '{2}', {3})";

        private const string PARAM_OPS_GET_CURRENT_PK = "SELECT Max(" + PARAM_OPERATION_PK_COLUMN_NAME + ") FROM " + PARAM_OPERATION_TABLE_NAME;

        #endregion

        #region Board 230 Parameters Repository

        private const string BOARD_230_PARAMS_TABLE_NAME = "Board230Parameters";

        private const string BOARD_230_PARAMS_PK_COLUMN_NAME = "pkBoard230Params";
        private const string BOARD_230_PARAMS_PARAM_NUMBER_COLUMN_NAME = "ParamNumber";
        private const string BOARD_230_PARAMS_PARAM_VALUE_COLUMN_NAME = "ParamValue";
        private const string BOARD_230_PARAMS_FK_OPERATION_COLUMN_NAME = "fkOperation";

        private string CREATE_BOARD_230_PARAMS_TABLE_SQL =
            "CREATE TABLE IF NOT EXISTS " + BOARD_230_PARAMS_TABLE_NAME + "(" +
            BOARD_230_PARAMS_PK_COLUMN_NAME + " INTEGER NOT NULL PRIMARY KEY" +
            ", " + BOARD_230_PARAMS_PARAM_NUMBER_COLUMN_NAME + " INTEGER NOT NULL" +
            ", " + BOARD_230_PARAMS_PARAM_VALUE_COLUMN_NAME + " TEXT NOT NULL" +
            ", " + BOARD_230_PARAMS_FK_OPERATION_COLUMN_NAME + " INTEGER" +
            ", FOREIGN KEY (" + BOARD_230_PARAMS_FK_OPERATION_COLUMN_NAME + ")" +
            "    REFERENCES " + PARAM_OPERATION_TABLE_NAME + "(" + PARAM_OPERATION_PK_COLUMN_NAME + ") ON DELETE CASCADE" +
            ")";

        private const string INSERT_PARAMETER_VALUE_SQL =
            "INSERT INTO " + BOARD_230_PARAMS_TABLE_NAME + "(" +
                BOARD_230_PARAMS_PARAM_NUMBER_COLUMN_NAME + ", " +
                BOARD_230_PARAMS_PARAM_VALUE_COLUMN_NAME + ", " +
                BOARD_230_PARAMS_FK_OPERATION_COLUMN_NAME +
            ") VALUES ({0}, '{1}', {2})";

        private const string SELECT_PARAMETERS_FROM_LATEST_SESSION_SQL =
        "SELECT s.InstrumentSerialNumber, s.SessionStart, ParamNumber, ParamValue, op.TimeStamp AS DateTime, " +
        "CASE op.Context " +
        "  WHEN 0 THEN 'Session Start' " +
        "  WHEN 1 THEN 'Method Start' " +
        "  WHEN 2 THEN 'Method End' " +
        "  WHEN 3 THEN 'On-Demand' " +
        "  ELSE '???' " +
        "END AS Context, op.Note " +
        "FROM Board230Parameters bp" +
        "  JOIN ParamOperation op ON (bp.fkOperation = op.pkParamOperation)" +
        "  JOIN Session s ON(op.fkSession = s.pkSession)" +
        "  WHERE s.pkSession =" +
        "    (SELECT MAX(pkSession) " +
        "     FROM Session s WHERE s.InstrumentSerialNumber = @serialNumber)";

        private const string SELECT_PARAMETERS_FOR_DATE_RANGE_SQL =
            "SELECT s.InstrumentSerialNumber, s.SessionStart, " +
            "      bp.ParamNumber, bp.ParamValue, " +
            "      op.TimeStamp AS DateTime, " +
            "CASE op.Context " +
            "  WHEN 0 THEN 'Session Start' " +
            "  WHEN 1 THEN 'Method Start' " +
            "  WHEN 2 THEN 'Method End' " +
            "  WHEN 3 THEN 'On-Demand' " +
            "  ELSE '???' " +
            "END AS Context, op.Note " +
            "FROM Board230Parameters bp " +
            "  JOIN Session s ON(op.fkSession = s.pkSession)" +
            "  JOIN ParamOperation op ON (bp.fkOperation = op.pkParamOperation) " +
            "  WHERE op.TimeStamp >= @fromTime AND op.TimeStamp <= @toTime ORDER by s.InstrumentSerialNumber, op.TimeStamp, bp.ParamNumber";

        #endregion

        /// <summary>
        /// Every time SonoLab reestablishes communication with the
        /// acoustic board, a new session will be created as well as
        /// operations to save both Startup and OnDemand parameters.
        /// Also, whenever a method starts a new parameter operation/
        /// session will be created to record the parameter values
        /// for that method.
        /// </summary>
        /// <param name="eventAggregator">Prism pub-sub</param>
        /// <param name="instrument">Instrument object</param>
        /// <param name="instrumentStatus">Instrument status providing the initial acoustics connection state</param>
        public ParamOperationsManager(IEventAggregator eventAggregator, IInstrument instrument, IInstrumentStatus instrumentStatus)
        {
            _logger.Info("ParamOperationsManager ctor");

            _instrument = instrument;

            _parametersDatabase_Instrument = new ParametersDatabase(Standards.Instance.SonoLab10Directory + "\\" + ParametersDatabase.DEFAULT_DATABASE_FILENAME);
            _parametersDatabase_Instrument.Initialize();

            _sessionRepository = new SessionRepository(_parametersDatabase_Instrument,
                                                        CREATE_SESSION_TABLE_SQL,
                                                        INSERT_SESSION_SQL,
                                                        SESSION_GET_CURRENT_PK,
                                                        SESSION_UPDATE_SERIAL_NUMBER_SQL,
                                                        SESSION_DELETE_OLDER_THAN_SQL
                                                       );

            _paramOperationRepository = new ParamOperationRepository(_parametersDatabase_Instrument,
                                                                        CREATE_PARAM_OPS_TABLE_SQL,
                                                                        START_PARAMETER_OPERATION_SQL,
                                                                        PARAM_OPS_GET_CURRENT_PK,
                                                                        _sessionRepository.Get_PK_CurrentSession
                                                                       );

            _board230ParamsRepository = new Board230ParamsRepository(
                                                                     _parametersDatabase_Instrument,
                                                                     CREATE_BOARD_230_PARAMS_TABLE_SQL,
                                                                     INSERT_PARAMETER_VALUE_SQL,
                                                                     _paramOperationRepository.Get_PK_CurrentOperation
                                                                    );

            _eventAggregator = eventAggregator;
            _eventAggregator.GetEvent<StatusAcousticsConnectedChanged>().Subscribe(HandleAcousticConnectionChanged);
            _eventAggregator.GetEvent<MethodStateChanged>().Subscribe(HandleMethodStateChanged);
            _eventAggregator.GetEvent<WaitForPostRunActionsDone>().Subscribe(PerformPostRunActions);

            _connectedToAcoustics = instrumentStatus.AcousticsConnected;
            LoadParameterCategories();
        }

        //===================================
        //
        // private PARAMETER CATEGORIES METHODS
        //
        //===================================

        /// <summary>
        /// Parameter categories are maintained in an text file, 230ParamsGroups.txt,
        /// that is distributed with SonoLab 230. This file is used in this one place
        /// in the code only. Unlike most text file-based data access done in other
        /// applications, this exception is made because this is one of the rare
        /// cases where a database table is not necessary. This text file is merely
        /// a method of publishing definitions for beta/early-access. If we knew up
        /// front we would want to publish a searchable web page, a DB would definitely
        /// be called for.
        /// 
        /// No other class should rely on loading this file, which is handled in this class.
        /// Do not move the loaded business rules into other classes.
        /// 
        /// Example entries:
        /// 
        /// # main_temp
        /// 1 # THE TEMP rolling average to be coupled against
        /// 2 # THE TEMP rolling average to be coupled against
        /// 12 # Channel Current Water Temperature
        /// 60 # Board Bath Temperature Sensor
        /// 199 # Cup Sound Speed Temperature
        /// 200 # Bath Temperature Feedback #2 Low Pass Filtered
        /// 201 # Minimum Bath Temperature Calibration Factor #2
        /// 202 # Maximum Bath Temperature Calibration Factor #2
        /// 203 # Cup Sound Speed Temperature Calibration Factor #2 lower point
        /// 204 # Cup Sound Speed Temperature Calibration Factor #2 upper point
        /// 
        /// # main_power
        /// 3 # Clear Start Power Control Parameter
        /// 4 # Discontinuity Max Filter Passes
        /// </summary>
        private void LoadParameterCategories()
        {
            if (_paramCategoriesLoaded) return;

            var sw = Stopwatch.StartNew();

            if (_connectedToAcoustics)
            {
                if (_largestGuix == -1 && _instrument is IInstrument230)
                {
                    _largestGuix = ((IInstrument230)_instrument).LargestGUIx;
                }
                for (int i = 0; i < _largestGuix; i++)
                {
                    if (!_230paramCategories.ContainsKey(i))
                    {
                        _230paramCategories.Add(i, new List<string>());
                    }
                }
            }
            else return;

            try
            {
                var appFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var filePath = Path.Combine(appFolder, PARAM_230_CATEGORIES);
                
                if (File.Exists(filePath))
                {
                    string currentCategory = string.Empty;

                    //        # THE TEMP rolling average to be coupled against
                    string pattern = @"^(\d+\s+)#\s+(.+)$";

                    using (FileStream fs = File.OpenRead(filePath))
                    {
                        using (var reader = new StreamReader(fs, Encoding.UTF8, true, 1024))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                            {
                                if (string.IsNullOrEmpty(line))
                                {
                                    // Ignore blank lines
                                }
                                else
                                {
                                    string lineTrimmed = line.Trim();

                                    if (lineTrimmed.StartsWith("#"))      // Comments start with #
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        Match lineMatch = Regex.Match(lineTrimmed, pattern);
                                        if (lineMatch.Success)
                                        {
                                            if (int.TryParse(lineMatch.Groups[1].Value.Trim(), out int guix))
                                            {
                                                var paramCategory = lineMatch.Groups[2].Value.ToString();
                                                if (guix <= _largestGuix)
                                                {
                                                    if (!_230paramCategories.ContainsKey(guix))     // this is redundant w/ above
                                                    {
                                                        _230paramCategories.Add(guix, new List<string>());
                                                    }
                                                    _230paramCategories[guix].Add(currentCategory);
                                                }
                                                else
                                                {
                                                    if (!InstrumentConfiguration.Taldarix_EmulateAcousticController)
                                                    {
                                                        _logger.Info($"Ignoring GUIX {guix} > largest GUIX supported in this firmware");
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                _logger.Info("Ignoring non-integer GUIX " + lineMatch.Groups[1].Value + " entry in 230ParamsGroups.txt");
                                            }
                                        }
                                        else
                                        {
                                            currentCategory = lineTrimmed;

                                            if (string.Compare(IGNORE_GUIX_CATEGORY, currentCategory, true) != 0 && 
                                                string.Compare(DONT_COLLECT_FOR_METHODS, currentCategory, true) != 0)
                                            {
                                                _categories.Add(currentCategory);
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
                else
                {
                    _logger.Warn("Unable to locate 230ParamsGroups.txt file; no parameters will be saved for this session");
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception occurred while loading 230 parameter categories; no parameters will be saved for this session", ex);
            }

            System.Diagnostics.Trace.WriteLine($"LoadParameterCategories Elapsed={sw.Elapsed}");
            _paramCategoriesLoaded = true;
        }

        public int AddNewSession()
        {
            return _sessionRepository.AddNewSession();
        }

        //===================================
        //
        // private EVENT EXTERNAL METHODS
        //
        //===================================

        /// <summary>
        /// ctor is run at every startup, so Startup parameters are always recorded once per session
        /// via this handler method too. This event is triggered when Hive establishes connection to
        /// acoustics after a period of disconnection.
        /// 
        /// Note the handler method ignores connection loss events.
        /// </summary>
        /// <param name="isConnected">True when the acoustic board is connected</param>
        private void HandleAcousticConnectionChanged(bool isConnected)
        {
            _connectedToAcoustics = isConnected;
            if (_connectedToAcoustics && _instrument is IInstrument230)
            {
                var sw = Stopwatch.StartNew();

                LoadParameterCategories();

                UpdateInstrumentSerialNumber(_instrument.InstrumentSerialNumber);
                DeleteDataOlderThan(DateTime.Now.AddMonths(-6));

                if (_initialConnection)
                {
                    StartOperation(ParameterOperationContext.SessionStart);
                    _initialConnection = false;
                }
                Trace.WriteLine($"HandleAcousticConnectionChanged Elapsed={sw.Elapsed}");
            }
        }

        /// <summary>
        /// Each method relies on one or more sets of acoustic runs, each of which generates
        /// a PSD tab in the GUI data dashboard. We want to record parameters once at the start
        /// of the method so the one setsap applies to all tabs, we will always record 
        /// the same parameters each time a method starts.
        /// </summary>
        /// <param name="methodState">New state of the method</param>
        private void HandleMethodStateChanged(MethodState methodState)
        {
            switch(methodState)
            {
                case MethodState.Starting:
                    StartOperation(ParameterOperationContext.MethodStart);
                    break;
                default:
                    // ignore 
                    break;
            }
        }

        /// <summary>
        /// Method-end parameters are saved when the method state
        /// changes state to Finished, Aborted, Errored or Completed.
        /// </summary>
        /// <param name="finalMethodState">Final state of the method</param>
        private void PerformPostRunActions(MethodState finalMethodState)
        {
            switch(finalMethodState)
            {
                case MethodState.Aborted:
                case MethodState.Failed:
                case MethodState.Completed:
                    StartOperation(ParameterOperationContext.MethodEnd);
                    break;
                default:
                    // other completion states are out of business rules for this method
                    break;
            }
        }

        //===================================
        //
        // private DATA ACCESS METHODS
        //
        //===================================

        /// <summary>
        /// Centralized method to handle starting a parameter operation.
        /// 
        /// This method will start the proper operation, add the operation's parameters
        /// to the database. 
        /// </summary>
        /// <param name="operation">Context of the operation to be recorded</param>
        /// <param name="notes">Text to append to the operation record.</param>
        public void StartOperation(ParameterOperationContext operation, string notes="")
        {
            if (!InstrumentConfiguration.Instrument.Is230Type() || InstrumentConfiguration.Taldarix_EmulateAcousticController) return;
            if (!InstrumentConfiguration.ParamsDatabase_Collect230Parameters)
            {
                switch(operation)
                {
                    case ParameterOperationContext.SessionStart:
                        _logger.Info("The ParamsDatabase_Collect230Parameters setting is false, which turns off parameter collection when SonoLab starts");
                        return;

                    case ParameterOperationContext.MethodStart:
                    case ParameterOperationContext.MethodEnd:
                        _logger.Info("The ParamsDatabase_Collect230Parameters setting is false, which turns off parameter collection for methods");
                        return;

                    default: break;
                }
            }

            string msg = $"Starting {operation} operation";
            _logger.Info(msg);
            Trace.WriteLine(msg);

            var sw = Stopwatch.StartNew();

            try
            {
                _paramOperationRepository.StartParamOperation(operation, notes);

                switch(operation)
                {
                    case ParameterOperationContext.SessionStart:
                        SaveStartupParameters();
                        break;

                    case ParameterOperationContext.MethodStart:
                    case ParameterOperationContext.MethodEnd:
                        SaveMethodRelatedParameters();
                        break;

                    case ParameterOperationContext.OnDemand:
                        SaveStartupParameters();
                        break;

                    default:
                        _logger.Warn($"Unexpected parameter operation: {operation}");
                        break;
                }

                msg = $"Completed {operation} operation Elapsed={sw.Elapsed}";
                _logger.Info(msg);
                Trace.WriteLine(msg);
            }
            catch(Exception ex)
            {
                _logger.Warn($"Exception while trying to initiate a parameters operation {operation}", ex);
            }
        }

        #region Generic database utilities

        private SQLiteConnection ConnectToDbFile(string dbFile = "")
        {
            try
            {
                if (string.IsNullOrEmpty(dbFile))
                {
                    return _parametersDatabase_Instrument.OpenConnection();
                }
                else
                {
                    if (File.Exists(dbFile))
                    {
                        if (_parametersDatabase_File == null)
                        {
                            _parametersDatabase_File = new ParametersDatabase(dbFile);
                        }
                        else
                        {
                            var oldFilePath = Path.GetFullPath(_parametersDatabase_File.SQLiteFilePath);
                            var newFilePath = Path.GetFullPath(dbFile);
                            if (string.Compare(oldFilePath, newFilePath, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                _parametersDatabase_File = new ParametersDatabase(dbFile);
                            }
                        }
                        _parametersDatabase_File.Initialize();
                        return _parametersDatabase_File.OpenConnection();
                    }
                    else
                    {
                        _logger.Warn("File specified for parameters database not found: " + dbFile);
                        return null;
                    }
                }
            }
            catch (SQLiteException sqlx)
            {
                _parametersDatabase_File = null;
                _logger.Warn("Selected file is not a parameters database", sqlx);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// This method queries the database's Session table to retrieve
        /// the latest recorded instrument serial number not the next
        /// Session record created.
        /// </summary>
        /// <remarks>
        /// Searching the history for whether the serial number
        /// has changed over time is unlikely, but still possible
        /// for special situations. For now there is no requirement
        /// to search across more than the most recent session.
        /// </remarks>
        /// <param name="dbFile">Optional. File path to a Parameters.sqlite database file to open and query</param>
        /// <returns>Latest instrument serial number string</returns>
        public string GetInstrumentSerialNumber(string dbFile = "")
        {
            var sw = Stopwatch.StartNew();
            MethodBase m = MethodBase.GetCurrentMethod();

            var allParams = new List<IParamOperationsRecord>();

            string sn = string.Empty;

            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection conn = ConnectToDbFile(dbFile))
                    {
                        if (conn == null) return;

                        using (SQLiteCommand instrumentSNQueryCommand = conn.CreateCommand())
                        {
                            instrumentSNQueryCommand.CommandText = string.Format(SESSION_GET_CURRENT_INSTRUMENT);

                            using (SQLiteDataReader instrumentSNQuery = instrumentSNQueryCommand.ExecuteReader())
                            {
                                if (instrumentSNQuery.Read())
                                {
                                    sn = instrumentSNQuery.GetValue(0).ToString();
                                }
                            }
                        }
                    }
                }
            }, m.ReflectedType.Name + "." + m.Name, _logger, MAX_EXPECTED_DURATION);

            Trace.WriteLine($"GetInstrumentSerialNumber Elapsed={sw.Elapsed}");
            return sn;
        }

        /// <summary>
        /// This method queries the database for all parameters associated with
        /// the latest Session recorded in the database, where the latest session
        /// is based on the DateTime.
        /// 
        /// Use this method for querying parameters on a regular basis after initial
        /// setup, as opposed to during setup.
        /// </summary>
        /// <param name="instrumentSerialNumber">Instrument serial number to query for</param>
        /// <param name="filterCategory">Optional parameter to filter the results on category name</param>
        /// <param name="dbFile">Optional. File path to a Parameters.sqlite database file to open and query</param>
        public IEnumerable<IParamOperationsRecord> GetParamsForLatestSession(string instrumentSerialNumber,
                                                                             string filterCategory = "",
                                                                             string dbFile = "")
        {
            var sw = Stopwatch.StartNew();
            MethodBase m = MethodBase.GetCurrentMethod();

            var allParams = new List<IParamOperationsRecord>();

            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection conn = ConnectToDbFile(dbFile))
                    {
                        if (conn == null) return;

                        string instrumentSerialNum = GetInstrumentSerialNumber(dbFile);

                        using (SQLiteCommand paramsForInstrument = conn.CreateCommand())
                        {
                            paramsForInstrument.CommandText = SELECT_PARAMETERS_FROM_LATEST_SESSION_SQL;
                            paramsForInstrument.Parameters.AddWithValue("@serialNumber", instrumentSerialNum);

                            using (SQLiteDataReader paramsForInstrumentQuery = paramsForInstrument.ExecuteReader())
                            {
                                while (paramsForInstrumentQuery.Read())
                                {
                                    var serial = paramsForInstrumentQuery.GetValue(0);
                                    var sessionDateTimeObj = paramsForInstrumentQuery.GetValue(1);
                                    var guix = Convert.ToInt32(paramsForInstrumentQuery.GetValue(2));
                                    var paramValue = paramsForInstrumentQuery.GetValue(3);
                                    var operationDateTimeObj = paramsForInstrumentQuery.GetValue(4);
                                    var parameterOperationContextStr = paramsForInstrumentQuery.GetValue(5);
                                    var operationNote = paramsForInstrumentQuery.GetValue(6);

                                    DateTime.TryParse(sessionDateTimeObj.ToString(), out DateTime sessionDateTime);
                                    DateTime.TryParse(operationDateTimeObj.ToString(), out DateTime operationDateTime);

                                    Acoustic230Commands guixCmd = (Acoustic230Commands)Convert.ToUInt64(guix);

                                    IParamOperationsRecord rec = new ParamOperationsRecord(serial.ToString(), sessionDateTime, guix, ParameterName(guix), paramValue.ToString(), guixCmd.ToCategory(), operationDateTime, parameterOperationContextStr.ToString(), operationNote.ToString());
                                    allParams.Add(rec);
                                }
                            }
                        }
                    }
                }
            }, m.ReflectedType.Name + "." + m.Name, _logger, MAX_EXPECTED_DURATION);

            if (string.IsNullOrEmpty(filterCategory)) return allParams;
            else
            {
                var filteredParams = allParams.Where<IParamOperationsRecord>(param => _230paramCategories[param.ParamGUIx].Contains(filterCategory));
                Trace.WriteLine($"GetInstrumentSerialNumber Elapsed={sw.Elapsed}");
                return filteredParams;
            }
        }

        /// <summary>
        /// This method queries the database for all parameters associated with
        /// the specified Session.
        /// 
        /// Use this method for querying parameters on a regular basis after initial
        /// setup, as opposed to during setup.
        /// </summary>
        /// <param name="instrumentSerialNumber">Instrument serial number to query for</param>
        /// <param name="from">Start of date range</param>
        /// <param name="to">End of date range</param>
        /// <param name="filterCategory">Optional parameter to filter the results on category name</param>
        /// <param name="dbFile">Optional. File path to a Parameters.sqlite database file to open and query</param>
        /// <returns>Enumberable </returns>
        public IEnumerable<IParamOperationsRecord> GetParamsForDateRange(string instrumentSerialNumber,
                                                                         DateTime from,
                                                                         DateTime to,
                                                                         string filterCategory = "",
                                                                         string dbFile = "")
        {
            var sw = Stopwatch.StartNew();
            MethodBase m = MethodBase.GetCurrentMethod();

            var allParams = new List<IParamOperationsRecord>();

            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                lock (_lockObject)
                {
                    using (SQLiteConnection conn = ConnectToDbFile(dbFile))
                    {
                        if (conn == null) return;

                        string instrumentSerialNum = GetInstrumentSerialNumber(dbFile);

                        using (SQLiteCommand paramsForInstrument = conn.CreateCommand())
                        {
                            paramsForInstrument.CommandText = SELECT_PARAMETERS_FOR_DATE_RANGE_SQL;
                            paramsForInstrument.Parameters.AddWithValue("@fromTime", from.ToString("s"));
                            paramsForInstrument.Parameters.AddWithValue("@toTime", to.ToString("s"));

                            using (SQLiteDataReader paramsForInstrumentQuery = paramsForInstrument.ExecuteReader())
                            {
                                while (paramsForInstrumentQuery.Read())
                                {
                                    var serial = paramsForInstrumentQuery.GetValue(0);
                                    var sessionDateTimeObj = paramsForInstrumentQuery.GetValue(1);
                                    var guix = Convert.ToInt32(paramsForInstrumentQuery.GetValue(2));
                                    var paramValue = paramsForInstrumentQuery.GetValue(3);
                                    var operationDateTimeObj = paramsForInstrumentQuery.GetValue(4);
                                    var parameterOperationContextStr = paramsForInstrumentQuery.GetValue(5);
                                    var operationNote = paramsForInstrumentQuery.GetValue(6);

                                    DateTime.TryParse(sessionDateTimeObj.ToString(), out DateTime sessionDateTime);
                                    DateTime.TryParse(operationDateTimeObj.ToString(), out DateTime operationDateTime);

                                    Acoustic230Commands guixCmd = (Acoustic230Commands)Convert.ToUInt64(guix);

                                    IParamOperationsRecord rec = new ParamOperationsRecord(serial.ToString(), sessionDateTime, guix, ParameterName(guix), paramValue.ToString(), guixCmd.ToCategory(), operationDateTime, parameterOperationContextStr.ToString(), operationNote.ToString());
                                    allParams.Add(rec);
                                }
                            }
                        }
                    }
                }
            }, m.ReflectedType.Name + "." + m.Name, _logger, MAX_EXPECTED_DURATION);

            if (string.IsNullOrEmpty(filterCategory)) return allParams;
            else
            {
                var filteredParams = allParams.Where<IParamOperationsRecord>(param => _230paramCategories[param.ParamGUIx].Contains(filterCategory));
                Trace.WriteLine($"GetParamsForDateRange Elapsed={sw.Elapsed}");
                return filteredParams;
            }
        }

        public bool IsParamCollectedAtStartupOrOnDemand(int guix)
        {
            return _230paramCategories.ContainsKey(guix) && !_230paramCategories[guix].Contains(IGNORE_GUIX_CATEGORY);
        }

        public bool IsParamCollectedForMethods(int guix)
        {
            return _230paramCategories.ContainsKey(guix) && 
                   !_230paramCategories[guix].Contains(IGNORE_GUIX_CATEGORY) &&
                   !_230paramCategories[guix].Contains(DONT_COLLECT_FOR_METHODS);
        }

        public string ParameterName(int guix)
        {
            if (guix < 0 || guix > _largestGuix) return "???";

            Acoustic230Commands cmd = (Acoustic230Commands)Convert.ToUInt64(guix);
            return cmd.ToDescription() ?? "";
        }

        public string ParameterCategory(int guix)
        {
            if (guix < 0 || guix > _largestGuix) return "???";

            Acoustic230Commands cmd = (Acoustic230Commands)Convert.ToUInt64(guix);
            return cmd.ToCategory() ?? "";
        }

        public int NumParamsForStartupOrOnDemand
        {
            get
            {
                if (_numParamsForStartupOrOnDemand == 0)
                {
                    for (int i = 0; i < _largestGuix; i++)
                    {
                        if (IsParamCollectedAtStartupOrOnDemand(i))
                        {
                            _numParamsForStartupOrOnDemand++;
                        }
                    }
                }
                return _numParamsForStartupOrOnDemand;
            }
        }

        public int NumParamsForMethod   
        {
            get
            {
                if (_numParamsForMethod == 0)
                {
                    for (int i = 0; i < _largestGuix; i++)
                    {
                        if (IsParamCollectedForMethods(i))
                        {
                            _numParamsForMethod++;
                        }
                    }
                }
                return _numParamsForMethod;
            }
        }

        /// <summary>
        /// This method queries the 230 acoustics board for values for all
        /// Parameters with a Guix value considered to be Startup or OnDemand.
        /// </summary>
        void SaveStartupParameters()
        {
            if (!_connectedToAcoustics)
            {
                _logger.Warn("SaveStartupParameters() skippped - Not connected to acoustic board.");
                return;
            }

            try
            {
                List<Board230ParamValue> allGuixValues = CollectParameterValues(IsParamCollectedAtStartupOrOnDemand);
                _board230ParamsRepository.SaveParameterValues(allGuixValues);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception while trying to query and save parameter values at start of session", ex);
            }
        }

        /// <summary>
        /// This method queries the 230 acoustics board for values for all
        /// Parameters with a Guix value considered to be Startup or OnDemand.
        /// </summary>
        void SaveOnDemandParameters()
        {
            if (!_connectedToAcoustics)
            {
                _logger.Warn("SaveOnDemandParameters() skippped - Not connected to acoustic board.");
                return;
            }

            try
            {
                _currentParameters.Clear();
                _currentParameters.AppendLine("Parameters read at " + DateTime.Now.ToString("MM-dd-yyyy hh:mm:ss"));

                List<Board230ParamValue> allGuixValues = CollectParameterValues(IsParamCollectedAtStartupOrOnDemand);
                _board230ParamsRepository.SaveParameterValues(allGuixValues);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception while trying to query and save parameter values on demand", ex);
            }
        }

        /// <summary>
        /// This method queries the 230 acoustics board for values for all
        /// Parameters with a Guix value considered to apply to recording
        /// at the start or end of a method. 
        /// </summary>
        void SaveMethodRelatedParameters()
        {
            if (!_connectedToAcoustics)
            {
                _logger.Warn("SaveMethodRelatedParameters() skippped - Not connected to acoustic board.");
                return;
            }

            try
            {
                List<Board230ParamValue> allGuixValues = CollectParameterValues(IsParamCollectedForMethods);
                _board230ParamsRepository.SaveParameterValues(allGuixValues);
            }
            catch (Exception ex)
            {
                _logger.Warn("Exception while trying to query and save parameter values at start or end of method", ex);
            }
        }

        List<Board230ParamValue> CollectParameterValues(Func<int, bool> paramFilter)
        {
            List<Board230ParamValue> allGuixValues = new List<Board230ParamValue>();

            for (int guix=0; guix <= _largestGuix; guix++)
            {
                if (paramFilter(guix))
                {
                    try
                    {
                        var val = _instrument.SendDirectMessage(guix.ToString(), "");
                        allGuixValues.Add(new Board230ParamValue() { ID = guix, Value = val });
                    }
                    catch (SonoLabAcousticException sax) when (sax.AcousticControllerException == AcousticExceptionType.InvalidGuixInCommand)
                    {
                        _logger.Info(guix + " is not valid for this version of firmware, skipping...");
                    }
                    catch (SonoLabAcousticException sax) when (sax.AcousticCommError == CommError.NotConnectedNoRetry && sax.AcousticControllerException == AcousticExceptionType.NotConnected)
                    {
                        _logger.Warn("Acoustics not connected; unable to query parameters...");
                        break;
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("Exception while querying the instrument for parameter " + guix, ex);
                    }
                }
            }
            return allGuixValues;
        }

        #region Sessions Database Methods
        public IEnumerable<string> Categories => _categories;

        public int Get_PK_CurrentSession()
        {
            return _sessionRepository.Get_PK_CurrentSession();
        }

        public void UpdateInstrumentSerialNumber(string serial)
        {
            if (!string.IsNullOrEmpty(serial))
            {
                _sessionRepository.UpdateInstrumentSerialNumber(serial);
            }
        }


        public void DeleteDataOlderThan(DateTime cutoff)
        {
            _sessionRepository.DeleteDataOlderThan(cutoff);
        }
        #endregion
    }
}
