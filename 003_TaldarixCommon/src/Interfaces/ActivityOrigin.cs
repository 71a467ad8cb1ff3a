namespace Taldarix.Common.Interfaces
{
    public enum ActivityOrigin
    {
        /// <summary>
        /// Used for the initial Activity created on startup
        /// </summary>
        [System.ComponentModel.Description("Used for the initial Activity created on startup")]
        None,

        /// <summary>
        /// Initiated from user-accessible SonoLab UI
        /// </summary>
        [System.ComponentModel.Description("Initiated from user-accessible SonoLab UI")]
        UserUI,

        /// <summary>
        /// Initiated from ManField UI
        /// </summary>
        [System.ComponentModel.Description("Initiated from ManField UI")]
        ManFieldUI,

        /// <summary>
        /// Initiated via the API
        /// </summary>
        [System.ComponentModel.Description("Initiated via the API")]
        API,

        /// <summary>
        /// Initiated from one of these operations: fill on startup, periodic fill, schedule ready, schedule off
        /// </summary>
        [System.ComponentModel.Description("Initiated from one of these operations: fill on startup, periodic fill, schedule ready, schedule off")]
        Automatic
    }
}
