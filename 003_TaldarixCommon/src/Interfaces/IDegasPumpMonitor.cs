namespace Taldarix.Common.Interfaces
{
    public interface IDegasPumpMonitor
    {
        bool IsDegasPumpOutOfBath();
    }
}
