namespace Taldarix.Common.Interfaces
{
    /// <summary>
    /// A data record read from the Galil motion board (IMotionCommunicator.GRecord).
    /// </summary>
    public interface IGDataRecord
    {
    }
}
