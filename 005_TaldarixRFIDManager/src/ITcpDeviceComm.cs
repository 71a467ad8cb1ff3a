/*
 * Adds a connection-state flag and a bit-converter-box reset to IDeviceComm.
 */
namespace Taldarix.RFIDManager
{
    public interface ITcpDeviceComm: IDeviceComm
    {
        bool IsConnected { get; }
        void ResetBitConverterBox();
    }
}
