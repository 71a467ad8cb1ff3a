namespace Taldarix.Common
{
    /// <summary>
    /// Enum describing the cause of the full speed RF Power board Control response message
    /// </summary>
    public enum CommandFaultCause
    {
        None                  = 0x00,
        Unknown               = 0x01,
        WrongIntegrity        = 0x02,
        CmdTooShort           = 0x03,
        IllegalFrequency      = 0x04,
        CannotRunCmd          = 0x05,
        RFCommError           = 0x06,
        IllegalCyclesPerBurst = 0x07,
        IllegalDutyFactor     = 0x08,
        IllegalIntensity      = 0x09,
        RFError               = 0x80, // 1000 0000

        UnrecognizedMessage   = 0xFF
    }
}
