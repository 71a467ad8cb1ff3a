/*
 * Startup water choices: fill, control temperature, or ask the user; numbered 0 to 2.
 */
namespace Taldarix.Common
{
    public enum StartupWaterBehaviorOption
    {
        FillUponStartup,
        ControlTemperature,
        AskUser
    }
}
