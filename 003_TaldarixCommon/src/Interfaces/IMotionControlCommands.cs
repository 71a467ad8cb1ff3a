namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// Provides common methods for indirectly controlling the motion of ther instrument
    /// </summary>
    public interface IMotionControlCommands
    {
        /// <summary>
        /// If a home has not been established, move to the home position, and calculate
        /// home based on that move.
        /// </summary>
        /// <param name="activityOrigin">Reason for the move</param>
        void EstablishHome(ActivityOrigin activityOrigin);

        /// <summary>
        /// Move to a instrument location (preset position)
        /// </summary>
        /// <param name="location">Target instrument location</param>
        /// <param name="activityOrigin">Reason for the move</param>
        void MoveTo(InstrumentLocation location, ActivityOrigin activityOrigin);

        /// <summary>
        /// Open or close the cover
        /// </summary>
        /// <param name="open">True if you want to open the intrument cover, otherwise false to close the instrument cover</param>
        /// <param name="activityOrigin">Reason for the move</param>
        void CoverControl(bool open, ActivityOrigin activityOrigin);

        /// <summary>
        /// Stop any motion in progress
        /// </summary>
        void Stop();
    }
}
