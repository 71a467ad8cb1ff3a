using System;

namespace Taldarix.Common.Exceptions
{
    /// <summary>
    /// Work resumes after a door or light curtain interlock.
    /// </summary>
    [Serializable]
    public class ResumeFollowingDoorOrLightCurtainInterlockException : SonoLabException
    {
        public ResumeFollowingDoorOrLightCurtainInterlockException() : base() { }

        public ResumeFollowingDoorOrLightCurtainInterlockException(string message)
            : base(message) { }

        public ResumeFollowingDoorOrLightCurtainInterlockException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
