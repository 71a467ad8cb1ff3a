/*
 * Declares one Run method whose bool argument chooses whether to run.
 */
namespace Taldarix.SonoLab.Scheduler
{
    public interface IPeriodicTaskRunner
    {
        void Run(bool run);
    }
}
