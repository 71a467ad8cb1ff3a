namespace Taldarix.Common.Interfaces
{
    public static class InitInstrumentResultExtentionMethods
    {
        public static bool WasSuccessful(this InitInstrumentResult result)
        {
            return result.Result == InitInstrumentResultType.InitSuccess;
        }

        public static bool InitCommunicationFailure(this InitInstrumentResult result)
        {
            return result.Result == InitInstrumentResultType.AcousticInitCommunicationFailure ||
                   result.Result == InitInstrumentResultType.MotionInitCommunicationFailure;
        }

        /// <summary>
        /// This method checks to see if this InitInstrumentResult indicates the
        /// software will be shutting down.  If it does, it sets the message correctly.
        /// </summary>
        /// <param name="result">The reference to this object</param>
        /// <returns>True if a shutdown has been requested</returns>
        public static bool CheckForShutdown(this InitInstrumentResult result)
        {
            bool isShuttingdown = false;

            if (result.Result == InitInstrumentResultType.AcousticInitCommunicationFailure)
            {
                result.Message = "Unable to connect with instrument.\n\nAcoustics system not responding.\n\nPlease check power and connections and try again.";
                result.MessageTitle = "Cannot Connect to Instrument";
                isShuttingdown = true;
            }
            else if (result.Result == InitInstrumentResultType.MotionInitCommunicationFailure)
            {
                result.Message = "Unable to connect with instrument.\n\nMotion system not responding.\n\nPlease check power and connections and try again.";
                result.MessageTitle = "Cannot Connect to Instrument";
                isShuttingdown = true;
            }
            else if (result.Result == InitInstrumentResultType.InitInvalidInstrumentFailure)
            {
                result.Message = "Connected to a non-valid instrument type, SonoLab will shutdown.\n\nReconnect with Standalone ManField to fix the issue.";
                result.MessageTitle = "Cannot Connect to Instrument";
                isShuttingdown = true;
            }
            else if(result.Result == InitInstrumentResultType.NoSubsystemsResponding)
            {
                // make it clear that both motion and AD subsystems are not responding
                result.Message = "No subsystems responding.\n\nPlease check power and connections.";
                result.MessageTitle = "Initialization Failure";
                // but this doesn't require a shutdown - if we get a curvilinear system, we can start calibrating
            }
            else if (result.Result == InitInstrumentResultType.NoSerialPortsDetected)
            {
                result.Message = "No serial ports detected.\n\nPlease check cabling and power to instrument.";
                result.MessageTitle = "Initialization Failure";
                isShuttingdown = true;
            }
            else if (result.Result == InitInstrumentResultType.MotionInitOtherFailure)
            {
                result.Message = result.Message + "\n\nSonoLab will shutdown.";
                result.MessageTitle = "Motion Controller initialization error";
                isShuttingdown = true;
            }

            return isShuttingdown;
        }
    }
}
