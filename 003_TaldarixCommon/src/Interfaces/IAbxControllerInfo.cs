/*
 * Read-only identity and version details of a controller, all exposed as strings, covering
 * controller type, software and loader versions, and processor information.
 */
namespace Taldarix.Common.Interfaces
{
    public interface IAbxControllerInfo
    {
        string ControllerType { get; }
        string SoftwareVersion { get; }
        string SoftwareCRC { get; }
        string LoaderVersion { get; }
        string ProcessorID { get; }
        string ProcessorRFU { get; }
        string ProcessorSerialNumber { get; }
        string ProcessorInternalInformation { get; }
        string ProcessorRsMaxP { get; }
        string ProcessorInformationCRC { get; }
    }
}
