/*
 * Session storage with int keys: add a session, read the current key, update the instrument serial
 * number and delete data older than a cutoff.
 */
using System;

namespace Taldarix.Common.Interfaces
{
    public interface ISessionRepository : INormalizedDatabase
    {
        int AddNewSession();
        int Get_PK_CurrentSession();
        void UpdateInstrumentSerialNumber(string serial);
        void DeleteDataOlderThan(DateTime cutoff);
    }
}
