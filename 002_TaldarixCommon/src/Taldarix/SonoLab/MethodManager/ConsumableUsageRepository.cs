/*
 * Stores usage counts per consumable and position in a SQLite table, with one row for each pair
 * and its last-usage time. Initialize creates the table, migrates old key-value records into it
 * once, and then trims the table to the configured maximum, keeping the most recently used rows.
 * The get and increment methods each open their work through SonoLabDatabase.Execute and are
 * wrapped in duration logging. Positions are stored as the text of HolderPosition.ToString(), so
 * reads and writes must use the same format.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Taldarix.Common;
using Taldarix.Common.Database;
using Taldarix.Common.Exceptions;
using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab.MethodManager
{
    public class ConsumableUsageRepository : IConsumableUsageRepository
    {
        /// <summary>
        /// This 12-by-8 grid is used only to expand UNKNOWN positions from old records and to
        /// generate bulk data.
        /// </summary>
        private const int DEFAULT_NUMBER_OF_COLUMNS = 12;
        private const int DEFAULT_NUMBER_OF_ROWS = 8;

        private const string TABLE_NAME = "ConsumableUsageCount";
        private const string CONSUMABLE_ID_COLUMN_NAME = "ConsumableId";
        private const string POSITION_COLUMN_NAME = "Position";
        private const string USAGE_COUNT_COLUMN_NAME = "UsageCount";
        private const string LAST_USAGE_COLUMN_NAME = "LastUsage";

        /// <summary>
        /// The composite primary key allows only one row per consumable and position; the REPLACE
        /// statement below relies on it to overwrite that row.
        /// </summary>
        private const string CREATE_TABLE_SQL = @"CREATE TABLE IF NOT EXISTS
                [" + TABLE_NAME + @"] 
                (
                    [" + CONSUMABLE_ID_COLUMN_NAME + @"]    TEXT NOT NULL,
                    [" + POSITION_COLUMN_NAME + @"]         TEXT NOT NULL,
                    [" + USAGE_COUNT_COLUMN_NAME + @"]      INTEGER NOT NULL,
                    [" + LAST_USAGE_COLUMN_NAME + @"]       DATETIME NOT NULL,
                    PRIMARY KEY (ConsumableId, Position)
                )";

        private const string GET_ALL_POSITIONS_SQL = "SELECT Position, UsageCount, LastUsage FROM " + TABLE_NAME + " WHERE ConsumableId = @ConsumableId;";
        private const string GET_SINGLE_POSITION_SQL = "SELECT Position, UsageCount, LastUsage FROM " + TABLE_NAME + " WHERE ConsumableId = @ConsumableId AND Position = @Position;";
        /// <summary>
        /// The subquery reads the existing count while the new row's values are built, and COALESCE
        /// turns a missing row into 0. REPLACE then overwrites any existing row for the pair. For
        /// example, a stored count of 2 becomes 3, a new pair gets 1, and LastUsage is always set
        /// to the supplied time.
        /// </summary>
        private const string INSERT_OR_INCREMENT_SQL = "REPLACE INTO " + TABLE_NAME + " (ConsumableId, Position, LastUsage, UsageCount) VALUES (@ConsumableId, @Position, @LastUsage, COALESCE((SELECT UsageCount FROM " + TABLE_NAME + " WHERE ConsumableId=@ConsumableId AND Position=@Position), 0) + 1)";

        // Used for converting old-format records
        private const string INSERT_SQL = "INSERT INTO " + TABLE_NAME + " (ConsumableId, Position, LastUsage, UsageCount) VALUES (@ConsumableId, @Position, @LastUsage, @UsageCount)";

        private const string COUNT_ROWS_SQL = "SELECT COUNT(*) FROM " + TABLE_NAME;

        // These extra parens are needed to make this a valid SQL
        private const string DELETE_OLD_RECORDS_SQL = "DELETE FROM " + TABLE_NAME + " WHERE ROWID IN (SELECT ROWID FROM " + TABLE_NAME + " ORDER BY LastUsage DESC LIMIT -1 OFFSET @MaxNumberOfRecords)";

        private static readonly ILogger _logger = LoggerManager.GetLogger();

        private IKeyValueRepository _keyValueRepository;

        public ConsumableUsageRepository(IKeyValueRepository keyValueRepository)
        {
            _keyValueRepository = keyValueRepository;
        }

        /// <summary>
        /// The order matters. The table must exist before the conversion counts and inserts rows,
        /// and the conversion runs before trimming so that migrated rows also fall under the record
        /// cap.
        /// </summary>
        public void Initialize()
        {
            SonoLabDatabase.Execute(cxn =>
            {
                EnsureTableExists(cxn);
                ConvertFromOldFormat(cxn);
                DeleteExcessiveRecords(cxn);
            });
        }

        public IEnumerable<ConsumableUsageCount> GetUseageCounts(string consumableId)
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                return SonoLabDatabase.Execute(cxn =>
                {
                    using (var cmd = cxn.CreateCommand())
                    {
                        cmd.CommandText = GET_ALL_POSITIONS_SQL;
                        // The parameter name is given without the @ prefix; System.Data.SQLite
                        // binds it to the @ConsumableId placeholder in the statement.
                        cmd.Parameters.AddWithValue(CONSUMABLE_ID_COLUMN_NAME, consumableId);

                        var usageCounts = new List<ConsumableUsageCount>();


                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                usageCounts.Add(new ConsumableUsageCount
                                {
                                    ConsumableId = consumableId,
                                    Position = reader.GetString(0),
                                    UsageCount = reader.GetInt32(1),
                                    LastUsage = reader.GetDateTime(2)
                                });
                            }
                        }

                        // When the consumable has no rows, an empty list is returned rather than
                        // null.
                        return usageCounts;
                    }
                });
            }, "GetUsageCounts", _logger);
        }

        public ConsumableUsageCount GetUseageCount(string consumableId, HolderPosition position)
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                return SonoLabDatabase.Execute(cxn =>
                {
                    using (var cmd = cxn.CreateCommand())
                    {
                        cmd.CommandText = GET_SINGLE_POSITION_SQL;
                        cmd.Parameters.AddWithValue(CONSUMABLE_ID_COLUMN_NAME, consumableId);
                        cmd.Parameters.AddWithValue(POSITION_COLUMN_NAME, position.ToString());


                        // Only the first row is read and returned at once; with the primary key
                        // there can be at most one.
                        using (var reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                        {
                            while (reader.Read())
                            {
                                return new ConsumableUsageCount
                                {
                                    ConsumableId = consumableId,
                                    Position = reader.GetString(0),
                                    UsageCount = reader.GetInt32(1),
                                    LastUsage = reader.GetDateTime(2)
                                };
                            }
                        }

                        // Null means the pair has never been counted; ConsumableUsageDetector
                        // treats it as under the limit.
                        return null;
                    }
                });
            }, "GetUsageCount", _logger);
        }

        public void IncrementUsageCount(string consumableId, HolderPosition position)
        {
            // Only single positions are accepted, which keeps range positions out of the Position
            // column.
            if (!position.IsSinglePosition()) throw new ArgumentOutOfRangeException("position");

            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                SonoLabDatabase.Execute(cxn =>
                {
                    using (var cmd = cxn.CreateCommand())
                    {
                        cmd.CommandText = INSERT_OR_INCREMENT_SQL;
                        cmd.Parameters.AddWithValue(CONSUMABLE_ID_COLUMN_NAME, consumableId);
                        cmd.Parameters.AddWithValue(POSITION_COLUMN_NAME, position.ToString());
                        // DateTime.Now is local time; DELETE_OLD_RECORDS_SQL orders rows by this
                        // value.
                        cmd.Parameters.AddWithValue(LAST_USAGE_COLUMN_NAME, DateTime.Now);

                        int affectedRows = cmd.ExecuteNonQuery();
                        // The statement should report one changed row; any other number throws,
                        // and the exception is not caught inside this method.
                        if (affectedRows != 1)
                        {
                            throw new Exception(string.Format("Unexpected number of affected rows: {0}", affectedRows));
                        }
                    }
                });
            }, "IncrementUsageCount", _logger);
        }

        private long CountRows(SQLiteConnection cxn)
        {
            using (var cmd = cxn.CreateCommand())
            {
                cmd.CommandText = COUNT_ROWS_SQL;
                // SQLite returns COUNT(*) as a 64-bit integer, hence the cast to long.
                return (long)cmd.ExecuteScalar();
            }
        }

        private void EnsureTableExists(SQLiteConnection cxn)
        {
            using (var cmd = cxn.CreateCommand())
            {
                cmd.CommandText = CREATE_TABLE_SQL;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the number of rows deleted; Initialize does not use the result.
        /// </summary>
        private int DeleteExcessiveRecords(SQLiteConnection cxn)
        {
            return ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                return ExceptionHandler.ExecuteAndLogException(() =>
                {
                    using (var cmd = cxn.CreateCommand())
                    {
                        cmd.CommandText = DELETE_OLD_RECORDS_SQL;
                        // The configured maximum is bound to the OFFSET, so it is the number of
                        // newest rows kept.
                        cmd.Parameters.AddWithValue("MaxNumberOfRecords", InstrumentConfiguration.Taldarix_ConsumableUsageLimit_MaxNumberOfRecords);
                
                        int deletedRows = cmd.ExecuteNonQuery();

                        return deletedRows;
                    }
                }, _logger, 0);
            }, "DeleteOldRecords", _logger);
        }

        /// <summary>
        /// Converts old-format records to new-format records IFF the new-format table has no records in it.
        /// </summary>
        private void ConvertFromOldFormat(SQLiteConnection cxn)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                ExceptionHandler.ExecuteAndLogException(() =>
                {
                    List<ConsumableUsageCount> oldRecords = _keyValueRepository.GetObjectValue<List<ConsumableUsageCount>>(DatabaseKey.ConsumableUsageCounts, out var found);
                    // The old data counts as found only when the key exists and holds a non-empty
                    // list, so an empty list returns without deleting the key.
                    found = (found && oldRecords != null && oldRecords.Count > 0);

                    if (!found)
                    {
                        return;
                    }

                    long rowCount = CountRows(cxn);

                    // Expansion runs in both branches, so the counts in the log messages are of
                    // expanded records, not of the stored old records.
                    List<ConsumableUsageCount> newRecords = ExpandUnknownPositions(oldRecords);

                    // Records are migrated only into an empty table; a plain INSERT into a table
                    // that already has rows could collide with an existing consumable and position
                    // key.
                    if (rowCount == 0)
                    {
                        _logger.Info(string.Format("Converting {0} records to new format", newRecords.Count));

                        foreach (var record in newRecords)
                        {
                            InsertRow(cxn, record);
                        }
                    }
                    else
                    {
                        _logger.Warn(string.Format("Not converting {0} records because new format already in use", newRecords.Count));
                    }

                    _logger.Info(string.Format("Deleting {0} records", newRecords.Count));
                    // The old key is removed whether or not the records were inserted, so a
                    // completed conversion does not run again.
                    _keyValueRepository.DeleteKey(DatabaseKey.ConsumableUsageCounts);
                }, _logger, null);
            }, "ConvertFromOldFormat", _logger);
        }

        private void InsertRow(SQLiteConnection cxn, ConsumableUsageCount usageCount)
        {
            ExcessiveDurationHelper.LogIfExcessiveDuration(() =>
            {
                using (var cmd = cxn.CreateCommand())
                {
                    cmd.CommandText = INSERT_SQL;
                    cmd.Parameters.AddWithValue(CONSUMABLE_ID_COLUMN_NAME, usageCount.ConsumableId);
                    // The stored Position text is written as is, not converted from a
                    // HolderPosition.
                    cmd.Parameters.AddWithValue(POSITION_COLUMN_NAME, usageCount.Position);
                    cmd.Parameters.AddWithValue(LAST_USAGE_COLUMN_NAME, usageCount.LastUsage);
                    cmd.Parameters.AddWithValue(USAGE_COUNT_COLUMN_NAME, usageCount.UsageCount);

                    int affectedRows = cmd.ExecuteNonQuery();
                    if (affectedRows != 1)
                    {
                        throw new SonoLabInvalidStateException(string.Format("Unexpected number of affected rows: {0}", affectedRows));
                    }
                }
            }, "IncrementUsageCount", _logger);
        }

        /// <summary>
        /// Records with an UNKNOWN position are replaced by copies for each concrete position, and
        /// all other records are kept unchanged, in their original order.
        /// </summary>
        private List<ConsumableUsageCount> ExpandUnknownPositions(IEnumerable<ConsumableUsageCount> usageCounts)
        {
            return usageCounts.SelectMany(usageCount =>
            {
                if (usageCount.HolderPosition == HolderPosition.UNKNOWN)
                {
                    return ExpandUnknownPosition(usageCount);
                }
                else
                {
                    return new[] { usageCount };
                }
            }).ToList();
        }

        /// <summary>
        /// Each copy keeps the original count and last usage. For example, on a Line transducer an
        /// UNKNOWN record with count 4 becomes 12 column records with count 4; on a Point
        /// transducer it becomes 12 × 8 = 96 records, column by column.
        /// </summary>
        private IEnumerable<ConsumableUsageCount> ExpandUnknownPosition(ConsumableUsageCount usageCount)
        {
            switch(InstrumentConfiguration.Instrument_TransducerShape)
            {
                case TransducerShape.Line:
                    return Enumerable.Range(1, DEFAULT_NUMBER_OF_COLUMNS)
                                     .Select(columnNumber => new ConsumableUsageCount
                                     {
                                         ConsumableId = usageCount.ConsumableId,
                                         LastUsage = usageCount.LastUsage,
                                         UsageCount = usageCount.UsageCount,
                                         HolderPosition = HolderPositionHelper.ColumnNumberToHolderPosition(columnNumber),
                                     });

                case TransducerShape.Point:
                    return Enumerable.Range(1, DEFAULT_NUMBER_OF_COLUMNS)
                                     .SelectMany(colNumber => Enumerable.Range(1, DEFAULT_NUMBER_OF_ROWS)
                                        .Select(rowNumber => new ConsumableUsageCount
                                        {
                                            ConsumableId = usageCount.ConsumableId,
                                            LastUsage = usageCount.LastUsage,
                                            UsageCount = usageCount.UsageCount,
                                            HolderPosition = HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(colNumber, rowNumber),
                                        }));

                default:
                    // Any other shape throws here, during expansion, before any row has been
                    // inserted.
                    throw new SonoLabInvalidStateException(string.Format("Unknown transducer shape: {0}", InstrumentConfiguration.Instrument_TransducerShape));
            }
        }

        /// <summary>
        /// Inserts 60 days × 30 plates × 12 columns = 21,600 rows, each with count 1 on row 1 and
        /// an ID that has the prefix ConsumableUsageDetector ignores. The last-usage time moves
        /// back 15 days per day, so the last day's rows are 885 days before now. A second call
        /// throws on the first duplicate key, because InsertRow uses a plain INSERT.
        /// </summary>
        public void CreateLotsOfData()
        {
            int numOfDays = 60;
            int numOfPlatesPerDay = 30;
            int numOfColumns = DEFAULT_NUMBER_OF_COLUMNS;

            SonoLabDatabase.Execute(cxn =>
            {
                int count = 0;

                DateTime lastUsage = DateTime.Now;

                for (int day = 0; day < numOfDays; day++)
                {
                    for (int plate = 0; plate < numOfPlatesPerDay; plate++)
                    {
                        string consumableId = string.Format("GeneratedTagId{0}", count);

                        for (int colNum = 1; colNum <= numOfColumns; colNum++)
                        {
                            HolderPosition position = HolderPositionHelper.ColumnAndRowNumbersToHolderPosition(colNum, 1);

                            InsertRow(cxn, new ConsumableUsageCount() {ConsumableId = consumableId, HolderPosition = position, LastUsage = lastUsage, UsageCount = 1});
                        }

                        count++;
                    }

                    // Older dates place these rows first in line for DeleteExcessiveRecords the
                    // next time Initialize runs.
                    lastUsage = lastUsage.AddDays(-15);
                }
            });
        }
    }
}
