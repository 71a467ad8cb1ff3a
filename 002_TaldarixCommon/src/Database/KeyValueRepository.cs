using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Taldarix.Common.Database
{
    /// <summary>
    /// Key/value store in the SonoLab database. Values are kept as text in one table; a key stored for a
    /// cluster instrument carries that instrument's name, the common keys carry an empty name.
    /// </summary>
    public class KeyValueRepository : IKeyValueRepository
    {
        private const string TABLE_NAME = "KeyValue";

        private const string CREATE_TABLE_SQL = "CREATE TABLE IF NOT EXISTS " + TABLE_NAME +
                                                "(Instrument TEXT NOT NULL DEFAULT '', Key TEXT NOT NULL, Value TEXT NOT NULL, PRIMARY KEY (Instrument, Key))";
        private const string SELECT_SQL = "SELECT Value FROM " + TABLE_NAME + " WHERE Instrument = @Instrument AND Key = @Key";
        private const string REPLACE_SQL = "REPLACE INTO " + TABLE_NAME + " (Instrument, Key, Value) VALUES (@Instrument, @Key, @Value)";
        private const string DELETE_SQL = "DELETE FROM " + TABLE_NAME + " WHERE Instrument = @Instrument AND Key = @Key";
        private const string RENAME_INSTRUMENT_SQL = "UPDATE " + TABLE_NAME + " SET Instrument = @NewInstrument WHERE Instrument = @Instrument";
        private const string DELETE_INSTRUMENT_SQL = "DELETE FROM " + TABLE_NAME + " WHERE Instrument = @Instrument";

        private const string DATETIME_FORMAT = "o";

        private bool _tableEnsured = false;

        public event Func<DatabaseKey, string> GetInstrumentName;

        protected string GetInstrumentNameFromKey(DatabaseKey key)
        {
            return GetInstrumentName?.Invoke(key);
        }

        #region Storage

        public virtual bool KeyExists(DatabaseKey key)
        {
            return GetValue(key) != null;
        }

        public virtual string GetValue(DatabaseKey key)
        {
            return Execute((cxn, instrument, keyName) =>
            {
                using (var cmd = cxn.CreateCommand())
                {
                    cmd.CommandText = SELECT_SQL;
                    cmd.Parameters.AddWithValue("@Instrument", instrument);
                    cmd.Parameters.AddWithValue("@Key", keyName);
                    return cmd.ExecuteScalar() as string;
                }
            }, key);
        }

        public virtual void SetValue(DatabaseKey key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value), "Value cannot be null; use DeleteKey instead");

            Execute((cxn, instrument, keyName) =>
            {
                using (var cmd = cxn.CreateCommand())
                {
                    cmd.CommandText = REPLACE_SQL;
                    cmd.Parameters.AddWithValue("@Instrument", instrument);
                    cmd.Parameters.AddWithValue("@Key", keyName);
                    cmd.Parameters.AddWithValue("@Value", value);
                    return cmd.ExecuteNonQuery();
                }
            }, key);
        }

        public virtual bool DeleteKey(DatabaseKey key)
        {
            return Execute((cxn, instrument, keyName) =>
            {
                using (var cmd = cxn.CreateCommand())
                {
                    cmd.CommandText = DELETE_SQL;
                    cmd.Parameters.AddWithValue("@Instrument", instrument);
                    cmd.Parameters.AddWithValue("@Key", keyName);
                    return cmd.ExecuteNonQuery() > 0;
                }
            }, key);
        }

        public virtual int RenameInstrument(string oldInstrumentName, string newInstrumentName)
        {
            return SonoLabDatabase.Execute(cxn =>
            {
                EnsureTableExists(cxn);
                using (var cmd = cxn.CreateCommand())
                {
                    cmd.CommandText = RENAME_INSTRUMENT_SQL;
                    cmd.Parameters.AddWithValue("@Instrument", oldInstrumentName);
                    cmd.Parameters.AddWithValue("@NewInstrument", newInstrumentName);
                    return cmd.ExecuteNonQuery();
                }
            });
        }

        public virtual int DeleteInstrument(string instrumentName)
        {
            return SonoLabDatabase.Execute(cxn =>
            {
                EnsureTableExists(cxn);
                using (var cmd = cxn.CreateCommand())
                {
                    cmd.CommandText = DELETE_INSTRUMENT_SQL;
                    cmd.Parameters.AddWithValue("@Instrument", instrumentName);
                    return cmd.ExecuteNonQuery();
                }
            });
        }

        private T Execute<T>(Func<System.Data.SQLite.SQLiteConnection, string, string, T> function, DatabaseKey key)
        {
            string instrument = GetInstrumentNameFromKey(key) ?? "";
            string keyName = Enum.GetName(typeof(DatabaseKey), key);
            return SonoLabDatabase.Execute(cxn =>
            {
                EnsureTableExists(cxn);
                return function(cxn, instrument, keyName);
            });
        }

        private void EnsureTableExists(System.Data.SQLite.SQLiteConnection cxn)
        {
            if (_tableEnsured) return;
            using (var cmd = cxn.CreateCommand())
            {
                cmd.CommandText = CREATE_TABLE_SQL;
                cmd.ExecuteNonQuery();
            }
            _tableEnsured = true;
        }

        #endregion Storage

        #region Typed values

        public bool? GetBoolValue(DatabaseKey key)
        {
            return bool.TryParse(GetValue(key), out bool value) ? value : null;
        }

        public DateTime? GetDateTimeValue(DatabaseKey key)
        {
            return DateTime.TryParseExact(GetValue(key), DATETIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime value) ? value : null;
        }

        public TimeSpan? GetTimeSpanValue(DatabaseKey key)
        {
            return TimeSpan.TryParse(GetValue(key), CultureInfo.InvariantCulture, out TimeSpan value) ? value : null;
        }

        public double? GetDoubleValue(DatabaseKey key)
        {
            return double.TryParse(GetValue(key), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : null;
        }

        public int? GetIntValue(DatabaseKey key)
        {
            return int.TryParse(GetValue(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : null;
        }

        public T GetObjectValue<T>(DatabaseKey key, out bool objectExists)
        {
            string json = GetValue(key);
            objectExists = json != null;
            return objectExists ? JsonConvert.DeserializeObject<T>(json) : default(T);
        }

        public void SetValue(DatabaseKey key, bool value) => SetValue(key, value.ToString());

        public void SetValue(DatabaseKey key, DateTime value) => SetValue(key, value.ToString(DATETIME_FORMAT, CultureInfo.InvariantCulture));

        public void SetValue(DatabaseKey key, TimeSpan value) => SetValue(key, value.ToString("c", CultureInfo.InvariantCulture));

        public void SetValue(DatabaseKey key, double value) => SetValue(key, value.ToString("R", CultureInfo.InvariantCulture));

        public void SetValue(DatabaseKey key, int value) => SetValue(key, value.ToString(CultureInfo.InvariantCulture));

        public void SetValue<T>(DatabaseKey key, T obj) => SetValue(key, JsonConvert.SerializeObject(obj));

        #endregion Typed values
    }
}
