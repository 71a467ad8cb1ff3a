using Taldarix.Common.Interfaces;

namespace Taldarix.Common
{
    public class SystemFailureInfo : ISystemFailureInfo
    {
        /// <summary>
        /// The information for a detail system failure
        /// </summary>
        /// <param name="id"></param>
        /// <param name="failureType"></param>
        /// <param name="description"></param>
        /// <param name="displayDescription"></param>
        public SystemFailureInfo(SystemFailureErrorCodes id, SystemFailureType failureType, string description, string displayDescription, string exceptionMessage = null)
        {
            this.ID = id;
            this.FailureType = failureType;
            this.Description = description; //description for the log | can contain \r\n and remaining tabbed out
            this.DisplayDescription = displayDescription; //description for the message box must keep each item on a line 
            this.ExceptionMessage = exceptionMessage;
        }

        /// <summary>
        /// Failure Number. zero is no failure.
        /// </summary>
        public SystemFailureErrorCodes ID { get; set; }
        /// <summary>
        /// Failure type.
        /// </summary>
        public SystemFailureType FailureType { get; set; }
        /// <summary>
        /// Failure Info.
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Failure Info for display
        /// </summary>
        public string DisplayDescription { get; set; }
        public string ExceptionMessage { get; set; }
    }
}
