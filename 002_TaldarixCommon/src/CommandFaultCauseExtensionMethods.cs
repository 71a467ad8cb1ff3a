namespace Taldarix.Common
{
    /// <summary>
    /// Extensions for the CommandFaultCause enumeration
    /// </summary>
    public static class CommandFaultCauseExtensionMethods
    {
        /// <summary>
        /// Returns whether this CommandFaultCause value corresponds to a PowerBoardError
        /// </summary>
        /// <param name="cause">A <see cref="CommandFaultCause" /></param>
        /// <returns>true if RFCommError or RFError, false in all other cases</returns>
        public static bool IsPowerBoardError(this CommandFaultCause cause)
        {
            switch (cause)
            {
                case CommandFaultCause.RFCommError:
                case CommandFaultCause.RFError:

                    return true;

                default:

                    return false;
            }
        }
    }
}
