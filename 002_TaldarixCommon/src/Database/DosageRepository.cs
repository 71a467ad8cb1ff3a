/*
 * Keeps running totals of delivered watts and duration for each transducer serial number in a
 * Dosage table, reached through SonoLabDatabase.Execute. Each public call creates the table on
 * first use, checks whether the serial number already has a row, and then reads, inserts or
 * replaces that row. AddDosageReading adds a reading to the stored totals, AddTransducer inserts a
 * zeroed row, and the read paths return TransducerDosageHistory objects. Several paths log
 * database failures as warnings instead of throwing, so callers can get zero totals, an empty
 * history or no write at all.
 */
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;
using Taldarix.SonoLab.InstrumentHistory;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace Taldarix.Common.Database
{
    public class DosageRepository : IDosageRepository
    {

        private const int MAX_EXPECTED_DURATION = 10000;

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        #region Constants

        private const string DATABASE_FILENAME = "SonoLab.sqlite";
        private const string PASSWORD = "<PASSWORD>";

        private const string TABLE_NAME = "Dosage";
        /// <summary>
        /// Per-instance flag. After CREATE_TABLE_SQL has succeeded, later calls skip it.
        /// </summary>
        private bool _tableEnsured = false;
        private const string XDUCER_SERIAL_NUMBER_COLUMN_NAME = "XDucerSN";
        private const string TOTAL_WATTS_COLUMN_NAME = "TotalWatts";
        private const string TOTAL_DURATION_COLUMN_NAME = "TotalDuration";

        /// <summary>
        /// XDucerSN is the primary key, so each serial number has at most one row, and a new row
        /// starts at 0.0 for both totals.
        /// </summary>
        private const string CREATE_TABLE_SQL = "CREATE TABLE IF NOT EXISTS Dosage(" +
                                                                                XDUCER_SERIAL_NUMBER_COLUMN_NAME + " TEXT NOT NULL PRIMARY KEY, " +
                                                                                TOTAL_WATTS_COLUMN_NAME + " REAL NOT NULL DEFAULT 0.0, " +
                                                                                TOTAL_DURATION_COLUMN_NAME + " REAL NOT NULL DEFAULT 0.0" +
                                                              ")";

        /// <summary>
        /// Because XDucerSN is the primary key, the count is either 0 or 1.
        /// </summary>
        private const string IS_SERIAL_NUMBER_PRESENT_SQL = "SELECT COUNT(*) AS IsPresent FROM Dosage WHERE XDucerSN = @XDucerSN";

        /// <summary>
        /// Relies on the column order of CREATE_TABLE_SQL (serial, watts, duration), which
        /// GetHistoryForAllTransducers reads by position.
        /// </summary>
        private const string SELECT_ALL = "SELECT * FROM Dosage";

        private const string INSERT_TRANSDUCER_SQL = "INSERT INTO Dosage(XDucerSN) VALUES (@XDucerSN)";

        private const string GET_DOSAGE_SQL = "SELECT TotalWatts,TotalDuration FROM Dosage WHERE XDucerSN = @XDucerSN";
        /// <summary>
        /// REPLACE removes any row with the same XDucerSN before inserting, so this one statement
        /// both creates and overwrites a transducer's totals.
        /// </summary>
        private string INSERT_OR_UPDATE_DOSAGE_SQL = "REPLACE INTO Dosage (" +
                                                                                    XDUCER_SERIAL_NUMBER_COLUMN_NAME + ", " +
                                                                                    TOTAL_WATTS_COLUMN_NAME + ", " +
                                                                                    TOTAL_DURATION_COLUMN_NAME +
                                                                            ") VALUES (@XDucerSN, @TotalWatts, @TotalDuration)";

        #endregion // Constants

        #region IDosageRepository implemenation

        #region public Current values

        public string TableName => TABLE_NAME;



        #endregion // public Current values

        #endregion // IDosageRepository implemenation

        #region private implementation

        private void EnsureTablesExist(SQLiteConnection cxn)
        {
            if (!_tableEnsured) 
            {
                using (SQLiteCommand c = cxn.CreateCommand())
                {
                    c.CommandText = CREATE_TABLE_SQL;
                    c.ExecuteNonQuery();
                    _tableEnsured = true;
                }
            }
        }

        /// <summary>
        /// Connection-less overload. It runs the check on the connection that
        /// SonoLabDatabase.Execute hands in, after making sure the table exists.
        /// </summary>
        private bool IsSerialNumberPresent(string xducerSN)
        {
           return SonoLabDatabase.Execute<bool>((cxn) =>
            {
                EnsureTablesExist(cxn);
                return IsSerialNumberPresent(cxn, xducerSN);
            });
        }

        /// <summary>
        /// Counts matching rows on the caller's connection. A query exception is logged and leaves
        /// the count at 0, so a database error reads as 'not present'.
        /// </summary>
        private bool IsSerialNumberPresent(SQLiteConnection cxn, string xducerSN)
        {
            int snCount = 0;

            System.Reflection.MethodBase thisMethod = System.Reflection.MethodBase.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {        
                try
                    {
                        using (SQLiteCommand c = cxn.CreateCommand())
                        {
                            c.CommandText = IS_SERIAL_NUMBER_PRESENT_SQL;
                            c.Parameters.AddWithValue("@" + XDUCER_SERIAL_NUMBER_COLUMN_NAME, xducerSN);
                            // ExecuteScalar returns the COUNT result, which Convert.ToInt32 turns
                            // into an int.
                            snCount = Convert.ToInt32(c.ExecuteScalar());
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Warn("Exception while checking whether transducer " + xducerSN + " is present in database", ex);
                    }
                
            }, thisMethod.ReflectedType.Name + "." + thisMethod.Name, _logger, MAX_EXPECTED_DURATION);   

            return snCount > 0;
        }

        /// <summary>
        /// Reads every Dosage row into a list. A row whose columns cannot be read as a string and
        /// two doubles is logged and skipped. A failure of the whole query is logged, and the rows
        /// read before it are returned, possibly none.
        /// </summary>
        private List<TransducerDosageHistory> GetHistoryForAllTransducers()
        {
            List<TransducerDosageHistory> history = new List<TransducerDosageHistory>();

            System.Reflection.MethodBase thisMethod = System.Reflection.MethodBase.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                try
                {
                    SonoLabDatabase.Execute((cxn) =>
                    {
                        EnsureTablesExist(cxn);
                        using (SQLiteCommand c = cxn.CreateCommand())
                        {
                            c.CommandText = SELECT_ALL;
                            using (SQLiteDataReader r = c.ExecuteReader())
                            {
                                while (r.Read())
                                {
                                    try
                                    {
                                        string sn = r.GetString(0);
                                        double dose = r.GetDouble(1);
                                        double duration = r.GetDouble(2);
                                        history.Add(new TransducerDosageHistory(sn, dose, duration));
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.Warn("Exception while retrieving transducer dosage columns from database", ex);
                                    }
                                }
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.Warn("Exception while retrieving transducer dosage info from database", ex);
                }
            }, thisMethod.ReflectedType.Name + "." + thisMethod.Name, _logger, MAX_EXPECTED_DURATION);
            return history;
        }


        /// <summary>
        /// Adds the reading to the transducer's stored totals and writes them back with REPLACE.
        /// For a known serial holding 50 and 10, a reading of 5 watts over 2 seconds stores 55 and
        /// 12. An unknown serial gets a new row holding just 5 and 2. Failures, including an
        /// unexpected row count, are logged, not thrown.
        /// </summary>
        public void AddDosageReading(string xducerSN, double aipWatts, double durationInSeconds)
        {
            double wattsToStore = aipWatts;
            double durationToStore = durationInSeconds;

            string sql = this.INSERT_OR_UPDATE_DOSAGE_SQL;

            System.Reflection.MethodBase thisMethod = System.Reflection.MethodBase.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                try
                {
                    SonoLabDatabase.Execute((cxn) =>
                    {
                        EnsureTablesExist(cxn);

                        // is this transducer known to us?
                        bool snPresent = IsSerialNumberPresent(cxn, xducerSN);
                        // Only a present serial has totals to add to. Otherwise wattsToStore and
                        // durationToStore keep the raw reading.
                        if (snPresent)
                        {
                            // We know this transducer; update entry in database
                            TransducerDosageHistory currDosage = GetDosageForTransducer(cxn, xducerSN);
                            // Debug.WriteLine is compiled only when DEBUG is defined, so this
                            // trace and the timing line below appear only in debug builds.
                            Debug.WriteLine($"xducerSN={xducerSN}, snPresent={snPresent}, aipWatts={aipWatts}, durationInSeconds={durationInSeconds}, currDosage.TotalDose={currDosage.TotalDose}, currDosage.TotalDuration={currDosage.TotalDuration}");

                            wattsToStore = currDosage.TotalDose + aipWatts;
                            durationToStore = currDosage.TotalDuration + durationInSeconds;


                        }

                        using (SQLiteCommand c = cxn.CreateCommand())
                        {
                            c.CommandText = sql;
                            c.Parameters.AddWithValue(XDUCER_SERIAL_NUMBER_COLUMN_NAME, xducerSN);
                            c.Parameters.AddWithValue(TOTAL_WATTS_COLUMN_NAME, wattsToStore);
                            c.Parameters.AddWithValue(TOTAL_DURATION_COLUMN_NAME, durationToStore);

                            System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
                            int rows = c.ExecuteNonQuery();
                            Debug.WriteLine($"AddDosageReading: {sw.ElapsedMilliseconds} milliseconds    sql={sql}");

                            // Any row count other than one throws into the catch below, which only
                            // logs it.
                            if (rows != 1) 
                            {
                                throw new Exception(string.Format("Unexpected number of affected rows: {0}", rows));
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.Warn("Exception while adding new dosage values to database", ex);
                }
            }, thisMethod.ReflectedType.Name + "." + thisMethod.Name, _logger, MAX_EXPECTED_DURATION);
        }

        /// <summary>
        /// Inserts a row with zero totals unless the serial is already present. The presence check
        /// runs in its own SonoLabDatabase.Execute call before the insert. Insert errors, such as a
        /// primary key clash, are logged, not thrown.
        /// </summary>
        public void AddTransducer(string xducerSN)
        {

            // is this transducer known to us?
            bool snPresent = IsSerialNumberPresent(xducerSN);
            if (snPresent) return;

            System.Reflection.MethodBase thisMethod = System.Reflection.MethodBase.GetCurrentMethod();
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                try
                {
                    SonoLabDatabase.Execute((cxn) =>
                    {
                        EnsureTablesExist(cxn);
                        using (SQLiteCommand c = cxn.CreateCommand())
                        {
                            c.CommandText = INSERT_TRANSDUCER_SQL;
                            c.Parameters.AddWithValue("@" + XDUCER_SERIAL_NUMBER_COLUMN_NAME, xducerSN);
                            int rows = c.ExecuteNonQuery();
                            if (rows != 1)
                            {
                                throw new Exception(string.Format("Unexpected number of affected rows: {0}", rows));
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.Warn("Exception while adding new transducer serial number to database", ex);
                }
            }, thisMethod.ReflectedType.Name + "." + thisMethod.Name, _logger, MAX_EXPECTED_DURATION);
        }

        /// <summary>
        /// Runs through SonoLabDatabase.Execute, ensures the table exists and delegates to the
        /// overload that takes a connection.
        /// </summary>
        public TransducerDosageHistory GetDosageForTransducer(string xducerSN)
        {
            return SonoLabDatabase.Execute<TransducerDosageHistory>((cxn) =>
            {
                EnsureTablesExist(cxn);
                return GetDosageForTransducer(cxn, xducerSN);
            });

        }

        /// <summary>
        /// Returns zeros for an unknown serial and logs a warning. Presence is checked through the
        /// connection-less overload, and the totals are then read on cxn. A read exception is
        /// logged and leaves the remaining totals at 0.0; if the dose fails, duration is not read
        /// either.
        /// </summary>
        public TransducerDosageHistory GetDosageForTransducer(SQLiteConnection cxn, string xducerSN)
        {
            double dose = 0.0;
            double duration = 0.0;

            if (IsSerialNumberPresent(xducerSN))
            {

                System.Reflection.MethodBase thisMethod = System.Reflection.MethodBase.GetCurrentMethod();
                ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
                {
                    using (SQLiteCommand c = cxn.CreateCommand())
                    {
                        c.CommandText = GET_DOSAGE_SQL;
                        c.Parameters.AddWithValue("@" + XDUCER_SERIAL_NUMBER_COLUMN_NAME, xducerSN);
                        // SingleRow is enough because XDucerSN is the primary key.
                        using (SQLiteDataReader r = c.ExecuteReader(CommandBehavior.SingleRow))
                        {
                            if (r.Read())
                            {
                                try
                                {
                                    dose = r.GetDouble(0);
                                    duration = r.GetDouble(1);
                                }
                                catch (Exception e)
                                {
                                    _logger.Warn(e);
                                }
                            }
                        }
                    }
                }, thisMethod.ReflectedType.Name + "." + thisMethod.Name, _logger, MAX_EXPECTED_DURATION);

            }
            else
            {
                _logger.Warn("Transducer serial number " + xducerSN + " is not present in the database");
            }

            return new TransducerDosageHistory(xducerSN, dose, duration);
        }

        /// <summary>
        /// Runs a fresh query on every access; nothing is cached.
        /// </summary>
        public IEnumerable<TransducerDosageHistory> DoseHistory => GetHistoryForAllTransducers();
        #endregion // private implementation

    }
}
