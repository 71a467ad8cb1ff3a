/*
 * Maps each TC0ResultCode to whether retrying the command is expected to fail.
 */
namespace Taldarix.MotionController
{
    public static class TC0ResultCodeExtensionMethods
    {
        public static bool RetryWillFail(this TC0ResultCode code)
        {
            switch (code)
            {
                case TC0ResultCode.BZ_CommandTimeout:
                case TC0ResultCode.CommandNotValidWhenContouring:
                case TC0ResultCode.CommandNotValidWhileNotRunning:
                case TC0ResultCode.CommandNotValidWhileRunning:
                case TC0ResultCode.NoError:
                case TC0ResultCode.SerialPortTimeout:
                    // These six codes, NoError among them, report that a retry may succeed; every
                    // other value reports true.
                    return false;
                default:
                    return true;
            }
        }
    }
}
