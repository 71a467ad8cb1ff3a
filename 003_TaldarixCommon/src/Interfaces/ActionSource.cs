namespace Taldarix.Common.Interfaces
{

    /// <summary>
    /// This enumeration represents what initiated the results of an Action.
    /// </summary>
    public enum ActionSource
    {
        /// <summary>
        /// No Source Specified
        /// </summary>
        [System.ComponentModel.Description("None")]
        None,

        /// <summary>
        /// The default system source. e.g. where the system automatically did something on its own.
        /// </summary>
        [System.ComponentModel.Description("Default")]
        Default,

        /// <summary>
        /// This source indicates that the user initiated the action either via manual button pushes or starting method. 
        /// </summary>
        [System.ComponentModel.Description("User")]
        User,

        /// <summary>
        /// This source indicates that the user initiated the action directly in CBMS method.
        /// </summary>
        [System.ComponentModel.Description("User")]
        UserCBMS,

        /// <summary>
        /// This source indicates that an external user's application initiated the action via API calls. 
        /// </summary>
        [System.ComponentModel.Description("API")]
        API,

        /// <summary>
        /// This source indicates that a scheduled task initiated the action.
        /// </summary>
        [System.ComponentModel.Description("Schedule")]
        Schedule
    }

}
