/*
 * Immutable record of one stored parameter value with its session and operation details. The
 * constructor fills it, and private-set properties expose it.
 */
using Taldarix.Common.Interfaces;
using System;


namespace Taldarix.Common.Database
{
    public class ParamOperationsRecord : IParamOperationsRecord
    {
        /// <summary>
        /// Arguments map in order onto the properties below; guix becomes ParamGUIx.
        /// </summary>
        public ParamOperationsRecord(string instSerialNumber, DateTime sessionStart, int guix, string paramName, string paramValue, string paramCategory, DateTime opTimeStamp, string opName, string note)
        {
            SerialNumber = instSerialNumber;
            SessionStart = sessionStart;
            ParamGUIx = guix;
            ParamName = paramName;
            ParamValue = paramValue;
            // Lowered once here, so readers always see lower case; a null category throws at
            // construction.
            ParamCategory = paramCategory.ToLower();
            OperationTimestamp = opTimeStamp;
            Context = opName;
            Note = note;
        }

        public string SerialNumber { get; private set; }                // SerialNumber
        public DateTime SessionStart { get; private set; }              // SessionStart
        public int ParamGUIx { get; private set; }                      // ParamGUIx
        public string ParamName { get; private set; }                   // ParamName
        public string ParamValue { get; private set; }                  // ParamValue
        public string ParamCategory { get; private set; }               // ParamCategory
        public DateTime OperationTimestamp { get; private set; }        // TimeStamp
        /// <summary>
        /// Holds the operation's context label passed in as opName.
        /// </summary>
        public string Context { get; private set; }                     // Context

        public string Note { get; private set; }                        // Note
    }
}
