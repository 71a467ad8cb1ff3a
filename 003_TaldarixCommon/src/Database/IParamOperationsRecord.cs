/*
 * Read-only record of one parameter operation: parameter identity, value and category, timestamps,
 * context, note and serial number, exposed through getters only.
 */
using System;

namespace Taldarix.Common.Database
{
    public interface IParamOperationsRecord
    {
        string Context { get; }
        string Note { get; }
        DateTime OperationTimestamp { get; }
        int ParamGUIx { get; }
        string ParamName { get; }
        string ParamValue { get; }
        string ParamCategory { get; }
        string SerialNumber { get; }
        DateTime SessionStart { get; }
    }
}
