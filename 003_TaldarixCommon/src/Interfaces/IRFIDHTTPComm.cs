/*
 * CheckConnection and ChangeIPAddress each take an IP address string; RestartBitConverter takes no
 * arguments.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IRFIDHTTPComm
    {
        void CheckConnection(string newIP);
        void ChangeIPAddress(string newIP);
        void RestartBitConverter();
    }
}
