namespace Taldarix.MotionController
{
    /// <summary>
    /// The error code the Galil board reports (TC command) after it answered a command with '?'.
    /// Codes the board does not report (communication timeouts) lie outside its range.
    /// </summary>
    public enum TC0ResultCode
    {
        NoError = 0,
        UnrecognizedCommand = 1,
        CommandNotValidWhileRunning = 7,
        CommandNotValidWhileNotRunning = 8,
        CommandNotValidWhenContouring = 18,
        BZ_CommandTimeout = 114,
        SerialPortTimeout = 1000,
    }
}
