/*
 * Declares a remaining run time, as a long, that can be enabled or disabled.
 */
namespace Taldarix.SonoLab.MethodManager
{
    public interface IRemainingRunTimeManager
    {  
        long RemainingRunTime { get; }

        void Enable();

        void Disable();
    }
}
