/*
 * The same Enable and Disable switch as the LIMS writer, here for RFID scan files.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IRFIDScansFileWriter
    {
        void Enable();
        void Disable();
    }
}
