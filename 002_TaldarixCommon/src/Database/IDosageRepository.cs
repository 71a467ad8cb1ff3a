using System.Collections.Generic;
using Taldarix.SonoLab.InstrumentHistory;

namespace Taldarix.Common.Database
{
    public interface IDosageRepository
    {
        /// <summary>
        /// Add the given transducer serial number to the database
        /// </summary>
        /// <param name="xducerSN">SN of the transducer to add</param>
        void AddTransducer(string xducerSN);

        /// <summary>
        /// Get the dosage history for a transducer with the given serial number
        /// </summary>
        /// <param name="xducerSN">Serial number of the transducer to query</param>
        /// <returns>The dosage history with the given serial number</returns>
        TransducerDosageHistory GetDosageForTransducer(string xducerSN);

        /// <summary>
        /// Get the dosage history for all the transducers in the database
        /// </summary>
        IEnumerable<TransducerDosageHistory> DoseHistory { get; }

        /// <summary>
        /// Update the dosage for the transducer with the given serial number, by letting it accumulate the given AIP and Duration
        /// </summary>
        /// <param name="xducerSN">Serial number of the transducer to update</param>
        /// <param name="aipWatts">AIP power level, in Watts, of the recent acoustics</param>
        /// <param name="durationInSeconds">Duration, in seconds, of the recent acoustics</param>
        void AddDosageReading(string xducerSN, double aipWatts, double durationInSeconds);
    }
}
