namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// The service that initializes the instrument at start (the SonoLab application).
    /// </summary>
    public interface IInstrumentInitService
    {
    }
}
