using System.Collections.Generic;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// What an R230-family instrument adds to IInstrument (Taldarix.InstrumentManager.Instrument230).
    /// </summary>
    public interface IInstrument230
    {
        /// <summary>
        /// The largest parameter number (guix) the acoustic controller knows.
        /// </summary>
        int LargestGUIx { get; }

        void SaveConfigParametersFromInstrument(string filename, List<string> parms);
    }
}
