/*
 * Declares the operations a client uses on an ABx RFID controller: synchronous reads that return
 * text or controller info, asynchronous tag reads and writes, and a reset that reports its outcome
 * as a bool.
 */
using Taldarix.Common.Interfaces;


using System.Threading.Tasks;


namespace Taldarix.RFIDManager
{
    public interface IAbxProtocolIO
    {  
        string ReadTagData();
        string ReadTagID();
        IAbxControllerInfo ReadControllerInfo();
        string ReadControllerConfiguration();
        bool ScannerValidSerialNumber { get; set; }
        IAbxControllerInfo ControllerInfo { get; set; }

        Task<RFIDTagData> ReadTagAsync();
        Task<string> ReadTagIDAsync();
        Task WriteTagAsync(RFIDTagData tag, string tagID);
        bool ResetController();
    }
}
