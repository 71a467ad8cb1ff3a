using System;

namespace Taldarix.Common.Interfaces
{
    public interface IMethodFailureInfo
    {
        string MethodName { get; set; }
        string PlateName { get; set; }
        INiblet FailedNiblet { get; set; }
        MethodState FailedState { get; set; }

        SystemFailureErrorCodes ID { get; set; }
        SystemFailureType Type { get; set; }

        // These are here because we don't know if the error was a chiller220 error or some other error
        string Description { get; set; }
        string DisplayDescription { get; set; }

        ulong BoardErrors { get; set; }
        ulong BoardStatus { get; set; }

        /// <summary>
        /// Special shortcut to create a method failure report with the info in this object
        /// </summary>
        /// <param name="parameters">file name to store the method failure report</param>
        /// <returns>string containing the method failure report.</returns>
        string CreateMethodFailureReport(string parameters = null);

        /// <summary>
        /// The file the method failure report was written to; null until it is written.
        /// </summary>
        string ReportFileName { get; }

    }
}
