/*
 * Stores the instrument type that was last run as its enum name in a key-value store and reads it
 * back, returning None when nothing is stored or the text does not parse.
 */
using System;
using Taldarix.Common.Interfaces;
using Taldarix.Common.Database;

namespace Taldarix.Common
{
    public class LastInstrumentTypeRunRepository : ILastInstrumentTypeRunRepository
    {
        IKeyValueRepository _keyValueRepository;
        public LastInstrumentTypeRunRepository(IKeyValueRepository keyValueRepository)
        {
            _keyValueRepository = keyValueRepository;
        }

        public InstrumentType GetLastInstrumentTypeRun()
        {
            var value = _keyValueRepository.GetValue(DatabaseKey.LastInstrumentTypeRun);
            // Enum.TryParse also accepts numeric text, so any stored value that is neither a name
            // nor a number yields None.
            if (value != null && Enum.TryParse(value, out InstrumentType result))
                return result;
            return InstrumentType.None;
        }

        public void SetLastInstrumentTypeRun(InstrumentType instrumentType)
        {
            _keyValueRepository.SetValue(DatabaseKey.LastInstrumentTypeRun, instrumentType.ToString());
        }
    }

}
