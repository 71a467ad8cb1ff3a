namespace Taldarix.Common.Interfaces
{
    public interface IHistoryFileWriter
    {
        void Enable();
        void Disable();
    }
}
