using System.ComponentModel;

namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// An enumeration of possible NM8922 board types for which a new IP address can be set.
    /// </summary>
    public enum ChangeBoardIPType
    {
        [Description("Acoustic Controller")]
        Acoustic = 0,  /// <summary> The new IP address is for the acoustic controller. </summary>
        [Description("Motion Controller")]
        Motion = 1,  /// <summary> The new IP address is for the motion controller. </summary>
        [Description("RFID Controller")]
        RFID = 2  /// <summary> The new IP address is for the RFID controller. </summary>
    }
}
