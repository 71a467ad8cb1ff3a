namespace Taldarix.Common.Interfaces
{
    public interface IBarcodesFileWriter
    {
        void Enable();
        void Disable();
    }
}
