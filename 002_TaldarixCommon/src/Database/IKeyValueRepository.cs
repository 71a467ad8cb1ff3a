using System;

namespace Taldarix.Common.Database
{
    public interface IKeyValueRepository
    {
        /// <summary>
        /// Raised to obtain the instrument name under which the given key is stored
        /// </summary>
        event Func<DatabaseKey, string> GetInstrumentName;

        /// <summary>
        /// Delete the given key and its value from the database
        /// </summary>
        /// <param name="key">Key to delete</param>
        /// <returns>True if successful</returns>
        bool DeleteKey(DatabaseKey key);

        /// <summary>
        /// Get the value of the given key as a bool?
        /// </summary>
        /// <param name="key">Desired key</param>
        /// <returns>Value of key as a bool?</returns>
        bool? GetBoolValue(DatabaseKey key);

        /// <summary>
        /// Get the value of the given key as a DateTime?
        /// </summary>
        /// <param name="key">Desired key</param>
        /// <returns>Value of key as a DateTime?</returns>
        DateTime? GetDateTimeValue(DatabaseKey key);

        /// <summary>
        /// Gets the value of the given key as a TimeSpan?
        /// </summary>
        /// <param name="key">Desired key</param>
        /// <returns>Value of key as a TimeSpan?</returns>
        TimeSpan? GetTimeSpanValue(DatabaseKey key);

        /// <summary>
        /// Get the value of the given key as a double?
        /// </summary>
        /// <param name="key">Desired key</param>
        /// <returns>Value of key as a double?</returns>
        double? GetDoubleValue(DatabaseKey key);

        /// <summary>
        /// Get the value of the given key as an int?
        /// </summary>
        /// <param name="key">Desired key</param>
        /// <returns>Value of key as an int?</returns>
        int? GetIntValue(DatabaseKey key);

        /// <summary>
        /// Read the given key out of the database that holds an object, and write the string value into the object's properties (so objects in the database are mutable)
        /// </summary>
        /// <typeparam name="T">The type of object to read from the database</typeparam>
        /// <param name="key">The key to read from the database</param>
        /// <param name="objectExists">Whether or not the object was found in the database</param>
        /// <returns>The object read from the database</returns>
        T GetObjectValue<T>(DatabaseKey key, out bool objectExists);

        /// <summary>
        /// Get the value of the given key as a string?
        /// </summary>
        /// <param name="key">Desired key</param>
        /// <returns>Value of the key as a string?</returns>
        string GetValue(DatabaseKey key);

        /// <summary>
        /// Determine whether the database contains the given key
        /// </summary>
        /// <param name="key">Key to find in the database</param>
        /// <returns>True if key found in database</returns>
        bool KeyExists(DatabaseKey key);

        /// <summary>
        /// Store the given boolean value in the database with the given key
        /// </summary>
        /// <param name="key">Key with which to store the value</param>
        /// <param name="value">Value to store in the database</param>
        void SetValue(DatabaseKey key, bool value);

        /// <summary>
        /// Store the given DateTime value in the database with the given key
        /// </summary>
        /// <param name="key">Key with which to store the value</param>
        /// <param name="value">Value to store in the database</param>
        void SetValue(DatabaseKey key, DateTime value);

        /// <summary>
        /// Store the given TimeSPan value in the database with the given key
        /// </summary>
        /// <param name="key">Key with which to store the value</param>
        /// <param name="value">Value to store in the database</param>
        void SetValue(DatabaseKey key, TimeSpan value);

        /// <summary>
        /// Store the given double value in the database with the given key
        /// </summary>
        /// <param name="key">Key with which to store the value</param>
        /// <param name="value">Value to store in the database</param>
        void SetValue(DatabaseKey key, double value);

        /// <summary>
        /// Store the given integer value in the database with the given key
        /// </summary>
        /// <param name="key">Key with which to store the value</param>
        /// <param name="value">Value to store in the database</param>
        void SetValue(DatabaseKey key, int value);

        /// <summary>
        /// Store the given string value in the database with the given key
        /// </summary>
        /// <param name="key">Key with which to store the value</param>
        /// <param name="value">Value to store in the database</param>
        void SetValue(DatabaseKey key, string value);

        /// <summary>
        /// Store the given object value in the database with the given key by taking each of its properties, making a string out of them, and storing
        /// them into the database under the keys "objectname.propertyname".  The value stored under "objectname" is the type name.
        /// This will overwrite any existing values
        /// </summary>
        /// <typeparam name="T">The type of object being serialized</typeparam>
        /// <param name="key">The key to store under in the database</param>
        /// <param name="obj">The object to store in the database</param>
        void SetValue<T>(DatabaseKey key, T obj);

        /// <summary>
        /// Rename an instrument name in the database
        /// </summary>
        /// <param name="oldInstrumentName">Name to remove from the database</param>
        /// <param name="newInstrumentName">Name to add to the database</param>
        /// <returns>Number of database entries changed</returns>
        int RenameInstrument(string oldInstrumentName, string newInstrumentName);

        /// <summary>
        /// Delete all database entries associated with the given instrument name
        /// </summary>
        /// <param name="instrumentName">Instrument name to delete from the database</param>
        /// <returns>Number of database entries deleted</returns>
        int DeleteInstrument(string instrumentName);
    }

    /// <summary>
    /// To hold which named table of the Key-Value database to read/write.  
    /// </summary>
    public enum KeyValueTable
    {
        /// <summary>
        /// The default database table for storing key-value data
        /// </summary>
        Default,
        Instrument
    }
}
