namespace Taldarix.Common.Interfaces
{

	public static class InstrumentSubStateExtensionMethods
    {
        /// <summary>
        /// Determines if this sub state is the move to the end of a scan, after which the instrument pauses
        /// </summary>
        /// <param name="instrumentSubState"></param>
        /// <returns></returns>
        public static bool PauseAfterCompletion(this InstrumentSubState instrumentSubState)
        {
            return (instrumentSubState == InstrumentSubState.MoveToScanEnd);
        }

    }
}
