namespace Taldarix.Common.Interfaces
{
    public interface IInstrumentSummary
    {
        string InstrumentModel { get; }
        string InstrumentSerialNumber { get; }
        float AcousticEfficiency { get; }
    }
}
