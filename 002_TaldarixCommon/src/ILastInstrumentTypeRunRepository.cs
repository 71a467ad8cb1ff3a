/*
 * Reads and stores which InstrumentType ran last, as a get/set pair.
 */
using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public interface ILastInstrumentTypeRunRepository
    {
        InstrumentType GetLastInstrumentTypeRun();
        void SetLastInstrumentTypeRun(InstrumentType instrumentType);
    }
}
