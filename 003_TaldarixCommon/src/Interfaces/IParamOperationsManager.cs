/*
 * Manages parameter-collection sessions and operations. A new session gets an int key, and an
 * operation is started from a context with optional notes. Collected records are read back for an
 * instrument serial number, either from the latest session or over a date range.
 */
using System;
using System.Collections.Generic;
using Taldarix.Common.Database;

namespace Taldarix.Common.Interfaces
{
    public interface IParamOperationsManager
    {
        int  Get_PK_CurrentSession();
        void UpdateInstrumentSerialNumber(string serial);

        int AddNewSession();
        void StartOperation(ParameterOperationContext operation, string notes = "");

        IEnumerable<string> Categories { get; }
        string CurrentParameters { get; }
        /// <summary>
        /// Parameters are identified by an int index, shared by these two collection checks and
        /// ParameterName.
        /// </summary>
        bool IsParamCollectedAtStartupOrOnDemand(int guix);
        bool IsParamCollectedForMethods(int guix);
        string ParameterName(int guix);
        int NumParamsForStartupOrOnDemand { get; }
        int NumParamsForMethod { get; }
        /// <summary>
        /// Takes a cutoff DateTime, with the same signature as the session repository's
        /// DeleteDataOlderThan.
        /// </summary>
        void DeleteDataOlderThan(DateTime cutoff);
        string GetInstrumentSerialNumber(string dbFile = ""); // dbFile blank works on the default live database - only use for testing
        /// <summary>
        /// filterCategory and dbFile both default to empty strings.
        /// </summary>
        IEnumerable<IParamOperationsRecord> GetParamsForLatestSession(string instrumentSerialNumber, string filterCategory = "", string dbFile = "");
        IEnumerable<IParamOperationsRecord> GetParamsForDateRange(string instrumentSerialNumber, DateTime from, DateTime to, string filterCategory = "", string dbFile = "");
    }
}
