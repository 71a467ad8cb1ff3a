using Taldarix.Common.Interfaces;

namespace Taldarix.SonoLab
{
    /// <summary>
    /// Questions SonoLabCore asks of an instrument type, answered from what Common's InstrumentTypeExtensionMethods reads off the type.
    /// </summary>
    public static class InstrumentTypeQuestions
    {
        /// <summary>
        /// Process steps (a scan of the plate's positions) belong to the 230 electronics' methods.
        /// </summary>
        public static bool CanHaveProcessSteps(this InstrumentType instrumentType)
        {
            return instrumentType.Is230Type();
        }

        /// <summary>
        /// An instrument that reads the plates' RFID tags runs only plates that come from Taldarix.
        /// </summary>
        public static bool RequiresTaldarixPlates(this InstrumentType instrumentType)
        {
            return instrumentType.IsInternalRFIDSupported();
        }

        /// <summary>
        /// The cluster manager launches a SonoLab for the LE220-plus (SonoLab 10.0) and the R230 (SonoLab 10.1).
        /// </summary>
        public static bool CanBeClustered(this InstrumentType instrumentType)
        {
            return instrumentType == InstrumentType.LE220P || instrumentType == InstrumentType.R230;
        }
    }
}
