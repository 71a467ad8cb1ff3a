namespace Taldarix.Common.Interfaces
{
    // this interface should be implemented for whatever HW class is actually talking to the instrument
    public interface IInstrumentMonitor
    {
        void StartInstrumentMonitoring();
        void StopInstrumentMonitoring();
    }
}
