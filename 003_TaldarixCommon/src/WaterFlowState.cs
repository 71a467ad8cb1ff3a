/*
 * Water flow states, most pairing a Requested member with the state that follows it.
 */
using System.ComponentModel;

namespace Taldarix.Common
{
    public enum WaterFlowState
    {
        /// <summary>
        /// OffRequested is 0 and so the default value; Off is 1 and the rest count up from there,
        /// ending at WaterFlowControlDisabled 13.
        /// </summary>
        [Description("Off")]                OffRequested    = 0,
                                            /// <summary>
                                            /// Off, Leveling, Draining and Circulating have no
                                            /// Description; their label sits on the Requested
                                            /// member above each.
                                            /// </summary>
                                            Off             = 1,
        [Description("Leveling")]           LevelingRequested,
                                            Leveling,
        [Description("Draining")]           DrainingRequested,
                                            Draining,
        [Description("Circulating")]        CirculatingRequested,
                                            Circulating,
        [Description("FillingRequested")]   FillingRequested,
        [Description("Filling")]            Filling,
        [Description("Unknown")]            Unknown,
        [Description("Error")]              Error,
        [Description("FillInterrupted")]    FillInterrupted,
        [Description("Water flow control disabled")] WaterFlowControlDisabled,
    }
}
